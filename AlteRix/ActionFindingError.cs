/*
 * Builds the user-facing error for an action/finding upload from the server response, the item's
 * serialized JSON and a success flag. GetDisplayError numbers the server's error messages. For an
 * "ApplicationError" result it first adds a description line from GetDescriptionMessage. That line
 * comes from UpdateDetails, which finds the saved item again by comparing JSON and fills the three
 * string fields. If the response has no errors, the server message is used, and with no response
 * at all a generic connection error is shown.
 */
using System;
using System.Linq;
using AlteRix.Services;
using Newtonsoft.Json;

namespace AlteRix
{
	public class ActionFindingError
	{
		public ActionFindingResponseModel actionFindingResponseModel;
		public bool isSuccess;
		/// <summary>
		/// Compact JSON of the item that was sent. It is matched against saved items serialized the
		/// same way, so any formatting difference means no match.
		/// </summary>
		public string dataStr;
		int auditID;

		/// <summary>
		/// Filled by UpdateDetails just before GetDescriptionMessage formats them; otherwise empty.
		/// </summary>
		string QuestionNumber = "";
		string RecordTitle = "";
		string RecordType = "";

		public ActionFindingError(int auditID, ActionFindingResponseModel actionFindingResponseModel, string dataStr, bool isSuccess)
		{
			this.auditID = auditID;
			this.isSuccess = isSuccess;
			this.dataStr = dataStr;
			this.actionFindingResponseModel = actionFindingResponseModel;

			GetActionFinding();
		}

		ActionFinding GetActionFinding()
		{
			try
			{
				//fetch locally saved actions and findings
				ActionFindingList actionFindingList = RealmManager.GetObject<ActionFindingList>(GetActionFindingTagWithAuditID(auditID));

				if (actionFindingList == null || actionFindingList?.ActionFindings?.Count <= 0)
				{
					return null;
				}

				foreach (ActionFinding finding in actionFindingList.ActionFindings)
				{
					// Uses Formatting.None to match how the upload serializes the item before
					// sending, so equal items give identical strings.
					var detailFindingStr = JsonConvert.SerializeObject(finding.DetailActionFinding,Newtonsoft.Json.Formatting.None);
					if (detailFindingStr == dataStr)
					{
						return finding;
					}
				}
			}
			catch
			{
				return null;
			}
			return null;
		}

		private static string GetActionFindingTagWithAuditID(int auditID)
		{
			// Builds the same key the upload manager uses: a shared prefix plus the audit's
			// database tag.
			return Constants.LocallySavedActionFindingTag + SharedAppManager.Instance.GetDatabaseTag(auditID);
		}

		//Use this only to display error
		//Do not make API calls from inside of this method
		public string GetDisplayError()
		{
			if (actionFindingResponseModel != null && actionFindingResponseModel.Errors.Count > 0)
			{
				string message = "";

				if (actionFindingResponseModel.ResultType == "ApplicationError")
				{
					message += GetDescriptionMessage();
					message += "\n";
				}

				for (int m = 0; m < actionFindingResponseModel.Errors.Count; m++)
				{
					// With two errors this gives "1. first\n2. second"; the newline is skipped
					// after the last entry.
					message += (m + 1) + ". " + actionFindingResponseModel.Errors[m].Message?.Localised();
					if (m < actionFindingResponseModel.Errors.Count - 1)
					{
						message += "\n";
					}
				}
				return message;
			}
			//here we set a message given by API,otherwise a common error message
			else if (actionFindingResponseModel != null && !string.IsNullOrEmpty(actionFindingResponseModel.Message))
			{
				string message = "";
				message = actionFindingResponseModel.Message;
				return message;
			}

			return DisplayStrings.Common.ServerConnectionError.Localised();
		}

		public string GetErrorTitle()
		{
			return DisplayStrings.Common.Error.Localised();
		}

		void UpdateDetails()
		{
			var actionFinding = GetActionFinding();
			
			//get question number
			if ((actionFinding?.DetailActionFinding?.QuestionId ?? 0) == 0)
			{
				QuestionNumber = "";
			}
			else
			{
				string displayTitle = "";
				try
				{
					//get display title
					var localAudit = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(auditID));
					if (localAudit != null && localAudit?.AuditModel != null)
					{
						foreach (var section in localAudit?.AuditModel.Protocol.Elements)
						{
							foreach (var group in section.Elements)
							{
								if (group.InternalId == actionFinding?.DetailActionFinding.QuestionId)
								{
									var arr = group.DisplayTitle.Split(' ');
									// Keeps the first two space-separated words, e.g. "Question 3
									// Fire exits" becomes "Question 3". A one-word title throws,
									// and the catch leaves displayTitle empty.
									displayTitle = arr[0] + " " + arr[1];
									break;
								}
							}
						}
					}
				}
				catch (Exception)
				{

				}
				QuestionNumber = displayTitle;
			}

			//find Type of record
			try
			{
				// A missing record falls to the finding label.
				RecordType = actionFinding != null && actionFinding.RecordTypeEnum == ActionFindingType.Action ? DisplayStrings.AllActionFindings.ActionDetails.Localised() : DisplayStrings.AllActionFindings.FindingDetails.Localised();
			}
			catch (Exception)
			{
				RecordType = "";
			}

			//find Title
			try
			{
				// A missing title field leaves dataField null, so the next line throws and the
				// catch sets the title to empty.
				var dataField = actionFinding?.DetailActionFinding?.DataFields.ToList().Find(x => x.FieldName == DatafieldName.Title);
				RecordTitle = dataField.Value.ValueStr;
			}
			catch (Exception)
			{
				RecordTitle = "";
			}
		}


		string GetDescriptionMessage()
		{
			try
			{
				UpdateDetails();
				// With a number, the first placeholder gets "number type"; without one, it gets
				// only the type.
				if (!string.IsNullOrEmpty(QuestionNumber))
					return string.Format(DisplayStrings.Audit.AuditActionFindingError.Localised(), QuestionNumber + " " + RecordType, RecordTitle);
				else
					return string.Format(DisplayStrings.Audit.AuditActionFindingError.Localised(), RecordType ?? "", RecordTitle);
			}
			catch (Exception)
			{

				// Any failure gives an empty description, so an application error message then
				// starts with a bare newline.
				return "";
			}
		}
	}
}
