/*
 * Describes one menu entry as a Realm object without a primary key. It holds image bytes, a short
 * Count, a display name, an element key, an icon id, Url and BaseURL, plus a list of child
 * HomeMenuAPI entries and a list of HomeMenuSubTypes. Because Elements holds the same type,
 * entries can nest into a tree of any depth. Scalar properties switch between backing fields and
 * Realm storage on IsManaged, and list properties are fetched lazily. The helper's CopyToRealm
 * moves unmanaged values into the Realm when the entry is added.
 */
using System.Collections.Generic;
using Realms;
using Realms.Weaving;
using System.Diagnostics;

namespace AlteRix
{
    [Woven(typeof(HomeMenuAPI.HomeMenuAPIRealmHelper))][Preserve(AllMembers = true)]
    public class HomeMenuAPI : RealmObject
    {	
    	#region  helper class
    	private class HomeMenuAPIRealmHelper : IRealmObjectHelper
        {
            public RealmObjectBase CreateInstance() => new HomeMenuAPI();
            
            [Preserve]
            public void CopyToRealm(RealmObjectBase instance, bool update, bool skipDefaults)
            {
                var obj = (HomeMenuAPI)instance;
                // Each scalar is copied through its setter, which writes to the Realm now that the
                // object is managed. With skipDefaults, null references and a Count of 0 are left
                // unwritten, so a Count of 5 is stored but a Count of 0 is not. Both lists are
                // handled the same way: the unmanaged list is saved, its field is cleared so the
                // getter returns the managed list, and PopulateCollection copies the saved entries
                // in with the same update and skipDefaults flags.
                if (!skipDefaults || obj.imageDataField != null) obj.imageData = obj.imageDataField;if (!skipDefaults || obj.CountField != 0) obj.Count = obj.CountField;if (!skipDefaults || obj.DisplayNameField != null) obj.DisplayName = obj.DisplayNameField;if (!skipDefaults || obj.ElementKeyField != null) obj.ElementKey = obj.ElementKeyField;if (!skipDefaults || obj.IconIdField != null) obj.IconId = obj.IconIdField;if (!skipDefaults || obj.UrlField != null) obj.Url = obj.UrlField;if (!skipDefaults || obj.BaseURLField != null) obj.BaseURL = obj.BaseURLField;var managedElements = obj.ElementsField; obj.ElementsField = null;managedElements.PopulateCollection(obj.Elements, update, skipDefaults);var managedSubTypes = obj.SubTypesField; obj.SubTypesField = null;managedSubTypes.PopulateCollection(obj.SubTypes, update, skipDefaults);
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                // No primary key exists on this type, so the helper returns false with a null
                // value.
                value = null;
                return false;
            }
        }
        #endregion
        #region Weaved properties
        /// <summary>
        /// Before the entry is managed, this holds the child entries the caller added. CopyToRealm
        /// clears it so the next read binds the managed list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private IList<HomeMenuAPI> ElementsField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public IList<HomeMenuAPI> Elements
        {
            get
            {
                // Fetched lazily and cached. With no setter, callers fill Elements by adding to
                // the returned list, and each added entry may carry its own Elements.
                if (ElementsField == null) ElementsField = GetListValue<HomeMenuAPI>("Elements");
                return ElementsField;
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private IList<HomeMenuSubTypes> SubTypesField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public IList<HomeMenuSubTypes> SubTypes
        {
            get
            {
                // Same caching as Elements: the first read stores the list in SubTypesField, and
                // later reads return that same instance.
                if (SubTypesField == null) SubTypesField = GetListValue<HomeMenuSubTypes>("SubTypes");
                return SubTypesField;
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private byte[] imageDataField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public byte[] imageData
        {
            get
            {
                // When managed, the image bytes are read from the Realm as a byte array; unmanaged
                // reads return the field exactly as it was set.
                if (IsManaged) return (byte[])GetValue("imageData");
                return imageDataField;
            }
            set
            {
                if (!IsManaged)
                {
                    // The same array reference is stored, so later changes to the caller's array
                    // show up here until the entry is managed.
                    imageDataField = value;
                    RaisePropertyChanged("imageData");
                }
                else
                {
                    SetValue("imageData", value);
                }
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private short CountField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public short Count
        {
            get
            {
                // Count is a 16-bit short, so its values range from -32768 to 32767; the stored
                // value is cast back to short on read.
                if (IsManaged) return (short)GetValue("Count");
                return CountField;
            }
            set
            {
                if (!IsManaged)
                {
                    // Unmanaged writes only update the field and raise PropertyChanged for
                    // "Count"; nothing reaches the Realm until CopyToRealm runs.
                    CountField = value;
                    RaisePropertyChanged("Count");
                }
                else
                {
                    SetValue("Count", value);
                }
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private string DisplayNameField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public string DisplayName
        {
            get
            {
                if (IsManaged) return (string)GetValue("DisplayName");
                return DisplayNameField;
            }
            set
            {
                if (!IsManaged)
                {
                    DisplayNameField = value;
                    RaisePropertyChanged("DisplayName");
                }
                else
                {
                    SetValue("DisplayName", value);
                }
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private string ElementKeyField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public string ElementKey
        {
            get
            {
                if (IsManaged) return (string)GetValue("ElementKey");
                return ElementKeyField;
            }
            set
            {
                if (!IsManaged)
                {
                    ElementKeyField = value;
                    RaisePropertyChanged("ElementKey");
                }
                else
                {
                    SetValue("ElementKey", value);
                }
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private string IconIdField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public string IconId
        {
            get
            {
                if (IsManaged) return (string)GetValue("IconId");
                return IconIdField;
            }
            set
            {
                if (!IsManaged)
                {
                    IconIdField = value;
                    RaisePropertyChanged("IconId");
                }
                else
                {
                    SetValue("IconId", value);
                }
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private string UrlField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public string Url
        {
            get
            {
                if (IsManaged) return (string)GetValue("Url");
                return UrlField;
            }
            set
            {
                if (!IsManaged)
                {
                    UrlField = value;
                    RaisePropertyChanged("Url");
                }
                else
                {
                    SetValue("Url", value);
                }
            }
        }[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        #pragma warning disable 108, 169
        private string BaseURLField;
        #pragma warning restore 108, 169
    
        [Preserve]
        [WovenProperty]
        public string BaseURL
        {
            get
            {
                if (IsManaged) return (string)GetValue("BaseURL");
                return BaseURLField;
            }
            set
            {
                if (!IsManaged)
                {
                    BaseURLField = value;
                    RaisePropertyChanged("BaseURL");
                }
                else
                {
                    // Managed writes go straight to the Realm through SetValue, and as with any
                    // managed RealmObject this needs an open write transaction.
                    SetValue("BaseURL", value);
                }
            }
        }	[Preserve]
        public HomeMenuAPI()
        {
        }
        #endregion
    }
}
