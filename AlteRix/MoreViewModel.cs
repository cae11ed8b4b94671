/*
 * Supplies display data for the More screen: a user-info row built from the first logged-in user's
 * details and shared state, and option rows chosen by index. OptionCellViewModel maps indexes 0, 1
 * and 2 to change password, settings and logout, each with a localised title, an image name and an
 * accessibility identifier.
 */
namespace AlteRix
{
    public class MoreViewModel
    {
        public UserInfoCellViewModel UserInfoCellViewModel()
        {
            return new UserInfoCellViewModel();
        }

        public OptionsCellViewModel OptionCellViewModel(int index)
        {
            string lblTitle;
            string imageName;
            string cellIndentifier;

            // For example, index 1 gives the localised settings title, image "Settings" and
            // identifier "cellSettings".
            switch (index)
            {
                case 0:
                    lblTitle = DisplayStrings.More.changePassword.Localised();
                    imageName = "ChangePassword";
                    cellIndentifier = "cellChangePassword";
                    break;
                case 1:
                    lblTitle = DisplayStrings.More.settings.Localised();
                    imageName = "Settings";
                    cellIndentifier = "cellSettings";
                    break;
                case 2:
                    lblTitle = DisplayStrings.More.Logout.Localised();
                    imageName = "Logout";
                    cellIndentifier = "cellLogout";
                    break;
                // Any other index, negative included, gives a row whose three strings are all
                // empty.
                default:
                    lblTitle = "";
                    imageName = "";
                    cellIndentifier = "";
                    break;
            }

            return new OptionsCellViewModel(lblTitle, imageName, cellIndentifier);
        }
    }

    public class OptionsCellViewModel
    {
        public string value;
        public string imageName;
        public string accessibilityIdentifier;
        /// <summary>
        /// The third argument is stored as the accessibility identifier used to find the cell.
        /// </summary>
        public OptionsCellViewModel(string value, string imageName, string identifier)
        {
            this.value = value;
            this.imageName = imageName;
            this.accessibilityIdentifier = identifier;
        }
    }

    public class UserInfoCellViewModel
    {
        public string Name;
        public string Email;
        public string CustomerLicenseId;
        public string Location;

        public UserInfoCellViewModel()
        {
            // Needs at least one entry in CurrentLoggedInUserDetails; an empty list throws here.
            var loginInfo = SharedAppManager.Instance.CurrentLoggedInUserDetails[0];
            Name = loginInfo.FirstName + " " + loginInfo.LastName;
            Email = loginInfo.Email;
            // The line shows a localised label, a colon, a space and the licence id, e.g.
            // "<label>: 1234".
            CustomerLicenseId = DisplayStrings.Common.CustomerLicenceId.Localised() + ": " + SharedAppManager.Instance.CustomerLicenseId;
            // Location holds the instance name from shared state, not a place.
            Location = SharedAppManager.Instance.EntropyInstanceName;
        }
    }
}
