/*
 * Holds a response about attachments as a Realm object that Newtonsoft.Json can fill: attachment
 * details, a result type, a message and a list of ErrorsModel entries. Each property reads and
 * writes its own backing field until a Realm manages the object. After that it uses Realm's
 * GetValue and SetValue, keyed by the property name.
 */
using System;
using System.Collections.Generic;
using Xamarin.Auth;
using Newtonsoft.Json;
using Realms;



namespace AlteRix
{
    /// <summary>
    /// OptIn makes Json.NET read and write only members marked [JsonProperty], so an unmarked
    /// property added here stays out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CategoryAttachmentResponse : RealmObject
    {



        #region - private variables 



        /// <summary>
        /// The getters read these fields only while IsManaged is false and ignore them once the
        /// object is managed.
        /// </summary>
        private AuditDetailAttachments _AttachmentDetails;
        private String _ResultType;
        private String _Message;
        private IList<ErrorsModel> _Errors;




        #endregion


        #region - Getters and Setters

        [JsonProperty]
        public AuditDetailAttachments AttachmentDetails
        {
            get
            {
                // The key for the stored value is the name from nameof, so renaming the property
                // also changes which stored field it reads and writes.
                if (IsManaged)
                {
                    return (AuditDetailAttachments)this.GetValue(nameof(AttachmentDetails));
                }
                return _AttachmentDetails;
            }

            set
            {
                if (!IsManaged)
                {
                    _AttachmentDetails = value;
                    // PropertyChanged is raised here only on the unmanaged path, after the field
                    // is assigned, so listeners read the new value.
                    RaisePropertyChanged(nameof(AttachmentDetails));
                }
                else
                {
                    this.SetValue(nameof(AttachmentDetails), value);
                }
            }
        }


        [JsonProperty]
        // ResultType
        public String ResultType
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(ResultType));
                }
                return _ResultType;
            }

            set
            {
                if (!IsManaged)
                {
                    _ResultType = value;
                    RaisePropertyChanged(nameof(ResultType));
                }
                else
                {
                    this.SetValue(nameof(ResultType), value);
                }
            }
        }

        [JsonProperty]
        // Message
        public String Message
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(Message));
                }
                return _Message;
            }

            set
            {
                if (!IsManaged)
                {
                    _Message = value;
                    RaisePropertyChanged(nameof(Message));
                }
                else
                {
                    this.SetValue(nameof(Message), value);
                }
            }
        }

        /// <summary>
        /// Errors has no setter, so entries have to be added to the returned list rather than a new
        /// list being assigned.
        /// </summary>
        [JsonProperty]
        public IList<ErrorsModel> Errors
        {
            get
            {
                // The list is looked up once and kept in _Errors, so later calls return that same
                // instance.
                if (_Errors == null)
                    _Errors = this.GetListValue<ErrorsModel>(nameof(Errors));
                return _Errors;
            }
        }

        #endregion
    }
}
