using System;

namespace AlteRix
{
    //Used for Type in SearchViewModel
    public enum SingleListType {
        /// <summary>
        /// Values are implicit: ManagementSystem is 0 and Owner is 1.
        /// </summary>
        ManagementSystem,
        Owner
    }
}
