/*
 * Wraps one question Element together with its category and question positions for a category list
 * row, exposing its title, options, the comment, internal-comment and attachment visibility flags,
 * and row models for its attachments. The two positions are stored as given and returned
 * unchanged, so the caller can locate the question again.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class CategoryListTableViewCellModel
    {
        readonly Element Datafield;
        readonly int questionIndex;

        public CategoryListTableViewCellModel(int categoryIndex, int questionIndex, Element dataField)
        {
            Datafield = dataField;
            this.categoryIndex = categoryIndex;
            this.questionIndex = questionIndex;
        }

        public Element GetAuditDatafield()
        {
            return Datafield;
        }

        readonly int categoryIndex;
        public int GetCategoryPosition()
        {
            return categoryIndex;
        }

        public int GetQuestionIndex()
        {
            return questionIndex;
        }

        public string GetTitle()
        {
            return Datafield.DisplayTitle;
        }

        /// <summary>
        /// Copies the options into a new list on every call.
        /// </summary>
        public List<AuditOptions> GetOptions()
        {
            return Datafield.Options.ToList();
        }

        public bool ShowComments()
        {
            return Datafield.ShowComments;
        }

        public bool ShowInternalComments()
        {
            return Datafield.ShowInternalComments;
        }

        public bool ShowAttachments()
        {
            return Datafield.ShowAttachments;
        }

        /// <summary>
        /// Builds a row model for the attachment at index when the question has any attachments,
        /// and returns null when the list is null or empty; index must lie within the list.
        /// </summary>
        public AttachmentTableViewCellModel GetAttachmentCellViewModel(int index)
        {
            return Datafield.Attachments?.Count > 0 ? new AttachmentTableViewCellModel(Datafield.Attachments[index]) : null;
        }
    }
   
}
