namespace AlteRix
{
    /// <summary>
    /// Detail of a record (audit, action, finding) as the screens show it
    /// </summary>
    public interface IRecordDetailModel : RecordDetailModel
    {
    }
}
