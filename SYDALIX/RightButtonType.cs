/*
 * Holds two enums: the right-button kinds Add and Done, and the ScreenName values for app screens.
 */
namespace SYDALIX
{
    public enum RightButtonType
    {
        Add,
        Done
    }

    public enum ScreenName 
    {
        Login,
        Home,
        Register,
        Settings,
        Forgotpassword,
        FingerprintLogin,
        Incidentcs
    }
}
