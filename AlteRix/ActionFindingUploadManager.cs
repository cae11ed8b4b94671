using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using AlteRix.Services;

namespace AlteRix
{
	/// <summary>
	/// Static helpers that keep unsent actions and findings per audit in one stored
	/// ActionFindingList, found by an audit-based tag, and post them to the server later. Nothing
	/// is held on the instance.
	/// </summary>
	public class ActionFindingUploadManager
	{
		public ActionFindingUploadManager()
		{
		}

		#region saving actiona and findings
		/// <summary>
		/// Saves Action or Finding (depending on the 'type' parameter) to Database
		/// </summary>
		/// <param name="actionFinding">ActionFinding object</param>
		/// <param name="type">Action or Findings</param>
		public static void SaveActionFindingLocally(int auditID, AuditDetailActionFinding actionFinding, ActionFindingType type)
		{
			//Add to list
			ActionFinding localActionFinding = new ActionFinding {DetailActionFinding = actionFinding,RecordTypeEnum = type};

			// The list is created on the first save for an audit, so later saves and uploads for
			// that audit share one stored record.
			var list = GetLocalListForAuditID(auditID);
			if (list == null)
			{
				list = CreateListInDatabase(auditID);
			}
			// The item is appended inside RealmManager.Update, like every other change to stored
			// objects in this file.
			RealmManager.Update(() => list.ActionFindings.Add(localActionFinding));
		}
		#endregion

		#region Uploading Action and Findings
		/// <summary>
		/// Checks Actions and Findings stored in saved objects
		/// and uploads after iterating on each items
		/// </summary>
		/// <param name="auditID">Audit id of the audit whose actions and findings are to be uploaded</param>
		public static void UploadLocalActionFinding(int auditID, Action<ActionFindingError> completion)
		{
			// Posts the stored items one at a time and blocks on each response. Items that succeed
			// are removed from the stored list; items that fail stay for the next call. Completion
			// runs once on every path that returns normally.
			var list = GetLocalListForAuditID(auditID);
			// With no stored list, or an empty one, nothing is posted and completion still runs
			// with its last argument true.
			if (list == null || list.ActionFindings?.Count <= 0)
			{
				completion.Invoke(new ActionFindingError(auditID, null, null, true));
				return;
			}

			var itemsSyncedWithServer = new List<ActionFinding>();
			var responseErrorList = new List<ActionFindingError>();

			foreach (ActionFinding item in list.ActionFindings)
			{
				ActionFindingType type = item.RecordTypeEnum;
				var path = GetAPIPath(type);

				// Formatting.None keeps the body on one line. The same string is kept with a
				// failure so the failed body can be reported.
				var serializedData = JsonConvert.SerializeObject(item.DetailActionFinding, Newtonsoft.Json.Formatting.None);

				// obj is null when the request threw, since CallCreateActionFindingApi catches
				// every exception and returns null.
				var obj = CreateTask(serializedData, path);

				// An item counts as synced only when a response arrived and its Errors list is
				// empty. Anything else is left in the stored list.
				if (obj != null && obj.Errors.Count <= 0)
				{
					//Send Media Attachments
					InsertNewActionFinding(obj, path, auditID);
					// Attachments are queued with the QuestionId and InternalId returned by the
					// server, so they link to the record just created. Each id falls back to 0
					// when the response has no detail model.
					foreach (var attachment in item.DetailActionFinding.MediaAttachment)
					{
						AuditDetailAttachments media = new AuditDetailAttachments(attachment);
						MediaParentType parentType = GetMediaParentType(type);
						MediaUploadManager.SaveLocally(	auditID, 
														obj?.GetDetailModel()?.QuestionId ?? 0, 
														obj?.GetDetailModel()?.InternalId ?? 0, 
														media, 
														parentType);
					}

					// Actions nested in the item are stored as separate Action records whose
					// ParentId is the new record's InternalId. They are uploaded through this
					// stored list, not posted here.
					foreach (var action in item.DetailActionFinding.Actions)
					{
						AuditDetailActionFinding action1 = new AuditDetailActionFinding(action);
						AuditDetailActionFinding action2 = action1;
						action2.ParentId = obj?.GetDetailModel()?.InternalId ?? 0;
						SaveActionFindingLocally(auditID, action1, ActionFindingType.Action);
					}
					//Add to success list
					itemsSyncedWithServer.Add(item);
				}
				else
				{
					//Add to fail list
					responseErrorList.Add(new ActionFindingError(auditID, obj, serializedData, false));
				}
			}

			//Delete all successful actions;
			foreach (ActionFinding item in itemsSyncedWithServer)
			{
				// Removal waits until the loop has finished, because removing from the collection
				// while it is being enumerated would break the enumeration.
				RealmManager.Update(() => list.ActionFindings.Remove(item));
			}

			// Only the first failure's response and body are passed on. The last argument is true
			// when nothing is left in the stored list.
			if (responseErrorList.Count > 0)
			{
				completion.Invoke(new ActionFindingError(auditID, responseErrorList[0].actionFindingResponseModel, responseErrorList[0].dataStr, list?.ActionFindings?.Count <= 0));
			}
			else
			{
				completion.Invoke(new ActionFindingError(auditID, null, null, list?.ActionFindings?.Count <= 0));
			}
		}

