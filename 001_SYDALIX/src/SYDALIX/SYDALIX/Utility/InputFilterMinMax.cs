using System;
using Android.Runtime;
using Android.Text;
using AlteRix;

namespace SYDALIX.Utility
{
    public class InputFilterMinMax : Java.Lang.Object, IInputFilter
    {
        private int min, max;

        public InputFilterMinMax(AlteRix.Range range)
        {
            this.min = range.Min;
            this.max = range.Max;
        }
        public InputFilterMinMax(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public InputFilterMinMax(string min, string max)
        {
            this.min = int.Parse(min);
            this.max = int.Parse(max);
        }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            try
            {
                int input = int.Parse(dest.ToString().Insert(dstart, source.ToString()));
                if (IsInRange(min, max, input))
                    return null;
            }
            catch (Exception) { }

            return new Java.Lang.String("");
        }

        private bool IsInRange(int min, int max, int input)
        {
            if (max > min)
                return input >= min && input <= max;
            else
                return input >= max && input <= min;
        }
    }
}
