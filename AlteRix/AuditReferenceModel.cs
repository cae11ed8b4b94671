/*
 * Keeps the references attached to an audit, question or record form (files, text or URL links,
 * and system records) and moves them between the editing screen, the local Realm database and the
 * server. A constructor sorts the incoming references into one list per kind and builds three
 * fixed sections, each with its own table view model. Edits add entries flagged IsOffline, or move
 * entries into the Removed* lists. SaveReferences then writes those edits into whichever screen
 * model was stored in the shared static activity field. The static upload methods later read the
 * stored detail response on worker threads, delete removed items, upload offline ones and clear
 * IsOffline for each item that succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;

namespace AlteRix
{
    /// <summary>
    /// Instance members hold the editing state of one reference screen. The static upload and
    /// delete methods use no instance state: they work only from their arguments, Realm and
    /// SharedAppManager.
    /// </summary>
    public class AuditReferenceModel
    {
        /// <summary>
        /// Holds exactly three sections, built by ConstructDatasource in a fixed order (file, URL,
        /// system record). Position i here matches position i in AuditRefTableViewControllers.
        /// </summary>
        public List<FiltersSectionList> DataSource { get; set; } = new List<FiltersSectionList>();
        /// <summary>
        /// Filled by LoadEventData from the stored record types. GetSystemRecordTypes(EventTypes)
        /// later splits an entry's Key on "|" and only sends a request when there are exactly two
        /// parts.
        /// </summary>
        public List<EventTypes> EventsTypeList = new List<EventTypes>();
        /// <summary>
        /// Holds the references whose Type is "File". IsMandatoryFieldsCompleted requires every
        /// entry here to have a non-empty Title before saving.
        /// </summary>
        public List<AuditDetailAttachments> DocumentReferences = new List<AuditDetailAttachments>();
        /// <summary>
        /// Holds the link references. SaveAuditURLReference appends entries here with Type "Text /
        /// Link" and IsOffline set.
        /// </summary>
        public List<AuditDetailAttachments> TextLinkReferences = new List<AuditDetailAttachments>();
        public List<AuditSystemReferences> SystemRecordReferences = new List<AuditSystemReferences>();
        /// <summary>
        /// The three Removed* lists are filled by RemoveAuditReferencesFromSelection. The save
        /// methods read them to find the matching stored copy by Title and FileName, or by Title
        /// and State for system records.
        /// </summary>
        public List<AuditDetailAttachments> RemovedDocumentReferences = new List<AuditDetailAttachments>();
        public List<AuditDetailAttachments> RemovedTextLinkReferences = new List<AuditDetailAttachments>();
        public List<AuditSystemReferences> RemovedSystemRecordReferences = new List<AuditSystemReferences>();
        /// <summary>
        /// Rebuilt by RefreshSearchResults from the search results stored under
        /// SystemRecordResultsTag. It is separate from the selected SystemRecordReferences.
        /// </summary>
        public List<AuditSystemReferences> SystemRecordSearchResults = new List<AuditSystemReferences>();

        public int RecordId;
        /// <summary>
        /// Stamped onto every link reference that SaveAuditURLReference creates.
        /// </summary>
        public int QuestionId;
        /// <summary>
        /// Copied into each table view model when CreateAuditRefViewControllers runs, so it must be
        /// set before that call. Only the second constructor sets it; the other two leave it false.
        /// </summary>
        public bool ViewOnly;

        /// <summary>
        /// Static, so one value is shared by every instance. Each call to the second constructor
        /// replaces it for all instances, and the first and third constructors leave the previous
        /// value in place. The three save methods choose their target model by its runtime type.
        /// </summary>
        private static object activity;

        /// <summary>
        /// Called at the end of SaveReferences. Only the second constructor sets it, so
        /// SaveReferences requires an instance built that way with a non-null completion.
        /// </summary>
        private Action _completion;

        /// <summary>
        /// Holds one view model per DataSource section, in the same order, so
        /// GetAuditReferenceTypeFromIndex can map a table section index to its reference kind.
        /// </summary>
        public List<AuditRefTableViewModel> AuditRefTableViewControllers = new List<AuditRefTableViewModel>();
        /// <summary>
        /// Only read back through GetFileSizeInBytes. The third constructor never sets it, so it
        /// stays 0 there.
        /// </summary>
        private long FileSizeLimitInBytes;
        /// <summary>
        /// The second constructor stores the caller's list object here, so changes made through
        /// either reference are seen by both.
        /// </summary>
        public List<object> AuditRefrenes = new List<object>();
        /// <summary>
        /// Collects only the removed references whose IsOffline was false, that is, entries the
        /// server already holds.
        /// </summary>
        public List<object> RemovedReferences = new List<object>();
        public List<object> AddReferences = new List<object>();


        /// <summary>
        /// Starts with empty reference lists and builds the sections and their view models. It sets
        /// no activity or completion, so a later SaveReferences call has no target to write into.
        /// </summary>
        public AuditReferenceModel(long fileSizeLimitInBytes, int recordId = 0, int questionId = 0)
        {
            FileSizeLimitInBytes = fileSizeLimitInBytes;
            RecordId = recordId;
            QuestionId = questionId;
            ConstructDatasource();
            CreateAuditRefViewControllers();
        }

        /// <summary>
        /// Sorts the given references into the per-kind lists and remembers the screen model
        /// (activity) and the completion that SaveReferences will use. RecordId, QuestionId and
        /// ViewOnly are set before the view models are built, so those models get the right
        /// ViewOnly value.
        /// </summary>
        public AuditReferenceModel(long fileSizeLimitInBytes, List<object> auditRefrenes, int recordId = 0, int questionId = 0, bool viewOnly = false, Action completion = null, object ativity = null)
        {
            AuditRefrenes = auditRefrenes;
            FileSizeLimitInBytes = fileSizeLimitInBytes;
            RecordId = recordId;
            QuestionId = questionId;
            ViewOnly = viewOnly;
            _completion = completion;
            activity = ativity;
            EventsTypeList.Clear();
            DocumentReferences.Clear();
            TextLinkReferences.Clear();
            SystemRecordReferences.Clear();
            RemovedDocumentReferences.Clear();
            RemovedTextLinkReferences.Clear();
            RemovedSystemRecordReferences.Clear();
            // Each AuditDetailAttachments with Type "File" becomes a document, and any other
            // attachment Type becomes a link. For example, the types "File", "Text / Link" and
            // "File" give two documents and one link.
            foreach (var obj in auditRefrenes)
            {
                if (obj is AuditDetailAttachments)
                {
                    var attachment = obj as AuditDetailAttachments;
                    if (attachment.Type == "File")
                    {
                        DocumentReferences.Add(attachment);
                    }
                    else
                    {
                        TextLinkReferences.Add(attachment);
                    }
                }
                else
                {
                    // Every object that is not an AuditDetailAttachments is cast with as. An
                    // object of some third type therefore becomes a null entry in
                    // SystemRecordReferences.
                    SystemRecordReferences.Add(obj as AuditSystemReferences);
                }
            }
            // Sections are built first because CreateAuditRefViewControllers creates one view
            // model per DataSource entry.
            ConstructDatasource();
            CreateAuditRefViewControllers();
        }
        /// <summary>
        /// Rebuilds EventsTypeList from the record types that CallSystemRecordTypesAPI stored in
        /// Realm. Each stored RecordTypeModel becomes one entry with the same key and name.
        /// </summary>
        public void LoadEventData()
        {
            if (EventsTypeList != null)
            {
                EventsTypeList.Clear();
            }

            List<EventTypes> values = new List<EventTypes>();
            // Reads the object stored under SystemRecordTypesTag. If nothing was stored, or the
            // stored object has no model list, EventsTypeList stays empty after the Clear above.
            var allRecordTypes = RealmManager.GetObject<SystemRecordTypeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.SystemRecordTypesTag));
            if (allRecordTypes != null && allRecordTypes.RecordTypesModel != null)
            {
                foreach (RecordTypeModel recordType in allRecordTypes.RecordTypesModel)
                {
                    var newRow = new EventTypes { Key = recordType.RecordTypeKey, Name = recordType.RecordType };
                    EventsTypeList.Add(newRow);
                }
            }
        }

        /// <summary>
        /// Only documents are checked: links and system records never block. An empty document list
        /// returns true, and the first document with a null or empty Title returns false.
        /// </summary>
        public bool IsMandatoryFieldsCompleted()
        {
            foreach (var doc in DocumentReferences)
            {
                if (string.IsNullOrEmpty(doc.Title))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Filters the system records that CallSystemRecordsByType stored and turns each match into
        /// an AuditSystemReferences in SystemRecordSearchResults.
        /// </summary>
        public void RefreshSearchResults(string searchText)
        {
            var mSystemSearchRecords = RealmManager.GetObject<SystemRecordsResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.SystemRecordResultsTag));
            if (mSystemSearchRecords != null && mSystemSearchRecords.JSON.Count > 0)
            {
                // Only the record's name and prefix are upper-cased, so a match needs searchText
                // to be upper case already. For example, "PUMP" matches a name "Pump A", but
                // "pump" does not. An empty searchText matches every record.
                var result = mSystemSearchRecords.JSON.ToList().FindAll(x => x.name.ToUpper().Contains(searchText) || x.prefixNumber.ToUpper().Contains(searchText));
                // The clear happens only inside this branch. When nothing is stored, or the stored
                // list is empty, the previous search results stay as they were.
                SystemRecordSearchResults.Clear();
                foreach (var item in result)
                {
                    AuditSystemReferences auditRecords = new AuditSystemReferences();
                    // The numeric id is kept as a string. uploadSystemRecord later sends this
                    // InternalId to the server when the record is saved.
                    auditRecords.InternalId = item.id.ToString();
                    auditRecords.Title = item.name;
                    auditRecords.PrefixNumber = item.prefixNumber;
                    auditRecords.ImageClassName = item.ImageClassName;
                    SystemRecordSearchResults.Add(auditRecords);
                }
            }
        }
        public long GetFileSizeInBytes()
        {
            return FileSizeLimitInBytes;
        }

        /// <summary>
        /// Fetches the system record types on a worker thread and stores them in Realm for
        /// LoadEventData. The completion receives null when the fetch succeeded, or a list of
        /// messages when it failed. Being async void, the caller cannot await it and learns the
        /// outcome only through the completion.
        /// </summary>
        public async void CallSystemRecordTypesAPI(Action<List<string>> completion)
        {

            try
            {
                List<string> errors = null;
                // The blocking request runs on a thread-pool task. The errors local is captured by
                // the lambda and read only after the await, so the completion sees the final
                // value.
                await Task.Factory.StartNew(() =>
                {
                    var response = GetSystemRecordTypes();
                    if (response == null)
                    {
                        // A null response means the request threw or failed. GetSystemRecordTypes
                        // turns every exception into null, so this case is reported as a generic
                        // connection error.
                        errors = new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() };
                        return;
                    }
                    if (response.Errors.Count > 0)
                    {
                        errors = response.Errors.Select(item => item.Message).ToList();
                        return;
                    }
                    // Stores the response under the tag set in GetSystemRecordTypes, which is the
                    // same tag LoadEventData reads from.
                    RealmManager.Add(response);
                });
                completion(errors);
            }
            catch (Exception ex)
            {
                // An exception here also reports null, the same value a successful fetch reports.
                completion(null);
            }
        }



        /// <summary>
        /// Sends a GET for the current user's system record types and tags the response so it can
        /// be stored and found again in Realm.
        /// </summary>
        private SystemRecordTypeResponse GetSystemRecordTypes()
        {
            try
            {
                // Every server call in this class sends these three headers: the access token, the
                // customer license id and the platform, all read from SharedAppManager at call
                // time.
                var additionalHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                var response = AlteRix.Services.RequestHelper.GetResponse<SystemRecordTypeResponse>(new AlteRix.Services.RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetSystemRecordTypes, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = AlteRix.Services.eHttpMethod.GET,
                    ContentType = AlteRix.Services.eContentType.JSON
                });
                // If GetResponse returns null, this line throws. The catch below then turns that
                // into a null result.
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.SystemRecordTypesTag);
                response.Username = SharedAppManager.Instance.UserName;
                return response;
            }
            catch (Exception e)
            {
                if (e?.HResult == -2146233088)
                {
                }
                // Every failure returns null, which CallSystemRecordTypesAPI reports as a
                // connection error.
                return null;
            }
        }
        /// <summary>
        /// Same flow as CallSystemRecordTypesAPI, but for the records of one type. Here an
        /// exception reports the connection error message, not null.
        /// </summary>
        public async void CallSystemRecordsByType(EventTypes eventType, Action<List<string>> completion)
        {

            try
            {
                List<string> errors = null;
                await Task.Factory.StartNew(() =>
                {
                    var response = GetSystemRecordTypes(eventType);
                    if (response == null)
                    {
                        errors = new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() };
                        return;
                    }
                    if (response.Errors.Count > 0)
                    {
                        errors = response.Errors.Select(item => item.Message).ToList();
                        return;
                    }
                    // Stored under SystemRecordResultsTag, where RefreshSearchResults later reads
                    // it for filtering.
                    RealmManager.Add(response);
                });
                completion(errors);
            }
            catch (Exception ex)
            {
                 completion(new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() });
            }
        }

        /// <summary>
        /// Builds the records-by-type request from an EventTypes key. It returns null without a
        /// request when the key is empty or does not split into exactly two parts.
        /// </summary>
        private SystemRecordsResponse GetSystemRecordTypes(EventTypes eventType)
        {
            try
            {
                if (!string.IsNullOrEmpty(eventType.Key))
                {
                    // Splitting "A|B" gives record type "A" and category "B". A key such as "A" or
                    // "A|B|C" gives one or three parts and returns null.
                    var splittedKey = eventType.Key.Split(new string[] { "|" }, StringSplitOptions.None);
                    if (splittedKey.Count() != 2)
                    {
                        return null;
                    }
                    var recordType = splittedKey[0];
                    var recordTypeCategory = splittedKey[1];
                    var additionalHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                    var response = AlteRix.Services.RequestHelper.GetResponse<SystemRecordsResponse>(new AlteRix.Services.RequestParams
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetSystemRecordsByType, recordType, recordTypeCategory, SharedAppManager.Instance.UserName),
                        AdditionalHeaders = additionalHeaders,
                        Method = AlteRix.Services.eHttpMethod.GET,
                        ContentType = AlteRix.Services.eContentType.JSON
                    });
                    // Tagged with SystemRecordResultsTag, not the record types tag, so these
                    // results do not overwrite the stored type list.
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.SystemRecordResultsTag);
                    response.Username = SharedAppManager.Instance.UserName;
                    return response;
                }
                return null;
            }
            catch (Exception e)
            {
                if (e?.HResult == -2146233088)
                {
                }
                return null;
            }
        }

        /// <summary>
        /// Copies three ready-made lists into this instance. FileSizeLimitInBytes, RecordId,
        /// QuestionId and ViewOnly keep their defaults. AddRange throws ArgumentNullException if
        /// any list is null.
        /// </summary>
        public AuditReferenceModel(List<AuditDetailAttachments> docs, List<AuditDetailAttachments> links, List<AuditSystemReferences> systemRecords)
        {
            DocumentReferences.Clear();
            TextLinkReferences.Clear();
            SystemRecordReferences.Clear();
            DocumentReferences.AddRange(docs);
            TextLinkReferences.AddRange(links);
            SystemRecordReferences.AddRange(systemRecords);
            ConstructDatasource();
            CreateAuditRefViewControllers();
        }

        /// <summary>
        /// Each of the three save methods checks the runtime type of activity and does nothing when
        /// it does not match. The completion runs afterwards and must not be null.
        /// </summary>
        public void SaveReferences()
        {
            SaveInOffline();
            SaveReferencesForConductAudit();
            SaveReferencesInQuestions();
            _completion();
        }

        /// <summary>
        /// Writes this screen's edits into the DetailResponse of an AuditCreateViewModel. New
        /// offline references are appended, and removed references are deleted directly with no
        /// Removed* bookkeeping.
        /// </summary>
        public void SaveInOffline()
        {
            if (activity != null && activity is AuditCreateViewModel)
            {
                var _controller = activity as AuditCreateViewModel;
                { // Saving in Offline DB
                    List<AuditDetailAttachments> originalDocs = new List<AuditDetailAttachments>();
                    List<AuditDetailAttachments> originalLinks = new List<AuditDetailAttachments>();
                    List<AuditSystemReferences> originalSysRecords = new List<AuditSystemReferences>();
                    foreach (var item in _controller.AuditReferences) //Saving all original references 
                    {
                        if (item is AuditDetailAttachments)
                        {
                            var attachment = item as AuditDetailAttachments;
                            if (attachment.Type == "Text / Link")
                            {
                                originalLinks.Add(attachment);
                            }
                            else if (attachment.Type == "File")
                            {
                                originalDocs.Add(attachment);
                            }
                        }
                        else if (item is AuditSystemReferences)
                        {
                            var attachment = item as AuditSystemReferences;
                            if (attachment.Type == "System Record")
                            {
                                originalSysRecords.Add(attachment);
                            }
                        }
                    }

                    // Only references created on this device (IsOffline) that have not yet been
                    // pushed (AlreadyAdded false) are appended. Setting AlreadyAdded means a
                    // second SaveReferences on the same lists does not add them twice.
                    var docs = DocumentReferences.FindAll(x => x.IsOffline == true && x.AlreadyAdded == false);
                    foreach (var doc in docs)
                    {
                        // Both changes are made inside RealmManager.Update, so the flag and the
                        // list change are written to the database.
                        RealmManager.Update(() => doc.AlreadyAdded = true);
                        RealmManager.Update(() => _controller.DetailResponse.DocumentAttachment.Add(doc));
                    }
                    foreach (var removeDoc in RemovedDocumentReferences)
                    {
                        // Only the first stored document with the same Title and FileName is
                        // removed. Two stored copies with equal title and file name lose just one
                        // copy per removal.
                        var isExist = _controller.DetailResponse.DocumentAttachment.ToList().FindAll(x => x.Title == removeDoc.Title && x.FileName == removeDoc.FileName);
                        if (isExist.Count > 0)
                        {
                            RealmManager.Update(() => _controller.DetailResponse.DocumentAttachment.Remove(isExist[0]));
                        }
                    }
                    var links = TextLinkReferences.FindAll(x => x.IsOffline == true && x.AlreadyAdded == false);
                    foreach (var text in links)
                    {
                        RealmManager.Update(() => text.AlreadyAdded = true);
                        RealmManager.Update(() => _controller.DetailResponse.TextReferences.Add(text));
                    }
                    foreach (var removeText in RemovedTextLinkReferences)
                    {
                        var isExist = _controller.DetailResponse.TextReferences.ToList().FindAll(x => x.Title == removeText.Title && x.FileName == removeText.FileName);
                        if (isExist.Count > 0)
                        {
                            RealmManager.Update(() => _controller.DetailResponse.TextReferences.Remove(isExist[0]));
                        }
                    }
                    var sysRecords = SystemRecordReferences.FindAll(x => x.IsOffline == true && x.AlreadyAdded == false);
                    foreach (var sysRecord in sysRecords)
                    {
                        RealmManager.Update(() => sysRecord.AlreadyAdded = true);
                        RealmManager.Update(() => _controller.DetailResponse.SystemReferences.Add(sysRecord));
                    }
                    foreach (var removeSys in RemovedSystemRecordReferences)
                    {
                        // System records are matched by Title and State instead of FileName.
                        var isExist = _controller.DetailResponse.SystemReferences.ToList().FindAll(x => x.Title == removeSys.Title && x.State == removeSys.State);
                        if (isExist.Count > 0)
                        {
                            RealmManager.Update(() => _controller.DetailResponse.SystemReferences.Remove(isExist[0]));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same steps as SaveInOffline, but on the audit model of an AuditDetailViewModel. Removed
        /// items the server already holds are queued for deletion rather than simply dropped.
        /// </summary>
        public void SaveReferencesForConductAudit()
        {
            if (activity != null && activity is AuditDetailViewModel)
            {
                var _controller = activity as AuditDetailViewModel;
                { // Saving in Offline DB
                    var docs = DocumentReferences.FindAll(x => x.IsOffline == true && x.AlreadyAdded == false);
                    foreach (var doc in docs)
                    {
                        RealmManager.Update(() => doc.AlreadyAdded = true);
                        RealmManager.Update(() => _controller.DetailResponse.AuditModel.DocumentAttachment.Add(doc));
                    }
                    foreach (var removeDoc in RemovedDocumentReferences)
                    {
                        var isExist = _controller.DetailResponse.AuditModel.DocumentAttachment.ToList().FindAll(x => x.Title == removeDoc.Title && x.FileName == removeDoc.FileName);
                        // An item that is not IsOffline exists on the server. It is moved into
                        // RemovedDetailAttachments, which UploadSavedAttachmentsData later reads
                        // to send the delete request.
                        if (isExist.Count > 0 && !isExist[0].IsOffline) //if already exist then move to removed list
                        {
                            RealmManager.Update(() => _controller.DetailResponse.AuditModel.DocumentAttachment.Remove(isExist[0]));
                            RealmManager.Update(() => _controller.DetailResponse.AuditModel.RemovedDetailAttachments.Add(isExist[0]));
                        }
                        else if (isExist.Count > 0 && isExist[0].IsOffline)
                        {
                            // An offline item was never uploaded, so removing it locally is
                            // enough.
                            RealmManager.Update(() => _controller.DetailResponse.AuditModel.DocumentAttachment.Remove(isExist[0]));
                        }
                    }
                    var links = TextLinkReferences.FindAll(x => x.IsOffline == true && x.AlreadyAdded == false);
                    foreach (var text in links)
                    {
                        RealmManager.Update(() => text.AlreadyAdded = true);
                        RealmManager.Update(() => _controller.DetailResponse.AuditModel.TextReferences.Add(text));
                    }
                    foreach (var removeText in RemovedTextLinkReferences)
                    {
                        var isExist = _controller.DetailResponse.AuditModel.TextReferences.ToList().FindAll(x => x.Title == removeText.Title && x.FileName == removeText.FileName);
                        if (isExist.Count > 0 && !isExist[0].IsOffline) //if already exist then move to removed list
                        {
                            RealmManager.Update(() => _controller.DetailResponse.AuditModel.TextReferences.Remove(isExist[0]));
                            // Links and documents share the single RemovedDetailAttachments list.
                            // UploadSavedAttachmentsData tells them apart only by their reference
                            // ids.
                            RealmManager.Update(() => _controller.DetailResponse.AuditModel.RemovedDetailAttachments.Add(isExist[0]));
                        }
                        else if (isExist.Count > 0 && isExist[0].IsOffline)
                        {
                            RealmManager.Update(() => _controller.DetailResponse.AuditModel.TextReferences.Remove(isExist[0]));
                        }
                    }
                    var sysRecords = SystemRecordReferences.FindAll(x => x.IsOffline == true && x.AlreadyAdded == false);
                    foreach (var sysRecord in sysRecords)
                    {
                        RealmManager.Update(() => sysRecord.AlreadyAdded = true);
                        RealmManager.Update(() => _controller.DetailResponse.AuditModel.SystemReferences.Add(sysRecord));
                    }
                    foreach (var removeSys in RemovedSystemRecordReferences)
                    {
                        var isExist = _controller.DetailResponse.AuditModel.SystemReferences.ToList().FindAll(x => x.Title == removeSys.Title && x.State == removeSys.State);
                        // Server-side system records go to RemovedSystemReferences, which the
                        // upload processes before the removed attachments.
                        if (isExist.Count > 0 && !isExist[0].IsOffline) //if already exist then move to removed list
                        {
                            RealmManager.Update(() => _controller.DetailResponse.AuditModel.SystemReferences.Remove(isExist[0]));
                            RealmManager.Update(() => _controller.DetailResponse.AuditModel.RemovedSystemReferences.Add(isExist[0]));
                        }
                        else if (isExist.Count > 0 && isExist[0].IsOffline)
                        {
                            RealmManager.Update(() => _controller.DetailResponse.AuditModel.SystemReferences.Remove(isExist[0]));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same add and remove rules as SaveReferencesForConductAudit to the
        /// DetailModel of an AuditQuestionsViewModel.
        /// </summary>
        public void SaveReferencesInQuestions()
        {
            if (activity != null && activity is AuditQuestionsViewModel)
            {
                var _controller = activity as AuditQuestionsViewModel;
                { // Saving in Offline DB
                    var docs = DocumentReferences.FindAll(x => x.IsOffline == true && x.AlreadyAdded == false);
                    foreach (var doc in docs)
                    {
                        RealmManager.Update(() => doc.AlreadyAdded = true);
                        RealmManager.Update(() => _controller.DetailModel.DocumentAttachment.Add(doc));
                    }
                    foreach (var removeDoc in RemovedDocumentReferences)
                    {
                        var isExist = _controller.DetailModel.DocumentAttachment.ToList().FindAll(x => x.Title == removeDoc.Title && x.FileName == removeDoc.FileName);
                        if (isExist.Count > 0 && !isExist[0].IsOffline) //if already exist then move to removed list
                        {
                            RealmManager.Update(() => _controller.DetailModel.DocumentAttachment.Remove(isExist[0]));
                            RealmManager.Update(() => _controller.DetailModel.RemovedDetailAttachments.Add(isExist[0]));
                        }
                        else if (isExist.Count > 0 && isExist[0].IsOffline)
                        {
                            RealmManager.Update(() => _controller.DetailModel.DocumentAttachment.Remove(isExist[0]));
                        }
                    }
                    var links = TextLinkReferences.FindAll(x => x.IsOffline == true && x.AlreadyAdded == false);
                    foreach (var text in links)
                    {
                        RealmManager.Update(() => text.AlreadyAdded = true);
                        RealmManager.Update(() => _controller.DetailModel.TextReferences.Add(text));
                    }
                    foreach (var removeText in RemovedTextLinkReferences)
                    {
                        var isExist = _controller.DetailModel.TextReferences.ToList().FindAll(x => x.Title == removeText.Title && x.FileName == removeText.FileName);
                        if (isExist.Count > 0 && !isExist[0].IsOffline) //if already exist then move to removed list
                        {
                            RealmManager.Update(() => _controller.DetailModel.TextReferences.Remove(isExist[0]));
                            RealmManager.Update(() => _controller.DetailModel.RemovedDetailAttachments.Add(isExist[0]));
                        }
                        else if (isExist.Count > 0 && isExist[0].IsOffline)
                        {
                            RealmManager.Update(() => _controller.DetailModel.TextReferences.Remove(isExist[0]));
                        }
                    }
                    var sysRecords = SystemRecordReferences.FindAll(x => x.IsOffline == true && x.AlreadyAdded == false);
                    foreach (var sysRecord in sysRecords)
                    {
                        RealmManager.Update(() => sysRecord.AlreadyAdded = true);
                        RealmManager.Update(() => _controller.DetailModel.SystemReferences.Add(sysRecord));
                    }
                    foreach (var removeSys in RemovedSystemRecordReferences)
                    {
                        var isExist = _controller.DetailModel.SystemReferences.ToList().FindAll(x => x.Title == removeSys.Title && x.State == removeSys.State);
                        if (isExist.Count > 0 && !isExist[0].IsOffline) //if already exist then move to removed list
                        {
                            RealmManager.Update(() => _controller.DetailModel.SystemReferences.Remove(isExist[0]));
                            RealmManager.Update(() => _controller.DetailModel.RemovedSystemReferences.Add(isExist[0]));
                        }
                        else if (isExist.Count > 0 && isExist[0].IsOffline)
                        {
                            RealmManager.Update(() => _controller.DetailModel.SystemReferences.Remove(isExist[0]));
                        }
                    }
                }
            }
        }
        public void UploadReferences()
        {
        }

        /// <summary>
        /// Rebuilds the three sections in a fixed order: upload file at index 0, add URL at index 1
        /// and system record at index 2.
        /// </summary>
        private void ConstructDatasource()
        {
            DataSource.Clear();
            FiltersSectionList uploadSection = new FiltersSectionList();
            uploadSection.SectionTitle = DisplayStrings.References.UploadFile.Localised();
            // SectionName is a fixed English key that GetAuditReferenceType matches. SectionTitle
            // is the localised text shown to the user.
            uploadSection.SectionName = "Upload File";
            DataSource.Add(uploadSection);

            FiltersSectionList urlSection = new FiltersSectionList();
            urlSection.SectionTitle = DisplayStrings.References.AddURL.Localised();
            urlSection.SectionName = "Add URL";
            DataSource.Add(urlSection);

            FiltersSectionList sysSection = new FiltersSectionList();
            sysSection.SectionTitle = DisplayStrings.References.SystemRecord.Localised();
            sysSection.SectionName = "System Record";
            DataSource.Add(sysSection);
        }

        /// <summary>
        /// Builds a link reference from the form options. The first option's Name is the title and
        /// the last option's Name is the URL, so with a single option both values are the same.
        /// </summary>
        public void SaveAuditURLReference(List<FilterOption> filterOptions, Action completion)
        {
            // First throws InvalidOperationException when filterOptions is empty.
            var title = filterOptions.First().Name;
            var url = filterOptions.Last().Name;
            // With an empty title nothing is added and completion is not called.
            if (!string.IsNullOrEmpty(title))
            {
                // IsOffline is set so the save methods push the reference into the stored model,
                // and so the upload methods send it to the server later.
                AuditDetailAttachments reference = new AuditDetailAttachments()
                {
                    Type = "Text / Link",
                    Url = url,
                    Title = title,
                    Detail = new AuditReferencesResponseModel()
                    {
                        Title = title,
                        Url = url,
                    },
                    QuestionId = QuestionId,
                    IsOffline = true
                };
                TextLinkReferences.Add(reference);
                completion();
            }
        }

        /// <summary>
        /// Creates one table view model per section, each with the current ViewOnly and the kind
        /// derived from its SectionName.
        /// </summary>
        private void CreateAuditRefViewControllers()
        {
            AuditRefTableViewControllers.Clear();
            foreach (var section in DataSource)
            {
                var controller = new AuditRefTableViewModel();
                {
                    controller.ViewOnly = ViewOnly;
                    controller.AuditReferenceType = GetAuditReferenceType(section.SectionName);
                }
                AuditRefTableViewControllers.Add(controller);
            }
        }
        /// <summary>
        /// Any name other than the three keys falls back to File.
        /// </summary>
        private AuditReferenceTypeEnum GetAuditReferenceType(string SectionTitle)
        {
            switch (SectionTitle)
            {
                case "Add URL":
                    return AuditReferenceTypeEnum.Url;
                case "Upload File":
                    return AuditReferenceTypeEnum.File;
                case "System Record":
                    return AuditReferenceTypeEnum.SystemRecord;
            }
            return AuditReferenceTypeEnum.File;
        }
        /// <summary>
        /// Returns true when the list for the given kind has at least one entry. An enum value
        /// outside the three handled cases returns false.
        /// </summary>
        public bool IsDataAvailableForReference(AuditReferenceTypeEnum auditReferenceTypeEnum)
        {
            switch (auditReferenceTypeEnum)
            {
                case AuditReferenceTypeEnum.Url:
                    if (TextLinkReferences.Count > 0)
                    {
                        return true;
                    }
                    return false;
                case AuditReferenceTypeEnum.File:
                    if (DocumentReferences.Count > 0)
                    {
                        return true;
                    }
                    return false;
                case AuditReferenceTypeEnum.SystemRecord:
                    if (SystemRecordReferences.Count > 0)
                    {
                        return true;
                    }
                    return false;
            }
            return false;
        }
        /// <summary>
        /// Index 0 gives File, 1 gives Url and 2 gives SystemRecord, following the section order.
        /// An index outside 0 to 2 throws ArgumentOutOfRangeException.
        /// </summary>
        public AuditReferenceTypeEnum GetAuditReferenceTypeFromIndex(int index)
        {
            var desc = AuditRefTableViewControllers[index];
            return desc.AuditReferenceType;
        }

        /// <summary>
        /// A null argument is ignored. Any Type other than "Text / Link" is treated as a document.
        /// </summary>
        public void RemoveAuditReferencesFromSelection(AuditDetailAttachments auditReference)
        {
            if (auditReference != null)
            {
                if (auditReference.Type == "Text / Link")
                {
                    // Only references the server already knows are also added to
                    // RemovedReferences. Every removed entry goes to the matching Removed* list,
                    // which the save methods read.
                    if (auditReference.IsOffline == false)
                    {
                        RemovedReferences.Add(auditReference);
                    }
                    RemovedTextLinkReferences.Add(auditReference);
                    TextLinkReferences.Remove(auditReference);
                }
                else
                {
                    if (auditReference.IsOffline == false)
                    {
                        RemovedReferences.Add(auditReference);
                    }
                    RemovedDocumentReferences.Add(auditReference);
                    DocumentReferences.Remove(auditReference);
                }
            }
        }
        /// <summary>
        /// This overload has no null check, so a null argument throws NullReferenceException at the
        /// IsOffline read.
        /// </summary>
        public void RemoveAuditReferencesFromSelection(AuditSystemReferences auditReference)
        {
            if (auditReference.IsOffline == false)
            {
                RemovedReferences.Add(auditReference);
            }
            RemovedSystemRecordReferences.Add(auditReference);
            SystemRecordReferences.Remove(auditReference);
        }

        /// <summary>
        /// Runs the link upload on a worker thread and reports true only for a non-null response
        /// with no errors. The inner call is given a null completion, so the result is reported
        /// only here.
        /// </summary>
        public async static Task uploadTextReferences(int auditID, AuditDetailAttachments TextReference, string url, string urlTitle, Action<bool> completion)
        {
            HeaderCardResponse response = null;
            await Task.Factory.StartNew(() =>
            {
                response = CallUploadTextReferenceAPI(auditID, TextReference, url, urlTitle, null);
            });
            completion?.Invoke(response != null && !(response.Errors.Count > 0));
        }
        /// <summary>
        /// The title and URL are formatted into the request URL, with null values replaced by empty
        /// strings. The POST body is an empty dictionary. Any exception returns null.
        /// </summary>
        private static HeaderCardResponse CallUploadTextReferenceAPI(int auditID, AuditDetailAttachments TextReference, string url, string urlTitle, Action<bool> completion)
        {

            try
            {
                var additionalHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                var postData = new Dictionary<string, string> { };
                urlTitle = urlTitle ?? "";
                url = url ?? "";
                var response = AlteRix.Services.RequestHelper.GetResponse<HeaderCardResponse>(new AlteRix.Services.RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.SaveTextLinkReferences, auditID, SharedAppManager.Instance.UserName, urlTitle, url),
                    AdditionalHeaders = additionalHeaders,
                    Method = AlteRix.Services.eHttpMethod.POST,
                    PostData = postData,
                    ContentType = AlteRix.Services.eContentType.JSON
                });
                completion?.Invoke(response != null && response.Errors.Count <= 0);
                return response;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Posts one system record by its InternalId for the given audit. Success means a non-null
        /// response with no errors.
        /// </summary>
        public async static Task uploadSystemRecord(int auditID, string InternalId, Action<bool> completion)
        {
            HeaderCardResponse response = null;
            await Task.Factory.StartNew(() =>
            {
                response = CallUploadSystemReferenceAPI(auditID, InternalId, null);
            });
            completion?.Invoke(response != null && !(response.Errors.Count > 0));
        }
        private static HeaderCardResponse CallUploadSystemReferenceAPI(int auditID, string InternalId, Action<bool> completion)
        {

            try
            {
                var additionalHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                var postData = new Dictionary<string, string> { };
                var response = AlteRix.Services.RequestHelper.GetResponse<HeaderCardResponse>(new AlteRix.Services.RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.SaveSystemRecordReferences, auditID, InternalId, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = AlteRix.Services.eHttpMethod.POST,
                    PostData = postData,
                    ContentType = AlteRix.Services.eContentType.JSON
                });
                completion?.Invoke(response != null && !(response.Errors.Count > 0));
                return response;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Reports success whenever the upload returned response content. Failures and exceptions
        /// yield null, which reports false.
        /// </summary>
        public async static Task uploadFileReferences(int auditID, string fileData, string fileTitle, Action<bool> completion, bool isMedia = false)
        {
            string response = null;
            await Task.Factory.StartNew(() =>
            {
                response = CallUploadFileReferenceAPIAsync(auditID, fileData, fileTitle, null, isMedia);
            });
            completion?.Invoke(response != null);
            return;
        }
        /// <summary>
        /// Sends the file as a multipart POST through RestSharp instead of RequestHelper, with the
        /// title in the URL and headers added one by one. It returns the response body only when
        /// RestSharp reports success, and null otherwise.
        /// </summary>
        private static string CallUploadFileReferenceAPIAsync(int auditID, string fileData, string fileTitle, Action<bool> completion, bool isMedia = false)
        {
            try
            {
                try
                {
                    // Start Upload Here

                    var platform = "Mobile";
                    // The file title goes into the URL through AppAPI.SaveFileReferences, together
                    // with the audit id and user name.
                    string effectiveURL = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.SaveFileReferences, auditID, SharedAppManager.Instance.UserName, fileTitle);
                    var restClient = new RestClient(effectiveURL);
                    restClient.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    // Takes the text after the last "/": "docs/15/a.pdf" gives "a.pdf". With no
                    // "/" at all, LastIndexOf gives -1, so the whole string is kept.
                    string fName = fileData.Substring(fileData.LastIndexOf("/") + 1) ?? fileData;
                    // For media the content type comes from the file name's extension. Other files
                    // are added with a null content type.
                    if (isMedia)
                    {
                        request.AddHeader("Content-Disposition", "title=\"titlehere\";filename=\"file.png\"");
                        request.AddFile("bridge", fileData, MediaUploadManager.GettMimeTypeFromExtension(fName));
                    }
                    else
                    {
                        request.AddHeader("Content-Disposition", "title=\"titlehere\";filename=\"file.png\"");
                        request.AddFile("bridge", fileData, null);
                    }
                    request.AddHeader("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
                    request.AddHeader("Authorization", SharedAppManager.Instance.AccessToken);
                    // Unlike the RequestHelper calls, this request also sends the user name as a
                    // header.
                    request.AddHeader("Username", SharedAppManager.Instance.UserName);
                    request.AddHeader("Platform", platform);
                    // Each tracking header configured in AppSettings is appended, and none are
                    // added when that collection is null or empty.
                    if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                    {
                        foreach (var header in AppSettings.TrackingHeaders)
                            request.AddHeader(header.Key, header.Value);
                    }
                    var restResponse = restClient.Execute(request);
                    Console.WriteLine(restResponse.Content);
                    completion?.Invoke(restResponse != null);
                    return restResponse.IsSuccessful ? restResponse.Content : null;
                }
                catch (System.Exception ex) { throw ex; }
            }
            catch (Exception e)
            {
                return null;
            }

        }
        /// <summary>
        /// Runs the delete on a worker thread and passes the caller's completion straight through.
        /// If the request throws, the completion is never called.
        /// </summary>
        public async static Task DeleteTextAndFileReferences(int auditID, int fileReferenceId, Action<bool> completion)
        {
            await Task.Factory.StartNew(() =>
            {
                CallDeleteTextAndFileReferenceAPI(auditID, fileReferenceId, completion);
            });
        }
        /// <summary>
        /// Deletes an attachment by reference id and returns the raw response, or null on failure,
        /// for the caller to inspect.
        /// </summary>
        public async static Task<HeaderCardResponse> DeleteAuditImages(int auditID, int fileReferenceId)
        {
            HeaderCardResponse response = null;
            await Task.Factory.StartNew(() =>
            {
                response = CallDeleteTextAndFileReferenceAPI(auditID, fileReferenceId, null);
            });
            return response;
        }
        /// <summary>
        /// Posts the delete for one file or link reference. The completion gets true only for a
        /// non-null response with no errors, and an exception returns null without calling it.
        /// </summary>
        private static HeaderCardResponse CallDeleteTextAndFileReferenceAPI(int auditID, int fileReferenceId, Action<bool> completion)
        {

            try
            {
                var additionalHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                var postData = new Dictionary<string, string> { };
                var response = AlteRix.Services.RequestHelper.GetResponse<HeaderCardResponse>(new AlteRix.Services.RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.DeleteFilesAndTextLinkReferences, auditID, fileReferenceId, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = AlteRix.Services.eHttpMethod.POST,
                    PostData = postData,
                    ContentType = AlteRix.Services.eContentType.JSON
                });
                completion?.Invoke(response != null && !(response.Errors.Count > 0));
                return response;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Same shape as DeleteTextAndFileReferences, but for system records identified by a string
        /// id.
        /// </summary>
        public async static Task DeleteSystemRecordReferences(int auditID, string sysReferenceId, Action<bool> completion)
        {
            await Task.Factory.StartNew(() =>
            {
                CallDeleteSystemRecordReferenceAPI(auditID, sysReferenceId, completion);
            });
        }
        /// <summary>
        /// Returns nothing. The outcome is reported only through the completion, which is skipped
        /// when an exception is caught.
        /// </summary>
        private static void CallDeleteSystemRecordReferenceAPI(int auditID, string sysReferenceId, Action<bool> completion)
        {

            try
            {
                var additionalHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                var postData = new Dictionary<string, string> { };
                var response = AlteRix.Services.RequestHelper.GetResponse<HeaderCardResponse>(new AlteRix.Services.RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.DeleteSystemRecordReferences, auditID, sysReferenceId, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = AlteRix.Services.eHttpMethod.POST,
                    PostData = postData,
                    ContentType = AlteRix.Services.eContentType.JSON
                });
                completion?.Invoke(response != null && !(response.Errors.Count > 0));
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Uploads the offline edits of one stored audit. Deletions and system record uploads run
        /// in parallel, while links and files are sent one at a time. After all of them finish, the
        /// Realm model is updated for each success. Being async void, it cannot be awaited and
        /// signals its end only through the completion.
        /// </summary>
        public async static void UploadSavedAttachmentsData(string path, int auditID, AuditDetailViewModel viewModel, Action<bool, string> completion, AuditPreviewViewModel auditPreviewViewModel = null)
        {
            // Wraps the callback so the final Invoke is skipped when completion is null.
            var _completion = new
            {
                Invoke = new Action<bool, string>((status, message) =>
                {
                    if (completion != null)
                    {
                        completion(status, message);
                    }
                })
            };

            // A stored AuditDetailResponse must exist for auditID. The removal loop dereferences
            // it without a null check.
            var mDetailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(auditID));
            AuditReferenceResponse AttachmentResponse = null;
            List<AuditDetailAttachments> RemovedDetailattachments = new List<AuditDetailAttachments>();
            List<AuditSystemReferences> RemovedAuditSystemReferences = new List<AuditSystemReferences>();
            List<AuditDetailAttachments> UploadedDetailattachments = new List<AuditDetailAttachments>();
            List<AuditSystemReferences> UploadedAuditSystemReferences = new List<AuditSystemReferences>();

            List<Task> allTasks = new List<Task>();

            // Removed system references are queued first, then removed attachments. Each delete
            // runs as its own task collected in allTasks.
            foreach (var removeAttachments in mDetailResponse.AuditModel.RemovedSystemReferences.Concat<object>(mDetailResponse.AuditModel.RemovedDetailAttachments))
            {
                if (removeAttachments is AuditDetailAttachments)
                {

                    try
                    {
                        // The id is Detail.Id when Detail is set and that id is not null,
                        // otherwise the attachment's own ID. For example, Detail null and ID 42
                        // gives 42.
                        var removeReferenceId = (removeAttachments as AuditDetailAttachments)?.Detail?.Id ?? (removeAttachments as AuditDetailAttachments).ID;
                        // An id of 0 sends no request, so the item stays in the removed list.
                        if (removeReferenceId != 0)
                        {
                            Action<bool> deleteCompletion = (success) =>
                            {
                                if (success)
                                {
                                    RemovedDetailattachments?.Add(removeAttachments as AuditDetailAttachments);
                                }
                            };
                            allTasks.Add(Task.Run(async () => await DeleteTextAndFileReferences(auditID, removeReferenceId, deleteCompletion)));
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
                else if (removeAttachments is AuditSystemReferences)
                {
                    try
                    {
                        // A missing Detail gives a null id, and no delete request is sent.
                        var sysReferenceId = (removeAttachments as AuditSystemReferences)?.Detail?.RecordId.ToString();
                        if (!string.IsNullOrEmpty(sysReferenceId))
                        {
                            Action<bool> deleteCompletion = (success) =>
                            {
                                if (success)
                                {
                                    RemovedAuditSystemReferences.Add(removeAttachments as AuditSystemReferences);
                                }
                            };
                            allTasks.Add(Task.Run(async () => await DeleteSystemRecordReferences(auditID, sysReferenceId, deleteCompletion)));
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
            // Links are awaited one by one and are not part of allTasks, so they finish before the
            // file uploads start.
            foreach (var attachment in mDetailResponse?.AuditModel?.TextReferences)
            {
                if (attachment.IsOffline)
                {
                    var title = attachment.Title;
                    var url = attachment.Url;
                    await uploadTextReferences(auditID, attachment, url, title, (success) =>
                    {
                        if (success)
                        {
                            UploadedDetailattachments.Add(attachment);
                        }
                    });
                }
            }
            foreach (var attachment in mDetailResponse?.AuditModel?.DocumentAttachment)
            {
                if (attachment.IsOffline)
                {
                    var fileName = attachment.FileName;
                    var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    var localFilename = fileName ?? "";
                    documentsPath = path;
                    // The file is expected at path/AttachmentsLocDir/auditId/fileName. For
                    // example, path "/data", audit 15 and "a.pdf" give
                    // "/data/<AttachmentsLocDir>/15/a.pdf".
                    string docPath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, auditID.ToString(), localFilename);
                    var fileData = docPath;
                    var fileTitle = attachment.Title;
                    await uploadFileReferences(auditID, fileData, fileTitle, (success) =>
                    {
                        if (success)
                        {
                            UploadedDetailattachments.Add(attachment);
                        }
                    });
                }
            }
            // System records without an InternalId are skipped. Each of the others is uploaded in
            // its own parallel task.
            foreach (var systemRecord in mDetailResponse?.AuditModel?.SystemReferences)
            {
                if (systemRecord.IsOffline)
                {
                    var sourceId = systemRecord?.InternalId;
                    if (!string.IsNullOrEmpty(sourceId))
                    {
                        allTasks.Add(Task.Run(async () => await uploadSystemRecord(auditID, sourceId, (success) =>
                        {
                            if (success)
                            {
                                UploadedAuditSystemReferences.Add(systemRecord);
                            }
                        })));
                    }
                }
            }
            // Waits for every queued delete and system record upload before the success lists are
            // read.
            await Task.WhenAll(allTasks);
            // The detail view model takes precedence. The preview model is updated only when
            // viewModel is null, and with neither model the successful deletions are not removed
            // from Realm.
            foreach (var rmvDetailattachment in RemovedDetailattachments)
            {
                if (viewModel != null)
                {
                    RealmManager.Update(() => viewModel.DetailResponse?.AuditModel?.RemovedDetailAttachments.Remove(rmvDetailattachment));
                }
                else if (auditPreviewViewModel != null)
                {
                    RealmManager.Update(() => auditPreviewViewModel.DetailResponse?.AuditModel?.RemovedDetailAttachments.Remove(rmvDetailattachment));
                }
            }
            foreach (var rmvSystemReference in RemovedAuditSystemReferences)
            {
                if (viewModel != null)
                {
                    RealmManager.Update(() => viewModel.DetailResponse?.AuditModel?.RemovedSystemReferences.Remove(rmvSystemReference));
                }
                else if (auditPreviewViewModel != null)
                {
                    RealmManager.Update(() => auditPreviewViewModel.DetailResponse?.AuditModel?.RemovedSystemReferences.Remove(rmvSystemReference));
                }
            }

            //  IF Attachments succefully Uploaded then Set IsOffline flag to False
            foreach (var uploadDoc in UploadedDetailattachments)
            {
                // Only items that uploaded successfully lose IsOffline. Failed items keep the flag
                // and are sent again on the next call.
                RealmManager.Update(() => uploadDoc.IsOffline = false);
            }
            foreach (var uploadSys in UploadedAuditSystemReferences)
            {
                RealmManager.Update(() => uploadSys.IsOffline = false);
            }

            RemovedDetailattachments.Clear();
            RemovedAuditSystemReferences.Clear();
            UploadedAuditSystemReferences.Clear();
            UploadedDetailattachments.Clear();

            if (AttachmentResponse != null)
            {
                RealmManager.Add(AttachmentResponse);
                AuditNetworkModel.AddReferencesToDetailResponse(mDetailResponse, AttachmentResponse);
            }
            // Always reports success, even if some deletes or uploads failed. Those items simply
            // remain pending in Realm.
            _completion.Invoke(true, "Success");
        }

        /// <summary>
        /// Uploads the offline edits of an action, finding or audit form. It follows the same
        /// pattern as the audit overload, with media uploads and associated action removal added.
        /// The returned Task can be awaited, and the completion runs when it finishes.
        /// </summary>
        public async static Task UploadSavedAttachmentsData(string path, int recordID, AuditCreateViewModel viewModel, Action<bool, string> completion)
        {
            var _completion = new
            {
                Invoke = new Action<bool, string>((status, message) =>
                {
                    if (completion != null)
                    {
                        completion(status, message);
                    }
                })
            };

            List<AuditDetailAttachments> RemovedDetailattachments = new List<AuditDetailAttachments>();
            List<AuditSystemReferences> RemovedAuditSystemReferences = new List<AuditSystemReferences>();
            List<AuditDetailAttachments> UploadedDetailattachments = new List<AuditDetailAttachments>();
            List<AuditSystemReferences> UploadedAuditSystemReferences = new List<AuditSystemReferences>();


            List<Task> allTasks = new List<Task>();

            // Tries the stored action, then the finding, then the audit form for recordID, and
            // keeps the first Entity found.
            Form detailResponse = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordID))?.Entity;

            if (detailResponse == null)
                detailResponse = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordID))?.Entity;

            if (detailResponse == null)
                detailResponse = RealmManager.GetObject<AuditDetailFormResponse>(SharedAppManager.Instance.GetDatabaseTag(recordID))?.Entity;

            IList<AuditDetailAttachments> mTextReferences = detailResponse?.TextReferences;
            IList<AuditDetailAttachments> mDocumentAttachment = detailResponse?.DocumentAttachment;
            IList<AuditDetailAttachments> mMediaAttachments = detailResponse?.MediaAttachments;
            IList<AuditSystemReferences> mSystemRecords = detailResponse?.SystemReferences;
            IList<AuditSystemReferences> mAssociatedActions = detailResponse?.AssociatedActions;
            var mRecordIdDir = recordID.ToString();
            IList<AuditSystemReferences> removeSystemReferences = detailResponse?.RemovedSystemReferences;
            IList<AuditDetailAttachments> removeDetailAttachments = detailResponse?.RemovedDetailAttachments;

            // For a form still being created, the reference lists come from the stored create
            // response or from the view model's own DetailResponse. The removal lists still come
            // from the stored detail form.
            if (viewModel != null && (viewModel.FormType == FormTypes.CreateFindings || viewModel.FormType == FormTypes.CreateActions))
            {
                Form detailForm = RealmManager.GetObject<ActionCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(viewModel.DetailResponse.OfflineInternalId))?.Entity;

                if (detailForm == null)
                    detailForm = RealmManager.GetObject<FindingCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(viewModel.DetailResponse.OfflineInternalId))?.Entity;

                if (detailForm == null)
                {
                    detailForm = viewModel.DetailResponse;
                }
                // The local folder is the offline id only when it is non-zero and equal to
                // InternalId. For example, 5 and 5 give "5", while 5 and 9 give the temp
                // attachments folder.
                mRecordIdDir = (viewModel.DetailResponse.OfflineInternalId != 0 && viewModel.DetailResponse.OfflineInternalId == viewModel.DetailResponse.InternalId) ? viewModel.DetailResponse.OfflineInternalId.ToString() : Constants.RecordTempAttachmentsDir;
                mTextReferences = detailForm.TextReferences;
                mDocumentAttachment = detailForm.DocumentAttachment;
                mMediaAttachments = detailForm.MediaAttachments;
                mSystemRecords = detailForm.SystemReferences;
                removeSystemReferences = detailResponse?.RemovedSystemReferences;
                removeDetailAttachments = detailResponse?.RemovedDetailAttachments;
            }
            // Removals are processed only when a view model is given, because the offline cleanup
            // writes to its DetailResponse.
            if (viewModel != null)
            {
                var removeReferences = new List<object>();

                removeReferences.AddRange(removeSystemReferences ?? Enumerable.Empty<AuditSystemReferences>());
                removeReferences.AddRange(removeDetailAttachments ?? Enumerable.Empty<AuditDetailAttachments>());
                // Associated actions flagged IsRemoved are deleted together with the removed
                // references.
                removeReferences.AddRange(mAssociatedActions?.Where(action => action.IsRemoved) ?? Enumerable.Empty<AuditSystemReferences>());
                foreach (var removeAttachments in removeReferences)
                {
                    if (removeAttachments is AuditDetailAttachments)
                    {
                        var removeReferenceId = (removeAttachments as AuditDetailAttachments)?.Detail?.Id ?? (removeAttachments as AuditDetailAttachments).ID;
                        // An offline removed item never reached the server, so it is only removed
                        // from the local list and no request is sent.
                        if ((removeAttachments as AuditDetailAttachments).IsOffline)
                        {
                            RealmManager.Update(() => viewModel.DetailResponse?.RemovedDetailAttachments.Remove(removeAttachments as AuditDetailAttachments));
                        }
                        else
                        {
                            allTasks.Add(Task.Run(async () => await DeleteTextAndFileReferences(recordID, removeReferenceId, (success) =>
                            {
                                if (success)
                                {
                                    RemovedDetailattachments?.Add(removeAttachments as AuditDetailAttachments);
                                }
                            })));
                        }
                    }
                    else if (removeAttachments is AuditSystemReferences)
                    {
                        // Removed system references whose Detail.Type is "Action" are deleted
                        // through DeleteAssociatedActions using Detail.Id. All other system
                        // references go through DeleteSystemRecordReferences using
                        // Detail.RecordId.
                        if ((removeAttachments as AuditSystemReferences).Detail.Type == "Action")
                        {
                            var removeActionId = (removeAttachments as AuditSystemReferences).Detail.Id;
                            if ((removeAttachments as AuditSystemReferences).IsOffline)
                            {
                                RealmManager.Update(() => viewModel.DetailResponse?.RemovedSystemReferences.Remove(removeAttachments as AuditSystemReferences));
                            }
                            else
                            {
                                allTasks.Add(Task.Run(async () => await DeleteAssociatedActions(recordID.ToString(), removeActionId.ToString(), (success) =>
                                {
                                    if (success)
                                    {
                                        RemovedAuditSystemReferences.Add(removeAttachments as AuditSystemReferences);
                                    }
                                })));
                            }

                        }
                        else
                        {
                            var sysReferenceId = (removeAttachments as AuditSystemReferences).Detail.RecordId.ToString();
                            if ((removeAttachments as AuditSystemReferences).IsOffline)
                            {
                                RealmManager.Update(() => viewModel.DetailResponse?.RemovedSystemReferences.Remove(removeAttachments as AuditSystemReferences));
                            }
                            else
                            {
                                allTasks.Add(Task.Run(async () => await DeleteSystemRecordReferences(recordID, sysReferenceId, (success) =>
                                {
                                    if (success)
                                    {
                                        RealmManager.Update(() => RemovedAuditSystemReferences.Add(removeAttachments as AuditSystemReferences));
                                    }
                                })));
                            }
                        }
                    }
                }
            }

            // The reference lists must not be null. When no stored form was found and the form is
            // not being created, these loops throw.
            foreach (var attachment in mTextReferences)
            {
                if (attachment.IsOffline)
                {
                    var title = attachment.Title;
                    var url = attachment.Url;
                    await uploadTextReferences(recordID, attachment, url, title, (success) =>
                    {
                        if (success)
                        {
                            UploadedDetailattachments.Add(attachment);
                        }
                    });
                }
            }
            foreach (var attachment in mDocumentAttachment)
            {
                if (attachment.IsOffline)
                {
                    var fileName = attachment.FileName;
                    var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    var localFilename = fileName ?? "";
                    documentsPath = path;
                    string docPath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, mRecordIdDir, localFilename);
                    var fileData = docPath;
                    var fileTitle = attachment.Title;
                    await uploadFileReferences(recordID, fileData, fileTitle, (success) =>
                    {
                        if (success)
                        {
                            UploadedDetailattachments.Add(attachment);
                        }
                    });
                }
            }
            // Media files use the same folder as documents but are uploaded in parallel with
            // isMedia set, so the content type follows the file extension.
            foreach (var attachment in mMediaAttachments)
            {
                if (attachment.IsOffline)
                {
                    var fileName = attachment.FileName;
                    var documentsPath = path;
                    var localFilename = fileName ?? "";
                    string docPath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, mRecordIdDir, localFilename);
                    var fileData = docPath;
                    var fileTitle = attachment.Title;
                    allTasks.Add(Task.Run(async () => await uploadFileReferences(recordID, fileData, fileTitle, (success) =>
                    {
                        if (success)
                        {
                            UploadedDetailattachments.Add(attachment);
                        }
                    }, true)));
                }
            }
            // Each offline system record with an InternalId is posted in its own task.
            foreach (var systemRecord in mSystemRecords)
            {
                if (systemRecord.IsOffline)
                {
                    var sourceId = systemRecord?.InternalId;
                    if (!string.IsNullOrEmpty(sourceId))
                    {
                        allTasks.Add(Task.Run(async () => await uploadSystemRecord(recordID, sourceId, (success) =>
                        {
                            if (success)
                            {
                                UploadedAuditSystemReferences.Add(systemRecord);
                            }
                        })));
                    }
                }
            }
            // Everything queued in allTasks must finish before the removed lists and offline flags
            // are updated.
            await Task.WhenAll(allTasks);
            // Successful deletions are removed from the view model's lists only when one was
            // given.
            if (viewModel != null)
            {
                foreach (var rmvDetailattachment in RemovedDetailattachments)
                {
                    RealmManager.Update(() => viewModel.DetailResponse?.RemovedDetailAttachments.Remove(rmvDetailattachment));
                }
                foreach (var rmvSystemReference in RemovedAuditSystemReferences)
                {
                    RealmManager.Update(() => viewModel.DetailResponse?.RemovedSystemReferences.Remove(rmvSystemReference));
                }
            }

            //  IF Attachments succefully Uploaded then Set IsOffline flag to False
            foreach (var uploadDoc in UploadedDetailattachments)
            {
                // Successful uploads lose IsOffline, and failed ones stay pending for the next
                // call.
                RealmManager.Update(() => uploadDoc.IsOffline = false);
            }
            foreach (var uploadSys in UploadedAuditSystemReferences)
            {
                RealmManager.Update(() => uploadSys.IsOffline = false);
            }
            RemovedDetailattachments.Clear();
            RemovedAuditSystemReferences.Clear();
            UploadedAuditSystemReferences.Clear();
            UploadedDetailattachments.Clear();
            // Reports success regardless of how the individual requests ended.
            _completion.Invoke(true, "Success");
        }
        /// <summary>
        /// Runs the associated action delete on a worker thread, passing the completion through
        /// unchanged.
        /// </summary>
        public async static Task DeleteAssociatedActions(string recordId, string actionId, Action<bool> completion)
        {
            await Task.Factory.StartNew(() =>
            {
                CallDeleteAssociatedActionsAPI(recordId, actionId, completion);
            });
        }
        /// <summary>
        /// Sends the delete as a PUT, unlike the other deletes, which POST. The action id comes
        /// before the record id in the URL format. An exception is swallowed without calling the
        /// completion.
        /// </summary>
        private static void CallDeleteAssociatedActionsAPI(string recordId, string actionId, Action<bool> completion)
        {

            try
            {
                var effectiveURL = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.DeleteAssociatedActions, actionId, recordId, SharedAppManager.Instance.UserName);

                var additionalHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                var postData = new Dictionary<string, string> { };
                var response = AlteRix.Services.RequestHelper.GetResponse<HeaderCardResponse>(new AlteRix.Services.RequestParams
                {
                    Url = effectiveURL,
                    AdditionalHeaders = additionalHeaders,
                    Method = AlteRix.Services.eHttpMethod.PUT,
                    PostData = postData,
                    ContentType = AlteRix.Services.eContentType.JSON
                });
                // Success needs a non-null response with no errors.
                completion?.Invoke(response != null && response?.Errors.Count <= 0);
            }
            catch (Exception e)
            {
            }
        }
    }
}
