/*
 * Static UI helpers that compare date strings, load a color table from a JSON asset, and load
 * colors and Noto Sans fonts from app resources and assets.
 */
using System;
using System.IO;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using AlteRix;
using Java.Lang;
using Newtonsoft.Json;
using AndroidX.Core.Content;

namespace SYDALIX.Utility
{
    public class Helper
    {
        /// <summary>
        /// Returns a negative, zero or positive value when the first date is earlier than, equal to
        /// or later than the second. Strings with no offset are read as UTC, and the comparison
        /// uses each value's DateTime part, so offsets are not applied.
        /// </summary>
        public static int CompareDate(string dateOne, string dateTwo)
        {
            var firstDate = GetDateTimeOffset(dateOne);
            var SecondDate = GetDateTimeOffset(dateTwo);

            DateTime chkFrDT, chkToDT;

            chkFrDT = firstDate.Value.DateTime;
            chkToDT = SecondDate.Value.DateTime;

            int result = DateTime.Compare(chkFrDT, chkToDT);

            return result;
        }

        private static DateTimeOffset? GetDateTimeOffset(string dateString)
        {
            DateTimeOffset outDate;

            // On a parse failure outDate keeps its default value, so the result is never null and
            // an unreadable string compares as the earliest possible date.
            DateTimeOffset.TryParse(dateString, null, DateTimeStyles.AssumeUniversal, out outDate);
            return outDate;
        }

        public static ColorsDicModel GetJsonData(string jsonFileName)
        {
            ColorsInternalModel colorModel = null;

            using (StreamReader r = new StreamReader(Application.Context.Assets.Open(jsonFileName)))
            {
                string json = r.ReadToEnd();

                colorModel = JsonConvert.DeserializeObject<ColorsInternalModel>(json);
            }

            // Only the Colors part of the deserialized asset is returned.
            return colorModel.Colors;
        }
        public static Color GetColor(Context context, int tabColor)
        {
            return new Android.Graphics.Color(ContextCompat.GetColor(context, tabColor));
        }

        public static Typeface SetNotoSansRegular()
        {
            var typeFace = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/NotoSans-Regular.ttf");

            return typeFace;
        }

        public static Typeface SetNotoSansSemiBold()
        {
            var typeFace = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/NotoSans-SemiBold.ttf");

            return typeFace;
        }

        public static string GetColorString(Context context, int color)
        {
            // ToHexString drops leading zeros, so an opaque color gives eight digits, such as
            // "#ffff0000", while a color with alpha below 0x10 gives fewer.
            var value = "#" + Java.Lang.Integer.ToHexString(new Color(ContextCompat.GetColor(context, color)).ToArgb());
            return value;
        }

    }
}
