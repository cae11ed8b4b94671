/*
 * A fragment for browsing a hierarchy of BreadCrumModel items and selecting one or more of them.
 * It shows three lists: a horizontal trail of crumbs for the current path, a vertical list of
 * items at the current level, and a search-results list that is visible while the search box has
 * text. Each navigation step goes through ReloadBreadCrumVerticalList, which has the view model
 * rebuild its lists and reapply the selection, then refreshes both visible lists. Adapters are
 * created once and afterwards only notified of changes. Selections are reported back through the
 * completion callback given to NewInstance.
 */
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AlteRix;
using System;
using System.Collections.Generic;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.MainLocationView;
using AndroidX.RecyclerView.Widget;
namespace SYDALIX.Views.Fragments
{
    public class MultiSelectFragment : BaseFragment
    {
        EditText SearchBox;
        ImageButton ClearIcon;
        public BaseCrumViewModel ViewModel;

        public bool isSingleSelection = true;
        public bool isEditbale = false;
        /// <summary>
        /// Passed to every vertical cell's SetCrumData together with the view model's own selection
        /// and edit flags.
        /// </summary>
        public bool ForceEnabled = false;
        public List<BreadCrumModel> ListViewModel;

        ListAdapter<BreadCrumModel, LocationViewHolder> VerticalAdapter;
        ListAdapter<BreadCrumModel, BreadCrumSearchHolder> SearchAdapter;
        ListAdapter<BreadCrumModel, MainLocationViewHolder> HorizontalAdapter;
        AndroidX.RecyclerView.Widget.RecyclerView VerticalRecycler;
        AndroidX.RecyclerView.Widget.RecyclerView HorizontalRecycler;
        AndroidX.RecyclerView.Widget.RecyclerView SearchRecycler;
        /// <summary>
        /// Called with the view model after a selection in the vertical or search list; it is set
        /// only through NewInstance.
        /// </summary>
        Action<BaseCrumViewModel> _completion;

        /// <summary>
        /// The view model must not be null, or OnActivityCreated removes the fragment instead of
        /// loading data.
        /// </summary>
        public static MultiSelectFragment NewInstance(BaseCrumViewModel viewModel, Action<BaseCrumViewModel> completion)
        {
            return new MultiSelectFragment { ViewModel = viewModel, _completion = completion };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_multiselect, container, false);
            var ToolbarView = rootView.FindViewById<View>(Resource.Id.toolbarview_tag_list);
            SearchBox = ToolbarView.FindViewById<EditText>(Resource.Id.edit_text_search);

            SearchBox.Hint = DisplayStrings.Search.Placeholder.Localised();

            ClearIcon = ToolbarView.FindViewById<ImageButton>(Resource.Id.clear_button);
            ClearIcon.Click += ClearIcon_Click;

