/*
 * Stores one applied filter as a Realm object that Json.NET can fill: an operation, two string
 * values and a list of strings. The scalar properties use a private field while unmanaged. Once a
 * Realm manages the object, they read and write Realm storage keyed by the property name. The list
 * is fetched through GetListValue on first access and then cached.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;
namespace AlteRix
{
    public class UnifiedAuditAppliedFilterModel : RealmObject
    {
        #region - private variables 

        /// <summary>
        /// The getters read these fields only while IsManaged is false.
        /// </summary>
        private string _operation;
        private string _value;

        private string _value2;
        private IList<string> _arrValue;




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
                    return (string)this.GetValue(nameof(operation));
                }
                return _operation;
            }

            set
            {
                if (!IsManaged)
                {
                    _operation = value;
                    RaisePropertyChanged(nameof(operation));
                }
                else
                {
                    this.SetValue(nameof(operation), value);
                }
            }
        }

        [JsonProperty]
        // value
        public string value
        {
            get
            {
                if (IsManaged)
                {
                    // Here value is the property itself, read by name from Realm storage.
                    return (string)this.GetValue(nameof(value));
                }
                return _value;
            }

            set
            {
                if (!IsManaged)
                {
                    // Inside this setter, value is the incoming setter argument and not the
                    // property, so _value gets the new value. nameof(value) still gives the text
                    // value, which matches the property name used as the storage key.
                    _value = value;
                    RaisePropertyChanged(nameof(value));
                }
                else
                {
                    this.SetValue(nameof(value), value);
                }
            }
        }

        [JsonProperty]
        // value2
        public string value2
        {
            get
            {
                if (IsManaged)
                {
                    return (string)this.GetValue(nameof(value2));
                }
                return _value2;
            }

            set
            {
                if (!IsManaged)
                {
                    _value2 = value;
                    RaisePropertyChanged(nameof(value2));
                }
                else
                {
                    this.SetValue(nameof(value2), value);
                }
            }
        }

        /// <summary>
        /// arrValue is get-only, so its entries are changed through the returned list and never by
        /// assigning a new one.
        /// </summary>
        [JsonProperty]
        public IList<string> arrValue
        {
            get
            {
                // The list is looked up once and cached in _arrValue, so every later call returns
                // that same instance.
                if (_arrValue == null)
                    _arrValue = this.GetListValue<string>(nameof(arrValue));
                return _arrValue;
            }
        }
        #endregion
    }
}
