/*
 * Gives a page of audit details two groups of fields and read/write access to the audit title.
 * GetAuditDataFieldsList splits the shared field list by fixed field names, with index 0 for
 * dates, narrative text and all non-core fields, and any other index for ownership, scope and
 * record fields. The title helpers look up the Title field by name and fall back to empty, false
 * or the type check when it is missing. SetAuditTitle writes the title inside a RealmManager
 * update and then passes it on with RecordId, so RecordId must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix {

    //---------------------------------------------------------
    // AuditAssociationsPageViewModel 
    // Handles the Data fetched for AuditAssociationLocationPage 
    //---------------------------------------------------------

    public class AuditAssociationsPageViewModel {
        
        #region Variables

        public List<AuditDatafield> AuditDataFields { get; set; }
        private List<AuditDatafield> FilteredGeneralFields = new List<AuditDatafield>();
        /// <summary>
        /// ViewOnly here overrides any field-level editability in IsTitleEditable.
        /// </summary>
        private readonly DetailsType type;

        public string RecordId;
        private int versionItemId;

        #endregion

        #region Public Methods

        public AuditAssociationsPageViewModel(List<AuditDatafield> auditDatafields, DetailsType type, int versionItemId)
        {
            AuditDataFields = auditDatafields;
            this.type = type;
            this.versionItemId = versionItemId;
        }

        public DetailsType GetDetailsType()
        {
            return type;
        }

        public int GetAuditDataFieldsCount()
        {
            return AuditDataFields.Count;
        }

        public int GetVersionItemId()
        {
            return versionItemId;
        }

        public List<AuditDatafield> GetAuditDataFieldsList(int index)
        {
            if (index == 0)
            {
                // Every non-core field lands in this first group whatever its name; the other
                // group filters by name alone, so a non-core field with one of its names appears
                // in both.
                return AuditDataFields.Where(x => x.FieldName == DatafieldName.ScheduledDate || x.FieldName == DatafieldName.DueDate || x.FieldName == DatafieldName.StartDate || x.FieldName == DatafieldName.EndDate || x.FieldName == DatafieldName.ScopeDescription || x.FieldName == DatafieldName.Introduction || x.FieldName == DatafieldName.ExecutiveSummary || !x.IsCore).ToList();
            }
            // Any index other than 0, including negatives, returns this core association group.
            return AuditDataFields.Where(x => x.FieldName == DatafieldName.AuditScheduleType || x.FieldName == DatafieldName.ManagementSystemCategories || x.FieldName == DatafieldName.OrganisationalScopeLocationsExternal || x.FieldName == DatafieldName.OrganisationalScopeLocationsInternal || x.FieldName == DatafieldName.OrganisationalScopeLocations || x.FieldName == DatafieldName.OrganisationalScopeOthers || x.FieldName == DatafieldName.Categories || 
                        x.FieldName == DatafieldName.Auditor || x.FieldName == DatafieldName.AuditScheduleTeam || x.FieldName == DatafieldName.PrivateGroup 
                        || x.FieldName == DatafieldName.VerifiedDate || x.FieldName == DatafieldName.Verifier || x.FieldName == DatafieldName.Title || x.FieldName == DatafieldName.Sequence
                        || x.FieldName == DatafieldName.RecordType || x.FieldName == DatafieldName.State || x.FieldName == DatafieldName.Creator || x.FieldName == DatafieldName.LastUpdated || x.FieldName == DatafieldName.CreatedFrom).ToList();


        }
        
        public string GetAuditTitle()
        {
            try
        	{
                var field = AuditDataFields.Find(x => x.FieldName == DatafieldName.Title);
                // A missing Title field or a null Value throws and is turned into an empty string.
                return field.Value.ValueStr;
        	}
        	catch (Exception)
        	{
        		return "";
        	}
        }
        
        public bool IsTitleEditable()
        {
            try
        	{
                var field = AuditDataFields.Find(x => x.FieldName == DatafieldName.Title);
                return field.IsEditable && type != DetailsType.ViewOnly;
        	}
        	catch (Exception)
        	{
        		// With no usable Title field, editability falls back to the details type alone.
        		return type != DetailsType.ViewOnly;
        	}
        }

        public bool IsTitleConfidentail()
        {
            try
        	{
                var field = AuditDataFields.Find(x => x.FieldName == DatafieldName.Title);
                return field.Confidential;
        	}
        	catch (Exception)
        	{
        		return false;
        	}
        }
        
        public void SetAuditTitle(string title)
        {
            try
        	{
                var titleField = AuditDataFields.Find(x => x.FieldName == DatafieldName.Title);
                // An existing holder is updated in place; otherwise a new holder is created with
                // the title.
                if(titleField.Value != null) {
                    RealmManager.Update(() => {
                        titleField.Value.ValueStr = title;
                    });
                }else {
                    RealmManager.Update(() => {
                        titleField.Value = new AuditDatafieldValues(title);
                    });
                    
                }
                // Runs only if the Realm update succeeded; a missing Title field throws first, so
                // the list entry is left unchanged too.
                AuditPageListModel.UpdateAuditTitle(RecordId, title);
        	}
        	catch (Exception)
        	{
        	}
        }
        
        #endregion
    }
}