            SearchRecycler = rootView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.searchRecycler);
            HorizontalRecycler = rootView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.horizontalRecycler);
            VerticalRecycler = rootView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.verticalRecycler);

            SearchBox.TextChanged += SearchBox_TextChanged;

            // The trail scrolls horizontally while the other two lists are vertical; each
            // RecyclerView gets its own LinearLayoutManager because a layout manager can be
            // attached to only one RecyclerView.
            LinearLayoutManager horizontalLayout = new LinearLayoutManager(rootView.Context, LinearLayoutManager.Horizontal, false);
            HorizontalRecycler.SetLayoutManager(horizontalLayout);
            LinearLayoutManager verticalLayout = new LinearLayoutManager(rootView.Context);
            VerticalRecycler.SetLayoutManager(verticalLayout);
            LinearLayoutManager verticalLayout1 = new LinearLayoutManager(rootView.Context);
            SearchRecycler.SetLayoutManager(verticalLayout1);

            return rootView;
        }

        void ClearIcon_Click(object sender, EventArgs e)
        {
            // Setting empty text fires SearchBox_TextChanged, which hides the search list and this
            // clear button.
            SearchBox.Text = "";
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // CommitAllowingStateLoss lets the removal go through even if the activity has already
            // saved its state.
            if (ViewModel == null)
            {
                FragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
                return;
            }
            LoadBreadCrumData();
            LoadHorizontalList();
        }

        /// <summary>
        /// Nulling the adapters makes each Load method build a new adapter over the new view
        /// model's lists instead of notifying adapters bound to the old ones.
        /// </summary>
        public void Update(BaseCrumViewModel mViewModel)
        {
            HorizontalAdapter = null;
            VerticalAdapter = null;
            SearchAdapter = null;
            ViewModel = mViewModel;
            LoadBreadCrumData();
            LoadHorizontalList();
        }
        /// <summary>
        /// The first call creates the adapter with SelectSearch as its click handler; later calls
        /// only notify it, relying on GetBreadCrumModels having refreshed BreadCrumSearchModels.
        /// </summary>
        void LoadSearchList()
        {
            SearchRecycler.Visibility = ViewStates.Visible;
            if (SearchAdapter == null)
            {
                SearchAdapter = new ListAdapter<BreadCrumModel, BreadCrumSearchHolder>(ViewModel.BreadCrumSearchModels, (model, holder) =>
                {
                    holder.SetCrumData(model, true);
                }, Resource.Layout.searchdropdown_cell, SelectSearch);
                SearchRecycler.SetAdapter(SearchAdapter);
            }
            else
            {
                SearchAdapter.NotifyDataSetChanged();
            }
        }
        void LoadHorizontalList()
        {
            if (HorizontalAdapter == null)
            {
                HorizontalAdapter = new ListAdapter<BreadCrumModel, MainLocationViewHolder>(ViewModel.BreadCrumCollectionModels, (model, holder) =>
                {
                        // Only the last crumb is flagged; with three crumbs, only the holder at
                        // position 2 gets true.
                        holder.SetData(model, ViewModel.BreadCrumCollectionModels.Count - 1 == holder.AdapterPosition);

                }, Resource.Layout.horizontal_filter_cell_style_one,SelectFilter);
                HorizontalRecycler.SetAdapter(HorizontalAdapter);
            }
            else
            {
                HorizontalAdapter.NotifyDataSetChanged();
            }
        }
        public void LoadVerticalList()
        {
            if (VerticalAdapter == null)
            {
                VerticalAdapter = new ListAdapter<BreadCrumModel, LocationViewHolder>(ViewModel.AllBreadCrumModels, (model, holder) =>
                {
                    // SelectInternalLocation is handed to the cell as a separate action for
                    // opening an item's level, while a row click goes to SelectItem, which selects
                    // it.
                    holder.SetCrumData(model, ViewModel.isSingleSelection, ViewModel.isEditable, SelectInternalLocation, ForceEnabled);
                }, Resource.Layout.location_cell, SelectItem);
                VerticalRecycler.SetAdapter(VerticalAdapter);
            }
            else
            {
                VerticalAdapter.NotifyDataSetChanged();
            }
        }
        /// <summary>
        /// The item is looked up by its click position in AllBreadCrumModels and opened as a new
        /// level; any exception, such as a position outside the list, is caught and the tap then
        /// does nothing.
        /// </summary>
        void SelectInternalLocation(ListAdapterClickEventArgs args)
        {
            try{
                ReloadBreadCrumVerticalList(ViewModel.AllBreadCrumModels[args.Position], true);
            }catch(Exception ex){}
        }
        /// <summary>
        /// The view model's callback gives a crumb to reload at the same level, or null, in which
        /// case the vertical list is only refreshed; the completion callback then receives the
        /// updated view model.
        /// </summary>
        void SelectItem(BreadCrumModel model, ListAdapterClickEventArgs args)
        {
            try{
                    ViewModel.AddToSelectedModels(model, false, (crumModel) =>
                    {
                        if (crumModel != null)
                        {
                            ReloadBreadCrumVerticalList(crumModel, false);
                        }
                        else {
                            LoadVerticalList();
                        }
                    });

                _completion(ViewModel);
            }catch(Exception ex){}
        }
        void SelectSearch(BreadCrumModel model, ListAdapterClickEventArgs args)
        {
            // A result with no parent falls back to the first crumb in the trail, which is made
            // selectable when the result is selectable and the view model is editable.
            BreadCrumModel parentCrumModel = ViewModel.GetParentBreadCrumModel(model);
            if (parentCrumModel == null && ViewModel.BreadCrumCollectionModels.Count > 0)
            {
                parentCrumModel = ViewModel.BreadCrumCollectionModels[0];
                if (model.IsSelectable && ViewModel.isEditable)
                    parentCrumModel.IsSelectable = true;
            }

            if (parentCrumModel != null)
            {
                //Adding to selected items
                if (ViewModel.isEditable && parentCrumModel.IsSelectable)
                {
                    try
                    {
                        // The result is added only when no selected model already has the parent's
                        // Id.
                        var modelList = ViewModel.SelectedBreadCrumModels.FindAll(x => x.Id == parentCrumModel.Id);
                        if (modelList.Count <= 0)
                        {
                            ViewModel.AddToSelectedModels(model, false, (crumModel) =>
                            {
                                if (model == null)
                                {
                                    LoadVerticalList();
                                }
                            });
                        }

                        _completion(ViewModel);
                    }
                    catch (Exception e)
                    {

                    }
                }
                // Whether or not anything was selected, the parent's level is opened, the search
                // list is hidden and the query is cleared.
                ReloadBreadCrumVerticalList(parentCrumModel, true);
                SearchRecycler.Visibility = ViewStates.Gone;
                SearchBox.Text = "";
            }
        }
        /// <summary>
        /// Tapping a crumb in the trail opens that crumb's level; a null model is ignored.
        /// </summary>
        void SelectFilter(BreadCrumModel model, ListAdapterClickEventArgs args)
        {
            if (model != null)
            {
                ReloadBreadCrumVerticalList(model, true);
                SearchBox.ClearComposingText();
            }
        } 
        void LoadBreadCrumData()
        {
            try
            {
                // Single selection reopens at the first selected model and multiple selection at
                // the last; with three selected, index 2 is used. An empty selection throws, and
                // the catch then loads with a null crumb.
                ReloadBreadCrumVerticalList(ViewModel.SelectedBreadCrumModels[ViewModel.isSingleSelection ? 0 : 
                                            ViewModel.SelectedBreadCrumModels.Count - 1], false);
            }
            catch (Exception ex)
            {
                ReloadBreadCrumVerticalList(null, false);
            }
        }
        /// <summary>
        /// The selection is reapplied after the lists are rebuilt and before LoadVerticalList, so
        /// cells bind with the current selection. The trail update gets LoadHorizontalList as its
        /// callback.
        /// </summary>
        public void ReloadBreadCrumVerticalList(BreadCrumModel breadCrumModel, bool isNotSameLevel)
        {
            ViewModel.GetBreadCrumTableViewModels(breadCrumModel, isNotSameLevel);
            ViewModel.GetBreadCrumCollectionViewModels(breadCrumModel, isNotSameLevel);

            ViewModel.UpdateBreadCrumModelSelection(ViewModel.SelectedBreadCrumModels);
            LoadVerticalList();
            ViewModel.UpdateBreadCrumCollection(breadCrumModel, isNotSameLevel, LoadHorizontalList);
        }
        void SearchBox_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Any text, including only spaces, shows the clear button, but the query is trimmed,
            // so "  " searches with an empty string.
            if (SearchBox.Text.Length >= 1)
            {
                ClearIcon.Visibility = ViewStates.Visible;
                string text = SearchBox.Text.Trim();
                
                ViewModel.GetBreadCrumModels(text);
                LoadSearchList();
            }
            else
            {
                SearchRecycler.Visibility = ViewStates.Gone;
                ClearIcon.Visibility = ViewStates.Gone;
                SearchBox.ClearComposingText();
            }
        }
    }
}
