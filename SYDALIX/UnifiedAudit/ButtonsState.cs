/*
 * Button visibility state: none shown, left shown or right shown.
 */
namespace SYDALIX.UnifiedAudit
{
    enum ButtonsState
    {
        GONE,
        LEFT_VISIBLE,
        RIGHT_VISIBLE
    }
}
