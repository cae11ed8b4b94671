/*
 * Holds the audit create screen's callbacks: refreshing references and redrawing the table,
 * choosing between uploading a local record and downloading the web copy, and rebuilding the view
 * model from locally stored forms. ReloadParentView shows a loading indicator, asks the view model
 * to refresh references, and in the callback either reloads the table or shows the returned
 * errors. OptionSelected turns a chosen index into a RecordOptionsSelction. Its download branch
 * replaces ViewModel through GetRecordViewModels, which reads the Realm-stored audit detail form
 * for the current user and internal id.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYDALIX;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace SYDALIX.Controller.Audit
{
    public partial class AuditCreateActivity : CreateActivity, IAuditCreateViewModel, IImageViewerDelegate, Android.Widget.AbsListView.IOnScrollListener, Incident.EventImageActionListener, ExpandableListView.IOnGroupClickListener, FindingsSaveInterface, FindingsActionChooseModel, PreviewViewModelPopUpDelegate, PreviewViewModelDelegate, IChooseActionSource
    {
        public class OnGroupClickListener : Java.Lang.Object, ExpandableListView.IOnGroupClickListener
        {
            /// <summary>
            /// Returning false leaves the click unconsumed, so ExpandableListView still does its
            /// default expand or collapse.
            /// </summary>
            public bool OnGroupClick(ExpandableListView parent, View clickedView, int groupPosition, long id)
            {
                return false;
            }
        }

        protected readonly int CategoryItem = 1010;
        protected readonly int LocationItem = 3030;
        protected readonly int ManagementItem = 2020;
        protected readonly int SelectedReference = 5050;
        protected readonly int OrganisationalScopeOthersItem = 4040;
        protected readonly int ShortformPreviewItem = 6060;
        public Dictionary<string, bool> sectionsDic = new Dictionary<string, bool>();

        protected string oldTitle = "";

        /// <summary>
        /// A section and row pair used to address one row inside a sectioned list.
        /// </summary>
        public class NSIndexPath
        {
            public int Row;
            public int Section;
            public NSIndexPath(int section, int row)
            {
                Section = section;
                Row = row;
            }
        }

        #region Properties

        public AuditCreateActivity()
        {
        }

        #endregion

        #region Functions

        public void ReloadParentView()
        {
            // When offline, no refresh is attempted; loading is hidden and the table is redrawn
            // from the data already held.
            if (CrossConnectivity.Current.IsConnected)
            {
                showprogressbar = true;
                RunOnUiThread(() => ShowLoading());
                AuditCreateActivity.ViewModel.RefreshRefrences(delegate (List<ErrorsModel> errorList)
                {
                    showprogressbar = false;
                    RunOnUiThread(() => HideLoading());
                    // This counts as success when errorList is null, or when its first entry has
                    // code "Refresh TableView" and a message without the case-sensitive words
                    // "failed" or "error". For example, {Code "Refresh TableView", Message
                    // "Updated"} reloads the table, while Message "Update failed" falls to the
                    // else branch.
                    if ((errorList == null) || ((errorList != null && errorList.Count > 0) && errorList[0].Code == "Refresh TableView" && !errorList[0].Message.Contains("failed") && !errorList[0].Message.Contains("error")))
                    {
                        ViewModel.IsFormModified = false;
                        showprogressbar = false;
                        RunOnUiThread(() => HideLoading());
                        this.ReloadTableView();

                        // A null list reloads silently; a successful refresh message is also shown
                        // to the user.
                        if ((errorList != null && errorList.Count > 0) && errorList[0].Code == "Refresh TableView" && !errorList[0].Message.Contains("failed") && !errorList[0].Message.Contains("error"))
                        {
                            BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, null);
                        }
                    }
                    else
                    {
                        showprogressbar = false;
                        RunOnUiThread(() => HideLoading());
                        // Skips the dialog when the activity is closing, since the callback can
                        // arrive after the screen has gone.
                        if (!IsFinishing)
                        {
                            // errorList is never null here, because a null list takes the branch
                            // above. Code "101" sends the user back to the audit list once the
                            // dialog is dismissed.
                            if (errorList.Any(item => item.Code == "101"))
                            {
                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, () => NavigateToAuditListPageOnSubmit());
                            }
                            else
                            {
                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, () => { });
                            }
                        }

                    }
                });
            }
            else
            {
                RunOnUiThread(() => HideLoading());
                this.ReloadTableView();
            }
        }
        public void UpdateMobileUpdateDateTime(PreviewViewModel previewViewModel)
        {
            AuditCreateActivity.ViewModel.UpdateMobileUpdateDateTime();
        }

        #endregion

        //Offline mode update

        public enum RecordOptionsSelction
        {
            UploadLocal,
            DownloadFromWeb,
        }

        public virtual void OptionSelected(int index)
        {
            // Index 0 maps to UploadLocal and 1 to DownloadFromWeb; any other value hits default
            // and does nothing.
            switch ((RecordOptionsSelction)index)
            {
                case RecordOptionsSelction.UploadLocal:
                    this.UpdateEntropyRecord();
                    break;
                case RecordOptionsSelction.DownloadFromWeb:
                    {
                        ShowLoading();
                        // A missing InternalId becomes 0 through GetValueOrDefault.
                        this.DownloadRecord(ViewModel.DetailResponse.InternalId.GetValueOrDefault(), null,
                            (bool success) =>
                            {
                                // ViewModel is rebuilt from local storage whether or not the
                                // download succeeded; only the success alert depends on the flag.
                                ViewModel = this.GetRecordViewModels(ViewModel.DetailResponse.InternalId.GetValueOrDefault());
                                HideLoading();
                                if (success)
                                {
                                    CommonFunctionality.alertDialogShow(this, StringExtensionClass.Localised(DisplayStrings.Common.Success),
                                        StringExtensionClass.Localised(DisplayStrings.Common.DownloadSuccessfully),
                                        null, null, true, null, null);
                                }
                            });
                    }
                    break;
                default:
                    break;
            }
        }

        public virtual AuditCreateViewModel GetRecordViewModels(int internalId)
        {
            return new AuditCreateViewModel(this.GetAuditDetailForms(internalId));
        }

        private Form GetAuditDetailForms(int internalID)
        {
            // Filters by the signed-in user before matching the id, so another user's copy of the
            // same record is never picked. If nothing matches, ?. yields null and the view model
            // is built with a null form.
            return RealmManager.GetList<AuditDetailFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.InternalId == internalID)?.Entity;
        }
    }
}
