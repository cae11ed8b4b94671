namespace AlteRix
{
    /// <summary>
    /// System record referenced by an action or finding of an audit
    /// </summary>
    public class AuditActionSystemReferences : AuditSystemReferences
    {
    }
}
