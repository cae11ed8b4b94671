/*
 * Builds and serves the list of records stored on the device, and deletes, looks up and opens
 * them. RefreshRecords loads rows from four downloaded-list objects through RealmManager into the
 * shared DisplayRecordModelArray, newest download first. The index-based methods read that array,
 * so RefreshRecords must run before them, and the indexes stay stale after a delete until it runs
 * again. Per-row lookups search stored detail or create responses filtered by
 * SharedAppManager.Instance.UserName. Deletes remove the row from its downloaded list inside
 * RealmManager.Update, then delete stored objects by database tag. Navigation passes either a
 * built view model or the bare id string to the GoToRecordDetailPage delegate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlteRix.Services;
using Plugin.Connectivity;

namespace AlteRix
{
    /// <summary>
    /// View model for a list screen that mixes audits, findings, NORLANIAFinding records and
    /// actions; record kinds are told apart by the RecordInternalType strings "Audit", "Finding",
    /// "NORLANIAFinding" and "Action", or by the concrete list-model class.
    /// </summary>
    public class DownloadsViewModel
    {
        /// <summary>
        /// Holds ActionsListModel, FindingsListModel, NORLANIAFindingListModel and
        /// AuditPageListModel rows typed as Object; most index-based methods cast entries to
        /// RecordListModel, so anything added here must be castable to it or those methods throw.
        /// </summary>
        public List<Object> DisplayRecordModelArray = new List<Object>();
        /// <summary>
        /// Must be assigned before either NavigateToRecordDetailPage overload runs; it receives a
        /// built view model, or the bare id string when no detail for the record is stored.
        /// </summary>
        public RecordDetailNavigation GoToRecordDetailPage;
        /// <summary>
        /// Set to the type string passed to the three-argument NavigateToRecordDetailPage, even
        /// when no navigation follows.
        /// </summary>
        public string RecordType;
        /// <summary>
        /// The view model most recently built by GetChooseActionViewModel or GetLimitedActions;
        /// UpdateChooseActiontitle changes its Title in place.
        /// </summary>
        ChooseActionViewModel chooseActionViewModel;
        /// <summary>
        /// Decides which option order GetChooseActionViewModel builds; it is set to the localised
        /// ChooseAction text whenever it would otherwise be empty.
        /// </summary>
        string chooseActionTitle;

        /// <summary>
        /// The single object parameter carries either a detail view model or a string id, so a
        /// handler has to check the runtime type.
        /// </summary>
        public delegate void RecordDetailNavigation(object viewModel);

        public DownloadsViewModel() : base()
        {
        }

        /// <summary>
        /// Rebuilds the array synchronously and then calls completionBlock with true; a null
        /// completionBlock is skipped.
        /// </summary>
        public void RefreshRecords(Action<bool> completionBlock)
        {
            // Clearing first means that calling RefreshRecords again replaces the rows rather than
            // appending duplicates.
            DisplayRecordModelArray.Clear();
            // The actions, findings, NORLANIAFinding and audit lists are appended in that order; a
            // list whose stored object is missing is skipped. The sort below replaces this order,
            // but List.Sort is not stable, so rows with equal timestamps can come out in any
            // order.
            ActionsListDownloaded actionObject =  RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));

            if(actionObject != null)
            {
                // rows is copied into a plain list here, so later changes to the stored rows do
                // not show in the array until the next refresh.
                List<ActionsListModel> models = actionObject.rows.ToList<ActionsListModel>();
                if (models != null)
                {
                    DisplayRecordModelArray.AddRange(models);
                }
            }

            FindingsListDownloaded findingObject =  RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));
            if (findingObject != null)
            {
                List<FindingsListModel> models = findingObject.rows.ToList<FindingsListModel>();
                if (models != null)
                {
                    DisplayRecordModelArray.AddRange(models);
                }
            }

            NORLANIAFindingsListDownloaded norlaniaFindingObject =  RealmManager.GetObject<NORLANIAFindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsDownloadedList));
            if (norlaniaFindingObject != null)
            {
                List<NORLANIAFindingListModel> models = norlaniaFindingObject.rows.ToList<NORLANIAFindingListModel>();
                if (models != null)
                {
                    DisplayRecordModelArray.AddRange(models);
                }
            }

            AuditListDownloaded auditObject =  RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));
            if (auditObject != null)
            {
                List<AuditPageListModel> models = auditObject.rows.ToList<AuditPageListModel>();
                if (models != null)
                {
                    DisplayRecordModelArray.AddRange(models);
                }
            }

            // A failed comparison, for example int.Parse on a non-numeric Id inside GetTimeStamp,
            // is caught here; Reverse is then skipped and the array keeps whatever order the sort
            // had reached.
            try
            {
                // Sorts ascending by the timestamp strings, then Reverse makes it descending.
                // Strings are compared as text, so the result matches time order only when the
                // stored format sorts that way. Rows without a stored detail get "", which sorts
                // first and so ends up last: timestamps "B", "", "A" sort to "", "A", "B" and
                // reverse to "B", "A", "". Every comparison runs two database lookups through
                // GetTimeStamp.
                DisplayRecordModelArray.Sort((x, y) =>
                {
                    return GetTimeStamp(x).CompareTo(GetTimeStamp(y));
                });
                DisplayRecordModelArray.Reverse();
            }
            catch (Exception ex)
            {
            }

            completionBlock?.Invoke(true);
        }

        /// <summary>
        /// Each index refers to DisplayRecordModelArray as it stands now; the array itself is not
        /// changed here, so later indexes in the list still point at the right rows. A duplicate
        /// index finds its row already gone from the downloaded list and is skipped. Callers should
        /// refresh afterwards.
        /// </summary>
        public void DeleteAllRecord(List<int> indexList,Action<bool> completion)
        {
            foreach (int index in indexList)
            {
                RecordListModel model = null;
                try
                {
                    // An index out of range, or an entry that is not a RecordListModel, leaves
                    // model null, and the index is skipped.
                    model = (RecordListModel)DisplayRecordModelArray[index];
                }
                catch
                {
                }

                if (model != null)
                {
                    string recordId = "";
                    string tag = "";

                    // A numeric Id is used as recordId, and its tag comes from the int overload of
                    // GetDatabaseTag. When int.Parse fails on a null or non-numeric Id, the
                    // InternalGUID and the string overload are used instead. For example, Id "42"
                    // gives tag GetDatabaseTag(42).
                    try
                    {
                        recordId = model.Id;
                        tag = SharedAppManager.Instance.GetDatabaseTag(int.Parse(recordId));
                    }
                    catch (Exception ex)
                    {
                        recordId = model.InternalGUID;
                        tag = SharedAppManager.Instance.GetDatabaseTag(recordId);
                    }
                
                    // Each branch first removes the row from its downloaded list and then deletes
                    // the stored detail by tag. If the list object is missing or does not contain
                    // the row, the stored objects for that record are left untouched.
                    if (model.RecordInternalType == "Audit")
                    {
                        AuditListDownloaded list =  RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));

                        if (list == null)
                        {
                            continue;
                        }

                        // The search runs on a copied list; the Remove below then acts on the
                        // stored rows collection, using the matched element.
                        var alreadyExist = list.rows.ToList().Find(x => x.Id == recordId.ToString());
                        if (alreadyExist == null)
                        {//not downloaded so no need of delete
                            continue;
                        }

                        // The change to the stored list is wrapped in RealmManager.Update, as are
                        // all other writes to stored objects in this class.
                        RealmManager.Update(() =>
                        {
                            list.rows.Remove(alreadyExist);
                        });

                        // Only audits also clear saved reference data, and that data is keyed by
                        // recordId rather than by tag.
                        RealmManager.DeleteObject<AuditDetailResponse>(tag);
                        LocalDataManager.DeleteSavedReferenceData(recordId);
                    }
                    else if (model.RecordInternalType == "Finding")
                    {
                        FindingsListDownloaded list =  RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));

                        if (list == null)
                        {
                            continue;
                        }

                        var alreadyExist = list.rows.ToList().Find(x => x.Id == recordId.ToString());
                        if (alreadyExist == null)
                        {//not downloaded so no need of delete
                            continue;
                        }

                        RealmManager.Update(() =>
                        {
                            list.rows.Remove(alreadyExist);
                        });

                        // In this batch path only the finding detail is deleted; the single-record
                        // DeleteRecord path also deletes the finding's create response and its
                        // linked offline actions.
                        RealmManager.DeleteObject<FindingsDetailResponse>(tag);
                    }
                    else if (model.RecordInternalType == "NORLANIAFinding")
                    {
                        NORLANIAFindingsListDownloaded list =  RealmManager.GetObject<NORLANIAFindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsDownloadedList));

                        if (list == null)
                        {
                            continue;
                        }

                        // NORLANIAFinding rows are matched on InternalGUID, so a row is found here
                        // only when recordId came from the InternalGUID fallback above.
                        var alreadyExist = list.rows.ToList().Find(x => x.InternalGUID == recordId.ToString());
                        if (alreadyExist == null)
                        {//not downloaded so no need of delete
                            continue;
                        }

                        RealmManager.Update(() =>
                        {
                            list.rows.Remove(alreadyExist);
                        });

                        RealmManager.DeleteObject<NORLANIAFindingsDetailResponse>(tag);
                    }
                    else if (model.RecordInternalType == "Action")
                    {
                        ActionsListDownloaded list =  RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));

                        if (list == null)
                        {
                            continue;
                        }

                        var alreadyExist = list.rows.ToList().Find(x => x.Id == recordId.ToString());
                        if (alreadyExist == null)
                        {//not downloaded so no need of delete
                            continue;
                        }

                        RealmManager.Update(() =>
                        {
                            list.rows.Remove(alreadyExist);
                        });

                        // In this batch path only the action detail is deleted; the single-record
                        // path also deletes any ActionCreateResponse stored under the same tag.
                        RealmManager.DeleteObject<ActionsDetailResponse>(tag);

                    }
                }
            }

            completion(true);
        }
        //Sorting
        public string GetTimeStamp(Object record)
        {
            // Returns the LastDownloadedTime of the record's stored detail for the current user
            // name, or "" when no detail matches or the record is of another type. A missing
            // detail causes a NullReferenceException on the property read, and the catch turns
            // that into "". int.Parse on the Id runs outside that try, so a non-numeric Id throws
            // to the caller.
            string timeStamp = "";
            if (record is AuditPageListModel)
            {
                AuditPageListModel model = record as AuditPageListModel;
                // Only details stored under the signed-in user name can supply a timestamp.
                var detailResponseObject =  RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                AuditDetailModel detailResponse = detailResponseObject.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(model.Id))?.AuditModel;
                try
                {
                    timeStamp = detailResponse.LastDownloadedTime;
                }
                catch (Exception ex)
                {
                    timeStamp = "";
                }
            }
            else if (record is FindingsListModel)
            {
                FindingsListModel model = record as FindingsListModel;
                var detailResponseObject =  RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                FindingsDetailModel detailResponse = detailResponseObject.FirstOrDefault(o => o.Entity.InternalId == int.Parse(model.Id))?.Entity;
                try
                {
                    timeStamp = detailResponse.LastDownloadedTime;
                }
                catch (Exception ex)
                {
                    timeStamp = "";
                }
            }
            else if (record is NORLANIAFindingListModel)
            {
                NORLANIAFindingListModel model = record as NORLANIAFindingListModel;
                var detailResponseObject =  RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                // NORLANIAFinding details are matched by InternalGUID, so this branch never parses
                // an Id.
                NORLANIAFindingDetailModel detailResponse = detailResponseObject.FirstOrDefault(o => o.Entity.InternalGUID == model.InternalGUID)?.Entity;
                try
                {
                    timeStamp = detailResponse.LastDownloadedTime;
                }
                catch (Exception ex)
                {
                    timeStamp = "";
                }
            }
            else if (record is ActionsListModel)
            {
                ActionsListModel model = record as ActionsListModel;
                var detailResponseObject =  RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                ActionsDetailModel detailResponse = detailResponseObject.FirstOrDefault(o => o.Entity.InternalId == int.Parse(model.Id))?.Entity;
                try
                {
                    timeStamp = detailResponse.LastDownloadedTime;
                }
                catch (Exception ex)
                {
                    timeStamp = "";
                }
            }
            return timeStamp;
        }

        /// <summary>
        /// DisplayRecordModelArray is set in its initializer, so the null check only matters if
        /// some code assigns null to the public field.
        /// </summary>
        public int RowCount //This is required while loading all the table's content.
        {
            get
            {
                if (this.DisplayRecordModelArray == null)
                    return 0;

                return this.DisplayRecordModelArray.Count;
            }
        }

        /// <summary>
        /// Accepts 0 through Count - 1. With 3 rows, indexes 0, 1 and 2 pass, while -1 and 3 fail.
        /// The Count &gt;= 1 test adds nothing beyond index &lt; Count.
        /// </summary>
        protected bool IsAuditListIndexValid(int index)
        {
            if (!(index >= 0 && this.DisplayRecordModelArray != null && this.DisplayRecordModelArray.Count >= 1 && index < this.DisplayRecordModelArray.Count))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// There is no index check, so an index out of range throws. An unrecognised type returns
        /// "". Audits get RemoveAudit here, while GetDeleteMessage gives AuditDelete.
        /// </summary>
        public string GetRemoveConfirmationMessage(int index)
        {
            RecordListModel selectedRecord = (RecordListModel)DisplayRecordModelArray[index];
            if (selectedRecord.RecordInternalType == "Audit")
            {
                return DisplayStrings.Audit.RemoveAudit.Localised();
            }
            else if (selectedRecord.RecordInternalType == "Finding")
            {
                return DisplayStrings.Findings.Delete.Localised();
            }
            else if (selectedRecord.RecordInternalType == "NORLANIAFinding")
            {
                return DisplayStrings.Audit.NORLANIAFindingDelete.Localised();
            }
            else if (selectedRecord.RecordInternalType == "Action")
            {
                return DisplayStrings.Actions.Delete.Localised();
            }
            return "";
        }

        /// <summary>
        /// Pairs the list row with its stored detail, if any, for one cell. It returns null for an
        /// invalid index or an unrecognised row class; otherwise the cell is built even when the
        /// detail is null.
        /// </summary>
        public AuditListCellViewModel AuditListCellViewModel(int index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }

            RecordListModel model = (RecordListModel)this.DisplayRecordModelArray[index];
            if (model is AuditPageListModel)
            {
                AuditDetailModel detailResponse = null;
                var detailResponseObject =  RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                // int.Parse runs once for each stored audit tested, so a non-numeric Id throws
                // here.
                detailResponse = detailResponseObject.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(model.Id))?.AuditModel;

                return new AuditListCellViewModel(model, detailResponse);
            }
            else if (model is FindingsListModel)
            {
                RecordDetailModel record = null;
                var detailResponseObject =  RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                record = detailResponseObject.FirstOrDefault(o => o.Entity.InternalId == int.Parse(model.Id))?.Entity;
                // If no downloaded detail matches, falls back to a create response whose
                // OfflineInternalId, as text, equals the row Id.
                if (record == null)
                {
                    record = RealmManager.GetList<FindingCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == model.Id)?.Entity;
                }
                return new AuditListCellViewModel(model, record);
                    
            }
            else if (model is NORLANIAFindingListModel)
            {
                NORLANIAFindingDetailModel record = null;
                var detailResponseObject =  RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                // Matched by InternalGUID, and there is no create-response fallback for this kind.
                record = detailResponseObject.FirstOrDefault(o => o.Entity.InternalGUID == model.InternalGUID)?.Entity;
                return new AuditListCellViewModel(model, record);

            }
            else if (model is ActionsListModel)
            {
                RecordDetailModel record = null;
                var detailResponseObject =  RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                record = detailResponseObject.FirstOrDefault(o => o.Entity.InternalId == int.Parse(model.Id))?.Entity;
                if (record == null)
                {
                    record = RealmManager.GetList<ActionCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == model.Id)?.Entity;
                }
                return new AuditListCellViewModel(model, record);

            }
            return null;
        }

        public void ClearSelectedRecord(int index)
        {
            RecordListModel selectedRecord = (RecordListModel)DisplayRecordModelArray[index];
        }

        /// <summary>
        /// Resolves the id and tag the same way as DeleteAllRecord, then uses the shared private
        /// DeleteRecord. An index out of range is ignored silently.
        /// </summary>
        public void DeleteRecord(int index)
        {
            RecordListModel selectedRecord = null;
            try
            {
                selectedRecord = (RecordListModel)DisplayRecordModelArray[index];
            }
            catch
            {

            }


            if (selectedRecord != null)
            {
                string recordId = "";
                string tag = "";

                try
                {
                    recordId = selectedRecord.Id;
                    tag = SharedAppManager.Instance.GetDatabaseTag(int.Parse(recordId));
                }
                catch (Exception ex)
                {
                    recordId = selectedRecord.InternalGUID;
                    tag = SharedAppManager.Instance.GetDatabaseTag(recordId);
                }

                DeleteRecord(selectedRecord.RecordInternalType, recordId, tag);
            }
        }

        /// <summary>
        /// Deletes a record known only by its string id. The kind comes from
        /// GetRecordInternalTypeByID, which returns "Action" when nothing else matches, and the tag
        /// comes from the string overload. Null or empty input does nothing.
        /// </summary>
        public void DeleteRecord(string recordId)
        {
            if (string.IsNullOrEmpty(recordId))
                return;

            string recordTag = recordId;
            string tag = SharedAppManager.Instance.GetDatabaseTag(recordId);
            DeleteRecord(GetRecordInternalTypeByID(recordId), recordTag, tag);
        }

        /// <summary>
        /// Each kind returns early when its downloaded list is missing or does not contain
        /// recordId. An unrecognised type string does nothing.
        /// </summary>
        void DeleteRecord(string recordInternalType, string recordId, string recordTag)
        {
            if (recordInternalType == "Audit")
            {
                AuditListDownloaded list =  RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));

                if (list == null)
                {
                    return;
                }

                // For audits, findings and actions, recordId is compared with the row Id as text;
                // for NORLANIAFinding it is compared with InternalGUID.
                var alreadyExist = list.rows.ToList().Find(x => x.Id == recordId.ToString());
                if (alreadyExist == null)
                {//not downloaded so no need of delete
                    return;
                }

                RealmManager.Update(() =>
                {
                    list.rows.Remove(alreadyExist);
                });

                RealmManager.DeleteObject<AuditDetailResponse>(recordTag);
                LocalDataManager.DeleteSavedReferenceData(recordId);
            }
            else if (recordInternalType == "Finding")
            {
                FindingsListDownloaded list =  RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));

                if (list == null)
                {
                    return;
                }

                var alreadyExist = list.rows.ToList().Find(x => x.Id == recordId.ToString());
                if (alreadyExist == null)
                {//not downloaded so no need of delete
                    return;
                }

                RealmManager.Update(() =>
                {
                    list.rows.Remove(alreadyExist);
                });


                // The finding detail must still exist when the linked action shortforms and
                // offline finding actions are cleared, because both are read from its Entity; that
                // is why FindingsDetailResponse is deleted last.
                RealmManager.DeleteObject<FindingCreateResponse>(recordTag);

                // This lookup builds its tag from recordId with the string overload, which can
                // differ from recordTag when the caller built the tag from the int overload.
                var findingObj =  RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId.ToString()));
                if (findingObj != null)
                {
                    FindingNetworkModel.DeleteDownloadedActionShortforms(findingObj?.Entity);
                    FindingNetworkModel.DeleteOfflineFindingActions(findingObj?.Entity);
                }

                RealmManager.DeleteObject<FindingsDetailResponse>(recordTag);
            }
            else if (recordInternalType == "NORLANIAFinding")
            {
                NORLANIAFindingsListDownloaded list =  RealmManager.GetObject<NORLANIAFindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsDownloadedList));

                if (list == null)
                {
                    return;
                }

                var alreadyExist = list.rows.ToList().Find(x => x.InternalGUID == recordId.ToString());
                if (alreadyExist == null)
                {//not downloaded so no need of delete
                    return;
                }

                RealmManager.Update(() =>
                {
                    list.rows.Remove(alreadyExist);
                });

                RealmManager.DeleteObject<NORLANIAFindingsDetailResponse>(recordTag);
            }
            else if (recordInternalType == "Action")
            {
                ActionsListDownloaded list =  RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));

                if (list == null) return;

                var alreadyExist = list.rows.ToList().Find(x => x.Id == recordId.ToString());
                if (alreadyExist == null) return;

                RealmManager.Update(() =>
                {
                    list.rows.Remove(alreadyExist);
                });

                // The create response under the same tag is also deleted, so an action created
                // offline does not stay behind after its detail is removed.
                RealmManager.DeleteObject<ActionsDetailResponse>(recordTag);

                //Delete Create Response if any
                RealmManager.DeleteObject<ActionCreateResponse>(recordTag);
            }
        }

        /// <summary>
        /// Unlike GetRemoveConfirmationMessage, any type other than the three named ones gets the
        /// audit delete text.
        /// </summary>
        public string GetDeleteMessage(int index)
        {
            RecordListModel selectedRecord = (RecordListModel)DisplayRecordModelArray[index];
            if (selectedRecord.RecordInternalType == "Action")
            {
                return DisplayStrings.Actions.Delete.Localised();
            }
            else if (selectedRecord.RecordInternalType == "Finding")
            {
                return DisplayStrings.Findings.Delete.Localised();
            }
            else if (selectedRecord.RecordInternalType == "NORLANIAFinding")
            {
                return DisplayStrings.Audit.NORLANIAFindingDelete.Localised();
            }
            else
                return DisplayStrings.Audit.AuditDelete.Localised();
        }


        /// <summary>
        /// Returns true when the server's last-update time is later than the local download time.
        /// Both are compared in UTC: a local 10:00 at +02:00 is 08:00 UTC, so an update at 09:00
        /// +00:00 gives true. If either string fails to parse, including null, the result is also
        /// true, so the record is treated as changed.
        /// </summary>
        public bool IsLastUpdateGreaterThanLocalTime(string localDownloadedDateTime, string lastUpdatedDateTime)
        {
            try
            {
                // The local time is parsed with the invariant culture; the update time below is
                // parsed with the current culture.
                var lastDownloadedTime = DateTimeOffset.Parse(localDownloadedDateTime, CultureInfo.InvariantCulture);

                if (lastUpdatedDateTime.Contains("00:00") && !lastUpdatedDateTime.Contains("+00:00"))
                {
                    lastUpdatedDateTime = lastUpdatedDateTime.Replace("00:00", "+00:00");
                }

                var lastUpdatedTime = DateTimeOffset.Parse(lastUpdatedDateTime);

                var toLocalTime = lastUpdatedTime.UtcDateTime;

                int res = DateTime.Compare(toLocalTime, lastDownloadedTime.UtcDateTime);
                if (res > 0)
                {//greater than LocalDateTime
                    return true;
                }
            }
            catch (Exception ex)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it and learn the result only through
        /// completion. Being offline, a null response, or server errors each report false with
        /// messages. On success the result is written into any matching stored audit, action or
        /// finding, and completion receives true.
        /// </summary>
        public async void GetRecordLastUpdateDetails(string recordId, ProgressChangedHandler handler,Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            RecordLastUpdatedModel tempResp = null;

            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.Offline.Localised() },null);
                return;
            }

            // The blocking network call runs on a pool thread. If the caller has a synchronization
            // context, the code after the await resumes on it, and the stored writes and
            // completion run there.
            await Task.Factory.StartNew(() =>
            {
                tempResp = CommonNetworkModel.CallRecordLastUpdateAPI(recordId, handler);
            });

            if (tempResp == null)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() }, null);
                return;
            }


            // Each server error's Message becomes a display string, and the full error models are
            // passed alongside.
            if (tempResp.Errors.Count > 0)
            {
                completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());
                return;
            }

            var recordLastUpdatedModel = tempResp;


            // The same id is offered to all three kinds. Each method updates only a detail of its
            // own kind that has a matching InternalId, and swallows any failure such as a
            // non-numeric id.
            AddRecordLastUpdateToRecord(recordId, recordLastUpdatedModel);
            AddRecordLastupdateToActions(recordId, recordLastUpdatedModel);
            AddRecordLastupdateToFindings(recordId, recordLastUpdatedModel);
            completion?.Invoke(recordLastUpdatedModel != null, null, null);
        }

        /// <summary>
        /// The first time, the whole model is attached. After that, only PersonId, PersonName and
        /// LastUpdatedDateTime are copied into the existing RecordLastUpdated object. A null
        /// RecordLastUpdated on either side throws, and the catch ends the method.
        /// </summary>
        public void AddRecordLastupdateToFindings(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var detailResponseObject =  RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            try
            {
                FindingsDetailModel detailResponse = detailResponseObject.FirstOrDefault(o => o.Entity.InternalId == int.Parse(recordID))?.Entity;
                if (detailResponse != null)
                {
                    if (detailResponse.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            detailResponse.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            detailResponse.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            detailResponse.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            detailResponse.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same attach-or-copy rule as the findings version, applied to the current user's action
        /// details.
        /// </summary>
        public void AddRecordLastupdateToActions(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var detailResponseObject =  RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            try
            {
                ActionsDetailModel detailResponse = detailResponseObject.FirstOrDefault(o => o.Entity.InternalId == int.Parse(recordID))?.Entity;
                if (detailResponse != null)
                {
                    if (detailResponse.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            detailResponse.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            detailResponse.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            detailResponse.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            detailResponse.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same attach-or-copy rule for audits. A failure while copying the fields is caught on its
        /// own, so it does not reach the outer handler.
        /// </summary>
        public virtual void AddRecordLastUpdateToRecord(string recordID,RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var detailResponseObject =  RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            try
            {
                var detailResponse = detailResponseObject.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(recordID))?.AuditModel;
                if (detailResponse != null)
                {
                    if (detailResponse.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            detailResponse.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        try
                        {
                            RealmManager.Update(() =>
                            {
                                detailResponse.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                                detailResponse.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                                detailResponse.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                            });
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Handles audits only. When no audit detail is stored under this id's tag, the delegate
        /// receives the id string itself.
        /// </summary>
        public virtual void NavigateToRecordDetailPage(string internalId, bool shouldSaveToServer)
        {
            var Record =  RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
            if(Record == null)
            {
                this.GoToRecordDetailPage(internalId);
                return;
            }
            AuditDetailViewModel surveyViewModel = new AuditDetailViewModel(Record);
            this.GoToRecordDetailPage(surveyViewModel);
        }

        /// <summary>
        /// An unrecognised type neither navigates nor calls the delegate, although RecordType is
        /// still updated.
        /// </summary>
        public virtual void NavigateToRecordDetailPage(string internalId, string type, bool shouldSaveToServer)
        {
            RecordType = type;

            switch (type)
            {
                case "Audit":
                    {
                        var Record =  RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
                        if (Record == null)
                        {
                            this.GoToRecordDetailPage(internalId);
                            return;
                        }
                        AuditDetailViewModel surveyViewModel = new AuditDetailViewModel(Record);
                        this.GoToRecordDetailPage(surveyViewModel);
                    }
                    break;
                case "Finding":
                    {
                        var findingsDetail =  RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
                        if (findingsDetail == null)
                        {
                            this.GoToRecordDetailPage(internalId);
                            return;
                        }

                        // The form comes from the downloaded finding detail, or from its offline
                        // create response when no detail matches.
                        ActionFindingsCreateViewModel detailViewmodel1 = new ActionFindingsCreateViewModel(GetFindingsDetailForm(internalId), type, FormTypes.DetailFindings);
                        this.GoToRecordDetailPage(detailViewmodel1);
                    }
                    break;
                case "NORLANIAFinding":
                    {
                        var norlaniaFindingsDetail =  RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
                        if (norlaniaFindingsDetail == null)
                        {
                            this.GoToRecordDetailPage(internalId);
                            return;
                        }

                        // NORLANIAFinding forms come only from downloaded details, matched by
                        // InternalGUID.
                        ActionFindingsCreateViewModel detailViewmodel4 = new ActionFindingsCreateViewModel(GetNORLANIAFindingsDetailForm(internalId), type, FormTypes.DetailNORLANIAFindings);
                        this.GoToRecordDetailPage(detailViewmodel4);
                    }
                    break;
                case "Action":
                    {
                        var actionsDetail =  RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
                        if (actionsDetail == null)
                        {
                            this.GoToRecordDetailPage(internalId);
                            return;
                        }

                        // The variable has the base type AuditCreateViewModel, but the delegate
                        // receives the ActionFindingsCreateViewModel built here.
                        AuditCreateViewModel detailViewmodel3 = new ActionFindingsCreateViewModel(GetActionsDetailForm(internalId), type, FormTypes.DetailActions);
                        this.GoToRecordDetailPage(detailViewmodel3);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the current user's downloaded action detail whose InternalId, as text, equals
        /// internalID. Otherwise it returns the create model whose OfflineInternalId matches, or
        /// null when neither exists.
        /// </summary>
        private Form GetActionsDetailForm(string internalID)
        {
            var actionsDetailObject =  RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            ActionsDetailModel response = actionsDetailObject.FirstOrDefault(o => o.Entity.InternalId.ToString() == internalID)?.Entity;
            if (response == null)
            {
                var actionsCreateObject =  RealmManager.GetList<ActionCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                ActionCreateModel actionResponse = actionsCreateObject.FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == internalID)?.Entity;
                return actionResponse;
            }
            else
                return response;
        }

        /// <summary>
        /// Same lookup order as GetActionsDetailForm, applied to finding details and finding create
        /// responses.
        /// </summary>
        private Form GetFindingsDetailForm(string internalID)
        {
            var auditObjects =  RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            FindingsDetailModel response = auditObjects.FirstOrDefault(o => o.Entity.InternalId.ToString() == internalID)?.Entity;
            if (response == null)
            {
                var findingsObject =  RealmManager.GetList<FindingCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                FindingCreateModel findings = findingsObject.FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == internalID)?.Entity;
                return findings;
            }else
                return response;
        }

        /// <summary>
        /// NORLANIAFinding forms are matched on InternalGUID only, and null is returned when
        /// nothing matches.
        /// </summary>
        private Form GetNORLANIAFindingsDetailForm(string internalID)
        {
            var auditObjects =  RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            NORLANIAFindingDetailModel response = auditObjects.FirstOrDefault(o => o.Entity.InternalGUID == internalID)?.Entity;
            return response;
        }

        /// <summary>
        /// The live view model takes the title exactly as given, even when it is empty. The stored
        /// title falls back to ChooseAction, so the next view model built gets the localised
        /// default instead.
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
        /// Each option keeps a fixed action code whatever its position: 0 is open local, 1 is save
        /// to remote and 2 is download from remote. The title decides the order. With the remote
        /// title, the list is download, save, open, with codes 2, 1, 0, so tapping the first option
        /// yields code 2. The default view model is built first and replaced when the title matches
        /// one of the two special texts.
        /// </summary>
        public ChooseActionViewModel GetChooseActionViewModel()
        {
            List<string> availableOptions = new List<string> {
                DisplayStrings.OfflineSync.OpenLocal.Localised(),
                DisplayStrings.OfflineSync.SaveToRemote.Localised(),
                DisplayStrings.OfflineSync.DownloadFromRemote.Localised()
            };


            if (string.IsNullOrEmpty(chooseActionTitle))
            {
                chooseActionTitle = DisplayStrings.Common.ChooseAction.Localised();
            }
            chooseActionViewModel = new ChooseActionViewModel(availableOptions,new List<int> { 0,1,2}){
                 Title = chooseActionTitle
            };

            // The titles are compared with freshly localised strings, so a title set in another
            // language will not match and the default order is used.
            if (chooseActionTitle == DisplayStrings.OfflineSync.LocalChooseOption.Localised())
            {
                availableOptions = new List<string> {
                    DisplayStrings.OfflineSync.SaveToRemote.Localised(),
                    DisplayStrings.OfflineSync.DownloadFromRemote.Localised(),
                    DisplayStrings.OfflineSync.OpenLocal.Localised()
                };

                chooseActionViewModel = new ChooseActionViewModel(availableOptions, new List<int> { 1, 2, 0 })
                {
                    Title = chooseActionTitle
            };

            }
            else if (chooseActionTitle == DisplayStrings.OfflineSync.RemoteChooseOption.Localised())
            {
                availableOptions = new List<string> {
                    DisplayStrings.OfflineSync.DownloadFromRemote.Localised(),
                    DisplayStrings.OfflineSync.SaveToRemote.Localised(),
                    DisplayStrings.OfflineSync.OpenLocal.Localised()
                };

                chooseActionViewModel = new ChooseActionViewModel(availableOptions, new List<int> { 2, 1, 0 }) {
                        Title = chooseActionTitle
                };
            }

            return chooseActionViewModel;
        }

        /// <summary>
        /// Offers only download (code 2) and open local (code 0); save to remote is left out, but
        /// the codes stay the same as in GetChooseActionViewModel.
        /// </summary>
        public ChooseActionViewModel GetLimitedActions()
        {
            List<string> availableOptions = new List<string> {
                DisplayStrings.OfflineSync.DownloadFromRemote.Localised(),
                DisplayStrings.OfflineSync.OpenLocal.Localised()
            };

            if (string.IsNullOrEmpty(chooseActionTitle))
            {
                chooseActionTitle = DisplayStrings.Common.ChooseAction.Localised();
            }
            chooseActionViewModel = new ChooseActionViewModel(availableOptions, new List<int> { 2, 0 }) {
                Title = chooseActionTitle
            };

            return chooseActionViewModel;
        }

        /// <summary>
        /// There is no index check; an index out of range throws.
        /// </summary>
        public string GetRecordInternalType(int index)
        {
           RecordListModel record = (RecordListModel)DisplayRecordModelArray[index];
            return record.RecordInternalType;
        }

        /// <summary>
        /// Tests the kinds in this order: audit by tag, finding by numeric InternalId,
        /// NORLANIAFinding by InternalGUID. Anything else, including an id that matches nothing, is
        /// reported as "Action".
        /// </summary>
        public string GetRecordInternalTypeByID(string ID)
        {
            // The audit is found by database tag, without the user-name filter used by the other
            // tests.
            var Record =  RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ID));
            if(Record != null)
            {
                return "Audit";
            }

            // A non-numeric id, such as a GUID, makes int.Parse throw; the catch then passes on to
            // the NORLANIAFinding test.
            try
            {
                var findingsDetailObject =  RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                var detailResponse = findingsDetailObject.FirstOrDefault(o => o.Entity.InternalId == int.Parse(ID))?.Entity;
                if (detailResponse != null)
                {
                    return "Finding";
                }
            }
            catch (Exception ex)
            {
            }


            var norlaniaFindingsObject =  RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            NORLANIAFindingDetailModel norlaniaFindingresponse = norlaniaFindingsObject.FirstOrDefault(o => o.Entity.InternalGUID == ID)?.Entity;
            if (norlaniaFindingresponse != null)
            {
                return "NORLANIAFinding";
            }else
            return "Action";
        }



        /// <summary>
        /// Returns (numeric id, found flag, GUID, false). A NORLANIAFinding row gives (0, true, its
        /// InternalGUID, false); a finding with Id "17" gives (17, true, "", false). Other rows
        /// need a numeric Id, or int.Parse throws. The false result is reached only when the entry
        /// itself is null.
        /// </summary>
        public Tuple<int, bool, string, bool> RecordTapped(int index)
        {
            RecordListModel selectedRecord = (RecordListModel)DisplayRecordModelArray[index];
            if (selectedRecord != null)
            {
                if (selectedRecord is NORLANIAFindingListModel)
                {
                    return new Tuple<int, bool, string, bool>(0, true, selectedRecord.InternalGUID, false);

                }else
                return new Tuple<int, bool, string, bool>(int.Parse(selectedRecord.Id), true, "", false);
            }
            return new Tuple<int, bool, string, bool>(0, false, "", false);
        }

        /// <summary>
        /// Expects an AuditPageListModel at the index. Returns the stored audit's findings followed
        /// by the findings saved for upload under the same audit id, or null when the index is
        /// invalid or nothing is stored.
        /// </summary>
        public virtual List<AuditDetailActionFinding> FindingsList(int index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }

            var model = this.DisplayRecordModelArray[index];
            var auditModel = model as AuditPageListModel;
            AuditDetailResponse detailResponse =  RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(auditModel.Id)));
            if (detailResponse == null)
            {
                return null;
            }
            List<AuditDetailActionFinding> auditDetails = detailResponse.AuditModel.Findings.ToList();
            List<AuditDetailActionFinding> savedFindings = ActionFindingUploadManager.GetSavedObjects(ActionFindingType.Finding, int.Parse(auditModel.Id), 0);
            if (savedFindings != null)
            {
                auditDetails.AddRange(savedFindings);
            }
            return auditDetails;
        }

        /// <summary>
        /// Returns null both for an invalid index and when no audit detail is stored under the
        /// row's tag.
        /// </summary>
        public AuditDetailModel GetAuditDetailModel(int index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }

            var model = this.DisplayRecordModelArray[index];
            var auditModel = model as AuditPageListModel;
            AuditDetailResponse detailResponse =  RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(auditModel.Id)));
            if (detailResponse == null)
            {
                return null;
            }
            return detailResponse?.AuditModel;
        }

        /// <summary>
        /// Same merge as FindingsList, but for actions: stored actions first, then actions saved
        /// for upload.
        /// </summary>
        public virtual List<AuditDetailActionFinding> ActionsList(int index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }

            AuditPageListModel model = (AuditPageListModel)DisplayRecordModelArray[index];
            AuditDetailResponse detailResponse =  RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(model.Id)));
            if (detailResponse == null)
            {
                return null;
            }
            List<AuditDetailActionFinding> auditDetails = detailResponse.AuditModel.Actions.ToList();
            List<AuditDetailActionFinding> savedActions = ActionFindingUploadManager.GetSavedObjects(ActionFindingType.Action, int.Parse(model.Id), 0);
            if (savedActions != null)
            {
                auditDetails.AddRange(savedActions);
            }
            return auditDetails;
        }

        /// <summary>
        /// The order is text references, then document attachments, then system references. An
        /// invalid index gives null, while a missing stored audit gives an empty list.
        /// </summary>
        public virtual List<Object> GetAttachments(int index)
        {
            List<Object> attachments = new List<Object>();
            
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }

            AuditPageListModel model = (AuditPageListModel)DisplayRecordModelArray[index];
            AuditDetailResponse detailResponse =  RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(model.Id)));
            if (detailResponse == null)
            {
                return attachments;
            }
            
            attachments.AddRange(detailResponse.AuditModel.TextReferences);
            attachments.AddRange(detailResponse.AuditModel.DocumentAttachment);
            attachments.AddRange(detailResponse.AuditModel.SystemReferences);

            return attachments;
        }

        /// <summary>
        /// There is no index check. Interpolating a null InternalId yields "", so callers get ""
        /// both when nothing is stored and when the id is null.
        /// </summary>
        public virtual string GetRecordID(int index)
        {
            AuditPageListModel model = (AuditPageListModel)DisplayRecordModelArray[index];
            AuditDetailResponse detailResponse =  RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(model.Id)));
            if (detailResponse == null)
            {
                return "";
            }

            return $"{detailResponse.AuditModel?.InternalId}" ?? "";
        }

        /// <summary>
        /// Stored media attachments come first, followed by those MediaUploadManager holds for the
        /// same audit id.
        /// </summary>
        public virtual List<AuditDetailAttachments> MediaAttachmentList(int index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }

            AuditPageListModel model = (AuditPageListModel)DisplayRecordModelArray[index];
            AuditDetailResponse detailResponse =  RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(model.Id)));
            if (detailResponse == null)
            {
                return null;
            }
            List<AuditDetailAttachments> mediaAttachments = detailResponse.AuditModel.MediaAttachment.ToList();
            List<AuditDetailAttachments> savedMediaAttachments = MediaUploadManager.GetSavedObjects(MediaParentType.Audit, int.Parse(model.Id), 0, 0);
            if (savedMediaAttachments != null)
            {
                mediaAttachments.AddRange(savedMediaAttachments);
            }
            return mediaAttachments;
        }

        /// <summary>
        /// The ids are compared as text, so unlike int.Parse, a non-numeric internalId simply finds
        /// no match; the other Is* checks below work the same way.
        /// </summary>
        public bool IsFindings(string internalId)
        {
            var findingsDetailObject =  RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            FindingsDetailModel detailResponse = findingsDetailObject.FirstOrDefault(o => o.Entity.InternalId.ToString() == internalId)?.Entity;
            if (detailResponse == null)
            {
                return false;
            }
            return true;
        }

        public bool IsAudit(string internalId)
        {
            var auditObjects =  RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            var detailResponse = auditObjects.FirstOrDefault(o => o.AuditModel.InternalId.ToString() == internalId)?.AuditModel;
            if (detailResponse == null)
            {
                return false;
            }
            return true;
        }


        public bool IsFindingCreateForm(string internalId)
        {
            var findingsObject =  RealmManager.GetList<FindingCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            FindingCreateModel findings = findingsObject.FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == internalId)?.Entity;
            if (findings == null)
            {
                return false;
            }
            return true;
        }

        public bool IsNORLANIAFindings(string internalId)
        {
            var norlaniaFindingsObject =  RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            // Matched on InternalGUID rather than a numeric id.
            NORLANIAFindingDetailModel norlaniaFindings = norlaniaFindingsObject.FirstOrDefault(o => o.Entity.InternalGUID == internalId)?.Entity;
            if (norlaniaFindings == null)
            {
                return false;
            }
            return true;
        }


        public bool IsActions(string internalId)
        {
            var actionsDetailObject =  RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            ActionsDetailModel detailResponse = actionsDetailObject.FirstOrDefault(o => o.Entity.InternalId.ToString() == internalId)?.Entity;
            if (detailResponse == null)
            {
                return false;
            }
            return true;
        }

        public bool IsActionCreateForm(string internalId)
        {
            var actionsDetailObject =  RealmManager.GetList<ActionCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            ActionCreateModel response = actionsDetailObject.FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == internalId)?.Entity;
            if (response == null)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// The first match wins, in this order: finding detail, finding create, action detail,
        /// action create, NORLANIAFinding. An id matching none of these gets DetailAudit, even when
        /// no audit is stored. An id held by both a finding and an action detail gives
        /// DetailFindings.
        /// </summary>
        public FormTypes GetFormTypes(string internalId)
        {
            if (IsFindings(internalId))
            {
                return FormTypes.DetailFindings;
            }
            else if (IsFindingCreateForm(internalId))
            {
                return FormTypes.CreateFindings;
            }
            else if (IsActions(internalId))
            {
                return FormTypes.DetailActions;
            }
            else if (IsActionCreateForm(internalId))
            {
                return FormTypes.CreateActions;
            }
            else if(IsNORLANIAFindings(internalId))
            {
                return FormTypes.DetailNORLANIAFindings;
            }
            else
                return FormTypes.DetailAudit;
        }

        /// <summary>
        /// Throws FormatException for a non-numeric id; RecordTypeTitle relies on catching it.
        /// </summary>
        public FindingsDetailModel GetFindingById(string internalId)
        {
            var findingsDetailObject =  RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            FindingsDetailModel detailResponse = findingsDetailObject.FirstOrDefault(o => o.Entity.InternalId == int.Parse(internalId))?.Entity;
            return detailResponse;
        }

        /// <summary>
        /// Returns the whole AuditDetailResponse rather than its AuditModel.
        /// </summary>
        public AuditDetailResponse GetAuditById(string internalId)
        {
            var detailResponseObject =  RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            AuditDetailResponse detailResponse = detailResponseObject.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(internalId));
            return detailResponse;
        }

        public ActionsDetailModel GetActionById(string internalId)
        {
            var actionsDetailObject =  RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            ActionsDetailModel detailResponse = actionsDetailObject.FirstOrDefault(o => o.Entity.InternalId == int.Parse(internalId))?.Entity;
            return detailResponse;
        }

        public NORLANIAFindingDetailModel GetNORLANIAFindingById(string internalId)
        {
            var norlaniaFindingsDetailObject =  RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            NORLANIAFindingDetailModel detailResponse = norlaniaFindingsDetailObject.FirstOrDefault(o => o.Entity.InternalGUID == internalId)?.Entity;
            return detailResponse;
        }


        /// <summary>
        /// Tests findings, then NORLANIAFinding records, then actions, each in its own try. A GUID
        /// id fails the finding parse and can still match a NORLANIAFinding. Audits are never
        /// tested, and Actions is the result when nothing matches.
        /// </summary>
        public string RecordTypeTitle(string internalId)
        {
            try
            {
                var Finding = GetFindingById(internalId);
                if (Finding != null)
                {
                    return FilterTypes.Findings;
                }
            }
            catch (Exception ex)
            {

            }

            try
            {
                var norlaniaFinding = GetNORLANIAFindingById(internalId);
                if (norlaniaFinding != null)
                {
                    return FilterTypes.NORLANIAFindings;
                }
            }
            catch (Exception ex)
            {

            }

            try
            {
                var Action = GetActionById(internalId);
                if (Action != null)
                {
                    return FilterTypes.Actions;
                }
            }
            catch (Exception ex)
            {
            }

                return FilterTypes.Actions;
        }

        /// <summary>
        /// Requires a numeric Id; a NORLANIAFinding row whose Id is not numeric throws here.
        /// </summary>
        public int RecordTappedInternalId(int index)
        {
            RecordListModel selectedRecord = (RecordListModel)DisplayRecordModelArray[index];
            return int.Parse(selectedRecord.Id);
        }

        /// <summary>
        /// Passes straight to FindingNetworkModel, with the same completion contract as
        /// GetRecordLastUpdateDetails.
        /// </summary>
        public void GetFindingsDetail(string findingsId, ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            FindingNetworkModel.GetFindingsDetail(findingsId, handler, completion);
        }

        /// <summary>
        /// First sets the form's file size limit, using 0 when the response carries none. Then,
        /// inside one write, each reference of type URL or Text, System Record, or File updates the
        /// existing entry with the same id or is appended as a new one. References of any other
        /// type are ignored. Text entries are matched by their own ID; the others are matched by
        /// Detail.Id.
        /// </summary>
        public void AddReferencesToDetailResponse(Form detailResponse, AuditReferenceResponse referenceResponse)
        {
            if (detailResponse != null)
            {
                try
                {
                    RealmManager.Update(() =>
                    {
                        detailResponse.FileSizeLimitInBytes = referenceResponse?.RecordReferenceModel?.FileSizeLimitInBytes ?? 0;
                    });

                }
                catch (Exception ex)
                {
                }

                // A null response or model makes this comparison false, so no references are
                // merged.
                if (referenceResponse?.RecordReferenceModel?.Count > 0)
                {

                    RealmManager.Update(() =>
                    {
                    foreach (AuditReferencesResponseModel reference in referenceResponse.RecordReferenceModel.RecordReferences)
                    {
                        if (reference.ReferenceType == "URL" || reference.ReferenceType == "Text")
                        {
                            // Only Detail is replaced on a matching text entry; its Title and Url
                            // keep the values they were given when the entry was added.
                            var auditDetailReferences = detailResponse.TextReferences.ToList().Find(x => x.ID == reference.Id);
                            if (auditDetailReferences != null)
                            {
                                auditDetailReferences.Detail = reference;
                            }
                            else
                            {
                                AuditDetailAttachments attachments = new AuditDetailAttachments() { Type = "Text / Link", Detail = reference };
                                attachments.Title = reference.Title;
                                attachments.Url = reference.Url;
                                detailResponse.TextReferences.Add(attachments);
                            }
                        }
                        else if (reference.ReferenceType == "System Record")
                        {
                            var systemReferences = detailResponse.SystemReferences.ToList().Find(x => x?.Detail?.Id == reference.Id);
                            if (systemReferences != null)
                            {
                                systemReferences.Detail = reference;
                            }
                            else
                            {
                                AuditSystemReferences attachments = new AuditSystemReferences() { RecordType = "System Record", Detail = reference };
                                detailResponse.SystemReferences.Add(attachments);
                            }
                        }
                        else if (reference.ReferenceType == "File")
                        {
                            var auditDetailRselectedferences = detailResponse.DocumentAttachment.ToList().Find(x => x?.Detail?.Id == reference.Id);
                            if (auditDetailRselectedferences != null)
                            {
                                auditDetailRselectedferences.Detail = reference;
                            }
                            else
                            {
                                // New file entries copy the file name, size, title and URL from
                                // the reference, so the list can show them without reading Detail.
                                AuditDetailAttachments attachments = new AuditDetailAttachments() { Type = "File", Detail = reference };
                                attachments.FileName = reference.FileName;
                                attachments.FileSize = reference.FileSize;
                                attachments.Title = reference.Title;
                                attachments.Url = reference.Url;
                                detailResponse.DocumentAttachment.Add(attachments);
                            }
                        }
                    }
                    });
                }
            }
        }

        /// <summary>
        /// Replaces the form's media attachments with the references from the response. If the
        /// response carries no references, the existing media are kept, because clearing happens
        /// only when Count is above zero.
        /// </summary>
        public void AddMediaReferencesToDetailResponse(Form detailResponse, AuditReferenceResponse referenceResponse)
        {
            if (referenceResponse == null)
            {
                return;
            }

            if (detailResponse != null)
            {
                //Clear any existing one
                if (referenceResponse.RecordReferenceModel != null && referenceResponse.RecordReferenceModel.Count > 0)
                {
                    // The clear is first tried outside a write. If that throws, it is repeated
                    // inside RealmManager.Update, so both unmanaged and stored forms are handled.
                    try
                    {
                        detailResponse.MediaAttachments.Clear();
                    }
                    catch (Exception ex)
                    {
                        RealmManager.Update(() =>
                        {
                            detailResponse.MediaAttachments.Clear();
                        });
                    }

                    RealmManager.Update(() =>
                    {
                    foreach (AuditReferencesResponseModel reference in referenceResponse.RecordReferenceModel.RecordReferences)
                    {
                        AuditDetailAttachments attachments = new AuditDetailAttachments() { Type = "File", Detail = reference };

                        if (!string.IsNullOrEmpty(reference.Url))
                        {
                            // The file name is the last segment of the URL path with any query
                            // left out: a path ending in /media/pic.jpg gives pic.jpg. new Uri
                            // requires an absolute URL, and a relative one throws inside the
                            // write.
                            var name = Path.GetFileName(new Uri(reference.Url).AbsolutePath);
                            attachments.FileName = name;
                        }
                        attachments.Title = reference.Title;
                        attachments.Url = reference.Url;
                        attachments.ThumbnailUrl = reference.ThumbnailURL;
                        detailResponse.MediaAttachments.Add(attachments);
                    }
                    });
                }
            }
        }

        public void GetNORLANIAFindingDetail(string norlaniaFindingId,ProgressChangedHandler handler,Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            // Passes straight to NORLANIAFindingNetworkModel.
            NORLANIAFindingNetworkModel.GetNORLANIAFindingDetail(norlaniaFindingId,handler,completion);
        }

        public void GetActionsDetail(string actionsId,ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            // Passes straight to ActionNetworkModel.
            ActionNetworkModel.GetActionsDetail(actionsId,handler, completion);
        }

        public void GetAuditDetail(string auditId, ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            // The wrapping lambda lets a null completion be passed in without failing when the
            // network call reports back.
            AuditNetworkModel.GetAuditDetail(auditId,handler,(isSuccess,Errors,errorModel) =>
            {
                completion?.Invoke(isSuccess, Errors, errorModel);
            });
        }
    }
}
