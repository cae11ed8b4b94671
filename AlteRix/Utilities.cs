/*
 * Static helpers for a shape check on JSON text and for generating random integer ids.
 */
using System;

namespace AlteRix
{
    public static class Utilities
    {
        public enum ContentType
        {
            None,
            Json,
            Text,
            FormData
        }

        public static bool IsValidJson(this string data)
        {
            // Checks only the first and last characters, so "{oops}" passes and "{x]" fails.
            return (!string.IsNullOrEmpty(data) && ((data[0] == '{' && data[data.Length - 1] == '}') || (data[0] == '[' && data[data.Length - 1] == ']')));
        }

        public static int GenerateRandomNumber()
        {
            var rnd = new Random();
            // The upper bound is exclusive, so results run from 100000 to 999998 and always have
            // six digits.
            return rnd.Next(100000, 999999);
        }
        public static int GenerateOfflineInternalId()
        {
            var rnd = new Random();
            return rnd.Next(100000, int.MaxValue);
        }

    }
}
