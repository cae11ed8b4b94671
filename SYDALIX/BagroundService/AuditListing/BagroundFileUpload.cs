using System;
using System.Linq;
using System.Threading.Tasks;
using AlteRix;

namespace SYDALIX.BagroundService.AuditListing
{
    /// <summary>
    /// Uploads, in the background, what was saved while the device was offline: the actions, findings and
    /// photos of downloaded audits, the incidents kept on the phone, and the attachments added to downloaded
    /// unified audits. GetObject is called when the network comes back: it starts one pass unless a pass is
    /// running. What fails to upload stays saved for the next pass.
    /// </summary>
    public class BagroundFileUpload
    {
        #region Variable declaration

        private static readonly object sync = new object();
        private static BagroundFileUpload instance;
        private bool isUploading;

        #endregion

        private BagroundFileUpload()
        {
        }

        /// <summary>
        /// The uploader; starts uploading the pending attachments.
        /// </summary>
        public static BagroundFileUpload GetObject()
        {
            // The lock covers only creation; the pass below starts outside it and takes the lock
            // itself.
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new BagroundFileUpload();
                }
            }
            // Runs on every call, including the first.
            instance.UploadPendingAttachments();
            return instance;
        }

        private void UploadPendingAttachments()
        {
            lock (sync)
            {
                // At most one pass at a time; with no access token nothing starts and the flag
                // stays false, so a later call can try again.
                if (isUploading || string.IsNullOrEmpty(SharedAppManager.Instance.AccessToken))
                {
                    return;
                }
                isUploading = true;
            }

            // The pass runs on the thread pool, so GetObject returns before any upload has
            // finished.
            Task.Run(async () =>
            {
                try
                {
                    var audits = RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));
                    // Ids are parsed with int.Parse; a non-numeric id throws, ends the pass in the
                    // catch and leaves the remaining uploads for the next pass.
                    var downloadedAuditIds = audits?.rows?.Select(row => row.Id).Where(id => !string.IsNullOrEmpty(id)).Select(int.Parse).ToList();
                    foreach (var auditId in downloadedAuditIds ?? new System.Collections.Generic.List<int>())
                    {
                        await LocalDataManager.UploadSavedReferenceDataAsync(auditId, actionFindingError => { });
                    }
                    new BagroundSubmitIncidentViewModel().BagroundSubmitIncidentWithFiles();

                    var downloaded = RealmManager.GetObject<UnifiedAuditListDownloaded>(SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.GetCurrentProfileId()));
                    var auditIds = downloaded?.rows?.Select(row => row.Id).Where(id => !string.IsNullOrEmpty(id)).ToList();
                    // No unified list saved ends the pass; finally still clears the flag.
                    if (auditIds == null)
                    {
                        return;
                    }
                    foreach (var auditId in auditIds)
                    {
                        var response = RealmManager.GetObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(auditId));
                        // Audits without a saved response or audit model are skipped.
                        if (response?.AuditModel == null)
                        {
                            continue;
                        }
                        var viewModel = new UniFiedAuditCreateViewModel(auditId)
                        {
                            Response = response
                        };
                        await viewModel.UploadPeningAttchmentAsync(() => { });
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Cleared on success, error or early return alike, so the next network change
                    // can start a new pass.
                    lock (sync)
                    {
                        isUploading = false;
                    }
                }
            });
        }
    }
}
