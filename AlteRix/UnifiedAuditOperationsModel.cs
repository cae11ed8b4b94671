/*
 * Describes one operation as a Realm object with three string properties, each marked for
 * Json.NET: an operation key, a display name and childOperations. While unmanaged, each property
 * stores into a private field and raises PropertyChanged. Once a Realm manages the object, each
 * property reads and writes Realm storage keyed by its own name.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    public class UnifiedAuditOperationsModel : RealmObject
    {
        #region - private variables 

        private string _operation;

        private string _DisplayName;
        private string _childOperations;

        #endregion


        #region - Getters and Setters

        [JsonProperty]
        // operation
        public string operation
        {
            get
            {
                if (IsManaged)
                {
                    // nameof(operation) is the storage key, so renaming the property changes which
                    // stored value is read and written.
                    return (string)this.GetValue(nameof(operation));
                }
                return _operation;
            }

            set
            {
                if (!IsManaged)
                {
                    _operation = value;
                    // PropertyChanged is raised only on this unmanaged branch, after the field has
                    // changed.
                    RaisePropertyChanged(nameof(operation));
                }
                else
                {
                    this.SetValue(nameof(operation), value);
                }
            }
        }

        [JsonProperty]
        // DisplayName
        public string DisplayName
        {
            get
            {
                if (IsManaged)
                {
                    return (string)this.GetValue(nameof(DisplayName));
                }
                return _DisplayName;
            }

            set
            {
                if (!IsManaged)
                {
                    _DisplayName = value;
                    RaisePropertyChanged(nameof(DisplayName));
                }
                else
                {
                    this.SetValue(nameof(DisplayName), value);
                }
            }
        }

        /// <summary>
        /// childOperations is a single string rather than a list, and this class does not parse any
        /// structure inside it.
        /// </summary>
        [JsonProperty]
        public string childOperations
        {
            get
            {
                if (IsManaged)
                {
                    return (string)this.GetValue(nameof(childOperations));
                }
                return _childOperations;
            }

            set
            {
                if (!IsManaged)
                {
                    _childOperations = value;
                    RaisePropertyChanged(nameof(childOperations));
                }
                else
                {
                    // The whole string is replaced in Realm storage; no merge with the earlier
                    // value takes place.
                    this.SetValue(nameof(childOperations), value);
                }
            }
        }
        #endregion
    }
}
