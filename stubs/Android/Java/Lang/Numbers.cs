// Stand-in for Android (Mono.Android): Java.Lang boxed numbers.
using System;
using System.Globalization;

namespace Java.Lang
{
    public abstract class Number : Object
    {
        public abstract int IntValue();
    }

    public sealed class Integer : Number, IComparable
    {
        public const int MaxValue = int.MaxValue;
        public const int MinValue = int.MinValue;
        private readonly int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public override int IntValue()
        {
            return value;
        }

        public static int ParseInt(string s)
        {
            if (!int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int result))
            {
                throw new NumberFormatException("For input string: \"" + s + "\"");
            }
            return result;
        }

        public static int ParseInt(string s, int radix)
        {
            try
            {
                // Convert accepts only radix 2, 8, 10 or 16, so any other radix ends in
                // NumberFormatException where Java accepts 2 to 36; in radix 16, "ffffffff" gives
                // -1 here but throws in Java.
                return Convert.ToInt32(s, radix);
            }
            catch (System.Exception)
            {
                throw new NumberFormatException("For input string: \"" + s + "\"");
            }
        }

        public static Integer ValueOf(int value)
        {
            return new Integer(value);
        }

        public static Integer ValueOf(string s)
        {
            return new Integer(ParseInt(s));
        }

        public static string ToHexString(int value)
        {
            return value.ToString("x", CultureInfo.InvariantCulture);
        }

        public static string ToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            // Also equal to a boxed C# int, unlike Java, where an Integer equals only another
            // Integer.
            return obj is Integer other ? other.value == value : obj is int i && i == value;
        }

        public override int GetHashCode()
        {
            return value;
        }

        public int CompareTo(object obj)
        {
            return value.CompareTo(((Integer)obj).value);
        }

        public static implicit operator Integer(int value)
        {
            return new Integer(value);
        }

        public static explicit operator int(Integer value)
        {
            return value.value;
        }
    }

    public sealed class Long : Number
    {
        public const long MaxValue = long.MaxValue;
        public const long MinValue = long.MinValue;
        private readonly long value;

        public Long(long value)
        {
            this.value = value;
        }

        public override int IntValue()
        {
            return (int)value;
        }

        public static Long ValueOf(long value)
        {
            return new Long(value);
        }

        public override string ToString()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            return obj is Long other && other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }

    public sealed class Double : Number
    {
        private readonly double value;

        public Double(double value)
        {
            this.value = value;
        }

        public override int IntValue()
        {
            return (int)value;
        }

        public override string ToString()
        {
            // Prints 1.0 as "1", where Java's Double.toString gives "1.0"; Float below does the
            // same.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            return obj is Double other && other.value.Equals(value);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }

    public sealed class Float : Number
    {
        private readonly float value;

        public Float(float value)
        {
            this.value = value;
        }

        public override int IntValue()
        {
            return (int)value;
        }

        public override string ToString()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            return obj is Float other && other.value.Equals(value);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }

    public sealed class Boolean : Object
    {
        private readonly bool value;

        public Boolean(bool value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value ? "true" : "false";
        }

        public override bool Equals(object obj)
        {
            return obj is Boolean other && other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }
}
