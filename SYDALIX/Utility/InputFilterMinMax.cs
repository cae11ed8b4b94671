/*
 * Restricts an input field to integers within a range, with the bounds given in either order,
 * while still allowing partial input that more digits could bring into range.
 */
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
                // The candidate is the existing text with the new characters inserted at the
                // cursor. Returning null accepts the edit. Anything that fails to parse, such as a
                // lone "-", falls through to the empty replacement, which drops the typed
                // characters.
                int input = int.Parse(dest.ToString().Insert(dstart, source.ToString()));
                if (IsInRange(min, max, input) || CanReachRange(min, max, input))
                    return null;
            }
            catch (Exception) { }

            return new Java.Lang.String("");
        }

        private bool CanReachRange(int min, int max, int input)
        {
            long lo = Math.Min(min, max), hi = Math.Max(min, max);
            if (input < 0)
                return false;
            // Appending k digits gives values from input*10^k up to input*10^k + 10^k - 1. For the
            // range 10 to 500 with input 5, the value 5 misses 10, but 50 to 59 reaches it, so "5"
            // is kept.
            for (long scale = 1, value = input; value <= hi; scale *= 10, value *= 10)
                if (value + scale - 1 >= lo)
                    return true;
            return false;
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
