/*
 * Exposes a getter-only list of header card models for implementers to fill.
 */
using System.Collections.Generic;

namespace AlteRix
{
    public interface HeaderCards
    {
        IList<HeaderCardModel> headerCards { get; }
    }
}
