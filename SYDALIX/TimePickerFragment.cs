using System;
using Android.App;
using Android.OS;
using Android.Widget;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace SYDALIX
{
    /// <summary>
    /// Asks for a time of day; the chosen time goes to the handler given to NewInstance.
    /// </summary>
    public class TimePickerFragment : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        public static readonly string TAG = "X:" + typeof(TimePickerFragment).Name.ToUpper();

        /// <summary>
        /// A no-op default, so OnTimeSet never invokes a null delegate. NewInstance also replaces a
        /// null handler with a no-op.
        /// </summary>
        private Action<TimeSpan> timeSelectedHandler = delegate { };
        private int initialHour;
        private int initialMinute;

        /// <summary>
        /// A picker that starts at the given hour and minute.
        /// </summary>
        public static TimePickerFragment NewInstance(Action<TimeSpan> onTimeSelected, int hour, int minute)
        {
            return new TimePickerFragment
            {
                timeSelectedHandler = onTimeSelected ?? delegate { },
                initialHour = hour,
                initialMinute = minute
            };
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The last argument selects the 24-hour picker.
            return new TimePickerDialog(Activity, this, initialHour, initialMinute, true);
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // Seconds are always zero; for example 14:05 becomes TimeSpan 14:05:00.
            timeSelectedHandler(new TimeSpan(hourOfDay, minute, 0));
        }
    }
}
