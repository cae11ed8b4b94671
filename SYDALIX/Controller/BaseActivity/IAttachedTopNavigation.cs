namespace SYDALIX.Controller.BaseActivity
{
    /// <summary>
    /// A screen with a top navigation that a bottom sheet is attached to
    /// </summary>
    public interface IAttachedTopNavigation
    {
    }
}
