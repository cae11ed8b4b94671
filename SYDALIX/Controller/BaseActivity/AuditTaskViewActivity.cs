/*
 * Builds the shared screen for audit task lists. After OnCreate sets the layout, a subclass calls
 * Initialize to look up the title bar, search bar, recycler list and sort/filter strip, and to
 * wire the home and microphone buttons. Sorting and filtering work through one FilterViewModel at
 * a time: LoadBottomSheets replaces it, and ApplyFilter and ApplyResetClick act on the one it last
 * built, so LoadBottomSheets must run first. SaveCards and ClearFilters change the stored
 * SavedFilter record picked by the audit-filter database tag. Speech results come back through
 * OnActivityResult and are appended to the search box.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using AlteRix;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.TaskList;
using SYDALIX.Views.Audit;

namespace SYDALIX.Controller.BaseActivity
{
    /// <summary>
    /// Base activity for audit task list screens
    /// </summary>
    [Activity(Label = "AuditTaskViewActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AuditTaskViewActivity : BaseActivity
    {
        protected ImageButton searchimg, addimg;
        protected TextView TitleTextView;
        protected EditText SearchText;
        protected TextView CancelSearch;
        protected TextView NoResults;
        protected RecyclerView ListRecycler;
        protected LinearLayoutManager ListLayoutManager;
        protected Button FilterButton, SortButton;
        protected ImageView SortImage, FilterImage;
        protected RelativeLayout FilterLayout, SortLayout;
        /// <summary>
        /// Both start as empty strings, not null, so string operations on them work before any
        /// search has been typed.
        /// </summary>
        protected string searchText = "", _searchText = "";
        protected FilterViewModel filterViewModel;
        protected FilterViewModel filterViewModel2;
        protected RecentSearchFragment RecentSearchFragment;
        protected View TitleBarView, SortFilter, SearchBarView;
        protected BottomSheetFragment<FilterOption, SYDALIX.Views.Audit.FilterItemViewHolder> DialogFragment;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // SetContentView must run before Initialize, because every FindViewById there searches
            // this layout.
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LayoutAuditTaskView);
        }
        /// <summary>
        /// Removes the recent-search fragment if one was assigned. Any exception from the
        /// transaction is swallowed, so a failed removal leaves the fragment in place without
        /// notice. The field is not cleared, so a later call tries the removal again.
        /// </summary>
        protected void RemoveSearchFragment()
        {
            if (RecentSearchFragment != null)
            {
                try
                {
                    SupportFragmentManager.BeginTransaction().Remove(RecentSearchFragment).Commit();

                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Subclasses override this. All lookups sit in one try block, so if any view is missing,
        /// every step after it is skipped without error.
        /// </summary>
        public virtual void Initialize()
        {
            try
            {
                RelativeLayout relativeLayout = FindViewById<RelativeLayout>(Resource.Id.rlLayoutParent);
                // Loader and Parameters are created in BaseActivity.OnCreate, so this needs the
                // base OnCreate to have run. The loader is added centred in the root layout.
                relativeLayout.AddView(Loader, Parameters);

                TitleBarView = FindViewById(Resource.Id.rltitlebar);
                ImageButton homeimg = (ImageButton)TitleBarView.FindViewById(Resource.Id.homeImageButton);
                homeimg.Click += Homeimg_Click;

                TitleTextView = (TextView)TitleBarView.FindViewById(Resource.Id.txtviewTitle);
                searchimg = (ImageButton)TitleBarView.FindViewById(Resource.Id.imgSearch);
                addimg = (ImageButton)TitleBarView.FindViewById(Resource.Id.imgAdd);

                SearchBarView = FindViewById(Resource.Id.rlSearchBar);
                SearchText = (EditText)SearchBarView.FindViewById(Resource.Id.etdtSearchText);
                ImageButton micBtn = (ImageButton)SearchBarView.FindViewById(Resource.Id.imgbtnMic);
                CancelSearch = (TextView)SearchBarView.FindViewById(Resource.Id.tvCancel);


                ListRecycler = (RecyclerView)FindViewById(Resource.Id.recycler);
                NoResults = (TextView)FindViewById(Resource.Id.txtnoresult);
                NoResults.Text = DisplayStrings.Common.NoRecords.Localised();
                ListLayoutManager = new LinearLayoutManager(this);
                ListRecycler.SetLayoutManager(ListLayoutManager);


                SortFilter = FindViewById(Resource.Id.rlSortFilter);
                SortButton = (Button)SortFilter.FindViewById(Resource.Id.btnSort);
                // The buttons neither take taps nor focus. The enclosing SortLayout and
                // FilterLayout are kept in fields for subclasses.
                SortButton.Clickable = false; SortButton.Focusable = false;
                SortLayout = (RelativeLayout)SortFilter.FindViewById(Resource.Id.rlLayoutSort);
                SortImage = (ImageView)SortFilter.FindViewById(Resource.Id.imageSort);
                FilterImage = (ImageView)SortFilter.FindViewById(Resource.Id.imgFilter);
                FilterButton = (Button)SortFilter.FindViewById(Resource.Id.btnFilter);
                FilterButton.Clickable = false; FilterButton.Focusable = false;
                FilterLayout = (RelativeLayout)SortFilter.FindViewById(Resource.Id.rlLayoutFilter);

                SortImage.SetImageResource(Resource.Drawable.icon_sort_new);
                FilterImage.SetImageResource(Resource.Drawable.icon_filter);
                FilterButton.Text = DisplayStrings.Common.FilterBy.Localised();
                SortButton.Text = DisplayStrings.Common.SortBy.Localised();

                homeimg.ContentDescription = "btnBack";
                // StartRecording launches speech recognition with request code 10, the same value
                // as VOICE, which OnActivityResult checks.
                StartRecording(micBtn);
            }
            catch (Exception)
            {

            }

        }



        /// <summary>
        /// Nothing is saved when no stored audit filter exists. The change is made inside
        /// RealmManager.Update.
        /// </summary>
        public virtual void SaveCards(string CardType)
        {
            SavedFilter auditFilter = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));
            if (auditFilter != null)
            {
                RealmManager.Update(() =>
                {
                    auditFilter.Card = CardType;
                });
            }

        }

        public virtual void ClearFilters()
        {
            // The null-conditional call makes this a no-op when no stored filter exists.
            RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag))?.ClearFilters();
        }
        protected FilterViewModel LoadBottomSheets(FilterDataType dataType, FilterOperationType operationType, string dialogTitle, List<FilterOption> options)
        {
            // Each call discards the previous model, so ApplyFilter and ApplyResetClick only ever
            // reach the most recent one. filterViewModel2 is not touched here.
            filterViewModel = null;
            filterViewModel = new FilterViewModel(dataType, operationType, options);
            filterViewModel.DialogTile = dialogTitle;
            return filterViewModel;
        }

        protected void ApplyFilter()
        {
            filterViewModel.ApplySelectedFilterSortList();
        }

        protected void ApplyResetClick()
        {
            filterViewModel.ClearAllSelections();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                if (requestCode == VOICE && resultCode == Result.Ok && data != null)
                {
                    var matches = data.GetStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults);
                    if (matches.Count != 0)
                    {
                        // The first match is appended with no separator. For example, existing
                        // text "pump" plus "valve" gives "pumpvalve". The result is then cut to
                        // 1000 characters: 990 existing plus 20 new keeps only the first 1000.
                        var rextstring = SearchText.Text + matches[0];

                        if (rextstring.Length > 1000)
                        {
                            rextstring = rextstring.Substring(0, 1000);
                        }
                        SearchText.Text = rextstring;

                    }

                }
            }
            catch (Exception)
            { }

        }
        /// <summary>
        /// Routes the title-bar home button to the same back handling as OnBackButtonPressed.
        /// </summary>
        private void Homeimg_Click(object sender, EventArgs e)
        {
            try
            {
                OnBackButtonPressed();
            }
            catch (Exception)
            {

            }
        }
    }
}
