/*
 * Exposes a record's read-only counts of attachments, references, actions and findings, its status
 * as a number and as text, and its update timestamps and configuration.
 */
namespace AlteRix
{
    public interface RecordDetailModel
    {
        int MediaAttachmentCount { get; }
        int SystemReferencesCount { get; }
        int ActionsCount { get; }
        int FindingsCount { get; }
        /// <summary>
        /// Nullable, so a record may carry no numeric status, unlike the string from GetStatus.
        /// </summary>
        int? GetEStatus { get; }
        string GetStatus();
        int DocumentsCount { get; }
        int TextReferencesCount { get; }
   
        RecordLastUpdatedModel DetailLastUpdated { get; set; }
        string LastDownloadedTime { get; set; }
        string MobileUpdatedDateTime { get; set; }
        ConfigurationModel Configuration { get; set; }
    }
}
