/*
 * Uploads an audit's locally saved action and finding data and its saved media, then reports one
 * result through a callback, and deletes that saved data by audit tag. The upload runs
 * ActionFindingUploadManager.UploadLocalActionFinding twice in sequence, gathering unsuccessful
 * results into separate lists, then awaits MediaUploadManager.UploadLocalMedia before choosing
 * what to report.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace AlteRix
{
    public static class LocalDataManager
    {
        public static async Task UploadSavedReferenceDataAsync(int auditID, Action<ActionFindingError> completion)
        {
            List<ActionFindingError> actionFindingItems = new List<ActionFindingError>();
            List<ActionFindingError> actionItems = new List<ActionFindingError>();

            List<Task> allTasks = new List<Task>();
            List<Task> allTasks2 = new List<Task>();

            allTasks2.Add(Task.Run(() =>
            {
                ActionFindingUploadManager.UploadLocalActionFinding(auditID, (actionFindingError) =>
                {
                    if (!actionFindingError.isSuccess)
                        actionFindingItems.Add(actionFindingError);
                });
            }));

            // Awaiting here makes the second upload pass start only after the first pass's task
            // has finished.
            await Task.WhenAll(allTasks2);


            allTasks.Add(Task.Run(() =>
            {
                ActionFindingUploadManager.UploadLocalActionFinding(auditID, (actionFindingError) =>
                {
                    if (!actionFindingError.isSuccess)
                        actionItems.Add(actionFindingError);
                });
            }));

            await Task.WhenAll(allTasks);

            // The media callback is empty; completion is reported only after this await returns.
            await MediaUploadManager.UploadLocalMedia(auditID, () =>
            {
            });

            // The first pass's first error wins only if it carries a response model; otherwise the
            // second pass's first error; otherwise a new object built from the audit ID, two nulls
            // and true.
            if (actionFindingItems.Count > 0 && actionFindingItems[0].actionFindingResponseModel != null)
            {
                completion(actionFindingItems[0]);
            }
            else if (actionItems.Count > 0)
            {
                completion(actionItems[0]);
            }
            else
            {
                completion(new ActionFindingError(auditID, null, null, true));
            }
        }

        public static void DeleteSavedReferenceData(string auditTag)
        {
            // A null or empty tag deletes nothing; otherwise both managers clear their data for
            // the same tag.
            if (!string.IsNullOrEmpty(auditTag))
            {
                ActionFindingUploadManager.DeleteDataWithAuditTag(auditTag);
                MediaUploadManager.DeleteDataWithAuditTag(auditTag);
            }
        }
    }
}
