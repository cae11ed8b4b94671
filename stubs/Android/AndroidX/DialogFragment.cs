// Stand-in for the AndroidX Fragment binding: AndroidX.Fragment.App.DialogFragment. Show(manager, tag) adds the fragment;
// when it starts, its Dialog (OnCreateDialog, SetupDialog, the OnCreateView view as content) is shown and the fragment
// is listed in DialogFragment.Showing until it is dismissed.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// A fragment that shows a dialog.
    /// </summary>
    [Register("androidx/fragment/app/DialogFragment", DoNotGenerateAcw = true)]
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        private static readonly List<DialogFragment> showing = new List<DialogFragment>();
        private Dialog dialog;
        private bool cancelable = true;
        private bool dismissed;
        private bool viewDestroyed;
        private int style;
        private int theme;

        public DialogFragment()
        {
        }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The dialog fragments whose dialog is on screen, oldest first (for the Device).
        /// </summary>
        public static IList<DialogFragment> Showing
        {
            get
            {
                lock (showing)
                {
                    return showing.ToArray();
                }
            }
        }

        public Dialog Dialog
        {
            get
            {
                return dialog;
            }
        }

        public bool Cancelable
        {
            get
            {
                return cancelable;
            }
            set
            {
                cancelable = value;
                dialog?.SetCancelable(value);
            }
        }

        public bool ShowsDialog { get; set; } = true;

        public int Theme
        {
            get
            {
                return theme;
            }
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = false;
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        public virtual void Dismiss()
        {
            DismissInternal(false);
        }

        private void DismissInternal(bool allowStateLoss)
        {
            if (dismissed)
            {
                return;
            }
            dismissed = true;
            if (dialog != null)
            {
                dialog.SetOnDismissListener(null);
                dialog.Dismiss();
            }
            Unlist();
            viewDestroyed = true;
            var fragmentManager = FragmentManager;
            if (fragmentManager != null)
            {
                fragmentManager.BeginTransaction().Remove(this).Commit();
            }
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(RequireContext(), Theme);
        }

        /// <summary>
        /// The body is empty in this stub, whereas in AndroidX SetupDialog applies the style: it
        /// requests a window without a title for the no-title, no-frame and no-input styles, and it
        /// makes no-input dialogs untouchable and unfocusable.
        /// </summary>
        public virtual void SetupDialog(Dialog dialog, int style)
        {
        }

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!viewDestroyed)
            {
                DismissInternal(true);
            }
        }

        public override LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            var inflater = base.OnGetLayoutInflater(savedInstanceState);
            if (!ShowsDialog)
            {
                return inflater;
            }
            if (dialog == null)
            {
                dialog = OnCreateDialog(savedInstanceState);
                SetupDialog(dialog, style);
            }
            return dialog != null ? LayoutInflater.From(dialog.Context) : inflater;
        }

        internal override void OnViewReady(View created)
        {
            if (!ShowsDialog || dialog == null)
            {
                return;
            }
            if (created != null)
            {
                if (created.Parent != null)
                {
                    throw new Java.Lang.IllegalStateException("DialogFragment can not be attached to a container view");
                }
                dialog.SetContentView(created);
            }
            var activity = Activity;
            if (activity != null)
            {
                dialog.OwnerActivity = activity;
            }
            dialog.SetCancelable(cancelable);
            dialog.SetOnCancelListener(this);
            dialog.SetOnDismissListener(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            if (dialog != null && ShowsDialog)
            {
                viewDestroyed = false;
                dialog.Show();
                lock (showing)
                {
                    if (!showing.Contains(this))
                    {
                        showing.Add(this);
                    }
                }
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            dialog?.Hide();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (dialog != null)
            {
                viewDestroyed = true;
                dialog.SetOnDismissListener(null);
                dialog.Dismiss();
                if (!dismissed)
                {
                    OnDismiss(dialog);
                }
                dialog = null;
            }
            Unlist();
        }

        private void Unlist()
        {
            lock (showing)
            {
                showing.Remove(this);
            }
        }
    }
}

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// The AppCompat base dialog.
    /// </summary>
    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context)
            : base(context)
        {
        }

        public AppCompatDialog(Context context, int theme)
            : base(context, theme)
        {
        }

        protected AppCompatDialog(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    /// <summary>
    /// A DialogFragment whose dialog is an AppCompatDialog.
    /// </summary>
    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public AppCompatDialogFragment()
        {
        }

        protected AppCompatDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AppCompatDialog(Context, Theme);
        }

        public override void SetupDialog(Dialog dialog, int style)
        {
            // This only calls the empty base method, whereas the AppCompat version requests no
            // title on an AppCompatDialog for the no-title, no-frame and no-input styles.
            base.SetupDialog(dialog, style);
        }
    }
}
