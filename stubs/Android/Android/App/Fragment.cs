// Stand-in for Android (Mono.Android): the platform Android.App.Fragment, FragmentManager and FragmentTransaction (the old, non-AndroidX ones).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Activity Activity { get; internal set; }

        public Context Context
        {
            get { return Activity; }
        }

        public Bundle Arguments { get; set; }

        public View View { get; internal set; }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public bool IsAdded { get; internal set; }

        public bool IsRemoving { get; internal set; }

        public bool IsVisible
        {
            get { return IsAdded && View != null && View.Visibility == ViewStates.Visible; }
        }

        public FragmentManager FragmentManager { get; internal set; }

        public Android.Content.Res.Resources Resources
        {
            get { return Activity?.Resources ?? Android.Content.Res.Resources.System; }
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
        }

        public void StartActivity(Intent intent)
        {
            Activity.StartActivity(intent);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityStack.Start(Activity, intent, requestCode, OnActivityResult);
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            ActivityStack.RequestPermissions(Activity, permissions, requestCode, OnRequestPermissionsResult);
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        internal void Attach(Activity activity, FragmentManager manager, ViewGroup container)
        {
            Activity = activity;
            FragmentManager = manager;
            IsAdded = true;
            OnAttach(activity);
            OnCreate(null);
            View = OnCreateView(activity.LayoutInflater, container, null);
            if (View != null)
            {
                container?.AddView(View);
                OnViewCreated(View, null);
            }
            OnActivityCreated(null);
            OnStart();
            OnResume();
        }

        internal void Detach()
        {
            IsRemoving = true;
            OnPause();
            OnStop();
            if (View?.Parent is ViewGroup parent)
            {
                parent.RemoveView(View);
            }
            OnDestroyView();
            OnDestroy();
            OnDetach();
            IsAdded = false;
            IsRemoving = false;
        }
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public Dialog Dialog { get; private set; }

        public bool Cancelable { get; set; } = true;

        public bool ShowsDialog { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Activity);
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual void Dismiss()
        {
            Dialog?.Dismiss();
            FragmentManager?.BeginTransaction().Remove(this).Commit();
        }

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        /// <summary>
        /// Empty here, so dismissing the dialog with Back or Cancel leaves the fragment added,
        /// whereas Android's DialogFragment removes itself when its dialog is dismissed.
        /// </summary>
        public virtual void OnDismiss(IDialogInterface dialog)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog == null)
            {
                Dialog = OnCreateDialog(null);
                if (View != null)
                {
                    Dialog.SetContentView(View);
                }
                Dialog.SetCancelable(Cancelable);
                Dialog.SetOnCancelListener(this);
                Dialog.SetOnDismissListener(this);
            }
            Dialog.Show();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> fragments = new List<Fragment>();

        public FragmentManager(Activity activity)
        {
            Activity = activity;
        }

        internal Activity Activity { get; }

        public IList<Fragment> Fragments
        {
            get { return new List<Fragment>(fragments); }
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            return fragments.Find(f => f.Tag == tag);
        }

        public bool ExecutePendingTransactions()
        {
            return Android.OS.MainThreadQueue.RunPending() > 0;
        }

        internal void DoAdd(int containerViewId, Fragment fragment, string tag)
        {
            if (fragments.Contains(fragment))
            {
                return;
            }
            fragments.Add(fragment);
            fragment.Tag = tag;
            fragment.Id = containerViewId;
            var container = containerViewId == 0 ? null : Activity.FindViewById(containerViewId) as ViewGroup;
            fragment.Attach(Activity, this, container);
        }

        internal void DoRemove(Fragment fragment)
        {
            if (fragments.Remove(fragment))
            {
                fragment.Detach();
            }
        }

        internal void DoReplace(int containerViewId, Fragment fragment, string tag)
        {
            foreach (var f in fragments.FindAll(x => x.Id == containerViewId))
            {
                DoRemove(f);
            }
            DoAdd(containerViewId, fragment, tag);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            operations.Add(() => manager.DoAdd(0, fragment, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            operations.Add(() => manager.DoAdd(containerViewId, fragment, null));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() => manager.DoAdd(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            operations.Add(() => manager.DoReplace(containerViewId, fragment, null));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() => manager.DoReplace(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            operations.Add(() => manager.DoRemove(fragment));
            return this;
        }

        /// <summary>
        /// The name is ignored and nothing goes on a back stack, whereas Android records the
        /// transaction so Back pops it.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            return this;
        }

        /// <summary>
        /// Always returns 0, whereas Android returns the back-stack entry id, or a negative number
        /// when the transaction was not added to the back stack.
        /// </summary>
        public int Commit()
        {
            var ops = operations.ToArray();
            Android.OS.MainThreadQueue.Post(() =>
            {
                foreach (var op in ops)
                {
                    op();
                }
            });
            return 0;
        }

        public int CommitAllowingStateLoss()
        {
            return Commit();
        }
    }
}
