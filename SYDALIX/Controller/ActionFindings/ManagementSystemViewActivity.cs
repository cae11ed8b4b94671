/*
 * Shows a searchable, checkable list from a ManagementOwnerViewModel and returns the checked
 * options to the screen that opened it. The opener sets the static ManagementOwnerViewModel before
 * launching and may pass Title, Index, CIndexPath and doneVisible extras. OnCreate runs Initialize
 * before DataToLoad because the adapter is attached to the recycler found in Initialize. Each
 * search keystroke filters the view model and reloads the same adapter. Row taps refresh the done
 * button, and Done_Click puts either the checked options or the CIndexPath into an Ok result
 * before leaving through OnBackButtonPressed.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using AlteRix;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using Android.Widget;
using Android.Text;
using Android.Views;
using static SYDALIX.Utility.Helper;
using Android.Content;
using Android.Content.PM;
using Newtonsoft.Json;
using SYDALIX.Controller.Findings;
namespace SYDALIX.Controller.ActionFindings
{
    [Activity(Label = "ManagementSystemViewActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ManagementSystemViewActivity : BaseActivity.BaseActivity
    {
        /// <summary>
        /// Read from the "Index" extra, or -1 when the opener did not pass one.
        /// </summary>
        int Index;
        ImageButton Add;
        ImageButton ClearIcon;
        View HeaderBar;
        TextView Heading;
        EditText SearchBox;
        RecyclerView ListRecycler;
        public static ActionFindingsOpType opType;
        /// <summary>
        /// Set only when the CIndexPath extra holds non-empty JSON. When set, Done returns it
        /// instead of the option list.
        /// </summary>
        public CIndexPath selectedCreateIndex;
        public static ManagementOwnerViewModel ManagementOwnerViewModel;
        ListAdapter<RecordOptions, ManagementSystemViewHolder> ManagementSystemListAdapter;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.commonRecycleListView);
            Initialize();
            DataToLoad();
            // The done button is shown unless the opener passes doneVisible as false.
            if (Intent.GetBooleanExtra("doneVisible", true))
            {
                Add.Visibility = ViewStates.Visible;
            }
            else
            {
                Add.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The first call builds the adapter; later calls keep it and swap in the view model's
        /// current list, so search results reuse one adapter. Each row binds the cell model for
        /// holder.AdapterPosition from the view model, not the list item the adapter passes in.
        /// </summary>
        void DataToLoad()
        {
            if (ManagementSystemListAdapter == null)
            {
                ManagementSystemListAdapter = new ListAdapter<RecordOptions, ManagementSystemViewHolder>(ManagementOwnerViewModel.GetListData(), (listsContents, holder) =>
                {
                    ManagementOwnerCellViewModel cell = ManagementOwnerViewModel.GetManagementCellModel(holder.AdapterPosition);
                    holder.SetData(cell, ManagementOwnerViewModel);
                }, Resource.Layout.commonRecycleListViewCell, SelectedFindings, false);
                ListRecycler.SetAdapter(ManagementSystemListAdapter);
            }
            else {
                ManagementSystemListAdapter._list = ManagementOwnerViewModel.GetListData();
                ManagementSystemListAdapter.NotifyDataSetChanged();
            }

        }

        /// <summary>
        /// Runs after a row tap. The done button is enabled, with the tick icon, only while the
        /// view model reports a selected value. Only the tapped row is redrawn.
        /// </summary>
        void SelectedFindings(RecordOptions option, ListAdapterClickEventArgs args)
        {
            bool buttonState = ManagementOwnerViewModel.IsValueSelectedInList();
            Add.Enabled = buttonState;
            Add.SetImageResource(buttonState
                                ? Resource.Drawable.b_tick
                                : Resource.Drawable.b_done_action);
            ManagementSystemListAdapter.NotifyItemChanged(args.Position);

        }

        void Initialize()
        {
            HeaderBar = FindViewById(Resource.Id.headerbar);
            Heading = HeaderBar.FindViewById<TextView>(Resource.Id.tvTitleHeader);
            Add = HeaderBar.FindViewById<ImageButton>(Resource.Id.addButton);
            View searchBar = FindViewById<View>(Resource.Id.searchbar);
            SearchBox = searchBar.FindViewById<EditText>(Resource.Id.etSearchBox);
            SearchBox.Hint = StringExtensionClass.Localised(DisplayStrings.Search.Placeholder);
            ClearIcon = searchBar.FindViewById<ImageButton>(Resource.Id.ib_clear);
            ClearIcon.Click += ClearIcon_Click;
            View backButton = HeaderBar.FindViewById<ImageButton>(Resource.Id.ib_back);
            backButton.Click += BackButton_Click;
            backButton.ContentDescription = "btnBack";
            string Title = Intent.GetStringExtra("Title");
            Heading.Text = Title;
            // -1 when the extra is missing.
            Index = Intent.GetIntExtra("Index", -1);
            var selectedCIndexData = Intent.GetStringExtra("CIndexPath");
            if (!string.IsNullOrEmpty(selectedCIndexData)) {
                selectedCreateIndex = JsonConvert.DeserializeObject<CIndexPath>(selectedCIndexData);
            }
            Add.SetImageResource(Resource.Drawable.b_done_action);
            Add.SetScaleType(ImageView.ScaleType.CenterInside);
            // Starts from the view model, so a list opened with existing selections can be
            // confirmed at once.
            Add.Enabled = ManagementOwnerViewModel.IsValueSelectedInList();
            Add.Click += Done_Click;
            SearchBox.TextChanged += SearchBox_TextChanged;

            ListRecycler = FindViewById<RecyclerView>(Resource.Id.lvCommonRecycleListView);
            LinearLayoutManager manager = new LinearLayoutManager(this);
            ListRecycler.SetLayoutManager(manager);
        }

        /// <summary>
        /// The clear button shows while there is any text. The filter is applied to the view model,
        /// and DataToLoad reloads the adapter from it.
        /// </summary>
        void SearchBox_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (SearchBox.Text.Length >= 1)
            {
                ClearIcon.Visibility = ViewStates.Visible;
            }
            else
            {
                ClearIcon.Visibility = ViewStates.Gone;
            }
            ManagementOwnerViewModel.OnlyShowFilterOptions(SearchBox.Text);
            DataToLoad();
        }

        /// <summary>
        /// Setting the text raises TextChanged, which hides this button and reapplies the filter
        /// with an empty string.
        /// </summary>
        void ClearIcon_Click(object sender, EventArgs e)
        {
            SearchBox.Text = "";
        }

        /// <summary>
        /// Checked options come from GetCompleteData, not from the adapter's list. Without a
        /// CIndexPath the result carries the view model's SelectedIndex and the options as JSON;
        /// with one, only the serialized CIndexPath is returned. When GetCompleteData is null no
        /// result is set, but the screen still closes.
        /// </summary>
        void Done_Click(object sender, EventArgs e)
        {
            if (ManagementOwnerViewModel.GetCompleteData() != null)
            {
                var selectedOptions = ManagementOwnerViewModel.GetCompleteData().Where(x => x.IsChecked == true).ToList();
                Intent intent = new Intent();
                if (selectedCreateIndex == null)
                {
                    intent.PutExtra("Index", ManagementOwnerViewModel.SelectedIndex);
                    intent.PutExtra("ManagementSystemList", JsonConvert.SerializeObject(selectedOptions).ToString());
                }
                else 
                {
                    intent.PutExtra("SelectedCIndex", JsonConvert.SerializeObject(selectedCreateIndex).ToString());
                }

                 SetResult(Result.Ok, intent);

            }
            OnBackButtonPressed();
        }

        /// <summary>
        /// Leaves through the same OnBackButtonPressed as Done, but sets no result here.
        /// </summary>
        void BackButton_Click(object sender,EventArgs e)
        {
            OnBackButtonPressed();
        }
    }
}
