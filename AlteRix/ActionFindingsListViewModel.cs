/*
 * Drives a paged list screen that shows one of three record kinds, Findings, Actions or NORLANIA
 * findings (BSICAPs reuses the NORLANIA storage), chosen by the inherited RecordListType. When
 * online, the Get*List methods run the request on a background task. ShouldCallPostAPI picks a
 * plain GET or a POST that carries the saved card, sort and filter data. Each page is stored in
 * RealmManager under a tag built from its page number, and the Refresh*Data methods read it back,
 * merge it into RecordModelDisplayArray and move CurrentPage and NextPage forward. When offline,
 * only records the user has downloaded are listed, and they are searched, filtered and sorted
 * locally. The same RecordListType switch also routes download-list upkeep, last-updated stamping,
 * row cell models, taps and deletion to the matching record kind.
 */
using AlteRix.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlteRix
{
    /// <summary>
    /// Extends AuditListViewModel and reads and changes its shared state: RecordListType,
    /// CurrentPage, NextPage, AuditListPages, the display and filtered arrays, and the search and
    /// filter flags. Public entry points branch on RecordListType. A value that matches none of the
    /// known kinds mostly makes a method do nothing or return a default.
    /// </summary>
    public class ActionFindingsListViewModel : AuditListViewModel
    {
        /// <summary>
        /// Last Findings page fetched without errors; assigned just before it is added to
        /// RealmManager in GetFindingsList.
        /// </summary>
        private FindingsListResponse FindingsResponseListModel;

        /// <summary>
        /// Last Actions page fetched without errors; assigned just before it is added to
        /// RealmManager in GetActionsList.
        /// </summary>
        private ActionsListResponse ActionsResponseListModel;

        /// <summary>
        /// Last NORLANIA page fetched without errors, shared by the NORLANIA findings and BSICAPs
        /// list types; assigned just before it is added to RealmManager.
        /// </summary>
        private NORLANIAFindingsListResponse norlaNiaFindingsListResponse;

        public ActionFindingsListViewModel() : base()
        {
        }

        /// <summary>
        /// Reports whether no more pages remain. Offline, the downloaded-list object is compared
        /// with what is displayed. No downloaded object gives true. With stored rows, the result is
        /// true only when the display list holds the same count; for example, 12 stored and 12
        /// shown gives true, while 12 stored and 5 shown, or a null display list, gives false.
        /// Online, the cached server pages decide instead.
        /// </summary>
        public override Boolean GetALLpagesLoadedOrNot()
        {
            // Offline nothing is fetched, so completeness is judged only against the downloaded
            // records for the current kind.
            if (!CrossConnectivity.Current.IsConnected)
            {
                if (RecordListType == FilterTypes.Findings)
                {
                    var foundRecords = RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));

                    if (foundRecords == null)
                    {
                        return true;
                    }
                    else if (foundRecords.rows.Count > 0)
                    {
                        // A null display list means the offline load has not run yet, so there is
                        // still more to show.
                        if (RecordModelDisplayArray == null)
                        {
                            return false;
                        }
                        else if (foundRecords.rows.Count == RecordModelDisplayArray.Count)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                else if (RecordListType == FilterTypes.Actions)
                {
                    var foundRecords = RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));

                    if (foundRecords == null)
                    {
                        return true;
                    }
                    else if (foundRecords.rows.Count > 0)
                    {
                        if (RecordModelDisplayArray == null)
                        {
                            return false;
                        }
                        else if (foundRecords.rows.Count == RecordModelDisplayArray.Count)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
                {
                    var foundRecords = RealmManager.GetObject<NORLANIAFindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsDownloadedList));

                    if (foundRecords == null)
                    {
                        return true;
                    }
                    else if (foundRecords.rows.Count > 0)
                    {
                        if (RecordModelDisplayArray == null)
                        {
                            return false;
                        }
                        else if (foundRecords.rows.Count == RecordModelDisplayArray.Count)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            else
            {
                // Online: any cached page whose currentPage equals its pageCount means the
                // server's last page has already been fetched.
                if (RecordListType == FilterTypes.Findings)
                {
                    var findingsResponseList = RealmManager.GetList<FindingsListResponse>().Where(x => x.pageCount == x.currentPage).ToList();

                    if (findingsResponseList.Count > 0)
                    {
                        return true;
                    }

                    // Otherwise a short page also ends the list. If the cached page for
                    // CurrentPage has fewer rows than AuditListPageSize, for example 7 rows with a
                    // page size of 20, nothing follows it. A full page, or no cached page for
                    // CurrentPage, leaves the result false.
                    var findingsResponse = RealmManager.GetList<FindingsListResponse>().Where(x => x.currentPage == CurrentPage).ToList();

                    if (findingsResponse != null && findingsResponse.Count > 0)
                    {
                        if (findingsResponse[0].rows.Count < AuditListPageSize)
                        {
                            return true;
                        }
                    }
                }
                else if (RecordListType == FilterTypes.Actions)
                {
                    var findingsResponseList = RealmManager.GetList<ActionsListResponse>().Where(x => x.pageCount == x.currentPage).ToList();

                    if (findingsResponseList.Count > 0)
                    {
                        return true;
                    }

                    // Same short-page test for Actions, reading the cached ActionsListResponse
                    // whose currentPage equals CurrentPage.
                    var findingsResponse = RealmManager.GetList<ActionsListResponse>().Where(x => x.currentPage == CurrentPage).ToList();

                    if (findingsResponse != null && findingsResponse.Count > 0)
                    {
                        if (findingsResponse[0].rows.Count < AuditListPageSize)
                        {
                            return true;
                        }
                    }
                }
                else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
                {
                    var findingsResponseList = RealmManager.GetList<NORLANIAFindingsListResponse>().Where(x => x.pageCount == x.currentPage).ToList();

                    if (findingsResponseList.Count > 0)
                    {
                        return true;
                    }

                    // Same short-page test for the NORLANIA kinds, which share
                    // NORLANIAFindingsListResponse pages.
                    var findingsResponse = RealmManager.GetList<NORLANIAFindingsListResponse>().Where(x => x.currentPage == CurrentPage).ToList();

                    if (findingsResponse != null && findingsResponse.Count > 0)
                    {
                        if (findingsResponse[0].rows.Count < AuditListPageSize)
                        {
                            return true;
                        }
                    }
                }
            }
            // Reached when no branch decides. This includes an unknown list type and an offline
            // downloaded object that exists but has zero rows.
            return false;
        }

        /// <summary>
        /// Rebuilds RecordModelDisplayArray from the downloaded-records store for the current kind.
        /// The Get*List methods call it when there is no connection, both for the first load and
        /// for each later load-more; the removal methods call it after taking a row out while
        /// offline.
        /// </summary>
        public override void GetOfflineRecordList()
        {
            if (RecordListType == FilterTypes.Findings)
            {
                GetofflineFindingsList();
            }
            else if (RecordListType == FilterTypes.Actions)
            {
                GetofflineActionsList();
            }
            else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                GetofflineNORLANIAFindingsList();
            }
        }

        /// <summary>
        /// Stores the chosen header card on the saved filter under AuditFilterTag, the wrapper used
        /// elsewhere in this class when changing stored objects. Nothing is saved when no filter
        /// exists under that tag. The per-kind filters read by the POST builders are separate
        /// objects.
        /// </summary>
        public virtual void SaveCards(String CardType)
        {
            var auditFilter = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));

            if (auditFilter != null)
            {
                RealmManager.Update(()=>
                    {
                        auditFilter.Card = CardType;
                    });
            }
        }

        /// <summary>
        /// Calls SavedFilter.ClearFilters on the filter stored under AuditFilterTag, and does
        /// nothing when none is stored. It does not touch the Findings, Actions or NORLANIA filter
        /// tags that ShouldCallPostAPI reads.
        /// </summary>
        public virtual void ClearFilters()
        {
            var auditFilter = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));

            if (auditFilter != null)
            {
                auditFilter.ClearFilters();
            }
        }
        #region Call Api

        /// <summary>
        /// Integer-id route into the downloaded list. Only Findings and Actions use integer Ids;
        /// for the NORLANIA kinds this overload does nothing, and the string overload below must be
        /// used.
        /// </summary>
        public override void updateRecordDownloadList(Int32 recordId)
        {
            if(RecordListType == FilterTypes.Findings)
            {
                updateFindingsDownloadList(recordId);
            }
            else if(RecordListType == FilterTypes.Actions)
            {
                updateActionsDownloadList(recordId);
            }
        }

        /// <summary>
        /// String-id route, used only by NORLANIA findings and BSICAPs, whose records are keyed by
        /// InternalGUID; other kinds are ignored.
        /// </summary>
        public override void updateRecordDownloadList(string recordId)
        {
            if(RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                updateNORLANIAFindingsDownloadList(recordId);
            }
        }

        /// <summary>
        /// Integer-id removal from the downloaded list, routed to the Findings or Actions version;
        /// the NORLANIA kinds do nothing here.
        /// </summary>
        public override void removeRecordFromDownoadList(Int32 recordId)
        {
            if (RecordListType == FilterTypes.Findings)
            {
                removeFindingFromDownoadList(recordId);
            }
            else if (RecordListType == FilterTypes.Actions)
            {
                removeActionFromDownoadList(recordId);
            }
        }

        /// <summary>
        /// String-id removal for the NORLANIA kinds, keyed by InternalGUID.
        /// </summary>
        public override void removeRecordFromDownoadList(string recordId)
        {
            if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                removeNORLANIAFindingFromDownoadList(recordId);
            }
        }

        /// <summary>
        /// Drops every cached server page of the current kind. The downloaded-list objects used
        /// offline are different types and are not affected by this call.
        /// </summary>
        public override void DeleteAllRecords()
        {
            if (RecordListType == FilterTypes.Findings)
            {
                RealmManager.DeleteAllObjects<FindingsListResponse>();
            }
            else if (RecordListType == FilterTypes.Actions)
            {
                RealmManager.DeleteAllObjects<ActionsListResponse>();
            }
            else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                RealmManager.DeleteAllObjects<NORLANIAFindingsListResponse>();
            }
        }

        /// <summary>
        /// Integer-id route for last-updated stamping. The NORLANIA kinds are handled only by the
        /// string overload further down.
        /// </summary>
        public override void AddRecordLastUpdateToRecord(Int32 recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            if(RecordListType == FilterTypes.Findings)
            {
                AddRecordLastupdateToFindings(recordID,recordLastUpdatedModel);
            }
            else if(RecordListType == FilterTypes.Actions)
            {
                AddRecordLastupdateToActions(recordID,recordLastUpdatedModel);
            }
        }
        #region Private Methods
        /// <summary>
        /// Finds the current user's cached finding detail whose Entity.InternalId matches and
        /// stamps it with last-updated data. When the detail has no last-updated model, the
        /// incoming one is attached. Otherwise the person id, name and timestamp are copied one by
        /// one into the existing model. MobileUpdatedDateTime is filled only when it is empty. Any
        /// exception is caught and dropped, and writes that already ran stay in place.
        /// </summary>
        private void AddRecordLastupdateToFindings(Int32 recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            // Where is lazy, so the query and any failure in it, such as a detail with a null
            // Entity, run inside the try below.
            var foundRecords = RealmManager.GetList<FindingsDetailResponse>().Where(x=> x.Username == SharedAppManager.Instance.UserName);

            try
            {  
                var records = foundRecords.FirstOrDefault(o=> o.Entity.InternalId == recordID)?.Entity;

                if(records != null)
                {
                    if(records.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            records.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        // Copies the three fields into the model already held by the record, so
                        // that stored object stays attached and is updated in place.
                        RealmManager.Update(() =>
                        {
                            records.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            records.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            records.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }

                    // An empty mobile timestamp is taken from the incoming update; a timestamp
                    // that is already set is kept unchanged.
                    if (string.IsNullOrEmpty(records.MobileUpdatedDateTime))
                    {
                        RealmManager.Update(() =>
                        {
                            records.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Entry point for ids that arrive as text. The NORLANIA kinds go by GUID. Findings and
        /// Actions convert the id with Int32.Parse, which throws FormatException for non-numeric
        /// text (for example a GUID) before any lookup, and no try surrounds it here.
        /// </summary>
        public override void AddRecordLastUpdateToRecord(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                AddRecordLastupdateToNORLANIAFindings(recordID, recordLastUpdatedModel);
            }
            else if(RecordListType == FilterTypes.Findings)
            {
                AddRecordLastupdateToFindings(Int32.Parse(recordID), recordLastUpdatedModel);
            }
            else if(RecordListType == FilterTypes.Actions)
            {
                AddRecordLastupdateToActions(Int32.Parse(recordID), recordLastUpdatedModel);
            }
        }

        /// <summary>
        /// Same stamping as the Findings version, matched on Entity.InternalGUID. The
        /// field-by-field copy has its own try, so an exception thrown from that update, for
        /// example when the incoming model has a null RecordLastUpdated, does not stop the
        /// timestamp step that follows.
        /// </summary>
        private void AddRecordLastupdateToNORLANIAFindings(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var foundRecords = RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                var records = foundRecords.FirstOrDefault(o => o.Entity.InternalGUID == recordID)?.Entity;
                if (records != null)
                {
                    if (records.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            records.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        try
                        {
                            RealmManager.Update(() =>
                            {
                                records.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                                records.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                                records.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                            });
                        }
                        catch(Exception ex)
                        {

                        }
                    }

                    // Unlike the integer variants, this copies the timestamp only when the
                    // incoming model actually carries one. A null model or a null
                    // RecordLastUpdated therefore skips this write instead of throwing.
                    if ((string.IsNullOrEmpty(records.MobileUpdatedDateTime)) && (recordLastUpdatedModel?.RecordLastUpdated?.LastUpdatedDateTime != null))
                    {
                        RealmManager.Update(() =>
                        {
                            records.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Actions counterpart of the Findings stamping. It reads the current user's
        /// ActionsDetailResponse records, matches on Entity.InternalId, and follows the same
        /// attach-or-copy and empty-timestamp rules.
        /// </summary>
        private void AddRecordLastupdateToActions(Int32 recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var foundRecords = RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                var records = foundRecords.FirstOrDefault(o => o.Entity.InternalId == recordID)?.Entity;

                if (records != null)
                {
                    if (records.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            records.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            records.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            records.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            records.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }

                    if (string.IsNullOrEmpty(records.MobileUpdatedDateTime))
                    {
                        RealmManager.Update(() =>
                        {
                            records.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
        #endregion

        #region List View Methods
        /// <summary>
        /// True only for the Findings list type; GetFormTypes and GetFilterTag are built on these
        /// predicates.
        /// </summary>
        public bool IsFindings()
        {
            if (RecordListType == FilterTypes.Findings)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for the Actions list type.
        /// </summary>
        public bool IsActions()
        {
            if (RecordListType == FilterTypes.Actions)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for the NORLANIA findings list type, not for BSICAPs.
        /// </summary>
        public bool IsNORLANIAFindings()
        {
            if (RecordListType == FilterTypes.NORLANIAFindings)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests for the BSICAPs list type, which shares NORLANIA findings storage but uses its own
        /// saved-filter tag.
        /// </summary>
        public bool IsNORLANIAActions()
        {
            if (RecordListType == FilterTypes.BSICAPs)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the list type to the detail form to open. NORLANIA findings and BSICAPs both open
        /// DetailNORLANIAFindings, and an unrecognised type falls back to DetailFindings.
        /// </summary>
        public FormTypes GetFormTypes()
        {
            if (IsFindings())
            {
                return FormTypes.DetailFindings;
            }
            else if (IsActions())
            {
                return FormTypes.DetailActions;
            }
            else if(IsNORLANIAFindings() || IsNORLANIAActions())
            {
                return FormTypes.DetailNORLANIAFindings;
            }

            return FormTypes.DetailFindings;
        }

        /// <summary>
        /// Returns RecordListType itself, which these methods compare against the FilterTypes
        /// values.
        /// </summary>
        public String RecordTypeTitle()
        {
            return RecordListType;
        }

        /// <summary>
        /// Returns a single space, not an empty string, when displayTitle is null or empty.
        /// </summary>
        public string RecordTypeDisplayTitle()
        {
            if (!string.IsNullOrEmpty(displayTitle))
            {
                return displayTitle;
            }
            return " ";
        }

        /// <summary>
        /// Loads the next Findings page and reports through completion: null on success, or a list
        /// of messages on failure. Offline, the first call (no pages recorded yet) builds the list
        /// from downloaded records; later calls advance CurrentPage and reload only while
        /// IsAllPagesLoaded is false. Online, the request runs on a background task. The int
        /// sentinel ends the method without calling completion, a null result reports a connection
        /// error, server Errors are passed on, and a good page is stored and then merged by
        /// RefreshFindingsData.
        /// </summary>
        public async void GetFindingsList(Action<List<string>> completion)
        {
            object result = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                if (AuditListPages.Count <= 0)
                {
                    GetOfflineRecordList();
                }
                else
                {
                    if (!IsAllPagesLoaded)
                    {
                        CurrentPage++;
                        GetOfflineRecordList();
                    }
                }
            }
            else
            {
                // The request helpers return their result synchronously, so they run inside
                // Task.Factory.StartNew; result is written by that task and read only after the
                // await completes.
                await Task.Factory.StartNew(() =>
                {
                    result = GetFindingsListResponse();
                });

                // The POST helpers return this exact code instead of a model when the caught
                // exception's inner HResult matches it. The method then returns without calling
                // completion or touching the list.
                if (result is int)
                {
                    int errorCode = (int)result;

                    if (errorCode == -2146233029)
                    {
                        return;
                    }
                }

                FindingsListResponse ResponseModel = result as FindingsListResponse;

                // The request helpers return null after catching any other exception, or when the
                // response could not be tagged.
                if (ResponseModel == null)
                {
                    completion.Invoke(new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() });
                    // Unlike the Actions and NORLANIA versions, any failure shows the empty-list
                    // message, with no check for a cached page.
                    ShouldShowEmptyListMessage.Invoke(true);
                    return;
                }
                if (ResponseModel.Errors.Count > 0)
                {
                    completion.Invoke(ResponseModel.Errors.Select(item => item.Message).ToList());
                    ShouldShowEmptyListMessage.Invoke(true);
                    return;
                }
                else
                {
                    // Stored before refreshing because RefreshFindingsData reads the page back
                    // from RealmManager by tag. The helper tagged it with CurrentPage, which
                    // equals NextPage after the increment. For example, with pages [1,2] loaded,
                    // CurrentPage goes from 2 to 3 and NextPage is 3.
                    FindingsResponseListModel = ResponseModel;
                    RealmManager.Add(FindingsResponseListModel);
                    RefreshFindingsData();
                }

            }
            // Reached on the offline path and after a stored page, but not after the early returns
            // above, so the filtered view is rebuilt before completion(null).
            ResetFilteredRecordModelArray();
            completion.Invoke(null);
        }

        /// <summary>
        /// Actions counterpart of GetFindingsList with different failure handling. On a null result
        /// or server errors it still reports the messages. It shows the empty-list message only
        /// when no cached page exists for NextPage. After a null result it also runs
        /// RefreshActionsData, so any cached page is merged anyway.
        /// </summary>
        public async void GetActionsList(Action<List<string>> completion)
        {
            object result = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                if(AuditListPages.Count <= 0)
                {
                    GetOfflineRecordList();
                }
                else
                {
                    if (!IsAllPagesLoaded)
                    {
                        CurrentPage++;
                        GetOfflineRecordList();
                    }
                }
               
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    result = GetActionsListResponse();
                });

                if (result is int)
                {
                    int errorCode = (int)result;

                    if (errorCode == -2146233029)
                    {
                        return;
                    }
                }

                ActionsListResponse ResponseModel = result as ActionsListResponse;

                if (ResponseModel == null)
                {
                    completion.Invoke(new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() });
                    // Looks up the cached page whose tag is built from ActionsListTag and
                    // NextPage, the same tag the request helper gives the page it was trying to
                    // fetch.
                    var foundRecords = RealmManager.GetObject<ActionsListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsListTag + NextPage));

                    if (foundRecords == null || foundRecords.rows.Count <= 0)
                    {
                        ShouldShowEmptyListMessage.Invoke(true);
                    }
                    // Merges whatever page is cached even though the fetch failed. Completion has
                    // already received the error, and the method returns without resetting the
                    // filtered array.
                    RefreshActionsData();
                    return;
                }
                if (ResponseModel.Errors.Count > 0)
                {
                    completion.Invoke(ResponseModel.Errors.Select(item => item.Message).ToList());
                    var foundRecords = RealmManager.GetObject<ActionsListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsListTag + NextPage));

                    if (foundRecords == null || foundRecords.rows.Count <= 0)
                    {
                        ShouldShowEmptyListMessage.Invoke(true);
                    }
                    // A server error returns without refreshing, unlike the null-result path
                    // above.
                    return;
                }
                else
                {
                    ActionsResponseListModel = ResponseModel;
                    RealmManager.Add(ActionsResponseListModel);
                    RefreshActionsData();
                }

            }
            ResetFilteredRecordModelArray();
            completion.Invoke(null);
        }

        /// <summary>
        /// Same flow and failure handling as GetActionsList, for NORLANIA findings and BSICAPs,
        /// using pages stored under NORLANIAFidingsListTag.
        /// </summary>
        public async void GetNORLANIAFindingsList(Action<List<string>> completion)
        {
            object result = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                if (AuditListPages.Count <= 0)
                {
                    GetOfflineRecordList();
                }
                else
                {
                    if (!IsAllPagesLoaded)
                    {
                        CurrentPage++;
                        GetOfflineRecordList();
                    }
                }
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    result = GetNORLANIAFindingsListResponse();
                });

                if (result is int)
                {
                    int errorCode = (int)result;

                    if (errorCode == -2146233029)
                    {
                        return;
                    }
                }

                NORLANIAFindingsListResponse ResponseModel = result as NORLANIAFindingsListResponse;

                if (ResponseModel == null)
                {
                    completion.Invoke(new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() });
                    // Checks the cache for the page NextPage points at, under the NORLANIA list
                    // tag, to decide whether the empty-list message is needed.
                    var foundRecords = RealmManager.GetObject<NORLANIAFindingsListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFidingsListTag + NextPage));

                    if (foundRecords == null || foundRecords.rows.Count <= 0)
                    {
                        ShouldShowEmptyListMessage.Invoke(true);
                    }
                    // As in the Actions version, a null result still merges any cached page; the
                    // error-list path below does not.
                    RefreshNORLANIAFindingsData();
                    return;
                }
                if (ResponseModel.Errors.Count > 0)
                {
                    completion.Invoke(ResponseModel.Errors.Select(item => item.Message).ToList());
                    var foundRecords = RealmManager.GetObject<NORLANIAFindingsListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFidingsListTag + NextPage));

                    if (foundRecords == null || foundRecords.rows.Count <= 0)
                    {
                        ShouldShowEmptyListMessage.Invoke(true);
                    }
                    return;
                }
                else
                {
                    norlaNiaFindingsListResponse = ResponseModel;
                    RealmManager.Add(norlaNiaFindingsListResponse);
                    RefreshNORLANIAFindingsData();
                }

            }
            ResetFilteredRecordModelArray();
            completion.Invoke(null);
        }
        /// <summary>
        /// Runs on the background task. NextPage 1 means a fresh listing: loaded page numbers are
        /// forgotten and every cached Findings page is deleted before page 1 is requested. This
        /// also stops GetALLpagesLoadedOrNot from seeing a last page left over from an earlier
        /// listing. Any other NextPage requests the page after CurrentPage.
        /// </summary>
        private object GetFindingsListResponse()
        {
            if (NextPage == 1)
            {
                AuditListPages.Clear();
                RealmManager.DeleteAllObjects<FindingsListResponse>();

                return LoadFindingsFirstPage();
            }
            else
            {
                return LoadFindingsNextPage();
            }
        }

        /// <summary>
        /// Actions version: NextPage 1 clears AuditListPages and every cached ActionsListResponse
        /// before requesting page 1.
        /// </summary>
        private object GetActionsListResponse()
        {
            if (NextPage == 1)
            {
                AuditListPages.Clear();
                RealmManager.DeleteAllObjects<ActionsListResponse>();

                return LoadActionsFirstPage();
            }
            else
            {
                return LoadActionsNextPage();
            }
        }

        /// <summary>
        /// NORLANIA version, shared by both NORLANIA kinds, clearing cached
        /// NORLANIAFindingsListResponse pages on a fresh listing.
        /// </summary>
        private object GetNORLANIAFindingsListResponse()
        {
            if (NextPage == 1)
            {
                AuditListPages.Clear();
                RealmManager.DeleteAllObjects<NORLANIAFindingsListResponse>();

                return LoadNORLANIAFindingsFirstPage();
            }
            else
            {
                return LoadNORLANIAFindingsNextPage();
            }
        }

        /// <summary>
        /// Resets CurrentPage to 1, which the request helpers put into both the URL and the cache
        /// tag. It then uses POST when saved criteria or search flags apply, and GET otherwise.
        /// </summary>
        private object LoadFindingsFirstPage()
        {
            CurrentPage = 1;
            if (ShouldCallPostAPI())
            {
                return CallFindingsPOSTListApi();
            }
            else
                return CallFindingsListApi();
        }

        /// <summary>
        /// Moves CurrentPage forward before the call; with pages [1,2] loaded it goes from 2 to 3
        /// and page 3 is requested. It stays moved forward until a Refresh*Data call recomputes it
        /// from AuditListPages.
        /// </summary>
        private object LoadFindingsNextPage()
        {
            CurrentPage = CurrentPage + 1;

            if (ShouldCallPostAPI())
            {
                return CallFindingsPOSTListApi();
            }
            else
                return CallFindingsListApi();
        }

        /// <summary>
        /// First Actions page: CurrentPage is set to 1, then the POST or GET request is chosen the
        /// same way as for Findings.
        /// </summary>
        private object LoadActionsFirstPage()
        {
            CurrentPage = 1;
            if (ShouldCallPostAPI())
            {
                return CallActionPOSTListApi();
            }
            else
                return CallActionsListApi();
        }

        /// <summary>
        /// First NORLANIA page for either NORLANIA kind, choosing between the POST and GET helpers.
        /// </summary>
        private object LoadNORLANIAFindingsFirstPage()
        {
            CurrentPage = 1;
            if (ShouldCallPostAPI())
            {
                return CallNORLANIAFindingPOSTListApi();
            }
            else
                return CallNORLANIAFindingsListApi();
        }

        /// <summary>
        /// Next Actions page: CurrentPage is moved forward by one, then the request runs.
        /// </summary>
        private object LoadActionsNextPage()
        {
            CurrentPage = CurrentPage + 1;

            if (ShouldCallPostAPI())
            {
                return CallActionPOSTListApi();
            }
            else
                return CallActionsListApi();
        }

        /// <summary>
        /// Next NORLANIA page: CurrentPage is moved forward by one, then the request runs.
        /// </summary>
        private object LoadNORLANIAFindingsNextPage()
        {
            CurrentPage = CurrentPage + 1;

            if (ShouldCallPostAPI())
            {
                return CallNORLANIAFindingPOSTListApi();
            }
            else
                return CallNORLANIAFindingsListApi();
        }
        /// <summary>
        /// Maps the list type to its saved-filter tag. Findings, Actions, NORLANIA findings and
        /// BSICAPs each get their own tag, and any other type ends up with the NORLANIA actions
        /// tag.
        /// </summary>
        public int GetFilterTag()
        {
            if(IsFindings())
            {
                return Constants.FindingFilterTag;
            }
            else if(IsActions())
            {
                return Constants.ActionFilterTag;
            }
            else if (IsNORLANIAFindings())
            {
                return Constants.NORLANIAFindingFilterTag;
            }
            else if(IsNORLANIAActions())
            {
                return Constants.NORLANIAActionsFilterTag;
            }
            else if(RecordListType == FilterTypes.NORLANIAFindings)
            {
                return Constants.NORLANIAFindingFilterTag;
            }
            else
            {
                return Constants.NORLANIAActionsFilterTag;
            }
        }

        /// <summary>
        /// Two-way choice: only the NORLANIA findings type gives FilterDataType.NORLANIAFindings;
        /// every other type, including Findings and Actions, gives NORLANIAActions.
        /// </summary>
        public FilterDataType GetFilterDataType()
        {
            if (RecordListType == FilterTypes.NORLANIAFindings)
            {
                return FilterDataType.NORLANIAFindings;
            }
            else 
            {
                return FilterDataType.NORLANIAActions;
            }
        }

        /// <summary>
        /// Decides whether the next page needs the POST endpoint with saved criteria. A
        /// just-cleared search with no saved sort, filter or card returns false, going back to GET.
        /// Otherwise the result is true when a card, sort or filter is saved, or when IsFromCards,
        /// IsSearchEnabled, IsClearedAllFilters or IsSearchCleared is set. For example,
        /// IsSearchCleared with one saved filter fails the first test and passes the second, so
        /// POST is used. A missing saved filter throws, is caught, and gives false, the same as an
        /// unknown type.
        /// </summary>
        public override Boolean ShouldCallPostAPI()
        {
            try
            {
                if (RecordListType == FilterTypes.Findings)
                {
                    var findingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));

                    if (IsSearchCleared && findingFilterSavedData.Sort.Count <= 0 && findingFilterSavedData.Filter.Count <= 0 && string.IsNullOrEmpty(findingFilterSavedData.Card))
                    {
                        return false;
                    }

                    if (!string.IsNullOrEmpty(findingFilterSavedData.Card) || findingFilterSavedData.Sort.Count > 0 || findingFilterSavedData.Filter.Count > 0 || IsFromCards || IsSearchEnabled || IsClearedAllFilters || IsSearchCleared)
                    {
                        return true;
                    }
                }
                else if (RecordListType == FilterTypes.Actions)
                {
                    var actionFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));

                    if (IsSearchCleared && actionFilterSavedData.Sort.Count <= 0 && actionFilterSavedData.Filter.Count <= 0 && string.IsNullOrEmpty(actionFilterSavedData.Card))
                    {
                        return false;
                    }

                    if (!string.IsNullOrEmpty(actionFilterSavedData.Card) || actionFilterSavedData.Sort.Count > 0 || actionFilterSavedData.Filter.Count > 0 || IsFromCards || IsSearchEnabled || IsClearedAllFilters || IsSearchCleared)
                    {
                        return true;
                    }
                }
                else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
                {
                    // The NORLANIA kinds resolve their saved filter through GetFilterTag, so
                    // NORLANIA findings and BSICAPs each read their own criteria.
                    var norlaniaFindingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(GetFilterTag()));

                    if (IsSearchCleared && norlaniaFindingFilterSavedData.Sort.Count <= 0 && norlaniaFindingFilterSavedData.Filter.Count <= 0 && string.IsNullOrEmpty(norlaniaFindingFilterSavedData.Card))                    {
                        return false;
                    }

                    if (!string.IsNullOrEmpty(norlaniaFindingFilterSavedData.Card) || norlaniaFindingFilterSavedData.Sort.Count > 0 || norlaniaFindingFilterSavedData.Filter.Count > 0 || IsFromCards || IsSearchEnabled || IsClearedAllFilters || IsSearchCleared)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {

            }

            return false;
        }
        /// <summary>
        /// Removes the search term from the current kind's saved filter. It first saves an empty
        /// value under the search alias (Title for Findings and Actions, InternalGUID for the
        /// NORLANIA kinds), removes the first filter entry with that alias, and then sets
        /// IsSearchCleared. With no saved filter it returns before setting the flag.
        /// </summary>
        public override void ClearSearchTitle()
        {
            if (RecordListType == FilterTypes.Findings)
            {
                var findingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));

                if(findingFilterSavedData == null)
                {
                    return;
                }

                findingFilterSavedData.SaveAppliedFilter("Title", "", null, null);
                RealmManager.Update(() =>
                {
                    // Enumerable.First throws InvalidOperationException if no entry has the alias
                    // Title, and nothing in this method catches it, so IsSearchCleared would stay
                    // unchanged.
                    findingFilterSavedData.Filter.Remove(findingFilterSavedData.Filter.First(x=> x.alias == "Title"));
                });
                IsSearchCleared = true;
            }
            else if (RecordListType == FilterTypes.Actions)
            {
                var actionFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));

                if (actionFilterSavedData == null)
                {
                    return;
                }
                actionFilterSavedData.SaveAppliedFilter("Title", "", null, null);
                RealmManager.Update(() =>
                {
                    actionFilterSavedData.Filter.Remove(actionFilterSavedData.Filter.First(x => x.alias == "Title"));
                });

                IsSearchCleared = true;
            }
            else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                var norlaniaFindingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(GetFilterTag()));

                if (norlaniaFindingFilterSavedData == null)
                {
                    return;
                }
                // The NORLANIA kinds search on InternalGUID rather than Title, so that alias is
                // blanked and then removed.
                norlaniaFindingFilterSavedData.SaveAppliedFilter("InternalGUID", "", null, null);
                RealmManager.Update(() =>
                {
                    norlaniaFindingFilterSavedData.Filter.Remove(norlaniaFindingFilterSavedData.Filter.First(x => x.alias == "InternalGUID"));
                });

                IsSearchCleared = true;
            }
        }

        /// <summary>
        /// Applies the current search text. It clears the recorded pages, stores _searchText under
        /// the current kind's search alias, and raises RequestLoadMore with true. Because
        /// AuditListPages is empty, the offline path of the Get*List methods rebuilds from scratch
        /// instead of paging. There is no null check on the saved filter here, unlike
        /// ClearSearchTitle.
        /// </summary>
        public override void SearchTimer()
        {
            AuditListPages.Clear();

            if (RecordListType == FilterTypes.Findings)
            {
                var findingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                findingFilterSavedData.SaveAppliedFilter("Title", _searchText, null, null);
            }
            else if (RecordListType == FilterTypes.Actions)
            {
                var actionFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                actionFilterSavedData.SaveAppliedFilter("Title", _searchText, null, null);
            }
            else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                var auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(GetFilterTag()));
                auditFilterSavedData.SaveAppliedFilter("InternalGUID", _searchText, null, null);
            }
            RequestLoadMore.Invoke(true);
        }

        /// <summary>
        /// The Filter operation only records the options in SelectedFilterKeywords. The Sort
        /// operation records them, saves the first option's StatusString and OrderType as the sort
        /// field of the current kind, restores CardType from _cardType, clears the recorded pages
        /// and asks for a reload. An empty sort selection throws at index 0; other operation types
        /// do nothing.
        /// </summary>
        public override void UpdateSelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            switch (OperationType)
            {
                case FilterOperationType.Filter:
                    {
                        SelectedFilterKeywords = selectedKeywords;
                    }

                    break;

                case FilterOperationType.Sort:
                    SelectedSortKeywords = selectedKeywords;
                    if (RecordListType == FilterTypes.Findings)
                    {
                        var findingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                        findingFilterSavedData.SaveSortField(SelectedSortKeywords[0].StatusString, SelectedSortKeywords[0].OrderType);
                    }
                    else if (RecordListType == FilterTypes.Actions)
                    {
                        var actionFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                        actionFilterSavedData.SaveSortField(SelectedSortKeywords[0].StatusString, SelectedSortKeywords[0].OrderType);
                    }
                    else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
                    {
                        var norlaniaFindingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(GetFilterTag()));
                        norlaniaFindingFilterSavedData.SaveSortField(SelectedSortKeywords[0].StatusString, SelectedSortKeywords[0].OrderType);
                    }

                    CardType = _cardType;

                    AuditListPages.Clear();

                    RequestLoadMore.Invoke(true);
                    break;
            }
        }

        /// <summary>
        /// Builds and sends the POST for one Actions page. When IsFromCards is off, the body is
        /// left empty after a search clear or a full clear with no saved card, sort field or
        /// filter. Otherwise it carries HeaderCard (the tapped card when IsFromCards is set, else
        /// any saved card), ColumnDefinitions from the saved sort, an empty groupby and the saved
        /// Filters.
        /// </summary>
        private Object CallActionPOSTListApi()
        {
             try
             {
                 String pageSize = AuditListPageSize.ToString();
                 String pageNumber = CurrentPage.ToString();
                 // All list and form requests in this class send the same three headers: the
                 // access token, the customer licence id, and Platform set to Mobile.
                 Dictionary<String, String> additionalHeaders = new Dictionary<String, String>
                 {
                     { "Authorization", SharedAppManager.Instance.AccessToken },
                     { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                     { "Platform", "Mobile" }
                 };

                 Dictionary<String, object> json = new Dictionary<string, object>();
                 var actionFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                 // For example, with IsClearedAllFilters set, nothing saved and IsFromCards off,
                 // the inner test is true and its negation false, so the dictionary is posted with
                 // no entries. With IsFromCards set, the body is always filled.
                 if (!((IsSearchCleared || IsClearedAllFilters) && (string.IsNullOrEmpty(actionFilterSavedData.Card) && actionFilterSavedData.GetRecordSortingField().Count <= 0 && actionFilterSavedData.GetFilterField().Count <= 0)) || IsFromCards)
                 {
                     if (IsFromCards)
                     {
                         json.Add("HeaderCard", CardType);
                     }
                     else if (!string.IsNullOrEmpty(actionFilterSavedData.Card))
                     {
                         json.Add("HeaderCard", actionFilterSavedData.Card);
                     }
                     var arrayDictionary = actionFilterSavedData.GetRecordSortingField();
                     json.Add("ColumnDefinitions", arrayDictionary);

                     string groupby = "";
                     json.Add("groupby", groupby);

                     json.Add("Filters", actionFilterSavedData.GetFilterField());
                 }
                 // Reset once the body has been decided, so a search clear affects only this one
                 // request, and ShouldCallPostAPI then sees the flag as off.
                 IsSearchCleared = false;
                 String requestUrl = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.ActionListUrl, pageNumber, pageSize, SharedAppManager.Instance.UserName);

                // DiscardPreviousRequest receives this exact URL, which includes the page number,
                // page size and user name.
                ServiceRequest.DiscardPreviousRequest(requestUrl);
                ActionsListResponse ResponseModel = RequestHelper.GetResponse<ActionsListResponse>(new RequestParams
                 {
                     Url = requestUrl,
                     AdditionalHeaders = additionalHeaders,
                     Method = eHttpMethod.POST, 
                     PostData = json,
                     ContentType = eContentType.JSON
                 },false);

                // Tagged with CurrentPage so RefreshActionsData, which reads the tag built from
                // NextPage, finds this page; Username records which user it belongs to. A null
                // response throws at this line, and the catch turns that into null.
                ResponseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsListTag + CurrentPage);
                ResponseModel.Username = SharedAppManager.Instance.UserName;

                 return ResponseModel;
             }
             catch (Exception exception)
             {

                 // Only this inner HResult becomes the int sentinel that GetActionsList returns on
                 // without calling completion; every other exception falls through to null.
                 if (exception?.InnerException?.HResult == -2146233029)
                 {
                     return -2146233029;
                 }
             }
             return null;
        }

        /// <summary>
        /// Same body rules as the Actions POST. It reads the saved filter chosen by GetFilterTag,
        /// so NORLANIA findings and BSICAPs each send their own criteria to the NORLANIA findings
        /// list URL.
        /// </summary>
        private Object CallNORLANIAFindingPOSTListApi()
        {
            try
            {
                String pageSize = AuditListPageSize.ToString();
                String pageNumber = CurrentPage.ToString();
                Dictionary<String, String> additionalHeaders = new Dictionary<String, String>
                 {
                     { "Authorization", SharedAppManager.Instance.AccessToken },
                     { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                     { "Platform", "Mobile" }
                 };

                Dictionary<String, object> json = new Dictionary<string, object>();
                var norlaniaFindingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(GetFilterTag()));

                if (!((IsSearchCleared || IsClearedAllFilters) && (string.IsNullOrEmpty(norlaniaFindingFilterSavedData.Card) && norlaniaFindingFilterSavedData.GetRecordSortingField().Count <= 0 && norlaniaFindingFilterSavedData.GetFilterField().Count <= 0)) || IsFromCards)
                {
                    if (IsFromCards)
                    {
                        json.Add("HeaderCard", CardType);
                    }
                    else if (!string.IsNullOrEmpty(norlaniaFindingFilterSavedData.Card))
                    {
                        json.Add("HeaderCard", norlaniaFindingFilterSavedData.Card);
                    }
                    var arrayDictionary = norlaniaFindingFilterSavedData.GetRecordSortingField();
                    json.Add("ColumnDefinitions", arrayDictionary);

                    string groupby = "";
                    json.Add("groupby", groupby);

                    json.Add("Filters", norlaniaFindingFilterSavedData.GetFilterField());
                }

                // Cleared here as in the other POST builders, after the body has been decided.
                IsSearchCleared = false;
                String requestUrl = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.NORLANIAFindingListUrl, pageNumber, pageSize, SharedAppManager.Instance.UserName);

                ServiceRequest.DiscardPreviousRequest(requestUrl);
                NORLANIAFindingsListResponse ResponseModel = RequestHelper.GetResponse<NORLANIAFindingsListResponse>(new RequestParams
                {
                    Url = requestUrl,
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.POST,
                    PostData = json,
                    ContentType = eContentType.JSON
                },false);

                // Tag built from NORLANIAFidingsListTag and CurrentPage, which
                // RefreshNORLANIAFindingsData reads back using NextPage.
                ResponseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFidingsListTag + CurrentPage);
                ResponseModel.Username = SharedAppManager.Instance.UserName;

                return ResponseModel;
            }
            catch (Exception exception)
            {

                if (exception?.InnerException?.HResult == -2146233029)
                {
                    return -2146233029;
                }
            }
            return null;
        }
        /// <summary>
        /// Findings version of the POST builder. Its card key is spelled headerCard with a
        /// lower-case h, while the Actions and NORLANIA builders send HeaderCard.
        /// </summary>
        private Object CallFindingsPOSTListApi()
        {
             try
             {
                 String pageSize = AuditListPageSize.ToString();
                 String pageNumber = CurrentPage.ToString();
                 Dictionary<String, String> additionalHeaders = new Dictionary<String, String>
                 {
                     { "Authorization", SharedAppManager.Instance.AccessToken },
                     { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                     { "Platform", "Mobile" }
                 };

                 Dictionary<String, object> json = new Dictionary<string, object>();
                 var findingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                 if (!((IsSearchCleared || IsClearedAllFilters) && (string.IsNullOrEmpty(findingFilterSavedData.Card) && findingFilterSavedData.GetRecordSortingField().Count <= 0 && findingFilterSavedData.GetFilterField().Count <= 0)) || IsFromCards)
                {
                     if (IsFromCards)
                     {
                         json.Add("headerCard", CardType);
                     }
                     else if (!string.IsNullOrEmpty(findingFilterSavedData.Card))
                     {
                         json.Add("headerCard", findingFilterSavedData.Card);
                     }
                     var arrayDictionary = findingFilterSavedData.GetRecordSortingField();
                     json.Add("ColumnDefinitions", arrayDictionary);

                     string groupby = "";
                     json.Add("groupby", groupby);

                     json.Add("Filters", findingFilterSavedData.GetFilterField());
                 }
                 // As in the other POST builders, the search-clear flag lasts for only one
                 // request.
                 IsSearchCleared = false;
                 String requestUrl = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.FindingListUrl, pageNumber, pageSize, SharedAppManager.Instance.UserName);

                ServiceRequest.DiscardPreviousRequest(requestUrl);
                FindingsListResponse ResponseModel = RequestHelper.GetResponse<FindingsListResponse>(new RequestParams
                 {
                     Url = requestUrl,
                     AdditionalHeaders = additionalHeaders,
                     Method = eHttpMethod.POST, 
                     PostData = json,
                     ContentType = eContentType.JSON
                 },false);

                // Tagged with FidingsListTag and CurrentPage, the key RefreshFindingsData later
                // reads using NextPage.
                ResponseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FidingsListTag + CurrentPage);
                ResponseModel.Username = SharedAppManager.Instance.UserName;

                 return ResponseModel;
             }
             catch (Exception exception)
             {

                 if (exception?.InnerException?.HResult == -2146233029)
                 {
                     return -2146233029;
                 }
             }
             return null;
        }

        /// <summary>
        /// Plain GET for one Findings page with no body; the page number and size go into the URL.
        /// Any exception, including a null response at the Tag assignment, gives null, and this
        /// path never produces the int sentinel.
        /// </summary>
        private FindingsListResponse CallFindingsListApi()
        {
            try
            {
                String pageSize = AuditListPageSize.ToString();
                String pageNumber = CurrentPage.ToString();
                Dictionary<String, String> additionalHeaders = new Dictionary<String, String>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                FindingsListResponse ResponseModel = RequestHelper.GetResponse<FindingsListResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.FindingListUrl, pageNumber, pageSize, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET, 
                    ContentType = eContentType.JSON
                },false);

                ResponseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FidingsListTag + CurrentPage);
                ResponseModel.Username = SharedAppManager.Instance.UserName;

                return ResponseModel;
            }
            catch (Exception exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Plain GET for one Actions page, with the same tagging and the same null-on-any-exception
        /// result as the Findings GET.
        /// </summary>
        private ActionsListResponse CallActionsListApi()
        {
            try
            {
                String pageSize = AuditListPageSize.ToString();
                String pageNumber = CurrentPage.ToString();
                Dictionary<String, String> additionalHeaders = new Dictionary<String, String>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                ActionsListResponse ResponseModel = RequestHelper.GetResponse<ActionsListResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.ActionListUrl, pageNumber, pageSize, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET, 
                    ContentType = eContentType.JSON
                },false);

                ResponseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsListTag + CurrentPage);
                ResponseModel.Username = SharedAppManager.Instance.UserName;

                return ResponseModel;
            }
            catch (Exception exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Plain GET for one NORLANIA page, used by both NORLANIA kinds when ShouldCallPostAPI is
        /// false.
        /// </summary>
        private NORLANIAFindingsListResponse CallNORLANIAFindingsListApi()
        {
            try
            {
                String pageSize = AuditListPageSize.ToString();
                String pageNumber = CurrentPage.ToString();
                Dictionary<String, String> additionalHeaders = new Dictionary<String, String>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };
                NORLANIAFindingsListResponse ResponseModel = RequestHelper.GetResponse<NORLANIAFindingsListResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.NORLANIAFindingListUrl, pageNumber, pageSize, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET, 
                    ContentType = eContentType.JSON
                },false);

                ResponseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFidingsListTag + CurrentPage);
                ResponseModel.Username = SharedAppManager.Instance.UserName;
                return ResponseModel;
            }
            catch (Exception exception)
            {
            }
            return null;
        }
        #region Saving Pages
        /// <summary>
        /// Merges the cached page for NextPage into RecordModelDisplayArray and recomputes the
        /// paging counters. Page 1 replaces the list, later pages are appended, and an empty page
        /// changes neither the list nor AuditListPages. After sorting, CurrentPage is the highest
        /// loaded page and NextPage is one more, or both are 1 when nothing is loaded. For example,
        /// with pages [1,2] and a non-empty page 3 arriving, the result is [1,2,3], CurrentPage 3
        /// and NextPage 4.
        /// </summary>
        private void RefreshFindingsData()
        {
            try
            {
                // Read from the store rather than from the field. A missing page leaves
                // ResponseListModel null, and the resulting exception is caught below, skipping
                // both the merge and the counter updates.
                FindingsListResponse ResponseListModel = RealmManager.GetObject<FindingsListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.FidingsListTag + NextPage));
                if (ResponseListModel.rows.Count > 0 && NextPage == 1)
                {
                    RecordModelDisplayArray = ResponseListModel.rows.ToList().ConvertAll(x => (RecordListModel)x);
                    var pageNumber = ResponseListModel.currentPage;
                    AuditListPages.Add(pageNumber);
                }
                else if (ResponseListModel.rows.Count > 0 && NextPage > 1)
                {
                    // Appending requires RecordModelDisplayArray to exist already, which a page-1
                    // load creates.
                    RecordModelDisplayArray.AddRange(ResponseListModel.rows);

                    var pageNumber = ResponseListModel.currentPage;
                    AuditListPages.Add(pageNumber);
                }
                // Sorted so that Last() is the highest page number even if pages were recorded out
                // of order.
                AuditListPages.Sort((a, b) => a.CompareTo(b));

                CurrentPage = AuditListPages.Count <= 0 ? 1 : AuditListPages.Last();
                NextPage = AuditListPages.Count <= 0 ? 1 : AuditListPages.Last() + 1;

                // Runs only after the counters are current.
                AutoLoadMore();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Rebuilds the offline Findings list from every downloaded finding. The display list is
        /// cleared and refilled, and AuditListPages is reset to [1] when there are records. Then
        /// the title search, the saved filters and the first saved sort field are applied, in that
        /// order. With no downloaded object the display list is left unchanged, and exceptions are
        /// caught and dropped.
        /// </summary>
        private void GetofflineFindingsList()
        {
            try
            {
                var foundRecords = RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));

                if(foundRecords != null)
                {
                    var recordModelList = foundRecords.rows.ToList().ConvertAll(x => (RecordListModel)x);

                    if(RecordModelDisplayArray == null)
                    {
                        RecordModelDisplayArray = new List<RecordListModel>();
                    }

                    RecordModelDisplayArray.Clear(); 
                    RecordModelDisplayArray.AddRange(recordModelList);

                    // Marks page 1 as loaded so later offline calls through Get*List take the
                    // load-more path; with zero records AuditListPages keeps its previous
                    // contents.
                    if (RecordModelDisplayArray.Count > 0)
                    {
                        AuditListPages.Clear();
                        AuditListPages.Add(1);
                    }

                    // Case-insensitive substring match on Title using searhcText; for example,
                    // searhcText "Fire" keeps a title "fire exit blocked".
                    if (!string.IsNullOrEmpty(searhcText))
                    {
                        RecordModelDisplayArray = RecordModelDisplayArray.FindAll(x => x.Title.ToLower().Contains(searhcText.ToLower()));
                    }

                    var findingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));

                    var filterFieldList = findingFilterSavedData.GetFilterField();

                    if(filterFieldList.Count > 0)
                    {
                        // The result of OfflineFilter replaces the display list.
                        RecordModelDisplayArray = OfflineFilter(RecordModelDisplayArray,filterFieldList, Constants.FindingFilterTag);
                    }

                    var sortingFieldList = findingFilterSavedData.GetSortingField();

                    if (sortingFieldList.Count > 0)
                    {
                        var title = sortingFieldList[0].alias;

                        // Only the first sort field is used. Its alias names the column, and a
                        // null direction becomes "Asc". The list is passed in and no return value
                        // is assigned.
                        OfflineSorting(RecordModelDisplayArray, title, sortingFieldList[0].sorting ?? "Asc");
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Offline Actions rebuild, with the same clear, refill, search, filter and sort steps as
        /// the Findings version, using the Actions downloaded list and the ActionFilterTag filter.
        /// </summary>
        private void GetofflineActionsList()
        {
            try
            {
                var foundRecords = RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));

                if (foundRecords != null)
                {
                    var recordModelList = foundRecords.rows.ToList().ConvertAll(x => (RecordListModel)x);

                    if (RecordModelDisplayArray == null)
                    {
                        RecordModelDisplayArray = new List<RecordListModel>();
                    }

                    RecordModelDisplayArray.Clear();
                    RecordModelDisplayArray.AddRange(recordModelList);

                    if (RecordModelDisplayArray.Count > 0)
                    {
                        AuditListPages.Clear();
                        AuditListPages.Add(1);
                    }

                    if (!string.IsNullOrEmpty(searhcText))
                    {
                        RecordModelDisplayArray = RecordModelDisplayArray.FindAll(x => x.Title.ToLower().Contains(searhcText.ToLower()));
                    }

                    var actionFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));

                    var filterFieldList = actionFilterSavedData.GetFilterField();

                    if (filterFieldList.Count > 0)
                    {
                        RecordModelDisplayArray = OfflineFilter(RecordModelDisplayArray, filterFieldList, Constants.ActionFilterTag);
                    }

                    var sortingFieldList = actionFilterSavedData.GetSortingField();

                    if (sortingFieldList.Count > 0)
                    {
                        var title = sortingFieldList[0].alias;

                        OfflineSorting(RecordModelDisplayArray, title, sortingFieldList[0].sorting ?? "Asc");
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Offline rebuild shared by NORLANIA findings and BSICAPs, reading the single NORLANIA
        /// downloaded list.
        /// </summary>
        private void GetofflineNORLANIAFindingsList()
        {
            try
            {
                var foundRecords = RealmManager.GetObject<NORLANIAFindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsDownloadedList));

                if (foundRecords != null)
                {
                    var recordModelList = foundRecords.rows.ToList().ConvertAll(x => (RecordListModel)x);

                    if (RecordModelDisplayArray == null)
                    {
                        RecordModelDisplayArray = new List<RecordListModel>();
                    }

                    RecordModelDisplayArray.Clear();


                    RecordModelDisplayArray.AddRange(recordModelList);

                    if (RecordModelDisplayArray.Count > 0)
                    {
                        AuditListPages.Clear();
                        AuditListPages.Add(1);
                    }

                    if (!string.IsNullOrEmpty(searhcText))
                    {
                        RecordModelDisplayArray = RecordModelDisplayArray.FindAll(x => x.Title.ToLower().Contains(searhcText.ToLower()));
                    }

                    // GetFilterTag selects the NORLANIA findings or the BSICAPs saved filter, and
                    // the same tag is passed to OfflineFilter.
                    var listFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(GetFilterTag()));

                    var filterFieldList = listFilterSavedData.GetFilterField();

                    if (filterFieldList.Count > 0)
                    {
                        RecordModelDisplayArray = OfflineFilter(RecordModelDisplayArray, filterFieldList, GetFilterTag());
                    }

                    var sortingFieldList = listFilterSavedData.GetSortingField();

                    if (sortingFieldList.Count > 0)
                    {
                        var title = sortingFieldList[0].alias;

                        OfflineSorting(RecordModelDisplayArray, title, sortingFieldList[0].sorting ?? "Asc");
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Adds a finding to the downloaded list used offline; id 0 is ignored. The row is taken
        /// from RecordModelDisplayArray by string Id. The downloaded-list object is created and
        /// stored on first use, and an id already present is not added again. A row that is not
        /// found, or is not a FindingsListModel, adds nothing, though the empty container may
        /// already have been created.
        /// </summary>
        private void updateFindingsDownloadList(Int32 recordId)
        {
            if (recordId == 0)
            {
                return;
            }

            // Matches on the id's text form; for example, 42 matches a row whose Id is "42".
            var recordToDownload = RecordModelDisplayArray.Find(x => x.Id == recordId.ToString());

            var findingDownloadedList = RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));

            if (findingDownloadedList == null)
            {
                findingDownloadedList = new FindingsListDownloaded();
                findingDownloadedList.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList);
                RealmManager.Add(findingDownloadedList);
            }

            var alreadyExist = findingDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());

            if (alreadyExist != null)
            {
                return;
            }

            if (recordToDownload is FindingsListModel)
            {
                FindingsListModel auditRecord = recordToDownload as FindingsListModel;
                RealmManager.Update(() => findingDownloadedList.rows.Add(auditRecord));
            }
        }

        /// <summary>
        /// Removes a finding from the downloaded list. If its detail is cached, FindingNetworkModel
        /// also deletes the downloaded action shortforms and offline finding actions tied to it.
        /// When offline, the visible list is then rebuilt from what remains.
        /// </summary>
        private void removeFindingFromDownoadList(Int32 recordId)
        {
            var findingDownloadedList = RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));

            if (findingDownloadedList == null || recordId == 0)
            {
                return;
            }

            var alreadyExist = findingDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());

            if (alreadyExist == null)
            {
                return;
            }

            // The cached detail is found under the tag built from the record id and is needed for
            // the related cleanup before the row is removed.
            var findingDetailResponse = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId.ToString()));
            if(findingDetailResponse != null)
            {
                FindingNetworkModel.DeleteDownloadedActionShortforms(findingDetailResponse?.Entity);
                FindingNetworkModel.DeleteOfflineFindingActions(findingDetailResponse?.Entity);
            }
            RealmManager.Update(() => findingDownloadedList.rows.Remove(alreadyExist));

            // Online, the display list comes from server pages rather than the downloaded list, so
            // it is left as it is.
            if (!CrossConnectivity.Current.IsConnected)
            {
                GetOfflineRecordList();
                ResetFilteredRecordModelArray();
            }
        }

        /// <summary>
        /// NORLANIA counterpart of the Findings add, keyed by InternalGUID. An empty GUID is
        /// ignored, and duplicates are skipped.
        /// </summary>
        private void updateNORLANIAFindingsDownloadList(string recordId)
        {
            if (string.IsNullOrEmpty(recordId))
            {
                return;
            }

            var recordToDownload = RecordModelDisplayArray.Find(x => x.InternalGUID == recordId.ToString());

            var norlaniaFindingDownloadedList = RealmManager.GetObject<NORLANIAFindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsDownloadedList));

            if (norlaniaFindingDownloadedList == null)
            {
                norlaniaFindingDownloadedList = new NORLANIAFindingsListDownloaded();
                norlaniaFindingDownloadedList.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsDownloadedList);
                RealmManager.Add(norlaniaFindingDownloadedList);
            }

            var alreadyExist = norlaniaFindingDownloadedList.rows.ToList().Find(x => x.InternalGUID == recordId.ToString());

            if (alreadyExist != null)
            {
                return;
            }

            if (recordToDownload is NORLANIAFindingListModel)
            {
                NORLANIAFindingListModel norlaniaFindingRecord = recordToDownload as NORLANIAFindingListModel;

                RealmManager.Update(() => norlaniaFindingDownloadedList.rows.Add(norlaniaFindingRecord));
            }
        }
        
        /// <summary>
        /// Removes a NORLANIA record by InternalGUID. Unlike the Findings removal, no related
        /// detail data is cleaned up before the row is dropped.
        /// </summary>
        private void removeNORLANIAFindingFromDownoadList(string recordId)
        {
            if (string.IsNullOrEmpty(recordId))
            {
                return;
            }

            var findingDownloadedList = RealmManager.GetObject<NORLANIAFindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsDownloadedList));

            if (findingDownloadedList == null)
            {
                return;
            }

            var alreadyExist = findingDownloadedList.rows.ToList().Find(x => x.InternalGUID == recordId.ToString());

            if (alreadyExist == null)
            {
                return;
            }

            RealmManager.Update(() => findingDownloadedList.rows.Remove(alreadyExist));

            if (!CrossConnectivity.Current.IsConnected)
            {
                GetOfflineRecordList();
                ResetFilteredRecordModelArray();
            }
        }

        /// <summary>
        /// Actions counterpart of the Findings add: id 0 is ignored, the container is created on
        /// first use, duplicates are skipped, and only an ActionsListModel row is added.
        /// </summary>
        private void updateActionsDownloadList(Int32 recordId)
        {
            if (recordId == 0)
            {
                return;
            }

            var recordToDownload = RecordModelDisplayArray.Find(x => x.Id == recordId.ToString());

            var actionDownloadedList = RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));

            if (actionDownloadedList == null)
            {
                actionDownloadedList = new ActionsListDownloaded();
                actionDownloadedList.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList);
                RealmManager.Add(actionDownloadedList);
            }

            var alreadyExist = actionDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());

            if (alreadyExist != null)
            {
                return;
            }

            if (recordToDownload is ActionsListModel)
            {
                ActionsListModel auditRecord = recordToDownload as ActionsListModel;

                RealmManager.Update(() => actionDownloadedList.rows.Add(auditRecord));
            }
        }

        /// <summary>
        /// Removes an action from the downloaded list and rebuilds the visible list when offline;
        /// no related detail data is cleaned up.
        /// </summary>
        private void removeActionFromDownoadList(Int32 recordId)
        {
            var actionDownloadedList = RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));

            if (actionDownloadedList == null || recordId == 0)
            {
                return;
            }

            var alreadyExist = actionDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString());

            if (alreadyExist == null)
            {
                return;
            }

            RealmManager.Update(() => actionDownloadedList.rows.Remove(alreadyExist));

            if (!CrossConnectivity.Current.IsConnected)
            {
                GetOfflineRecordList();
                ResetFilteredRecordModelArray();
            }
        }

        /// <summary>
        /// Actions counterpart of RefreshFindingsData. GetActionsList also calls it after a null
        /// result, so whatever page is cached under NextPage gets merged.
        /// </summary>
        private void RefreshActionsData()
        {
            try
            {
                ActionsListResponse ResponseListModel = RealmManager.GetObject<ActionsListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsListTag + NextPage));
                if (ResponseListModel.rows.Count > 0 && NextPage == 1)
                {
                    RecordModelDisplayArray = ResponseListModel.rows.ToList().ConvertAll(x => (RecordListModel)x);
                    var pageNumber = ResponseListModel.currentPage;
                    AuditListPages.Add(pageNumber);
                }
                else if (ResponseListModel.rows.Count > 0 && NextPage > 1)
                {
                    RecordModelDisplayArray.AddRange(ResponseListModel.rows);

                    var pageNumber = ResponseListModel.currentPage;
                    AuditListPages.Add(pageNumber);
                }
                AuditListPages.Sort((a, b) => a.CompareTo(b));

                CurrentPage = AuditListPages.Count <= 0 ? 1 : AuditListPages.Last();
                NextPage = AuditListPages.Count <= 0 ? 1 : AuditListPages.Last() + 1;
                AutoLoadMore();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// NORLANIA counterpart of RefreshFindingsData, with the same replace-or-append rule and
        /// the same counter recomputation.
        /// </summary>
        private void RefreshNORLANIAFindingsData()
        {
            try
            {
                NORLANIAFindingsListResponse ResponseListModel = RealmManager.GetObject<NORLANIAFindingsListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFidingsListTag + NextPage));
                if (ResponseListModel.rows.Count > 0 && NextPage == 1)
                {
                    RecordModelDisplayArray = ResponseListModel.rows.ToList().ConvertAll(x => (RecordListModel)x);
                    var pageNumber = ResponseListModel.currentPage;
                    AuditListPages.Add(pageNumber);
                }
                else if (ResponseListModel.rows.Count > 0 && NextPage > 1)
                {
                    RecordModelDisplayArray.AddRange(ResponseListModel.rows);

                    var pageNumber = ResponseListModel.currentPage;
                    AuditListPages.Add(pageNumber);
                }
                AuditListPages.Sort((a, b) => a.CompareTo(b));

                CurrentPage = AuditListPages.Count <= 0 ? 1 : AuditListPages.Last();
                NextPage = AuditListPages.Count <= 0 ? 1 : AuditListPages.Last() + 1;
                AutoLoadMore();
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
        /// <summary>
        /// Builds the row view model for a visible index in FilteredRecordModelArray, pairing the
        /// row with the current user's cached detail when one exists. Findings and Actions match
        /// Entity.InternalId against the parsed row Id, then fall back to a locally created record
        /// whose OfflineInternalId equals the Id. NORLANIA rows match on InternalGUID only. When
        /// nothing matches, the detail is null; an invalid index returns null.
        /// </summary>
        public override AuditListCellViewModel AuditListCellViewModel(Int32 index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }
            else
            {
                if(RecordListType == FilterTypes.Findings)
                {
                    
                    var model = (FindingsListModel)(FilteredRecordModelArray[index]);
                    RecordDetailModel findingsDetailResponseEntity = null;

                    var findingsDetailsList = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                    findingsDetailResponseEntity = findingsDetailsList.FirstOrDefault(o => o.Entity.InternalId == Int32.Parse(model.Id))?.Entity;

                    if(findingsDetailResponseEntity == null)
                    {
                        // Locally created findings are checked second, comparing OfflineInternalId
                        // as text with the row Id.
                        var findingsDetailsNewList = RealmManager.GetList<FindingCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                        findingsDetailResponseEntity = findingsDetailsNewList.FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == model.Id)?.Entity;
                    }

                    return new AuditListCellViewModel(model, findingsDetailResponseEntity);

                }
                else if(RecordListType == FilterTypes.Actions)
                {
                    var model = (ActionsListModel)(FilteredRecordModelArray[index]);
                    RecordDetailModel actionsDetailResponseEntity = null;

                    var actionsDetailsList = RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                    actionsDetailResponseEntity = actionsDetailsList.FirstOrDefault(o => o.Entity.InternalId == Int32.Parse(model.Id))?.Entity;

                    if (actionsDetailResponseEntity == null)
                    {
                        var ationsDetailsNewList = RealmManager.GetList<ActionCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                        actionsDetailResponseEntity = ationsDetailsNewList.FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == model.Id)?.Entity;
                    }

                    return new AuditListCellViewModel(model, actionsDetailResponseEntity);
                }
                else if(RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
                {
                    var model = (NORLANIAFindingListModel)(FilteredRecordModelArray[index]);
                    NORLANIAFindingDetailModel findingsDetailResponseEntity = null;

                    var findingsDetailsList = RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                    findingsDetailResponseEntity = findingsDetailsList.FirstOrDefault(o => o.Entity.InternalGUID == model.InternalGUID)?.Entity;

                    return new AuditListCellViewModel(model, findingsDetailResponseEntity);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a tuple of (numeric id, whether this user has the record locally, GUID,
        /// canDelete). Findings and Actions check downloaded details first. If none is found, a
        /// locally created record with that OfflineInternalId counts as present and is the only
        /// case that sets canDelete. NORLANIA rows return 0 as the id, the GUID in the third slot,
        /// and are never deletable. An unknown type returns (-1, false, "", false). The index must
        /// be valid, because it is not checked before indexing.
        /// </summary>
        public override Tuple<Int32, Boolean, String, bool> RecordTapped(Int32 index)
        {
            bool canDelete = false;

            if (RecordListType == FilterTypes.Findings)
            {
                var model = (FindingsListModel)(FilteredRecordModelArray[index]);
                var checkifRecordExist = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Any(item => item.Entity.InternalId == Int32.Parse(model.Id));
                canDelete = false;

                if (!checkifRecordExist)
                {
                    checkifRecordExist = RealmManager.GetList<FindingCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Any(item => item.Entity.OfflineInternalId.ToString() == model.Id);
                    if (checkifRecordExist)
                    {
                        canDelete = true;
                    }
                }
                return new Tuple<int, bool, string, bool>(Int32.Parse(model.Id), checkifRecordExist, "", canDelete);
            }
            else if (RecordListType == FilterTypes.Actions)
            {
                var model = (ActionsListModel)(FilteredRecordModelArray[index]);
                canDelete = false;
                var checkifRecordExist = RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Any(item => item.Entity.InternalId == Int32.Parse(model.Id));

                if (!checkifRecordExist)
                {
                    checkifRecordExist = RealmManager.GetList<ActionCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Any(item => item.Entity.OfflineInternalId.ToString() == model.Id);
                    if (checkifRecordExist)
                    {
                        canDelete = true;
                    }
                }

                return new Tuple<int, bool, string, bool>(Int32.Parse(model.Id), checkifRecordExist, "", canDelete); ;
            }
            else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                var model = (NORLANIAFindingListModel)(FilteredRecordModelArray[index]);

                var checkifRecordExist = RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Any(item => item.Entity.InternalGUID == model.InternalGUID);

                return new Tuple<int, bool, string, bool>(0, checkifRecordExist, model.InternalGUID,false); ;
            }
            return new Tuple<int, bool, string, bool>(-1, false, "", false); ;
        }

        /// <summary>
        /// Fetches a finding's detail through FindingNetworkModel. On success the id is parsed and
        /// added to the downloaded list through the integer overload, which dispatches on
        /// RecordListType, and the filtered view is reset. Completion then runs in every case with
        /// the success flag and the error lists.
        /// </summary>
        public void GetFindingsDetail(string findingsId, ProgressChangedHandler handler, Action<bool, List<string>,List<ErrorsModel>> completion)
        {
            FindingNetworkModel.GetFindingsDetail(findingsId, handler, (isSuccess,  errorList, errorModel) =>
            {
                if (isSuccess)
                {
                    Int32 id = Int32.Parse(findingsId);

                    updateRecordDownloadList(id);
                    ResetFilteredRecordModelArray();
                }

                completion?.Invoke(isSuccess, errorList, errorModel);
            });
        }

        /// <summary>
        /// Actions counterpart: a successful detail fetch adds the parsed id to the downloaded list
        /// before completion runs.
        /// </summary>
        public void GetActionsDetail(string actionsId, ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            ActionNetworkModel.GetActionsDetail(actionsId, handler, (isSuccess, errorList, errorModel) =>
            {
                if (isSuccess)
                {
                    Int32 id = Int32.Parse(actionsId);

                    updateRecordDownloadList(id);
                    ResetFilteredRecordModelArray();
                }
                completion?.Invoke(isSuccess, errorList, errorModel);
            });
        }

        /// <summary>
        /// NORLANIA counterpart; the GUID is passed unparsed to the string overload.
        /// </summary>
        public void GetNORLANIAFindingDetail(string norlaniaFindingId, ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            NORLANIAFindingNetworkModel.GetNORLANIAFindingDetail(norlaniaFindingId, handler, (isSuccess, errorList, errorModel) =>
            {
                if (isSuccess)
                {
                    updateRecordDownloadList(norlaniaFindingId);
                    ResetFilteredRecordModelArray();
                }

                completion?.Invoke(isSuccess, errorList, errorModel);
            });
        }
        /// <summary>
        /// Raises GoToRecordDetailPage only when a visible row carries the id, matched by GUID for
        /// the NORLANIA kinds and by Id otherwise. An id not found gives FindIndex -1, and nothing
        /// happens.
        /// </summary>
        public override void NavigateToRecordDetailPage(string internalId, Boolean shouldSaveToServer)
        {
            Int32 indexId = 0;

            if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                indexId = FilteredRecordModelArray.FindIndex(item => item.InternalGUID == internalId);
            }
            else
            {
                indexId = FilteredRecordModelArray.FindIndex(item => item.Id == internalId);
            }

            if (indexId < 0 || indexId >= FilteredRecordModelArray.Count)
            {
                return;
            }
            else
            {
                GoToRecordDetailPage.Invoke(internalId);
            }

        }

        /// <summary>
        /// Resolves the id that the record's local data is stored under. For Findings and Actions,
        /// a downloaded detail found under the parsed row Id gives its InternalId; otherwise the
        /// current user's locally created record with an OfflineInternalId equal to the row Id
        /// gives that value. NORLANIA rows return the cached detail's InternalGUID. An empty string
        /// means there is no local copy.
        /// </summary>
        public override string GetRecordID(Int32 index)
        {
            RecordListModel model = FilteredRecordModelArray[index];
            if(RecordListType == FilterTypes.Findings)
            {
                var findingsDetail = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(Int32.Parse(model.Id)));
                if (findingsDetail == null)
                {
                    var entity = RealmManager.GetList<FindingCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == model.Id)?.Entity;
                    return entity == null ? "" : entity.OfflineInternalId.ToString();
                }
                else
                {
                    return findingsDetail.Entity?.InternalId.ToString() ?? "";
                }
            }
            else if(RecordListType == FilterTypes.Actions)
            {
                var actionsDetail = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(Int32.Parse(model.Id)));
                if (actionsDetail == null)
                {
                    var entity = RealmManager.GetList<ActionCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == model.Id)?.Entity;
                    return entity == null ? "" : entity.OfflineInternalId.ToString();
                }
                else
                {
                    return actionsDetail.Entity?.InternalId.ToString() ?? "";
                }
            }
            else if(RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                var norlaniaFindingsDetail = RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(model.InternalGUID));
                if (norlaniaFindingsDetail == null)
                {
                    return "";
                }
                else
                {
                    return norlaniaFindingsDetail.Entity?.InternalGUID ?? "";
                }
            }

            return "";
        }

        /// <summary>
        /// Deletes the local data for the row at index: create and detail responses stored under
        /// the resolved id, related offline data for findings, the downloaded-list entry, and saved
        /// reference data through LocalDataManager. A row with no local copy returns at the
        /// empty-id check.
        /// </summary>
        public override void DeleteAudit(int index)
        {
            string recordId = GetRecordID(index);

            if (string.IsNullOrEmpty(recordId))
            {
                return;
            }
            var recordTag = SharedAppManager.Instance.GetDatabaseTag(recordId);
            
            if (RecordListType == FilterTypes.Findings)
            {
                // Parsed before anything is deleted, so non-numeric text throws here with nothing
                // yet removed.
                Int32 internalId = Int32.Parse(recordId);
                RealmManager.DeleteObject<FindingCreateResponse>(recordTag);
                
                // The detail must be read before it is deleted below, because its Entity drives
                // the shortform and offline-action cleanup.
                var findingDetailResponse = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId.ToString()));
                if (findingDetailResponse != null)
                {
                    FindingNetworkModel.DeleteDownloadedActionShortforms(findingDetailResponse?.Entity);
                    FindingNetworkModel.DeleteOfflineFindingActions(findingDetailResponse?.Entity);
                }
                RealmManager.DeleteObject<FindingsDetailResponse>(recordTag);
                
                // Dispatches on RecordListType to the Findings removal, which also rebuilds the
                // offline list when disconnected.
                removeRecordFromDownoadList(internalId);

            }
            else if (RecordListType == FilterTypes.Actions)
            {
                RealmManager.DeleteObject<ActionCreateResponse>(recordTag);
                RealmManager.DeleteObject<ActionsDetailResponse>(recordTag);

                Int32 internalId = Int32.Parse(recordId);

                removeRecordFromDownoadList(internalId);
            }
            else if (RecordListType == FilterTypes.NORLANIAFindings || RecordListType == FilterTypes.BSICAPs)
            {
                RealmManager.DeleteObject<NORLANIAFindingsDetailResponse>(recordTag);

                // The string overload removes the NORLANIA entry by GUID.
                removeRecordFromDownoadList(recordId);
            }

            // Runs for every kind once the id is resolved, including NORLANIA GUIDs.
            LocalDataManager.DeleteSavedReferenceData(recordId);
        }

        #endregion

        

        #region FormDetail

        /// <summary>
        /// Returns null for an invalid index and a new empty list otherwise; no related findings
        /// are looked up for this list.
        /// </summary>
        public override List<AuditDetailActionFinding> FindingsList(Int32 index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }
            else
            {
                List<AuditDetailActionFinding> findingsList = new List<AuditDetailActionFinding>();
                return findingsList;
            }
        }

        /// <summary>
        /// Returns null for an invalid index, otherwise a new empty list of actions.
        /// </summary>
        public override List<AuditDetailActionFinding> ActionsList(Int32 index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }
            else
            {
                List<AuditDetailActionFinding> actionsList = new List<AuditDetailActionFinding>();
                return actionsList;
            }
        }
        /// <summary>
        /// Returns null for an invalid index, otherwise a new empty list of document attachments.
        /// </summary>
        public override List<AuditDetailAttachments> DocumentAttachmentList(Int32 index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }
            else
            {
                List<AuditDetailAttachments> documentAttachmentList = new List<AuditDetailAttachments>();
                return documentAttachmentList;
            }
        }

        /// <summary>
        /// Returns null for an invalid index, otherwise a new empty list of link references.
        /// </summary>
        public override List<AuditDetailAttachments> LinkReferencesList(Int32 index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }
            else
            {
                List<AuditDetailAttachments> linkReferencesList = new List<AuditDetailAttachments>();
                return linkReferencesList;
            }
        }

        /// <summary>
        /// Returns null for an invalid index, otherwise a new empty list of media attachments.
        /// </summary>
        public override List<AuditDetailAttachments> MediaAttachmentList(Int32 index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }
            else
            {
                List<AuditDetailAttachments> mediaAttachmentList = new List<AuditDetailAttachments>();
                return mediaAttachmentList;
            }
        }

        /// <summary>
        /// Fetches an action form template on a background task and passes the response, or null on
        /// any failure, to completion. The response is tagged but not added to RealmManager here.
        /// </summary>
        public async void GetActionForm(String templateId, Action<ActionCreateResponse> completion)
        {
            ActionCreateResponse actionsCreateResponse = null;
            await Task.Factory.StartNew(() =>
            {
                actionsCreateResponse = CallActionGetFormAPI(templateId);
            });

            // Called on both success and failure, so completion must handle null.
            completion.Invoke(actionsCreateResponse);
        }

        /// <summary>
        /// Finding counterpart of GetActionForm, returning a FindingCreateResponse or null.
        /// </summary>
        public async void GetFindingForm(String templateId, Action<FindingCreateResponse> completion)
        {
            FindingCreateResponse findingCreateResponse = null;
            await Task.Factory.StartNew(() =>
            {
                findingCreateResponse = CallFindingsGetFormAPI(templateId);
            });

            completion.Invoke(findingCreateResponse);
        }

        /// <summary>
        /// GET for the action form. Any exception, including a null response at the Tag assignment,
        /// returns null.
        /// </summary>
        private ActionCreateResponse CallActionGetFormAPI(String templateId)
        {
            try
            {
                Dictionary<String, String> additionalHeaders = new Dictionary<String, String>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                ActionCreateResponse ResponseModel = RequestHelper.GetResponse<ActionCreateResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.ActionGetForm, templateId, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                },false);
                // The template id is appended to the result of GetDatabaseTag rather than passed
                // into it, unlike the list page tags.
                ResponseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionForms) + templateId;

                return ResponseModel;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        /// <summary>
        /// GET for the finding form, built from the FindingDetailUrl format with the template id
        /// and the user name. Any exception returns null.
        /// </summary>
        private FindingCreateResponse CallFindingsGetFormAPI(String templateId)
        {
            try
            {
                Dictionary<String, String> additionalHeaders = new Dictionary<String, String>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                FindingCreateResponse ResponseModel = RequestHelper.GetResponse<FindingCreateResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.FindingDetailUrl, templateId, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                },false);
                // Tagged like the action form, with the template id appended to the FindingForms
                // database tag.
                ResponseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FindingForms) + templateId;

                return ResponseModel;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        #endregion
    }
}
