/*
 * Drives the status-change and sync-choice flow of the audit create screen, and answers callbacks
 * from findings, action short forms and previews. A status change passes ChangeStatus_Click's
 * guards and fetches the record's last-update details. It then compares local and server dates to
 * change the status, save locally, or offer a download/upload choice in a single-select bottom
 * sheet. The bottom sheets share the fields UpdatetoWebDialogFragment and filtersSectionList1,
 * which each new sheet replaces, so the selection and Apply-enabling handlers act on the latest
 * sheet's options. Short-form save, download and error callbacks hide the loader, then reload the
 * table, reopen the local record or show error alerts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Incident;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using AlteRix;
using AlteRix.Services;
using Plugin.Connectivity;
using Android.App;

namespace SYDALIX.Controller.Audit
{
    public partial class AuditCreateActivity : CreateActivity, IAuditCreateViewModel, IImageViewerDelegate,
        AbsListView.IOnScrollListener, EventImageActionListener, ExpandableListView.IOnGroupClickListener, FindingsSaveInterface, FindingsActionChooseModel, PreviewViewModelPopUpDelegate, PreviewViewModelDelegate, IChooseActionSource
    {
        /// <summary>
        /// Builds a single-select sheet over Filters. The filter view model gets the same sections,
        /// radio buttons and the title, and the fragment gets the localised Continue and Cancel
        /// labels. Apply starts greyed out and is enabled once a row is picked, through
        /// SelectedUpdateToWeb or DoneEnable.
        /// </summary>
        public void showSyncBottomSheet(List<FiltersSectionList> Filtersection, string title, List<FilterOption> Filters, bool web=true)
        {
            
            // The filter view model and the fragment are both created again on every call rather
            // than reused, so handlers and state from an earlier sheet do not carry over.
            filterViewModel2 = null;
            filterViewModel2 = new FilterViewModel(FilterDataType.SORTING, FilterOperationType.CONTAINS, new List<FilterOption>(), Filtersection, false);
            filterViewModel2.IsRadioButtonViewEnabled = true;
            filterViewModel2.DialogTile = title;
            filterViewModel2.ApplyFilterDelegate = new FilterViewModel.OnApplyFilter(ApplyStatusChange2);

            UpdatetoWebDialogFragment = null;
            UpdatetoWebDialogFragment = new BottomSheetFragment<FilterOption, SortItemViewHolder>(Filters,
               Resource.Layout.bottomSheetItemView, "",
               AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Common.NORLANIAContinue), AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Common.Cancel), 1, true, title);

            // Apply on this sheet runs ApplyUpdateToWebFilter; the chosen option is the one whose
            // IsSelected flag SelectedUpdateToWeb left set in filtersSectionList1.
            UpdatetoWebDialogFragment.ApplyChanges = ApplyUpdateToWebFilter;

            UpdatetoWebDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(Filters,
                (item, holder) =>
                {
                    // Each row gets DoneEnable as its callback, so a change made inside a row
                    // rechecks whether Apply may be enabled.
                    holder.SetData(item, false, DoneEnable);
                },
                Resource.Layout.filterView,
                SelectedUpdateToWeb);

             
            UpdatetoWebDialogFragment.Show(SupportFragmentManager, UpdatetoWebDialogFragment.Tag);

            // Runs after Show, so the freshly shown sheet opens with Apply disabled and greyed
            // until a row is chosen.
            UpdatetoWebDialogFragment.EnableApply(false, SYDALIX.Utility.Helper.GetColorString(this, Resource.Color.TextGrey));
        }

        /// <summary>
        /// Enables Apply when at least one option in filtersSectionList1 is selected and greys it
        /// out otherwise. The bool argument is not consulted; the flags are scanned again. Example:
        /// flags false then true stop at the second option and enable Apply; false, false leaves
        /// Apply greyed.
        /// </summary>
        private void DoneEnable(bool obj)
        {
            try
            {
                bool isSomethingToEnable = false;
                foreach (FilterOption f in this.filtersSectionList1.Filters)
                {
                    if (f.IsSelected)
                    {
                        isSomethingToEnable = true;
                        break;
                    }
                }
                if (isSomethingToEnable)
                {
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                }
                else
                {
                    UpdatetoWebDialogFragment.EnableApply(false, SYDALIX.Utility.Helper.GetColorString(this, Resource.Color.TextGrey));
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        private void ApplyStatusChange2(FilterOperationType operationType, List<FilterOption> filterKeywords)
        {
        }

        /// <summary>
        /// Row tap handler that makes the sheet single-select. The tapped option, matched by Name,
        /// is marked selected and every other option is cleared, then the adapter redraws. Two
        /// options sharing a Name would both be marked selected.
        /// </summary>
        private void SelectedUpdateToWeb(FilterOption arg1, ListAdapterClickEventArgs arg2)
        {
            foreach (FilterOption f in this.filtersSectionList1.Filters)
            {
                if (f.Name == arg1.Name)
                {
                    f.IsSelected = true;
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                }
                else
                {
                    f.IsSelected = false;
                }
            }
            UpdatetoWebDialogFragment.Adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Prepares the two-choice download-or-upload sheet for the record internalId. The same two
        /// FilterOption objects sit in both the adapter list and filtersSectionList1.Filters, so
        /// the IsSelected changes made through the section are what the rows display.
        /// </summary>
        private void ShowOptionsWebUpdates(string title, int minternalId)
        {
            internalId = minternalId;
            FilterOption optionToWeb = new FilterOption(DisplayStrings.OfflineSync.SaveToRemote.Localised(), 2, "", "");
            FilterOption optionFromWeb = new FilterOption(DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 1, "", "");

            // Download is listed first and upload second. The values 1 and 2 are carried inside
            // each option, separately from its list position.
            List<FilterOption> list = new List<FilterOption>() { optionFromWeb , optionToWeb };
            filtersSectionList1 = new FiltersSectionList();
            filtersSectionList1.Filters = new List<FilterOption>() { optionFromWeb, optionToWeb };

            List<FiltersSectionList> list2 = new List<FiltersSectionList>() { filtersSectionList1 };
            showSyncBottomSheet(list2, title, list, true);
        }

        /// <summary>
        /// Reloads the audit detail for auditId after setting overviewTypes from FormType. Actions
        /// maps to Audits and Findings maps to Findings; any other form type leaves overviewTypes
        /// unchanged.
        /// </summary>
        public void DownloadAudit(int auditId, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            if (ViewModel.FormType == FormTypes.Actions)
            {
                ViewModel.overviewTypes = OverviewTypes.Audits;
            }
            else if (ViewModel.FormType == FormTypes.Findings)
            {
                ViewModel.overviewTypes = OverviewTypes.Findings;
            }
            ViewModel.GetAuditDetail(auditId, progressChanged, (success, errorList, errorModel) =>
            {
                // completion receives the outcome before any UI update, on success and on failure
                // alike.
                completion(success);
                if (errorList == null)
                {
                    // On success, the sections the user had open are expanded again and the list
                    // is redrawn with the new detail.
                    ExpandUserSelectedSections();                      
                    listAdapter.NotifyDataSetChanged();
                }
                else
                {
                    if (errorModel != null)
                    {
                        // A no-content error shows its message and, once dismissed, navigates back
                        // to the audit list. The return skips the generic titled error alert.
                        if (errorModel.IsNoContentError())
                        {
                            ShowResponseWithoutTitle(this, errorModel, onDismissed: () =>
                            {
                                NavigateToAuditListPageOnSubmit();
                            });
                            return;
                        }
                    }
                    ShowResponseErrorWithTitleAndOkButton(this, errorList, null);
                }
            });
        }

        /// <summary>
        /// Passes the local record's mobile-updated time, server last-updated time and
        /// last-downloaded time to CompareModifiedRecordDateWithUpdateDate and returns its result.
        /// UpdateFromChangeStatus treats 0, negative and positive results as three separate paths.
        /// Form types other than Findings, Actions and NORLANIAFindings return -1.
        /// </summary>
        public int CheckOptionsConditions2()
        {
            if (ViewModel.FormType == FormTypes.Findings)
            {
                // Each branch reads the record from the local Realm store under the database tag
                // for the current record id. Findings and actions pass LastDownloadedTime;
                // NORLANIA findings pass null in its place.
                var finding = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.RecordId()));
                return String_Extension.CompareModifiedRecordDateWithUpdateDate(finding.Entity.MobileUpdatedDateTime, finding.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, finding.Entity.LastDownloadedTime);
            }
            else if (ViewModel.FormType == FormTypes.Actions)
            {
                var action = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.RecordId()));
                return String_Extension.CompareModifiedRecordDateWithUpdateDate(action.Entity.MobileUpdatedDateTime, action.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, action.Entity.LastDownloadedTime);
            }
            else if (ViewModel.FormType == FormTypes.NORLANIAFindings)
            {
                var bsifinding = RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.RecordId()));
                return String_Extension.CompareModifiedRecordDateWithUpdateDate(bsifinding.Entity.MobileUpdatedDateTime, bsifinding.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, null);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Guards run in order and each returns early: first an open dropdown, then an unfilled
        /// mandatory field (its message is shown), then no connection. Only Actions and Findings
        /// forms go on to the update check; other form types stop here without a message.
        /// </summary>
        private void ChangeStatus_Click(object sender, EventArgs e)
        {
            if (DropDownTaped)
            {
                return;
            }

            string mandatoryField = ViewModel.CheckIfMandatoryFieldsFilled();
            if (mandatoryField != null)
            {
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), mandatoryField);
                return;
            }

            if (!CrossConnectivity.Current.IsConnected)
            {
                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Common.NoInternetConnection.Localised());
                return;
            }

            if (ViewModel.FormType == FormTypes.Actions || ViewModel.FormType == FormTypes.Findings)
            {
                // Marks that the current update flow began from a status change. Within this file
                // the flag is cleared only when the dates match and the status change goes ahead.
                IsUpdateFromChangeStatus = true;
                UpdateFromChangeStatus();
            }
        }
        /// <summary>
        /// Fetches the server's last-update details for the record, then branches on
        /// CheckOptionsConditions2. A result of 0 goes straight to the status change. Any other
        /// result auto-saves an existing Findings form. Otherwise a negative result updates the
        /// record and a positive result offers the download/upload choice.
        /// </summary>
        private void UpdateFromChangeStatus()
        {
            // The loader shown here is hidden inside the fetch callback, before any branch runs.
            ShowLoading();
            // A missing InternalId becomes 0.
            Int32 internalId = ViewModel.DetailResponse.InternalId ?? 0;
            if (CrossConnectivity.Current.IsConnected)
            {
                ViewModel.GetRecordLastUpdateDetails(internalId, null, (success, errorList, errorModel) =>
                {
                    HideLoading();
                    if (errorList == null)
                    {
                        var check = this.CheckOptionsConditions2();
                        if(check == 0)
                        { 
                            IsUpdateFromChangeStatus = false;
                            ChangeStatusTapped();
                        }
                        else if(check < 0)
                        {                            
                            // An existing (non-create) Findings form auto-saves with
                            // IsAutoSaveActionsShortforms set. The negative and positive branches
                            // make the same check.
                            if (ViewModel.IsCreateForm() == false && ViewModel.FormType == FormTypes.Findings)
                            {
                                this.IsAutoSaveActionsShortforms = true;
                                SaveFindings();
                            }
                            else
                            {
                                UpdateEntropyRecord();                       
                            }                         

                        }
                        else
                        {
                            if (ViewModel.IsCreateForm() == false && ViewModel.FormType == FormTypes.Findings)
                            {
                                this.IsAutoSaveActionsShortforms = true;
                                SaveFindings();
                            }
                            else
                            {
                                // Prepares the choose-action view model and its title before the
                                // two-option sheet for this record is shown.
                                ViewModel.GetChooseActionViewModel();
                                
                                ViewModel.UpdateChooseActiontitle(DisplayStrings.OfflineSync.RemoteChooseOption.Localised());
                                ShowOptionsWebUpdates(DisplayStrings.OfflineSync.RemoteChooseOption.Localised(), internalId);
                            }
                        }
                    }
                    else
                    {
                        // Same no-content handling as in DownloadAudit: show the message, go back
                        // to the audit list on dismissal, and skip the titled error alert.
                        if (errorModel != null)
                        {
                            if (errorModel.IsNoContentError())
                            {
                                ShowResponseWithoutTitle(this, errorModel, onDismissed: () =>
                                {
                                    NavigateToAuditListPageOnSubmit();
                                });
                                return;
                            }
                        }
                        ShowResponseErrorWithTitleAndOkButton(this, errorList, null);
                    }
                });
            }
        }
        /// <summary>
        /// The hardware back key goes through the same handler as the on-screen back button, so
        /// both follow one exit path; the base back behaviour is not called here.
        /// </summary>
        public override void OnBackPressed()
        {
            BackButton_Click(null, null);
        }

        #region IOnScrollListener
        /// <summary>
        /// Keeps the pinned group header in step with the first visible row and toggles the
        /// scroll-to-top button by scroll direction. Moving down (the first visible index grows,
        /// for example from 3 to 5) shows it; moving up (5 to 3) hides it; an unchanged index
        /// leaves it as it is.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (view is PinnedHeaderExpandableList)
            {
                ((PinnedHeaderExpandableList)view).ConfigureHeaderView(firstVisibleItem);
            }
            if (lastFirstVisibleItem < firstVisibleItem)
            {
                ScrollToTop.Visibility = ViewStates.Visible;
            }

            if (lastFirstVisibleItem > firstVisibleItem)
            {
                ScrollToTop.Visibility = ViewStates.Gone;
            }
            // Stored for the next callback's direction comparison.
            lastFirstVisibleItem = firstVisibleItem;
        }

        /// <summary>
        /// Any change in scroll state, including the start of a drag, hides the soft keyboard.
        /// </summary>
        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
            onHideKeyBoard(view, null);
        }

        /// <summary>
        /// Returning true marks the group click as handled, so ExpandableListView does not expand
        /// or collapse a group on tap; expansion is set from code such as
        /// ExpandUserSelectedSections.
        /// </summary>
        public bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Opens the choose-action sheet with this activity as the option source and
        /// showDetailScreen false.
        /// </summary>
        private void ShowChooseOptionsView()
        {
            ChooseActionViewModel model = ViewModel.GetChooseActionViewModel();
            PresentChooseOptionViewController(model, this, false);
        }

        private void ShowActions()
        {
            ShowChooseOptionsView();
        }

        /// <summary>
        /// Builds a single-select sheet from the choose-action view model's rows and reports the
        /// picked row to chooseActionSource when Apply is pressed. Because filtersSectionList1 and
        /// UpdatetoWebDialogFragment are replaced, DoneEnable and the tap handler below now act on
        /// this sheet.
        /// </summary>
        void PresentChooseOptionViewController(ChooseActionViewModel viewModel, IChooseActionSource chooseActionSource, bool showDetailScreen)
        {
            // An ActionShortFormPopViewModel source gets this activity as its delegate and the
            // showDetailScreen flag, which DownloadedActionShortForm reads later.
            if (chooseActionSource is ActionShortFormPopViewModel)
            {
                ActionShortFormPopViewModel detailVC = chooseActionSource as ActionShortFormPopViewModel;
                detailVC.Delegate = this;
                detailVC.showDetailScreen = showDetailScreen;
            }

            List<FilterOption> Filters = new List<FilterOption>();
            filtersSectionList1 = new FiltersSectionList();
            for (int j = 0; j < viewModel.RowCount; j++)
            {
                // Option values are the row index plus one: with RowCount 3, rows 0, 1 and 2
                // become values 1, 2 and 3.
                FilterOption subOptions = new FilterOption(viewModel.GetCellViewModel(j).Text, j + 1, "", "");
                Filters.Add(subOptions);
            }
            // Filters and filtersSectionList1.Filters are separate lists holding the same option
            // objects, so IsSelected set through one is seen through the other.
            filtersSectionList1.Filters = new List<FilterOption>();
            filtersSectionList1.Filters.AddRange(Filters);

            List<FiltersSectionList> sectionList = new List<FiltersSectionList>();
            sectionList.Add(filtersSectionList1);

            UpdatetoWebDialogFragment = null;
            UpdatetoWebDialogFragment = new BottomSheetFragment<FilterOption, SortItemViewHolder>(Filters,
               Resource.Layout.bottomSheetItemView, "",
               AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Common.NORLANIAContinue), AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Common.Cancel), 1, true, viewModel.Title);


            // Apply remaps the selected row index before passing it on: indexes 0 and 2 are
            // swapped and the others pass through. For example, the third row (index 2) is sent as
            // 0, the first row (index 0) as 2, and the second stays 1. With nothing selected
            // FindIndex gives -1, which is passed unchanged; the ?? 0 applies only when Filters is
            // null.
            UpdatetoWebDialogFragment.ApplyChanges += () =>
            {
                int selectedFilter = filtersSectionList1.Filters?.FindIndex(x => x.IsSelected) ?? 0;
                if (selectedFilter == 2) selectedFilter = 0;
                else if (selectedFilter == 0) selectedFilter = 2;
                chooseActionSource.OptionSelected(selectedFilter);
            };

            UpdatetoWebDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(Filters,
                (item, holder) =>
                {
                    holder.SetData(item, false, DoneEnable);
                },
                Resource.Layout.filterView,
                (arg1, arg2) =>
                {
                    // Same single-select toggling as SelectedUpdateToWeb, written inline for this
                    // sheet.
                    foreach (FilterOption f in this.filtersSectionList1.Filters)
                    {
                        if (f.Name == arg1.Name)
                        {
                            f.IsSelected = true;
                            UpdatetoWebDialogFragment.EnableApply(true, "");
                        }
                        else
                        {
                            f.IsSelected = false;
                        }
                    }
                    UpdatetoWebDialogFragment.Adapter.NotifyDataSetChanged();
                });

            UpdatetoWebDialogFragment.Show(SupportFragmentManager, UpdatetoWebDialogFragment.Tag);

            UpdatetoWebDialogFragment.EnableApply(false, SYDALIX.Utility.Helper.GetColorString(this, Resource.Color.TextGrey));
        }

        /// <summary>
        /// Looks up the current user's locally stored action short form with this internal id and
        /// wraps it in a preview model whose pop-up delegate is this activity. Returns null when no
        /// local record matches.
        /// </summary>
        public PreviewViewModel GetPreviewViewModel(string actionID)
        {
            var actionShortFormObject = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.InternalId == actionID)?.Entity;
            if (actionShortFormObject == null) return null;
            var model = new ActionShortFormViewModel(actionShortFormObject, "");
            return new PreviewViewModel(model, SegementedType.COMMON)
            {
                RecordId = actionID,
                PreviewViewModelPopUpDelegate = this
            };
        }

        /// <summary>
        /// Saves the whole form and redraws the list so the saved findings show.
        /// </summary>
        public void SaveFindingsDetail(string findingsID)
        {
            SaveForm();
            listAdapter.NotifyDataSetChanged();
        }

        public void ShowLoadingIndicator()
        {
            ShowLoading();
        }

        /// <summary>
        /// Uploads the attachments saved on the device for the current record, with the app's
        /// external files directory as the base path.
        /// </summary>
        public async Task UpdateReferences(string findingsID)
        {
            await AuditReferenceModel.UploadSavedAttachmentsData(Application.Context.GetExternalFilesDir(null).ToString(), ViewModel.RecordId(), ViewModel,  (res, error) => 
            {
            });
        }

        /// <summary>
        /// Both findings save methods call SaveFindings with the same arguments except the last
        /// flag: true here and false in SaveFindingsActionsOnly.
        /// </summary>
        public async void SaveFindingForm(string findingsID)
        {
            await FindingNetworkModel.SaveFindings(findingsID, this, () => { }, true);
        }

        public async void SaveFindingsActionsOnly(string findingsID)
        {
            await FindingNetworkModel.SaveFindings(findingsID, this, () => { }, false);
        }

        public void ShowFindingsDetailScreen(string internalID)
        {
        }

        /// <summary>
        /// For a preview, builds one alert that names the record type and title, lists each error
        /// numbered, and reopens the preview after OK. Title and type come from each field's
        /// PlainValue and fall back to Value.ValueStr when empty. Example: errors A and B append
        /// "1. A", a newline, then "2. B". Any exception while building the alert falls back to the
        /// generic error display, as do objects that are not previews.
        /// </summary>
        public void ShowResponseError(object obj, List<ErrorsModel> errorsModels)
        {
            HideLoading();
            if (obj is PreviewViewModel)
            {
                try
                {
                    PreviewViewModel model = obj as PreviewViewModel;
                    ActionShortFormModel actionShortFormModel= model.dataSource?.GetModel() as ActionShortFormModel;
                    var title = actionShortFormModel?.Fields.ToList().Find(x => x.Name == DatafieldName.Title)?.PlainValue;
                    var typeF = actionShortFormModel?.Fields.ToList().Find(x => x.Name == DatafieldName.RecordType)?.PlainValue;
                    if (string.IsNullOrEmpty(title))
                    {
                        try
                        {
                            title = actionShortFormModel?.Fields.ToList().Find(x => x.Name == DatafieldName.Title)?.Value.ValueStr;
                        }
                        catch { }
                    }
                    if (string.IsNullOrEmpty(typeF))
                    {
                        try
                        {
                            typeF = actionShortFormModel?.Fields.ToList().Find(x => x.Name == DatafieldName.RecordType)?.Value.ValueStr;
                        }
                        catch { }
                    }
                    var errorMessage = "";
                    errorMessage += string.Format(DisplayStrings.Audit.AuditActionFindingError.Localised(), typeF ?? "", title);
                           
                    errorMessage += "\n";
                    // A non-empty no-content error list skips the numbered alert, shows the errors
                    // and reloads the parent view once dismissed.
                    if (errorsModels != null)
                    {
                        if (errorsModels.IsNoContentError())
                        {
                            if (errorsModels.Count > 0)
                            {
                                ShowResponseError(this, errorsModels, onDismissed: () =>
                                {
                                    ReloadParentView();
                                });

                                return;
                            }
                        }
                    }
                    
                    
                    for ( int i = 0; i < errorsModels.Count; i++)
                    {
                        errorMessage += (i + 1) + ". " + errorsModels[i].Message?.Localised();
                        if (i < errorsModels.Count - 1)
                        {
                            errorMessage += "\n";
                        }
                    }
                    // After OK, the same preview model is shown again with this activity as its
                    // delegate.
                    CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), errorMessage, () => {
                        if (model != null)
                        {
                            model.Delegate = this;
                            showactionpreview(model);
                        }
                    });
                }
                catch {
                    ShowResponseError(this, errorsModels);
                }
            }
            else
            {
                ShowResponseError(this, errorsModels);             
            }
        }

        public void HideLoadingIndicator(ActionShortFormPopViewModel viewModel)
        {
            HideLoading();
        }

        /// <summary>
        /// Saves an action short form through FindingsActionNetworkModel with the last flag true,
        /// where SaveRecordAsync passes false. The preview is CurrentPreviewViewModel when it is
        /// set; otherwise one is built from the user's local record that matches
        /// viewModel.internalID.
        /// </summary>
        public async void SaveActionShortForm(ActionShortFormPopViewModel viewModel, bool showDetailScreen)
        {
            PreviewViewModel previewViewModel;
            if (CurrentPreviewViewModel != null)
            {
                previewViewModel = CurrentPreviewViewModel;
            }
            else
            {
                var actionShortFormObject = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.InternalId == viewModel.internalID)?.Entity;
                var model = new ActionShortFormViewModel(actionShortFormObject, "");
                previewViewModel = new PreviewViewModel(model, SegementedType.COMMON);
                previewViewModel.RecordId = viewModel.internalID;
                previewViewModel.PreviewViewModelPopUpDelegate = this;
            }            
            PreviewViewModel mPreviewViewModel = CurrentPreviewViewModel ?? previewViewModel;

            await FindingsActionNetworkModel.SaveActionShortForm(mPreviewViewModel, (shouldNavigateback, errorList) =>
            {
                // The pop-up's own loader is hidden first, through its delegate, whatever the
                // outcome.
                viewModel?.Delegate?.HideLoadingIndicator(viewModel);
                // A non-empty error list shows the error title built by the short-form model and
                // stops here; a no-content error also reloads the parent view after OK. Null or
                // empty lists count as success: the local record opens when showDetailScreen is
                // set, otherwise the table is refreshed.
                if (errorList != null)
                {
                    if (errorList.Count > 0)
                    {
                        HideLoading();
                        ActionShortFormModel actionShortFormModel = mPreviewViewModel.dataSource?.GetModel() as ActionShortFormModel;
                        CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), actionShortFormModel?.GetErrorTitle(errorList), () =>
                        {
                            if (errorList.IsNoContentError())
                            {
                                ReloadParentView();
                            }
                        });
                        return;
                    }
                }
                if (showDetailScreen)
                {
                    OpenLocalData(null);
                }
                else
                {
                    ReloadTableView();
                }

            }, true);
        }

        /// <summary>
        /// Treats a null error list, or exactly one error with code "Refresh TableView", as
        /// success; any other error list only hides the loader here. With that single code and
        /// showDetailScreen set, the parent view is reloaded before the local record opens.
        /// </summary>
        public void DownloadedActionShortForm(ActionShortFormPopViewModel viewModel, List<ErrorsModel> errorList)
        {
            HideLoading();
            if (errorList == null || (errorList != null && errorList.Count == 1 && errorList[0].Code == "Refresh TableView"))
            {
                if (viewModel.showDetailScreen)
                {
                    if(errorList != null)
                    {
                        ReloadParentView();
                    }
                    OpenLocalData(null);
                }
                else
                {
                    ReloadTableView();
                }
            }
        }

        public void ShowAlert(ActionShortFormPopViewModel viewModel, string title, string erroMessage)
        {
            CommonFunctionality.alertDialogShow(this, title, erroMessage);
        }

        /// <summary>
        /// Finds the local short form under the database tag for internalID, or else under the key
        /// from GetOfflineActionToFindings, and shows its error title. If no record is found or
        /// showing the alert throws, a response without a title is shown instead. A no-content
        /// error list reloads the parent view when dismissed.
        /// </summary>
        public void ShowErrorResponse(ActionShortFormPopViewModel viewModel, List<ErrorsModel> errorList)
        {
            HideLoading();
            var actionShortFormObject = RealmManager.GetObject<ActionShortFormResponse>(SharedAppManager.Instance.GetDatabaseTag(viewModel.internalID));
            if (actionShortFormObject == null)
            {
                actionShortFormObject = RealmManager.GetObject<ActionShortFormResponse>(FindingsActionNetworkModel.GetOfflineActionToFindings(viewModel.internalID));
            }
            if (actionShortFormObject != null)
            {
                try
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), actionShortFormObject?.Entity.GetErrorTitle(errorList), () =>
                    {
                        if (errorList.IsNoContentError())
                        {
                            ReloadParentView();
                        }
                        
                    });
                }
                catch
                {
                    if (errorList != null && errorList.IsNoContentError())
                    {
                        ShowResponseWithoutTitle(this, errorList, onDismissed: () =>
                        {
                            ReloadParentView();
                        });
                    }
                    else {
                        ShowResponseWithoutTitle(this, errorList);
                    }
                }
            }
            else
            {
                if (errorList != null && errorList.IsNoContentError())
                {
                    ShowResponseWithoutTitle(this, errorList, onDismissed: () =>
                    {
                        ReloadParentView();
                    });
                }
                else
                {
                    ShowResponseWithoutTitle(this, errorList);
                }
            }
        }

        public void ShowLoadingIndicator(ActionShortFormPopViewModel viewModel)
        {
            ShowLoading();
        }

        /// <summary>
        /// Opens the record named by CurrentPreviewViewModel.RecordId from the current user's local
        /// short forms. Nothing opens when there is no current preview or no local match.
        /// </summary>
        public void OpenLocalData(ActionShortFormPopViewModel viewModel)
        {
            if (CurrentPreviewViewModel is object)
            {
                var localShortFormObject = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.InternalId == CurrentPreviewViewModel.RecordId)?.Entity;
                if (localShortFormObject is object)
                {
                    ShowActionShortFormForFindings(localShortFormObject, null, CurrentPreviewViewModel.RecordId);
                }
            }
        }

        /// <summary>
        /// Hides the loader before presenting the choose-action sheet for the given source.
        /// </summary>
        public void ShowActionView(ChooseActionViewModel model, IChooseActionSource chooseActionSource, bool showDetailScreen)
        {
            HideLoading();
            PresentChooseOptionViewController(model, chooseActionSource, showDetailScreen);
        }

        /// <summary>
        /// Thin pass-throughs to FindingsActionNetworkModel. SaveRecordAsync passes false as the
        /// last flag, where SaveActionShortForm passes true.
        /// </summary>
        public void CreateRecordAsync(PreviewViewModel previewViewModel, Action<List<ErrorsModel>> completion)
        {
            FindingsActionNetworkModel.CreateActionShortForm(previewViewModel, completion);
        }

        public void SaveRecordAsync(PreviewViewModel previewViewModel, Action<bool, List<ErrorsModel>> completion)
        {
            FindingsActionNetworkModel.SaveActionShortForm(previewViewModel, completion, false);
        }

    }
}
