using System;
using System.Linq;
using System.Threading.Tasks;
using AlteRix;

namespace SYDALIX.BagroundService.AuditListing
{
    /// <summary>
    /// Uploads, in the background, the attachments that were added to downloaded unified audits while the
    /// device was offline. GetObject is called when the network comes back: it starts one pass over the
    /// audits of the current profile unless a pass is running.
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
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new BagroundFileUpload();
                }
            }
            instance.UploadPendingAttachments();
            return instance;
        }

        private void UploadPendingAttachments()
        {
            lock (sync)
            {
                if (isUploading || string.IsNullOrEmpty(SharedAppManager.Instance.AccessToken))
                {
                    return;
                }
                isUploading = true;
            }

            Task.Run(async () =>
            {
                try
                {
                    var downloaded = RealmManager.GetObject<UnifiedAuditListDownloaded>(SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.GetCurrentProfileId()));
                    var auditIds = downloaded?.rows?.Select(row => row.Id).Where(id => !string.IsNullOrEmpty(id)).ToList();
                    if (auditIds == null)
                    {
                        return;
                    }
                    foreach (var auditId in auditIds)
                    {
                        var response = RealmManager.GetObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(auditId));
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
                    lock (sync)
                    {
                        isUploading = false;
                    }
                }
            });
        }
    }
}