		/// <summary>
		/// Copies a newly created record into the cached audit detail so it shows without a new
		/// pull. Does nothing when path is empty, obj is null or no cached audit exists.
		/// </summary>
		static void InsertNewActionFinding(ActionFindingResponseModel obj, string path, int auditID)
		{
			if (string.IsNullOrEmpty(path) || obj == null)
				return;

			//Get AuditModel from database
			var localAudit = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(auditID));
			var responseModel = localAudit?.AuditModel;
			if (responseModel == null)
				return;

			// The record type comes from the API path text: any path containing "action", in any
			// case, is treated as an Action.
			ActionFindingType contentType = path.ToLower().Contains("action") ? ActionFindingType.Action : ActionFindingType.Finding;

			switch (contentType)
			{
				case ActionFindingType.Action:

					//Get new Action and also get parent Finding if this got added using Finding Actions page
					var filteredParentFindingList = responseModel?.Findings?.Where(item => 
					{
						// Matches findings whose InternalId equals the new action's ParentId. A
						// ParentId of 0 means the action belongs directly to the audit.
						return item.InternalId == obj.GetDetailModel().ParentId;
					}).ToList();

					//If this is an action that was added using finding actions page then update finding actions
					if (obj.GetDetailModel().ParentId != 0 && filteredParentFindingList != null && filteredParentFindingList.Count > 0)
					{
						// An action created from a finding's actions page is added under that
						// finding instead of to the audit's Actions.
						var firstFinding = filteredParentFindingList.FirstOrDefault();
						RealmManager.Update(() => firstFinding?.Actions?.Add(obj.GetDetailModel()));
					}
					else
					{
						// A cached action with the same InternalId is replaced rather than
						// duplicated. A cached entry whose InternalId is 0 is never removed.
						var removeDuplicateItem = responseModel.Actions.ToList().Find(x => x.InternalId == obj.GetDetailModel().InternalId);
						//Here we remove old matching action from cache so that there will be no duplicates of actions.
						//We get duplicate actions as we get all actions in pull dataset and create new pulled actions from server in cache,but we can't delete in pull dataset as actions added in different device by different region manager can be deleted if deleted in server.
						//We have to check if this is an old action by checking if contains any data in this local action data where S03_N=0,because when any action is deleted in DB its parent id gets set to 0 which is considered as newly added action.If S03_N=0 then we know this action is not from server by getting action list from AuditDetail Response
						if (removeDuplicateItem != null && removeDuplicateItem.InternalId != 0)
						{
							RealmManager.Update(() => responseModel.Actions.Remove(removeDuplicateItem));
						}
						RealmManager.Update(() => responseModel.Actions.Add(obj.GetDetailModel()));
					}

					break;

				case ActionFindingType.Finding:

					// Same rule as for actions: a cached finding with the same non-zero InternalId
					// is removed before the new one is added.
					var removeDuplicateItem2 = responseModel.Findings.ToList().Find(x => x.InternalId == obj.GetDetailModel().InternalId);
					//Here we remove old matching finding from cache so that there will be no duplicates of findings.
					//We get duplicate findings as we get all findings in pull dataset and create new pulled findings from server in cache,but we can't delete in pull dataset as findings added in different device by different region manager can be deleted if deleted in server.
					//We have to check if this is an old finding by checking if contains any data in this local finding data where S03_N=0,because when any finding is deleted in DB its parent id gets set to 0 which is considered as newly added finding.If S03_N=0 then we know this finding is not from server by getting finding list from AuditDetail Response
					if (removeDuplicateItem2 != null && removeDuplicateItem2.InternalId != 0)
					{
						RealmManager.Update(() => responseModel.Findings.Remove(removeDuplicateItem2));
					}
					RealmManager.Update(() => responseModel.Findings.Add(obj.GetDetailModel()));
					
					break;
			}
		}
		#endregion

