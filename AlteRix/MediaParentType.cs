/*
 * Tags which record kind owns a media item; Action is 0, the default.
 */
using System;

namespace AlteRix
{
    public enum MediaParentType
    {
        Action,
        Finding,
        Audit,
        Single
    }
}
