// Stand-in for Realm's list of a managed object: as Realm's own collections, it is enumerated by index over the live
// list, so an item removed while the list is walked does not end the walk with an error.
using System.Collections;
using System.Collections.Generic;

namespace Realms
{
    public class RealmList<T> : List<T>, IList<T>, IEnumerable<T>
    {
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<T>)this).GetEnumerator();
        }
    }
}