		#region deleting action finding
		/// <summary>
		/// Deletes stored actionFinding with audit tag
		/// </summary>
		/// <param name="auditTag">AuditTag</param>
		public static void DeleteDataWithAuditTag(string auditTag)
		{
			// Nothing is deleted when no list is stored under this tag.
			var list = GetLocalListForAuditID(auditTag);
			if (list == null)
			{
				return;
			}

			// These string overloads reach the record created by SaveActionFindingLocally only
			// when GetDatabaseTag gives the same text for the audit id as a number and as a
			// string.
			var tag = GetActionFindingTagWithAuditID(auditTag);
			RealmManager.DeleteObject<ActionFindingList>(tag);
		}
		#endregion

		#region media upload
		/// <summary>
		/// Any type other than Action or Finding maps to Audit.
		/// </summary>
		public static MediaParentType GetMediaParentType(ActionFindingType contentType)
		{
			MediaParentType result;
			switch (contentType)
			{
				case ActionFindingType.Action:
					result = MediaParentType.Action;
					break;
				case ActionFindingType.Finding:
					result = MediaParentType.Finding;
					break;
				default:
					result = MediaParentType.Audit;
					break;
			}
			return result;
		}
		#endregion

		#region counting and getting saved object
		/// <summary>
		/// Returns saved objects for given audit having actiontype as type(Action/Findings)
		/// </summary>
		/// <param name="type">Action/Findings</param>
		/// <param name="auditID">Audit id whose saved objects are returned</param>
		/// <param name="questionID">Question id to filter by, 0 for all</param>
		/// <returns>Saved objects</returns>
		public static List<AuditDetailActionFinding> GetSavedObjects(ActionFindingType type, int auditID, int questionID = 0)
		{
			//Fetch locally saved actions and findings
			var localSavedAuditDetail = GetLocalListForAuditID(auditID);
			// Returns null, not an empty list, when nothing is stored for the audit.
			// GetSavedObjectCount turns that into 0.
			if (localSavedAuditDetail == null)
			{
				return null;
			}

			var result = new List<AuditDetailActionFinding>();

			List<ActionFinding> list = new List<ActionFinding>();
			// With no question filter, Action results keep only items whose ParentId equals the
			// audit id. UploadLocalActionFinding stores actions nested under a finding with that
			// finding's InternalId as ParentId, so those are left out.
			if (type == ActionFindingType.Action && questionID == 0)
			{
				 list = localSavedAuditDetail.ActionFindings.Where(item => { return item.RecordTypeEnum == type && item.DetailActionFinding.ParentId == auditID; }).ToList();
			}
			else
			{
				 list = localSavedAuditDetail.ActionFindings.Where(item => { return item.RecordTypeEnum == type; }).ToList();
			}

			foreach (ActionFinding item in list)
			{
				result.Add(item.DetailActionFinding);
			}

			// A non-zero questionID keeps only items with that QuestionId. For Actions, the
			// ParentId test above is then not applied.
			if (questionID == 0)
			{
				return result;
			}
			else
			{
				//Select item based on question id of the action/findings
				return result.Where(item => { return item.QuestionId == questionID; }).ToList();
			}
		}

