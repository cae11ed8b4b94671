/*
 * Supplies a preview of a system record as a read-only data source. Fields, attachments, title and
 * record type come from the response entity. Image, version, choose-action and create-form members
 * return null, 0 or false, or do nothing. Each read wraps its lookup in try/catch, so a missing
 * entity or field list gives an empty list, the fallback title or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class SystemRecordsPreviewViewModel : PreviewViewModelDataSource
    {
        RecordPreviewDetailResponse recordPreviewDetailResponse;
        /// <summary>
        /// The fallback title for GetTitle; it stays empty unless the two-argument constructor sets
        /// it.
        /// </summary>
        string recordTitle = "";

        public SystemRecordsPreviewViewModel(RecordPreviewDetailResponse _recordPreviewDetailResponse)
        {
            recordPreviewDetailResponse = _recordPreviewDetailResponse;
        }

		public SystemRecordsPreviewViewModel(RecordPreviewDetailResponse _recordPreviewDetailResponse, string title)
		{
			recordPreviewDetailResponse = _recordPreviewDetailResponse;
            recordTitle = title;
		}

        public System.Collections.Generic.List<DetailFieldsModel> GetRecordDataFields()
        {
            try
            {
                // ToList gives the caller a new list, and any exception, such as a null Entity or
                // Fields, yields an empty list.
                return recordPreviewDetailResponse.Entity.Fields.ToList();
            }
            catch
            {
                return new List<DetailFieldsModel>();
            }

        }

        public List<AuditDetailAttachments> GetMediaAttachments()
        {
            return null;
        }

        public List<AuditDetailAttachments> GetRemovedMediaAttachments()
        {
            return null;
        }

        public int GetIntenalId()
        {
            return 0;
        }

        public List<AuditDetailAttachments> GetAuditDetailAttachments()
        {
            try
            {
                return recordPreviewDetailResponse.Entity.Attachments.ToList();
            }
            catch
            {
                return new List<AuditDetailAttachments>();
                
            }
        }

        public string GetTitle()
        {
            try
            {
                // Find returns null when no field is named exactly "Title", so reading Value
                // throws and the catch returns recordTitle instead.
                return recordPreviewDetailResponse.Entity.Fields.ToList().Find(x => x.Name == "Title").Value.ValueStr;
            }
            catch (Exception)
            {
                return recordTitle;
            }
		}

        public string GetRecordType()
        {
            try
            {
                // Follows the same lookup as GetTitle, but for the "Record Type" field, and falls
                // back to an empty string.
                return recordPreviewDetailResponse.Entity.Fields.ToList().Find(x => x.Name == "Record Type").Value.ValueStr;
            }
			catch (Exception)
			{
				return "";
			}
		}

        public int GetVersionItemId()
        {
            return 0;
        }

        public bool IsCreateForm()
        {
            return false;
        }

        public object GetModel()
        {
            // Hands back the raw response as object, so callers must cast it.
            return recordPreviewDetailResponse;
        }

        public bool IsImagesViewVisible()
        {
            return false;
        }

        public void AddImage(AuditDetailAttachments image)
        {
        }

        public void RemoveImage(AuditDetailAttachments image, bool isOffline)
        {
        }

        public ChooseActionViewModel GetChooseActionViewModel(int result, bool isThreeOptions)
        {
            return null;
        }

        public IChooseActionSource GetChooseActionSource()
        {
            return null;
        }

        /// <summary>
        /// Nothing is stored for a preview, so there is no timestamp to update.
        /// </summary>
        public void UpdateMobileUpdateDateTime(){}
    }
}
