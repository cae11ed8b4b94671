/*
 * Stores a pair of strings, SubTypeKey and SubTypeName, as a Realm object with no primary key.
 * Each property uses its private backing field while IsManaged is false, and the stored Realm
 * value once it is true. The nested helper moves the fields into the Realm when the object is
 * added.
 */
using Realms;
using Realms.Weaving;
using System.Diagnostics;
using AlteRix;

namespace AlteRix {
	[Woven (typeof(HomeMenuSubTypes.HomeMenuSubTypesRealmHelper))] [Preserve (AllMembers = true)]
	public class HomeMenuSubTypes : RealmObject {	
		#region  helper class
		private class HomeMenuSubTypesRealmHelper : IRealmObjectHelper {
			public RealmObjectBase CreateInstance () => new HomeMenuSubTypes ();
            
			[Preserve]
			public void CopyToRealm (RealmObjectBase instance, bool update, bool skipDefaults)
			{
				var obj = (HomeMenuSubTypes)instance;
				// This runs once the instance is managed, so each setter now writes to the Realm.
				// With skipDefaults, a null field is left unwritten; for example, a null
				// SubTypeName stays unset rather than being written as null.
				if (!skipDefaults || obj.SubTypeKeyField != null) obj.SubTypeKey = obj.SubTypeKeyField;if (!skipDefaults || obj.SubTypeNameField != null) obj.SubTypeName = obj.SubTypeNameField;
			}

			[Preserve]
			public bool TryGetPrimaryKeyValue (RealmObject instance, out object value)
			{
				// Returning false tells the Realm that this type has no primary key value to look
				// up.
				value = null;
				return false;
			}
		}
		#endregion
		
		#region Weaved properties
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
		private string SubTypeKeyField;
        #pragma warning restore 108, 169
    
		[Preserve]
		[WovenProperty]
		public string SubTypeKey {
			get {
				if (IsManaged) return (string)GetValue ("SubTypeKey");
				return SubTypeKeyField;
			}
			set {
				if (!IsManaged) {
					SubTypeKeyField = value;
					RaisePropertyChanged ("SubTypeKey");
				} else {
					SetValue ("SubTypeKey", value);
				}
			}
		}[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
         private string SubTypeNameField;
        #pragma warning restore 108, 169
    
    
		[Preserve]
		[WovenProperty]
		public string SubTypeName {
			get {
				if (IsManaged) return (string)GetValue ("SubTypeName");
				return SubTypeNameField;
			}
			set {
				if (!IsManaged) {
					SubTypeNameField = value;
					RaisePropertyChanged ("SubTypeName");
				} else {
					SetValue ("SubTypeName", value);
				}
			}
		}
		[Preserve]
		public HomeMenuSubTypes ()
		{
		}
		#endregion
	}
}
