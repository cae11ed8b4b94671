/*
 * Fetches an action record and its related data from the server, keeps them in the local store
 * through RealmManager, and sends local edits back with a PUT. GetActionsDetail and SaveActionsAPI
 * both start parallel background requests for the detail, the text and file references, the media
 * references and the last-updated info. They wait for all of them and report any errors through a
 * completion callback before merging anything. Merging runs in a fixed order: references are
 * stored and folded into the detail's Form, the detail is stored, and then last-updated timestamps
 * are written onto the stored entity, which is found by user name and internal id. Helper methods
 * mostly swallow their exceptions and return null, and callers report a null as a connection
 * error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using RestSharp;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Xml.Serialization;

namespace AlteRix
{
	public class ActionNetworkModel
	{
		public ActionNetworkModel()
		{

		}

		//Save Action offline
		public static async void GetActionsDetail(string actionsId, Services.ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
		{
			// Each of these locals is written by one background task below and read only after
			// Task.WhenAll completes, so the await is what makes the results visible here.
			ActionsDetailResponse tempResp = null;
			AuditReferenceResponse actionsReferences = null;
			AuditReferenceResponse actionsMediaReferences = null;
			bool isInDraftOrScheduledState = true;

			RecordLastUpdatedModel recordLastUpdatedModel = null;
			// When offline, completion gets a localized offline message and no error models, and
			// nothing is fetched or stored.
			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				completion?.Invoke(false, new List<string> { DisplayStrings.Common.Offline.Localised() }, null);
				return;
			}

			// The four requests run at the same time on thread-pool threads; the three resource
			// calls each sleep 100 ms first, so they start slightly after the detail request.
			List<Task> allTasks = new List<Task>();
			allTasks.Add(Task.Run(() =>
			{
				tempResp = CallActionDetailApi(actionsId, handler, isInDraftOrScheduledState);
			}));

			allTasks.Add(Task.Run(() =>
			{
				int a = 100;
				System.Threading.Thread.Sleep(a);
				actionsReferences = CommonNetworkModel.CallGetResourceAPI(actionsId.ToString());
			}));

			allTasks.Add(Task.Run(() =>
			{
				int a = 100;
				System.Threading.Thread.Sleep(a);
				actionsMediaReferences = CommonNetworkModel.CallGetResourceAPI(actionsId.ToString(), true);
			}));

			allTasks.Add(Task.Run(() =>
			{
				int a = 100;
				System.Threading.Thread.Sleep(a);
				recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(actionsId);
			}));

			// Because the method is async void, callers learn the outcome only through completion.
			await Task.WhenAll(allTasks);

			//Network Error for Other calls apart from Detail Response Api
			if (actionsReferences != null && actionsReferences.Errors != null && actionsReferences.Errors.Count > 0)
			{
				// Errors from the references, media and last-updated calls are checked before the
				// detail result, so a failure in any of them ends with error models only, and the
				// detail is not stored even if it was fetched.
				completion?.Invoke(false, null, actionsReferences.Errors.ToList());
				return;
			}
			if (actionsMediaReferences != null && actionsMediaReferences.Errors != null && actionsMediaReferences.Errors.Count > 0)
			{
				completion?.Invoke(false, null, actionsMediaReferences.Errors.ToList());
				return;
			}

			if (recordLastUpdatedModel != null && recordLastUpdatedModel.Errors != null && recordLastUpdatedModel.Errors.Count > 0)
			{
				completion?.Invoke(false, null, recordLastUpdatedModel.Errors.ToList());
				return;
			}

			//Network Error for Detail Response Api
			if (tempResp == null)
			{
				// A null detail means CallActionDetailApi caught an exception or got no response,
				// and it is reported as a generic server connection error.
				completion?.Invoke(false, new List<string>() { DisplayStrings.Common.ServerConnectionError.Localised() }, null);
				return;
			}

			// Errors must be non-null on a returned response; API errors pass both their messages
			// and the full models to the caller.
			if (tempResp.Errors.Count > 0)
			{
				completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());
				return;
			}

			var responseDetailModel = tempResp;

			// Media references are stored and merged only when the non-media references call
			// returned something.
			if (actionsReferences != null)
			{
				RealmManager.Add<AuditReferenceResponse>(actionsReferences);
				RealmManager.Add<AuditReferenceResponse>(actionsMediaReferences);
				AddReferencesToDetailResponse(tempResp.Entity, actionsReferences);
				AddMediaReferencesToDetailResponse(tempResp.Entity, actionsMediaReferences);
			}
			if (responseDetailModel != null)
			{
				// Stored after the references are merged into tempResp.Entity, so the saved record
				// carries them. The last-updated helpers look the record up in the store by user
				// name and id, so they must run after this Add.
				RealmManager.Add<ActionsDetailResponse>(responseDetailModel);
				if (recordLastUpdatedModel != null)
				{
					AddRecordLastupdateToActions(actionsId, recordLastUpdatedModel);
					AddRecordLastDownloaded(actionsId, recordLastUpdatedModel);
				}
			}

			// responseDetailModel cannot be null at this point, so this call always reports
			// success.
			completion?.Invoke(responseDetailModel != null, null, null);
		}
		/// <summary>
		/// Builds the default ActionDetailUrl first, then tries to swap in ActionGenericDetailUrl
		/// using a source segment taken from the cached list row's EditUrl. Any exception in that
		/// lookup keeps the default URL. An exception in the request itself returns null.
		/// </summary>
		static ActionsDetailResponse CallActionDetailApi(string actionsId, Services.ProgressChangedHandler handler, bool isInDraftDtate)
		{
			ActionsDetailResponse actionDetailResponse;
			try
			{
				var recordId = actionsId;
				var httpMethod = Services.eHttpMethod.GET;
				string url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionDetailUrl, recordId, SharedAppManager.Instance.UserName);
				try
				{
					string actionSource = "";
					// Finds the first cached ActionsListResponse with a row for this id that has a
					// non-null EditUrl. ToList()[0] throws when none match, and the empty catch
					// then keeps the default URL.
					var data = RealmManager.GetList<ActionsListResponse>().Where(x => x.rows.ToList().Find(y => y.Id == actionsId.ToString())?.EditUrl != null).ToList()[0].rows.ToList().Find(z => z.Id == actionsId.ToString()).EditUrl;

					// Takes the second '/'-separated segment; for example, an EditUrl of
					// "/Actions/5" splits into "", "Actions" and "5", giving "Actions".
					actionSource = data.Split('/')[1];
					url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionGenericDetailUrl, actionSource, recordId, SharedAppManager.Instance.UserName);
				}
				catch (Exception)
				{

				}
				
				Dictionary<string, string> headers = new Dictionary<string, string>();
				headers.Add("Authorization", SharedAppManager.Instance.AccessToken);
				headers.Add("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
				headers.Add("Platform", "Mobile");

				var requestParams = new Services.RequestParams
				{
					Url = url,
					AdditionalHeaders = headers,
					Method = httpMethod,
					ContentType = Services.eContentType.JSON
				};

				actionDetailResponse = Services.RequestHelper.GetResponse<ActionsDetailResponse>(requestParams, false, handler);
				// Tag is built from the entity's InternalId (0 when null) and is the key later
				// used by RealmManager.GetObject. Username scopes the record to the current user,
				// which AddRecordLastupdateToActions filters on.
				if (actionDetailResponse != null && actionDetailResponse.Entity != null)
				{
					actionDetailResponse.Tag = SharedAppManager.Instance.GetDatabaseTag(actionDetailResponse.Entity.InternalId.GetValueOrDefault());
					actionDetailResponse.Username = SharedAppManager.Instance.UserName;
				}
			}
			catch (Exception e)
			{
				actionDetailResponse = null;
			}

			return actionDetailResponse;
		}

		/// <summary>
		/// Merges server references into three lists on the Form by ReferenceType: "URL" and "Text"
		/// go to TextReferences, "System Record" to SystemReferences, and "File" to
		/// DocumentAttachment. An entry with a matching id gets its Detail replaced; otherwise a
		/// new entry is appended. Other types are ignored.
		/// </summary>
		public static void AddReferencesToDetailResponse(Form detailResponse, AuditReferenceResponse referenceResponse)
		{
			if(referenceResponse==null)
				return;
			if (detailResponse != null)
			{

				try
				{
					// A null reference model sets the limit to 0; exceptions from this update are
					// ignored.
					RealmManager.Update(() =>
					{
						detailResponse.FileSizeLimitInBytes = referenceResponse?.RecordReferenceModel?.FileSizeLimitInBytes ?? 0;
					});
				}
				catch (Exception e)
				{

				}
				// With a missing or empty model the lists are left as they are, including any
				// entries with a null Detail.
				if (referenceResponse.RecordReferenceModel != null && referenceResponse.RecordReferenceModel.Count > 0)
				{
					foreach (var reference in referenceResponse.RecordReferenceModel.RecordReferences)
					{
						if (reference.ReferenceType == "URL" || reference.ReferenceType == "Text")
						{
							// Text entries are matched on their own ID, while system and file
							// entries are matched on Detail.Id.
							var intendedReference = detailResponse.TextReferences.ToList().Find(x => x.ID == reference.Id);
							if(intendedReference!=null)
							{
								intendedReference.Detail = reference;
							}
							else
							{
								AuditDetailAttachments refRecord = new AuditDetailAttachments
								{
									Type = "Text / Link",
									Detail = reference
								};
								refRecord.Title = reference.Title;
								refRecord.Url = reference.Url;
								detailResponse.TextReferences.Add(refRecord);

							}

						}
						else if (reference.ReferenceType == "System Record")
						{
							var intendedRef = detailResponse.SystemReferences.ToList().Find(x => x?.Detail?.Id == reference.Id);
							if(intendedRef!=null)
							{
								intendedRef.Detail = reference;
							}
							else
							{
								AuditSystemReferences refRecord = new AuditSystemReferences
								{
									RecordType = "System Record",
									Detail = reference
								};
								detailResponse.SystemReferences.Add(refRecord);
							}
							
						}
						else if (reference.ReferenceType == "File")
						{
							var intendedRef= detailResponse.DocumentAttachment.ToList().Find(x => x?.Detail?.Id == reference.Id);
							if(intendedRef!=null)
							{
								intendedRef.Detail = reference;
							}
							else
							{
								AuditDetailAttachments refRecord = new AuditDetailAttachments
								{
									Type = "File",
									Detail = reference
								};
								refRecord.FileName = reference.FileName;
								refRecord.FileSize = reference.FileSize;
								refRecord.Title = reference.Title;
								refRecord.Url = reference.Url;
								detailResponse.DocumentAttachment.Add(refRecord);
							}
						}
					}

					// After merging, entries with no Detail are dropped. Each list is copied with
					// ToList first so that removing items does not disturb the enumeration, and
					// each removal runs in its own RealmManager.Update.
					List<AuditDetailAttachments> documentList = detailResponse.DocumentAttachment.ToList().FindAll(x => x.Detail == null);
					foreach (var document in documentList)
					{
						RealmManager.Update(() =>
						{
							detailResponse.DocumentAttachment.Remove(document);
						});
					}
					List<AuditSystemReferences> systemReferenceList = detailResponse.SystemReferences.ToList().FindAll(x => x.Detail == null);
					foreach (var sysReference in systemReferenceList)
					{
						RealmManager.Update(() =>
						{
							detailResponse.SystemReferences.Remove(sysReference);
						});
					}
					List<AuditDetailAttachments> urlReferenceList = detailResponse.TextReferences.ToList().FindAll(x => x.Detail == null);
					foreach (var url in urlReferenceList)
					{
						RealmManager.Update(() =>
						{
							detailResponse.TextReferences.Remove(url);
						});
					}
				}
			}
		}
		/// <summary>
		/// When the media model has any references, MediaAttachments is emptied and rebuilt with
		/// one "File" attachment per reference. Otherwise the existing attachments are kept.
		/// </summary>
		public static void AddMediaReferencesToDetailResponse(Form detailResponse, AuditReferenceResponse referenceResponse)
		{
			if (referenceResponse == null)
				return;
			if (detailResponse != null)
			{
				if (referenceResponse.RecordReferenceModel != null && referenceResponse.RecordReferenceModel.Count > 0)
				{
					try
					{
						// If the direct Clear throws, it is retried inside RealmManager.Update.
						detailResponse.MediaAttachments.Clear();
					}
					catch (Exception e)
					{
						RealmManager.Update(() =>
						{
							detailResponse.MediaAttachments.Clear();
						});
					}
					foreach (var mediaReference in referenceResponse.RecordReferenceModel.RecordReferences)
					{
						AuditDetailAttachments refRecord = new AuditDetailAttachments
						{
							Type = "File",
							Detail = mediaReference

						};
						if (!string.IsNullOrEmpty(mediaReference.Url))
						{
							// The file name comes from the URL path without any query; for
							// example, a URL whose path is /media/photo.jpg followed by ?v=2 gives
							// photo.jpg. A relative or malformed Url makes new Uri throw, and that
							// exception is not caught in this method.
							string filename = Path.GetFileName(new Uri(mediaReference.Url).AbsolutePath);
							refRecord.FileName = filename;
						}
						refRecord.Title = mediaReference.Title;
						refRecord.Url = mediaReference.Url;
						refRecord.ThumbnailUrl = mediaReference.ThumbnailURL;
						detailResponse.MediaAttachments.Add(refRecord);
					}
				}
			}
		}
		/// <summary>
		/// Finds the current user's stored detail whose InternalId equals recordID and copies the
		/// server's last-updated info onto it. With no existing DetailLastUpdated the whole model
		/// is attached; otherwise three fields are copied into the existing one.
		/// MobileUpdatedDateTime is then set to the server timestamp.
		/// </summary>
		public static void AddRecordLastupdateToActions(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
		{
			var model = RealmManager.GetList<ActionsDetailResponse>().Where(x=>x.Username==SharedAppManager.Instance.UserName);
			try
			{
				// A non-numeric recordID makes int.Parse throw, and the empty catch then leaves
				// the record unchanged.
				var detailModel = model.FirstOrDefault(o => o.Entity.InternalId == int.Parse(recordID))?.Entity;

				if (detailModel != null)
				{

					if (detailModel.DetailLastUpdated == null)
					{
						RealmManager.Update(() =>
						{
							detailModel.DetailLastUpdated = recordLastUpdatedModel;
						});
					}
					else
					{
						RealmManager.Update(() =>
						{
							detailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
							detailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
							detailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}

					if (recordLastUpdatedModel != null && recordLastUpdatedModel.RecordLastUpdated != null)
					{
						RealmManager.Update(() =>
						{
							detailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}
				}
			}
			catch (Exception e)
			{

			}
		}

		/// <summary>
		/// Sets LastDownloadedTime to the server's last-updated time. After a download it therefore
		/// matches MobileUpdatedDateTime. A null RecordLastUpdated throws, and the exception is
		/// swallowed.
		/// </summary>
		public static void AddRecordLastDownloaded(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
		{
			var model = RealmManager.GetList<ActionsDetailResponse>().Where(x=>x.Username==SharedAppManager.Instance.UserName);
			try
			{
				var detailModel = model.FirstOrDefault(o => o.Entity.InternalId == int.Parse(recordID))?.Entity;

				if (detailModel != null)
				{
					RealmManager.Update(() =>
					{
						detailModel.LastDownloadedTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
					});
				}
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Returns a Task so callers can await it; results still arrive through completion.
		/// </summary>
		public static async Task SaveActionsAPI(int internalID, Action<ActionsDetailResponse, List<ErrorsModel>> completion)
		{


			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				completion.Invoke(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
				return;
			}
			ActionsDetailResponse savedDetailResponse = null;
			AuditReferenceResponse actionsReferences = null;
			AuditReferenceResponse actionsMediaReferences = null;

			RecordLastUpdatedModel recordLastUpdatedModel = null;

			// The stored record must exist; a missing one throws here. IsReciprocalEnabled is
			// captured before the save because the stored detail is replaced by the server
			// response, and the value is restored afterwards.
			savedDetailResponse = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
			var isReciprocalEnabled = savedDetailResponse.Entity.IsReciprocalEnabled;

			// If the connection dropped after the first check, the stored copies are used instead;
			// media references are keyed by the database tag plus "Photos".
			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{

				savedDetailResponse = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
				actionsReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
				actionsMediaReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID) + "Photos");

			}
			else
			{
				List<Task> allTasks = new List<Task>();
				// The save and the two reference requests run in parallel. The last-updated info
				// is fetched only after all three finish, so it reflects the timestamp after the
				// PUT.
				allTasks.Add(Task.Run(() =>
				{
					savedDetailResponse = CallActionsSaveApi(internalID);
				}));

				allTasks.Add(Task.Run(() =>
				{
					int a = 100;
					System.Threading.Thread.Sleep(a);
					actionsReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString());
				}));

				allTasks.Add(Task.Run(() =>
				{
					int a = 100;
					System.Threading.Thread.Sleep(a);
					actionsMediaReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), true);
				}));

				await Task.WhenAll(allTasks);

				List<Task> allTasks2 = new List<Task>();
				allTasks2.Add(Task.Run(() =>
				{
					recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalID.ToString());
				}));

				await Task.WhenAll(allTasks2);
			}

			// A null result means CallActionsSaveApi caught an exception or got no response.
			if (savedDetailResponse == null)
			{
				completion.Invoke(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
				return;
			}

			//Network Issue
			if (savedDetailResponse.Errors.Count > 0)
			{
				completion.Invoke(null, savedDetailResponse.Errors.ToList());
				return;
			}

			if (savedDetailResponse != null && savedDetailResponse.Entity != null)
			{
				if (actionsReferences != null)
				{
					RealmManager.Add<AuditReferenceResponse>(actionsReferences);
				}
				if (actionsMediaReferences != null)
				{
					RealmManager.Add<AuditReferenceResponse>(actionsMediaReferences);
				}
				AddReferencesToDetailResponse(savedDetailResponse.Entity, actionsReferences);
				AddMediaReferencesToDetailResponse(savedDetailResponse.Entity, actionsMediaReferences);
				RealmManager.Add<ActionsDetailResponse>(savedDetailResponse);
				// The captured flag is written back inside an Update on the newly stored entity.
				RealmManager.Update(() =>
				{
					savedDetailResponse.Entity.IsReciprocalEnabled = isReciprocalEnabled;
				});

			}

			if (savedDetailResponse?.Entity != null)
			{
				if (recordLastUpdatedModel != null)
				{
					AddRecordLastupdateToActions(internalID.ToString(), recordLastUpdatedModel);
					AddRecordLastDownloaded(internalID.ToString(), recordLastUpdatedModel);
				}
			}
			// A non-empty server Message is returned with the saved response as an error model
			// coded "Refresh TableView". Otherwise completion gets two nulls even after a
			// successful save.
			if (savedDetailResponse != null && !string.IsNullOrEmpty(savedDetailResponse.Message))
			{
				completion.Invoke(savedDetailResponse, new List<ErrorsModel>() { new ErrorsModel() { Code = "Refresh TableView", Message = savedDetailResponse.Message } });
				return;
			}

			completion.Invoke(null, null);

		}
		/// <summary>
		/// Builds the request body from the stored entity's visible body fields plus a "Title"
		/// field and PUTs it. The response is tagged the same way as in CallActionDetailApi, and
		/// any exception yields null.
		/// </summary>
		static ActionsDetailResponse CallActionsSaveApi(int internalID)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Authorization", SharedAppManager.Instance.AccessToken);
			headers.Add("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
			headers.Add("Platform", "Mobile");

			try
			{
				var savedDetailResponse = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));

				var recordSaveFields = ConvertDetailSectionToRecordSaveFields(savedDetailResponse.Entity.Body.ToList());

				var RecordTitle = new RecordSaveFields();
				RecordTitle.Name = "Title";
				RecordTitle.Value = new AuditDatafieldValues(savedDetailResponse.Entity.Title);
				recordSaveFields.Add(RecordTitle);
				var requestParams = new Services.RequestParams
				{
					Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionSaveUrl, internalID, SharedAppManager.Instance.UserName),
					AdditionalHeaders = headers,
					Method = Services.eHttpMethod.PUT,
					ContentType = Services.eContentType.JSON,
					PostData = recordSaveFields
				};

				var recordDetailResponse = Services.RequestHelper.GetResponse<ActionsDetailResponse>(requestParams, false, null);
				if (recordDetailResponse != null && recordDetailResponse.Entity != null)
				{
					recordDetailResponse.Tag = SharedAppManager.Instance.GetDatabaseTag(recordDetailResponse.Entity.InternalId.GetValueOrDefault());
					recordDetailResponse.Username = SharedAppManager.Instance.UserName;
				}
				return recordDetailResponse;
			}
			catch (Exception e)
			{

			}

			return null;
		}

		/// <summary>
		/// Flattens all sections into name/value pairs. Hidden fields are skipped, and so are
		/// unit-of-measure fields whose Value is null, whose unit Id is 0 or whose unit Value is
		/// empty. For example, a "DataFieldUnitOfMeasure" field with unit Id 0 is left out.
		/// </summary>
		public static List<RecordSaveFields> ConvertDetailSectionToRecordSaveFields(List<DetailSectionModel> body)
		{
			var recordSaveFieldsList = new List<RecordSaveFields>();
			foreach (DetailSectionModel section in body)
			{
				foreach (DetailFieldsModel field in section.Fields)
				{
					if (field.IsHidden)
					{
						continue;
					}
					// If this check throws, for instance because DataFieldUnit or Unit is null,
					// the exception is swallowed and the field is still included.
					try
					{
						if (field.FieldType == "DataFieldUnitOfMeasure" && (field.Value == null || field.Value.DataFieldUnit.Unit.Id == 0 || string.IsNullOrEmpty(field.Value.DataFieldUnit.Unit.Value)))
						{
							continue;
						}
					}
					catch(Exception e)
					{

					}

					var tempField = new RecordSaveFields();
					tempField.Name = field.Name;
					tempField.Value = field.Value;
					recordSaveFieldsList.Add(tempField);
				}

			}
			return recordSaveFieldsList;
		}

		/// <summary>
		/// Resets both MobileUpdatedDateTime and LastDownloadedTime to the stored DetailLastUpdated
		/// timestamp, or to null when any link in that chain is missing.
		/// </summary>
		public static void UpdateActionMobileUpdateDateTime(string recordId)
		{
			var recordDetailResponse = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

			try
			{
				if (recordDetailResponse != null)
				{
					RealmManager.Update(() =>
					{
						recordDetailResponse.Entity.MobileUpdatedDateTime = recordDetailResponse?.Entity?.DetailLastUpdated?.RecordLastUpdated?.LastUpdatedDateTime ?? null;
					});
					RealmManager.Update(() =>
					{
						recordDetailResponse.Entity.LastDownloadedTime = recordDetailResponse?.Entity?.DetailLastUpdated?.RecordLastUpdated?.LastUpdatedDateTime ?? null;

					});
				}
			}
			catch (Exception e)
			{

			}
		}

	}
	public class FindingsActionSysRecordCellViewModel
	{
		public AuditSystemReferences actionReference;
		public ActionShortFormResponse actionShortFormResponse;
	}
}
