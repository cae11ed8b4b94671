/*
 * Supplies the rows and actions of an audit preview screen for one loaded AuditDetailResponse. The
 * constructor builds Datasource once: an answered-questions row, then count rows for findings,
 * actions and media. Each count merges server items with ones saved locally for the same internal
 * id. Summary strings come from the audit's data fields through GetFieldValue. State changes,
 * submission and last-update lookups check connectivity, run the blocking request inside
 * Task.Factory.StartNew, and report only through completion callbacks, because the methods are
 * async void. GoToQuestions must be assigned before NavigateToQuestionsPage is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime;
using AlteRix.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace AlteRix
{
    /// <summary>
    /// Row showing a localised label plus a count; Text chooses the label from PreviewType.
    /// </summary>
    public class AuditPreviewActionsCellViewModel
    {
        #region Properties
        /// <summary>
        /// Fixed at construction, so the row keeps its value even if the underlying lists change
        /// later.
        /// </summary>
        int Count;
        public string CountText
        {
            get
            {
                // The leading space adds to the separator in Text, so a count of 3 gives the label
                // followed by two spaces and "3".
                return string.Format(" {0}", Count.ToString());
            }
        }
        public AuditPreviewCell PreviewType;
        
        public string Text
        {
            get
            {
                switch (PreviewType)
                {
                    case AuditPreviewCell.Finding:
                        return DisplayStrings.Audit.Findings.Localised() + " " + CountText;
                    case AuditPreviewCell.Action:
                        return DisplayStrings.Audit.Actions.Localised() + " " + CountText;
                    case AuditPreviewCell.MediaAttachment:
                        return DisplayStrings.MediaAttachments.Title.Localised() + " " + CountText;
                    default:
                        // Any PreviewType other than the three handled values gives null text.
                        return null;
                }
            }
        }


        #endregion
        public AuditPreviewActionsCellViewModel(int count, AuditPreviewCell previewType)
        {
            Count = count;
            PreviewType = previewType;
        }
    }
    /// <summary>
    /// Row that reads the progress calculator on every access rather than caching numbers.
    /// </summary>
    public class AuditPreviewAnsweredCellViewModel
    {
        #region Properties
        ProgressCalculator ProgressCalc;
        public string NumberOfQuestionsAnsered
        {
            get
            {
                return ProgressCalc.AnsweredQuestion.ToString();
            }
        }
        public int TotalQuestions
        {
            get
            {
                return ProgressCalc.TotalQuestions;
            }
        }
        public string Text
        {
            get
            {
                // With 5 of 12 questions answered this yields the localised label, a space, then
                // "5/12".
                return string.Format("{0} {1}/{2}", DisplayStrings.Audit.QuestionsAnswered.Localised(), NumberOfQuestionsAnsered, TotalQuestions);
            }
        }
        #endregion
        public AuditPreviewAnsweredCellViewModel(ProgressCalculator progresCalc)
        {
            ProgressCalc = progresCalc;
        }
    }

    public class AuditPreviewViewModel
    {
        /// <summary>
        /// Title for the choose-action dialog, filled by UpdateChooseActiontitle or lazily by
        /// GetChooseActionViewModel.
        /// </summary>
        private string chooseActionTitle;

        #region Delegates
        public delegate void ServiceError(string message);
        public delegate void NavigateToQuestions(AuditQuestionsViewModel vm);
        #endregion

        public event ServiceError ServiceErrorOccured;

        #region Properties
        private const int NonSectionItemsInDatasourceCount = 3;
        /// <summary>
        /// Holds the last instance returned by GetChooseActionViewModel so UpdateChooseActiontitle
        /// can retitle it while it is shown.
        /// </summary>
        private ChooseActionViewModel chooseActionViewModel = null;
        readonly Conditional ConditionalObj;

        /// <summary>
        /// Invoked by NavigateToQuestionsPage with a read-only questions view model.
        /// </summary>
        public NavigateToQuestions GoToQuestions;

        public AuditDetailResponse DetailResponse;

        public string AuditName
        {
            get
            {
                if (DetailResponse != null)
                {
                    // Value of the Title data field, or null when the response, model, field or
                    // value is missing.
                    return DetailResponse?.AuditModel?.DataFields?.FirstOrDefault(x => x?.FieldName == DatafieldName.Title)
                        ?.Value?.ValueStr;
                }
                else
                    return null;
            }
        }

        public ProgressCalculator ProgressCalc { get; private set; }

        /// <summary>
        /// Falls back to 0 when there is no response or model.
        /// </summary>
        public int VersionItemId => DetailResponse?.AuditModel?.VersionItemId ?? 0;

        public List<FilterOption> SelectedStatusKeywords { get; set; } = new List<FilterOption>();
        public string Title;
        public List<AuditBaseItem> AuditDetailDatasource = new List<AuditBaseItem>();

        /// <summary>
        /// Four rows after construction: the answered row and three count rows.
        /// </summary>
        public int RowCount => Datasource.Count;

        public List<object> Datasource;

        /// <summary>
        /// The fraction is truncated, not rounded: 0.456 becomes 45.6, cast to 45, shown as "45%".
        /// </summary>
        public string CompletedPercentage => string.Format("{0}%", (int)(ProgressCalc.CompletionFraction * 100));
        public float CompletedFraction => ProgressCalc.CompletionFraction;
        #endregion

        public AuditPreviewViewModel(AuditDetailResponse detailResponse, ProgressCalculator progressCalc, List<AuditBaseItem> auditDetailDatasource, Conditional cond)
        {
            DetailResponse = detailResponse;
            ProgressCalc = progressCalc;
            AuditDetailDatasource = auditDetailDatasource;
            ConditionalObj = cond;

            // The answered row comes first and the count rows follow in a fixed order; counts are
            // taken once, here.
            Datasource = new List<object> { new AuditPreviewAnsweredCellViewModel(progressCalc) };
            Datasource.AddRange(new List<object>
            {
                new AuditPreviewActionsCellViewModel(Findings().Count, AuditPreviewCell.Finding) ,
                new AuditPreviewActionsCellViewModel(Actions().Count, AuditPreviewCell.Action),
                new AuditPreviewActionsCellViewModel(MediaList().Count, AuditPreviewCell.MediaAttachment)
            });
        }

        #region Network Api
        /// <summary>
        /// Sends the serialized model as a PUT to the submit URL, built from the internal id and
        /// user name. It blocks, so callers run it on a background task. Any exception becomes a
        /// null result, which SubmitAudit reports as a connection error.
        /// </summary>
        private AuditDetailResponse CallSubmitApi(string serializedData, int internalID)
        {
            try
            {
                var headers = new Dictionary<string, string>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                var url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditSubmitUrl, internalID, SharedAppManager.Instance.UserName);

                var requestParams = new RequestParams
                {
                    Url = url,
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.PUT,
                    ContentType = eContentType.JSON,
                    PostData = serializedData
                };

                var result = RequestHelper.GetResponse<AuditDetailResponse>(requestParams, false);
                if (result != null && result.AuditModel != null)
                {
                    // Tags the returned response with the database tag for its own internal id and
                    // with the current user, so it matches local lookups by tag and by user name.
                    result.Tag = SharedAppManager.Instance.GetDatabaseTag(result.AuditModel.InternalId.GetValueOrDefault());
                    result.Username = SharedAppManager.Instance.UserName;
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        public string CheckIfMandatoryFieldsFilled()
        {
            // Returns null when no response is loaded.
            return DetailResponse?.CheckIfMandatoryFieldsFilled();
        }

        /// <summary>
        /// Produces a single section with one filter option per available transition, each carrying
        /// -1 and the transition's destination state.
        /// </summary>
        public List<FiltersSectionList> GetChangeStatusOptions()
        {
            FiltersSectionList filterSection = new FiltersSectionList();
            filterSection.Filters = new List<FilterOption>();

            foreach (var item in DetailResponse.AuditModel.Transitions)
            {
                filterSection.Filters.Add(new FilterOption(item.DisplayName, -1, item.DestinationState));
            }

            return new List<FiltersSectionList> { filterSection };
        }

        /// <summary>
        /// Retitles any dialog model already handed out and remembers the title; a null or empty
        /// title falls back to the localised default.
        /// </summary>
        public void UpdateChooseActiontitle(string title)
        {
            if (chooseActionViewModel != null)
            {
                chooseActionViewModel.Title = title;
            }

            if(string.IsNullOrEmpty(title))
            {
                chooseActionTitle = DisplayStrings.Common.ChooseAction.Localised();
            }
            else
            {
                chooseActionTitle = title;
            }
        }

		/// <summary>
		/// Pairs the two localised options with the integer list in the same order, and keeps the
		/// instance so later title updates reach it.
		/// </summary>
		public ChooseActionViewModel GetChooseActionViewModel()
        {
            List<string> optionList = new List<string> { DisplayStrings.OfflineSync.DownloadAndReplaceLocal.Localised(), DisplayStrings.OfflineSync.ContinueAndReplaceWeb.Localised() };
             if (string.IsNullOrEmpty(chooseActionTitle))
            {
                chooseActionTitle = DisplayStrings.Common.ChooseAction.Localised();
            }
			var list = new List<int> { 1, 0 };
            return chooseActionViewModel = new ChooseActionViewModel(optionList,list) { Title = chooseActionTitle };
        }

		
		/// <summary>
		/// Callers cannot await this method. When offline it reports one offline error at once.
		/// Otherwise it runs UpateActionStatus off the calling thread and passes the outcome to
		/// completion, with null meaning success.
		/// </summary>
		public async void ChangeState(string destinationState, Action<List<ErrorsModel>> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }

            var sData = JsonConvert.SerializeObject(DetailResponse, Formatting.None);


            var internalID = DetailResponse.AuditModel.InternalId.GetValueOrDefault();
            AuditDetailResponse obj = null;
            AuditReferenceResponse references = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
            AuditReferenceResponse mediaReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID)+"Photos");
            await Task.Factory.StartNew(() =>
            {
                obj = UpateActionStatus(internalID, destinationState);
            });


            // A null response, or one with no model but a message, becomes a single error carrying
            // the server message or the generic connection error text.
            if (obj == null  || (obj?.AuditModel == null && !string.IsNullOrEmpty(obj.Message)))
            {
                completion(new List<ErrorsModel>() { new ErrorsModel() { Message = !string.IsNullOrEmpty(obj?.Message) ? obj.Message : DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }
            // Only responses carrying a model are written to Realm, replacing what is stored for
            // that audit.
            if(obj?.AuditModel != null)
            {
                RealmManager.Add(obj);
            }

            if (obj.Errors.Count > 0)
                completion(obj.Errors.ToList());
            else
                completion(null);

        }

		
		/// <summary>
		/// On success (null error list) it reloads DetailResponse from Realm by the id's database
		/// tag, so later reads here use the saved copy. The completion receives the same list
		/// either way.
		/// </summary>
		public void SaveAudit(string id, Action<List<ErrorsModel>> completion)
        {
            AuditDetailViewModel.SavingAudit(id, (List<ErrorsModel> errorsModel) =>
            {
				if (errorsModel == null)
                {
                    DetailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(id));
				}
                completion(errorsModel);
            });
        }
        /// <summary>
        /// Issues a PUT to the transition URL with an empty JSON object as body. It runs
        /// synchronously and is only called inside ChangeState's background task.
        /// </summary>
        private AuditDetailResponse UpateActionStatus(int internalID, string destinationState)
        {
            var headers = new Dictionary<string, string>
            {
                { "Authorization", SharedAppManager.Instance.AccessToken },
                { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                { "Platform", "Mobile" }
            };

            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            // The URL combines the base address with the internal id, the current user name and
            // the destination state.
            var url = GetUpdateStatusUrl(internalID, destinationState);

            var requestParams = new RequestParams
            {
                Url = url,
                AdditionalHeaders = headers,
                Method = eHttpMethod.PUT,
                ContentType = eContentType.JSON,
                PostData = dictionary
            };
            try
            {
                var result = RequestHelper.GetResponse<AuditDetailResponse>(requestParams, false);
                if (result != null && result.AuditModel != null)
                {
                    result.Tag = SharedAppManager.Instance.GetDatabaseTag(result.AuditModel.InternalId.GetValueOrDefault());
                    result.Username = SharedAppManager.Instance.UserName;
                }

                return result;
            }
            catch (Exception ex)
            {
                // Subscribers receive the exception message and the caller gets null, which
                // ChangeState reports as a connection error.
                ServiceErrorOccured(ex.Message);
            }

            return null;
        }

        private string GetUpdateStatusUrl(int internalID, string destinationState)
        {
            return SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditTransitUrl, internalID, SharedAppManager.Instance.UserName, destinationState);
        }

        /// <summary>
        /// Display name of the first transition whose destination matches; empty string when none
        /// matches or its name is null.
        /// </summary>
        public string GetTransitDisplayName(string destinationState)
        {
            string SubscribeFooter = "";
            var state = DetailResponse.AuditModel.Transitions.ToList().Find(x => x.DestinationState == destinationState);

            if (state != null && state.DisplayName != null)
            {
                return state.DisplayName;
            }

            return SubscribeFooter;
        }

        //summary section
        public string Location()
        {
            // A "label: " prefix is returned even when no location value exists.
            var location = GetFieldValue(new string[] { DatafieldName.OrganisationalScopeLocations });
            return DisplayStrings.Audit.Location.Localised() + ": " + location;
        }

        public string StartedOn()
        {
            var startedDate = GetFieldValue(new string[] { DatafieldName.StartDate });
            // The raw field string is formatted by the FormattedDate extension; a missing field
            // passes an empty string.
            return DisplayStrings.Audit.StartedOn.Localised() + ": " + startedDate.FormattedDate();
        }

        public string EndedOn()
        {
            var endedDate = GetFieldValue(new string[] { DatafieldName.EndDate });
            return DisplayStrings.Audit.EndedOn.Localised() + ": " + endedDate.FormattedDate();
        }

        public string CreatedBy()
        {
            // Values of both fields are joined in the order they appear in DataFields, not in the
            // order of this array.
            var createdBy = GetFieldValue(new string[] { DatafieldName.Auditor, DatafieldName.AuditScheduleTeam });
            return (DisplayStrings.Audit.By.Localised() + ": " + createdBy);
        }
        public AuditDetailModel AuditModel()
        {
            return DetailResponse?.AuditModel;
        }

        /// <summary>
        /// When MediaAttachment is null, AddRange receives null and throws ArgumentNullException;
        /// the catch then returns an empty list. A failure after the server items are added returns
        /// just those items.
        /// </summary>
        public List<AuditDetailAttachments> MediaList()
        {
            // Include offline ones too
            List<AuditDetailAttachments> returnList = new List<AuditDetailAttachments>();
            try
            {
                returnList.AddRange(DetailResponse?.AuditModel?.MediaAttachment?.ToList());

                // Locally saved attachments are looked up by internal id, which is 0 when the
                // model or id is missing.
                var savedList = MediaUploadManager.GetSavedObjects(MediaParentType.Single, DetailResponse?.AuditModel?.InternalId ?? 0);
                if (savedList != null)
                {
                    returnList.AddRange(savedList);
                }
            }
            catch (Exception)
            {

            }

            return returnList;
        }
        public List<AuditDetailActionFinding> Findings()
        {
            // Include offline ones too
            List<AuditDetailActionFinding> returnList = new List<AuditDetailActionFinding>();
            try
            {
                // A null response, model or Findings collection throws here and is caught, so the
                // method returns an empty list instead of failing.
                returnList.AddRange(DetailResponse.AuditModel.Findings.ToList());
                var savedList = ActionFindingUploadManager.GetSavedObjects(ActionFindingType.Finding, DetailResponse?.AuditModel?.InternalId ?? 0);

                if(savedList != null)
                {
                    returnList.AddRange(savedList);
                }
            }
            catch
            {

            }
            return returnList;
        }
        public List<AuditDetailActionFinding> Actions()
        {
            // Include offline ones too
            List<AuditDetailActionFinding> returnList = new List<AuditDetailActionFinding>();
            try
            {
                // Same merge as Findings, using the Action type for locally saved entries.
                returnList.AddRange(DetailResponse.AuditModel.Actions.ToList());
                var savedList = ActionFindingUploadManager.GetSavedObjects(ActionFindingType.Action, DetailResponse?.AuditModel?.InternalId ?? 0);
                if (savedList != null)
                {
                    returnList.AddRange(savedList);
                }
            }
            catch
            {

            }
            return returnList;
        }

        public List<AuditDatafield> DataFieldsList()
        {
            // Requires a loaded response and model; no null checks here.
            return DetailResponse.AuditModel.DataFields.ToList();
        }

        public int AuditID()
        {
            // A missing internal id gives 0.
            return DetailResponse.AuditModel.InternalId.GetValueOrDefault();
        }

        public void NavigateToQuestionsPage()
        {

            // Only section items go to the questions screen; with none, nothing happens. It opens
            // at section 0 in read-only mode.
            var sections = AuditDetailDatasource.OfType<AuditSectionItem>().ToList();
            if (!sections.Any()) { return; }
            AuditQuestionsViewModel vm = new AuditQuestionsViewModel(sections, 0, DetailResponse.AuditModel, ConditionalObj);
            vm.IsReadOnly = true;
            GoToQuestions(vm);
        }

        /// <summary>
        /// First throws InvalidOperationException if no State field exists. A State field without a
        /// value returns null. Otherwise the status code is cast to AuditStatus and paired with its
        /// name.
        /// </summary>
        public Tuple<AuditStatus, string> Status()
        {
            Tuple<AuditStatus, string> tp = null;

            AuditDatafieldValues value = DetailResponse.AuditModel.DataFields.First(
                    (AuditDatafield arg) =>
                    {
                        if (arg.FieldName == DatafieldName.State) return true; else return false;
                    }).Value;

            if (value == null) { return null; }

            AuditStatus statusCode = (AuditStatus)value.ValueStatusInfo.StatusCode;
            string name = value.ValueStatusInfo.Name;
            tp = new Tuple<AuditStatus, string>(statusCode, name);

            return tp;
        }

        /// <summary>
        /// Offline gives one offline error. A null result gives a connection error, and server
        /// errors are passed through. On success DetailResponse becomes the server's copy, local
        /// copies are removed, and completion gets null errors plus the server message.
        /// </summary>
        public async void SubmitAudit(Action<List<ErrorsModel>, string> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } }, null);
                return;
            }

            // Only the AuditModel, not the whole response, is sent as the request body.
            var sData = JsonConvert.SerializeObject(DetailResponse.AuditModel, Formatting.None);

            var internalID = DetailResponse.AuditModel.InternalId.GetValueOrDefault();

            AuditDetailResponse obj = null;

            await Task.Factory.StartNew(() =>
            {
                obj = CallSubmitApi(sData, internalID);
            });


            if (obj == null)
            {
                completion(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } }, null);
                return;
            }

            if (obj.Errors.Count > 0)
            {
                completion(obj.Errors.ToList(), null);
                return;
            }

            // Replaced before cleanup so the ids used below come from the server's returned model.
            DetailResponse = obj;


            //Remove record from downloadedlist
            RemoveRecordFromDownoadList(DetailResponse.AuditModel.InternalId.GetValueOrDefault());
            // Each cleanup call receives the id as a string, or null when the id is missing.
            LocalDataManager.DeleteSavedReferenceData(DetailResponse.AuditModel?.InternalId?.ToString());
            AuditPageListResponse.DeleteAuditFromList(DetailResponse.AuditModel?.InternalId?.ToString());

            completion(null, DetailResponse.Message);
        }

        /// <summary>
        /// The handler goes to the API call for progress updates. The bool in completion is true
        /// only after a valid response has been stored; on failure it carries message strings and,
        /// for server errors, the error models.
        /// </summary>
        public async void GetRecordLastUpdateDetails(int recordId, ProgressChangedHandler handler,  Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            RecordLastUpdatedModel tempResp = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<string>() { DisplayStrings.Common.Offline.Localised() }, null);
                return;
            }
            await Task.Factory.StartNew(() =>
            {
                tempResp = CommonNetworkModel.CallRecordLastUpdateAPI(recordId.ToString(),handler);
            });


            if (tempResp == null)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() }, null);
                return;
            }

            if (tempResp.Errors.Count > 0)
            {
                completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());
                return;
            }
            var recordLastUpdatedModel = tempResp;

            // Writes the response into the matching stored audit before success is reported.
            AddRecordLastUpdateToRecord(recordId, recordLastUpdatedModel);

            // tempResp is non-null at this point, so this always reports true.
            completion?.Invoke(recordLastUpdatedModel != null, null, null);

        }

        /// <summary>
        /// Finds the stored audit for the current user with a matching internal id. When it has no
        /// last-update data, the whole model is attached; otherwise the three fields are copied
        /// into the existing object. Both happen inside a Realm write, and any exception is
        /// ignored.
        /// </summary>
        public virtual void AddRecordLastUpdateToRecord(int recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            IEnumerable<AuditDetailResponse> objList = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                var obj = objList.FirstOrDefault(o => o.AuditModel.InternalId == recordID)?.AuditModel;
                if (obj != null)
                {
                    if (obj.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            obj.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            obj.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            obj.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            obj.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Returns quietly when the downloaded list is absent, the id is 0, or no row matches.
        /// Otherwise it removes the row and deletes the stored audit detail for that id.
        /// </summary>
        public void RemoveRecordFromDownoadList(int recordId)
        {
            var listObj = RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));
            if (listObj == null)
                return;

            if (recordId == 0)
                return;

            // Row ids are strings, so the numeric id is compared as text.
            var alreadyExist = listObj.rows.ToList().Find(x => x.Id == recordId.ToString());
            if (alreadyExist == null)
                return;
            // The row is removed inside a Realm write before the detail object is deleted by its
            // tag.
            RealmManager.Update(() => listObj.rows.Remove(alreadyExist));
            RealmManager.DeleteObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId.ToString()));
        }

        #region Private Methods
        /// <summary>
        /// Visits every data field whose name is listed and whose value is present. Strings, status
        /// names and list display names are read; any other field type contributes an empty string.
        /// For a string field "A" and a list field holding "B" and "C", the result is "A, B, C".
        /// </summary>
        private string GetFieldValue(string[] fieldNames)
        {
            var fieldValue = "";

            foreach (AuditDatafield item in DetailResponse.AuditModel.DataFields)
            {
                if (item.Value != null && fieldNames.Contains(item.FieldName))
                {
                    var itemValue = "";
                    switch (item.Value.FieldTypeEnum)
                    {
                        case DataFieldTypeEnum.eFTString:
                            itemValue = item.Value.ValueStr;
                            break;
                        case DataFieldTypeEnum.eFTSTatusInfo:
                            itemValue = item.Value.ValueStatusInfo.Name;
                            break;
                        case DataFieldTypeEnum.eFTList:
                            try
                            {
                                // List items are joined with ", ".
                                var tmp = string.Join(", ", item.Value.ValueList.Select(p => p.DisplayName));
                                itemValue += tmp;
                            }
                            catch (Exception)
                            {
                                // Fallback when the join throws: it appends the items with no
                                // separator, keeping any text added before the failure.
                                foreach (DataFieldListItem value in item.Value.ValueList)
                                {
                                    itemValue += value.DisplayName;
                                }
                            }
                            break;
                    }

                    // A separator is added only when both the text so far and the new value are
                    // non-empty, so empty values leave no stray commas.
                    if (!string.IsNullOrEmpty(fieldValue) && !string.IsNullOrEmpty(itemValue))
                        fieldValue += ", ";
                    fieldValue += itemValue;
                }

            }

            return fieldValue;
        }
        #endregion

    }
}
