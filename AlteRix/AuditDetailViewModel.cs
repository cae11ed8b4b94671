/*
 * Builds and maintains the screen state for one audit. From a stored detail response it builds a
 * list of section items, a Conditional object over every question, and a ProgressCalculator that
 * counts questions as done when they are answered, marked not applicable or disabled. Saving goes
 * through a static path: it loads the audit through RealmManager by database tag, sends a PUT and
 * fetches references in parallel, fetches last-update data, writes the results back, and reports
 * through a completion callback. The instance wrapper rebuilds the datasource only after a save
 * with no errors. Section taps, subsection collapsing, search filtering and navigation all index
 * into Datasource, so they depend on the order CreateDatasource builds it in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using AlteRix.Services;


namespace AlteRix
{
    public class AuditDetailViewModel
    {
        /// <summary>
        /// Signature of the callback that NavigateToQuestionsPage invokes with a view model
        /// prepared for the chosen section and question.
        /// </summary>
        public delegate void NavigateToQuestions(AuditQuestionsViewModel vm);
        /// <summary>
        /// Signature of the callback that NavigateToAuditAssociationsPage invokes with a fresh list
        /// of the audit's data fields.
        /// </summary>
        public delegate void NavigateToAuditAssociations(List<AuditDatafield> auditDatafieldList);
        public delegate void ServiceError(string message);

        /// <summary>
        /// Stores the response, reads the status code and status name from the State data field,
        /// then builds the datasource. The lists are created first because CreateDatasource clears
        /// and fills Datasource. CreateDatasource also dereferences the response and its AuditModel
        /// directly, so both must be non-null.
        /// </summary>
        public AuditDetailViewModel(AuditDetailResponse response)
        {
            RemovedReferences = new List<object>();
            Datasource = new List<AuditBaseItem>();
            DetailResponse = response;
            try
            {
                // Casting a null status code to the enum throws when there is no State field or no
                // status info. The empty catch then leaves EStatus at the enum default, and the
                // next line never runs, so ProgressText stays null.
                EStatus = (AuditStatus)((DetailResponse?.AuditModel?.DataFields)?.FirstOrDefault(item => item?.FieldName == DatafieldName.State)?.Value?.ValueStatusInfo?.StatusCode)!;
                ProgressText = DetailResponse?.AuditModel?.DataFields?.FirstOrDefault(item => item?.FieldName == DatafieldName.State)?.Value?.ValueStatusInfo?.Name;
            }
            catch { }
            RecentSearchViewModelObj = new RecentSearchViewModel(RecentSearchListType.AuditDetail);
            // Runs last, so RecentSearchViewModelObj and the status values are already set when
            // the sections and progress are built.
            CreateDatasource();
        }
        public AuditDetailResponse DetailResponse;
        /// <summary>
        /// NavigateToQuestionsPage hands this same list instance to each questions view model, so
        /// removals recorded there are visible here.
        /// </summary>
        public List<object> RemovedReferences;
        public AuditProgressCellViewModel AuditProgressCellViewModel;
        public AuditAttachmentCellViewModel AuditAttachmentCellViewModel;
        /// <summary>
        /// CreateDatasource fills this with one section item per protocol element, in protocol
        /// order. Any item that is not a section shifts the index arithmetic in
        /// NavigateToQuestionsPage.
        /// </summary>
        public List<AuditBaseItem> Datasource;
        /// <summary>
        /// Receives the ReloadTableView calls from SectionTapped, so it must be set before any
        /// section is tapped.
        /// </summary>
        public IAuditDetailViewModel Delegate;
        /// <summary>
        /// Must be assigned before NavigateToQuestionsPage is called, because that method invokes
        /// it without a null check.
        /// </summary>
        public NavigateToQuestions GoToQuestions;
        public NavigateToAuditAssociations GoToAuditAssociations;
        public event ServiceError ServiceErrorOccured;
        /// <summary>
        /// Replaced with a new calculator on every CreateDatasource, so earlier references to it
        /// stop receiving updates.
        /// </summary>
        public ProgressCalculator ProgressCalc;
        /// <summary>
        /// Holds the last view model returned by GetChooseActionViewModel, so
        /// UpdateChooseActiontitle can retitle the dialog that is already shown.
        /// </summary>
        private ChooseActionViewModel chooseActionViewModel;
        private string chooseActionTitle;

        /// <summary>
        /// Returns a row of asterisks when the Title field is confidential, the field's string
        /// value otherwise, and null when the field or its value is missing.
        /// </summary>
        public string Title
        {
            get
            {
                AuditDatafield field = DetailResponse?.AuditModel?.DataFields?.FirstOrDefault(x => x?.FieldName == DatafieldName.Title);
                if (field != null && field.Confidential)
                {
                    return "*****";
                }
                else
                {
                    return field?.Value?.ValueStr;
                }
            }
        }

        /// <summary>
        /// Falls back to 0 when the response or its model is missing.
        /// </summary>
        public int VersionItemId
        {
            get
            {
                return DetailResponse?.AuditModel?.VersionItemId ?? 0;
            }
        }

        /// <summary>
        /// Falls back to 0 when the response or its model is missing, so callers cannot tell "no
        /// limit data" apart from a zero limit.
        /// </summary>
        public long GetFileSizeLimitInBytes
        {
            get
            {
                return DetailResponse?.AuditModel?.FileSizeLimitInBytes ?? 0;
            }
        }

        public readonly RecentSearchViewModel RecentSearchViewModelObj;

        /// <summary>
        /// Set only in the constructor, so the status shown in the progress cells stays as it was
        /// at construction, even after a save.
        /// </summary>
        private readonly AuditStatus EStatus;
        private readonly string ProgressText;
        /// <summary>
        /// Rebuilt by CreateDatasource from the current sections. UpdateProgress, the preview and
        /// the questions view models read it to decide which questions are disabled.
        /// </summary>
        private Conditional ConditionalObj;

        /// <summary>
        /// Sends the serialized audit model as a JSON PUT to the save URL, built from the internal
        /// id and the current user name. On success it stamps the Tag and Username that the local
        /// store keys records by, so the result can replace the stored copy.
        /// </summary>
        private static AuditDetailResponse CallSaveApi(string serializedData, int internalID)
        {
            string postDataStr = serializedData;

            Dictionary<string, string> headers = new Dictionary<string, string>{
                { "Authorization", SharedAppManager.Instance.AccessToken },
                { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                { "Platform", "Mobile" }
            };
            try
            {
                AuditDetailResponse response = RequestHelper.GetResponse<AuditDetailResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditSaveUrl, internalID, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.PUT,
                    ContentType = eContentType.JSON,
                    PostData = postDataStr
                }, false, null);
                // A response without a model is returned unstamped; SavingAudit then reads its
                // Errors list.
                if (response != null && response.AuditModel != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.AuditModel.InternalId.GetValueOrDefault());
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception ex)
            {
                // Any exception during the request becomes null, which SavingAudit reports as a
                // server connection error.
                return null;
            }
        }

        /// <summary>
        /// Makes a deep copy through a JSON round trip. The returned object shares no references
        /// with RecentSearchViewModelObj, and only members that Json.NET serializes carry over.
        /// </summary>
        public RecentSearchViewModel SerializeInstance()
        {
            string serializedInstance = JsonConvert.SerializeObject(RecentSearchViewModelObj).ToString();

            return JsonConvert.DeserializeObject<RecentSearchViewModel>(serializedInstance);
        }

        /// <summary>
        /// Wraps the static save. A null error list means success, and in that case the datasource
        /// is rebuilt before completion runs, so the caller sees refreshed sections and progress.
        /// </summary>
        public void SaveAudit(string id, Action<List<ErrorsModel>> completion)
        {
            SavingAudit(id, (errorsModel) =>
               {
                   if (errorsModel == null)
                       CreateDatasource();

                   completion(errorsModel);
               });


        }

        /// <summary>
        /// Yields null when there is no response; otherwise the response itself does the check.
        /// </summary>
        public string CheckIfMandatoryFieldsFilled()
        {
            return DetailResponse?.CheckIfMandatoryFieldsFilled();
        }

        /// <summary>
        /// The write is wrapped in RealmManager.Update because the model belongs to the local
        /// store. The current local time is converted to UTC before it is stored.
        /// </summary>
        public virtual void UpdateMobileUpdatedDateTime()
        {
            RealmManager.Update(() =>
            {
                DetailResponse.AuditModel.MobileUpdatedDateTime = DateTime.Now.ConvertLocalTimeToUTCD();
            });
        }


        /// <summary>
        /// Because the method is async void, callers cannot await it; they get the outcome only
        /// through completion, where null means success and a list holds the errors.
        /// </summary>
        public static async void SavingAudit(string id, Action<List<ErrorsModel>> completion)
        {
            // The offline case is decided before anything is read from the store or sent.
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(new List<ErrorsModel>{new ErrorsModel
                {
                    Message = DisplayStrings.Common.Offline.Localised()
                }});
                return;
            }

            // The stored audit is serialized and its id read on the calling thread before any task
            // starts, so the tasks below only touch these captured values.
            AuditDetailResponse DetailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(id));
            string sData = JsonConvert.SerializeObject(DetailResponse.AuditModel, Formatting.None);
            int internalID = DetailResponse.AuditModel.InternalId.GetValueOrDefault();
            AuditDetailResponse returnedAudit = null;
            AuditReferenceResponse auditReferences = null;
            RecordLastUpdatedModel recordLastUpdatedModel = null;

            // The save and the reference fetch run at the same time, each on its own pool task.
            List<Task> allTasks = new List<Task>();

            allTasks.Add(Task.Run(() =>
            {
                returnedAudit = CallSaveApi(sData, internalID);
            }));

            //   delay execution of references task by 100ms

            allTasks.Add(Task.Run(() =>
                {
                    // Thread.Sleep blocks the pool thread for the delay instead of yielding it.
                    int delayM100Seconds = 100;
                    System.Threading.Thread.Sleep(delayM100Seconds);
                    auditReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), false, false, null);
                }));

            //delay execution of last modified calls .
            var whenAllTasks = Task.WhenAll(allTasks);
            // Both calls must finish before the last-update call below, so that call sees the
            // state on the server after the save.
            await whenAllTasks;


            // This batch holds a single task; awaiting it keeps the network call off the calling
            // thread.
            List<Task> allTasks2 = new List<Task>();
            allTasks2.Add(Task.Run(() =>
            {
                recordLastUpdatedModel = AuditDetailViewModel.CallRecordLastUpdateAPIs(internalID.ToString(), null);
            }));

            var whenAllTasks2 = Task.WhenAll(allTasks2);
            await whenAllTasks2;


            // This runs before the save result is checked, so fetched references are stored even
            // when the save returns null or errors.
            if (auditReferences != null)
            {
                RealmManager.Add(auditReferences);
                AuditNetworkModel.AddReferencesToDetailResponse(returnedAudit, auditReferences);
            }

            // A null save result is reported as one localized connection error. A non-empty Errors
            // list is passed through unchanged.
            if (returnedAudit == null)
            {
                completion(new List<ErrorsModel>{new ErrorsModel
                {
                    Message = DisplayStrings.Common.ServerConnectionError.Localised()
                }});
                return;
            }
            else if (returnedAudit.Errors.Count > 0)
            {
                completion(returnedAudit.Errors.ToList());
                return;
            }

            // DetailResponse here is the local variable declared above, not the instance field, so
            // only the stored copy is replaced. The Tag stamped in CallSaveApi decides which
            // record it overwrites.
            DetailResponse = returnedAudit;
            RealmManager.Add(DetailResponse);

            // This runs after the saved audit is stored, so the lookup in
            // AddRecordLastUpdateToRecord finds the fresh record.
            if (recordLastUpdatedModel != null)
            {
                AddRecordLastUpdateToRecord(internalID.ToString(), recordLastUpdatedModel);
                AuditNetworkModel.AddRecordLastDownloaded(internalID.ToString(), recordLastUpdatedModel);
            }

            completion(null);
        }

        /// <summary>
        /// Finds the current user's stored audit whose InternalId matches the parsed id. If it has
        /// no last-update block, the given model is attached. Otherwise the person id, person name
        /// and time are copied into the existing block. The mobile-updated time is then set to the
        /// server's last-updated time. Any exception is swallowed, and the record is left as far as
        /// it got.
        /// </summary>
        public static void AddRecordLastUpdateToRecord(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var realmsAudits = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                // int.Parse runs for each candidate; for example, "42" matches InternalId 42. A
                // non-numeric id throws FormatException, which the catch absorbs, so nothing is
                // updated.
                AuditDetailModel savedRecord = realmsAudits.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(recordID))?.AuditModel;

                if (savedRecord != null)
                {
                    // The first time, the whole model is attached; after that, fields are copied
                    // so the existing stored object is kept.
                    if (savedRecord.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            savedRecord.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            savedRecord.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            savedRecord.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            savedRecord.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }

                    // The timestamp is only touched when the incoming model and its inner record
                    // are both present.
                    if (recordLastUpdatedModel != null)
                    {
                        if (recordLastUpdatedModel.RecordLastUpdated != null)
                        {
                            RealmManager.Update(() =>
                            {
                                savedRecord.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Sends a GET to the last-update URL for the record id and user name, passing handler for
        /// progress. Unlike the save and detail calls, it sends no Platform header. Any exception
        /// gives null.
        /// </summary>
        public static RecordLastUpdatedModel CallRecordLastUpdateAPIs(string recordId, ProgressChangedHandler handler)
        {
            try
            {

                string postDataStr = recordId.ToString();
                eHttpMethod requestType = eHttpMethod.GET;

                Dictionary<string, string> headers = new Dictionary<string, string>{
                { "Authorization", SharedAppManager.Instance.AccessToken },
                { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
            };

                RecordLastUpdatedModel response = RequestHelper.GetResponse<RecordLastUpdatedModel>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.CommonLastUpdateUrl, postDataStr, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = requestType,
                    ContentType = eContentType.JSON,
                }, false, handler);

                return response;
            }
            catch (Exception e)
            {

            }
            return null;
        }

        /// <summary>
        /// The order of these steps matters. Sections must exist before the Conditional object is
        /// built from their questions. Progress needs both: sections for the total and
        /// ConditionalObj for the disabled check.
        /// </summary>
        private void CreateDatasource()
        {
            Datasource.Clear();
            // Only the attachment cell view model is refreshed here; no attachment item is added
            // to Datasource.
            AuditAttachmentCellViewModel = new AuditAttachmentCellViewModel(DetailResponse.AuditModel);
            AddSection();
            CreateConditionalObject();
            AddProgress();
        }



        /// <summary>
        /// The live dialog gets the raw title, even an empty one. The stored field falls back to
        /// the localized "choose action" text on null or empty input; for example, "" gives the
        /// dialog "" and the field the default.
        /// </summary>
        public void UpdateChooseActiontitle(string title)
        {
            if (chooseActionViewModel != null)
            {
                chooseActionViewModel.Title = title;
            }

            if (string.IsNullOrEmpty(title))
            {
                chooseActionTitle = DisplayStrings.Common.ChooseAction.Localised();
            }
            else
            {
                chooseActionTitle = title;
            }
        }

        /// <summary>
        /// Each call creates a new dialog with two options in this order: continue and replace the
        /// web copy, then download and replace the local copy. Its title is reset to the default,
        /// whatever UpdateChooseActiontitle stored.
        /// </summary>
        public ChooseActionViewModel GetChooseActionViewModel()
        {
            List<string> strArr = new List<string>
            {
               DisplayStrings.OfflineSync.ContinueAndReplaceWeb.Localised(),
               DisplayStrings.OfflineSync.DownloadAndReplaceLocal.Localised()
            };
            chooseActionViewModel = new ChooseActionViewModel(strArr)
            {
                Title = DisplayStrings.Common.ChooseAction.Localised()
            };

            return chooseActionViewModel;
        }

        #region Progress
        /// <summary>
        /// Recounts answered questions across all sections. A question counts if its answer value
        /// is non-empty, it is marked not applicable, or the conditional rules disable it. For
        /// example, 5 questions with 2 answered, 1 not applicable, 1 disabled and 1 blank count as
        /// 4.
        /// </summary>
        public void UpdateProgress(Action completion)
        {
            // Without protocol elements there are no questions, so the counter is left untouched
            // and the callback runs at once.
            if (IsDataAbsent())
            {
                completion();
                return;
            }

            // Reset first, so repeated calls recount rather than add to the previous total.
            ProgressCalc.AnsweredQuestion = 0;
            foreach (var item in Datasource)
            {
                if (item.Type == AuditItemType.Section)
                {
                    ProgressCalc.AnsweredQuestion += (item as AuditSectionItem).SectionDatasource.Count(arg =>
                    {
                        if (arg.Type == AuditItemType.Question)
                        {
                            var questionAnswer = ((arg as AuditQuestionItem).Question.Answer?.Value);
                            bool filledAnswer = AuditDatafieldValues.IsNotNullOrEmpty(questionAnswer);
                            bool notApplicable = ((arg as AuditQuestionItem).Question.Answer?.NotApplicable).GetValueOrDefault();
                            bool disableQuestion = ConditionalObj.ShouldDisableQuestion((arg as AuditQuestionItem).Question);
                            return filledAnswer || notApplicable || disableQuestion;
                        }
                        return false;
                    });
                }
            }
            // Only the first progress item, if any, gets a new cell view model built from the
            // updated calculator.
            foreach (var item in Datasource)
            {
                if (item.Type == AuditItemType.Progress)
                {
                    (item as AuditProgressItem).ViewModel = new AuditProgressCellViewModel(ProgressCalc, EStatus, ProgressText, false, "");
                    break;
                }
            }
            completion();
        }
        #endregion

        /// <summary>
        /// Passes the calculator, datasource and conditional object as they are at the time of the
        /// call.
        /// </summary>
        public AuditPreviewViewModel GetPreviewViewModel()
        {
            AuditPreviewViewModel vm = new AuditPreviewViewModel(DetailResponse, ProgressCalc, Datasource, ConditionalObj);
            return vm;
        }

        #region Datasource Methods
        /// <summary>
        /// Gathers question elements from every section in Datasource order; only question items
        /// count, not subsection headers.
        /// </summary>
        private void CreateConditionalObject()
        {
            List<AuditSectionItem> sections = Datasource.OfType<AuditSectionItem>().ToList();
            List<AuditElement> allQuestions = new List<AuditElement>();

            foreach (AuditSectionItem section in sections)
            {
                var questionItems = section.SectionDatasource.OfType<AuditQuestionItem>().ToList();
                allQuestions.AddRange(questionItems.Select(q => q.Question));
            }

            ConditionalObj = new Conditional(allQuestions);
        }

        /// <summary>
        /// Assumes DetailResponse and its AuditModel exist; only the protocol and its element list
        /// are checked for null.
        /// </summary>
        private bool IsDataAbsent()
        {
            return (DetailResponse.AuditModel.Protocol == null) || (DetailResponse.AuditModel.Protocol.Elements == null);
        }

        /// <summary>
        /// First the total is set, then the answered count through UpdateProgress with an empty
        /// callback, and only then is the cell view model built from the calculator.
        /// </summary>
        private void AddProgress()
        {
            InitializeProgress();
            UpdateProgress(() => { });
            AuditProgressCellViewModel = new AuditProgressCellViewModel(ProgressCalc, EStatus, ProgressText, false, "");
        }

        /// <summary>
        /// Any item added here is not a section, so it raises the offset that
        /// NavigateToQuestionsPage subtracts.
        /// </summary>
        private void AddDetail()
        {
            AuditDetailCellViewModel vm = new AuditDetailCellViewModel();
            AuditDetailItem detail = new AuditDetailItem(vm);
            Datasource.Add(detail);
        }

        private void AddAttachment()
        {
            AuditAttachmentCellViewModel vm = new AuditAttachmentCellViewModel(DetailResponse.AuditModel);
            AuditAttachmentItem attachment = new AuditAttachmentItem(vm);
            Datasource.Add(attachment);
        }

        /// <summary>
        /// Each protocol element becomes one section item. CreateLinearDatasource flattens that
        /// element's content, using the audit model, into the section's own lists.
        /// </summary>
        private void AddSection()
        {
            if (IsDataAbsent())
            {
                return;
            }

            foreach (AuditElement item in DetailResponse.AuditModel.Protocol.Elements)
            {
                AuditSectionItem section = new AuditSectionItem(item, false);
                section.CreateLinearDatasource(item, DetailResponse.AuditModel);
                Datasource.Add(section);
            }
        }
        #endregion

        #region ProgressHelpers
        /// <summary>
        /// With no protocol elements the new calculator keeps its defaults. Otherwise the total is
        /// the number of question items in every section's datasource.
        /// </summary>
        private void InitializeProgress()
        {
            ProgressCalc = new ProgressCalculator();
            if (IsDataAbsent())
            {
                return;
            }
            foreach (var item in Datasource)
            {
                if (item.Type == AuditItemType.Section)
                {
                    ProgressCalc.TotalQuestions += (item as AuditSectionItem)?.SectionDatasource.Count(arg => arg.Type == AuditItemType.Question) ?? 0;
                }
            }
        }
        #endregion


        /// <summary>
        /// Returns the first finding that matches both the question id and the option id, or null
        /// when the list is null or nothing matches.
        /// </summary>
        private AuditDefaultFinding GetDefaultFinding(int QuestionOptionInternalId, List<AuditDefaultFinding> defaultFindings, int questionId)
        {

            if (defaultFindings != null && defaultFindings.Any(item => item.QuestionId == questionId && item.QuestionOptionId == QuestionOptionInternalId))
            {
                AuditDefaultFinding finding = defaultFindings.First(item => item.QuestionId == questionId && item.QuestionOptionId == QuestionOptionInternalId);
                return finding;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Finds the question by InternalId among all section items, then maps its selected option
        /// to a default finding. DropDown and RadioButton use the selected option's id, TickBox
        /// uses the first ticked option, and any other type yields null. Any exception, such as an
        /// unknown question, a missing answer or an empty tick list, also yields null.
        /// </summary>
        public AuditDefaultFinding GetAssignedDefaultFinding(int questionId)
        {
            try
            {
                //seach for sections
                List<AuditSectionItem> sections = Datasource.OfType<AuditSectionItem>().ToList();
                List<AuditQuestionItem> qItems = new List<AuditQuestionItem>();

                //seach for questions
                int questionCount = sections.Select(item =>
                {
                    qItems.AddRange(item.SectionDatasource.OfType<AuditQuestionItem>());
                    return item;
                }).Count();

                //determine which question element 
                AuditElement question = qItems.First(qItem => qItem.Question.InternalId == questionId).Question;

                // ToList throws on a null DefaultFindings, and the catch turns that into a null
                // result.
                List<AuditDefaultFinding> defaultFindings = DetailResponse.AuditModel.Protocol.DefaultFindings.ToList() ?? null;

                AuditDefaultFinding finding = null;
                if (defaultFindings != null)
                {
                    switch (question.QuestionType)
                    {
                        case "DropDown":
                        case "RadioButton":
                            {
                                finding = GetDefaultFinding(question.Answer.Value.ValueDict.Id.GetValueOrDefault(), defaultFindings, question.InternalId.GetValueOrDefault());
                            }
                            break;
                        case "TickBox":
                            {
                                // Only the first ticked option is looked up; any other ticked
                                // options are ignored.
                                finding = GetDefaultFinding(question.Answer.Value.ValueList[0].Id.GetValueOrDefault(), defaultFindings, question.InternalId.GetValueOrDefault());
                            }
                            break;
                    }


                }

                return finding;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Collects document attachments, system references and text references in that order. A
        /// non-zero question id keeps only the items for that question, while 0 returns everything.
        /// If any of the three collections is missing, the null reaching AddRange throws.
        /// </summary>
        public List<object> GetAttachments(int questionId)
        {
            List<object> media = new List<object>();
            if (questionId != 0) //get media for only that particular question
            {
                //Own overview
                media.AddRange(DetailResponse?.AuditModel?.DocumentAttachment?.Where(item => item.QuestionId == questionId)?.ToList());
                //system references
                media.AddRange(DetailResponse?.AuditModel?.SystemReferences?.Where(item => item.QuestionId == questionId)?.ToList());
                // references
                media.AddRange(DetailResponse?.AuditModel?.TextReferences?.Where(item => item.QuestionId == questionId)?.ToList());
            }
            else
            {
                media.AddRange(DetailResponse?.AuditModel?.DocumentAttachment?.ToList());
                media.AddRange(DetailResponse?.AuditModel?.SystemReferences?.ToList());
                media.AddRange(DetailResponse?.AuditModel?.TextReferences?.ToList());
            }


            return media;
        }

        /// <summary>
        /// Turns a table section index into an index among section items by subtracting the number
        /// of non-section items. For example, with one non-section item, section 3 becomes 2. An
        /// index below the offset gives -1.
        /// </summary>
        public void NavigateToQuestionsPage(int section, AuditElement question)
        {
            int offsetSection = Datasource.Count(item => item.Type != AuditItemType.Section);
            int exactSection = -1;
            if (section >= offsetSection)
            {
                exactSection = section - offsetSection;
            }

            List<AuditSectionItem> sections = Datasource.OfType<AuditSectionItem>().ToList();

            AuditQuestionsViewModel vm = new AuditQuestionsViewModel(sections, exactSection, DetailResponse.AuditModel, ConditionalObj, question);
            // Passes the same list instance, so removals made on the questions page land in this
            // view model's list.
            vm.RemovedReferences = RemovedReferences;

            GoToQuestions(vm);
        }

        /// <summary>
        /// Hands the callback a new list of the model's data fields; the callback must be assigned
        /// first.
        /// </summary>
        public void NavigateToAuditAssociationsPage()
        {
            GoToAuditAssociations(DetailResponse.AuditModel.DataFields.ToList());
        }

        #region Subsections
        /// <summary>
        /// When the header belongs to a subsection, returns the question items in that section's
        /// full datasource whose subsection id matches; otherwise returns an empty list.
        /// SectionNumber is used directly as a Datasource index.
        /// </summary>
        public List<AuditBaseItem> SubSections(AuditSectionHeaderCellViewModel cellViewModel, AuditSubsectionItem subsectionItem)
        {
            List<AuditBaseItem> tempArr = new List<AuditBaseItem>();

            if (cellViewModel.IsSubsection)
            {
                return (Datasource[cellViewModel.SectionNumber] as AuditSectionItem).SectionDatasource.Where(item =>
                {
                    return item.Type == AuditItemType.Question && (item as AuditQuestionItem).SubsectionId == subsectionItem.SubsectionID;
                }).ToList();
            }

            return tempArr;
        }

        /// <summary>
        /// Matches subsection items in the display datasource by reference to the given header view
        /// model, not by id.
        /// </summary>
        public List<AuditBaseItem> SubSectionHeader(AuditSectionHeaderCellViewModel cellViewModel)
        {
            return (Datasource[cellViewModel.SectionNumber] as AuditSectionItem).SectionDisplayDatasource.Where(item =>
            {
                return item.Type == AuditItemType.Subsection && (item as AuditSubsectionItem).ViewModel == cellViewModel;
            }).ToList();
        }

        /// <summary>
        /// For a subsection header, it flips the header's collapsed flag and the flag of every
        /// question with that subsection id, then reloads from the first matching row. For a
        /// section header, it flips the matching section and its view model and reloads the whole
        /// section, using -1 as the row.
        /// </summary>
        public void SectionTapped(AuditSectionHeaderCellViewModel vm)
        {
            if (vm.IsSubsection)
            {
                AuditSubsectionItem subsectionItem = ((Datasource[vm.SectionNumber] as AuditSectionItem).SectionDisplayDatasource.Where(item =>
                {
                    return item.Type == AuditItemType.Subsection && (item as AuditSubsectionItem).ViewModel == vm;
                }).ToList()).First() as AuditSubsectionItem;

                subsectionItem.ViewModel.IsCollapsed = !subsectionItem.ViewModel.IsCollapsed;

                // Select with Count is used only to run the side effects. Questions are searched
                // in every section, not only vm.SectionNumber, and each flag is flipped rather
                // than set.
                Datasource.Select(item =>
                {
                    if (item.Type == AuditItemType.Section)
                    {
                        (item as AuditSectionItem).SectionDatasource.Select(nItem =>
                        {
                            if (nItem.Type == AuditItemType.Question && (nItem as AuditQuestionItem).SubsectionId == subsectionItem.SubsectionID)
                            {
                                (nItem as AuditQuestionItem).IsCollapsed = !(nItem as AuditQuestionItem).IsCollapsed;
                            }
                            return nItem;
                        }).Count();
                    }
                    return item;
                }).Count();
                int index = FirstIndexForSubsectionID(vm.SectionNumber, subsectionItem.SubsectionID);
                Delegate.ReloadTableView(index, vm.SectionNumber);
            }
            else
            {
                // ToList forces the lazy Select so the toggle actually runs.
                Datasource.OfType<AuditSectionItem>().Select(item =>
                {
                    if (item.ViewModel == vm)
                    {
                        item.IsCollapsed = !item.IsCollapsed;
                        item.ViewModel.IsCollapsed = item.IsCollapsed;
                    }
                    return item;
                }).ToList();
                Delegate.ReloadTableView(-1, vm.SectionNumber);
            }
        }

        /// <summary>
        /// Returns the display index of the first question row with the subsection id, else the
        /// index of the subsection header row, else -1. For example, with [header, subsection S, q1
        /// of S], it returns 2; without q1 it returns 1.
        /// </summary>
        public int FirstIndexForSubsectionID(int sectionNumber, long subSectionID)
        {
            int index = (Datasource[sectionNumber] as AuditSectionItem).SectionDisplayDatasource.FindIndex(nItem => nItem.Type == AuditItemType.Question && (nItem as AuditQuestionItem).SubsectionId == subSectionID);

            if (index != -1)
            {
                return index;
            }
            else
            {
                index = (Datasource[sectionNumber] as AuditSectionItem).SectionDisplayDatasource.FindIndex(nItem => nItem.Type == AuditItemType.Subsection && (nItem as AuditSubsectionItem).SubsectionID == subSectionID);
            }
            return index;
        }
        #endregion

        /// <summary>
        /// Empty text switches search off on every section but leaves the question flags as they
        /// were. Otherwise every section is marked active, and each question is flagged by
        /// comparing its title with the text. Completion runs only if nothing throws.
        /// </summary>
        public void FilterSearchResults(string text, Action completion)
        {
            bool isSearchNotActive = String.IsNullOrEmpty(text);
            try
            {
                Datasource.OfType<AuditSectionItem>().Select(sItem =>
                {
                    if (isSearchNotActive)
                    {
                        sItem.IsSearchActive = false;
                    }
                    else
                    {
                        sItem.IsSearchActive = true;
                        sItem.SectionDatasource.OfType<AuditQuestionItem>().Select(qItem =>
                        {
                            bool exists = SharedUtility.CompareStrings(qItem.Question.Title, text);
                            qItem.IsInvolvedInSearch = exists;
                            return qItem;
                        }).Count();
                    }

                    return sItem;
                }).Count();

                completion();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Filters the model's findings by question id; a missing Findings collection would throw
        /// here.
        /// </summary>
        public List<AuditDetailActionFinding> Findings(int questionId)
        {
            return DetailResponse.AuditModel.Findings.Where(item => item.QuestionId == questionId).ToList();
        }

        public List<AuditDetailActionFinding> Actions(int questionId)
        {
            return DetailResponse.AuditModel.Actions.Where(item => item.QuestionId == questionId).ToList();
        }


        /// <summary>
        /// Combines stored media with uploads that MediaUploadManager has saved for this audit but
        /// not yet sent. ToList makes a new list, so appending does not alter the model's own
        /// collection.
        /// </summary>
        public List<AuditDetailAttachments> AllMediaAttachments()
        {
            List<AuditDetailAttachments> mediaAttachments = DetailResponse?.AuditModel?.MediaAttachment?.ToList();

            var tempMediaUploads = MediaUploadManager.GetSavedObjects(MediaParentType.Audit, AuditID(), 0, 0);

            if (tempMediaUploads != null)
            {
                mediaAttachments.AddRange(tempMediaUploads);
            }

            return mediaAttachments;
        }

        public List<AuditActionSubtypes> FindingSubtypes()
        {
            return (DetailResponse.AuditModel.FindingSubtypes).ToList();
        }

        public List<AuditActionSubtypes> ActionSubtypes()
        {
            return (DetailResponse.AuditModel.ActionSubtypes).ToList();
        }

        /// <summary>
        /// Returns 0 when the model has no internal id.
        /// </summary>
        public int AuditID()
        {
            return DetailResponse.AuditModel.InternalId.GetValueOrDefault();
        }

        /// <summary>
        /// Runs inside RealmManager.Update; if any link in the chain is null, nothing is added.
        /// </summary>
        public void AddMedia(AuditDetailAttachments mediaAttachment)
        {
            RealmManager.Update(() =>
            {
                DetailResponse?.AuditModel?.MediaAttachment?.Add(mediaAttachment);
            });
        }


        /// <summary>
        /// Sends a GET to the detail URL for the audit id and stamps Tag and Username the same way
        /// CallSaveApi does, so the result can be stored under the same key. Returns null on any
        /// exception.
        /// </summary>
        private AuditDetailResponse CallAuditDetailApi(int auditId, ProgressChangedHandler handler, bool isInDraftDtate)
        {
            try
            {

                #region Detail API
                string postDataStr = auditId.ToString();
                eHttpMethod requestType = eHttpMethod.GET;

                Dictionary<string, string> headers = new Dictionary<string, string>{
                { "Authorization", SharedAppManager.Instance.AccessToken },
                { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                { "Platform", "Mobile" }
            };

                AuditDetailResponse response = RequestHelper.GetResponse<AuditDetailResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditDetailUrl, postDataStr, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = requestType,
                    ContentType = eContentType.JSON,
                }, false, handler);

                if (response != null && response.AuditModel != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.AuditModel.InternalId.GetValueOrDefault());
                    response.Username = SharedAppManager.Instance.UserName;
                }
                #endregion

                return response;
            }
            catch (Exception e)
            {

            }
            return null;
        }


        /// <summary>
        /// The offline and null-response cases report false with one localized message. Server
        /// errors report false with both the messages and the error models. Otherwise the stored
        /// record is updated and true is reported.
        /// </summary>
        public async void GetRecordLastUpdateDetails(int recordId, ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            RecordLastUpdatedModel tempResp = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.Offline.Localised() }, null);
                return;
            }

            await Task.Factory.StartNew(() =>
            {
                tempResp = CommonNetworkModel.CallRecordLastUpdateAPI(recordId.ToString(), handler);
            });

            if (tempResp == null)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() }, null);
                return;
            }
            else if (tempResp.Errors.Count > 0)
            {
                completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());
                return;
            }

            RecordLastUpdatedModel recordLastUpdatedModel = tempResp;
            // Since recordId is an int, this calls the virtual instance overload, not the static
            // string one, so MobileUpdatedDateTime is not changed on this path.
            AddRecordLastUpdateToRecord(recordId, recordLastUpdatedModel);
            // recordLastUpdatedModel cannot be null at this point, so this always reports true.
            completion?.Invoke(recordLastUpdatedModel != null, null, null);
        }

        /// <summary>
        /// Follows the same lookup and attach-or-copy rule as the static string overload, but
        /// matches the int id directly and leaves MobileUpdatedDateTime alone. Being virtual, it
        /// can be overridden.
        /// </summary>
        public virtual void AddRecordLastUpdateToRecord(int recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var realmsAudits = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            try
            {
                AuditDetailModel savedRecord = realmsAudits.FirstOrDefault(o => o.AuditModel.InternalId == recordID)?.AuditModel;

                if (savedRecord != null)
                {
                    // If the record has no block, the incoming model is attached; otherwise its
                    // three fields are copied into the existing block.
                    if (savedRecord.DetailLastUpdated is null)
                    {
                        RealmManager.Update(() =>
                        {
                            savedRecord.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            savedRecord.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            savedRecord.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            savedRecord.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
