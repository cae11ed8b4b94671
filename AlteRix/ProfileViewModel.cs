/*
 * Supplies profile screen rows: the same user-info row as the More screen and a change-password
 * option.
 */
namespace AlteRix
{
    public class ProfileViewModel
    {
        public UserInfoCellViewModel UserInfoCellViewModel()
        {
            return new UserInfoCellViewModel();
        }

        public OptionsCellViewModel OptionCellViewModel(int index)
        {
            // The index is ignored, so every row is the change-password option.
            string lblTitle = DisplayStrings.More.changePassword.Localised();
            string imageName = "ChangePassword";
            string cellIndentifier = "cellChangePassword";

            return new OptionsCellViewModel(lblTitle, imageName, cellIndentifier);
        }
    }
}
