// Stand-in for Android (Mono.Android): Android.Widget.TextView, EditText, Button and the compound buttons; text and state kept, text events fired.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        private string text = string.Empty;
        private Java.Lang.ICharSequence formatted;
        private readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        private IOnEditorActionListener editorActionListener;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            if (attrs == null)
            {
                return;
            }
            string t = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "text");
            if (t != null)
            {
                text = AttributeSet.ResolveText(t) ?? string.Empty;
            }
            string h = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "hint");
            if (h != null)
            {
                Hint = AttributeSet.ResolveText(h);
            }
            string input = attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "inputType");
            if (input != null)
            {
                InputType = InputTypeParser.Parse(input);
            }
        }

        /// <summary>The text as a plain string.</summary>
        public virtual string Text
        {
            get { return text; }
            set { SetTextInternal(value ?? string.Empty, null); }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get { return formatted ?? new SpannableString(text); }
            set { SetTextInternal(value?.ToString() ?? string.Empty, value); }
        }

        public int Length()
        {
            return text.Length;
        }

        public string Hint { get; set; }

        public Java.Lang.ICharSequence HintFormatted
        {
            get { return Hint == null ? null : new Java.Lang.String(Hint); }
            set { Hint = value?.ToString(); }
        }

        /// <summary>
        /// Every TextView here starts with the text input class, unlike Android, where a plain
        /// TextView has no input type and only editable views get the text class.
        /// </summary>
        public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;

        public ImeAction ImeOptions { get; set; }

        public Android.Text.Method.IKeyListener KeyListener { get; set; }

        public GravityFlags Gravity { get; set; }

        public Typeface Typeface { get; set; }

        public PaintFlags PaintFlags { get; set; }

        public Android.Text.Util.MatchOptions AutoLinkMask { get; set; }

        public bool LinksClickable { get; set; } = true;

        public int MaxLines { get; private set; } = int.MaxValue;

        public int MinLines { get; private set; }

        public int Lines { get; private set; }

        public bool SingleLine { get; private set; }

        public bool AllCaps { get; private set; }

        public bool CursorVisible { get; private set; } = true;

        public float TextSize { get; set; } = 14f;

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public Android.Content.Res.ColorStateList TextColors { get; private set; }

        public IInputFilter[] Filters { get; private set; } = new IInputFilter[0];

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction
        {
            add
            {
                var implementor = editorActionListener as EditorActionImplementor;
                if (implementor == null)
                {
                    implementor = new EditorActionImplementor(this);
                    SetOnEditorActionListener(implementor);
                }
                implementor.Handlers += value;
            }
            remove
            {
                if (editorActionListener is EditorActionImplementor implementor)
                {
                    implementor.Handlers -= value;
                }
            }
        }

        private void SetTextInternal(string value, Java.Lang.ICharSequence formattedValue)
        {
            string old = text;
            // Only a length filter is honoured here, and only on an EditText; other filters are
            // skipped. Android runs every filter in the array on text set into any TextView.
            foreach (var filter in Filters)
            {
                if (filter is InputFilterLengthFilter length && value.Length > length.Max && this is EditText)
                {
                    value = value.Substring(0, length.Max);
                }
            }
            // The stored text itself is upper-cased, so Text returns the capitals. Android keeps
            // the text as set and upper-cases it only for display.
            if (AllCaps)
            {
                value = value.ToUpperInvariant();
            }
            var oldSeq = new Java.Lang.String(old);
            var before = new TextChangedEventArgs(oldSeq, 0, old.Length, value.Length);
            BeforeTextChanged?.Invoke(this, before);
            foreach (var w in watchers.ToArray())
            {
                w.BeforeTextChanged(oldSeq, 0, old.Length, value.Length);
            }
            text = value;
            formatted = formattedValue;
            // The cursor goes to the end of the new text here, unlike Android's EditText, whose
            // movement method puts it at the start after SetText.
            SelectionStart = SelectionEnd = value.Length;
            var newSeq = new Java.Lang.String(value);
            OnTextChanged(newSeq, 0, old.Length, value.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(newSeq, 0, old.Length, value.Length));
            foreach (var w in watchers.ToArray())
            {
                w.OnTextChanged(newSeq, 0, old.Length, value.Length);
            }
            var editable = new Editable(this);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
            foreach (var w in watchers.ToArray())
            {
                w.AfterTextChanged(editable);
            }
        }

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
        }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            TextFormatted = text;
        }

        public void SetText(int resid)
        {
            Text = Context?.GetString(resid);
        }

        public void SetText(char[] text, int start, int len)
        {
            Text = new string(text, start, len);
        }

        public void Append(string text)
        {
            Text = this.text + text;
        }

        public void Append(Java.Lang.ICharSequence text)
        {
            Text = this.text + text;
        }

        public void SetOnEditorActionListener(IOnEditorActionListener l)
        {
            editorActionListener = l;
        }

        /// <summary>The keyboard's action key (Done, Search...) as a user would press it (stand-in helper).</summary>
        public virtual bool OnEditorAction(ImeAction actionCode)
        {
            // When no listener takes the action, this returns false and does nothing more. Android
            // then applies the default: Next moves focus and Done hides the keyboard.
            if (editorActionListener != null && editorActionListener.OnEditorAction(this, actionCode, null))
            {
                return true;
            }
            return false;
        }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
            TextColors = Android.Content.Res.ColorStateList.ValueOf(color);
        }

        public void SetTextColor(Android.Content.Res.ColorStateList colors)
        {
            TextColors = colors;
            // A null list gives color 0 in this stub, unlike Android, which throws a
            // NullPointerException.
            CurrentTextColor = new Color(colors?.DefaultColor ?? 0);
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            // The unit is ignored, so TextSize holds the number as passed. Android converts it to
            // pixels by the unit, and TextSize reports pixels.
            TextSize = size;
        }

        public void SetTypeface(Typeface tf)
        {
            Typeface = tf;
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = Typeface.Create(tf, style);
        }

        public void SetMaxLines(int maxLines)
        {
            MaxLines = maxLines;
        }

        public void SetMinLines(int minLines)
        {
            MinLines = minLines;
        }

        public void SetLines(int lines)
        {
            Lines = lines;
        }

        public void SetSingleLine()
        {
            SingleLine = true;
        }

        public void SetSingleLine(bool singleLine)
        {
            SingleLine = singleLine;
        }

        /// <summary>
        /// The width limit is ignored in this stub, unlike Android, which applies the maximum width
        /// when the view is measured.
        /// </summary>
        public void SetMaxWidth(int maxPixels)
        {
        }

        /// <summary>
        /// The minimum width is ignored in this stub, unlike Android, which applies it when the
        /// view is measured.
        /// </summary>
        public void SetMinWidth(int minPixels)
        {
        }

        public void SetAllCaps(bool allCaps)
        {
            AllCaps = allCaps;
        }

        public void SetCursorVisible(bool visible)
        {
            CursorVisible = visible;
        }

        public void SetFilters(IInputFilter[] filters)
        {
            Filters = filters ?? new IInputFilter[0];
        }

        public void SetRawInputType(InputTypes type)
        {
            InputType = type;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Android, which ends any input-method composition in
        /// the text.
        /// </summary>
        public void ClearComposingText()
        {
        }

        internal void SetSelectionRange(int start, int stop)
        {
            // Out-of-range positions are clamped into the text here, unlike Android, which throws
            // IndexOutOfBoundsException. For example, a range of 2 to 10 on a five-character text
            // becomes 2 to 5.
            SelectionStart = Math.Max(0, Math.Min(start, text.Length));
            SelectionEnd = Math.Max(0, Math.Min(stop, text.Length));
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }

        public interface IOnEditorActionListener : IJavaObject, IDisposable
        {
            bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }

        private sealed class EditorActionImplementor : Java.Lang.Object, IOnEditorActionListener
        {
            private readonly TextView sender;

            public EditorActionImplementor(TextView sender)
            {
                this.sender = sender;
            }

            public EventHandler<EditorActionEventArgs> Handlers { get; set; }

            public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
            {
                var h = Handlers;
                if (h == null)
                {
                    return false;
                }
                var args = new EditorActionEventArgs(true, actionId, e);
                h(sender, args);
                return args.Handled;
            }
        }

        private sealed class Editable : Java.Lang.Object, IEditable
        {
            private readonly TextView owner;

            public Editable(TextView owner)
            {
                this.owner = owner;
            }

            public char CharAt(int index)
            {
                return owner.text[index];
            }

            public int Length()
            {
                return owner.text.Length;
            }

            public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end)
            {
                return new Java.Lang.String(owner.text.Substring(start, end - start));
            }

            public IEnumerator<char> GetEnumerator()
            {
                return owner.text.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return owner.text.GetEnumerator();
            }

            public void Clear()
            {
                owner.Text = string.Empty;
            }

            public IEditable Append(Java.Lang.ICharSequence text)
            {
                owner.Text = owner.text + text;
                return this;
            }

            public IEditable Insert(int where, Java.Lang.ICharSequence text)
            {
                owner.Text = owner.text.Insert(where, text?.ToString() ?? string.Empty);
                return this;
            }

            /// <summary>
            /// Each edit replaces the whole text through Text, so watchers see a change from 0 over
            /// the full old and new lengths. Android's Editable reports only the edited range.
            /// </summary>
            public IEditable Replace(int st, int en, Java.Lang.ICharSequence text)
            {
                owner.Text = owner.text.Substring(0, st) + text + owner.text.Substring(en);
                return this;
            }

            public IEditable Delete(int st, int en)
            {
                owner.Text = owner.text.Substring(0, st) + owner.text.Substring(en);
                return this;
            }

            public override string ToString()
            {
                return owner.text;
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            FocusableInTouchMode = true;
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(AttributeSet.AndroidNamespace, "focusable") == null)
            {
                Focusable = true;
                FocusableInTouchMode = true;
            }
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void SetSelection(int index)
        {
            SetSelectionRange(index, index);
        }

        public void SetSelection(int start, int stop)
        {
            SetSelectionRange(start, stop);
        }

        public void SelectAll()
        {
            SetSelectionRange(0, Text.Length);
        }
    }

    public class AutoCompleteTextView : EditText, IFilterListener
    {
        private IListAdapter adapter;

        public AutoCompleteTextView(Context context) : base(context)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected AutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IListAdapter Adapter
        {
            get { return adapter; }
            set { adapter = value; }
        }

        /// <summary>
        /// The adapter is only stored: typing never filters it or shows a drop-down, and ItemClick
        /// and ItemSelected are never raised here, unlike Android.
        /// </summary>
        public void SetAdapter<T>(T adapter) where T : IListAdapter, IFilterable
        {
            this.adapter = adapter;
        }

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        public event EventHandler<AdapterView.ItemSelectedEventArgs> ItemSelected;

        public void OnFilterComplete(int count)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
            Focusable = true;
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public interface ICheckable : IJavaObject, IDisposable
    {
        bool Checked { get; set; }

        void Toggle();
    }

    public abstract class CompoundButton : Button, ICheckable
    {
        private bool isChecked;
        private bool broadcasting;
        private IOnCheckedChangeListener checkedChangeListener;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void ApplyAttributes(IAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            if (attrs?.GetAttributeValue(AttributeSet.AndroidNamespace, "checked") == "true")
            {
                isChecked = true;
            }
        }

        public virtual bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                if (broadcasting)
                {
                    return;
                }
                broadcasting = true;
                try
                {
                    checkedChangeListener?.OnCheckedChanged(this, value);
                    OnCheckedChangedInternal(value);
                }
                finally
                {
                    broadcasting = false;
                }
            }
        }

        internal virtual void OnCheckedChangedInternal(bool value)
        {
        }

        public Android.Graphics.Drawables.Drawable ButtonDrawable { get; private set; }

        public void SetButtonDrawable(int resId)
        {
            ButtonDrawable = resId == 0 ? null : new Android.Graphics.Drawables.ResourceDrawable(resId);
        }

        public void SetButtonDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
            ButtonDrawable = drawable;
        }

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        /// <summary>A tap toggles the button, then the click listeners run (as Android's performClick does).</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener)
        {
            checkedChangeListener = listener;
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange
        {
            add
            {
                var implementor = checkedChangeListener as CheckedChangeImplementor;
                if (implementor == null)
                {
                    implementor = new CheckedChangeImplementor(this);
                    SetOnCheckedChangeListener(implementor);
                }
                implementor.Handlers += value;
            }
            remove
            {
                if (checkedChangeListener is CheckedChangeImplementor implementor)
                {
                    implementor.Handlers -= value;
                }
            }
        }

        public interface IOnCheckedChangeListener : IJavaObject, IDisposable
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        private sealed class CheckedChangeImplementor : Java.Lang.Object, IOnCheckedChangeListener
        {
            private readonly CompoundButton sender;

            public CheckedChangeImplementor(CompoundButton sender)
            {
                this.sender = sender;
            }

            public EventHandler<CheckedChangeEventArgs> Handlers { get; set; }

            public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
            {
                Handlers?.Invoke(sender, new CheckedChangeEventArgs(isChecked));
            }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>A radio button is only checked by a tap, never unchecked.</summary>
        public override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }

        internal override void OnCheckedChangedInternal(bool value)
        {
            if (value && Parent is RadioGroup group)
            {
                group.OnChildChecked(this);
            }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context)
        {
        }

        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked { get; set; }

        public void Toggle()
        {
            Checked = !Checked;
        }
    }

    public interface IFilterListener : IJavaObject, IDisposable
    {
        void OnFilterComplete(int count);
    }
}
