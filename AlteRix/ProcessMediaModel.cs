/*
 * Represents a media attachment response that is both a Realm object and a Json.NET type. It holds
 * an AuditDetailAttachments link, a result type, a message and a list of ErrorsModel.
 * MemberSerialization.OptIn makes Json.NET handle only the four JsonProperty members, so backing
 * fields and inherited RealmObject members are not serialized. The link and the strings switch
 * between private fields and Realm storage on IsManaged, and the helper copies the fields into the
 * Realm when the response is added.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;
using Realms.Weaving;
using System.Diagnostics;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Woven(typeof(MediaAttachmentResponse.MediaAttachmentResponseRealmHelper))][Preserve(AllMembers = true)]
    public class MediaAttachmentResponse : RealmObject
    {
        #region helper class

        private class MediaAttachmentResponseRealmHelper : IRealmObjectHelper
		{
			public RealmObjectBase CreateInstance () => new MediaAttachmentResponse ();
            
			[Preserve]
			public void CopyToRealm (RealmObjectBase instance, bool update, bool skipDefaults)
			{
				var obj = (MediaAttachmentResponse)instance;
				// The attachment is added to the Realm before ReferenceAttachmentModel is set so
				// the link targets a managed object, and the property is assigned even when it is
				// null. ResultType and Message follow the skipDefaults null rule. Errors moves
				// into the managed list by clearing ErrorsField first, so the getter fetches the
				// managed list.
				if (obj.ReferenceAttachmentModelField != null) ((RealmObjectBase)obj).Realm.Add(obj.ReferenceAttachmentModelField, update);obj.ReferenceAttachmentModel = obj.ReferenceAttachmentModelField;if (!skipDefaults || obj.ResultTypeField != null) obj.ResultType = obj.ResultTypeField;if (!skipDefaults || obj.MessageField != null) obj.Message = obj.MessageField;var managedErrors = obj.ErrorsField; obj.ErrorsField = null;managedErrors.PopulateCollection(obj.Errors, update, skipDefaults);
			}

			[Preserve]
			public bool TryGetPrimaryKeyValue (RealmObject instance, out object value)
			{
				// There is no PrimaryKey property, so no key value is reported.
				value = null;
				return false;
			}
		}
        #endregion

        #region Weaved properties
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private AuditDetailAttachments ReferenceAttachmentModelField;
        #pragma warning restore 108, 169
    
        [JsonProperty]
        [Preserve]
        [WovenProperty]
        public AuditDetailAttachments ReferenceAttachmentModel
        {
            get
            {
                if (IsManaged) return (AuditDetailAttachments)GetValue("ReferenceAttachmentModel");
                return ReferenceAttachmentModelField;
            }
            set
            {
                if (!IsManaged)
                {
                    // Json.NET sets this through the public setter, so before the response is
                    // managed the deserialized attachment lives only in this field.
                    ReferenceAttachmentModelField = value;
                    RaisePropertyChanged("ReferenceAttachmentModel");
                }
                else
                {
                    SetValue("ReferenceAttachmentModel", value);
                }
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private string ResultTypeField;
        #pragma warning restore 108, 169
    
    
        [JsonProperty]
        [Preserve]
        [WovenProperty]
        public string ResultType
        {
            get
            {
                if (IsManaged) return (string)GetValue("ResultType");
                return ResultTypeField;
            }
            set
            {
                if (!IsManaged)
                {
                    ResultTypeField = value;
                    RaisePropertyChanged("ResultType");
                }
                else
                {
                    SetValue("ResultType", value);
                }
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private string MessageField;
        #pragma warning restore 108, 169
    
    
        [JsonProperty]
        [Preserve]
        [WovenProperty]
        public string Message
        {
            get
            {
                if (IsManaged) return (string)GetValue("Message");
                return MessageField;
            }
            set
            {
                if (!IsManaged)
                {
                    MessageField = value;
                    RaisePropertyChanged("Message");
                }
                else
                {
                    SetValue("Message", value);
                }
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private IList<ErrorsModel> ErrorsField;
        #pragma warning restore 108, 169
    
        /// <summary>
        /// Errors has no setter, so during deserialization Json.NET fills the list this getter
        /// returns instead of assigning a new one.
        /// </summary>
        [JsonProperty]
        [Preserve]
        [WovenProperty]
        public IList<ErrorsModel> Errors
        {
            get
            {
                // On an unmanaged instance, the first read fixes which list receives deserialized
                // or added errors, and CopyToRealm later copies from that list.
                if (ErrorsField == null) ErrorsField = GetListValue<ErrorsModel>("Errors");
                return ErrorsField;
            }
        }	[Preserve]
        public MediaAttachmentResponse()
        {
        }
        #endregion
    }
}
