// Stand-in for the AndroidX Fragment binding (AndroidX.Fragment.App): FragmentActivity, Fragment, FragmentManager,
// FragmentTransaction, DialogFragment and FragmentPagerAdapter. Transactions really run the fragment lifecycle and put
// the view made by OnCreateView into its container; a DialogFragment shows its Dialog and is listed in DialogFragment.Showing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// An activity that hosts AndroidX fragments: its lifecycle moves the fragments of SupportFragmentManager, and the
    /// results and permission answers that its fragments asked for go back to them.
    /// </summary>
    [Register("androidx/fragment/app/FragmentActivity", DoNotGenerateAcw = true)]
    public class FragmentActivity : Android.App.Activity
    {
        private FragmentManager supportFragmentManager;
        private readonly Dictionary<int, WeakReference<Fragment>> pendingRequests = new Dictionary<int, WeakReference<Fragment>>();
        private int nextRequestIndex;

        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual FragmentManager SupportFragmentManager
        {
            get
            {
                if (supportFragmentManager == null)
                {
                    supportFragmentManager = new FragmentManager(this, null);
                }
                return supportFragmentManager;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.DispatchState(FragmentStates.StateCreated);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.DispatchState(FragmentStates.StateActivityCreated);
            SupportFragmentManager.ExecutePendingTransactions();
            SupportFragmentManager.DispatchState(FragmentStates.StateStarted);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            SupportFragmentManager.ExecutePendingTransactions();
            SupportFragmentManager.DispatchState(FragmentStates.StateResumed);
        }

        protected override void OnPause()
        {
            base.OnPause();
            SupportFragmentManager.DispatchState(FragmentStates.StateStarted);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SupportFragmentManager.DispatchState(FragmentStates.StateActivityCreated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SupportFragmentManager.DispatchState(FragmentStates.StateInitializing);
        }

        /// <summary>
        /// Results of requests made by a fragment (request code with the fragment's index in the high bits) go to that fragment.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            var fragment = TakeRequestFragment(requestCode);
            if (fragment != null)
            {
                fragment.OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
                return;
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            var fragment = TakeRequestFragment(requestCode);
            if (fragment != null)
            {
                fragment.OnRequestPermissionsResult(requestCode & 0xffff, permissions, grantResults);
                return;
            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public virtual void OnAttachFragment(Fragment fragment)
        {
        }

        internal int RegisterRequest(Fragment fragment, int requestCode)
        {
            if ((requestCode & unchecked((int)0xffff0000)) != 0)
            {
                throw new Java.Lang.IllegalArgumentException("Can only use lower 16 bits for requestCode");
            }
            lock (pendingRequests)
            {
                nextRequestIndex = nextRequestIndex % 0x7ffe + 1;
                pendingRequests[nextRequestIndex] = new WeakReference<Fragment>(fragment);
                return (nextRequestIndex << 16) + (requestCode & 0xffff);
            }
        }

        private Fragment TakeRequestFragment(int requestCode)
        {
            int index = (requestCode >> 16) & 0x7fff;
            if (index == 0)
            {
                return null;
            }
            lock (pendingRequests)
            {
                WeakReference<Fragment> reference;
                if (!pendingRequests.TryGetValue(index, out reference))
                {
                    return null;
                }
                pendingRequests.Remove(index);
                Fragment fragment;
                return reference.TryGetTarget(out fragment) ? fragment : null;
            }
        }
    }

    /// <summary>
    /// A piece of an activity's user interface with its own lifecycle.
    /// </summary>
    [Register("androidx/fragment/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : Java.Lang.Object
    {
        internal int state = FragmentStates.StateInitializing;
        internal FragmentManager manager;
        internal ViewGroup containerView;
        internal bool added;
        internal bool detached;
        private Bundle arguments;
        private View view;
        private LayoutInflater layoutInflater;

        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        // State.

        public FragmentActivity Activity
        {
            get
            {
                return manager?.Host;
            }
        }

        public Context Context
        {
            get
            {
                return manager?.Host;
            }
        }

        public Bundle Arguments
        {
            get
            {
                return arguments;
            }
            set
            {
                // Throws once the fragment has moved past its initial state under a manager,
                // unlike AndroidX, which throws only when the fragment manager has already saved
                // its state.
                if (manager != null && state > FragmentStates.StateInitializing)
                {
                    throw new Java.Lang.IllegalStateException("Fragment already added and state has been saved");
                }
                arguments = value;
            }
        }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        /// <summary>
        /// The root view made by OnCreateView, while the view exists.
        /// </summary>
        public View View
        {
            get
            {
                return view;
            }
        }

        public FragmentManager FragmentManager
        {
            get
            {
                return manager;
            }
        }

        public bool IsAdded
        {
            get
            {
                return manager != null && added;
            }
        }

        public bool IsRemoving { get; internal set; }

        public bool IsHidden { get; internal set; }

        public bool IsVisible
        {
            get
            {
                // The view's window token is not checked here, unlike AndroidX, where a view that
                // is not attached to a window makes the fragment count as not visible.
                return IsAdded && !IsHidden && view != null && view.Visibility == ViewStates.Visible;
            }
        }

        public bool UserVisibleHint { get; set; } = true;

        public Android.Content.Res.Resources Resources
        {
            get
            {
                return RequireContext().Resources;
            }
        }

        public LayoutInflater LayoutInflater
        {
            get
            {
                if (layoutInflater == null)
                {
                    layoutInflater = OnGetLayoutInflater(null);
                }
                return layoutInflater;
            }
        }

        public FragmentActivity RequireActivity()
        {
            var activity = Activity;
            if (activity == null)
            {
                throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
            }
            return activity;
        }

        public Context RequireContext()
        {
            var context = Context;
            if (context == null)
            {
                throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");
            }
            return context;
        }

        public string GetString(int resId)
        {
            return RequireContext().GetString(resId);
        }

        public string GetString(int resId, params Java.Lang.Object[] formatArgs)
        {
            return RequireContext().GetString(resId, formatArgs);
        }

        /// <summary>
        /// Empty in this stub; in AndroidX this flag decides whether the fragment's options menu
        /// items are shown.
        /// </summary>
        public void SetMenuVisibility(bool menuVisible)
        {
        }

        // Activities, results and permissions.

        public void StartActivity(Intent intent)
        {
            RequireActivity().StartActivity(intent);
        }

        public void StartActivity(Intent intent, Bundle options)
        {
            RequireActivity().StartActivity(intent, options);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            var host = RequireActivity();
            host.StartActivityForResult(intent, host.RegisterRequest(this, requestCode));
        }

        public void StartActivityForResult(Intent intent, int requestCode, Bundle options)
        {
            // The options bundle is dropped in this stub, unlike AndroidX, which passes it on when
            // it starts the activity.
            StartActivityForResult(intent, requestCode);
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var host = RequireActivity();
            host.RequestPermissions(permissions, host.RegisterRequest(this, requestCode));
        }

        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            // Always false in this stub, unlike AndroidX, which asks the host activity whether a
            // rationale should be shown for the permission.
            return false;
        }

        // Lifecycle callbacks.

        public virtual void OnAttach(Context context)
        {
        }

        [Obsolete]
        public virtual void OnAttach(Android.App.Activity activity)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            return RequireActivity().LayoutInflater;
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        [Obsolete]
        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnViewStateRestored(Bundle savedInstanceState)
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

        public virtual void OnHiddenChanged(bool hidden)
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        // Lifecycle steps (called by the FragmentManager).

        internal void PerformCreateView()
        {
            layoutInflater = OnGetLayoutInflater(null);
            // The saved state given to the creation callbacks here and in MoveToState is always
            // null, unlike AndroidX, which passes the saved bundle when a fragment is restored.
            var created = OnCreateView(layoutInflater, containerView, null);
            view = created;
            if (created != null)
            {
                if (containerView != null && created.Parent == null)
                {
                    containerView.AddView(created);
                }
                if (IsHidden)
                {
                    created.Visibility = ViewStates.Gone;
                }
                OnViewCreated(created, null);
            }
            OnViewReady(created);
#pragma warning disable 612, 618
            OnActivityCreated(null);
#pragma warning restore 612, 618
            OnViewStateRestored(null);
        }

        /// <summary>
        /// Runs after OnViewCreated and before OnActivityCreated (a DialogFragment puts the view into its dialog here).
        /// </summary>
        internal virtual void OnViewReady(View created)
        {
        }

        internal void PerformDestroyView()
        {
            OnDestroyView();
            if (view != null)
            {
                var parent = view.Parent as ViewGroup;
                if (parent != null)
                {
                    parent.RemoveView(view);
                }
            }
            view = null;
            layoutInflater = null;
        }

        public override string ToString()
        {
            return GetType().Name + "{" + Handle.ToString("x") + (Tag != null ? " tag=" + Tag : string.Empty) + (Id != 0 ? " id=0x" + Id.ToString("x") : string.Empty) + "}";
        }
    }

    internal static class FragmentStates
    {
        internal const int StateInitializing = 0;
        internal const int StateAttached = 1;
        internal const int StateCreated = 2;
        internal const int StateActivityCreated = 3;
        internal const int StateStarted = 4;
        internal const int StateResumed = 5;
    }

    /// <summary>
    /// The fragments of one activity and the transactions on them. Commit runs on the main-thread queue, as on Android.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        internal const int StateInitializing = FragmentStates.StateInitializing;
        internal const int StateAttached = FragmentStates.StateAttached;
        internal const int StateCreated = FragmentStates.StateCreated;
        internal const int StateActivityCreated = FragmentStates.StateActivityCreated;
        internal const int StateStarted = FragmentStates.StateStarted;
        internal const int StateResumed = FragmentStates.StateResumed;

        private readonly List<Fragment> fragments = new List<Fragment>();
        private readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        private readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        private int currentState = StateInitializing;
        private bool executing;
        private bool executePosted;

        internal FragmentManager(FragmentActivity host, Fragment parent)
        {
            Host = host;
            Parent = parent;
        }

        internal FragmentActivity Host { get; private set; }

        internal Fragment Parent { get; private set; }

        public IList<Fragment> Fragments
        {
            get
            {
                lock (fragments)
                {
                    return fragments.Where(f => f.added).ToList();
                }
            }
        }

        public int BackStackEntryCount
        {
            get
            {
                return backStack.Count;
            }
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            if (tag == null)
            {
                return null;
            }
            lock (fragments)
            {
                return fragments.LastOrDefault(f => f.Tag == tag);
            }
        }

        /// <summary>
        /// Runs the committed transactions now.
        /// </summary>
        public bool ExecutePendingTransactions()
        {
            // A nested call returns false here, unlike AndroidX, which throws
            // IllegalStateException when the manager is already executing transactions.
            if (executing)
            {
                return false;
            }
            bool ran = false;
            executing = true;
            try
            {
                while (true)
                {
                    FragmentTransaction next;
                    lock (pending)
                    {
                        if (pending.Count == 0)
                        {
                            break;
                        }
                        next = pending[0];
                        pending.RemoveAt(0);
                    }
                    next.Run();
                    ran = true;
                }
            }
            finally
            {
                executing = false;
            }
            return ran;
        }

        internal void Enqueue(FragmentTransaction transaction, bool now)
        {
            lock (pending)
            {
                pending.Add(transaction);
            }
            if (now)
            {
                ExecutePendingTransactions();
                return;
            }
            lock (pending)
            {
                if (executePosted)
                {
                    return;
                }
                executePosted = true;
            }
            Android.OS.MainThreadQueue.Post(() =>
            {
                lock (pending)
                {
                    executePosted = false;
                }
                ExecutePendingTransactions();
            });
        }

        internal void AddToBackStack(FragmentTransaction transaction)
        {
            backStack.Add(transaction);
        }

        internal void AddFragment(Fragment fragment)
        {
            lock (fragments)
            {
                if (!fragments.Contains(fragment))
                {
                    fragments.Add(fragment);
                }
            }
            fragment.manager = this;
            fragment.added = true;
            fragment.IsRemoving = false;
            fragment.detached = false;
            MoveToState(fragment, currentState);
        }

        internal void RemoveFragment(Fragment fragment)
        {
            fragment.IsRemoving = true;
            fragment.added = false;
            MoveToState(fragment, StateInitializing);
            lock (fragments)
            {
                fragments.Remove(fragment);
            }
            fragment.manager = null;
        }

        internal void DetachFragment(Fragment fragment)
        {
            if (fragment.detached)
            {
                return;
            }
            fragment.detached = true;
            fragment.added = false;
            MoveToState(fragment, Math.Min(currentState, StateCreated));
        }

        internal void AttachFragment(Fragment fragment)
        {
            if (!fragment.detached)
            {
                return;
            }
            fragment.detached = false;
            fragment.added = true;
            MoveToState(fragment, currentState);
        }

        internal void SetHidden(Fragment fragment, bool hidden)
        {
            if (fragment.IsHidden == hidden)
            {
                return;
            }
            fragment.IsHidden = hidden;
            if (fragment.View != null)
            {
                fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            }
            fragment.OnHiddenChanged(hidden);
        }

        internal IList<Fragment> FragmentsIn(int containerId)
        {
            lock (fragments)
            {
                return fragments.Where(f => f.added && f.Id == containerId && containerId != 0).ToList();
            }
        }

        internal ViewGroup FindContainer(int containerId)
        {
            if (containerId == 0)
            {
                return null;
            }
            View found = Parent != null ? Parent.View?.FindViewById(containerId) : Host?.FindViewById(containerId);
            if (found == null)
            {
                throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + containerId.ToString("x") + " (" + Android.Content.Res.ResourceTable.NameOfAny(containerId) + ") for fragment");
            }
            var group = found as ViewGroup;
            if (group == null)
            {
                throw new Java.Lang.ClassCastException(found.GetType().FullName + " cannot be cast to android.view.ViewGroup");
            }
            return group;
        }

        /// <summary>
        /// Moves every added fragment to the host's new state.
        /// </summary>
        internal void DispatchState(int newState)
        {
            currentState = newState;
            foreach (var fragment in AllFragments())
            {
                if (fragment.manager != this)
                {
                    continue;
                }
                int target = fragment.detached ? Math.Min(newState, StateCreated) : newState;
                MoveToState(fragment, target);
            }
            if (newState == StateInitializing)
            {
                lock (fragments)
                {
                    fragments.Clear();
                }
            }
        }

        private List<Fragment> AllFragments()
        {
            lock (fragments)
            {
                return fragments.ToList();
            }
        }

        internal void MoveToState(Fragment f, int target)
        {
            if (f.state < target)
            {
                if (f.state < StateAttached && target >= StateAttached)
                {
                    f.state = StateAttached;
                    f.OnAttach(Host);
#pragma warning disable 612, 618
                    f.OnAttach((Android.App.Activity)Host);
#pragma warning restore 612, 618
                    Host?.OnAttachFragment(f);
                }
                if (f.state < StateCreated && target >= StateCreated)
                {
                    f.state = StateCreated;
                    f.OnCreate(null);
                }
                if (f.state < StateActivityCreated && target >= StateActivityCreated)
                {
                    f.state = StateActivityCreated;
                    if (f.containerView == null && f.Id != 0)
                    {
                        f.containerView = FindContainer(f.Id);
                    }
                    f.PerformCreateView();
                }
                if (f.state < StateStarted && target >= StateStarted)
                {
                    f.state = StateStarted;
                    f.OnStart();
                }
                if (f.state < StateResumed && target >= StateResumed)
                {
                    f.state = StateResumed;
                    f.OnResume();
                }
            }
            else if (f.state > target)
            {
                if (f.state >= StateResumed && target < StateResumed)
                {
                    f.state = StateStarted;
                    f.OnPause();
                }
                if (f.state >= StateStarted && target < StateStarted)
                {
                    f.state = StateActivityCreated;
                    f.OnStop();
                }
                if (f.state >= StateActivityCreated && target < StateActivityCreated)
                {
                    f.state = StateCreated;
                    f.PerformDestroyView();
                }
                if (f.state >= StateCreated && target < StateCreated)
                {
                    f.state = StateAttached;
                    f.OnDestroy();
                }
                if (f.state >= StateAttached && target < StateAttached)
                {
                    f.state = StateInitializing;
                    f.OnDetach();
                    f.containerView = null;
                }
            }
        }
    }

    /// <summary>
    /// A set of fragment operations, run when committed.
    /// </summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private enum Op
        {
            Add,
            Replace,
            Remove,
            Hide,
            Show,
            Detach,
            Attach
        }

        private sealed class Operation
        {
            public Op Kind;
            public Fragment Fragment;
            public int ContainerId;
            public ViewGroup Container;
            public string Tag;
            public List<Fragment> Removed = new List<Fragment>();
        }

        private readonly FragmentManager manager;
        private readonly List<Operation> operations = new List<Operation>();
        private bool committed;
        private bool addToBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public bool IsEmpty
        {
            get
            {
                return operations.Count == 0;
            }
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            return AddOp(Op.Add, 0, null, fragment, tag);
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            return AddOp(Op.Add, containerViewId, null, fragment, null);
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            return AddOp(Op.Add, containerViewId, null, fragment, tag);
        }

        /// <summary>
        /// Adds a fragment whose view goes into the given container (the pager adapters use it).
        /// </summary>
        internal FragmentTransaction Add(ViewGroup container, Fragment fragment, string tag)
        {
            return AddOp(Op.Add, container.Id, container, fragment, tag);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            return AddOp(Op.Replace, containerViewId, null, fragment, null);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            return AddOp(Op.Replace, containerViewId, null, fragment, tag);
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            return AddOp(Op.Remove, 0, null, fragment, null);
        }

        public FragmentTransaction Hide(Fragment fragment)
        {
            return AddOp(Op.Hide, 0, null, fragment, null);
        }

        public FragmentTransaction Show(Fragment fragment)
        {
            return AddOp(Op.Show, 0, null, fragment, null);
        }

        public FragmentTransaction Detach(Fragment fragment)
        {
            return AddOp(Op.Detach, 0, null, fragment, null);
        }

        public FragmentTransaction Attach(Fragment fragment)
        {
            return AddOp(Op.Attach, 0, null, fragment, null);
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            // The name is not kept, unlike AndroidX, where it becomes the name of the back-stack
            // entry.
            addToBackStack = true;
            return this;
        }

        public int Commit()
        {
            return CommitInternal(false);
        }

        public int CommitAllowingStateLoss()
        {
            // Same as Commit in this stub, which never checks for saved state; in AndroidX, Commit
            // throws after the activity has saved its state, and only this variant allows that.
            return CommitInternal(false);
        }

        public void CommitNowAllowingStateLoss()
        {
            // Back-stack use is not rejected here, unlike AndroidX, where committing now throws
            // IllegalStateException if AddToBackStack was called on the transaction.
            CommitInternal(true);
        }

        private FragmentTransaction AddOp(Op kind, int containerId, ViewGroup container, Fragment fragment, string tag)
        {
            if (fragment == null)
            {
                throw new Java.Lang.NullPointerException("fragment");
            }
            if (tag != null && fragment.Tag != null && fragment.Tag != tag && (kind == Op.Add || kind == Op.Replace))
            {
                throw new Java.Lang.IllegalStateException("Can't change tag of fragment " + fragment + ": was " + fragment.Tag + " now " + tag);
            }
            if (kind == Op.Replace && containerId == 0)
            {
                throw new Java.Lang.IllegalArgumentException("Must use non-zero containerViewId");
            }
            operations.Add(new Operation { Kind = kind, Fragment = fragment, ContainerId = containerId, Container = container, Tag = tag });
            return this;
        }

        private int CommitInternal(bool now)
        {
            if (committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            committed = true;
            manager.Enqueue(this, now);
            return addToBackStack ? manager.BackStackEntryCount : -1;
        }

        internal void Run()
        {
            foreach (var op in operations)
            {
                var f = op.Fragment;
                switch (op.Kind)
                {
                    case Op.Add:
                    case Op.Replace:
                        if (op.Kind == Op.Replace)
                        {
                            foreach (var old in manager.FragmentsIn(op.ContainerId))
                            {
                                if (old != f)
                                {
                                    op.Removed.Add(old);
                                    manager.RemoveFragment(old);
                                }
                            }
                        }
                        // A fragment already added to this manager is skipped silently, unlike
                        // AndroidX, which throws IllegalStateException when the same fragment is
                        // added again.
                        if (f.IsAdded && f.manager == manager)
                        {
                            break;
                        }
                        if (f.manager != null && f.manager != manager)
                        {
                            throw new Java.Lang.IllegalStateException("Fragment " + f + " is already added to another FragmentManager");
                        }
                        if (op.Tag != null)
                        {
                            f.Tag = op.Tag;
                        }
                        // The container id is overwritten without a check, unlike AndroidX, which
                        // throws IllegalStateException when an add or replace would change a
                        // fragment's existing non-zero container id.
                        f.Id = op.ContainerId;
                        f.containerView = op.Container;
                        manager.AddFragment(f);
                        break;
                    case Op.Remove:
                        if (f.manager == manager)
                        {
                            manager.RemoveFragment(f);
                        }
                        break;
                    case Op.Hide:
                        manager.SetHidden(f, true);
                        break;
                    case Op.Show:
                        manager.SetHidden(f, false);
                        break;
                    case Op.Detach:
                        manager.DetachFragment(f);
                        break;
                    case Op.Attach:
                        manager.AttachFragment(f);
                        break;
                }
            }
            if (addToBackStack)
            {
                manager.AddToBackStack(this);
            }
        }
    }
}
