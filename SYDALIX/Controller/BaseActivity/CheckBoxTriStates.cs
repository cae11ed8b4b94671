/*
 * Shows a checkbox with three looks, partially checked (-1), unchecked (0) and checked (1), by
 * swapping its button drawable. Every constructor runs Init, which starts partial, draws it and
 * registers the control as its own check-change listener. Each toggle then advances the stored
 * state and redraws it.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace SYDALIX.Controller.BaseActivity
{
    public class CheckBoxTriStates : CheckBox, CompoundButton.IOnCheckedChangeListener
    {
        /// <summary>
        /// Kept apart from the base checked flag, which only triggers OnCheckedChanged.
        /// </summary>
        int state;
        private static int PARTIALLYCHECKED = -1;
        private static int UNCHECKED = 0;
        private static int CHECKED = 1;
        Android.Content.Context mContext;
        public CheckBoxTriStates(Android.Content.Context context) :
            base(context)
        { Init(context, null); }
        public CheckBoxTriStates(Android.Content.Context context, Android.Util.IAttributeSet attrs) :
            base(context, attrs) { Init(context, attrs); }
        public CheckBoxTriStates(Android.Content.Context context, Android.Util.IAttributeSet attrs,
        int defStyleAttr) :
            base(context, attrs, defStyleAttr) { Init(context, attrs); }
        public CheckBoxTriStates(Android.Content.Context context, Android.Util.IAttributeSet attrs,
        int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes) { Init(context, attrs); }
        void Init(Android.Content.Context ctx, Android.Util.IAttributeSet attrs)
        {
            this.mContext = ctx;
            // Taps never lead back to partial; only setState can.
            state = PARTIALLYCHECKED;
            updateBtn();
            SetOnCheckedChangeListener(this);
        }
        /// <summary>
        /// The isChecked argument is ignored and the stored state picks the next one. For example,
        /// a new box shows partial, one tap shows checked and a second shows unchecked.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {

            switch (state)
            {
                case -1:
                    state = CHECKED;
                    break;
                case 0:
                    state = CHECKED;
                    break;
                case 1:
                    state = UNCHECKED;
                    break;
            }
            updateBtn();
        }
        private void updateBtn()
        {
            // States outside -1 to 1 keep this full drawable.
            int btnDrawable = Resource.Drawable.checkbox_full_filled;
            switch (state)
            {
                case -1:
                    btnDrawable = Resource.Drawable.checkbox_partially_filled;
                    break;
                case 0:
                    btnDrawable = Resource.Drawable.checkbox_empty;
                    break;
                case 1:
                    btnDrawable = Resource.Drawable.checkbox_full_filled;
                    break;
            }
            SetButtonDrawable(btnDrawable);
        }
        public int getState()
        {
            return state;
        }
        public void setState(int state)
        {
            // Redraws at once, with no check against the three constants.
            this.state = state;
            updateBtn();
        }
    }
}
