/*
 * Keeps the row and section a user picked, along with the localised attachment source choices
 * shown in an options list.
 */
namespace AlteRix
{
    public class AttachmentOptionsViewModel
    {
        private readonly int SelectedRow;
        private readonly int SelectedSection;

        /// <summary>
        /// The texts are localised once, when each instance is created, in the order camera,
        /// gallery, iCloud.
        /// </summary>
        private readonly string[] attachmentList = {
            StringExtensionClass.Localised(DisplayStrings.Gallery.OpenCamera),
            StringExtensionClass.Localised(DisplayStrings.Gallery.ChooseFromGallery),
            StringExtensionClass.Localised(DisplayStrings.Gallery.iCloud)
        };

        public AttachmentOptionsViewModel(int index, int section)
        {
            SelectedRow = index;
            SelectedSection = section;
        }

        /// <summary>
        /// With this constructor the section stays at the int default of 0.
        /// </summary>
        public AttachmentOptionsViewModel(int index)
        {
            SelectedRow = index;
        }

        public int GetSelectedIndex() { return SelectedRow; }
        public int GetSelectedSection() { return SelectedSection; }
        /// <summary>
        /// Returns the field's own array, so a caller's changes show up in later calls.
        /// </summary>
        public string[] GetAttachmentOptions() { return attachmentList; }
    }
}
