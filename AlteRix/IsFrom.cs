/*
 * Names the screen or flow a navigation came from; values run 0 through 13, each with its own
 * number.
 */
using System.Collections.Generic;

namespace AlteRix
{
    public enum IsFrom
    {
        Detail,
        List,
        Preview,
        ActionsList,
        AddFindingsScreen,
        Audit,
        BaseDetails,
        CaptureView,
        DetailScreen,
        FindingBaseAddEdit,
        FindingsBaseDetails,
        FindingsList,
        NorlaniaAudit,
        UpdateActionFindingScreen
    }
}
