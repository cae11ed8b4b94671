/*
 * Holds a process record as a Realm object without a primary key: an int Id, a Name, and two lists
 * of BaseItemTypes called SubProcess and ManagementSystems. Id and Name read and write private
 * fields until the object is managed, and the Realm afterwards. The lists are fetched once and
 * cached. The helper's CopyToRealm moves the unmanaged values into the Realm when the record is
 * added.
 */
using System.Collections.Generic;
using Realms;
using Realms.Weaving;
using System.Diagnostics;

namespace AlteRix
{
    [Woven(typeof(ProcessDetailModel.ProcessDetailModelRealmHelper))][Preserve(AllMembers = true)]
    public class ProcessDetailModel : RealmObject
    {
        #region helper class
    	private class ProcessDetailModelRealmHelper : IRealmObjectHelper
        {
            public RealmObjectBase CreateInstance() => new ProcessDetailModel();
            
            [Preserve]
            public void CopyToRealm(RealmObjectBase instance, bool update, bool skipDefaults)
            {
                var obj = (ProcessDetailModel)instance;
                // With skipDefaults set, an Id of 0 and a null Name are not written, so a stored
                // Id of 0 looks the same as an unset one. Each list's unmanaged contents are
                // saved, its field is cleared so the getter binds the managed list, and the saved
                // contents are then copied in.
                if (!skipDefaults || obj.IdField != 0) obj.Id = obj.IdField;if (!skipDefaults || obj.NameField != null) obj.Name = obj.NameField;var managedSubProcess = obj.SubProcessField; obj.SubProcessField = null;managedSubProcess.PopulateCollection(obj.SubProcess, update, skipDefaults);var managedManagementSystems = obj.ManagementSystemsField; obj.ManagementSystemsField = null;managedManagementSystems.PopulateCollection(obj.ManagementSystems, update, skipDefaults);
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                // Id is an ordinary int, not a PrimaryKey, so the helper reports no key.
                value = null;
                return false;
            }
        }
        #endregion
        #region Weaved properties
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private IList<BaseItemTypes> SubProcessField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public IList<BaseItemTypes> SubProcess
        {
            get
            {
                // SubProcess and ManagementSystems hold the same element type but are separate
                // lists, and each caches its own fetched list.
                if (SubProcessField == null) SubProcessField = GetListValue<BaseItemTypes>("SubProcess");
                return SubProcessField;
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private IList<BaseItemTypes> ManagementSystemsField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public IList<BaseItemTypes> ManagementSystems
        {
            get
            {
                if (ManagementSystemsField == null) ManagementSystemsField = GetListValue<BaseItemTypes>("ManagementSystems");
                return ManagementSystemsField;
            }
        }[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
         private int IdField;
        #pragma warning restore 108, 169
    
    
		[Preserve]
		[WovenProperty]
		public int Id {
			get {
				if (IsManaged) return (int)GetValue ("Id");
				return IdField;
			}
			set {
				if (!IsManaged) {
					IdField = value;
					RaisePropertyChanged ("Id");
				} else {
					// Managed writes replace the stored Id directly; uniqueness is not enforced
					// because Id is not a primary key.
					SetValue ("Id", value);
				}
			}
		}[DebuggerBrowsable (DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
         private string NameField;
        #pragma warning restore 108, 169
    
    
		[Preserve]
		[WovenProperty]
		public string Name {
			get {
				if (IsManaged) return (string)GetValue ("Name");
				return NameField;
			}
			set {
				if (!IsManaged) {
					NameField = value;
					RaisePropertyChanged ("Name");
				} else {
					SetValue ("Name", value);
				}
			}
		}		[Preserve]
		public ProcessDetailModel ()
		{
		}
		#endregion
    }
}
