/*
 * Routes taps on the audit detail list to the matching flow and opens short-form previews,
 * reference files, links and the checklist picker. SelectedItem works out what was tapped and
 * either shows a chooser dialog, opens another activity or fetches data first. Each fetch shows
 * the loading indicator, calls a view model or network model with a callback, then hides it and
 * opens a preview or shows the returned errors. Screens get their data through a static ViewModel
 * property that is set just before the intent starts. The AddButtonClicked and isFileDownloading
 * flags block repeat taps while a dialog, fetch or download is still running.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views;
using SYDALIX.Views.Audit;
using SYDALIX.Views.Fragments;


using Plugin.Connectivity;


using static Android.Widget.AdapterView;

using AlertDialog = Android.App.AlertDialog;
using AndroidX.Core.App;
using static AndroidX.Core.App.ActivityCompat;

using SYDALIX.Controller.Incident;
using SYDALIX.Controller.ActionFindings;
using AlteRix;
using SYDALIX.Controller.Gallery;
using AlteRix.Services;
using SYDALIX.Controller.BaseActivity;
using System.Net;

namespace SYDALIX.Controller.Audit
{
	public partial class AuditCreateActivity : CreateActivity, IAuditCreateViewModel, Android.Widget.AbsListView.IOnScrollListener, EventImageActionListener, ExpandableListView.IOnGroupClickListener ,
	                                   IImageViewerDelegate, FindingsSaveInterface, FindingsActionChooseModel, PreviewViewModelPopUpDelegate, PreviewViewModelDelegate, IChooseActionSource
	{
		#region Variables







		#endregion

		/// <summary>
		/// Resolves the tapped group and child to an action. The photo section returns early. The
		/// reference, associated-action and corrective-action branches fall through to the REGULAR
		/// check below, which only acts on groups of that type.
		/// </summary>
		void SelectedItem(int groupPosition, int childPosition)
		{

			AuditCreateSectionItem groupdData = ViewModel.Datasource[groupPosition] as AuditCreateSectionItem;

			if (groupdData.IsPhotoSection())
			{

				HideKeyBoard(null,null);
				string[] items = new string[]
				{
					StringExtensionClass.Localised(DisplayStrings.Gallery.ChooseFromGallery),
					StringExtensionClass.Localised(DisplayStrings.Gallery.OpenCamera)
				};

				// The chosen row index goes to SelectedAction: index 0 is the gallery entry and
				// index 1 is the camera entry, in the order of the items array.
				CommonFunctionality.ShowAlertListDialog(this, items, "", (senderAlert, args) =>
				{
					// Do something on listitem click
					SelectedAction(args.Which);
				});
				return;
			}
			else if (groupdData.IsReferenceSection())
			{
				HideKeyBoard(null, null);
				// A fresh reference model starts with an empty list and the detail's InternalId,
				// or 0 when it has none. It is also kept on the view model so the result from
				// ReferenceListActivity can be matched to it.
				referenceModel = new AuditReferenceModel(ViewModel.GetFileSizeLimitInBytes, new List<object>(), ViewModel.DetailResponse.InternalId ?? 0, 0, false, ViewModel.SaveInOffline);
				Intent viewIntent = new Intent(this, typeof(ReferenceListActivity));
				// The static model must be assigned before the activity starts, because
				// ReferenceListActivity reads it from the static property and not from the intent.
				ReferenceListActivity.ViewModel = null;
				ReferenceListActivity.ViewModel = referenceModel;
				ViewModel.RefViewModel = referenceModel;
				NewAudit.ClearFocus();
				StartActivityForResult(viewIntent, SelectedReference);
			}
			else if (groupdData.IsAssociatedActionSection())
			{
				HideKeyBoard(null, null);
				// AddButtonClicked stays true until a record type is chosen or the sheet is shown,
				// so a second tap during that time is ignored.
				if (AddButtonClicked) {
					return;
				}
				try {
					AddButtonClicked = true;
					FilterTabViewModel viewModel = null;
					int recordId = ViewModel.RecordId();
					viewModel = new FilterTabViewModel(recordId.ToString(), FilterDataType.Action, FilterOperationType.Single);
					viewModel.DialogTile = StringExtensionClass.Localised(DisplayStrings.Common.SelectRecordType);
					viewModel.ApplyFilterDelegate = ApplySelectedFilterList;
					// Shortcut for the case of exactly one group holding exactly one option: that
					// option opens at once without a sheet. The flag stays set here because
					// SelectedOption resets it in its own callback.
					if (viewModel.DataSource.Count == 1) {
						if (viewModel.DataSource?[0].Filters.Count == 1) {
							List<FilterOption> filters = viewModel.DataSource.First().Filters;
							SelectedOption(filters.First(), null);
							return;
						}
					}
					// Cleared before the sheet opens so the user can tap again after cancelling
					// it.
					AddButtonClicked = false;
					if (viewModel.DataSource.Count >= 1) {
						List<FilterOption> filters = viewModel.DataSource.First().Filters;
						dialogFragment = new BottomSheetFragment<FilterOption, ListAdapterViewHolder>(filters, Resource.Layout.bottom_sheet_list_item, StringExtensionClass.Localised(DisplayStrings.Common.SelectRecordType), StringExtensionClass.Localised(DisplayStrings.Common.Cancel));
						dialogFragment.ApplyChanges = DismissOptions;
						dialogFragment.Adapter = new ListAdapter<FilterOption, ListAdapterViewHolder>(filters, (item, holder) => {
							holder.genericText.Text = item.Name;

						}, Resource.Layout.list_toppadded_item, SelectedOption);
						dialogFragment.Show(this.SupportFragmentManager, dialogFragment.Tag);
					}
				} catch (Exception) {
				}
			}
			else if (groupdData.IsCorrectiveActionPlanHistory())
			{
				GetCorrectiveActionPlanForm(groupPosition, childPosition);
			} 


			if (groupdData.Type == AuditItemType.REGULAR)
			{
				// Ignores a child index beyond the display list. For example, with 3 items a
				// childPosition of 3 gives 3 < 4 and the method returns.
				if (groupdData?.SectionDisplayDatasource?.Count < childPosition + 1) return;
				AuditDataFieldItem displayDetailsItem = groupdData.SectionDisplayDatasource[childPosition] as AuditDataFieldItem;

				if (displayDetailsItem.Field.Name == DatafieldName.Checklist)
				{
					ShowChecklistViewController(groupPosition, childPosition);
				}
				else
				{
					PopulateData(displayDetailsItem.Field, groupPosition, childPosition);
				}
			}
		}


		/// <summary>
		/// Fetches the corrective action plan short form for the current finding. When the detail
		/// response is not a NORLANIAFindingDetailModel, the GUID stays an empty string and is
		/// still sent.
		/// </summary>
		public void GetCorrectiveActionPlanForm(int groupPosition, int childPosition) {
			RunOnUiThread(() => {
				ShowLoading();
			});

			string InternalGUID = "";
			if (ViewModel.DetailResponse is NORLANIAFindingDetailModel) {
				NORLANIAFindingDetailModel detailModel = ViewModel.DetailResponse as NORLANIAFindingDetailModel;
				InternalGUID = detailModel.InternalGUID;
			}

			CorrectiveActionPlanShortFormViewModel.GetCorrectiveActionShortForm(InternalGUID, (obj, errorList) =>
			{
				RunOnUiThread(() => {
					HideLoading();
				});
				if (obj != null) {
					// No CAPId is passed, so ShowCorrectiveActionPlanShortForm opens the preview
					// in View mode with OpType 1.
					ShowCorrectiveActionPlanShortForm(obj, null, InternalGUID);
				} else {
					BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, null);
				}
			});

		}


		/// <summary>
		/// Reloads the finding detail from the network and reports success as a bool. A null
		/// errorList counts as success, whatever isSuccess says.
		/// </summary>
		private void GetNORLANIAFindingDetails(string RecordId, Action<bool> completion) {
			NORLANIAFindingNetworkModel.GetNORLANIAFindingDetail(RecordId, null, (isSuccess, errorList, errorModel) => {
				if (errorList == null) {
					listAdapter.NotifyDataSetChanged();
					completion(true);
				} else {
					RunOnUiThread(() => {
						HideLoading();
					});
					// The completion runs before the error dialog, so callers can reset their own
					// state first.
					completion(false);
					// A no-content error goes through ShowResponseWithoutTitle with its flag set
					// to true. Any other error shows a titled dialog with an OK button.
					if (errorModel != null && errorModel.IsNoContentError()) {
						BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorModel, true, null);
					} else {
						BaseActivity.BaseActivity.ShowResponseErrorWithTitleAndOkButton(this, errorList);
					}
				}

			});
		}
		/// <summary>
		/// Opens the corrective action plan preview. When CAPId is null the preview opens in View
		/// mode with OpType 1; when it is given, it opens in Edit mode with OpType 0.
		/// </summary>
		void ShowCorrectiveActionPlanShortForm(CorrectiveActionPlanShortFormResponse shortFormResponse, FilterOption filterOption, string internalId = null, string CAPId = null)
		{
			var viewModel = new CorrectiveActionPlanShortFormViewModel(shortFormResponse);
			// When the preview asks its parent to reload, the finding detail is fetched again. The
			// refreshed entity is then read from the local Realm store under the database tag of
			// internalId and pushed into this screen's view model.
			viewModel.ReloadParentAction += (reload) => {
				showprogressbar = true;

				GetNORLANIAFindingDetails(internalId, (isSuccess) =>
				{
					showprogressbar = false;
					RunOnUiThread(() =>
					{
						HideLoading();
					});
					if (isSuccess)
					{
						// GetNORLANIAFindingDetails does not hand back data, so the refreshed
						// detail is read from what the network model stored locally.
						var objectFindings = RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
						if (objectFindings != null)
						{
							if (objectFindings?.Entity != null) {
								ViewModel.UpdateDetailResponse(objectFindings.Entity);
								RunOnUiThread(() => {
									updatestatustitle();

								});
							}
							
						}
						RunOnUiThread(() => { SetProgress(); });
						listAdapter.NotifyDataSetChanged();

					}
				});
			};
			var viewItem = new PreviewViewModel(viewModel, viewModel, CAPId == null ? SegementedType.View : SegementedType.Edit)
			{
				RecordId = internalId
			};
			// A sub type and parent id are added only when the preview was opened from a filter
			// option.
			if (filterOption != null) {
				viewItem.SubTypeName = shortFormResponse.Entity.SubType;
				viewItem.ParentRecordId = internalId;
			}
			ShortformPreview.ViewModel = null;
			ShortformPreview.ViewModel = viewItem;

			Intent salesIntent = new Intent(this, typeof(ShortformPreview));
			salesIntent.PutExtra("Title", shortFormResponse?.Entity.Title);
			salesIntent.PutExtra("OpType", CAPId != null ? 0 : 1);
			salesIntent.PutExtra("filemaxsize", ViewModel.GetFileSizeLimitInBytes);
			StartActivity(salesIntent);
		}

		/// <summary>
		/// Opens an action short form. It is View-only when there is no internalId or when an
		/// action for it is stored offline; otherwise it opens in Edit mode.
		/// </summary>
		void ShowActionShortFormForFindings(ActionShortFormModel actionShortFormResponse, FilterOption filterOption, string internalId = null)
		{
			var viewModel = new ActionShortFormViewModel(actionShortFormResponse, filterOption?.Name);
			var actions = RealmManager.GetObject<ActionShortFormResponse>(FindingsActionNetworkModel.GetOfflineActionToFindings(internalId));
			var viewItem = new PreviewViewModel(viewModel, this, internalId == null || actions != null ? SegementedType.View : SegementedType.Edit)
			{
				RecordId = internalId,
				SubTypeName = "Actions"
			};
			if (filterOption != null)
			{
				// Sub type and parent id are taken from the option's StatusString, using the
				// "Parent/" … "?" and "parentId=" markers.
				viewItem.SubTypeName = filterOption.StatusString.betweenStrings("Parent/", "?");
				viewItem.ParentRecordId = filterOption.StatusString.betweenStrings("parentId=", "");
			}
			// Values from an offline stored action override those from the filter option, because
			// they are assigned last.
			if (actions != null) {
				viewItem.SubTypeName = actions.subTypeName;
				viewItem.ParentRecordId = actions.FindingsId;
			}

			ShortformPreview.ViewModel = null;
			ShortformPreview.ViewModel = viewItem;

			Intent shortformpreview = new Intent(this, typeof(ShortformPreview));
			shortformpreview.PutExtra("Title", viewItem.GetTitle());
			// OpType follows whether the record can be edited: 1 when RecordEditable is true,
			// otherwise 0.
			shortformpreview.PutExtra("OpType", ViewModel.DetailResponse.RecordEditable ? 1 : 0);
			StartActivityForResult(shortformpreview, ShortformPreviewItem);

		}
		void showactionpreview(PreviewViewModel previewViewModel)
		{
			ShortformPreview.ViewModel = null;
			ShortformPreview.ViewModel = previewViewModel;

			Intent shortformpreview = new Intent(this, typeof(ShortformPreview));
			shortformpreview.PutExtra("Title", previewViewModel.GetTitle());
			shortformpreview.PutExtra("OpType", ViewModel.DetailResponse.RecordEditable ? 1 : 0);
			StartActivityForResult(shortformpreview, ShortformPreviewItem);
		}

		/// <summary>
		/// Dispatches a tapped reference row. Action records open their action short form and
		/// corrective action plans open their plan form. Everything else, including system-record
		/// rows that are not actions, goes to ShowReferenceDetail.
		/// </summary>
		public void AuditReferenceTappedOptions(object auditReference, int index)
		{
			if (AddButtonClicked)
			{
				return;
			}

			if (auditReference is FindingsActionSysRecordCellViewModel)
			{
				var detailObj = (auditReference as FindingsActionSysRecordCellViewModel).actionReference;
				if (detailObj.Detail?.Type == FilterTypes.Action)
				{
					// A missing Detail or Id falls back to 0, which is then sent as the string
					// "0".
					var internalId = detailObj.Detail?.Id ?? 0;
					ViewActionShortForm(internalId.ToString());
					return;
				}
			}

			else if (auditReference is CorrectiveActionPlanModel)
			{
				var capmodel = auditReference as CorrectiveActionPlanModel;
				ViewCorrectiveActionShortForm(capmodel);
				return;
			}

			ShowReferenceDetail(auditReference);
		}


		/// <summary>
		/// Shows an action short form, preferring the current user's cached copy when the device is
		/// offline. When online with a cached copy, the cached preview is kept in
		/// CurrentPreviewViewModel while the fresh copy is fetched.
		/// </summary>
		void ViewActionShortForm(string internalId)
		{
			var objectFindings = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.InternalId == internalId)?.Entity;
			if (objectFindings != null && !CrossConnectivity.Current.IsConnected)
			{
				ShowActionShortFormForFindings(objectFindings, null, internalId);
				return;
			}

			if (objectFindings != null)
			{
				var viewModel = new ActionShortFormViewModel(objectFindings, "");
				CurrentPreviewViewModel = new PreviewViewModel(viewModel, internalId == null ? SegementedType.View : SegementedType.Edit);
				CurrentPreviewViewModel.RecordId = internalId;
			}
			else
			{
				CurrentPreviewViewModel = null;
			}
			ShowLoading();
            FindingsActionNetworkModel.ViewActionShortForm(this, internalId, (obj, errorList) =>
			{
				if (obj != null)
				{
					HideLoading();
					ShowActionShortFormForFindings(obj?.Entity, null, internalId);
				}
				else
				{
					if (errorList != null && errorList?.Count > 0)
					{
						// For a no-content error, ReloadParentView runs after the response dialog
						// closes.
						if (errorList.IsNoContentError())
						{
							BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, true, () => {
								ReloadParentView();
							});
						} else {
							HideLoading();
							BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, null);
						}

					}
				}
			});

		}


		/// <summary>
		/// Opens a reference. It downloads and opens remote files, opens locally stored files,
		/// launches URLs, or loads a system record preview. isFileDownloading blocks a new request
		/// until the current download finishes or fails.
		/// </summary>
		public void ShowReferenceDetail(object referenceObject)
		{
			if (isFileDownloading)
				return;
			
			int recIdValue = ViewModel.DetailResponse.InternalId ?? 0;
			// Files are saved under the record id, or under the temp attachments directory when
			// the record has none yet. For example, InternalId 57 gives "57", while a null
			// InternalId gives 0 and the temp directory.
			string RecordIdStr = recIdValue == 0? Constants.RecordTempAttachmentsDir: $"{recIdValue}";
            
            if (referenceObject is AuditDetailAttachments)
            {
                var reference = referenceObject as AuditDetailAttachments;
                if (reference.Type == "File")
                {
                    // A download runs only when there is a remote URL, no local copy and a network
                    // connection.
                    if (reference.Url != null && reference.FileUrl == null && CrossConnectivity.Current.IsConnected)
                    {
                        RunOnUiThread(() =>
                        {
                            ShowLoading();
                        });

                        WebClient webClient = new WebClient();
                        // Each configured tracking header is copied onto the download request.
                        if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                        {
                            foreach (KeyValuePair<string, string> header in AppSettings.TrackingHeaders)
                            {
                                webClient.Headers.Add(header.Key, header.Value);
                            }
                        }

                        webClient.DownloadDataCompleted += (s, e) =>
                        {
                            try
                            {
                                // The downloaded bytes are written to disk under the record's
                                // folder, with "Docs" used as the name when the file has none. The
                                // file is then shared through the FileProvider with read
                                // permission so the viewer app can open it.
                                var files = (Java.IO.File)new DocManager(this).ReceiveAttachment(e.Result, reference.Filename ?? "Docs", RecordIdStr);
                                var outputUri = FileProvider.GetUriForFile(this, Constants.FileProvider, files);

                                var shareIntent = new Intent(Intent.ActionView);
                                shareIntent.SetDataAndType(outputUri, StringExtensionClass.GetMimeType(files?.ToString()));
                                shareIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

                                StartActivity(shareIntent);
                                isFileDownloading = false;

                                RunOnUiThread(() =>
                                {
                                    HideLoading();
                                });
                            }
                            catch
                            {
                                isFileDownloading = false;

                                RunOnUiThread(() =>
                                {
                                    HideLoading();
                                });

                                CommonFunctionality.alertDialogShow(this, null, StringExtensionClass.Localised(DisplayStrings.Common.CantOpenFile), null, null, true);
                            }
                        };
                        // Set just before the download starts and cleared in both the success and
                        // failure paths of the completion handler.
                        isFileDownloading = true;
                        var uri = new System.Uri(reference.Url);
                        webClient.DownloadDataAsync(uri);
                    }

                    // A local file path takes priority and opens without any network access.
                    if (reference.FileUrl != null) // OFFLINE
                    {
                        try
                        {
                            RunOnUiThread (() => {
                                var shareIntent = new Intent(Intent.ActionView);
								Android.Net.Uri outputUri = FileProvider.GetUriForFile(this, Constants.FileProvider, new Java.IO.File(reference.FileUrl));
								shareIntent.SetDataAndType(outputUri, StringExtensionClass.GetMimeType(reference.FileUrl));
                                shareIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                                StartActivity(shareIntent);
							});
                        }
                        catch {}
                    } 
					else if (!CrossConnectivity.Current.IsConnected)
					{
						CommonFunctionality.alertDialogShow(this, null, StringExtensionClass.Localised(DisplayStrings.Common.NoInternetConnection), null, null, true);
						return;
					}
                    
                }
                else
                {
                    if (reference.Url != null || reference.Url != "") // URL TYPE
                    {
                        try
                        {
                            var uri = Android.Net.Uri.Parse(reference.Url);
                            // Only URIs with an authority are opened, and only when some installed
                            // app can handle the view intent. Otherwise a "can't open file" alert
                            // is shown.
                            if (!string.IsNullOrEmpty(uri.Authority))
                            {
                                Intent shareIntent = new Intent(Intent.ActionView, uri);
                                PackageManager packageManager = PackageManager;
                                if (shareIntent.ResolveActivity(packageManager) != null)
                                {
                                    StartActivity(shareIntent);
                                }
                                else
                                {
                                    CommonFunctionality.alertDialogShow(this, null, StringExtensionClass.Localised(DisplayStrings.Common.CantOpenFile), null, null, true);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            else if (referenceObject is AuditSystemReferences)
			{
				AuditSystemReferences reference = referenceObject as AuditSystemReferences;
				if (reference != null && reference.Detail != null)
				{
					// System references open through their record short form, using the detail id
					// as a string.
					LoadRecordShortForm(reference.Detail.Id.ToString());
				}
			}
		}

		void LoadRecordShortForm(string recordId)
		{
			RunOnUiThread(()=> {
				ShowLoading();
			});
			ViewModel.DownloadRecordShortForm(recordId,(obj, errorList) =>
			{
				RunOnUiThread(()=> {
					HideLoading();
				});
				// A preview is shown only when there are no errors and a result was returned; any
				// other case shows the error response.
				if (errorList == null && obj != null)
				{
					ShowPreviewOfSystemRecord(obj as RecordPreviewDetailResponse);
				}
				else
				{
					BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, null);
				}
				
			});
		}

        /// <summary>
        /// Passes the plan's CAPID so the preview opens in Edit mode with OpType 0.
        /// </summary>
        public void ViewCorrectiveActionShortForm(CorrectiveActionPlanModel model) {
            RunOnUiThread(() => {
                ShowLoading();
            });

            string internalGUID = "";
			if (ViewModel.DetailResponse is NORLANIAFindingDetailModel) {
				NORLANIAFindingDetailModel detailModel = ViewModel.DetailResponse as NORLANIAFindingDetailModel;
				internalGUID = detailModel.InternalGUID;
			}
			ViewModel.ViewCorrectiveActionPlanShortForm(internalGUID, model.CAPID, (obj, errorList) =>
            {
                RunOnUiThread(() => {
                    HideLoading();
                });


                if (obj != null)
                {
                    ShowCorrectiveActionPlanShortForm(obj, null, internalGUID, model.CAPID);
                }
                else
                {
                    BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, null);
                }

            });
        }

        #region ShortformPreview

        /// <summary>
        /// Used as the bottom sheet's ApplyChanges callback; it has no effect.
        /// </summary>
        void DismissOptions()
        {

        }
        void ApplySelectedFilterList(FilterOperationType operationType, List<FilterOption> selectedKeywords)
        {

        }


		/// <summary>
		/// Fetches the action short form for the chosen record type and opens a new action preview.
		/// internalId stays null, so the preview model is created in View mode while OpType 1 is
		/// passed.
		/// </summary>
		void SelectedOption(FilterOption filterOption, ListAdapterClickEventArgs arg2)
		{
			string internalId = null;
			// Set at once so taps that arrive during the fetch are ignored. It is cleared in both
			// branches of the callback.
			AddButtonClicked = true;
			dialogFragment?.Dismiss();

			RunOnUiThread(() => {
				ShowLoading();
			});
			ViewModel.GetActionShortForm(filterOption.StatusString, (obj, errorList) =>
			{
				if (obj != null) {
					var viewModel = new ActionShortFormViewModel(obj, filterOption?.Name);
					var viewItem = new PreviewViewModel(viewModel, this, internalId == null ? SegementedType.View : SegementedType.Edit)
					{
						RecordId = internalId
					};
					if (filterOption != null)
					{
						viewItem.SubTypeName = filterOption.StatusString.betweenStrings("Parent/", "?");
						viewItem.ParentRecordId = filterOption.StatusString.betweenStrings("parentId=", "");
					}
					string titleStr = "";
					if (filterOption != null) {
						titleStr = filterOption?.Name;
					}

					ShortformPreview.ViewModel = null;
					ShortformPreview.ViewModel = viewItem;

					Intent shortformpreview = new Intent(this, typeof(ShortformPreview));
					shortformpreview.PutExtra("Title", "");
					shortformpreview.PutExtra("Title", titleStr);
					shortformpreview.PutExtra("OpType", 1);
					AddButtonClicked = false;
					RunOnUiThread(() => {
						HideLoading();
					});
					StartActivity(shortformpreview);
					dialogFragment?.Dismiss();
				}
				else
				{
					AddButtonClicked = false;
					RunOnUiThread(() => {
						HideLoading();
					});
					BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, null);
				}
			});
		}

		private void ServiceErrorOccured(string message)
		{
			CommonFunctionality.alertDialogWithOkButtonShow(this, "", message, null);
		}

		#region BehaviouralFindingsShortform

		void GoToQuestions(AuditQuestionsViewModel viewModel)
		{
		}

		#endregion

		#region Associations
		void GoToAuditAssociations(List<AuditDatafield> auditDetailsList)
		{
		}

		#endregion



		#region ImageViewer

		/// <summary>
		/// Opens the image carousel for the selected media. This activity becomes the viewer's
		/// delegate so image actions come back here, and the model goes through the static property
		/// before the activity starts.
		/// </summary>
		void DataSource_MediaSelectedDelegate(ImageViewerViewModel imageViewerViewModel, int index)
		{
			ImageCarousalActivity.ViewModel = null;
			Intent activity = new Intent (this, typeof (ImageCarousalActivity));
			imageViewerViewModel.ImageViewerDelegate = this;
            ImageCarousalActivity.ViewModel = imageViewerViewModel;
			NewAudit.ClearFocus ();
			StartActivity(activity);
		}
		#endregion

		/// <summary>
		/// The index path travels with the dialog so the selected checklist can be written back to
		/// the right group and child.
		/// </summary>
		void ShowChecklistViewController(int groupPosition, int childPosition)
		{			
			ChecklistDialogFragment chklist = new ChecklistDialogFragment (new CIndexPath(groupPosition, childPosition));
			chklist.ItemSelected = ChecklistSelected;
			chklist.Show (this.SupportFragmentManager, chklist.Tag);
		}

		/// <summary>
		/// Stores the checklist, refreshes the list and button states, and updates the mobile
		/// update time only when the view model is an ActionFindingsCreateViewModel.
		/// </summary>
		void ChecklistSelected (BottomItem item, CIndexPath index, AuditCheckListModel model)
		{
			ViewModel.AddCheckList (index, model);
			listAdapter.NotifyDataSetChanged ();
			UpdateButtonStates();
            (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
        }
		#endregion


	}

}
