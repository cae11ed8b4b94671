/*
 * Holds the maximum number of characters allowed for voice search.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using AlteRix;

namespace SYDALIX.Utility
{
    public static class EvmeriaConstants
    {

        public static int MaxLimitOfCharactersForVoiceSearch = 1000;
    }
}
