using System.Collections.Generic;

namespace AlteRix
{
    public enum IsFrom
    {
        Detail,
        List,
        Preview
    }
}
