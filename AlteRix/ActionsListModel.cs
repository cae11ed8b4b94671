/*
 * A Realm-persisted action record whose multi-valued fields (management system categories,
 * locations, people) are each held as one comma-separated string. It also serves as a row for
 * record lists through the getters in the Record List region. Two static converters build an
 * AuditSystemReferences wrapper typed "System Record" around an "Action" detail item. One works
 * from a cached row by splitting its strings. The other works from an offline short-form response
 * by looking up named data fields, and it marks the result offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RestSharp;

using Realms; // Realm Database for local caching

namespace AlteRix
{
    [Preserve(true, false)]
    public class ActionsListModel : RealmObject, RecordListModel
    {

        /// <summary>
        /// Kept as a string, but ConvertActionListModelToSystemReferences parses it with int.Parse,
        /// so a non-numeric or empty Id throws there.
        /// </summary>
        [Preserve]

        public string Id { get; set; }

       
        [Preserve]
        public string Title { get; set; }

        [Preserve]
        public string LastUpdatedDate { get; set; }

        [Preserve]
        public string DueDate { get; set; }

        [Preserve]
        public string State { get; set; }

        [Preserve]
        public string SuperStatus { get; set; }

        [Preserve]
        public string CreatedFrom { get; set; }

        /// <summary>
        /// A comma-separated list, as are OrganisationalScopeLocations and PersonInvolved; the
        /// converter splits each on ',' and adds every piece as written.
        /// </summary>
        [Preserve]
        public string MSCategories { get; set; }

        [Preserve]
        public string OrganisationalScopeLocations { get; set; }

        [Preserve]
        public string IsOverDue { get; set; }

        [Preserve]
        public string RecordType { get; set; }

        [Preserve]
        public string Actions { get; set; }

        [Preserve]
        public string References { get; set; }

        [Preserve]
        public string ParentEntityId { get; set; }

        [Preserve]
        public string MediaReferences { get; set; }

        [Preserve]
        public string ParentTitle { get; set; }

        [Preserve]
        public string PersonInvolved { get; set; }

        [Preserve]
        public string SubType { get; set; }

        [Preserve]
        public string Type { get; set; }

        [Preserve]
        public string EditUrl { get; set; }
        [Preserve]

        public string Owner { get; set; }

        #region Record List Implementation
        /// <summary>
        /// Reads Owner, not PersonInvolved, and falls back to "" when Owner is null.
        /// </summary>
        public string GetPersonsInvolved { get { return this.Owner?.ToStringCount() ?? ""; } }

        /// <summary>
        /// Unlike GetPersonsInvolved, no null fallback is applied here; MSCategories is passed to
        /// ToStringCount as it is.
        /// </summary>
        public string GetMSCategories { get { return this.MSCategories.ToStringCount(); } }
        public string GetRecordType { get {

                return this.RecordType;

            }

        }
        #endregion

        /// <summary>
        /// Conversion method to convert an action list model back into a system reference
        /// </summary>
        public static AuditSystemReferences ConvertActionListModelToSystemReferences(ActionsListModel model)
        {
            // Only commas separate values; spaces around a comma stay in the pieces, so "Quality,
            // Safety" gives "Quality" and " Safety".
            var seps = new char[] { ',' };
            AuditSystemReferences result = new AuditSystemReferences();

            result.RecordType = "System Record";
            AuditReferencesResponseModel item = new AuditReferencesResponseModel();
            // Throws on a non-numeric Id; nothing below runs in that case.
            item.Id = int.Parse(model.Id);

            item.Type = "Action";
            // Split keeps empty pieces: "" yields one empty entry, and "A,,B" yields three. A null
            // MSCategories makes the call throw before any list is filled.
            foreach (string str in model.MSCategories.Split(seps))
            {
                item.ManagementSystems.Add(str);
            }
            foreach (string str in model.OrganisationalScopeLocations.Split(seps))
            {
                item.Locations.Add(str);

            }

            item.DueDate = model.DueDate;
            item.Status = model.State;
            item.Title = model.Title;
            // People come from PersonInvolved here, while the list getter above shows Owner.
            foreach (string str in model.PersonInvolved.Split(seps))
            {
                item.Peoples.Add(str);
            }
            item.ImageClassName = "imgClassAction";
            // Items built by this converter and by the offline one below are both marked as not
            // viewable.
            item.CanView = false;
            result.Detail = item;
            return result;

        }

        /// <summary>
        /// Builds the same shape of detail from an unsynced short-form record. Its Id comes from
        /// offlineId rather than a server Id, and IsOffline is set on the wrapper. Each detail
        /// field is found by name among Entity.Fields. A field that is absent, or has a null value
        /// or list, leaves that part of the item at its default.
        /// </summary>
        public static AuditSystemReferences ConvertActionListModelFromActionShortFormModel(ActionShortFormResponse model)
        {
            var seps = new char[] { ',' };
            AuditSystemReferences result = new AuditSystemReferences();

            result.RecordType = "System Record";
            result.IsOffline = true;
            AuditReferencesResponseModel item = new AuditReferencesResponseModel();
            item.Id = int.Parse(model.offlineId);

            item.Type = "Action";

            // Find returns the first field with a matching name, or null when none matches; the
            // null is handled by the guard below.
            var mangementSystems = model.Entity.Fields.ToList().Find(x => x.Name == DatafieldName.ManagementSystemCategories);
            if (mangementSystems != null && mangementSystems.Value != null && mangementSystems.Value.ValueList != null)
            {
                foreach (DataFieldListItem v in mangementSystems.Value.ValueList)
                {

                    item.ManagementSystems.Add(v.DisplayName);
                }

            }
            var organisationalScope = model.Entity.Fields.ToList().Find(x => x.Name == DatafieldName.OrganisationalScopeLocations);
            if (organisationalScope != null && organisationalScope.Value != null && organisationalScope.Value.ValueList != null)
            {
                foreach (DataFieldListItem v in organisationalScope.Value.ValueList)
                {
                    item.Locations.Add(v.DisplayName);

                }

            }

            // A due date is copied only when its string is non-empty, so an empty value leaves
            // DueDate unset rather than "".
            var dueDate = model.Entity.Fields.ToList().Find(x => x.Name == DatafieldName.DueDate);
            if (dueDate != null && dueDate.Value != null && !String.IsNullOrEmpty(dueDate.Value.ValueStr))
            {
                item.DueDate = dueDate.Value.ValueStr;
            }

            // Status is never read from the record's fields; every offline item shows the
            // localised offline-state text.
            item.Status = DisplayStrings.ActionFindings.OfflineState.Localised();

            var title = model.Entity.Fields.ToList().Find(x => x.Name == DatafieldName.Title);
            if (title != null && title.Value != null && !String.IsNullOrEmpty(title.Value.ValueStr))
            {
                item.Title = title.Value.ValueStr;
            }

            // The Owner field feeds Peoples, matching what GetPersonsInvolved shows for cached
            // rows.
            var personInvolved = model.Entity.Fields.ToList().Find(x => x.Name == DatafieldName.Owner);
            if (personInvolved != null && personInvolved.Value != null && personInvolved.Value.ValueList != null)
            {
                foreach (DataFieldListItem v in personInvolved.Value.ValueList)
                {
                    item.Peoples.Add(v.DisplayName);
                }
            }

            item.ImageClassName = "imgClassAction";
            item.CanView = false;
            result.Detail = item;
            return result;

        }

        /// <summary>
        /// A fixed type tag; it is the same for every instance and is not stored.
        /// </summary>
        public string RecordInternalType
        {
            get
            {
                return "Action";
            }
        }
        /// <summary>
        /// InternalGUID and the properties after it are persisted with the record but are not read
        /// anywhere in this class.
        /// </summary>
        [Preserve]
        public string InternalGUID { get; set; }

        [Preserve]
        public string AssessmentStartDate { get; set; }
        [Preserve]
        public string CalendarDate { get; set; }
        [Preserve]
        public string CapDueDate { get; set; }
        [Preserve]
        public string CapStatus { get; set; }
        [Preserve]
        public string CapSuperStatus { get; set; }
        [Preserve]
        public string Certificate { get; set; }
        [Preserve]
        public string FindingNumber { get; set; }
        [Preserve]
        public string FindingRaised { get; set; }
        [Preserve]
        public string HoverButton { get; set; }

        [Preserve]
        public string Standard { get; set; }

        [Preserve]
        public string TargetDate { get; set; }

        /// <summary>
        /// RealmObject subclasses need a public parameterless constructor so Realm can create
        /// instances when it reads them back.
        /// </summary>
        [Preserve]
        public ActionsListModel()
        {

        }
    }
}
