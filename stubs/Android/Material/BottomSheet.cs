// Stand-in for the Material Components binding: Google.Android.Material.BottomSheet (BottomSheetDialogFragment,
// BottomSheetDialog, BottomSheetBehavior). A bottom sheet dialog puts its content in a FrameLayout with the id
// design_bottom_sheet inside a CoordinatorLayout, as Material does; it is shown like any dialog (Dialog.Showing,
// DialogFragment.Showing).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.BottomSheet
{
    /// <summary>
    /// A dialog that slides up from the bottom.
    /// </summary>
    public class BottomSheetDialog : AppCompatDialog
    {
        private CoordinatorLayout coordinator;
        private FrameLayout bottomSheet;

        public BottomSheetDialog(Context context)
            : base(context)
        {
        }

        public BottomSheetDialog(Context context, int theme)
            : base(context, theme)
        {
        }

        protected BottomSheetDialog(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public BottomSheetBehavior Behavior
        {
            get
            {
                EnsureContainer();
                return BottomSheetBehavior.From(bottomSheet);
            }
        }

        public override void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));
        }

        public override void SetContentView(View view)
        {
            EnsureContainer();
            bottomSheet.RemoveAllViews();
            if (view != null)
            {
                var parent = view.Parent as ViewGroup;
                parent?.RemoveView(view);
                bottomSheet.AddView(view);
            }
            base.SetContentView(coordinator);
        }

        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            if (view != null)
            {
                view.LayoutParameters = @params;
            }
            SetContentView(view);
        }

        private void EnsureContainer()
        {
            if (coordinator != null)
            {
                return;
            }
            coordinator = new CoordinatorLayout(Context);
            int id = global::Android.Content.Res.ResourceTable.IdOf("Id", "design_bottom_sheet");
            bottomSheet = new FrameLayout(Context);
            // When the design_bottom_sheet id cannot be looked up (0), the sheet frame is left
            // without an id; in Material the sheet container always carries it.
            if (id != 0)
            {
                bottomSheet.Id = id;
            }
            coordinator.AddView(bottomSheet);
        }
    }

    /// <summary>
    /// A DialogFragment whose dialog is a BottomSheetDialog.
    /// </summary>
    [Register("com/google/android/material/bottomsheet/BottomSheetDialogFragment", DoNotGenerateAcw = true)]
    public class BottomSheetDialogFragment : AppCompatDialogFragment
    {
        public BottomSheetDialogFragment()
        {
        }

        protected BottomSheetDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new BottomSheetDialog(Context, Theme);
        }
    }

    /// <summary>
    /// The state of a bottom sheet (peek height, expanded, collapsed, hidden), kept per sheet view.
    /// </summary>
    public class BottomSheetBehavior : CoordinatorLayout.Behavior
    {
        public const int StateCollapsed = 4;
        public const int StateHidden = 5;
        public const int PeekHeightAuto = -1;

        private static readonly ConditionalWeakTable<View, BottomSheetBehavior> behaviors = new ConditionalWeakTable<View, BottomSheetBehavior>();
        private readonly List<BottomSheetCallback> callbacks = new List<BottomSheetCallback>();
        private int state = StateCollapsed;

        public BottomSheetBehavior()
        {
        }

        public BottomSheetBehavior(Context context, IAttributeSet attrs)
        {
        }

        public static BottomSheetBehavior From(View view)
        {
            if (view == null)
            {
                throw new Java.Lang.IllegalArgumentException("The view is not a child of CoordinatorLayout");
            }
            // Any non-null view gets a behaviour here, made on the first request and reused while
            // the view lives; Material's From instead throws unless the view's layout parameters
            // are CoordinatorLayout ones holding a BottomSheetBehavior.
            return behaviors.GetValue(view, v => new BottomSheetBehavior { SheetView = v });
        }

        internal View SheetView { get; private set; }

        /// <summary>
        /// The peek height is only stored here; unlike Material, setting it lays nothing out.
        /// </summary>
        public int PeekHeight { get; set; } = PeekHeightAuto;

        public int State
        {
            get
            {
                return state;
            }
            set
            {
                if (state == value)
                {
                    return;
                }
                // The new state takes effect at once and each callback hears only that state; the
                // sheet view is not moved, whereas Material slides the sheet and can report
                // settling first.
                state = value;
                foreach (var callback in callbacks.ToArray())
                {
                    callback.OnStateChanged(SheetView, value);
                }
            }
        }

        /// <summary>
        /// Hears the sheet's state changes.
        /// </summary>
        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            public abstract void OnStateChanged(View bottomSheet, int newState);
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    /// <summary>
    /// A FrameLayout that coordinates its children's behaviours (no behaviour runs here).
    /// </summary>
    [Register("androidx/coordinatorlayout/widget/CoordinatorLayout", DoNotGenerateAcw = true)]
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context)
            : base(context)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected CoordinatorLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// A behaviour attached to a child of a CoordinatorLayout.
        /// </summary>
        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior()
            {
            }

            protected Behavior(Context context, IAttributeSet attrs)
            {
            }
        }

        /// <summary>
        /// The layout parameters of a CoordinatorLayout child.
        /// </summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source)
                : base(source)
            {
            }

            public Behavior Behavior { get; set; }

            public int Gravity { get; set; }
        }
    }
}
