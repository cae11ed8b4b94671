/*
 * Shows a findings home screen made of a horizontal row of three fixed action cards (create audit,
 * record list, checklist) and a vertical list of summary cards loaded from AuditOverviewViewModel.
 * OnCreate wires the views and the view model, shows the loader and requests the services, and
 * RunFindingsCallback then either builds the summary list or shows the errors. Connectivity
 * changes fade and disable the summary list while offline. Creating an audit opens a bottom sheet
 * of audit templates. The chosen template opens AuditCreateActivity with a form fetched from the
 * server when online, or with a copy cached in Realm when offline.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Audit;
using AlteRix;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;
using Android.Util;
using Android.Runtime;

namespace SYDALIX
{
    /// <summary>
    /// String keys that GetImageName compares with HeaderCardModel.imageClass. Keys with no branch
    /// there, such as Findings, ImgClassPerson and ImgClassOrganisation, get the finding image.
    /// </summary>
    public static class HeaderCardImages
    {
        public static string Overdue = "imgClassOverdue";
        public static string Findings = "imgClassFinding";
        public static string Actions = "imgClassAction";
        public static string Audits = "imgClassAudit";
        public static string People = "imgClassMultiplePeople";
        public static string MyAuditsToDo = "imgClassToDo";
        public static string ImgClassPerson = "imgClassPerson";
        public static string ImgClassOrganisation = "imgClassOrganisation";
    }


    /// <summary>
    /// Holds the views of one summary card and binds a HeaderCardModel to them.
    /// </summary>
    public class FindingsViewHolder : RecyclerView.ViewHolder
    {
        public TextView TotalFindings { get; set; }

        public TextView FindingType { get; set; }

        public ImageView Image { get; set; }

        /// <summary>
        /// The click handler reads AdapterPosition when the click happens, not when the holder is
        /// built, so a recycled holder reports the row it currently shows.
        /// </summary>
        public FindingsViewHolder(View itemView, Action<ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position)
            : base(itemView)
        {
            //Find Control ID'S
            TotalFindings = itemView.FindViewById<TextView>(Resource.Id.lblFindingsCount);
            FindingType = itemView.FindViewById<TextView>(Resource.Id.lblFindingTitle);
            Image = itemView.FindViewById<ImageView>(Resource.Id.imgClassFindingsCell);

            //Header Card Clicked
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }

        /// <summary>
        /// Content descriptions are built from the localised name. For a name of Audits they become
        /// lblAuditsCount, lblAuditsTitle, imgAuditsImage and btnAuditsCell.
        /// </summary>
        public void SetCard(HeaderCardModel model)
        {
            TotalFindings.Text = model.GetTotalValue;
            FindingType.Text = model.displayName.Localised();
            Image.SetImageResource(GetImageName(model));

            TotalFindings.ContentDescription = "lbl"+model.displayName.Localised()+"Count";
            FindingType.ContentDescription = "lbl" + model.displayName.Localised() + "Title";
            Image.ContentDescription = "img" + model.displayName.Localised() + "Image";

            this.ItemView.ContentDescription = "btn" + model.displayName.Localised() + "Cell";
        }

        /// <summary>
        /// Returns the drawable for the card and, as a side effect, sets the colour of the count
        /// text.
        /// </summary>
        private int GetImageName(HeaderCardModel model)
        {
            // The pink colour is reset on every bind. Without this, a recycled holder that last
            // showed an overdue card would keep the red count.
            TotalFindings.SetTextColor(Utility.Helper.GetColor(ItemView.Context, Resource.Color.intense_pink));

            if (model.imageClass == HeaderCardImages.Overdue)
            {
                // Only overdue cards switch the count to red.
                TotalFindings.SetTextColor(Utility.Helper.GetColor(ItemView.Context, Resource.Color.medium_red));
                return Resource.Drawable.imgClassOverdue;
            }
            else if (model.imageClass == HeaderCardImages.People)
            {
                return Resource.Drawable.imgClassMultiplePeople;
            }
            else if (model.imageClass == HeaderCardImages.Audits)
            {
                return Resource.Drawable.imgClassAudit;
            }
            else if (model.imageClass == HeaderCardImages.MyAuditsToDo)
            {
                return Resource.Drawable.imgClassToDo;
            }
            else if (model.imageClass == HeaderCardImages.Actions)
            {
                return Resource.Drawable.imgClassAction;
            }

            // Any imageClass that matches none of the keys above, null included, falls back to the
            // finding image.
            return Resource.Drawable.imgClassFinding;

        }

        /// <summary>
        /// Variant that also forwards long clicks, again taking the position at the moment of the
        /// event.
        /// </summary>
        public FindingsViewHolder(View itemView, Action<ReusableListAdapter.ListAdapterClickEventArgs> clickListener, Action<ReusableListAdapter.ListAdapterClickEventArgs> longClickListener)
         : base(itemView)
        {
            //Find Control ID'S
            TotalFindings = itemView.FindViewById<TextView>(Resource.Id.lblFindingsCount);
            FindingType = itemView.FindViewById<TextView>(Resource.Id.lblFindingTitle);
            Image = itemView.FindViewById<ImageView>(Resource.Id.imgClassFindingsCell);

            //Header Card Clicked
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });

        }


    }

    /// <summary>
    /// Row data for the three action cards that SampleRows defines.
    /// </summary>
    public class AuditListSampleModel
    {
        public int IconId;
        public string DisplayName;
        public string count;
        public string fraction;

    }

    [Activity(Label = "FindingsHome", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class FindingsHomeActivity : BaseActivity
    {

        ImageView homeicon;

        RecyclerView FindingsList;
        RecyclerView HeaderList;
        RecyclerView.LayoutManager findingsLayoutManager;

        /// <summary>
        /// Adapter for the summary list. It stays null until RunFindingsCallback succeeds, which is
        /// why ApplySelectedFilterList calls it with a null check.
        /// </summary>
        ListAdapter<HeaderCardModel, FindingsViewHolder> ListAdapter;
        BottomSheetFragment<FilterOption, ListAdapterViewHolder> DialogFragment;
        ListAdapter<AuditListSampleModel, OverviewHeaderCardHolder> HeaderAdapter;

        /// <summary>
        /// Order matters. SelectedCard maps positions 0, 1 and 2 to creating an audit, the record
        /// list and the checklist, and RefreshHeaderCards indexes its enabled array by the same
        /// positions.
        /// </summary>
        public List<AuditListSampleModel> SampleRows = new List<AuditListSampleModel>
            {
                new AuditListSampleModel()
                {
                    IconId = Resource.Drawable.iconCreateAudit,
                    DisplayName = DisplayStrings.Audit.CreateNew.Localised(),
                    count = "0"
                },
                new AuditListSampleModel()
                {
                    IconId = Resource.Drawable.iconOpen,
                    DisplayName = DisplayStrings.Audit.RecordList.Localised(),
                    count = "0"
                },
                new AuditListSampleModel()
                {
                    IconId = Resource.Drawable.iconCheckList,
                    DisplayName = DisplayStrings.CheckList.Title.Localised(),
                    count = "0"
                }
            };

        /// <summary>
        /// Title taken from the displayName extra in Initialize and passed on to AuditListActivity.
        /// </summary>
        string displayTitle = "";

        FilterTabViewModel tabViewModel;
        public AuditOverviewViewModel ViewModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Initialize and SetupViewModel must run before the request. The callback fills
            // FindingsList, and the loading events need their handler attached first.
            try
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.FindingsOverview);
                Initialize();
                SetupViewModel();
                ShowLoading();
                ViewModel.GetAuditServices(RunFindingsCallback);
            }
            catch (Exception ex)
            {
                // On any setup failure the activity logs the error and closes, returning before
                // the connectivity handler is subscribed.
                Log.Error(nameof(FindingsHomeActivity), ex.ToString());
                Finish();
                return;
            }
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the handler so the plugin's shared connectivity object no longer refers to
            // this activity once it is destroyed.
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;


        }

        /// <summary>
        /// Current_s the connectivity changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ConnectivityChangedEventArgs"/> instance containing the event data.</param>
        private void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // While offline the summary list is faded to 20% opacity and made non-interactive.
            // RunFindingsCallback applies the same rule when the list is first built.
            if (!e.IsConnected)
            {
                FindingsList.Alpha = 0.2f;
                FindingsList.Enabled = false;
                FindingsList.Clickable = false;
                FindingsList.Focusable = false;
            }
            else
            {
                FindingsList.Alpha = 1f;
                FindingsList.Enabled = true;
                FindingsList.Clickable = true;
                FindingsList.Focusable = true;
            }

        }

        protected override void OnStart()
        {

            try
            {
                base.OnStart();
                // The header cards are rebuilt each time the activity becomes visible.
                RefreshHeaderCards();

            }
            catch (Exception ex)
            {

            }

        }

        private void Initialize()
        {
            RelativeLayout mainLayout = FindViewById<RelativeLayout>(Resource.Id.background);
            // Attaches the base activity's Loader view to the root layout, using the base
            // activity's Parameters.
            mainLayout.AddView(Loader, Parameters);
            TextView displayName = FindViewById<TextView>(Resource.Id.lblTitle);
            displayTitle = this.Intent.GetStringExtra("displayName");
            displayName.Text = displayTitle;
            HeaderList = FindViewById<RecyclerView>(Resource.Id.rcyRecentlyUpdated);
            FindingsList = FindViewById<RecyclerView>(Resource.Id.rcyclassView);
            homeicon = FindViewById<ImageView>(Resource.Id.imgBack);
            homeicon.Click += Homeicon_Click;
            findingsLayoutManager = new LinearLayoutManager(this);
            FindingsList.SetLayoutManager(findingsLayoutManager);

            #region Accessibility
            homeicon.ContentDescription = "btnBack";
            displayName.ContentDescription = "lbl"+displayTitle;
            #endregion
        }

        private void SetupViewModel()
        {
            ViewModel = new AuditOverviewViewModel();
            // The toggle is sent to the UI thread because ShowLoading and HideLoading change
            // views, whatever thread raises the event.
            ViewModel.ShowLoadingView += showLoadingView =>
            {
                RunOnUiThread(() =>
                {
                    if (showLoadingView)
                    {
                        ShowLoading();
                    }
                    else
                    {
                        HideLoading();
                    }
                });
            };
        }

        private void RefreshHeaderCards()
        {
            LinearLayoutManager layoutManager = new LinearLayoutManager(HeaderList.Context, LinearLayoutManager.Horizontal, false);
            HeaderList.SetLayoutManager(layoutManager);
            DisplayMetrics metrics = new DisplayMetrics();
            this.GetSystemService(Context.WindowService).JavaCast<IWindowManager>()
            .DefaultDisplay.GetMetrics(metrics);

            // Each card takes a third of 98% of the screen width, minus 14 pixels. On a
            // 1080-pixel-wide screen this is (int)(1058.4 / 3) - 14 = 338, so the list is 398
            // pixels tall.
            var devicewidth = (int)((metrics.WidthPixels * .98) / 3) - 14;
            HeaderList.LayoutParameters.Height = devicewidth + 60;

            // Per-position flag passed to each card's SetCard. Only position 1, the record list
            // card, gets true.
            bool[] enabled = { false, true,false};

            HeaderAdapter = new ListAdapter<AuditListSampleModel, OverviewHeaderCardHolder>(
                SampleRows,
                (row, holder) => {
                    // holder.AdapterPosition indexes enabled, so it must stay within 0 to 2, which
                    // the three SampleRows guarantee.
                    holder.SetCard(row, devicewidth, enabled[holder.AdapterPosition],0);
                },
                Resource.Layout.AuditDetailsRow,
                SelectedCard
            );

            HeaderList.SetAdapter(HeaderAdapter);
           
        }

        /// <summary>
        /// Opens the options.
        /// </summary>
        private void OpenOptions()
        {
            // Choosing a template needs a connection. While offline the user only sees an alert.
            if (!CrossConnectivity.Current.IsConnected)
            {
                CommonFunctionality.alertDialogShow(this, null, DisplayStrings.Common.NoInternetConnection.Localised(), null);
                return;
            }
            tabViewModel = null;
            // A fresh filter view model is built each time, so selections from an earlier opening
            // are not carried over.
            tabViewModel = new FilterTabViewModel(FilterDataType.AuditTemplates, FilterOperationType.Sorting);

            string title = DisplayStrings.Common.Select.Localised() + " " + DisplayStrings.Home.audit.Localised() + " " + DisplayStrings.Common.RawType.Localised();
            tabViewModel.DialogTile = title;

            // Registers ApplySelectedFilterList as the view model's apply delegate.
            tabViewModel.ApplyFilterDelegate = ApplySelectedFilterList;

            // The options come from the first filter group of the view model's data source. The
            // same list feeds both the bottom sheet and its adapter.
            var options = tabViewModel.DataSource.First().Filters;


            DialogFragment = new BottomSheetFragment<FilterOption, ListAdapterViewHolder>(
                options,
                Resource.Layout.ScoreRow,
                title,
                DisplayStrings.Common.Cancel.Localised(),
                "",
                1,
                true);
            DialogFragment.ApplyChanges = DismissOptions ;
            DialogFragment.Adapter = new ListAdapter<FilterOption, ListAdapterViewHolder>(
                options,
                (item, holder) =>
                {
                    holder.genericText.Text = item.Name;

                },
                Resource.Layout.CellView,
                SelectedOption
            );
           
            DialogFragment.Show(SupportFragmentManager, DialogFragment.Tag);
        }

        private void DismissOptions()
        {

        }
        /// <summary>
        /// The first selected option's StatusString is used as the template id, both for the lookup
        /// and for the new audit's RecordSubTypeKey.
        /// </summary>
        private void ApplySelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {

            // Refreshes both adapters before any lookup. The summary adapter may still be null if
            // loading has not finished.
            ListAdapter?.NotifyDataSetChanged();
            HeaderAdapter.NotifyDataSetChanged();
            //query server and set completions

            if (string.IsNullOrEmpty(selectedKeywords[0].StatusString))
            {
                // An option with no template id opens nothing.
                return;
            }

           

            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();
                // The loader is hidden when the server answer arrives. A null response shows a
                // generic error instead of opening the form.
                ViewModel.GetAuditForm(selectedKeywords[0].StatusString,(auditresponse)=>{
                    HideLoading();
                    if (auditresponse != null)
                    {
                        ShowNewAuditController(selectedKeywords[0].StatusString, auditresponse);
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised() ,DisplayStrings.Common.GeneralError.Localised(), null, null);
                    }

                });
            }
            else
            {
                ShowLoading();
                // Offline, the form is read from the Realm cache under the audit-forms database
                // tag followed by the template id. If nothing is cached, no screen opens and the
                // loader is simply hidden again.
                AuditCreateResponse auditForm =
                    RealmManager.GetObject<AuditCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditForms) + selectedKeywords[0].StatusString);

                if (auditForm != null)
                {
                    ShowNewAuditController(selectedKeywords[0].StatusString, auditForm);

                }
                HideLoading();
            }
        }

       
        private void RecordList()
        {
            try
            {
                // Opens the audit list without a cardType extra, unlike SelectedItem.
                var detailsIntent = new Intent(this, typeof(Controller.Audit.AuditListActivity));
                detailsIntent.PutExtra("displayName", displayTitle);
                StartActivity(detailsIntent);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Homes the icon click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Homeicon_Click(object sender, System.EventArgs e)
        {
            OnBackButtonPressed();
        }

        /// <summary>
        /// Selecteds the item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ReusableListAdapter.ListAdapterClickEventArgs"/> instance containing the event data.</param>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs args)
        {
            try
            {
                // Taps on summary cards are ignored while offline. The sender is cast to the
                // tapped HeaderCardModel, and its cardName is sent as the cardType extra.
                if (CrossConnectivity.Current.IsConnected)
                {
                    var row = (HeaderCardModel)sender;
                    var detailsIntent = new Intent(this, typeof(Controller.Audit.AuditListActivity));
                    detailsIntent.PutExtra("cardType", row.cardName);
                    detailsIntent.PutExtra("displayName", displayTitle);

                    StartActivity(detailsIntent);
                }

            }
            catch (Exception ex)
            {

            }

        }

        internal void SelectedCard(AuditListSampleModel model, ListAdapterClickEventArgs args)
        {
            // Positions follow the order of SampleRows. Any other position does nothing.
            switch (args.Position)
            {
                case 0:
                    {
                        OpenOptions();
                        break;
                    }
                case 1:
                    {
                        RecordList();
                        break;
                    }
                case 2:
                    {
                        OpenCheckList();
                        break;
                    }
            }
            
        }

        private void OpenCheckList()
        {
            var detailsIntent = new Intent(this, typeof(Controller.Audit.CheckListActivity));            
            StartActivity(detailsIntent);
        }

        /// <summary>
        /// Selecteds the option.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <param name="args">The <see cref="ListAdapterClickEventArgs"/> instance containing the event data.</param>
        private void SelectedOption(FilterOption option, ListAdapterClickEventArgs args)
        {
            // Closes the sheet, marks the tapped row as checked in the first filter group, then
            // applies the selection through the view model.
            DialogFragment.Dismiss();
            tabViewModel.filterModelArray.First().UpdateCheckedState(0,args.Position);
            tabViewModel.ApplySelectedFilterSortList();
        }

        private void ShowNewAuditController(string templateId, AuditCreateResponse response)
        {
            var detailsIntent = new Intent(this, typeof(Controller.Audit.AuditCreateActivity));
            // The new view model is built from the response entity cast to Form, with the template
            // id as RecordSubTypeKey. It is handed over through a static property set before
            // StartActivity, because the intent carries no extras.
            Controller.Audit.AuditCreateActivity.ViewModel = new AuditCreateViewModel((Form)response.Entity)
            {
                RecordSubTypeKey = templateId
            };
            StartActivity(detailsIntent);
        }

        private void RunFindingsCallback(bool completed, List<ErrorsModel> errorList)
        {
            // The loader is hidden first, whether or not the request succeeded.
            HideLoading();
            if (completed)
            {

                // If the view model has no card list, the adapter receives null.
                ListAdapter = new ListAdapter<HeaderCardModel, FindingsViewHolder>(
                       ViewModel?.cardList?.headerCards?.ToList(),
                       (finding, holder) =>
                       {
                           holder.SetCard(finding);

                       },
                       Resource.Layout.ClassCell,
                       SelectedItem
                   );
                FindingsList.SetAdapter(ListAdapter);
                // Sets the initial state to match the current connectivity, since
                // ConnectivityChanged only reports later changes.
                if (CrossConnectivity.Current.IsConnected)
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
            else
            {
                if (errorList != null)
                {
                    var eStr = "";

                    // Errors are numbered from 1 and joined by newlines. Two errors a and b give
                    // "1. a", a newline and "2. b", with no trailing newline.
                    for (int i = 0; i < errorList.Count; i++)
                    {
                        eStr += (i + 1).ToString() + ". " + errorList[i].Message;
                        if (i < errorList.Count - 1)
                        {
                            eStr += "\n";
                        }
                    }

                    CommonFunctionality.alertDialogShow(
                        this,
                        "",
                        eStr,
                        () =>
                        {
                            // Close button clicked

                        },
                        null);
                }
                else
                {

                    // Without an error list, a general server connection message is shown instead.
                    CommonFunctionality.alertDialogShow(
                        this,
                        "",
                        DisplayStrings.Common.ServerConnectionError.Localised(),
                        () =>
                        {
                            // Close button clicked

                        },
                        null);
                }
            }
        }

    }
}
