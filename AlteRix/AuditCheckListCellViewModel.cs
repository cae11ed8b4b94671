/*
 * Presents one checklist row in a list. Title and subtitle come from the list model, and the audit
 * counts as downloaded when a detail model was passed in. Download progress is tracked by
 * checklist ID in a static list, so every cell built for the same checklist reports the same
 * progress. SetDownloadInProgressStatus adds or removes this row's ID.
 */
using System;
using System.Collections.Generic;

namespace AlteRix
{
    public class AuditCheckListCellViewModel
    {


        private readonly AuditCheckListModel ListModel;
        private readonly AuditCheckListDetailModel DetailModel;
        /// <summary>
        /// Static, so it is shared by all instances. List.Remove drops one occurrence, so an ID
        /// added twice needs two removals before progress reads false.
        /// </summary>
        private static List<Int32> CurrentlyDownloadingAuditIdArray = new List<Int32>();

        public bool IsAuditDownloaded => (DetailModel != null);

        public bool IsAuditDownloadInProgress => CurrentlyDownloadingAuditIdArray.Contains(InternalID);

        public String Title => ListModel.Title;

        /// <summary>
        /// The string Id is parsed as a long and cast to Int32; a non-numeric Id throws
        /// FormatException.
        /// </summary>
        public Int32 InternalID => (Int32)long.Parse(ListModel.Id);

        public AuditCheckListCellViewModel(AuditCheckListModel model, AuditCheckListDetailModel detailModel)
        {
            ListModel = model;
            DetailModel = detailModel;
        }

        public AuditCheckListModel GetListModel()
        {
            return ListModel;
        }

        public string SubTitle
        {
            get
            {
                if (ListModel.Sequence == null) return null;

                return ListModel.Sequence;

            }
        }

        public AuditCheckListStatus EStatus
        {
            get
            {
                // Draft whatever the model holds.
                return AuditCheckListStatus.Draft;
            }
        }

        public void SetDownloadInProgressStatus(Boolean isInProgress)
        {
            if (isInProgress)
            {
                CurrentlyDownloadingAuditIdArray.Add(InternalID);
            }
            else
            {
                CurrentlyDownloadingAuditIdArray.Remove(InternalID);
            }
        }
    }
}
