// Stand-in for Android (Mono.Android): Android.App.Activity with its lifecycle, content view, options menu, results and permissions.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    public class Activity : ContextThemeWrapper, Android.Views.Window.ICallback, Android.Views.KeyEvent.ICallback, Android.Views.View.IOnCreateContextMenuListener
    {
        private Window window;
        private LayoutInflater inflater;
        private FragmentManager fragmentManager;
        private IMenu optionsMenu;
        private string title;

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>Where the activity is in its lifecycle (stand-in helper).</summary>
        public ActivityState State { get; internal set; }

        /// <summary>The activity that started this one for a result, the request code and the result callback (stand-in).</summary>
        internal Activity ResultTo { get; set; }

        internal int ResultRequestCode { get; set; } = -1;

        internal Action<int, Result, Intent> ResultCallback { get; set; }

        public Result ResultCode { get; private set; } = Result.Canceled;

        public Intent ResultData { get; private set; }

        public Intent Intent { get; set; }

        public Application Application
        {
            get { return Application.Current ?? (Application)Application.Context; }
        }

        public override Context ApplicationContext
        {
            get { return Application.Context; }
        }

        public Activity Parent
        {
            get { return null; }
        }

        public virtual Window Window
        {
            get
            {
                if (window == null)
                {
                    window = new Window(this);
                }
                return window;
            }
        }

        public virtual LayoutInflater LayoutInflater
        {
            get
            {
                if (inflater == null)
                {
                    inflater = new LayoutInflater(this);
                }
                return inflater;
            }
        }

        public virtual MenuInflater MenuInflater
        {
            get { return new MenuInflater(this); }
        }

        public FragmentManager FragmentManager
        {
            get
            {
                if (fragmentManager == null)
                {
                    fragmentManager = new FragmentManager(this);
                }
                return fragmentManager;
            }
        }

        public View CurrentFocus
        {
            get { return Window.CurrentFocus; }
        }

        public bool IsFinishing { get; private set; }

        public string Title
        {
            get { return title; }
            // The title is only stored here; Android's setTitle also updates the title shown in
            // the window or action bar.
            set { title = value; }
        }

        public Java.Lang.ICharSequence TitleFormatted
        {
            get { return title == null ? null : new Java.Lang.String(title); }
            set { title = value?.ToString(); }
        }

        public void SetTitle(int titleId)
        {
            title = GetString(titleId);
        }

        public ScreenOrientation RequestedOrientation { get; set; }

        public ComponentName ComponentName
        {
            get { return new ComponentName(PackageName, GetType().FullName); }
        }

        /// <summary>The options menu as built by OnCreateOptionsMenu/OnPrepareOptionsMenu (stand-in helper for the Device).</summary>
        public IMenu OptionsMenu
        {
            get
            {
                if (optionsMenu == null)
                {
                    var menu = new Menu(this);
                    if (OnCreateOptionsMenu(menu))
                    {
                        optionsMenu = menu;
                    }
                    else
                    {
                        return null;
                    }
                }
                OnPrepareOptionsMenu(optionsMenu);
                return optionsMenu;
            }
        }

        /// <summary>Selects an options-menu item as a user tap would (stand-in helper).</summary>
        public bool PerformOptionsItemSelected(IMenuItem item)
        {
            if (item is MenuItem standIn && standIn.Invoke())
            {
                return true;
            }
            return OnOptionsItemSelected(item) || OnMenuItemSelected(0, item);
        }

        // Lifecycle: called by ActivityStack.

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnUserInteraction()
        {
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

        public virtual void OnContentChanged()
        {
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back is handled on key down here, so OnBackPressed runs at once; Android's default
            // only starts tracking the key on down and calls OnBackPressed from OnKeyUp, which in
            // this stub always returns false.
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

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

        public virtual View OnCreateView(string name, Context context, Android.Util.IAttributeSet attrs)
        {
            return null;
        }

        public virtual View OnCreateView(View parent, string name, Context context, Android.Util.IAttributeSet attrs)
        {
            return OnCreateView(name, context, attrs);
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return false;
        }

        public virtual bool OnPrepareOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            return false;
        }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual void OnAttachFragment(Fragment fragment)
        {
        }

        // Content.

        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContentView(layoutResID);
            OnContentChanged();
        }

        public virtual void SetContentView(View view)
        {
            Window.SetContentView(view);
            OnContentChanged();
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            SetContentView(view);
        }

        public virtual View FindViewById(int id)
        {
            return Window.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return FindViewById(id) as T;
        }

        // Threads.

        public void RunOnUiThread(Action action)
        {
            MainThreadQueue.RunOnMainThread(action);
        }

        public void RunOnUiThread(Java.Lang.IRunnable action)
        {
            MainThreadQueue.RunOnMainThread(action.Run);
        }

        // Starting other activities, results.

        public override void StartActivity(Intent intent)
        {
            ActivityStack.Start(this, intent, -1, null);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityStack.Start(this, intent, requestCode, null);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options)
        {
            // The options bundle is ignored here, whereas Android applies it to the launch (for
            // example, its transition animations).
            StartActivityForResult(intent, requestCode);
        }

        public void StartActivityForResult(Type activityType, int requestCode)
        {
            StartActivityForResult(new Intent(this, activityType), requestCode);
        }

        public void SetResult([GeneratedEnum] Result resultCode)
        {
            ResultCode = resultCode;
            ResultData = null;
        }

        public void SetResult([GeneratedEnum] Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            ActivityStack.RequestFinish(this);
        }

        public void FinishAffinity()
        {
            ActivityStack.FinishAffinity(this);
        }

        public void FinishActivity(int requestCode)
        {
            ActivityStack.FinishActivity(this, requestCode);
        }

        public virtual void RequestPermissions(string[] permissions, int requestCode)
        {
            ActivityStack.RequestPermissions(this, permissions, requestCode, null);
        }

        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            // Always false in this stub; Android returns true when the app asked for this
            // permission before and the user denied it.
            return false;
        }

        public Android.Views.InputMethods.InputMethodManager InputMethodManager
        {
            get { return Android.Views.InputMethods.InputMethodManager.Instance; }
        }

        // Internal lifecycle entry points (protected virtuals can only be called from here).

        internal void PerformCreate(Bundle savedInstanceState)
        {
            State = ActivityState.Created;
            OnCreate(savedInstanceState);
            // Only OnActivityCreated reaches the registered lifecycle callbacks in this stub;
            // Android also reports started, resumed, paused, stopped and destroyed to them.
            foreach (var callback in Application.LifecycleCallbacks.ToArray())
            {
                callback.OnActivityCreated(this, savedInstanceState);
            }
            OnPostCreate(savedInstanceState);
        }

        internal void PerformStart()
        {
            if (State == ActivityState.Stopped)
            {
                OnRestart();
            }
            State = ActivityState.Started;
            OnStart();
        }

        internal void PerformResume()
        {
            State = ActivityState.Resumed;
            OnResume();
            OnPostResume();
            OnWindowFocusChanged(true);
        }

        internal void PerformPause()
        {
            State = ActivityState.Paused;
            OnPause();
            OnWindowFocusChanged(false);
        }

        internal void PerformStop()
        {
            State = ActivityState.Stopped;
            OnStop();
        }

        internal void PerformDestroy()
        {
            State = ActivityState.Destroyed;
            OnDestroy();
            foreach (var dialog in Dialog.Showing)
            {
                if (dialog.Context == this)
                {
                    dialog.DismissSilently();
                }
            }
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        public override string ToString()
        {
            return GetType().FullName + "@" + Handle.ToString("x");
        }
    }
}

namespace Android.Views
{
    public class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper()
        {
        }

        /// <summary>
        /// The theme resource id is ignored here; Android's ContextThemeWrapper applies that theme
        /// to the wrapped context.
        /// </summary>
        public ContextThemeWrapper(Android.Content.Context @base, int themeResId) : base(@base)
        {
        }

        protected ContextThemeWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
