using System.Collections.Generic;

namespace AlteRix
{
    /// For better manipulation within the framework tuples are used instead of
    /// Dictionary in some scenarios
    public class Pair<T1, T2>
    {
        public T1 Item1;
        public T2 Item2;

        public Pair(T1 q, T2 v)
        {
            Item1 = q;
            Item2 = v;
        }
    }
}
