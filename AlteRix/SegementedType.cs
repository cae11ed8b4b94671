/*
 * Screen modes 0 to 14; ViewActivity aliases Edit (2) and CreateActivity aliases View (14).
 */
using System;

namespace AlteRix
{
    //For Action 
    public enum SegementedType
    {
        Default,
        New,
        Edit,
        Action,
        ActionFindings,
        Add,
        COMMON,
        Custom,
        DecisionTree,
        Initial,
        Normal,
        Readonly,
        ShortForm,
        Single,
        View,
        ViewActivity = Edit,
        CreateActivity = View
    }
}
