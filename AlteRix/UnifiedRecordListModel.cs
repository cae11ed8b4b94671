/*
 * Describes one unified list row: id, title, state, due date, four generic text fields, overdue
 * and rejection flags, a DowunloadingStatus string and a loading flag.
 */
namespace AlteRix
{
    public interface UnifiedRecordListModel
    {
        string Id { get; set; }
        string Title { get; set; }
        string State { get; set; }
        string DueDate { get; set; }
        string Field2 { get; set; }
        string Field3 { get; set; }
        string Field4 { get; set; }
        bool IsCertificationRejected { get; set; }
        string Field1 { get; set; }
        /// <summary>
        /// A bool here, unlike the string IsOverDue in RecordListModel.
        /// </summary>
        bool IsOverDue { get; set; }
        string SuperStatus { get; set; }
        string GetRecordType { get; }
        string RecordInternalType { get; }
        string DowunloadingStatus { get; set; }
        bool IsLoading { get; set; }
    }
}
