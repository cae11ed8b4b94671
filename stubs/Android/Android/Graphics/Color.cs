// Stand-in for Android (Mono.Android): Android.Graphics.Color, Xamarin's ARGB struct.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(uint argb)
        {
            this.argb = unchecked((int)argb);
        }

        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b, (byte)255)
        {
        }

        public Color(int r, int g, int b, int a) : this((byte)r, (byte)g, (byte)b, (byte)a)
        {
        }

        public byte A
        {
            get { return (byte)((argb >> 24) & 0xFF); }
        }

        public byte R
        {
            get { return (byte)((argb >> 16) & 0xFF); }
        }

        public byte G
        {
            get { return (byte)((argb >> 8) & 0xFF); }
        }

        public byte B
        {
            get { return (byte)(argb & 0xFF); }
        }

        public int ToArgb()
        {
            return argb;
        }

        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString))
            {
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
            if (colorString[0] == '#')
            {
                string hex = colorString.Substring(1);
                // Three- and four-digit forms are expanded here, so "#f00" gives opaque red,
                // unlike Android, which accepts only #RRGGBB and #AARRGGBB.
                if (hex.Length == 3 || hex.Length == 4)
                {
                    var expanded = new System.Text.StringBuilder();
                    foreach (char c in hex)
                    {
                        expanded.Append(c).Append(c);
                    }
                    hex = expanded.ToString();
                }
                if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value) || (hex.Length != 6 && hex.Length != 8))
                {
                    throw new Java.Lang.IllegalArgumentException("Unknown color");
                }
                if (hex.Length == 6)
                {
                    value |= 0xFF000000;
                }
                return new Color(value);
            }
            // Only these names are known here, so Android names such as cyan or magenta throw in
            // this stub.
            switch (colorString.ToLowerInvariant())
            {
                case "black":
                    return Black;
                case "white":
                    return White;
                case "red":
                    return Red;
                case "green":
                    return Green;
                case "blue":
                    return Blue;
                case "gray":
                case "grey":
                    return Gray;
                case "yellow":
                    return Yellow;
                case "transparent":
                    return Transparent;
                default:
                    throw new Java.Lang.IllegalArgumentException("Unknown color");
            }
        }

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue);
        }

        public static Color Black
        {
            get { return new Color(0xFF000000u); }
        }

        public static Color White
        {
            get { return new Color(0xFFFFFFFFu); }
        }

        public static Color Red
        {
            get { return new Color(0xFFFF0000u); }
        }

        public static Color Green
        {
            get { return new Color(0xFF00FF00u); }
        }

        public static Color Blue
        {
            get { return new Color(0xFF0000FFu); }
        }

        public static Color Gray
        {
            get { return new Color(0xFF888888u); }
        }

        public static Color Yellow
        {
            get { return new Color(0xFFFFFF00u); }
        }

        public static Color Transparent
        {
            get { return new Color(0); }
        }

        public static implicit operator int(Color color)
        {
            return color.argb;
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.argb == right.argb;
        }

        public static bool operator !=(Color left, Color right)
        {
            return left.argb != right.argb;
        }

        public bool Equals(Color other)
        {
            return argb == other.argb;
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && other.argb == argb;
        }

        public override int GetHashCode()
        {
            return argb;
        }

        public override string ToString()
        {
            return "#" + ((uint)argb).ToString("X8", CultureInfo.InvariantCulture);
        }
    }
}
