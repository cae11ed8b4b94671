/*
 * Shows a list of items in a Material bottom-sheet dialog with a title, an apply button and a
 * close button. In horizontal mode it also shows left/right arrows and an "n of m" counter that
 * page through the items one at a time. SetupDialog inflates the layout and finds the views.
 * OnActivityCreated then attaches the caller-supplied Adapter and writes texts and colours, so
 * Adapter and the visibility flags must be set before it runs. The current position lives in
 * CurrentIndex, whose setter refreshes the counter and arrow icons; arrow clicks and scroll
 * changes both move through it, and BottomSheetShowCallBack resizes the sheet when the dialog
 * appears.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using AlteRix;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Tabs;
using System;
using System.Collections.Generic;

namespace SYDALIX.Controller.BaseActivity
{
    /// <summary>
    /// T is the item type held in _Filters and V is the Adapter's view holder; the fragment itself
    /// receives the RecyclerView's scroll changes in horizontal mode.
    /// </summary>
    public class BottomSheetFragment<T, V> : BottomSheetDialogFragment, View.IOnScrollChangeListener where V : RecyclerView.ViewHolder
    {
        private View contentView;
        private int Index;
        private View SearchBar;
        private View CountLayout;

        public readonly int _layoutId;
        public readonly int _orientation;
        public ListAdapter<T, V> Adapter;

        private ImageButton LeftSwipe;
        private ImageButton RightSwipe;
        public RecyclerView FilterRecycler;

        /// <summary>
        /// When true, the close button runs cancelChanges and refreshes the list but leaves the
        /// sheet open.
        /// </summary>
        public bool isClearAll = false;
        /// <summary>
        /// Read in OnActivityCreated: a divider is added only when this is true and the list is
        /// vertical; removeIremDecoration clears it if removing the divider throws.
        /// </summary>
        private bool isItemDecorationRequired = true;
        public View viewOne;
        public View viewTwo;
        private TextView Apply;
        private TextView Title;
        private TextView CloseButton;
        private TextView CountLabel;
        private TextView SubTitle;
        public TabLayout tabLayout = null;
        public string TitleText;
        public readonly string ApplyText;
        public readonly string CancelText;
        public readonly string SubTitleText;
        private LinearLayoutManager layoutManager;
        private DividerItemDecoration ItemDecoration;
        /// <summary>
        /// Decides whether Apply closes the sheet; set by the constructor and by
        /// CommonClickFunctionality.
        /// </summary>
        private bool _dismiss = true;
        /// <summary>
        /// ApplyChanges runs on the apply button, cancelChanges on the close button and
        /// HideKeyBoard on a tap on the sheet's content view.
        /// </summary>
        public Action ApplyChanges;
        public Action cancelChanges;
        public Action ApplyReset;
        public Action HideKeyBoard;
        public DialogApplyActionListener_SortFindings ApplyButtonActionListener;

        public bool isCancel
        {
            get => Cancelable;
            set => Cancelable = value;
        }

        public List<T> ItemList
        {
            get => _Filters;
            set => _Filters = value;
        }

        public string titleText
        {
            get => TitleText;
            set => TitleText = value;
        }

        /// <summary>
        /// Subscribers are chained onto the cancelChanges delegate, so assigning cancelChanges
        /// directly afterwards replaces them.
        /// </summary>
        public event Action HideBottomSheetClick
        {
            add => cancelChanges += value;
            remove => cancelChanges -= value;
        }


        private EditText SearchTextBox;
        public List<T> _Filters;
        /// <summary>
        /// Setting the index also refreshes the counter text and arrow icons through EditFileTitle.
        /// </summary>
        private int CurrentIndex
        {
            get
            {
                return Index;
            }
            set
            {
                Index = value;
                EditFileTitle(Index);
            }
        }

        public View line;
        public View underLine;
        /// <summary>
        /// Set by SetVisibilityGone and SetVisibilityGoneOne and read only in OnActivityCreated, so
        /// they take effect only if set before that runs.
        /// </summary>
        private bool isNotVisible = false;
        private bool isNotVisibleOne = false;
        /// <summary>
        /// Uses an empty list, the default item layout, an empty title and an empty apply text.
        /// </summary>
        public BottomSheetFragment() : this(new List<T>(), Resource.Layout.bottomSheetItemView, "", "")
        {
        }

        /// <summary>
        /// Only stores arguments; no views exist until SetupDialog. orientation is a
        /// LinearLayoutManager constant: vertical gives a divided list, horizontal a snapping pager
        /// with counter.
        /// </summary>
        public BottomSheetFragment(List<T> data, int layoutId, string titleText,
            string applyText, string cancelText = "", int orientation = LinearLayoutManager.Vertical,
            bool dismiss = true, string subtitleText = "")
        {
            _Filters = data;
            _layoutId = layoutId;
            TitleText = titleText;
            ApplyText = applyText;
            CancelText = cancelText;
            _orientation = orientation;
            isItemDecorationRequired = true;
            _dismiss = dismiss;
            SubTitleText = subtitleText;
        }

        /// <summary>
        /// Without a colour argument the accent colour is used. The given colour only shows while
        /// the button is disabled; when enabled, the text uses the primary text colour. Passing the
        /// primary text colour itself halves the alpha. Example: EnableApply(false) disables the
        /// button, keeps alpha 1.0 and draws the text in the accent colour. Any exception, such as
        /// Apply not yet found, is swallowed.
        /// </summary>
        public void EnableApply(bool canEnable, string color = "")
        {
            try
            {
                if (string.IsNullOrEmpty(color))
                {
                    color = Helper.GetColorString(Apply.Context, Resource.Color.colorAccent);
                }

                Apply.Enabled = canEnable;
                if (color == Helper.GetColorString(Apply.Context, Resource.Color.colorPrimaryText))
                {
                    Apply.Alpha = 0.5f;
                }
                else
                {
                    Apply.Alpha = 1.0f;
                }
                Apply.SetTextColor(canEnable ? Helper.GetColor(Apply.Context, Resource.Color.colorPrimaryText) : Color.ParseColor(color));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Forwards content-view taps to HideKeyBoard; when no handler is assigned, the resulting
        /// exception is swallowed.
        /// </summary>
        void OnHideKeyBoard(object sender, EventArgs args)
        {
            try
            {
                HideKeyBoard();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds the sheet's view tree: inflates _layoutId, makes it the dialog's content and
        /// looks up child views by id. The layout must contain the line, title, apply, cancel, list
        /// and search bar ids used here; the count row is optional.
        /// </summary>
        public override void SetupDialog(Dialog dialog, int style)
        {
            base.SetupDialog(dialog, style);
            contentView = View.Inflate(Context, _layoutId, null);
            contentView.Click += OnHideKeyBoard;
            dialog.SetContentView(contentView);
            // The show listener sizes the sheet once the dialog is displayed and the list has laid
            // out its rows.
            dialog.SetOnShowListener(new BottomSheetShowCallBack(dialog, contentView));
            line = contentView.FindViewById<View>(Resource.Id.line);
            underLine = contentView.FindViewById<View>(Resource.Id.underLine);
            Title = contentView.FindViewById<TextView>(Resource.Id.title);
            SubTitle = contentView.FindViewById<TextView>(Resource.Id.subtitle);
            Apply = contentView.FindViewById<TextView>(Resource.Id.apply);
            CloseButton = contentView.FindViewById<TextView>(Resource.Id.cancelButton);
            FilterRecycler = contentView.FindViewById<RecyclerView>(Resource.Id.FilterSelectionList);
            SearchBar = contentView.FindViewById<View>(Resource.Id.linearLayoutSearchBar);
            CountLayout = contentView.FindViewById<View>(Resource.Id.CountLayout);
            
            // The search bar is always hidden; only its hint and accessibility label are set.
            SearchBar.Visibility = ViewStates.Gone;
            SearchTextBox = SearchBar.FindViewById<EditText>(Resource.Id.oothsearchtext);
            SearchTextBox.Hint = DisplayStrings.Search.Placeholder.Localised();

            if (CountLayout != null)
            {
                CountLabel = contentView.FindViewById<TextView>(Resource.Id.countLabel);
                LeftSwipe = contentView.FindViewById<ImageButton>(Resource.Id.imageView2);
                RightSwipe = contentView.FindViewById<ImageButton>(Resource.Id.imageView22);
                LeftSwipe.Click += LeftSwipe_Click;
                RightSwipe.Click += RightSwipe_Click;
                // The counter and arrows are shown only for horizontal paging.
                CountLayout.Visibility = _orientation == LinearLayoutManager.Vertical ? ViewStates.Gone : ViewStates.Visible;
            }
            if (_orientation == LinearLayoutManager.Horizontal)
            {
                // Snapping settles the list on one item after a drag or fling, and each scroll
                // change updates CurrentIndex from the first visible position.
                new LinearSnapHelper().AttachToRecyclerView(FilterRecycler);
                FilterRecycler.SetOnScrollChangeListener(this);
            }
            layoutManager = new LinearLayoutManager(Context, _orientation, false);
            FilterRecycler.SetLayoutManager(layoutManager);
            Apply.Click += Apply_Click;
            CloseButton.Click += CloseButton_Click;
            SetAccessibilityIdentifiers();
            // Must come last: the setter needs CountLabel, the arrows and _Filters to draw "1 of
            // n" and the initial arrow states.
            CurrentIndex = 0;
        }

        /// <summary>
        /// The content descriptions are fixed identifiers, set only on views found in the inflated
        /// layout.
        /// </summary>
        private void SetAccessibilityIdentifiers()
        {
            if (LeftSwipe != null)
            {
                LeftSwipe.ContentDescription = "btnLeftArrowButton";
            }

            if (RightSwipe != null)
            {
                RightSwipe.ContentDescription = "btnRightArrowButton";
            }

            if (Title != null)
            {
                Title.ContentDescription = "lblTitleLabel";
            }

            if (Apply != null)
            {
                Apply.ContentDescription = "btnDone";
            }

            if (CloseButton != null)
            {
                CloseButton.ContentDescription = "btnCancel";
            }

            if (CountLabel != null)
            {
                CountLabel.ContentDescription = "lblCount";
            }

            if (SearchTextBox != null)
            {
                SearchTextBox.ContentDescription = "txtSearchBox";
            }
        }

        public void removeIremDecoration()
        {
            try
            {
                FilterRecycler.RemoveItemDecoration(ItemDecoration);
            }
            catch (Exception)
            {
                isItemDecorationRequired = false;
            }
        }

        /// <summary>
        /// Relies on SetupDialog having found the views; the caller must assign Adapter before this
        /// point, because it is attached only here.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            FilterRecycler.SetAdapter(Adapter);
            // ItemDecoration is kept so removeIremDecoration can take the divider off again.
            if (_orientation == LinearLayoutManager.Vertical && isItemDecorationRequired)
            {
                ItemDecoration = new DividerItemDecoration(FilterRecycler.Context, DividerItemDecoration.Vertical);
                FilterRecycler.AddItemDecoration(ItemDecoration);
            }

            // isNotVisible hides both separators; isNotVisibleOne hides only the upper line.
            if (isNotVisible)
            {
                line.Visibility = ViewStates.Gone;
                underLine.Visibility = ViewStates.Gone;
            }

            if (isNotVisibleOne)
            {
                line.Visibility = ViewStates.Gone;
            }

            Title.Text = TitleText;

            // The subtitle keeps its layout visibility unless a non-empty subtitle was given.
            if (!string.IsNullOrEmpty(SubTitleText))
            {
                SubTitle.Visibility = ViewStates.Visible;
                SubTitle.Text = SubTitleText;
            }

            Apply.Text = ApplyText;

            ColorStateList colorRed = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(contentView.Context, Resource.Color.lightRed)));
            ColorStateList colorDarkGrey = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(contentView.Context, Resource.Color.colorDarkGrey)));
            // An apply text equal to the localised Cancel string is drawn in light red; any other
            // text in dark grey.
            Apply.SetTextColor(ApplyText == DisplayStrings.Common.Cancel.Localised() ? colorRed : colorDarkGrey);
            CloseButton.Text = CancelText;
        }

        /// <summary>
        /// Only the dismiss flag is kept; it controls whether Apply closes the sheet.
        /// </summary>
        public void CommonClickFunctionality(IAttachedTopNavigation topNavigation, bool dismiss)
        {
            _dismiss = dismiss;
        }

        public void SetApplyButtonActionListener(DialogApplyActionListener_SortFindings listener)
        {
            ApplyButtonActionListener = listener;
        }

        /// <summary>
        /// Replaces the list that the counter and arrows read from, then asks the adapter to redraw
        /// if one is set.
        /// </summary>
        public void ReloadData(List<T> data, int contentHeight = 0)
        {
            _Filters = data;
            Adapter?.NotifyDataSetChanged();
        }

        public void SetVisibilityGone()
        {
            isNotVisible = true;
        }

        public void SetVisibilityGoneOne()
        {
            isNotVisibleOne = true;
        }

        /// <summary>
        /// Runs the caller's apply action first, then redraws rows so its changes show, then closes
        /// unless _dismiss is off.
        /// </summary>
        private void Apply_Click(object sender, EventArgs e)
        {
            ApplyChanges();
            Adapter.NotifyDataSetChanged();

            if (_dismiss)
            {
                Dismiss();
            }
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            try
            {
                // A failing or missing cancel handler does not stop the refresh and dismissal that
                // follow.
                cancelChanges();
            }
            catch (Exception)
            { }

            Adapter.NotifyDataSetChanged();
            if (!isClearAll)
            {
                Dismiss();
            }
        }

        private void SearchTextBox_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
        }

        private void SetCountLabel()
        {
            if(CountLabel != null)
            {
                // Example: CurrentIndex 0 with 5 items gives "1 of 5", using the localised word
                // for "of".
                CountLabel.Text = string.Format("{0} {1} {2}", CurrentIndex + 1, DisplayStrings.Common.Of.Localised(), _Filters.Count);
            }
        }

        /// <summary>
        /// Refreshes the counter and arrows when the index is not above the item count.
        /// </summary>
        private void EditFileTitle(int currentIndex)
        {
            if (currentIndex <= _Filters.Count)
            {
                SetCountLabel();
                UpdateNavigationButtons(currentIndex);
            }
        }

        /// <summary>
        /// Reads CurrentIndex, which the setter has already stored. Example with 3 items: at index
        /// 0 the right arrow is red and the left grey; at index 2 the right is grey and the left
        /// uses the normal icon.
        /// </summary>
        private void UpdateNavigationButtons(int currentIndex)
        {
            if (CurrentIndex + 1 < _Filters.Count)
            {
                if(RightSwipe != null)
                {
                    RightSwipe.SetImageResource(Resource.Drawable.icon_arrowright_red);
                }
            }
            else
            {
                if (RightSwipe != null)
                {
                    RightSwipe.SetImageResource(Resource.Drawable.icon_arrowright_grey);
                }
            }

            if (CurrentIndex - 1 < 0)
            {
                if(LeftSwipe != null)
                {
                    LeftSwipe.SetImageResource(Resource.Drawable.icon_arrowleft_grey);
                }
            }
            else if (CurrentIndex - 1 < _Filters.Count)
            {
                if (LeftSwipe != null)
                {
                    LeftSwipe.SetImageResource(Resource.Drawable.icon_arrowleft);
                }
            }
        }

        /// <summary>
        /// Moves only while a next item exists; the setter updates the counter before the list
        /// scrolls.
        /// </summary>
        private void RightSwipe_Click(object sender, EventArgs e)
        {
            if (CurrentIndex + 1 < _Filters.Count)
            {
                CurrentIndex += 1;
                layoutManager.ScrollToPosition(CurrentIndex);
            }
        }

        /// <summary>
        /// Stops at the first item; otherwise steps back one and scrolls there.
        /// </summary>
        private void LeftSwipe_Click(object sender, EventArgs e)
        {
            if (CurrentIndex - 1 < 0)
            {
                return;
            }
            if (CurrentIndex - 1 < _Filters.Count)
            {
                CurrentIndex -= 1;
                layoutManager.ScrollToPosition(CurrentIndex);
            }
        }

        /// <summary>
        /// Keeps the counter in step with manual scrolling. With no items
        /// FindFirstVisibleItemPosition returns -1 (RecyclerView.NoPosition), and the counter then
        /// reads "0 of 0".
        /// </summary>
        public void OnScrollChange(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
            CurrentIndex = layoutManager.FindFirstVisibleItemPosition();
        }
    }

    /// <summary>
    /// Resizes the Material bottom sheet when its dialog is shown so its height follows the list's
    /// rows.
    /// </summary>
    public class BottomSheetShowCallBack : Java.Lang.Object, IDialogInterfaceOnShowListener
    {
        View contentView;
        private Dialog _dialog;

        public BottomSheetShowCallBack(Dialog dialog, View contentView)
        {
            _dialog = dialog;
            this.contentView = contentView;
        }

        public void OnShow(IDialogInterface dialog)
        {
            try
            {
                FrameLayout bottomSheet = (FrameLayout)_dialog.FindViewById(Resource.Id.design_bottom_sheet);
                
                CoordinatorLayout parent =(CoordinatorLayout)bottomSheet.Parent;
                parent.Parent.RequestLayout();

                var behavior = BottomSheetBehavior.From(bottomSheet);
                var layoutParam = bottomSheet.LayoutParameters;

                var rvFilters = contentView.FindViewById(Resource.Id.FilterSelectionList) as RecyclerView;
                // Target height is the laid-out row count plus 1.6 rows, measured from the first
                // row. Example: 3 rows of 100 px give 4.6 × 100 = 460 px, applied only if the list
                // is at least 460 px tall; otherwise the sheet keeps its size. With no rows
                // GetChildAt(0) returns null and the catch ends the method.
                var count = (float)(rvFilters.ChildCount + 1.6);
                int cellHight = 0;
                if (count > 1)
                {
                    cellHight = rvFilters.GetChildAt(0).Height;
                    var height = (count* cellHight);
                    if (height <= rvFilters.Height)
                    {
                        // Peek height and layout height get the same value so the collapsed sheet
                        // shows the whole computed height.
                        behavior.PeekHeight = (int)height;
                        layoutParam.Height = (int)height;
                        bottomSheet.LayoutParameters = layoutParam;
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
