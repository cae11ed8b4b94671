// Stand-in for Android (Mono.Android): Android.App.Dialog and AlertDialog, kept in a list of showing dialogs for the Device.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface, Android.Views.Window.ICallback, Android.Views.KeyEvent.ICallback
    {
        private static readonly List<Dialog> ShowingList = new List<Dialog>();
        private Window window;
        private bool created;
        private IDialogInterfaceOnShowListener showListener;
        private IDialogInterfaceOnDismissListener dismissListener;
        private IDialogInterfaceOnCancelListener cancelListener;

        public Dialog(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// The theme resource id is ignored here, whereas Android applies that theme to the dialog.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        protected Dialog(Context context, bool cancelable, EventHandler cancelHandler) : this(context)
        {
            Cancelable = cancelable;
            if (cancelHandler != null)
            {
                CancelEvent += cancelHandler;
            }
        }

        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The dialogs on screen now, oldest first (stand-in helper for the Device).</summary>
        public static IList<Dialog> Showing
        {
            get
            {
                lock (ShowingList)
                {
                    return new List<Dialog>(ShowingList);
                }
            }
        }

        public Context Context { get; }

        public bool Cancelable { get; private set; } = true;

        public bool CanceledOnTouchOutside { get; private set; } = true;

        public string Title { get; private set; }

        public bool IsShowing { get; private set; }

        public Activity OwnerActivity { get; set; }

        public event EventHandler ShowEvent;

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        public virtual Window Window
        {
            get
            {
                if (window == null)
                {
                    window = new Window(Context);
                }
                return window;
            }
        }

        public LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.From(Context); }
        }

        public View CurrentFocus
        {
            get { return Window.CurrentFocus; }
        }

        /// <summary>The root of the dialog's views (stand-in helper).</summary>
        public virtual View DecorView
        {
            get { return Window.DecorView; }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void OnBackPressed()
        {
            if (Cancelable)
            {
                Cancel();
            }
        }

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        /// <summary>
        /// Always returns false, whereas Android's Dialog starts tracking the Back and Escape keys
        /// here and returns true.
        /// </summary>
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        /// <summary>
        /// Always returns false, whereas Android's Dialog calls OnBackPressed for a tracked Back or
        /// Escape key-up and returns true.
        /// </summary>
        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual bool OnKeyLongPress([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent e)
        {
            return false;
        }

        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContentView(layoutResID);
        }

        public virtual void SetContentView(View view)
        {
            Window.SetContentView(view);
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            Window.SetContentView(view);
        }

        public virtual View FindViewById(int id)
        {
            EnsureCreated();
            return Window.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return FindViewById(id) as T;
        }

        public virtual void SetTitle(int titleId)
        {
            Title = Context?.GetString(titleId);
        }

        public virtual void SetTitle(Java.Lang.ICharSequence title)
        {
            Title = title?.ToString();
        }

        public void SetTitle(string title)
        {
            SetTitle(title == null ? null : new Java.Lang.String(title));
        }

        public virtual void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        /// <summary>
        /// Only stores the flag, whereas Android also sets Cancelable to true when this is passed
        /// true on a dialog that is not cancelable.
        /// </summary>
        public virtual void SetCanceledOnTouchOutside(bool cancel)
        {
            CanceledOnTouchOutside = cancel;
        }

        public void SetOnShowListener(IDialogInterfaceOnShowListener listener)
        {
            showListener = listener;
        }

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
        {
            dismissListener = listener;
        }

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
        {
            cancelListener = listener;
        }

        public void Create()
        {
            EnsureCreated();
        }

        protected void EnsureCreated()
        {
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
        }

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            EnsureCreated();
            IsShowing = true;
            Window.Removed = false;
            lock (ShowingList)
            {
                ShowingList.Add(this);
            }
            OnStart();
            // The listener and event run at once, inside Show, whereas Android posts the show
            // callback to the dialog's handler to run later.
            showListener?.OnShow(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hide removes the dialog from the showing list, so a later Show runs OnStart and the show
        /// listener again; Android's Hide only makes the window invisible, and its next show()
        /// makes it visible without those calls.
        /// </summary>
        public void Hide()
        {
            IsShowing = false;
            lock (ShowingList)
            {
                ShowingList.Remove(this);
            }
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            DismissSilently();
            // The dismiss listener runs synchronously, whereas Android posts it to the dialog's
            // handler and delivers it later.
            dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        internal void DismissSilently()
        {
            IsShowing = false;
            Window.Removed = true;
            lock (ShowingList)
            {
                ShowingList.Remove(this);
            }
            OnStop();
        }

        public virtual void Cancel()
        {
            // The cancel listener fires on every call, even when the dialog is not showing;
            // Android posts it asynchronously, and only once until the dialog is shown again.
            cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>Every dialog is dismissed (stand-in helper for a fresh start).</summary>
        public static void DismissAll()
        {
            foreach (var dialog in Showing)
            {
                dialog.DismissSilently();
            }
        }
    }

    /// <summary>An AlertDialog: title, message, optional custom view, item list and up to three buttons, built as real views.</summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();
        private readonly LinearLayout root;
        private readonly TextView titleView;
        private readonly TextView messageView;
        private readonly FrameLayout customPanel;
        private readonly LinearLayout itemsPanel;
        private readonly LinearLayout buttonPanel;

        public AlertDialog(Context context) : base(context)
        {
            root = new LinearLayout(context) { Orientation = Orientation.Vertical };
            titleView = new TextView(context) { Visibility = ViewStates.Gone };
            messageView = new TextView(context) { Visibility = ViewStates.Gone };
            customPanel = new FrameLayout(context);
            itemsPanel = new LinearLayout(context) { Orientation = Orientation.Vertical };
            buttonPanel = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            root.AddView(titleView);
            root.AddView(messageView);
            root.AddView(itemsPanel);
            root.AddView(customPanel);
            root.AddView(buttonPanel);
            Window.SetContentView(root);
        }

        /// <summary>
        /// The theme resource id is ignored, unlike Android.
        /// </summary>
        public AlertDialog(Context context, int themeResId) : this(context)
        {
        }

        protected AlertDialog(Context context, bool cancelable, EventHandler cancelHandler) : this(context)
        {
            SetCancelable(cancelable);
            if (cancelHandler != null)
            {
                CancelEvent += cancelHandler;
            }
        }

        public string Message
        {
            get { return messageView.Text; }
        }

        /// <summary>The custom view set with SetView (stand-in helper).</summary>
        public View CustomView { get; private set; }

        /// <summary>The item rows set with SetItems (stand-in helper).</summary>
        public IList<View> ItemViews
        {
            get
            {
                var list = new List<View>();
                for (int i = 0; i < itemsPanel.ChildCount; i++)
                {
                    list.Add(itemsPanel.GetChildAt(i));
                }
                return list;
            }
        }

        /// <summary>The buttons, positive, negative, neutral, as present (stand-in helper).</summary>
        public IList<Button> Buttons
        {
            get
            {
                var list = new List<Button>();
                foreach (var which in new[] { DialogInterface.ButtonPositive, DialogInterface.ButtonNegative, DialogInterface.ButtonNeutral })
                {
                    if (buttons.TryGetValue(which, out Button b))
                    {
                        list.Add(b);
                    }
                }
                return list;
            }
        }

        public ListView ListView
        {
            // Always null, because items are rows in a LinearLayout, whereas Android returns its
            // ListView once items have been set.
            get { return null; }
        }

        public override void SetTitle(Java.Lang.ICharSequence title)
        {
            base.SetTitle(title);
            titleView.Text = title?.ToString();
            titleView.Visibility = string.IsNullOrEmpty(titleView.Text) ? ViewStates.Gone : ViewStates.Visible;
        }

        public override void SetTitle(int titleId)
        {
            SetTitle(Context?.GetString(titleId));
        }

        public void SetMessage(Java.Lang.ICharSequence message)
        {
            SetMessage(message?.ToString());
        }

        public void SetMessage(string message)
        {
            messageView.Text = message;
            messageView.Visibility = string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible;
        }

        public void SetView(View view)
        {
            customPanel.RemoveAllViews();
            CustomView = view;
            if (view != null)
            {
                if (view.Parent is ViewGroup parent)
                {
                    parent.RemoveView(view);
                }
                customPanel.AddView(view);
            }
        }

        /// <summary>
        /// The four spacing values are ignored, whereas Android applies them as padding around the
        /// custom view.
        /// </summary>
        public void SetView(View view, int viewSpacingLeft, int viewSpacingTop, int viewSpacingRight, int viewSpacingBottom)
        {
            SetView(view);
        }

        /// <summary>
        /// Does nothing, so no icon is shown, whereas Android displays it beside the title.
        /// </summary>
        public void SetIcon(int resId)
        {
        }

        public void SetIcon(Android.Graphics.Drawables.Drawable icon)
        {
        }

        public Button GetButton(int whichButton)
        {
            return buttons.TryGetValue(whichButton, out Button button) ? button : null;
        }

        public void SetButton(int whichButton, Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButton(whichButton, text?.ToString(), handler);
        }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            AddButton(whichButton, text, handler == null ? null : new Action<int>(which => handler(this, new DialogClickEventArgs(which))));
        }

        public void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener)
        {
            AddButton(whichButton, text, listener == null ? null : new Action<int>(which => listener.OnClick(this, which)));
        }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButton(DialogInterface.ButtonPositive, text, handler);
        }

        public void SetButton(Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButton(DialogInterface.ButtonPositive, text?.ToString(), handler);
        }

        internal void AddButton(int which, string text, Action<int> onClick)
        {
            if (!buttons.TryGetValue(which, out Button button))
            {
                button = new Button(Context);
                buttons[which] = button;
                buttonPanel.RemoveAllViews();
                foreach (var b in Buttons)
                {
                    buttonPanel.AddView(b);
                }
            }
            button.Text = text;
            button.SetOnClickListener(new Android.Views.View.ClickListener(v =>
            {
                onClick?.Invoke(which);
                Dismiss();
            }));
        }

        internal void SetItems(string[] items, Action<int> onClick, bool[] checkedItems, int checkedItem, bool multi, Action<int, bool> onMulti)
        {
            itemsPanel.RemoveAllViews();
            if (items == null)
            {
                return;
            }
            for (int i = 0; i < items.Length; i++)
            {
                int index = i;
                View row;
                if (checkedItems != null || checkedItem >= -1 && (multi || checkedItem != -2))
                {
                    var check = multi ? (CompoundButton)new CheckBox(Context) : new RadioButton(Context);
                    check.Text = items[i];
                    check.Checked = multi ? checkedItems != null && i < checkedItems.Length && checkedItems[i] : i == checkedItem;
                    row = check;
                }
                else
                {
                    row = new TextView(Context) { Text = items[i] };
                }
                row.SetOnClickListener(new Android.Views.View.ClickListener(v =>
                {
                    if (multi)
                    {
                        var cb = (CompoundButton)v;
                        cb.Checked = !cb.Checked;
                        onMulti?.Invoke(index, cb.Checked);
                        return;
                    }
                    if (v is CompoundButton rb)
                    {
                        for (int k = 0; k < itemsPanel.ChildCount; k++)
                        {
                            ((CompoundButton)itemsPanel.GetChildAt(k)).Checked = k == index;
                        }
                    }
                    onClick?.Invoke(index);
                    if (!(v is CompoundButton))
                    {
                        Dismiss();
                    }
                }));
                itemsPanel.AddView(row);
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();
            private bool cancelable = true;

            public Builder(Context context)
            {
                Context = context;
            }

            /// <summary>
            /// The theme resource id is ignored, unlike Android.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
            }

            public Context Context { get; }

            public Builder SetTitle(string title)
            {
                steps.Add(d => d.SetTitle(title));
                return this;
            }

            public Builder SetTitle(Java.Lang.ICharSequence title)
            {
                return SetTitle(title?.ToString());
            }

            public Builder SetTitle(int titleId)
            {
                return SetTitle(Context.GetString(titleId));
            }

            public Builder SetMessage(string message)
            {
                steps.Add(d => d.SetMessage(message));
                return this;
            }

            public Builder SetMessage(Java.Lang.ICharSequence message)
            {
                return SetMessage(message?.ToString());
            }

            public Builder SetMessage(int messageId)
            {
                return SetMessage(Context.GetString(messageId));
            }

            /// <summary>
            /// Icons are dropped, whereas Android's Builder passes them to the dialog it builds.
            /// </summary>
            public Builder SetIcon(int iconId)
            {
                return this;
            }

            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon)
            {
                return this;
            }

            public Builder SetView(View view)
            {
                steps.Add(d => d.SetView(view));
                return this;
            }

            public Builder SetView(int layoutResId)
            {
                steps.Add(d => d.SetView(LayoutInflater.From(Context).Inflate(layoutResId, null)));
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            private Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton(which, text, handler));
                return this;
            }

            private Builder Button(int which, string text, IDialogInterfaceOnClickListener listener)
            {
                steps.Add(d => d.SetButton(which, text, listener));
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(DialogInterface.ButtonPositive, text, handler);
            }

            public Builder SetPositiveButton(Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(DialogInterface.ButtonPositive, text?.ToString(), handler);
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(DialogInterface.ButtonPositive, Context.GetString(textId), handler);
            }

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener)
            {
                return Button(DialogInterface.ButtonPositive, text, listener);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(DialogInterface.ButtonNegative, text, handler);
            }

            public Builder SetNegativeButton(Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(DialogInterface.ButtonNegative, text?.ToString(), handler);
            }

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(DialogInterface.ButtonNegative, Context.GetString(textId), handler);
            }

            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener)
            {
                return Button(DialogInterface.ButtonNegative, text, listener);
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(DialogInterface.ButtonNeutral, text, handler);
            }

            public Builder SetNeutralButton(Java.Lang.ICharSequence text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(DialogInterface.ButtonNeutral, text?.ToString(), handler);
            }

            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(DialogInterface.ButtonNeutral, Context.GetString(textId), handler);
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetItems(items, which => handler?.Invoke(d, new DialogClickEventArgs(which)), null, -2, false, null));
                return this;
            }

            public Builder SetItems(Java.Lang.ICharSequence[] items, EventHandler<DialogClickEventArgs> handler)
            {
                return SetItems(Array.ConvertAll(items, i => i?.ToString()), handler);
            }

            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener)
            {
                steps.Add(d => d.SetOnDismissListener(listener));
                return this;
            }

            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
            {
                steps.Add(d => d.SetOnCancelListener(listener));
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(Context);
                foreach (var step in steps)
                {
                    step(dialog);
                }
                dialog.SetCancelable(cancelable);
                dialog.SetCanceledOnTouchOutside(cancelable);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        private readonly EventHandler<DateSetEventArgs> callBack;

        public DatePickerDialog(Context context) : this(context, (EventHandler<DateSetEventArgs>)null, DateTime.Today.Year, DateTime.Today.Month - 1, DateTime.Today.Day)
        {
        }

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            this.callBack = callBack;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetView(DatePicker);
            SetButton(DialogInterface.ButtonPositive, "OK", (s, e) => OnDateSet());
            // The button labels are fixed English text, whereas Android takes localized strings
            // from resources. The negative button only dismisses the dialog, so no cancel listener
            // or CancelEvent fires; Android's DatePickerDialog calls cancel() for it.
            SetButton(DialogInterface.ButtonNegative, "Cancel", (EventHandler<DialogClickEventArgs>)null);
        }

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth)
            : this(context, (EventHandler<DateSetEventArgs>)null, year, month, dayOfMonth)
        {
            Listener = listener;
        }

        /// <summary>
        /// The theme resource id is ignored, unlike Android.
        /// </summary>
        public DatePickerDialog(Context context, int themeResId, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : this(context, callBack, year, monthOfYear, dayOfMonth)
        {
        }

        public DatePickerDialog(Context context, int themeResId, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth)
            : this(context, listener, year, monthOfYear, dayOfMonth)
        {
        }

        private IOnDateSetListener Listener { get; set; }

        public DatePicker DatePicker { get; }

        public event EventHandler<DateSetEventArgs> DateSet;

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            DatePicker.UpdateDate(year, month, dayOfMonth);
        }

        private void OnDateSet()
        {
            var args = new DateSetEventArgs(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
            Listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
            callBack?.Invoke(this, args);
            DateSet?.Invoke(this, args);
        }

        public interface IOnDateSetListener : IJavaObject, IDisposable
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DatePicker view, int year, int month, int dayOfMonth)
            {
                View = view;
                Year = year;
                Month = month;
                DayOfMonth = dayOfMonth;
            }

            public DatePicker View { get; }

            public int Year { get; }

            /// <summary>Zero-based month, as Android gives it.</summary>
            public int Month { get; }

            public int DayOfMonth { get; }

            public DateTime Date
            {
                get { return new DateTime(Year, Month + 1, DayOfMonth); }
            }
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        private readonly EventHandler<TimeSetEventArgs> callBack;

        /// <summary>
        /// No TimePicker view is created and is24HourView is ignored; the time comes only from Hour
        /// and Minute. Android shows a time picker in the chosen 12- or 24-hour mode. The negative
        /// button likewise only dismisses, without cancelling.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            this.callBack = callBack;
            Hour = hourOfDay;
            Minute = minute;
            SetButton(DialogInterface.ButtonPositive, "OK", (s, e) => this.callBack?.Invoke(this, new TimeSetEventArgs(Hour, Minute)));
            SetButton(DialogInterface.ButtonNegative, "Cancel", (EventHandler<DialogClickEventArgs>)null);
        }

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : this(context, (EventHandler<TimeSetEventArgs>)null, hourOfDay, minute, is24HourView)
        {
            // The listener receives null for the view, whereas Android passes its TimePicker.
            SetButton(DialogInterface.ButtonPositive, "OK", (s, e) => listener?.OnTimeSet(null, Hour, Minute));
        }

        public int Hour { get; set; }

        public int Minute { get; set; }

        public interface IOnTimeSetListener : IJavaObject, IDisposable
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }
}
