// Stand-in for Android (Mono.Android): Android.Text (InputTypes, spans, filters, text watchers, event args).
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        MaskClass = 15,
        TextVariationUri = 16,
        TextVariationEmailAddress = 32,
        TextVariationEmailSubject = 48,
        TextVariationShortMessage = 64,
        TextVariationLongMessage = 80,
        TextVariationPersonName = 96,
        TextVariationPostalAddress = 112,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        TextVariationWebEditText = 160,
        TextVariationFilter = 176,
        TextVariationPhonetic = 192,
        TextVariationWebEmailAddress = 208,
        TextVariationWebPassword = 224,
        NumberVariationPassword = 16,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextFlagCapCharacters = 4096,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextFlagAutoCorrect = 32768,
        TextFlagAutoComplete = 65536,
        TextFlagMultiLine = 131072,
        TextFlagImeMultiLine = 262144,
        TextFlagNoSuggestions = 524288,
        DatetimeVariationDate = 16,
        DatetimeVariationTime = 32
    }

    internal static class InputTypeParser
    {
        public static InputTypes Parse(string value)
        {
            InputTypes result = InputTypes.Null;
            foreach (var part in value.Split('|'))
            {
                switch (part.Trim())
                {
                    case "text":
                        result |= InputTypes.ClassText;
                        break;
                    case "number":
                        result |= InputTypes.ClassNumber;
                        break;
                    case "numberDecimal":
                        result |= InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                        break;
                    case "numberSigned":
                        result |= InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
                        break;
                    case "phone":
                        result |= InputTypes.ClassPhone;
                        break;
                    case "textEmailAddress":
                        result |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
                        break;
                    case "textPassword":
                        result |= InputTypes.ClassText | InputTypes.TextVariationPassword;
                        break;
                    case "textMultiLine":
                        result |= InputTypes.ClassText | InputTypes.TextFlagMultiLine;
                        break;
                    case "date":
                        result |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationDate;
                        break;
                    case "none":
                        break;
                    // Input type names not listed above, such as "textCapWords", fall back to
                    // ClassText without their own flags, whereas Android maps each defined name to
                    // its own value.
                    default:
                        result |= InputTypes.ClassText;
                        break;
                }
            }
            return result;
        }
    }

    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        Paragraph = 51,
        Composing = 256,
        Intermediate = 512,
        MarkMark = 17,
        MarkPoint = 18,
        PointMark = 33,
        PointPoint = 34
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);

        int GetSpanStart(Java.Lang.Object tag);

        int GetSpanEnd(Java.Lang.Object tag);

        SpanTypes GetSpanFlags(Java.Lang.Object tag);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);

        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : Java.Lang.ICharSequence
    {
        IEditable Append(Java.Lang.ICharSequence text);

        void Clear();

        IEditable Delete(int st, int en);

        IEditable Insert(int where, Java.Lang.ICharSequence text);

        IEditable Replace(int st, int en, Java.Lang.ICharSequence text);
    }

    /// <summary>Text with spans (kept; not drawn).</summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        private readonly string text;
        private readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public SpannableString(string source)
        {
            text = source ?? string.Empty;
        }

        public SpannableString(Java.Lang.ICharSequence source)
        {
            text = source?.ToString() ?? string.Empty;
            if (source is SpannableString other)
            {
                spans.AddRange(other.spans);
            }
        }

        public static SpannableString ValueOf(Java.Lang.ICharSequence source)
        {
            return new SpannableString(source);
        }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Setting the same object again adds a second entry here, and no range check is made,
            // whereas Android moves the existing span and throws for a range outside the text.
            spans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what)
        {
            spans.RemoveAll(s => s.What == what);
        }

        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type)
        {
            var result = new List<Java.Lang.Object>();
            foreach (var s in spans)
            {
                if (s.Start < end && s.End > start && (type == null || type.Type.IsInstanceOfType(s.What)))
                {
                    result.Add(s.What);
                }
            }
            return result.ToArray();
        }

        public int GetSpanStart(Java.Lang.Object tag)
        {
            // For an object that was never set as a span, Find yields the default tuple, so this
            // gives 0, whereas Android's getSpanStart and getSpanEnd return -1.
            return spans.Find(s => s.What == tag).Start;
        }

        public int GetSpanEnd(Java.Lang.Object tag)
        {
            return spans.Find(s => s.What == tag).End;
        }

        public SpanTypes GetSpanFlags(Java.Lang.Object tag)
        {
            return spans.Find(s => s.What == tag).Flags;
        }

        public char CharAt(int index)
        {
            return text[index];
        }

        public int Length()
        {
            return text.Length;
        }

        public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end)
        {
            // The new string carries no spans, whereas Android's subSequence keeps the spans that
            // fall inside the range.
            return new SpannableString(text.Substring(start, end - start));
        }

        public IEnumerator<char> GetEnumerator()
        {
            return text.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return text.GetEnumerator();
        }

        public override string ToString()
        {
            return text;
        }
    }

    public interface IInputFilter : IJavaObject, IDisposable
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // Returning null accepts every edit, so this stub never enforces Max, whereas
            // Android's LengthFilter cuts input that would make the text longer than Max
            // characters.
            return null;
        }
    }

    public interface ITextWatcher : IJavaObject, IDisposable
    {
        void AfterTextChanged(IEditable s);

        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);

        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        /// <summary>The text, as characters (Xamarin gives an IEnumerable&lt;char&gt;).</summary>
        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        public static bool IsEmpty(Java.Lang.ICharSequence str)
        {
            return str == null || str.Length() == 0;
        }

        public static string Join(string delimiter, IEnumerable tokens)
        {
            var parts = new List<string>();
            foreach (var t in tokens)
            {
                // A null token becomes an empty part here, whereas Android's TextUtils.join writes
                // "null" for it.
                parts.Add(t?.ToString());
            }
            return string.Join(delimiter, parts);
        }

        public static bool Equals(string a, string b)
        {
            return a == b;
        }
    }

    public static class Html
    {
        public const int FromHtmlModeLegacy = 0;
        public const int FromHtmlModeCompact = 63;

        public static ISpanned FromHtml(string source)
        {
            return new SpannedHtml(source);
        }

        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            // The flags are ignored, and the result carries no spans, so bold, color and link
            // markup are lost, whereas Android's fromHtml turns such tags into style spans.
            return new SpannedHtml(source);
        }
    }

    [Flags]
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63
    }

    /// <summary>HTML turned into plain text: tags dropped, &lt;br&gt; and block ends as new lines, entities decoded.</summary>
    public class SpannedHtml : SpannableString
    {
        public SpannedHtml(string html) : base(ToPlainText(html))
        {
            Html = html;
        }

        public string Html { get; }

        public static string ToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }
            string text = System.Text.RegularExpressions.Regex.Replace(html, @"<\s*br\s*/?\s*>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, @"</\s*(p|div|li|h[1-6])\s*>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", string.Empty);
            text = System.Net.WebUtility.HtmlDecode(text);
            return text.TrimEnd('\n');
        }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Android.Graphics.Color color)
        {
            ForegroundColor = color;
        }

        public ForegroundColorSpan(int color) : this(new Android.Graphics.Color(color))
        {
        }

        public Android.Graphics.Color ForegroundColor { get; }
    }

    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style)
        {
            Style = style;
        }

        public Android.Graphics.TypefaceStyle Style { get; }
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        MapAddresses = 8,
        All = 15
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener : IJavaObject, IDisposable
    {
    }
}
