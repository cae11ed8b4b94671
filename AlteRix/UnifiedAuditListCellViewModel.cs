/*
 * Turns one record's list-row data, plus its downloaded detail record when there is one, into the
 * display values for a single audit row. Most text comes straight from the list model. Status and
 * attachment values prefer the detail model and fall back when it is absent or reading it throws.
 * A static list of record ids, shared by all instances, tracks downloads in progress, so a new
 * cell for the same record sees a flag set through an earlier cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Realms;

namespace AlteRix
{
    public class UnifiedAuditListCellViewModel
    {
        private readonly UnifiedRecordListModel ListModel;
        /// <summary>
        /// May be null; members that read it either check for null or catch the exception and
        /// return a fallback.
        /// </summary>
        private readonly RecordDetailModel DetailModel;
        /// <summary>
        /// Keyed by InternalID and shared by every instance. List.Remove drops only the first
        /// matching id, so two true calls for one id need two false calls before the flag clears.
        /// </summary>
        private static List<string> CurrentlyDownloadingAuditIdArray = new List<string>();
        public UnifiedAuditListCellViewModel(UnifiedRecordListModel model, RecordDetailModel detailModel)
        {
            this.ListModel = model;
            this.DetailModel = detailModel;
        }
        /// <summary>
        /// Downloaded means only that a detail model was passed to the constructor, whatever its
        /// contents.
        /// </summary>
        public bool IsAuditDownloaded
        {
            get { return this.DetailModel != null; }
        }
        public bool IsSelectedRecord;
        public bool IsAuditDownloadInProgress
        {
            get { return CurrentlyDownloadingAuditIdArray.Contains(this.InternalID); }
        }

        /// <summary>
        /// Both branches key on InternalID, so ListModel must be non-null for the flag to be set or
        /// cleared.
        /// </summary>
        public void SetDownloadInProgressStatus(bool isInProgress)
        {
            if (isInProgress)
            {
                CurrentlyDownloadingAuditIdArray.Add(this.InternalID);
            }
            else
            {
                CurrentlyDownloadingAuditIdArray.Remove(this.InternalID);
            }
        }
        public string Title
        {
            get { return this.ListModel.Title; }
        }

        public bool IsCertificationRejected { get { return this.ListModel.IsCertificationRejected;} }
        public string Field3
        {
            get
            {
                if (this.ListModel.Field3 == null)
                {
                    return null;
                }
                else { return this.ListModel.Field3; };
            }
        }

        public string Field4
        {
            get
            {
                if (this.ListModel.Field4 == null)
                {
                    return null;
                }
                else { return this.ListModel.Field4; };
            }
        }

        public string Field2
        {
            get
            {
                // Any exception yields an empty string, unlike Field1, Field3 and Field4, which
                // pass null through.
                try {
                    return ListModel.Field2;
                }
                catch {
                    return "";
                }
            }
        }

        public string DueDate
        {
            get
            {
                if (this.ListModel.DueDate == null)
                    return null;
                // The prefix is chosen by IsOverDue. An overdue record gives the localised overdue
                // text, a space, then the date from DDMMYYFormattedDate.
                return (this.ListModel.IsOverDue ? (DisplayStrings.Audit.Overdue).Localised() + " " : (DisplayStrings.Audit.Due).Localised() + " ") + (this.ListModel.DueDate).DDMMYYFormattedDate();
            }
        }

        public string Field1
        {
            get
            {
                if (this.ListModel.Field1 == null)
                {
                    return null;
                }
                else { return this.ListModel.Field1; };
            }
        }

        public string GetRecordType
        {
            get
            {
                try
                {
                    return ListModel.GetRecordType;
                }
                catch
                {
                    return "";
                }
            }
        }

        public string Status
        {
            get
            {
                // With no detail model, the call throws NullReferenceException, which is caught
                // here, so the list model's State is shown instead.
                try
                {
                    return DetailModel.GetStatus();
                }
                catch
                {
                    return ListModel.State;
                }

            }
        }

        public string SuperStatus
        {
            get
            {
                try
                {
                    return ListModel.SuperStatus;
                }
                catch
                {
                    return "";
                }
            }
        }

        public AuditStatus EStatus
        {
            get
            {
                // A missing detail model, or any failure reading or casting the status value,
                // returns Draft.
                try
                {
                    var status = DetailModel.GetEStatus;
                    return (AuditStatus)status.Value;
                }
                catch
                {
                    return AuditStatus.Draft;
                }
            }
        }

        public string RecordInternalType
        {
            get
            {
                try
                {
                    return ListModel.RecordInternalType;
                }
                catch{
                    // If the read throws, the row is treated as an Audit.
                    return "Audit";
                }
            }
        }


        public bool IsOverdue
        {
            get
            {
                return this.ListModel.IsOverDue;
            }
        }

        public int FindingsCount
        {
            get
            {
                return 0;
            }
        }

        public int ActionCount
        {
            get
            {
                return 0;
            }
        }
        public string InternalID
        {
            // This id is the key used in the shared download list.
            get { return this.ListModel.Id; }
        }

        public int AttachmentCount
        {
            get
            {
                if (DetailModel != null)
                {
                    // Example: two system references, one text reference and three documents give
                    // 6. With no detail model the count is 0.
                    return DetailModel.SystemReferencesCount + DetailModel.TextReferencesCount + DetailModel.DocumentsCount;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int CameraCount
        {
            get
            {
                return 0;
            }
        }
    }
}
