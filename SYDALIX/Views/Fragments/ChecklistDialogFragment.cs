/*
 * Shows a searchable, paged bottom-sheet list of audit checklists and passes the row the user taps
 * to the host through ItemSelected. SetupDialog inflates the layout, Initialize wires the views,
 * the search box and an end-of-list scroll listener, and then LoadAuditList fetches the first page
 * and builds a fresh adapter whose bind callback draws each row and tracks checkbox state.
 * Reaching the end of the list advances ViewModel.NextPage and refreshes the existing adapter,
 * while the view model's RequestLoadMore callback rebuilds it from scratch. Ticked internal IDs
 * collect in the static items set, which every instance shares. Initialize must run before any
 * load, because the loads use Loader, ViewModel and RecyclerViewCheckList.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.Audit;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Audit;
using AlteRix;
using FFImageLoading;
using Google.Android.Material.BottomSheet;

namespace SYDALIX.Views.Fragments
{
    public class ChecklistDialogFragment : BottomSheetDialogFragment, TextView.IOnEditorActionListener
    {
        View SearchBar;
        EditText SearchTextBox;
        /// <summary>
        /// Static, so it is shared by all instances and outlives a dismissed dialog. Nothing in
        /// this class clears it, so IDs ticked in one dialog stay in it when another dialog opens.
        /// </summary>
        public static HashSet<int> items = new HashSet<int>();

        public CIndexPath indexPath;
        public static Action<bool> RequestLoadMore;
        /// <summary>
        /// Checkbox state keyed by InternalID. It is replaced with an empty dictionary on every
        /// full load, so row ticks are reset after a reload even though items keeps its IDs.
        /// </summary>
        Dictionary<int, bool> mchecked;

        public AuditCheckListType auditCheckListType;
        public Action<BottomItem, CIndexPath, AuditCheckListModel> ItemSelected;
        ListAdapter<AuditCheckListModel, CheckListViewHolder> listAdapter;
        public AuditCheckListViewModel ViewModel;
        RecyclerView RecyclerViewCheckList;
        TextView SelectButton;
        ProgressBar Loader, RecyclerprogressBar;
        /// <summary>
        /// Stays false in this class, so every row is bound with this same visibility flag.
        /// </summary>
        bool CheckBoxVisible = false;
        AuditCheckListCellViewModel cellViewHolder;
        /// <summary>
        /// Keyed by view holder, so that when RecyclerView recycles a holder its earlier click
        /// handler can be removed. Without this, each rebind would add one more handler, and the
        /// old handlers would still write the internalId of rows the holder no longer shows.
        /// </summary>
        Dictionary<CheckListViewHolder, EventHandler> checkBoxHandlers = new Dictionary<CheckListViewHolder, EventHandler>();

        public ChecklistDialogFragment(CIndexPath index)
        {
            indexPath = index;
        }

        /// <summary>
        /// Builds the whole sheet here: content view, wiring, then the first fetch. The order
        /// matters, because LoadAuditList needs the views and ViewModel that Initialize creates.
        /// </summary>
        public override void SetupDialog(Android.App.Dialog dialog, int style)
        {
            base.SetupDialog(dialog, style);

            View contentView = View.Inflate(Context, Resource.Layout.checklist_dialog_view, null);
            dialog.SetContentView(contentView);
            Initialize(contentView);
            LoadAuditList();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        public void Initialize(View contentView)
        {
            Loader = contentView.FindViewById<ProgressBar>(Resource.Id.progreesBar);
            RecyclerprogressBar = contentView.FindViewById<ProgressBar>(Resource.Id.recyclerprogressBar);
            contentView.FindViewById<View>(Resource.Id.searchBarLayout);
            SearchBar = contentView.FindViewById<View>(Resource.Id.searchBarLayout);
            SearchBar.Visibility = ViewStates.Visible;


            SearchTextBox = SearchBar.FindViewById<EditText>(Resource.Id.textbox);
            SearchTextBox.Hint = DisplayStrings.Search.Placeholder.Localised();
            SearchTextBox.ImeOptions = Android.Views.InputMethods.ImeAction.Search;
            SearchTextBox.TextChanged += SearchTextBox_TextChanged;
            SearchTextBox.SetOnEditorActionListener(this);

            contentView.FindViewById<RelativeLayout>(Resource.Id.filterIconLayout);


            Loader.Visibility = ViewStates.Visible;
            RecyclerViewCheckList = (RecyclerView)contentView.FindViewById(Resource.Id.assessmentRecyclerView);
            RecyclerViewCheckList.HasFixedSize = true;

            SelectButton = (TextView)contentView.FindViewById(Resource.Id.selectbtn);
            // The button is labelled Cancel and its click only dismisses the sheet. A checklist is
            // chosen by tapping a row, which goes through SelectedCheckList.
            SelectButton.Text = DisplayStrings.Common.Cancel.Localised();
            SelectButton.SetTextColor(Utility.Helper.GetColor(Context, Resource.Color.themeRedColor));
            SelectButton.Click += SelectButton_Click;

            TextView dialogTitle = contentView.FindViewById<TextView>(Resource.Id.dialogTitle);
            contentView.FindViewById<ImageView>(Resource.Id.closeDialog).Visibility = ViewStates.Gone;
            dialogTitle.SetPadding(20,0,0,0);
            dialogTitle.Text = DisplayStrings.CheckList.Title.Localised();
            dialogTitle.TextAlignment = TextAlignment.ViewStart;

            LinearLayoutManager linearLayoutManager = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
            RecyclerViewCheckList.SetLayoutManager(linearLayoutManager);

            // Creating ViewModel
            ViewModel = new AuditCheckListViewModel();
            // The view model's reload request ignores its bool and runs a full LoadAuditList,
            // which replaces the adapter and resets mchecked.
            ViewModel.RequestLoadMore = loadMore;

            XamarinRecyclerViewOnScrollListener recyclerViewOnScrollListener = new XamarinRecyclerViewOnScrollListener(linearLayoutManager);

            // Shows the footer spinner while the next page loads. The callback in LoadMoreChecList
            // hides it again whether the fetch succeeds or fails.
            recyclerViewOnScrollListener.LoadMoreEvent += (object sender, System.EventArgs e) =>
            {
                RecyclerprogressBar.Visibility = ViewStates.Visible;
                LoadMoreChecList();
            };

            RecyclerViewCheckList.AddOnScrollListener(recyclerViewOnScrollListener);
        }

        void loadMore(bool obj)
        {
            LoadAuditList();
        }

        void LoadMoreChecList()
        {
            // NextPage goes up before the request so that GetAuditCheckList fetches the following
            // page. On success the existing adapter is only notified, not rebuilt, so ticks in
            // mchecked are kept.
            ViewModel.NextPage++;
            ViewModel.GetAuditCheckList((List<string> errorList, List<ErrorsModel> errorModel) =>
            {
                Loader.Visibility = ViewStates.Gone;
                RecyclerprogressBar.Visibility = ViewStates.Gone;
                // A null errorList means success. Otherwise the messages are joined into one
                // alert.
                if (errorList == null)
                {
                    listAdapter.NotifyDataSetChanged();
                }
                else
                {
                    CommonFunctionality.alertDialogShow(Context, "", CommonFunctionality.ExtractErrorMessage(errorList));
                }
            });
        }

        public void LoadAuditList()
        {

            Loader.Visibility = ViewStates.Visible;
            ViewModel.GetAuditCheckList((List<string> errorList, List<ErrorsModel> errorModel) =>
            {
                Loader.Visibility = ViewStates.Gone;
                if (errorList == null)
                {
                    // A new adapter is built on every full load, with a new tick map, so rows from
                    // the previous load lose their checkbox state.
                    listAdapter = null;
                    mchecked = new Dictionary<int, bool>();
                    bool isChecked = false;
                    listAdapter = new ListAdapter<AuditCheckListModel, CheckListViewHolder>(ViewModel.CheckListModelArray, (checkListArray, holder) =>
                    {
                        // The row's data comes from the holder's current adapter position, not
                        // from the item the adapter passes in.
                        int position = holder.AdapterPosition;

                        cellViewHolder = ViewModel.AuditListCellViewModel(position);
                        int internalId = cellViewHolder.InternalID;

                        // The row's download action goes to DownloadCheckList, which refreshes the
                        // whole list when it finishes.
                        holder.DownloadCheckList = DownloadCheckList;
                        var isAuditDownloaded = (bool)cellViewHolder.IsAuditDownloaded;

                        if (mchecked.ContainsKey(cellViewHolder.InternalID))
                        {
                            isChecked = true;
                        }
                        else
                        {
                            isChecked = false;
                        }


                        holder.SetChecklist(cellViewHolder, position, CheckBoxVisible, isAuditDownloaded, isChecked, false);

                        if (isAuditDownloaded == true)
                        {
                            // Any bound row that is already downloaded enables the button. Nothing
                            // in this class disables it again.
                            SelectButton.Enabled = true;
                        }

                        EventHandler checkBoxHandler;
                        // Removes the handler attached the last time this holder was bound before
                        // a new one is added.
                        if (checkBoxHandlers.TryGetValue(holder, out checkBoxHandler))
                        {
                            holder.CheckListCheckBox.Click -= checkBoxHandler;
                        }

                        // Captures this bind's internalId. For example, if a holder first shows ID
                        // 5 and is then recycled to show ID 9, the handler for 5 is removed and
                        // the new handler records 9 in both mchecked and items.
                        checkBoxHandler = (s, e) =>
                        {
                            if (holder.CheckListCheckBox.Checked == true)
                            {
                                if (mchecked.ContainsKey(internalId))
                                {
                                    mchecked[internalId] = true;
                                }
                                else
                                {
                                    mchecked.Add(internalId, true);
                                }

                                // items holds only the ticked IDs, while mchecked also keeps
                                // unticked IDs with the value false.
                                items.Add(internalId);
                            }
                            else
                            {
                                if (mchecked.ContainsKey(internalId))
                                {
                                    mchecked[internalId] = false;
                                }
                                else
                                {
                                    mchecked.Add(internalId, false);
                                }

                                items.Remove(internalId);
                            }
                        };
                        checkBoxHandlers[holder] = checkBoxHandler;
                        holder.CheckListCheckBox.Click += checkBoxHandler;

                    }, Resource.Layout.checklist_dialog_viewholder, SelectedCheckList, false);

                    RecyclerViewCheckList.SetAdapter(listAdapter);
                }
                else
                {
                    CommonFunctionality.alertDialogShow(Context, "", CommonFunctionality.ExtractErrorMessage(errorList));
                }
            });
        }

        /// <summary>
        /// Passes completion the success flag before anything else, then either refreshes every row
        /// so the new downloaded state shows, or shows the errors in an alert.
        /// </summary>
        public void DownloadCheckList(int auditId, AlteRix.Services.ProgressChangedHandler progressChanged, System.Action<bool> completion)
        {
            ViewModel.GetAuditCheckListDetail(auditId, progressChanged, (bool success, List<string> errorList, List<ErrorsModel> errorModel) =>
            {
                completion(success);
                if (errorList == null)
                {
                    listAdapter.NotifyDataSetChanged();
                }
                else
                {
                    CommonFunctionality.alertDialogShow(Context, "", CommonFunctionality.ExtractErrorMessage(errorList));
                }
            });
        }

        private void SelectedCheckList(AuditCheckListModel model, ListAdapterClickEventArgs args)
        {
            // Sends the tapped model with the index path given at construction, then closes the
            // sheet.
            ItemSelected(BottomItem.SelectedItem, indexPath, model);
            Dismiss();
        }

        private void SelectButton_Click(object sender, EventArgs e)
        {
            Dismiss();
        }

        private void SearchTextBox_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Only stores the filter text, with an empty string when the box is cleared. No
            // request starts here, because the search runs from OnEditorAction.
            string text = SearchTextBox.Text;
            if (text.Length >= 1)
            {
                ViewModel.searchText = text;
            }
            else
            {
                ViewModel.searchText = "";
            }
        }

        void ShowNewAuditController(string templateId, AuditCreateResponse response)
        {
        }

        /// <summary>
        /// Any editor action, not only Search, starts the view model's search timer. Returning true
        /// marks the action as handled.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
            ViewModel.SearchTimer();
            return true;
        }
    }
}
