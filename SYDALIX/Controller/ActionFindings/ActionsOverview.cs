/*
 * Runs an overview screen for actions, findings or NORLANIA findings. It shows a horizontal row of
 * two header cards (create new, record list) above a vertical list of summary cards that a view
 * model loads. The "Title" intent extra selects the view model type, the service call and the
 * saved filter that gets reset. When online, the action and finding paths also fetch every record
 * type's create form and add it to Realm, so ShowActionForm and ShowFindingsForm can fall back to
 * stored forms offline. Tapping the create card opens a bottom sheet of record types; the chosen
 * type then goes through ApplySelectedFilterList to fetch a form and start the create activity,
 * and an OK result reloads the cards.
 */
using Android.App;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using System;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using Android.Widget;
using Android.Views;
using Plugin.Connectivity;
using System.Linq;
using AndroidX.Fragment.App;
using Android.Util;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SYDALIX.Views.Audit;
using Android.Content;
using Android.Runtime;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Audit;

namespace SYDALIX.Controller.ActionFindings
{
    [Activity(Label = "ActionsOverview", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    class ActionsOverview : BaseActivity.BaseActivity
    {
        /// <summary>
        /// Set from the "Title" extra, compared with fixed keys in loadData and RefreshHeaderCards,
        /// and passed on to ActionsListActivity; when it stays empty, loadData takes its final
        /// NORLANIA branch.
        /// </summary>
        private String ActionOrFindings = "";
        /// <summary>
        /// Taken from the "displayName" extra; shown in the header and forwarded to every list
        /// screen this activity opens.
        /// </summary>
        String displayTitle = "";
        TextView header;
        ImageView homeicon;
        RecyclerView FindingsList,HeaderList;
        RecyclerView.LayoutManager findingsLayoutManager;
        /// <summary>
        /// Rebuilt inside each load callback, so it is null until the first service response
        /// arrives.
        /// </summary>
        ListAdapter<HeaderCardModel, FindingsViewHolder> ListAdapter;
        /// <summary>
        /// Created anew by each OpenOptions call and dismissed by SelectedOption when an option is
        /// tapped.
        /// </summary>
        BottomSheetFragment<FilterOption, ListAdapterViewHolder> DialogFragment;
        /// <summary>
        /// Header cards: position 0 is the create entry and position 1 the record list, matching
        /// the cases in SelectedCard and the two-slot btnEnabled array in RefreshHeaderCards.
        /// </summary>
        public List<AuditListSampleModel> SampleRows = new List<AuditListSampleModel>
        {
            new AuditListSampleModel { IconId = 2131165535, DisplayName = DisplayStrings.Audit.CreateNew.Localised(), count = "0" },
            new AuditListSampleModel { IconId = 2131165536, DisplayName = DisplayStrings.Audit.RecordList.Localised(), count = "0" }
        };
        ListAdapter<AuditListSampleModel, OverviewHeaderCardHolder> HeaderAdapter;
        /// <summary>
        /// Assigned in OpenOptions and read in SelectedOption, so an option can only be applied
        /// after OpenOptions has built it.
        /// </summary>
        FilterTabViewModel tabViewModel = null;
        /// <summary>
        /// Replaced on every loadData call; its OverViewLayoutType decides between the action and
        /// finding paths in all later methods.
        /// </summary>
        public ActionFindingsOverViewModel ViewModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.actionfindings);
            // The display name is read before Initialize because Initialize builds the header's
            // content description from displayTitle.
            if (!string.IsNullOrEmpty(Intent?.GetStringExtra("displayName")))
            {
                displayTitle = Intent?.GetStringExtra("displayName");
            }
            
            // Must come before loadData, which writes header.Text and sets adapters on
            // FindingsList found here.
            Initialize();
            
            
            if (!string.IsNullOrEmpty(Intent?.GetStringExtra("Title")))
            {
                ActionOrFindings = Intent?.GetStringExtra("Title");
            }

            loadData();
            
            // Sets the list's starting state from current connectivity; the handler subscribed
            // below keeps it up to date afterwards.
            if (CrossConnectivity.Current.IsConnected)//Internet check
            {
                SetFindingsList(true);
            }
            else
            {
                SetFindingsList(false);
            }
            // Removed again in OnDestroy so the shared connectivity instance stops calling into
            // this activity once it is destroyed.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }
        /// <summary>
        /// Offline the list is drawn at 20% opacity and made non-interactive; SelectedItem also
        /// checks connectivity itself before opening a list.
        /// </summary>
        void SetFindingsList(bool isSet)
        {
            if (isSet)
            {
                FindingsList.Alpha = 1f;
                FindingsList.Enabled = true;
                FindingsList.Clickable = true;
                FindingsList.Focusable = true;
            }
            else
            {
                FindingsList.Alpha = 0.2f;
                FindingsList.Enabled = false;
                FindingsList.Clickable = false;
                FindingsList.Focusable = false;
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }
        /// <summary>
        /// Any change to offline dims the list and returns early; every other change restores it.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected)//Internet check
            {
                SetFindingsList(false);
                return;
            }
            SetFindingsList(true);
        }
        /// <summary>
        /// Shows the loader, then branches on ActionOrFindings: "Mobile:AllActions" and
        /// "Mobile:AllFindings" get their own paths, and any other value takes the NORLANIA path.
        /// HideLoading runs only in the service callback, so the loader stays up until the request
        /// answers. Also rerun from OnActivityResult after a record is created.
        /// </summary>
        private void loadData()
        {
            ShowLoading();
            if (ActionOrFindings.Equals("Mobile:AllActions"))
            {
                ViewModel = new ActionFindingsOverViewModel(FilterTypes.Actions, OverviewTypes.ActionOverview);
                ViewModel.OverViewLayoutType = OverviewTypes.ActionOverview;

                header.Text = displayTitle;
                // Runs after ViewModel is assigned because GetFilterTabViewModel reads its layout
                // type to choose action form filters.
                SaveOfflineActionCreateForms();
                ViewModel?.GetActionServices((completion) =>
                {
                    HideLoading();
                    // The card list is built from ViewModel.cardList.headerCards; the
                    // null-conditional chain passes a null list if any part of it is missing.
                    ListAdapter = new ListAdapter<HeaderCardModel, FindingsViewHolder>(ViewModel?.cardList?.headerCards?.ToList(), (finding, holder) =>
                    {
                        holder.SetCard(finding);
                    },Resource.Layout.findingslist, SelectedItem);
                    FindingsList.SetAdapter(ListAdapter);
                });
                // Clears the Card field of the saved action filter, if one is stored under the
                // action filter tag, each time this overview loads.
                var auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                if (auditFilterSavedData != null)
                {
                    // The assignment sits inside RealmManager.Update because a stored Realm object
                    // can only be changed within a write.
                    RealmManager.Update(() =>
                    {
                        auditFilterSavedData.Card = "";
                    });
                }
            }
            else if (ActionOrFindings.Equals("Mobile:AllFindings"))
            {
                ViewModel = new ActionFindingsOverViewModel(FilterTypes.Findings, OverviewTypes.Findings);
                ViewModel.OverViewLayoutType = OverviewTypes.Findings;
                
                header.Text = displayTitle;
                SaveOfflineFindingCreateForms();
                
                ViewModel?.GetFindingsServices((complet) =>
                {
                    HideLoading();
                    ListAdapter = new ListAdapter<HeaderCardModel, FindingsViewHolder>(ViewModel?.cardList?.headerCards?.ToList(), (finding, holder) =>
                    {
                        holder.SetCard(finding);
                    },Resource.Layout.findingslist, SelectedItem);
                    FindingsList.SetAdapter(ListAdapter);

                });
                // Same reset as the action path, but on the filter stored under the finding filter
                // tag.
                var auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                if (auditFilterSavedData != null)
                {
                    RealmManager.Update(() =>
                    {
                        auditFilterSavedData.Card = "";
                    });
                }
            }
            else
            {
                // Unlike the other two paths, this one also sets OverViewType explicitly, caches
                // no create forms and resets no saved filter.
                ViewModel = new ActionFindingsOverViewModel(FilterTypes.NORLANIAFindings, OverviewTypes.NORLANIAFindings);
                ViewModel.OverViewLayoutType = OverviewTypes.NORLANIAFindings;
                ViewModel.OverViewType = FilterTypes.NORLANIAFindings;
                header.Text = displayTitle;
                ViewModel?.GetNORLANIAFindingServices((complet) =>
                {
                    HideLoading();
                    ListAdapter = new ListAdapter<HeaderCardModel, FindingsViewHolder>(ViewModel?.cardList?.headerCards?.ToList(), (finding, holder) =>
                    {
                        holder.SetCard(finding);
                    },Resource.Layout.findingslist, SelectedItem);
                    FindingsList.SetAdapter(ListAdapter);
                });
            }
        }
        
        /// <summary>
        /// The action layout gets ActionForm filter data; every other layout, NORLANIA findings
        /// included, gets FindingForm.
        /// </summary>
        public FilterTabViewModel GetFilterTabViewModel()
        {
            FilterTabViewModel modelObj;
            if (ViewModel.OverViewLayoutType == OverviewTypes.ActionOverview)
                modelObj = new FilterTabViewModel(FilterDataType.ActionForm, FilterOperationType.NewEntry);
            else
                modelObj = new FilterTabViewModel(FilterDataType.FindingForm, FilterOperationType.NewEntry);
            return modelObj;
        }

        /// <summary>
        /// Only online: for each option in the first filter group, requests that record type's
        /// create form and adds each response to Realm as its callback arrives. An empty DataSource
        /// skips the loop.
        /// </summary>
        private void SaveOfflineActionCreateForms()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                FilterTabViewModel model = GetFilterTabViewModel();
                if(model.DataSource.Count>0){
                foreach (FilterOption filterOption in model.DataSource[0].Filters)
                {
                    ViewModel.GetActionForm(filterOption.StatusString, (actionresponse) =>
                    {
                            RealmManager.Add(actionresponse);
                    });
                }
                }
            }
        }
        /// <summary>
        /// Finding counterpart of SaveOfflineActionCreateForms, using GetFindingForm for each
        /// record type in the first filter group.
        /// </summary>
        private void SaveOfflineFindingCreateForms()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                FilterTabViewModel model = GetFilterTabViewModel();
                if (model.DataSource.Count > 0)
                {
                    foreach (FilterOption filterOption in model.DataSource[0].Filters)
                    {
                        ViewModel.GetFindingForm(filterOption.StatusString, (findingresponse) =>
                        {
                            RealmManager.Add(findingresponse);
                        });
                    }
                }

            }
        }
        
        /// <summary>
        /// Rebuilds the header cards every time the activity becomes visible, including on return
        /// from the create and list screens.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            RefreshHeaderCards();
        }

        void Initialize()
        {
            RelativeLayout layout = FindViewById<RelativeLayout>(Resource.Id.UILayout);
            layout.AddView(Loader, Parameters);
            header = FindViewById<TextView>(Resource.Id.headerTextView);
            HeaderList = FindViewById<RecyclerView>(Resource.Id.headerList);
            FindingsList = FindViewById<RecyclerView>(Resource.Id.findingsList);
            homeicon = FindViewById<ImageView>(Resource.Id.homeicon);
            homeicon.Click += Homeicon_Click;
            findingsLayoutManager = new LinearLayoutManager(this);
            FindingsList.SetLayoutManager(findingsLayoutManager);
            homeicon.ContentDescription = "btnBack";
            header.ContentDescription = "lbl" + displayTitle;
        }

        /// <summary>
        /// Sizes come from 98% of the screen width in pixels. For a 1080 px width: (int)1058.4 =
        /// 1058, so height = 1058/3 - 14 = 352 - 14 = 338, width = 1058/2 - 20 = 509, and the
        /// header list is 338 + 60 = 398 px tall.
        /// </summary>
        void RefreshHeaderCards()
        {
            LinearLayoutManager layoutManager = new LinearLayoutManager(HeaderList.Context, LinearLayoutManager.Horizontal, false);
            HeaderList.SetLayoutManager(layoutManager);
            DisplayMetrics displayMetrics = new DisplayMetrics();
            this.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);
            int height = (int)(displayMetrics.WidthPixels * 0.98) / 3 - 14;
            int width = (int)(displayMetrics.WidthPixels * 0.98) / 2 - 20;
            HeaderList.LayoutParameters.Height = height + 60;
            
            // For the NORLANIA view key, each card gets an enabled flag by position: card 0 gets
            // false and card 1 true. This SetCard overload takes the flag before the height,
            // unlike the call in the other branch.
            if(ActionOrFindings.Equals("Mobile:NORLANIAFindings:ViewNORLANIAFindings"))
            {
                var btnEnabled = new bool[] { false, true };
                HeaderAdapter = new ListAdapter<AuditListSampleModel, OverviewHeaderCardHolder>(SampleRows, (row, holder) =>
                {
                    // AdapterPosition indexes btnEnabled directly, so SampleRows must not grow
                    // beyond its two rows.
                    holder.SetCard(row, width, btnEnabled[holder.AdapterPosition], height);
                }, Resource.Layout.headingvertical, SelectedCard);
                HeaderList.SetAdapter(HeaderAdapter);
            }
            else
            {

                HeaderAdapter = new ListAdapter<AuditListSampleModel, OverviewHeaderCardHolder>(SampleRows, (row, holder) =>
                {
                    holder.SetCard(row, width, height, true);
                }, Resource.Layout.headingvertical, SelectedCard);
                HeaderList.SetAdapter(HeaderAdapter);
            }
        }

        /// <summary>
        /// Builds a fresh filter model each time and lists the first group's options in a bottom
        /// sheet. ApplyFilterDelegate routes the chosen option to ApplySelectedFilterList.
        /// DataSource must hold at least one group, since First() throws on an empty sequence.
        /// </summary>
        void OpenOptions()
        {

            tabViewModel = null;
            string selectTitle = "";
            if(ViewModel.OverViewLayoutType == OverviewTypes.ActionOverview)
            {
                tabViewModel = new FilterTabViewModel(FilterDataType.ActionForm, FilterOperationType.NewEntry);
                selectTitle = DisplayStrings.Common.SelectRecordType.Localised();
            
            }
            else
            {
                tabViewModel = new FilterTabViewModel(FilterDataType.FindingForm, FilterOperationType.NewEntry);
                // The finding title joins three localised words with single spaces; the action
                // title is a single localised string.
                selectTitle = DisplayStrings.Common.Select.Localised()+" " + DisplayStrings.Audit.Findings.Localised()+" "+ DisplayStrings.Common.RawType.Localised();
            }

            tabViewModel.DialogTile = selectTitle;
            tabViewModel.ApplyFilterDelegate = ApplySelectedFilterList;
            var filters = tabViewModel.DataSource.First().Filters;
            DialogFragment = new BottomSheetFragment<FilterOption, ListAdapterViewHolder>(filters, Resource.Layout.bottompopListView, selectTitle, DisplayStrings.Common.Cancel.Localised(), "", 1, true);
            DialogFragment.ApplyChanges = DismissOptions;
            DialogFragment.removeIremDecoration();
            DialogFragment.SetVisibilityGone();
            DialogFragment.Adapter = new ListAdapter<FilterOption, ListAdapterViewHolder>(filters, (item, holder) =>
            {
                holder.genericText.Text = item.Name;
            }, Resource.Layout.filteroptions, SelectedOption);

            DialogFragment.Show(SupportFragmentManager, DialogFragment.Tag);
        }

        private void DismissOptions()
        {

        }

        /// <summary>
        /// Uses only the first selected option, and an empty StatusString ends the method. Online,
        /// the form is fetched: a response without errors opens the create screen, otherwise the
        /// first error message is shown, and a null response gives a general failure alert.
        /// Offline, the stored form is used if one exists.
        /// </summary>
        void ShowActionForm(List<FilterOption> selectedKeywords)
        {
            if(string.IsNullOrEmpty(selectedKeywords[0].StatusString))
            {
                return;
            }
            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();
                ViewModel.GetActionForm(selectedKeywords[0].StatusString, (actionresponse) =>
                {
                    HideLoading();
                    if (actionresponse != null)
                    {
                        if (actionresponse.Errors.Count <= 0)
                        {
                            ShowNewAuditController(selectedKeywords[0].StatusString, actionresponse.Entity);
                        }
                        else
                        {
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), actionresponse.Errors[0].Message.Localised());
                        }
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), DisplayStrings.Common.GeneralError.Localised());
                    }
                });
            }
            else
            {
                ShowLoading();
                // The offline lookup key is the ActionForms database tag followed by the record
                // type's StatusString; DeepCopy is applied before the Entity is handed on.
                var response = RealmManager.GetObject<ActionCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionForms) + selectedKeywords[0].StatusString)?.DeepCopy();
                if (response != null)
                {
                    
                    ShowNewAuditController(selectedKeywords[0].StatusString, response.Entity);
                }
                else
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), DisplayStrings.Common.FormNotAvailable.Localised());

                }
                // Offline lookup is synchronous, so the loader is hidden straight after the alert
                // or the navigation call.
                HideLoading();
            }
        }
        /// <summary>
        /// Finding counterpart of ShowActionForm, using GetFindingForm, the FindingForms tag
        /// offline and a Warning title where the action path shows a failure title.
        /// </summary>
        void ShowFindingsForm(List<FilterOption> selectedKeywords)
        {
            if (string.IsNullOrEmpty(selectedKeywords[0].StatusString))
            {
                return;
            }
            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();
                ViewModel.GetFindingForm(selectedKeywords[0].StatusString, (findingresponse) =>
                {
                    HideLoading();
                    if (findingresponse != null)
                    {
                        if (findingresponse.Errors.Count <= 0)
                        {
                            ShowNewAuditController(selectedKeywords[0].StatusString, findingresponse.Entity);
                        }
                        else
                        {
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), findingresponse.Errors[0].Message.Localised());
                        }
                    }
                    else
                    {

                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), DisplayStrings.Common.GeneralError.Localised());
                    }
                });
            }
            else
            {
                ShowLoading();
                var response = RealmManager.GetObject<FindingCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingForms) + selectedKeywords[0].StatusString)?.DeepCopy();
                if (response != null)
                {
                    
                    ShowNewAuditController(selectedKeywords[0].StatusString, response.Entity);
                }
                else
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), DisplayStrings.Common.FormNotAvailable.Localised());
                }
                HideLoading();
            }
        }

        /// <summary>
        /// Refreshes both adapters, then opens the action or finding form by layout type.
        /// ListAdapter is null-checked because the card list may not have loaded yet; HeaderAdapter
        /// is always set by then because OnStart runs RefreshHeaderCards.
        /// </summary>
        private void ApplySelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            ListAdapter?.NotifyDataSetChanged();

            HeaderAdapter.NotifyDataSetChanged();

            if (ViewModel.OverViewLayoutType == OverviewTypes.ActionOverview)
            {
                ShowActionForm(selectedKeywords);
            }
            else
            {
                ShowFindingsForm(selectedKeywords);
            }
        }


        /// <summary>
        /// Opens the record list with the same Title and displayName but no cardType, so it is not
        /// narrowed to one card.
        /// </summary>
        void RecordList()
        {
            try
            {
                Intent intent = new Intent(this, typeof(ActionsListActivity));
                intent.PutExtra("Title", (ActionOrFindings));
                intent.PutExtra("displayName", displayTitle);
                StartActivity(intent);
            }
            catch (Exception e)
            {

            }
        }

        private void Homeicon_Click(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }

        /// <summary>
        /// Opens the record list narrowed to the tapped card's cardName, and does nothing offline.
        /// The position indexes headerCards, the same sequence the adapter was built from.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs args)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // ToList() rebuilds the card list on every tap just to index it by position.
                    String cardname = ViewModel.cardList.headerCards.ToList()[args.Position].cardName;
                    Intent intent = new Intent(this, typeof(ActionsListActivity));
                    intent.PutExtra("Title", (ActionOrFindings));
                    intent.PutExtra("displayName", displayTitle);
                    intent.PutExtra("cardType", cardname);
                    StartActivity(intent);
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Header card taps dispatch by position: 0 opens the record type picker and 1 opens the
        /// unfiltered record list.
        /// </summary>
        internal void SelectedCard(AuditListSampleModel model, ListAdapterClickEventArgs args)
        {

            switch (args.Position)
            {
                case 0: OpenOptions(); break;
                case 1: RecordList(); break;
                case 2: OpenCheckList(); break;
            }
        }
        void OpenCheckList()
        {
        }
        /// <summary>
        /// Dismisses the sheet, marks the tapped position as checked in the first filter group, and
        /// asks tabViewModel to apply the selection; ApplyFilterDelegate, set in OpenOptions,
        /// points at ApplySelectedFilterList.
        /// </summary>
        void SelectedOption(FilterOption option, ListAdapterClickEventArgs args)
        {
            DialogFragment.Dismiss();
            tabViewModel.filterModelArray[0].UpdateCheckedState(0, args.Position);
            tabViewModel.ApplySelectedFilterSortList();
        }
        

        /// <summary>
        /// Builds the create view model with ActionsCreate or FindingsCreate by layout type and the
        /// chosen record type as RecordSubTypeKey. It places the view model in the static
        /// AuditCreateActivity.ViewModel and then starts ActionFindingsCreateActivity with request
        /// code 1.
        /// </summary>
        private void ShowNewAuditController(string templateId, Form form)
        {
            var intent = new Intent(this, typeof(ActionFindingsCreateActivity));
            
            AuditCreateViewModel viewModel = new ActionFindingsCreateViewModel(ViewModel.OverViewLayoutType != OverviewTypes.ActionOverview ? (form) : form, ViewModel.OverViewType, ViewModel.OverViewLayoutType == OverviewTypes.ActionOverview ? FormTypes.ActionsCreate : FormTypes.FindingsCreate);
            viewModel.RecordSubTypeKey = templateId;
            AuditCreateActivity.ViewModel = null;
            AuditCreateActivity.ViewModel = viewModel;
            StartActivityForResult(intent, 1);
        }

        /// <summary>
        /// Only request code 1 with an OK result reloads the overview; any other result leaves the
        /// cards unchanged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == 1 && resultCode == Result.Ok)
            {
                loadData();
            }
        }
    }
}
