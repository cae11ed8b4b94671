/*
 * Image actions numbered from 1, each with a Description attribute holding its display text.
 */
using System.ComponentModel;

namespace SYDALIX
{
    internal enum EventImage
    {
        [Description("Delete Image")]
        Delete = 1,
        [Description("Edit Image")]
        Edit =2
    }
}
