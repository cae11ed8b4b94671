using System;

namespace AlteRix
{
    //For Action 
    public enum SegementedType
    {
        Default,
        New,
        Edit
    }
}
