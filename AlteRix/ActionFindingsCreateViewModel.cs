/*
 * Drives the create and detail screens for findings and actions records, choosing each behaviour
 * from FormType. On create, the record is posted to the server and the response is stored in
 * Realm. Its last-updated information is then fetched, and a row for it is added or refreshed in
 * the matching downloaded list. On detail screens, saves and refreshes go through the findings and
 * actions network models. Reference, photo, last-updated and linked-action data are fetched in
 * parallel, merged into the stored detail record, and the screen's data source is then rebuilt.
 * DetailResponse holds the current record, Realm objects are keyed by GetDatabaseTag of an id and
 * filtered by the current username, and callbacks receive an error list, or null when there is
 * nothing to report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace AlteRix
{
	public class ActionFindingsCreateViewModel : AuditCreateViewModel
	{
		/// <summary>
		/// The form type is passed to the base constructor and also stored in FormType, which every
		/// override below uses to pick between the findings and actions paths.
		/// </summary>
		public ActionFindingsCreateViewModel(Form response, string recordType,FormTypes _formType) : base(response, _formType)
		{
			FormType = _formType;

		}

		/// <summary>
		/// Only DetailFindings and DetailActions do any work; for any other form type nothing is
		/// saved and completion is never invoked.
		/// </summary>
		public override async void SaveRecord(Action<List<ErrorsModel>> completion)
		{
			if (FormType == FormTypes.DetailFindings)
			{
				await SaveFindingsAPI(completion);
			}
			else if (FormType == FormTypes.DetailActions)
			{
				await SaveActionsAPI(completion);
			}
		}

		/// <summary>
		/// Only DetailFindings triggers a refresh; the DetailActions branch is empty, so for
		/// actions, and for every other form type, completion is not called.
		/// </summary>
		public override async void RefreshRefrences(Action<List<ErrorsModel>> completion)
		{
			if (FormType == FormTypes.DetailFindings)
			{
				await RefreshFindingsRefrencesAPI(completion);
			}
			else if (FormType == FormTypes.DetailActions)
			{

			}
		}


		/// <summary>
		/// CreateFindings and CreateActions each post a new record; for any other form type nothing
		/// is sent and completion is not called.
		/// </summary>
		public override async void CreateNewRecord(Action<object, List<ErrorsModel>> completion)
		{
			if (FormType == FormTypes.CreateFindings)
			{
				await CreateFindingsAPI(completion);
			}
			else if (FormType == FormTypes.CreateActions)
			{
				await CreateActionsAPI(completion);
			}
		}

		/// <summary>
		/// Stamps the locally stored copy of the current record with the present time in UTC so the
		/// record shows as changed on the device.
		/// </summary>
		public override void UpdateMobileUpdateDateTime()
		{
			if (FormType == FormTypes.DetailFindings)
			{
				// The Realm key comes from the record's InternalId; a null id becomes 0, so
				// GetDatabaseTag(0) is looked up.
				var dtstring = DetailResponse.InternalId.GetValueOrDefault();
				var entity = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(dtstring));
				// Realm objects may only be changed inside a write, so the assignment is wrapped
				// in RealmManager.Update.
				RealmManager.Update(() =>
				{
					entity.Entity.MobileUpdatedDateTime = System.DateTime.Now.ConvertLocalTimeToUTCD();
				});
			}
			else if (FormType == FormTypes.DetailActions)
			{
				var dtstring = DetailResponse.InternalId.GetValueOrDefault();
				var entity = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(dtstring));
				RealmManager.Update(() =>
				{
					entity.Entity.MobileUpdatedDateTime = System.DateTime.Now.ConvertLocalTimeToUTCD();
				});
			}
			else if (FormType == FormTypes.DetailNORLANIAFindings)
			{

			}
			// Set for every form type, including DetailNORLANIAFindings, where nothing is stored,
			// so the form always counts as modified after this call.
			IsFormModified = true;
		}

		/// <summary>
		/// For DetailNORLANIAFindings, builds a one-line summary from the fields of the
		/// "BottomLayout" header and returns it with an empty title; all other form types use the
		/// base implementation.
		/// </summary>
		public override Tuple<string, string> GetFormDetails()
		{
			if (FormType == FormTypes.DetailNORLANIAFindings)
			{

				   // titleBody is never assigned after this, so this branch always returns an
				   // empty title.
				   var textBody = "";
				var titleBody = "";
				try
				{
					// First() throws when no header is named "BottomLayout"; the catch below then
					// returns whatever text has been built, which is empty in that case.
					var dataBody = DetailResponse?.Headers.ToList().Where(x => x.Name == "BottomLayout")?.ToList().First().Fields.ToList();
					// Acts as a flag: 0 before the first field is written and 1 afterwards, so " |
					// " goes between fields but never before the first one.
					var countForPipeSeperater = 0;
					foreach (var item in dataBody)
					{
						// A field with a value is shown as "DisplayName value", preferring
						// ValueStr over ValueInt. Confidential fields show "*****" instead of the
						// value. For example, fields A (ValueStr "x"), B (confidential) and C (no
						// value) give "A x | B ***** | C".
						if (item != null && item.Value != null && !string.IsNullOrEmpty(item.PlainValue))
						{
							if (countForPipeSeperater >= 1)
							{
								textBody += " | ";
							}
							if (!string.IsNullOrEmpty(item.Value.ValueStr))
							{
								textBody += item.Confidential ? item.DisplayName + " *****" : item.DisplayName + " " + item.Value.ValueStr;
							}
							else
							{
								textBody += item.Confidential ? item.DisplayName + " *****" : item.DisplayName + " " + item.Value.ValueInt;
							}
						}
						else
						{
							// A field with no value, or with an empty PlainValue, still adds its
							// display name, so the label is shown without a value.
							if (countForPipeSeperater >= 1)
							{
								textBody += " | ";
							}
							textBody += item.DisplayName;
						}

						countForPipeSeperater = 1;
					}
				}
				catch (Exception)
				{

				}
				// The first item is the summary text and the second is the title.
				return new Tuple<string, string>(textBody,titleBody);
			}
			else
			{
				return base.GetFormDetails();
			}
		}

		/// <summary>
		/// Routes server last-updated data to the matching stored findings or actions record by its
		/// integer id; other form types are ignored.
		/// </summary>
		public override void AddRecordLastUpdateToRecord(int recordID, RecordLastUpdatedModel recordLastUpdatedModel)
		{
			if (FormType == FormTypes.DetailFindings)
			{
				AddRecordLastupdateToFindings(recordID, recordLastUpdatedModel);
			}
			else if (FormType == FormTypes.DetailActions)
			{
				AddRecordLastupdateToActions(recordID, recordLastUpdatedModel);
			}
		}

		/// <summary>
		/// Loads references, optional photo references and last-updated data for the current
		/// findings or actions record and merges them into the stored detail.
		/// </summary>
		public override async void GetReciprocalReferences(bool isReciprocol, bool withPhotos, Action<List<ErrorsModel>> completion)
		{
			if (FormType == FormTypes.DetailFindings)
			{
				await CallFindingsRefrences(isReciprocol, withPhotos, completion);
			}
			else if (FormType == FormTypes.DetailActions)
			{
				await CallActionsRefrences(isReciprocol, withPhotos, completion);	
			}
		}

		/// <summary>
		/// Applies last-updated person and time to the current user's stored findings record with
		/// this InternalId. Unlike the entity overload further down, it does not touch
		/// MobileUpdatedDateTime.
		/// </summary>
		private void AddRecordLastupdateToFindings(int recordID,RecordLastUpdatedModel recordLastUpdatedModel)
		{
			// Limited to records stored for the logged-in username, so a record with the same id
			// saved under another user is not matched.
			var listResponse = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
			try
			{
				// If no record matches, detailObject is null and nothing is written.
				var detailObject = listResponse.FirstOrDefault(o => recordID == o.Entity.InternalId && recordID == o.Entity.InternalId)
								   ?.Entity;

				if(detailObject != null)
				{
					// When the record has no last-updated object yet, the whole model is attached.
					// Otherwise only the three fields are copied into the existing object, so it
					// keeps its own identity.
					if(detailObject.DetailLastUpdated == null)
					{
						RealmManager.Update(() => 
						{
							detailObject.DetailLastUpdated = recordLastUpdatedModel;
						});
					}
					else
					{
						RealmManager.Update(() =>
						{
							detailObject.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
							detailObject.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
							detailObject.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}
				}
			}
			catch(Exception ex)
			{

			}			
		}

		/// <summary>
		/// Entity-based version used after a references fetch. Besides the last-updated details, it
		/// also sets MobileUpdatedDateTime to the server's last-updated time when that time is
		/// present.
		/// </summary>
		private void AddRecordLastupdateToActions(ActionsDetailModel actionsDetailModel, RecordLastUpdatedModel recordLastUpdatedModel)
		{
			try
			{
				if (actionsDetailModel != null)
				{
					if (actionsDetailModel.DetailLastUpdated == null)
					{
						RealmManager.Update(() =>
						{
							actionsDetailModel.DetailLastUpdated = recordLastUpdatedModel;
						});
					}
					else
					{
						RealmManager.Update(() =>
						{
							actionsDetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
							actionsDetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
							actionsDetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}

					// The null check on RecordLastUpdated is needed here because the earlier
					// branch may have attached the model without looking inside it.
					if (recordLastUpdatedModel?.RecordLastUpdated != null)
					{
						RealmManager.Update(() =>
						{
							actionsDetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}
				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Integer-id lookup for actions, mirroring the findings version above. It also leaves
		/// MobileUpdatedDateTime unchanged.
		/// </summary>
		private void AddRecordLastupdateToActions(int recordID, RecordLastUpdatedModel recordLastUpdatedModel)
		{
			var listResponse = RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
			try
			{
				var detailObject = listResponse.FirstOrDefault(o => recordID == o.Entity.InternalId && recordID == o.Entity.InternalId)
								   ?.Entity;

				if (detailObject != null)
				{
					if (detailObject.DetailLastUpdated == null)
					{
						RealmManager.Update(() =>
						{
							detailObject.DetailLastUpdated = recordLastUpdatedModel;
						});
					}
					else
					{
						RealmManager.Update(() =>
						{
							detailObject.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
							detailObject.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
							detailObject.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}
				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Refreshes everything a findings detail screen shows. It fails fast when offline, starts
		/// up to four server calls in parallel, and only after all of them finish stores the
		/// results and rebuilds the data source.
		/// </summary>
		async System.Threading.Tasks.Task CallFindingsRefrences(bool isReciprocol, bool withPhotos, Action<List<ErrorsModel>> completion)
		{
			// With no connection, completion gets a single localised offline error and no request
			// is made.
			if (!CrossConnectivity.Current.IsConnected)
			{
				completion(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
				return;
			}
			// All four requests and all Realm keys use this id; a missing InternalId becomes 0.
			var internalID = DetailResponse.InternalId.GetValueOrDefault();
			AuditReferenceResponse findingReferences = null;
			// call first time for photos
			AuditReferenceResponse findingMediaReferences = null;
			ActionsListResponse actionListResponse = null;
			// The stored findings detail is loaded before the requests start, because the fetched
			// data is merged into this object afterwards.
			var findingsObj = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));

			findingReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));

			// The cached photo references are loaded first. When withPhotos is false no request
			// replaces them, so the cached value is written back unchanged later on.
			findingMediaReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID) + "Photos");

			RecordLastUpdatedModel recordLastUpdatedModel = null;

			var allTasks = new List<Task>();

			// Each Task.Run assigns one of the captured locals. Those locals are read only after
			// Task.WhenAll, so every assignment has finished before they are used.
			allTasks.Add(Task.Run(() =>
			{
				findingReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), false, isReciprocol);
			}));

			if (withPhotos)
			{
				// This request, and the two below, wait 100 ms before starting, so they begin
				// slightly after the main references request.
				allTasks.Add(Task.Run(() =>
				{
					int delayTime = 100;
					System.Threading.Thread.Sleep(delayTime);
					findingMediaReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), true, false);
				}));
			}

			// Fetches who last updated the record and when; a null result simply skips that merge
			// step below.
			allTasks.Add(Task.Run(() =>
			{
				int delayTime = 100;
				System.Threading.Thread.Sleep(delayTime);
				recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalID.ToString());
			}));

			allTasks.Add(Task.Run(() =>
			{
				int delayTime = 100;
				System.Threading.Thread.Sleep(delayTime);
				actionListResponse = FindingNetworkModel.CallRecordActionPopupAPI(internalID.ToString());
			}));

			// Waits for every request. A failed linked-action or last-updated request leaves its
			// local null, and only the main references result decides whether an error is
			// reported.
			await Task.WhenAll(allTasks);

			// A null references result is reported as a server connection error; an error list
			// from the server is passed to completion unchanged.
			if (findingReferences == null)
			{
				completion(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
				return;
			}
			else if (findingReferences.Errors.Count > 0)
			{
				completion(findingReferences.Errors.ToList());
				return;
			}

			if (findingReferences != null)
			{
				// Both the fetched references and the photo references are stored before being
				// merged into the findings entity.
				RealmManager.Add<AuditReferenceResponse>(findingReferences);
				RealmManager.Add<AuditReferenceResponse>(findingMediaReferences);
				AddReferencesToDetailResponse(findingsObj.Entity, findingReferences);
				AddMediaReferencesToDetailResponse(findingsObj.Entity, findingMediaReferences);
				// Linked actions are stored and attached to the finding only when that request
				// returned something.
				if(actionListResponse!=null)
				{
					RealmManager.Add<ActionsListResponse>(actionListResponse);
					FindingNetworkModel.AddActionRecordsToFinding(findingsObj.Entity, actionListResponse);
				}

				if (recordLastUpdatedModel != null)
				{
					AddRecordLastupdateToFindings(findingsObj.Entity, recordLastUpdatedModel);
				}

				// DetailResponse is replaced by the merged entity before CreateDatasource runs, so
				// the rebuilt data source reflects the fresh data.
				DetailResponse = findingsObj.Entity;

				// The findings detail is written back to Realm after the merge, so the merged data
				// is also available from storage.
				RealmManager.Add<FindingsDetailResponse>(findingsObj);
				CreateDatasource();
			}
			completion(null); // nothing to notify in call back
		}

		/// <summary>
		/// Public static entity version for findings. It fills or updates DetailLastUpdated and
		/// then copies the server's last-updated time into MobileUpdatedDateTime.
		/// </summary>
		public static void AddRecordLastupdateToFindings(FindingsDetailModel findingsDetailModel, RecordLastUpdatedModel recordLastUpdatedModel)
		{
			try
			{
				if (findingsDetailModel != null)
				{
					if (findingsDetailModel.DetailLastUpdated == null)
					{
						RealmManager.Update(() =>
						{
							findingsDetailModel.DetailLastUpdated = recordLastUpdatedModel;
						});
					}
					else
					{
						RealmManager.Update(() =>
						{
							findingsDetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
							findingsDetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
							findingsDetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}

					if (recordLastUpdatedModel?.RecordLastUpdated != null)
					{
						RealmManager.Update(() =>
						{
							findingsDetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}
				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Static actions variant that takes the id as a string. It updates both DetailLastUpdated
		/// and MobileUpdatedDateTime of the current user's matching record.
		/// </summary>
		public static void ActionFindingAddRecordLastupdateToActions(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
		{
			var listResponse = RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
			try
			{
				// int.Parse runs inside the try, so a non-numeric recordID throws FormatException,
				// which the catch takes, and no record is changed. For example, "42" matches
				// InternalId 42.
				var detailObject = listResponse.FirstOrDefault(o => int.Parse(recordID) == o.Entity.InternalId && int.Parse(recordID) == o.Entity.InternalId)
								   ?.Entity;

				if (detailObject != null)
				{
					if (detailObject.DetailLastUpdated == null)
					{
						RealmManager.Update(() =>
						{
							detailObject.DetailLastUpdated = recordLastUpdatedModel;
						});
					}
					else
					{
						RealmManager.Update(() =>
						{
							detailObject.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
							detailObject.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
							detailObject.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}

					if (recordLastUpdatedModel?.RecordLastUpdated != null)
					{
						RealmManager.Update(() =>
						{
							detailObject.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}
				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Static findings variant that takes the id as a string, with the same steps and parsing
		/// rule as the actions version above.
		/// </summary>
		public static void ActionFindingsCreateAddRecordLastupdateToFindings(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
		{
			var listResponse = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
			try
			{
				var detailObject = listResponse.FirstOrDefault(o => int.Parse(recordID) == o.Entity.InternalId && int.Parse(recordID) == o.Entity.InternalId)
								   ?.Entity;

				if (detailObject != null)
				{
					if (detailObject.DetailLastUpdated == null)
					{
						RealmManager.Update(() =>
						{
							detailObject.DetailLastUpdated = recordLastUpdatedModel;
						});
					}
					else
					{
						RealmManager.Update(() =>
						{
							detailObject.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
							detailObject.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
							detailObject.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}

					if (recordLastUpdatedModel?.RecordLastUpdated != null)
					{
						RealmManager.Update(() =>
						{
							detailObject.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
						});
					}
				}
			}
			catch (Exception ex)
			{
				
			}
		}

		/// <summary>
		/// Actions counterpart of the findings references refresh. It has no linked-action request,
		/// and its error checks also look at the cached actions record.
		/// </summary>
		async System.Threading.Tasks.Task CallActionsRefrences(bool isReciprocol, bool withPhotos, Action<List<ErrorsModel>> completion)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				completion(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
				return;
			}

			var internalID = DetailResponse.InternalId.GetValueOrDefault();
			AuditReferenceResponse actionsReferences = null;
			// call first time for photos
			AuditReferenceResponse actionsMediaReferences = null;

			// actionsObj comes only from Realm and is never replaced by a request, so a missing
			// stored record is reported below as a server connection error.
			var actionsObj = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
			actionsReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
			actionsMediaReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID) + "Photos");

			RecordLastUpdatedModel recordLastUpdatedModel = null;
			var allTasks = new List<Task>();
			// Starts the references request at once. The photo and last-updated requests begin 100
			// ms later, and all of them are awaited together.
			allTasks.Add(Task.Run(() =>
			{
				actionsReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), false, isReciprocol);
			}));
			if (withPhotos)
			{
				allTasks.Add(Task.Run(() =>
				{
					int delayTime = 100;
					System.Threading.Thread.Sleep(delayTime);
					actionsMediaReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), true, false);
				}));
			}

			allTasks.Add(Task.Run(() =>
			{
				int delayTime = 100;
				System.Threading.Thread.Sleep(delayTime);
				recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalID.ToString());
			}));


			await Task.WhenAll(allTasks);

			// Errors are checked in a fixed order: first errors returned with the references, then
			// errors saved on the stored actions record, and finally a missing stored record. Only
			// the first match is reported.
			if (actionsReferences!= null && actionsReferences.Errors != null && actionsReferences.Errors.Count > 0)
			{
				completion(actionsReferences.Errors.ToList());
				return;
			}
			else if (actionsObj != null && actionsObj.Errors!= null && actionsObj.Errors.Count > 0)
			{
				completion(actionsObj.Errors.ToList());
				return;
			}
			else if (actionsObj == null)
			{
				completion(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
				return;
			}
			
			// When the references request returned null, nothing is stored or merged, but
			// completion still receives null as if there were no error.
			if (actionsReferences!= null)
			{
				RealmManager.Add<AuditReferenceResponse>(actionsReferences);
				// When withPhotos is false, this re-adds the cached photo references loaded
				// earlier.
				RealmManager.Add<AuditReferenceResponse>(actionsMediaReferences);
				AddReferencesToDetailResponse(actionsObj.Entity, actionsReferences);
				AddMediaReferencesToDetailResponse(actionsObj.Entity, actionsMediaReferences);
				if (recordLastUpdatedModel != null)
				{
					// Uses the entity overload, so MobileUpdatedDateTime is also set from the
					// server's time.
					AddRecordLastupdateToActions(actionsObj.Entity, recordLastUpdatedModel);
				}
				DetailResponse = actionsObj.Entity;

				RealmManager.Add<ActionsDetailResponse>(actionsObj);
				CreateDatasource();
			}
			completion(null); // nothing to notify in call back
		}

		/// <summary>
		/// Posts a new finding, stores the server's response, fetches its last-updated data and
		/// registers the record in the downloaded findings list before calling back with the
		/// response.
		/// </summary>
		async System.Threading.Tasks.Task CreateFindingsAPI(Action<object, List<ErrorsModel>> completion)
		{
			// With no connection, completion receives a null record and a single offline error.
			if (!CrossConnectivity.Current.IsConnected) // for offline scenario
			{
				completion(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
				return;
			}
			var subTypeKey = RecordSubTypeKey;
			var title = Title;
			var body = DetailResponse.Body.ToList();
			var offlineId = DetailResponse.OfflineInternalId.ToString();
			var allTasks = new List<Task>();
			FindingsDetailResponse detailResponse = null;

			// A record first saved offline (OfflineInternalId not 0) with no sub type key chosen
			// is sent from its stored offline copy. Otherwise the screen's current body and Title
			// are sent with RecordSubTypeKey.
			if (DetailResponse.OfflineInternalId != 0 && subTypeKey == null) // for sub type selection
			{
				allTasks.Add(Task.Run(() =>
				{
					detailResponse = CallFindingsCreateAPI(offlineId);
				}));
				await Task.WhenAll(allTasks);
			}
			else
			{
				allTasks.Add(Task.Run(() =>
				{
					detailResponse = CallFindingsCreateAPI(subTypeKey, body, Title);
				}));
			}

			RecordLastUpdatedModel recordLastUpdatedModel = null;

			await Task.WhenAll(allTasks);

			// A null response means the request failed or threw, and is shown as a server
			// connection error; an error list from the server goes to completion with a null
			// record.
			if (detailResponse == null)
			{
				completion(null, new List<ErrorsModel>(){new ErrorsModel()
					{
						Message = DisplayStrings.Common.ServerConnectionError.Localised()}});
				return;
			}
			else if (detailResponse.Errors.Count > 0)
			{
				completion(null, detailResponse.Errors.ToList());
				return;
			}
			else if (detailResponse != null)
			{
				// Stored in Realm only when the response carries an entity, keyed by the tag
				// CallFindingsCreateAPI set from the new InternalId.
				if (detailResponse?.Entity != null)
				{
					RealmManager.Add<FindingsDetailResponse>(detailResponse);
				}
				// A response without an entity or id yields 0. That skips the last-updated
				// request, and UpdateFindingsDownloadList also returns at once for 0.
				var internalID = (detailResponse?.Entity?.InternalId).GetValueOrDefault();
				if (internalID != 0)
				{
					// allTasks still holds the finished create task, so awaiting it again returns
					// at once, and only the new request actually waits.
					allTasks.Add(Task.Run(() =>
					{
						recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalID.ToString());
					}));

					await Task.WhenAll(allTasks);
					if (recordLastUpdatedModel != null)
					{
						// Uses the string-id helper on AuditCreateViewModel to apply the
						// last-updated data to the record just stored.
						AuditCreateViewModel.AddRecordLastupdateToFindings(internalID.ToString(), recordLastUpdatedModel);
					}
				}
				// Runs after the record is stored, so the download-list row can read its title,
				// state and due date from Realm.
				UpdateFindingsDownloadList(internalID);
				completion(detailResponse, null); // nothing to notify in call back
			}
			else
			{
				completion(null, null);// nothing to notify in call back
			}
		}
		
		/// <summary>
		/// Makes sure a findings record appears in the downloaded findings list. An existing row
		/// gets fresh status values; otherwise a new row is built from the stored detail. An id of
		/// 0 is ignored.
		/// </summary>
		public static void UpdateFindingsDownloadList(int recordId)
		{
			if (recordId == 0)
			{
				return;
			}

			try
			{
				// The downloaded list is a single Realm object stored under a fixed tag; it is
				// created and stored the first time it is needed.
				var findingDownloadedList = RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));
				if (findingDownloadedList == null)
				{
					findingDownloadedList = new FindingsListDownloaded();
					findingDownloadedList.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList);

					RealmManager.Add<FindingsListDownloaded>(findingDownloadedList);
				}
				// Rows are matched by Id as a string, so record 42 matches the row whose Id is
				// "42".
				var alreadyExist = findingDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());
				if (alreadyExist != null)
				{
					var entity = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));
					if (entity != null && entity?.Entity != null && entity?.Entity?.State != null)
					{
						// Status values are copied only when both SuperStatus and DisplayName are
						// non-empty, so a partial state never clears an existing row's values.
						if (!string.IsNullOrEmpty(entity?.Entity?.State?.SuperStatus) && !string.IsNullOrEmpty(entity?.Entity?.State?.DisplayName))
						{
							RealmManager.Update(() =>
							{
								alreadyExist.SuperStatus = entity?.Entity?.State?.SuperStatus;
								alreadyExist.State= entity?.Entity?.State?.DisplayName;
							});

							// this code is written because update the updated status on findings grid
							var obj = RealmManager.GetList<FindingsListResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).ToList();
							// Also updates the row for this record in the current user's cached
							// findings list responses, so the findings grid shows the new status.
							if (obj != null && obj.Count > 0)
							{
								var findingListResponse = obj.Find(x => x.rows.ToList().Find(y => y.Id == recordId.ToString()) != null);
								if(findingListResponse != null)
								{
									var findingListModel = findingListResponse.rows.ToList().Find(x => x.Id == recordId.ToString());
									if(findingListModel != null)
									{
										RealmManager.Update(() =>
										{
											findingListModel.SuperStatus = entity?.Entity?.State?.SuperStatus;
											findingListModel.State = entity?.Entity?.State?.DisplayName;
										});
									}
								}
							}
						}
					}
					return;
				}
				// For a new row, the Id is set first, so the row is added even when the fields
				// below cannot be read.
				var record = new FindingsListModel();
				record.Id = recordId.ToString();

				var entity2 = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

				if (entity2 != null)
				{
					// Scans every body section for a field named "DueDate". If several have a
					// non-empty ValueStr, the last one wins.
					foreach (var elementBody in entity2.Entity.Form.Body)
					{
						foreach (var item in elementBody.Fields)
						{
							if (item.Name == "DueDate" && !string.IsNullOrEmpty(item.Value.ValueStr))
							{
								record.DueDate = item.Value.ValueStr;
							}
						}
					}
				}

				// In its own try block: when the stored detail is missing or has no State,
				// whatever was set before the failure is kept, and the row is still added below.
				try
				{
					record.Title = entity2.Entity.Title;
					record.SuperStatus = entity2.Entity.State.SuperStatus;
					record.State = entity2?.Entity?.State?.DisplayName;
				}
				catch (Exception ex)
				{
				}

				// Adding to the Realm list happens inside a write, which saves the new row.
				RealmManager.Update(() => findingDownloadedList.rows.Add(record));
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Actions counterpart of CreateFindingsAPI, with the same offline, sub type, storage,
		/// last-updated and download-list steps.
		/// </summary>
		async System.Threading.Tasks.Task CreateActionsAPI(Action<object, List<ErrorsModel>> completion)
		{
			if (!CrossConnectivity.Current.IsConnected) // for offline scenario
			{
				completion(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
				return;
			}
			var subTypeKey = RecordSubTypeKey;
			var title = Title;
			var body = DetailResponse.Body.ToList();
			var offlineId = DetailResponse.OfflineInternalId.ToString();
			var allTasks = new List<Task>();
			ActionsDetailResponse obj = null;

			RecordLastUpdatedModel recordLastUpdatedModel = null;

			// Same rule as for findings: a stored offline record with no sub type key chosen is
			// sent from storage, and otherwise the current screen values are sent.
			if (DetailResponse.OfflineInternalId != 0 && subTypeKey == null) // for sub type selection
			{
				allTasks.Add(Task.Run(() =>
				{
					obj = CallActionsCreateAPI(offlineId);
				}));
				await Task.WhenAll(allTasks);
			}
			else
			{
				allTasks.Add(Task.Run(() =>
				{
					obj = CallActionsCreateAPI(subTypeKey, body, Title);
				}));
			}

			// In the offline-record branch, this second wait on the already finished task returns
			// at once.
			await Task.WhenAll(allTasks);

			if (obj == null)
			{
				completion(null, new List<ErrorsModel>() {new ErrorsModel()
					{
						Message = DisplayStrings.Common.ServerConnectionError.Localised()
						}});
				return;
			}
			else if (obj.Errors.Count > 0)
			{
				completion(null, obj.Errors.ToList());
				return;
			}
			else if (obj != null)
			{
				if (obj?.Entity != null)
				{
					RealmManager.Add<ActionsDetailResponse>(obj);
				}
				// A response without an entity gives 0, which skips the last-updated request and
				// the download-list update.
				var internalID = (obj?.Entity?.InternalId).GetValueOrDefault();
				if (internalID != 0)
				{
					allTasks.Add(Task.Run(() =>
					{
						recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalID.ToString());
					}));

					await Task.WhenAll(allTasks);

					if (recordLastUpdatedModel != null)
					{
						AuditCreateViewModel.AddRecordLastupdateToActions(internalID.ToString(), recordLastUpdatedModel);
					}
				}
				// Registers the new action in the downloaded actions list, or refreshes its status
				// if it is already there.
				UpdateActionsDownloadList(internalID);
				completion(obj, null); // nothing to notify in call back
			}
			else
			{
				completion(null, null);// nothing to notify in call back
			}
		}

		/// <summary>
		/// Refreshes the title of an action's row in the downloaded actions list. An id of 0, a
		/// missing list and a missing row are all ignored.
		/// </summary>
		public static void UpdateActionDownloadRecordTitle(int recordId)
		{
			if(recordId == 0)
			{
				return;
			}

			var actionDownloadedList = RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));
			if (actionDownloadedList != null)
			{
				var actionlist = actionDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());
				if (actionlist != null)
				{
					// The offline-created copy is applied first, and a downloaded detail, when
					// present, is applied second. When both exist, the downloaded title is the one
					// kept.
					var offlineRecord = RealmManager.GetObject<ActionCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

					if (offlineRecord != null)
					{
						RealmManager.Update(() => actionlist.Title = offlineRecord.Entity.Title);
					}

					var downloadedRecord = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

					if (downloadedRecord != null)
					{
						RealmManager.Update(() => actionlist.Title = downloadedRecord.Entity.Title);
					}
				}
			}		
		}
		/// <summary>
		/// The same id is passed to both the action and finding title updates, and each one changes
		/// only a row with a matching Id. Any exception is caught here, so a failure never reaches
		/// the caller.
		/// </summary>
		public override void UpdateDownloadRecordTitle()
		{
			try
			{
				var recordId = DetailResponse.InternalId.GetValueOrDefault();
				UpdateActionDownloadRecordTitle(recordId);
				UpdateFindingDownloadRecordTitle(recordId);
			}
			catch
			{ }
		}

		/// <summary>
		/// Findings version of the title refresh, with the same order: offline copy first, then
		/// downloaded detail.
		/// </summary>
		public static void UpdateFindingDownloadRecordTitle(int recordId)
		{
			if(recordId == 0)
			{
				return;
			}

			var findingDownloadedList = RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));
			if (findingDownloadedList != null)
			{
				var findinglist = findingDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());
				if (findinglist != null)
				{
					// When both exist, the downloaded detail's title is applied second and
					// replaces the offline copy's title.
					var offlineRecord = RealmManager.GetObject<FindingCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

					if (offlineRecord != null)
					{
						RealmManager.Update(() => findinglist.Title = offlineRecord.Entity.Title);
					}

					var downloadedRecord = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

					if (downloadedRecord != null)
					{
						RealmManager.Update(() => findinglist.Title = downloadedRecord.Entity.Title);
					}
				}
			}
		}

		/// <summary>
		/// Actions version of the downloaded-list update. An existing row gets fresh status values,
		/// which are also copied to the cached actions grid, and a new row is built with title,
		/// status and due date.
		/// </summary>
		public static void UpdateActionsDownloadList(int recordId)
		{
			if (recordId == 0)
			{
				return;
			}

			try
			{
				var actionDownloadedList = RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));
				if (actionDownloadedList == null)
				{
					actionDownloadedList = new ActionsListDownloaded();
					actionDownloadedList.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList);

					RealmManager.Add<ActionsListDownloaded>(actionDownloadedList);
				}
				// A matching row means this record was downloaded before, so only its status is
				// refreshed before returning.
				var alreadyExist = actionDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());
				if (alreadyExist != null)
				{
					var entity = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));
					if (entity != null && entity?.Entity != null && entity?.Entity?.State != null)
					{
						if (!string.IsNullOrEmpty(entity?.Entity?.State?.SuperStatus) && !string.IsNullOrEmpty(entity?.Entity?.State?.DisplayName))
						{
							RealmManager.Update(() =>
							{
								alreadyExist.SuperStatus = entity?.Entity?.State?.SuperStatus;
								alreadyExist.State = entity?.Entity?.State?.DisplayName;
							});

							// this code is written because update the updated status on actions grid
							var obj = RealmManager.GetList<ActionsListResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).ToList();
							if (obj != null && obj.Count > 0)
							{
								var actionListResponse = obj.Find(x => x.rows.ToList().Find(y => y.Id == recordId.ToString()) != null);
								if (actionListResponse != null)
								{
									var actionListModel = actionListResponse.rows.ToList().Find(x => x.Id == recordId.ToString());
									if (actionListModel != null)
									{
										RealmManager.Update(() =>
										{
											actionListModel.SuperStatus = entity?.Entity?.State?.SuperStatus;
											actionListModel.State = entity?.Entity?.State?.DisplayName;
										});
									}
								}
							}
						}
					}
					return;
				}
				// For a new row, the Id is set first, so the row is added even when the stored
				// detail is missing and the fields below cannot be read.
				var record = new ActionsListModel();
				record.Id = recordId.ToString();

				var entity2 = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

				if (entity2 != null)
				{
					foreach (var elementBody in entity2.Entity.Form.Body)
					{
						foreach (var item in elementBody.Fields)
						{
							if (item.Name == "DueDate" && !string.IsNullOrEmpty(item.Value.ValueStr))
							{
								record.DueDate = item.Value.ValueStr;
							}
						}
					}
				}

				try
				{
					record.Title = entity2.Entity.Title;
					record.SuperStatus = entity2.Entity.State.SuperStatus;
					record.State = entity2?.Entity?.State?.DisplayName;
				}
				catch (Exception ex)
				{
				}

				RealmManager.Update(() => actionDownloadedList.rows.Add(record));
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Sends the given body and title to the findings create endpoint for the current user and
		/// sub type key, and returns the parsed response, or null when anything throws.
		/// </summary>
		private FindingsDetailResponse CallFindingsCreateAPI(string subTypeKey, List<DetailSectionModel> body, string title)
		{
			// Every create request sends the session's access token, the customer licence id and a
			// "Platform" header of "Web".
			var additionalHeaders = new Dictionary<string, string>
			{
				{"Authorization", SharedAppManager.Instance.AccessToken},
				{"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
				{"Platform", "Web" }
			};

			try
			{
				// The body sections are converted to save fields, and Title is added as one more
				// field named "Title", so the server receives the title with the other values.
				var postData = ConvertDetailSectionToRecordSaveFields(body);
				var saveTitleFields = new RecordSaveFields();
				saveTitleFields.Name = "Title";
				saveTitleFields.Value = new AuditDatafieldValues(title);
				postData.Add(saveTitleFields);

				// The URL is the base URL followed by FindingCreateUrl, formatted with the
				// username and the sub type key in that order.
				var requestParams = new AlteRix.Services.RequestParams
				{
					Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.FindingCreateUrl, SharedAppManager.Instance.UserName, subTypeKey),
					AdditionalHeaders = additionalHeaders,
					Method = AlteRix.Services.eHttpMethod.POST,
					ContentType = AlteRix.Services.eContentType.JSON,
					PostData = postData
				};

				// A failed or empty response leaves obj null or without an entity, and the tagging
				// below is skipped.
				var obj = AlteRix.Services.RequestHelper.GetResponse<FindingsDetailResponse>(requestParams);
				if (obj != null && obj.Entity != null)
				{
					// The tag and username are what later GetObject and GetList lookups match on,
					// so without them the stored record would not be found by its new InternalId.
					obj.Tag = SharedAppManager.Instance.GetDatabaseTag(obj.Entity.InternalId.GetValueOrDefault());
					obj.Username = SharedAppManager.Instance.UserName;
				}

				return obj;
			}
			catch (Exception)
			{

			}
			return null;
		}

		/// <summary>
		/// Resends a finding saved offline. Its body, title and sub type key are all read from the
		/// FindingCreateResponse stored under the offline id's tag.
		/// </summary>
		private FindingsDetailResponse CallFindingsCreateAPI(string offlineId)
		{
			var additionalHeaders = new Dictionary<string, string>
			{
				{"Authorization", SharedAppManager.Instance.AccessToken},
				{"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
				{"Platform", "Web" }
			};

			try
			{
				// If no offline record is stored under this tag, reading record.Entity throws, the
				// catch below runs, and null is returned, which the caller shows as a server
				// connection error.
				var record = RealmManager.GetObject<FindingCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(offlineId));
				var postData = ConvertDetailSectionToRecordSaveFields(record.Entity.Body.ToList());
				var saveTitleFields = new RecordSaveFields();
				saveTitleFields.Name = "Title";
				saveTitleFields.Value = new AuditDatafieldValues(record.Entity.Title);
				postData.Add(saveTitleFields);

				var requestParams = new AlteRix.Services.RequestParams
				{
					Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.FindingCreateUrl, SharedAppManager.Instance.UserName, record.SubTypeKey),
					AdditionalHeaders = additionalHeaders,
					Method = AlteRix.Services.eHttpMethod.POST,
					ContentType = AlteRix.Services.eContentType.JSON,
					PostData = postData
				};

				var obj = AlteRix.Services.RequestHelper.GetResponse<FindingsDetailResponse>(requestParams);
				if (obj != null && obj.Entity != null)
				{
					obj.Tag = SharedAppManager.Instance.GetDatabaseTag(obj.Entity.InternalId.GetValueOrDefault());
					obj.Username = SharedAppManager.Instance.UserName;
				}

				return obj;
			}
			catch (Exception)
			{

			}
			return null;
		}

		/// <summary>
		/// Actions version of the offline resend. It posts to ActionCreateUrl with the stored
		/// record's sub type key.
		/// </summary>
		private ActionsDetailResponse CallActionsCreateAPI(string offlineId)
		{
			var additionalHeaders = new Dictionary<string, string>
			{
				{"Authorization", SharedAppManager.Instance.AccessToken},
				{"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
				{"Platform", "Web" }
			};

			try
			{
				var record = RealmManager.GetObject<ActionCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(offlineId));
				var postData = ConvertDetailSectionToRecordSaveFields(record.Entity.Body.ToList());
				var saveTitleFields = new RecordSaveFields();
				saveTitleFields.Name = "Title";
				saveTitleFields.Value = new AuditDatafieldValues(record.Entity.Title);
				postData.Add(saveTitleFields);

				var requestParams = new AlteRix.Services.RequestParams
				{
					Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionCreateUrl, SharedAppManager.Instance.UserName, record.SubTypeKey),
					AdditionalHeaders = additionalHeaders,
					Method = AlteRix.Services.eHttpMethod.POST,
					ContentType = AlteRix.Services.eContentType.JSON,
					PostData = postData
				};

				var obj = AlteRix.Services.RequestHelper.GetResponse<ActionsDetailResponse>(requestParams);
				if (obj != null && obj.Entity != null)
				{
					obj.Tag = SharedAppManager.Instance.GetDatabaseTag(obj.Entity.InternalId.GetValueOrDefault());
					obj.Username = SharedAppManager.Instance.UserName;
				}

				return obj;
			}
			catch (Exception)
			{

			}
			return null;
		}

		/// <summary>
		/// Actions version of the create call that uses the screen's current body, title and sub
		/// type key.
		/// </summary>
		private ActionsDetailResponse CallActionsCreateAPI(string subTypeKey, List<DetailSectionModel> body, string title)
		{
			var additionalHeaders = new Dictionary<string, string>
			{
				{"Authorization", SharedAppManager.Instance.AccessToken},
				{"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
				{"Platform", "Web" }
			};

			try
			{
				var postData = ConvertDetailSectionToRecordSaveFields(body);
				var saveTitleFields = new RecordSaveFields();
				saveTitleFields.Name = "Title";
				saveTitleFields.Value = new AuditDatafieldValues(title);
				postData.Add(saveTitleFields);

				var requestParams = new AlteRix.Services.RequestParams
				{
					Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionCreateUrl, SharedAppManager.Instance.UserName, subTypeKey),
					AdditionalHeaders = additionalHeaders,
					Method = AlteRix.Services.eHttpMethod.POST,
					ContentType = AlteRix.Services.eContentType.JSON,
					PostData = postData
				};

				var obj = AlteRix.Services.RequestHelper.GetResponse<ActionsDetailResponse>(requestParams);
				if (obj != null && obj.Entity != null)
				{
					obj.Tag = SharedAppManager.Instance.GetDatabaseTag(obj.Entity.InternalId.GetValueOrDefault());
					obj.Username = SharedAppManager.Instance.UserName;
				}

				return obj;
			}
			catch (Exception)
			{

			}
			return null;
		}

		/// <summary>
		/// Saves the current finding through FindingNetworkModel. The callback updates the screen
		/// and reports at most one error.
		/// </summary>
		async private System.Threading.Tasks.Task SaveFindingsAPI(Action<List<ErrorsModel>> completion)
		{
			// A returned entity becomes DetailResponse, and the data source is rebuilt before any
			// error is reported, so the screen shows the latest data.
			await FindingNetworkModel.SaveFindingsAPI(DetailResponse.InternalId.GetValueOrDefault(), (FindingsDetailResponse obj, List<ErrorsModel> errorModel) =>
			  {
				  if (obj?.Entity != null)
				  {
					  DetailResponse = obj.Entity;
					  CreateDatasource();
				  }
				  // A non-empty Message on the response is reported with the code "Refresh
				  // TableView". Otherwise only the first server error's message is passed on. When
				  // neither case applies, completion is not called from this callback.
				  if (obj != null && !string.IsNullOrEmpty(obj.Message)) // condition when internal id is wrong
				  {
					  completion(new List<ErrorsModel>(){new ErrorsModel(){
							  Code = "Refresh TableView",
							  Message = obj.Message}});
				  }
				  else if (errorModel != null && errorModel.Count > 0)
				  {
					  completion(new List<ErrorsModel>(){new ErrorsModel(){
							  Code = "",
							  Message = errorModel[0].Message}});
				  }
			  });
		}

		/// <summary>
		/// Reloads the current finding through FindingNetworkModel, with the same entity and
		/// message handling as the save above.
		/// </summary>
		async private System.Threading.Tasks.Task RefreshFindingsRefrencesAPI(Action<List<ErrorsModel>> completion)
		{
			await FindingNetworkModel.RefreshReferencesAPI(DetailResponse.InternalId.GetValueOrDefault(), (FindingsDetailResponse obj, List<ErrorsModel> errorModel) =>
			{
				if (obj?.Entity != null)
				{
					DetailResponse = obj.Entity;
					CreateDatasource();
				}
				if (obj != null && !string.IsNullOrEmpty(obj.Message)) // condition when internal id is wrong
				{
					completion(new List<ErrorsModel>(){new ErrorsModel()
						{
							Code = "Refresh TableView",
							Message = obj.Message
						}});
				}
				else if (errorModel != null && errorModel.Count > 0)
				{
					// A no-content error list is passed through unchanged so the caller can tell
					// it apart. Other errors are reduced to the first message with an empty code.
					if(ErrorModel_Extension.IsNoContentError(errorModel))
					{
						completion(errorModel);
						return;
					}
					else
					{
						completion(new List<ErrorsModel>(){new ErrorsModel()
						{
							Code = "",
							Message = errorModel[0].Message
						}});
					}
					
				}
			});
			// Runs once the refresh call has finished, signalling completion with null.
			completion(null);
		}

		/// <summary>
		/// Saves the current action through ActionNetworkModel. An error is reported only when the
		/// first error has a non-empty message, and that report has no Code set.
		/// </summary>
		async private System.Threading.Tasks.Task SaveActionsAPI(Action<List<ErrorsModel>> completion)
		{
			await ActionNetworkModel.SaveActionsAPI(DetailResponse.InternalId.GetValueOrDefault(), (ActionsDetailResponse obj, List<ErrorsModel> errorModel) =>
			  {
				  if (obj?.Entity != null)
				  {
					  DetailResponse = obj.Entity;
					  CreateDatasource();
				  }
				  if (obj != null && !string.IsNullOrEmpty(obj.Message)) // condition when internal id is wrong
				  {
					  completion(new List<ErrorsModel>(){new ErrorsModel()
						  {
							  Code = "Refresh TableView",
							  Message = obj.Message
						  }});
				  }
				  else if (errorModel != null && errorModel.Count > 0 && !string.IsNullOrEmpty(errorModel[0].Message))
				  {
					  completion(new List<ErrorsModel>(){new ErrorsModel()
						  {
							  Message = errorModel[0].Message
						  }});
				  }
			  });
		}

		/// <summary>
		/// Forwards to FindingNetworkModel with the id converted to a string; progress and the
		/// result go to the handler and completion given.
		/// </summary>
		public void GetFindingsDetail(int findingsId, AlteRix.Services.ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
		{
			FindingNetworkModel.GetFindingsDetail(findingsId.ToString(), handler, completion);
		}

		/// <summary>
		/// Forwards to ActionNetworkModel with the id converted to a string, passing the progress
		/// handler and completion through.
		/// </summary>
		public void GetActionsDetail(int actionsId, AlteRix.Services.ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
		{
			ActionNetworkModel.GetActionsDetail(actionsId.ToString(), handler, completion);
		}
	}
}
