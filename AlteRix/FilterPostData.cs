/*
 * Plain holder of public fields for one filter entry: alias, sorting, operation, and scalar or
 * list values.
 */
using System.Collections.Generic;

namespace AlteRix
{
    public class FilterPostData
    {
        public string alias;
        public string sorting;
        public int ChildOperation;
        public string operation;
        public string Value;
        public string Value2;
        public List<string> ArrValue;
    }
}
