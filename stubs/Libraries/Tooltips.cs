// Stand-in for the ToolTips binding (Com.Tomergoldst.Tooltips): ToolTipsManager keeps the tips it shows (ShownTips) and
// tells its listener when one is dismissed. Nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Com.Tomergoldst.Tooltips
{
    /// <summary>
    /// A tip to show by an anchor view.
    /// </summary>
    public class ToolTip : Java.Lang.Object
    {
        internal ToolTip(Builder builder)
        {
            Context = builder.Context;
            AnchorView = builder.AnchorView;
            RootView = builder.RootView;
            Message = builder.Message;
            Position = builder.Position;
        }

        public Context Context { get; private set; }

        public View AnchorView { get; private set; }

        public ViewGroup RootView { get; private set; }

        public string Message { get; private set; }

        public int Position { get; private set; }

        /// <summary>
        /// Builds a tip.
        /// </summary>
        public class Builder : Java.Lang.Object
        {
            public Builder(Context context, View anchorView, ViewGroup root, string message, int position)
            {
                Context = context;
                AnchorView = anchorView;
                RootView = root;
                Message = message;
                Position = position;
            }

            public Builder(Context context, View anchorView, ViewGroup root, Java.Lang.ICharSequence message, int position)
                : this(context, anchorView, root, message?.ToString(), position)
            {
            }

            internal Context Context { get; private set; }

            internal View AnchorView { get; private set; }

            internal ViewGroup RootView { get; private set; }

            internal string Message { get; private set; }

            internal int Position { get; private set; }

            /// <summary>
            /// In this stub, the colour is ignored and the builder is returned unchanged; the
            /// library's builder keeps the colour for drawing the tip.
            /// </summary>
            public Builder SetBackgroundColor(int color)
            {
                return this;
            }

            /// <summary>
            /// The text colour is ignored in the same way here.
            /// </summary>
            public Builder SetTextColor(int color)
            {
                return this;
            }

            public ToolTip Build()
            {
                return new ToolTip(this);
            }
        }
    }

    /// <summary>
    /// Shows and dismisses tips.
    /// </summary>
    public class ToolTipsManager : Java.Lang.Object
    {
        private readonly Dictionary<View, ToolTip> shown = new Dictionary<View, ToolTip>();
        private readonly ITipListener listener;

        public ToolTipsManager()
        {
        }

        public ToolTipsManager(ITipListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// The tips on screen (stand-in helper).
        /// </summary>
        public IList<ToolTip> ShownTips
        {
            get
            {
                return new List<ToolTip>(shown.Values);
            }
        }

        /// <summary>
        /// Nothing is drawn here, and the anchor view itself is returned as the tip's handle; the
        /// library instead creates a separate tip view and returns that. Because the anchor stands
        /// in for the tip view, IsVisible and Dismiss must be given the anchor here.
        /// </summary>
        public View Show(ToolTip toolTip)
        {
            if (toolTip?.AnchorView == null || shown.ContainsKey(toolTip.AnchorView))
            {
                return null;
            }
            shown[toolTip.AnchorView] = toolTip;
            return toolTip.AnchorView;
        }

        public bool IsVisible(View tipView)
        {
            return tipView != null && shown.ContainsKey(tipView);
        }

        public bool Dismiss(View tipView, bool byUser)
        {
            if (tipView == null || !shown.ContainsKey(tipView))
            {
                return false;
            }
            shown.Remove(tipView);
            listener?.OnTipDismissed(tipView, tipView.Id, byUser);
            return true;
        }

        /// <summary>
        /// Hears tips being dismissed.
        /// </summary>
        [Register("com/tomergoldst/tooltips/ToolTipsManager$TipListener", "", "")]
        public interface ITipListener : IJavaObject, IDisposable
        {
            void OnTipDismissed(View view, int anchorViewId, bool byUser);
        }
    }
}
