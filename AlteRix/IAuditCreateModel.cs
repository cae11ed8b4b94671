namespace AlteRix
{
    /// <summary>
    /// Model of an audit being created or edited
    /// </summary>
    public interface IAuditCreateModel : Form
    {
    }
}
