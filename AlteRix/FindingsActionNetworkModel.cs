/*
 * Keeps "action short form" records in step between a remote service and the local Realm store,
 * and reports every outcome through completion callbacks rather than return values. Saving (PUT)
 * can first compare the server's last-update data with the cached copy, then sends the fields,
 * uploads media, fetches media references and last-update data, and caches the merged response.
 * Creating (POST) while offline stores a record under an offline tag. Online, it posts the record
 * and removes any offline copy. Viewing prefers offline-tagged copies, can run the same conflict
 * check, then fetches record, references and last-update data in parallel. Network calls run
 * inside Task.Run and write captured locals that are read only after Task.WhenAll.
 */
using AlteRix.Services;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace AlteRix
{
	public class FindingsActionNetworkModel
	{
		#region save ActionShortForm

		/// <summary>
		/// Passes no pop-up delegate, so ViewActionShortForm skips its conflict check, and only the
		/// error list is forwarded. ViewActionShortForm is async void, so this method can return
		/// before the completion runs.
		/// </summary>
		public static void DownloadRecord(string actionId, Action<List<ErrorsModel>> completion)
		{
			ViewActionShortForm(null, actionId, (success, errorList) =>
			{
				completion(errorList);
			});
		}



		#region PUT
		/// <summary>
		/// Saved ActionShortForm
		/// </summary>
		/// <returns>Return an integer in these conditions: 0 for success, 99 going offline, 1 for remote info differences and -1 for local info differences</returns>
		/// <param name="completion">Completion.</param>
		/// <param name="previewViewModel">Preview view model.</param>
		public static async Task<int> SaveActionShortForm(PreviewViewModel previewViewModel, Action<bool, List<ErrorsModel>> completion, bool skipLastUpdateDate = false)
        {

			// Offline, nothing is sent: the caller is told the save succeeded and 0 is returned.
			if (!CrossConnectivity.Current.IsConnected)
			{
				completion.Invoke(true, null);
				return 0;
			}



			ActionShortFormResponse obj = null;
			// The fields, record id and later the internal id are read from the view model before
			// any await, so the request body does not depend on what happens during the checks.
			List<DetailFieldsModel> datafields = new List<DetailFieldsModel>(previewViewModel.GetDataFields().DeepCopy());
			var recordId = previewViewModel.RecordId;
			List<ErrorsModel> errors = null;
			AuditReferenceResponse actionsMediaReferences = null;
			RecordLastUpdatedModel recordLastUpdatedModel = null;
			if (!skipLastUpdateDate)
			{
				// Runs in two-option mode, so a local-only change shows no prompt here. The
				// callback receives errors only when the last-update request reported them.
				var result = await CheckRecordUpates(recordId, previewViewModel, false, (errorModel) =>
				{
					errors = errorModel;
				});

				if (result != 0)
				{
					// && binds tighter than ||, so the save stops on 1 (remote changes), or on 99
					// when the errors are a no-content error. A result of -1 (local changes), or
					// 99 with null errors such as when there is no cached copy, falls through and
					// the save continues.
					if (result > 0 && result != 99 || result == 99 && errors != null && errors.IsNoContentError())
					{
						completion(false, errors);
						return result;
					}
				}
			}
	
			// The same list is reused below, so the later WhenAll also awaits this already
			// finished save task.
			var allTasks = new List<Task>
			{
				Task.Run(() =>
				{
					obj = CallSaveActionShortFormAPI(datafields, recordId);
				})
			};

			await Task.WhenAll(allTasks);
			try
			{
				// Media is uploaded only when the server returned a non-zero internal id. Upload
				// exceptions are swallowed so the save outcome is still reported.
				if (obj != null && obj?.Entity?.Properties?.InternalId != null && obj?.Entity?.Properties?.InternalId != 0)
				{
					await previewViewModel.UploadMediaAttachments(obj?.Entity?.Properties?.InternalId ?? 0);
				}
			}
			catch (Exception ex)
			{
			}

			// The null-conditional chain yields null when any link is missing, and ?? turns that
			// into an empty string, so the follow-up requests run only for a response that carries
			// a non-zero internal id.
			if (obj != null && !string.IsNullOrEmpty(obj?.Entity?.Properties?.InternalId.ToString() ?? "") && obj?.Entity?.Properties?.InternalId != 0)
			{
				allTasks.Add(Task.Run(() =>
				{
					actionsMediaReferences = CommonNetworkModel.CallGetResourceAPI(obj?.Entity?.Properties?.InternalId.ToString());
				}));
				allTasks.Add(Task.Run(() =>
				{
					recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(obj?.Entity?.Properties?.InternalId.ToString());
				}));

				await Task.WhenAll(allTasks);


				// References are merged into the entity before it is stored, so the cached copy
				// lists the server's attachments.
				if (actionsMediaReferences != null && obj.Entity != null)
				{
					AddMediaReferencesToActionShortForm(obj.Entity, actionsMediaReferences);
				}

				if (obj != null && obj.Entity != null)
				{
					RealmManager.Add<ActionShortFormResponse>(obj);
				}
				if (recordLastUpdatedModel != null)
				{
					FindingNetworkModel.AddRecordLastupdateToActionShortForm(obj?.Entity?.Properties?.InternalId.ToString(), recordLastUpdatedModel);
					FindingNetworkModel.AddActionShortFormLastDownloaded(obj?.Entity?.Properties?.InternalId.ToString(), recordLastUpdatedModel);
				}

			}

			// Outcome is checked in this order: no response, server errors, a message without an
			// entity, then success. Every branch returns 0, so callers must read the result from
			// the completion.
			if (obj == null)
			{
				completion(false, new List<ErrorsModel> { new ErrorsModel { Message = StringExtensionClass.Localised(DisplayStrings.Common.ServerConnectionError) } });
				return 0;
			}
			if (obj.Errors.Count > 0)
			{

				completion(false, obj.Errors.ToList());
				return 0;
			}
			if (obj.Entity == null && !string.IsNullOrEmpty(obj.Message))
			{
				completion(false, new List<ErrorsModel> { new ErrorsModel { Message = obj.Message } });
				return 0;
			}
			if (obj != null)
			{
				completion(true, null);
				return 0;

			}
			completion(true, null);
			return 0;
		}
		/// <summary>
		/// Returns 0 when the record has not changed and -1 or 1 when CheckOptionsConditions
		/// reports local or remote changes. It returns 99 when there is no cached copy or the
		/// last-update request failed.
		/// </summary>
		private static async Task<int> CheckRecordUpates(string recordId, PreviewViewModel previewViewModel, bool isThreeOptions, Action<List<ErrorsModel>> completion)
		{
			List<Task> allTasks = new List<Task>();
			RecordLastUpdatedModel recordLastUpdatedModel = null;
			var recordType = previewViewModel.GetRecordType();
			var recordTitle = string.IsNullOrEmpty(recordType) ? StringExtensionClass.Localised(DisplayStrings.Audit.Title) : recordType;
			// Looks up the cached copy under the same database tag that ViewActionShortFormAPI
			// gives stored responses.
			var localRecord = RealmManager.GetObject<ActionShortFormResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

			if (localRecord == null)
			{

				return 99;
			}

			allTasks.Add(Task.Run(() =>
			{
				recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(recordId);
			}));


			await Task.WhenAll(allTasks);
			// With a null model the lifted comparison is false, so control goes to the else
			// branch. There the errors are not passed on and 99 is returned.
			if (recordLastUpdatedModel?.Errors?.Count <= 0)
			{
				//check for update
				var optionResult = previewViewModel.CheckOptionsConditions(recordLastUpdatedModel);
				if (optionResult == 0)
				{
					return 0;//no update
				}
				if (optionResult < 0)
				{
					// A local-only change is shown to the user only in three-option mode
					// (viewing). In two-option mode (saving) -1 is just returned.
					if (isThreeOptions)
					{
						var localTitle = recordTitle + " : " + previewViewModel?.GetTitle() + " \n" + StringExtensionClass.Localised(DisplayStrings.OfflineSync.LocalChooseOption);
						previewViewModel?.UpdateChooseActiontitle(localTitle, -1, isThreeOptions);
						previewViewModel?.ShowAction(isThreeOptions);
					}
					return -1;
				}
				if (optionResult > 0)
				{
					// Remote changes always update the choice title and show the prompt, whichever
					// mode is used.
					var remoteTitle = recordTitle + " : " + previewViewModel?.GetTitle() + " \n" + StringExtensionClass.Localised(DisplayStrings.OfflineSync.RemoteChooseOption);
					previewViewModel?.UpdateChooseActiontitle(remoteTitle, 1, isThreeOptions);
					previewViewModel?.ShowAction(isThreeOptions);
					return 1;
				}
			}
			else
			{
				// For a non-null model this count test always holds, so any error list the server
				// returned reaches the callback.
				if (recordLastUpdatedModel?.Errors.Count >= 0)
				{
					completion?.Invoke(recordLastUpdatedModel?.Errors.ToList());
				}
			}
			return 99;


		}
		#endregion



		/// <summary>
		/// Call save activity API
		/// </summary>
		/// <returns>The save activity API.</returns>
		/// <param name="datafields">Datafields.</param>
		/// <param name="RecordId">Trace ID.</param>
		private static ActionShortFormResponse CallSaveActionShortFormAPI(List<DetailFieldsModel> datafields, string RecordId)
		{
			var headers = new Dictionary<string, string>
			{
				{ "Authorization",SharedAppManager.Instance.AccessToken},
				{"CustomerLicenseId",SharedAppManager.Instance.CustomerLicenseId },
				{"Platform","Mobile"}
			};
			
			try
			{
				// The default withOutId=true leaves out fields whose type is "ID" from the PUT
				// body.
				var body = ConvertDetailFieldsToRecordSaveFields(datafields);
				
				var response = RequestHelper.GetResponse<ActionShortFormResponse>(new RequestParams
				{
					Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionSaveShortFormUrl, RecordId, SharedAppManager.Instance.UserName),
					AdditionalHeaders = headers,
					Method = eHttpMethod.PUT,
					ContentType = eContentType.JSON,
					PostData = body
				}, false);

				if (response != null && response?.Entity != null)
				{
					// The storage tag comes from the server's internal id, but Entity.InternalId
					// is overwritten with the id that was requested.
					response.Tag = SharedAppManager.Instance.GetDatabaseTag(response?.Entity?.Properties?.InternalId ?? 0);
					response.Username = SharedAppManager.Instance.UserName;
				}
				if (response?.Entity != null)
				{
					response.Entity.InternalId = RecordId;
				}
				return response;
			}
			catch (Exception ex)
			{
				// Any exception becomes null, which SaveActionShortForm reports as a server
				// connection error.
				return null;
			}
		}


		/// <summary>
		/// Copies only Name and Value of each field. Example: fields [ID, Title] give just [Title]
		/// by default, and both when withOutId is false, as the create path passes. If the type
		/// check throws, the field is still added.
		/// </summary>
		public  static List<RecordSaveFields> ConvertDetailFieldsToRecordSaveFields(List<DetailFieldsModel> body,bool withOutId=true)
		{
			var arry = new List<RecordSaveFields>();



			foreach (var item in body)
			{
				try
				{
					if (item.FieldType == "ID")
						if (withOutId)
							continue;
				}
				catch (Exception ex)
				{
					
				}
			

				var obj = new RecordSaveFields();
				obj.Name = item.Name;
				obj.Value = item.Value;
				arry.Add(obj);

			}
			return arry;
		}

		#endregion


		#region POST


		/// <summary>
		/// async void: callers cannot await it and learn the outcome only through the completion. A
		/// null error list means success.
		/// </summary>
		public async static void CreateActionShortForm(PreviewViewModel previewViewModel, Action<List<ErrorsModel>> completion)
		{
			List<DetailFieldsModel> datafields = new List<DetailFieldsModel>(previewViewModel.GetDataFields().DeepCopy());
			var subTypeName = previewViewModel.SubTypeName;
			var parentRecordId = previewViewModel.ParentRecordId;
			ActionShortFormResponse obj = null;
			AuditReferenceResponse actionsMediaReferences = null;
			RecordLastUpdatedModel recordLastUpdatedModel = null;
			if (!CrossConnectivity.Current.IsConnected)
			{
				// Offline, only a new record (internal id 0) is stored locally. An existing record
				// gets an offline error instead.
				if (previewViewModel.GetInternalId() == 0)
				{
					ActionShortFormResponse offlineRecord = new ActionShortFormResponse();
					offlineRecord.Entity = new ActionShortFormModel();
					foreach (var item in datafields)
					{
						offlineRecord.Entity.Fields.Add(item);
					}
					foreach (var item in previewViewModel?.MediaAttachments)
					{
						offlineRecord.Entity.MediaAttachments.Add(new AuditDetailAttachments(item));
					}
					foreach (var item in previewViewModel?.RemovedMediaAttachemnts)
					{
						offlineRecord.Entity.RemovedMediaAttachments.Add(new AuditDetailAttachments(item));
					}
                    offlineRecord.Entity.VersionItemId = previewViewModel.GetVersionItemId();
                    offlineRecord.Username = SharedAppManager.Instance.UserName;
					// One generated id serves as the offline id, the entity id and the basis of
					// the tag. GetOfflineActionToFindings builds the tag, so ViewActionShortForm
					// can find this record by the same id.
					var internalId = Utilities.GenerateOfflineInternalId().ToString();
					offlineRecord.Tag = GetOfflineActionToFindings(internalId);
					offlineRecord.FindingsId = parentRecordId;
					offlineRecord.offlineId = internalId;
					offlineRecord.Entity.InternalId = internalId;
					offlineRecord.Entity.offlineId = internalId;
					offlineRecord.subTypeName = subTypeName;
					RealmManager.Add(offlineRecord);
					completion(null);

				}
				else
				{

					completion(new List<ErrorsModel> { new ErrorsModel { Message = StringExtensionClass.Localised(DisplayStrings.Common.Offline) } });
				}
				return;
			}



			var allTasks = new List<Task>
			{
				Task.Run(() =>
				{
					obj = CallCreateActionShortFormAPI(datafields, subTypeName , parentRecordId );
				})
			};
			try
			{
				// Exceptions are swallowed here. obj then stays null and is reported as a
				// connection error below.
				await Task.WhenAll(allTasks);
			}
			catch (Exception ex)
			{
			}
			try
			{
				if (obj != null && obj?.Entity?.Properties?.InternalId != null && obj?.Entity?.Properties?.InternalId != 0)
				{
					await previewViewModel.UploadMediaAttachments(obj?.Entity?.Properties?.InternalId ?? 0);
				}
			}
			catch (Exception ex)
			{
			}

			try
			{
				// Unlike the save path, these requests are started whether or not the create
				// returned an internal id.
				allTasks.Add(Task.Run(() =>
				{
					actionsMediaReferences = CommonNetworkModel.CallGetResourceAPI(obj?.Entity?.Properties?.InternalId.ToString());
				}));
				allTasks.Add(Task.Run(() =>
				{
					recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(obj?.Entity?.Properties?.InternalId.ToString());
				}));
				await Task.WhenAll(allTasks);
			}
			catch (Exception ex)
			{
			}
			if (actionsMediaReferences != null && obj?.Entity != null)
			{
				AddMediaReferencesToActionShortForm(obj.Entity, actionsMediaReferences);
			}

			if (obj != null && obj.Entity != null)
			{
				RealmManager.Add<ActionShortFormResponse>(obj);
			}
			if (recordLastUpdatedModel != null)
			{
				FindingNetworkModel.AddRecordLastupdateToActionShortForm(obj?.Entity?.Properties?.InternalId.ToString(), recordLastUpdatedModel);
				FindingNetworkModel.AddActionShortFormLastDownloaded(obj?.Entity?.Properties?.InternalId.ToString(), recordLastUpdatedModel);
			}

			if (obj == null)
			{
				completion(new List<ErrorsModel> { new ErrorsModel { Message = StringExtensionClass.Localised(DisplayStrings.Common.ServerConnectionError) } });
				return;
			}
			if (obj.Errors.Count > 0)
			{
				completion(obj.Errors.ToList());
				return;
			}
			if (obj.Entity == null && !string.IsNullOrEmpty(obj.Message))
			{
				completion(new List<ErrorsModel> { new ErrorsModel { Message = obj.Message } });
				return;
			}
			if (obj != null)
			{
				// After a successful create, any offline copy stored under the view model's
				// current internal id is deleted before success is reported.
				var offlineManual = RealmManager.GetObject<ActionShortFormResponse>(GetOfflineActionToFindings(previewViewModel.GetInternalId().ToString()));
				if (offlineManual != null)
				{
					RealmManager.DeleteObject<ActionShortFormResponse>(offlineManual.Tag);
				}
				completion(null);
			}
			else
			{

				completion(null);
			}
		}
		/// <summary>
		/// Sends a POST built from the sub type and parent record id. ID fields are kept in the
		/// body, and the entity's InternalId becomes the server id as a string ("0" if it is
		/// missing).
		/// </summary>
		private static ActionShortFormResponse CallCreateActionShortFormAPI(List<DetailFieldsModel> dataFields, string SubTypeName , string ParentRecordId)
		{
			var headers = new Dictionary<string, string>
			{
				{ "Authorization",SharedAppManager.Instance.AccessToken},
				{"CustomerLicenseId",SharedAppManager.Instance.CustomerLicenseId },
				{"Platform","Mobile"}
			};

			try
			{
				var body = ConvertDetailFieldsToRecordSaveFields(dataFields,false);
				var response = RequestHelper.GetResponse<ActionShortFormResponse>(new RequestParams
				{
					Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.CreateActionShortFormInFindings,
					SubTypeName,ParentRecordId, SharedAppManager.Instance.UserName),
					AdditionalHeaders = headers,
					Method = eHttpMethod.POST,
					ContentType = eContentType.JSON,
					PostData = body
				}, false);

				if (response != null && response.Entity != null)
				{
					response.Tag = SharedAppManager.Instance.GetDatabaseTag(response?.Entity?.Properties?.InternalId ?? 0);
					response.Username = SharedAppManager.Instance.UserName;
					response.Entity.InternalId = (response?.Entity?.Properties?.InternalId ?? 0).ToString();
				}
				return response;
			}
			catch (Exception ex)
			{
				return null;
			}
		}

		#endregion

		#region GET
		/// <summary>
		/// The constant suffix keeps offline-created actions apart from server copies cached under
		/// the plain database tag of the same id.
		/// </summary>
		public static string GetOfflineActionToFindings(string actionOfflineId)
		{
			return SharedAppManager.Instance.GetDatabaseTag(actionOfflineId) + Constants.OfflineActionsToFinding.ToString();
		}


		/// <summary>
		/// Sends a GET for one record and forwards the optional progress handler. Both the storage
		/// tag and the entity id come from the requested id, not from the response.
		/// </summary>
		public static ActionShortFormResponse ViewActionShortFormAPI(string internalId, ProgressChangedHandler handler = null)
		{
			try
			{
				var method = eHttpMethod.GET;
				var headers = new Dictionary<string, string>
				{
					{ "Authorization",SharedAppManager.Instance.AccessToken},
					{"CustomerLicenseId",SharedAppManager.Instance.CustomerLicenseId },
					{"Platform","Mobile"}
				};
				var response = RequestHelper.GetResponse<ActionShortFormResponse>(new RequestParams
				{
					Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ViewActionShortformAPI, internalId, SharedAppManager.Instance.UserName),
					AdditionalHeaders = headers,
					Method = method,
					ContentType = eContentType.JSON
				}, false, handler);
				if (response != null)
				{
					response.Tag = SharedAppManager.Instance.GetDatabaseTag(internalId);
					response.Username = SharedAppManager.Instance.UserName;
					if (response?.Entity != null)
					{
						response.Entity.InternalId = internalId;
					}
				}
				return response;
			}
			catch (Exception ex)
			{
				return null;
			}

		}
		/// <summary>
		/// An offline-tagged copy wins both offline and online, because it has not been uploaded
		/// yet. Otherwise a cached server copy may trigger a conflict check before fresh data is
		/// fetched.
		/// </summary>
		public async static void ViewActionShortForm(PreviewViewModelPopUpDelegate previewViewModelPopUpDelegate, string internalId, Action<ActionShortFormResponse, List<ErrorsModel>> completion)
		{

			ActionShortFormResponse obj = null;
			AuditReferenceResponse actionsMediaReferences = null;
			RecordLastUpdatedModel recordLastUpdatedModel = null;
			if (!CrossConnectivity.Current.IsConnected)
			{
				var offlineRecordExist = RealmManager.GetObject<ActionShortFormResponse>(GetOfflineActionToFindings(internalId));
				if (offlineRecordExist != null)
				{
					completion(offlineRecordExist, null);
				}
				else
				{
					completion(null, new List<ErrorsModel> { new ErrorsModel { Message = StringExtensionClass.Localised(DisplayStrings.Common.Offline) } });
				}
				return;
			}

			var offlineRecordExist1 = RealmManager.GetObject<ActionShortFormResponse>(GetOfflineActionToFindings(internalId));
			if (offlineRecordExist1 != null)
			{
				completion(offlineRecordExist1, null);
				return;
			}
			// The conflict check runs only when both a cached copy and a pop-up delegate exist.
			// Example: a result of 1 shows the remote-changes prompt and then completes with
			// (null, null), because checkErrors is set only when the last-update request failed.
			offlineRecordExist1 = RealmManager.GetObject<ActionShortFormResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
			if (offlineRecordExist1 != null && previewViewModelPopUpDelegate != null)
			{

				ActionShortFormViewModel actionShortFormViewModel = new ActionShortFormViewModel(offlineRecordExist1?.Entity, "");
				PreviewViewModel previewViewModel = new PreviewViewModel(actionShortFormViewModel, SegementedType.Edit);
				previewViewModel.PreviewViewModelPopUpDelegate = previewViewModelPopUpDelegate;
				List<ErrorsModel> checkErrors = null;
				var result = await CheckRecordUpates(internalId, previewViewModel, true, (errorModel) =>
				{
					checkErrors = errorModel;
				});
				if (result != 0)
				{
					completion(null, checkErrors);
					return;
				}
				
			}
			// The record, its media references and its last-update data are fetched in parallel
			// with the same internal id.
			var allTasks = new List<Task>
			{
				Task.Run(() =>
				{
					obj = ViewActionShortFormAPI(internalId);
				}),
				Task.Run(() =>
				{
					actionsMediaReferences = CommonNetworkModel.CallGetResourceAPI(internalId);
				}),
				Task.Run(() =>
				{
					recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalId);
				})
			};
			await Task.WhenAll(allTasks);

			if (obj == null)
			{
				completion(null, new List<ErrorsModel> { new ErrorsModel { Message = StringExtensionClass.Localised(DisplayStrings.Common.ServerConnectionError) } });
				return;
			}
			if (obj.Errors.Count > 0)
			{
				completion(null, obj.Errors.ToList());
				return;
			}

			if (actionsMediaReferences != null && obj.Entity != null)
			{
				AddMediaReferencesToActionShortForm(obj.Entity, actionsMediaReferences);
			}

			if (obj != null && obj.Entity != null)
			{
				RealmManager.Add<ActionShortFormResponse>(obj);
			}
			if (recordLastUpdatedModel != null)
			{
				FindingNetworkModel.AddRecordLastupdateToActionShortForm(internalId, recordLastUpdatedModel);
				FindingNetworkModel.AddActionShortFormLastDownloaded(internalId, recordLastUpdatedModel);

			}

			// When the response has both a message and a record, the record is returned together
			// with a pseudo-error coded "Refresh TableView" that carries the message.
			if (obj != null && !string.IsNullOrEmpty(obj.Message))
			{

				completion(obj, new List<ErrorsModel> { new ErrorsModel { Code = "Refresh TableView", Message = obj.Message } });
			}
			else
			{
				completion(obj, null);
			}
		}

		/// <summary>
		/// A null reference model leaves the attachments untouched, and so does an empty one.
		/// Otherwise the list is replaced by the references, each with type "File".
		/// </summary>
		public static void AddMediaReferencesToActionShortForm(ActionShortFormModel actionShortForm, AuditReferenceResponse referenceResponse)
		{
			if (referenceResponse.RecordReferenceModel == null)
				return;
			if (referenceResponse.RecordReferenceModel.Count > 0)
			{
				try
				{
					actionShortForm.MediaAttachments.Clear();
				}
                catch (Exception ex)
                {
					// If the direct clear throws, as Realm does for a managed object outside a
					// write transaction, it is retried inside RealmManager.Update.
					RealmManager.Update(() =>
					{
						actionShortForm.MediaAttachments.Clear();
                    });
                }
                foreach (var item in referenceResponse.RecordReferenceModel.RecordReferences)
				{
					//Create an attachment object:
					AuditDetailAttachments mediaAttachment = new AuditDetailAttachments()
					{
						Type = "File",
						Detail = item
					};
					//Getting the file name:
					if (!string.IsNullOrEmpty(item.Url))
					{
						// Takes the name from the URL path, so the query is ignored. Example:
						// ".../files/photo.jpg?v=2" gives "photo.jpg".
						var name = Path.GetFileName(new Uri(item.Url).AbsolutePath);
						mediaAttachment.FileName = name;
					}

					//Adding attachment to the RealmList<Attachments>
					mediaAttachment.Title = item.Title;
					mediaAttachment.Url = item.Url;
					mediaAttachment.ThumbnailUrl = item.ThumbnailURL;
					actionShortForm.MediaAttachments.Add(mediaAttachment);
				}
			}
		}
		#endregion
	}

}
