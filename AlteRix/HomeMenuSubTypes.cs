/*
 * Models a menu response keyed by the string Tag: a nested HomeMenuAPI, company name and logo
 * strings, a result type, a message and a list of ErrorsModel. Unmanaged instances keep their
 * values in private fields. When the instance is added to a Realm, the helper's CopyToRealm pushes
 * those fields through the setters, which then write to the Realm. Tag is the primary key value
 * the helper reports.
 */
using System.Collections.Generic;
using Realms;
using Realms.Weaving;
using System.Diagnostics;

namespace AlteRix {
	[Woven (typeof(HomeMenuModel.HomeMenuModelRealmHelper))] [Preserve (AllMembers = true)]
	public class HomeMenuModel : RealmObject {	
		#region  helper class
		private class HomeMenuModelRealmHelper : IRealmObjectHelper {
			public RealmObjectBase CreateInstance () => new HomeMenuModel ();
            
			[Preserve]
			public void CopyToRealm (RealmObjectBase instance, bool update, bool skipDefaults)
			{
				var obj = (HomeMenuModel)instance;
				// Order matters here. The nested HomeMenuAPI is added to the Realm first so the
				// link points at a managed object, and MenuModel is assigned even when the field
				// is null. Strings are skipped only when skipDefaults is set and they are null.
				// ErrorsField is cleared before Errors is read so the getter fetches the managed
				// list, and the saved unmanaged items are then copied into it.
				if (obj.MenuModelField != null) ((RealmObjectBase)obj).Realm.Add(obj.MenuModelField, update);obj.MenuModel = obj.MenuModelField;if (!skipDefaults || obj.CompanyNameField != null) obj.CompanyName = obj.CompanyNameField;if (!skipDefaults || obj.CompanyLogoField != null) obj.CompanyLogo = obj.CompanyLogoField;if (!skipDefaults || obj.ResultTypeField != null) obj.ResultType = obj.ResultTypeField;if (!skipDefaults || obj.MessageField != null) obj.Message = obj.MessageField;var managedErrors = obj.ErrorsField; obj.ErrorsField = null;managedErrors.PopulateCollection(obj.Errors, update, skipDefaults);
			}

			[Preserve]
			public bool TryGetPrimaryKeyValue (RealmObject instance, out object value)
			{
				var obj = (HomeMenuModel)instance;
				// Hands Tag to the Realm as the primary key value and returns true; a null Tag is
				// passed on as is.
				value = obj.Tag;
				return true;
			}
		}
		#endregion
		
		#region Weaved properties
		/// <summary>
		/// Holds the nested object only until the instance is managed; after that, reads come from
		/// the Realm and this field is no longer consulted.
		/// </summary>
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
		private HomeMenuAPI MenuModelField;
        #pragma warning restore 108, 169
    
		[Preserve]
		[WovenProperty]
		public HomeMenuAPI MenuModel {
			get {
				if (IsManaged) return (HomeMenuAPI)GetValue ("MenuModel");
				return MenuModelField;
			}
			set {
				if (!IsManaged) {
					MenuModelField = value;
					RaisePropertyChanged ("MenuModel");
				} else {
					SetValue ("MenuModel", value);
				}
			}
		}[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
         private string CompanyNameField;
        #pragma warning restore 108, 169
    
    
		[Preserve]
		[WovenProperty]
		public string CompanyName {
			get {
				if (IsManaged) return (string)GetValue ("CompanyName");
				return CompanyNameField;
			}
			set {
				if (!IsManaged) {
					CompanyNameField = value;
					RaisePropertyChanged ("CompanyName");
				} else {
					SetValue ("CompanyName", value);
				}
			}
		}[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
         private string CompanyLogoField;
        #pragma warning restore 108, 169
    
    
		[Preserve]
		[WovenProperty]
		public string CompanyLogo {
			get {
				if (IsManaged) return (string)GetValue ("CompanyLogo");
				return CompanyLogoField;
			}
			set {
				if (!IsManaged) {
					CompanyLogoField = value;
					RaisePropertyChanged ("CompanyLogo");
				} else {
					SetValue ("CompanyLogo", value);
				}
			}
		}[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
         private string ResultTypeField;
        #pragma warning restore 108, 169
    
    
		[Preserve]
		[WovenProperty]
		public string ResultType {
			get {
				if (IsManaged) return (string)GetValue ("ResultType");
				return ResultTypeField;
			}
			set {
				if (!IsManaged) {
					ResultTypeField = value;
					RaisePropertyChanged ("ResultType");
				} else {
					SetValue ("ResultType", value);
				}
			}
		}[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
         private string MessageField;
        #pragma warning restore 108, 169
    
    
		[Preserve]
		[WovenProperty]
		public string Message {
			get {
				if (IsManaged) return (string)GetValue ("Message");
				return MessageField;
			}
			set {
				if (!IsManaged) {
					MessageField = value;
					RaisePropertyChanged ("Message");
				} else {
					SetValue ("Message", value);
				}
			}
		}[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private IList<ErrorsModel> ErrorsField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public IList<ErrorsModel> Errors
        {
            get
            {
                // The list is cached on first read. There is no setter, so callers add items to
                // the list returned here instead of replacing it.
                if (ErrorsField == null) ErrorsField = GetListValue<ErrorsModel>("Errors");
                return ErrorsField;
            }
        }[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
         private string TagField;
        #pragma warning restore 108, 169
    
    
		[Preserve]
		[WovenProperty][PrimaryKey]
		public string Tag {
			get {
				if (IsManaged) return (string)GetValue ("Tag");
				return TagField;
			}
			set {
				if (!IsManaged) {
					TagField = value;
					RaisePropertyChanged ("Tag");
				} else {
					// Tag is the primary key column, so managed writes go through SetValueUnique
					// instead of SetValue.
					SetValueUnique ("Tag", value);
				}
			}
		}
		[Preserve]
		public HomeMenuModel ()
		{
		}
		#endregion
	}
}