		/// <summary>
		/// Returns no of saved objects for given audit having actiontype as type(Action/Findings)
		/// </summary>
		/// <param name="type">Action/Findings</param>
		/// <param name="auditID">Audit id whose saved objects are counted</param>
		/// <param name="questionID">Question id to filter by, 0 for all</param>
		/// <returns>No of objects saved</returns>
		public static int GetSavedObjectCount(ActionFindingType type, int auditID, int questionID = 0)
		{
			var savedObjects = GetSavedObjects(type,auditID, questionID);
			if (savedObjects != null)
			{
				return savedObjects.Count;
			}
			return 0;
		}
		#endregion

		#region creating action finding task
		/// <summary>
		/// Runs the request on a pool task and blocks the caller in WaitAll until it ends, so
		/// uploads stay sequential.
		/// </summary>
		static ActionFindingResponseModel CreateTask(string sData, string path)
		{
			var tasks = new List<Task>();

			ActionFindingResponseModel obj = null;

			tasks.Add(Task.Factory.StartNew(() => {
				// obj is written inside the lambda. WaitAll returning ensures the write has
				// finished before obj is read.
				obj = CallCreateActionFindingApi(sData, path);
			}));

			Task.WaitAll(tasks.ToArray());

			return obj;
		}

		public static ActionFindingResponseModel CallCreateActionFindingApi(string serializedData, string path)
		{
			// path is a format string whose {0} is filled with the user name. Any exception gives
			// null, which the upload loop records as a failed item.
			try
			{
				Dictionary<string, string> headers = new Dictionary<string, string>() {
					{ "Authorization", SharedAppManager.Instance.AccessToken },
					{ "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
					{ "Platform", "Mobile" }
				};
				var obj = RequestHelper.GetResponse<ActionFindingResponseModel>(new RequestParams()
				{
					Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(path, SharedAppManager.Instance.UserName),
					AdditionalHeaders = headers,
					Method = eHttpMethod.POST,
					ContentType = eContentType.JSON,
					PostData = serializedData
				});
				return obj;
			}

			catch (Exception)
			{}
			return null;
		}

		/// <summary>
		/// Types other than Action and Finding give an empty path.
		/// </summary>
		public static string GetAPIPath(ActionFindingType type)
		{
			switch (type)
			{
				case ActionFindingType.Action:
					return AppAPI.CreateAction;
				case ActionFindingType.Finding:
					return AppAPI.CreateFinding;
				default:
					break;
			}
			return "";
		}
		#endregion

		#region Object Creation
		/// <summary>
		/// Returns null when nothing is stored under the tag built from this audit id.
		/// </summary>
		public static ActionFindingList GetLocalListForAuditID(int auditID)
		{
			var obj = RealmManager.GetObject<ActionFindingList>(GetActionFindingTagWithAuditID(auditID));
			return obj;
		}

		public static ActionFindingList GetLocalListForAuditID(string auditID)
		{
			var obj = RealmManager.GetObject<ActionFindingList>(GetActionFindingTagWithAuditID(auditID));
			return obj;
		}

		/// <summary>
		/// The list is stored before it is returned, so later lookups by tag find it.
		/// </summary>
		private static ActionFindingList CreateListInDatabase(int auditID)
		{
			var obj = new ActionFindingList { Tag = GetActionFindingTagWithAuditID(auditID) };
			RealmManager.Add<ActionFindingList>(obj);
			return obj;
		}

		public static string GetActionFindingTagWithAuditID(int auditID)
		{
			return Constants.LocallySavedActionFindingTag + SharedAppManager.Instance.GetDatabaseTag(auditID);
		}

		public static string GetActionFindingTagWithAuditID(string auditID)
		{
			return Constants.LocallySavedActionFindingTag + SharedAppManager.Instance.GetDatabaseTag(auditID);
		}
		#endregion
	}
}
