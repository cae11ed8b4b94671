// Stand-in for Android (Mono.Android): Android.Views.ViewGroup and its LayoutParams.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Keeps children in a plain list, sets each child's Parent, calls the OnViewAdded and
    /// OnViewRemoved hooks, and passes attach and detach down the tree; it does no measuring,
    /// layout or drawing.
    /// </summary>
    public abstract class ViewGroup : View, IViewParent, IViewManager
    {
        private readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        /// <summary>The children in order (stand-in helper).</summary>
        public IList<View> Children
        {
            get { return children.AsReadOnly(); }
        }

        public DescendantFocusability DescendantFocusability { get; set; }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public int IndexOfChild(View child)
        {
            return children.IndexOf(child);
        }

        public virtual void AddView(View child)
        {
            AddView(child, -1, child?.LayoutParameters ?? GenerateDefaultLayoutParams());
        }

        public virtual void AddView(View child, int index)
        {
            AddView(child, index, child?.LayoutParameters ?? GenerateDefaultLayoutParams());
        }

        public virtual void AddView(View child, int width, int height)
        {
            AddView(child, -1, new LayoutParams(width, height));
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            AddView(child, -1, @params);
        }

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null)
            {
                throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
            }
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            if (@params != null)
            {
                child.LayoutParameters = @params;
            }
            // Android throws IndexOutOfBoundsException for an index above the child count, but
            // this stub appends the child there, as it does for any negative index.
            if (index < 0 || index > children.Count)
            {
                children.Add(child);
            }
            else
            {
                children.Insert(index, child);
            }
            child.Parent = this;
            OnViewAdded(child);
            if (IsAttachedToWindow)
            {
                child.DispatchAttached();
            }
        }

        /// <summary>
        /// Android throws for params this group does not accept, but this stub stores whatever it
        /// is given.
        /// </summary>
        public void UpdateViewLayout(View view, LayoutParams @params)
        {
            view.LayoutParameters = @params;
        }

        public virtual void RemoveView(View view)
        {
            int index = children.IndexOf(view);
            if (index >= 0)
            {
                RemoveViewAt(index);
            }
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = children[index];
            children.RemoveAt(index);
            bool attached = IsAttachedToWindow;
            child.Parent = null;
            OnViewRemoved(child);
            if (attached)
            {
                child.DispatchDetached();
            }
        }

        public virtual void RemoveAllViews()
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                RemoveViewAt(i);
            }
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void OnViewRemoved(View child)
        {
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        /// <summary>
        /// Empty body. Android records the request and passes it up to the parent, while this stub
        /// keeps nothing.
        /// </summary>
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
        }

        /// <summary>Asks to scroll a child's rectangle into view; nothing scrolls here, so nothing moved.</summary>
        public virtual bool RequestChildRectangleOnScreen(View child, Android.Graphics.Rect rectangle, bool immediate)
        {
            return false;
        }

        protected internal override View FindViewTraversal(int id)
        {
            if (id == Id)
            {
                return this;
            }
            foreach (var child in children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        protected internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (tag != null && tag.Equals(Tag))
            {
                return this;
            }
            foreach (var child in children.ToArray())
            {
                var found = child.FindViewWithTagTraversal(tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal override void DispatchAttached()
        {
            base.DispatchAttached();
            foreach (var child in children.ToArray())
            {
                child.DispatchAttached();
            }
        }

        internal override void DispatchDetached()
        {
            foreach (var child in children.ToArray())
            {
                child.DispatchDetached();
            }
            base.DispatchDetached();
        }

        public override void ClearFocus()
        {
            base.ClearFocus();
            foreach (var child in children.ToArray())
            {
                child.ClearFocus();
            }
        }

        public override bool HasFocus
        {
            get
            {
                if (IsFocused)
                {
                    return true;
                }
                foreach (var child in children)
                {
                    if (child.HasFocus)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        IViewParent IViewParent.Parent
        {
            get { return Parent; }
        }

        void IViewManager.AddView(View view, LayoutParams @params)
        {
            AddView(view, @params);
        }

        void IViewManager.RemoveView(View view)
        {
            RemoveView(view);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source)
            {
                // A null source leaves both sizes at zero here, where Android throws.
                if (source != null)
                {
                    Width = source.Width;
                    Height = source.Height;
                }
            }

            public LayoutParams(Context c, IAttributeSet attrs)
            {
                // A missing layout_width or layout_height falls back to WrapContent here, where
                // Android throws when either is missing.
                Width = WrapContent;
                Height = WrapContent;
                if (attrs != null)
                {
                    Width = AttributeSet.ParseSize(attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "layout_width"), WrapContent);
                    Height = AttributeSet.ParseSize(attrs.GetAttributeValue(AttributeSet.AndroidNamespace, "layout_height"), WrapContent);
                }
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m)
                {
                    SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
                }
            }

            /// <summary>
            /// No margin attributes are read, so all margins stay zero, where Android reads the
            /// layout_margin attributes.
            /// </summary>
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
