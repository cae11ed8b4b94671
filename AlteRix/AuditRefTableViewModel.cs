/*
 * Carries an audit reference table's state: loader and refresh callbacks, the reference type and a
 * view-only flag.
 */
using System;
using AlteRix;

public class AuditRefTableViewModel
{
    public Action<bool> ShowLoaderAction;
    public Action<bool> RefreshSectionTableView;
    public AuditReferenceTypeEnum AuditReferenceType;
    public bool ViewOnly;
    public AuditRefTableViewModel()
    {
    }
}
