/*
 * Sets up a record list screen. OnCreate loads RecordListLayout, and then Initialize attaches a
 * vertical linear layout manager to the record RecyclerView and looks up the sort button. No
 * adapter is assigned here, so the list shows no rows.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.TaskList;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Audit;
using SYDALIX.Views.RecordList;
using AlteRix;
using static SYDALIX.Controller.BaseActivity.BaseActivity;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Content;
using SYDALIX.Controller.Audit;
using SYDALIX.Views.TaskList;


namespace SYDALIX.Controller.RecordListActivity
{
    [Activity(Label = "RecordListActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class RecordListActivity : BaseActivity.BaseActivity
    {
        Button sortBy;
        AndroidX.RecyclerView.Widget.RecyclerView recordListRecycler;
        AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager recordListLayoutManager;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.RecordListLayout);
            Initialize();
        }

        void InstantiateViewModel()
        {
        }

        internal void SelectedItem(int position, ListAdapterClickEventArgs args)
        {
        }

        /// <summary>
        /// This must run after SetContentView, because FindViewById searches the content view set
        /// there.
        /// </summary>
        void Initialize()
        {
            recordListRecycler = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.Recordlist);
            recordListLayoutManager = new LinearLayoutManager(this);
            recordListRecycler.SetLayoutManager(recordListLayoutManager);
            sortBy = FindViewById<Button>(Resource.Id.SortButton);
        }
    }
}
