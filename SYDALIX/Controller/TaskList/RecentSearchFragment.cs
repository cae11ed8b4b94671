 /*
  * Lists recent search terms in a fragment and reports a tapped term back to its host. NewInstance
  * stores the view model and the completion callback on the instance. OnCreateView binds the
  * header and the RecyclerView, and OnActivityCreated, which runs after it, fills them with an
  * adapter over RecentSearches. Tapping a row passes that row's text to the callback.
  */
 using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Incident;
using SYDALIX.Views.TaskList;
using AlteRix;
using SYDALIX.Views.Fragments;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using Color = Android.Graphics.Color;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.Controller.TaskList
{
    public class RecentSearchFragment : BaseFragment
    {
        TextView HeaderTitle;
        Action<string> SelectedSearch;
        AndroidX.RecyclerView.Widget.RecyclerView RecentSearchRecycler;
        RecentSearchViewModel recentSearchViewModel;
        /// <summary>
        /// Both values live only in fields, not in the arguments bundle. A fragment recreated by
        /// the system therefore has a null view model.
        /// </summary>
        public static RecentSearchFragment NewInstance
                (RecentSearchViewModel ViewModel,
                 Action<string> completion)
        {
            return new RecentSearchFragment(){SelectedSearch = completion,recentSearchViewModel = ViewModel};
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Without a view model there is nothing to show, so the fragment removes itself.
            // CommitAllowingStateLoss lets that commit run even after the state has been saved.
            if (recentSearchViewModel == null)
            {
                FragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
                return;
            }
            HeaderTitle.Text = DisplayStrings.Search.RecentSearch.Localised();
            var RecentSearchAdapter = new ListAdapter<RecentSearch,RecentSearchViewHolder>(recentSearchViewModel.RecentSearches, (TaskList, holder) =>
            {
                holder.SearchText.Text =  TaskList.Text;
            }, Resource.Layout.RecentSearchViewCell, SelectedItem);
            var layoutManager = new LinearLayoutManager(Context);
            // The decoration is given a spacing of 17 and is added before the layout manager and
            // the adapter are set.
            GridSpaceItemDecoration itemDecoration = new GridSpaceItemDecoration(17);
            RecentSearchRecycler.AddItemDecoration(itemDecoration);
            RecentSearchRecycler.SetLayoutManager(layoutManager);
           
            RecentSearchRecycler.SetAdapter(RecentSearchAdapter);
        }

        private void SelectedItem(RecentSearch arg1, ListAdapterClickEventArgs arg2)
        {
            SelectedSearch(arg1.Text);
        }

        public override View OnCreateView(LayoutInflater inflater,ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.RecentSearchFragment, container, false);
            HeaderTitle = view.FindViewById<TextView>(Resource.Id.HeaderDescription);
            RecentSearchRecycler = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.RecentSearchesRecycler);
            return view;
        }
    }
}
