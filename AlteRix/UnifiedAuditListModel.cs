/*
 * Represents one row of a unified audit list as a Realm object that Json.NET can populate, and
 * also exposes it as a UnifiedRecordListModel. A row carries an id, a title and five generic
 * display fields. It also holds dates and state as strings, flags for certification rejection,
 * overdue and loading, a downloading status and a link to a RecordLastUpdatedModel. Every stored
 * property uses a private field while unmanaged and Realm GetValue and SetValue keyed by the
 * property name once managed. Two computed properties at the end report the record type and a
 * fixed internal type.
 */
using System;

using Realms;
using Newtonsoft.Json;


namespace AlteRix
{
    /// <summary>
    /// UnifiedRecordListModel comes after the base class, so by C# rules it is an interface. The
    /// class itself adds two computed members, GetRecordType and RecordInternalType, that are built
    /// from data rather than stored.
    /// </summary>
    public class UnifiedAuditListModel : RealmObject, UnifiedRecordListModel
    {


        #region - Private variables

        /// <summary>
        /// Backing fields are read and written only while IsManaged is false; once the object is
        /// managed, the properties no longer read them.
        /// </summary>
        private string _Id;

        private String _Title;

        private String _Field1;

        private String _Field2;

        private String _Field3;

        private String _Field4;

        private String _Field5;

        private Boolean _IsCertificationRejected;

        /// <summary>
        /// Both dates are held as strings, so any parsing, format or time-zone handling happens
        /// outside this class, and comparing two of them compares text.
        /// </summary>
        private String _LastUpdatedDate;

        private String _DueDate;

        private String _State;

        private String _SuperStatus;

        private String _ImgClassKey;

        private String _DetailURL;
        private String _RecordTypeKey;




        private Boolean _IsOverDue;
        private Boolean _IsLoading;

        /// <summary>
        /// Holds the unmanaged value of DowunloadingStatus; the field name follows the property's
        /// spelling.
        /// </summary>
        private String _DowunloadingStatus;

        /// <summary>
        /// Unmanaged reference to a related RecordLastUpdatedModel; it may be null until one is
        /// assigned.
        /// </summary>
        private RecordLastUpdatedModel _DetailLastUpdated;

        #endregion

        #region - Getters and Setters

        [JsonProperty]
        // Id
        public string Id
        {
            get
            {
                if (IsManaged)
                {
                    // The cast expects the stored value to be a string. nameof(Id) keeps the
                    // storage key equal to the property name, so renaming the property changes
                    // which stored value is read.
                    return (string)this.GetValue(nameof(Id));
                }
                return _Id;
            }

            set
            {
                if (!IsManaged)
                {
                    _Id = value;
                    // Only the unmanaged branch raises PropertyChanged explicitly, and it does so
                    // after the field is set so listeners see the new value.
                    RaisePropertyChanged(nameof(Id));
                }
                else
                {
                    this.SetValue(nameof(Id), value);
                }
            }
        }
        [JsonProperty]
        // Title
        public String Title
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(Title));
                }
                return _Title;
            }

            set
            {
                if (!IsManaged)
                {
                    _Title = value;
                    RaisePropertyChanged(nameof(Title));
                }
                else
                {
                    this.SetValue(nameof(Title), value);
                }
            }
        }

        /// <summary>
        /// Field1 through Field5 are generic text slots with identical accessors, and this class
        /// gives them no meaning beyond storing and serializing them.
        /// </summary>
        [JsonProperty]
        public String Field1
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(Field1));
                }
                return _Field1;
            }

            set
            {
                if (!IsManaged)
                {
                    _Field1 = value;
                    RaisePropertyChanged(nameof(Field1));
                }
                else
                {
                    this.SetValue(nameof(Field1), value);
                } 
            }
        }

        [JsonProperty]
        public String Field2
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(Field2));
                }
                return _Field2;
            }

            set
            {
                if (!IsManaged)
                {
                    _Field2 = value;
                    RaisePropertyChanged(nameof(Field2));
                }
                else
                {
                    this.SetValue(nameof(Field2), value);
                }
            }
        }

        [JsonProperty]
        public String Field3
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(Field3));
                }
                return _Field3;
            }

            set
            {
                if (!IsManaged)
                {
                    _Field3 = value;
                    RaisePropertyChanged(nameof(Field3));
                }
                else
                {
                    this.SetValue(nameof(Field3), value);
                }
            }
        }

        [JsonProperty]
        public String Field4
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(Field4));
                }
                return _Field4;
            }

            set
            {
                if (!IsManaged)
                {
                    _Field4 = value;
                    RaisePropertyChanged(nameof(Field4));
                }
                else
                {
                    this.SetValue(nameof(Field4), value);
                }
            }
        }
        [JsonProperty]
        public String Field5
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(Field5));
                }
                return _Field5;
            }

            set
            {
                if (!IsManaged)
                {
                    _Field5 = value;
                    RaisePropertyChanged(nameof(Field5));
                }
                else
                {
                    this.SetValue(nameof(Field5), value);
                }
            }
        }

        [JsonProperty]
        public bool IsCertificationRejected
        {
            get
            {
                if (IsManaged)
                {
                    // The cast unboxes the stored value into a non-nullable bool; while unmanaged,
                    // the property starts as false, the default of its field.
                    return (bool)this.GetValue(nameof(IsCertificationRejected));
                }
                return _IsCertificationRejected;
            }

            set
            {
                if (!IsManaged)
                {
                    _IsCertificationRejected = value;
                    // Raised after the field changes, only on the unmanaged path, matching the
                    // other setters.
                    RaisePropertyChanged(nameof(IsCertificationRejected));
                }
                else
                {
                    this.SetValue(nameof(IsCertificationRejected), value);
                }
            }
        }

        [JsonProperty]
        public string LastUpdatedDate
        {
            get
            {
                if (IsManaged)
                {
                    return (string)this.GetValue(nameof(LastUpdatedDate));
                }
                return _LastUpdatedDate;
            }

            set
            {
                if (!IsManaged)
                {
                    _LastUpdatedDate = value;
                    // Stored exactly as given; no format check is made on the string.
                    RaisePropertyChanged(nameof(LastUpdatedDate));
                }
                else
                {
                    this.SetValue(nameof(LastUpdatedDate), value);
                }
            }
        }

        [JsonProperty]
        public string DueDate
        {
            get
            {
                if (IsManaged)
                {
                    return (string)this.GetValue(nameof(DueDate));
                }
                return _DueDate;
            }

            set
            {
                if (!IsManaged)
                {
                    _DueDate = value;
                    RaisePropertyChanged(nameof(DueDate));
                }
                else
                {
                    this.SetValue(nameof(DueDate), value);
                }
            }
        }


        /// <summary>
        /// State and SuperStatus are separate free strings; nothing here ties one to the other or
        /// limits the values they may hold.
        /// </summary>
        [JsonProperty]
        public String State
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(State));
                }
                return _State;
            }

            set
            {
                if (!IsManaged)
                {
                    _State = value;
                    RaisePropertyChanged(nameof(State));
                }
                else
                {
                    this.SetValue(nameof(State), value);
                }
            }
        }

        [JsonProperty]
        public string SuperStatus
        {
            get
            {
                if (IsManaged)
                {
                    return (string)this.GetValue(nameof(SuperStatus));
                }
                return _SuperStatus;
            }

            set
            {
                if (!IsManaged)
                {
                    _SuperStatus = value;
                    RaisePropertyChanged(nameof(SuperStatus));
                }
                else
                {
                    this.SetValue(nameof(SuperStatus), value);
                }
            }
        }

        /// <summary>
        /// ImgClassKey is an opaque key string, stored and returned unchanged.
        /// </summary>
        [JsonProperty]
        public String ImgClassKey
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(ImgClassKey));
                }
                return _ImgClassKey;
            }

            set
            {
                if (!IsManaged)
                {
                    _ImgClassKey = value;
                    RaisePropertyChanged(nameof(ImgClassKey));
                }
                else
                {
                    this.SetValue(nameof(ImgClassKey), value);
                }
            }
        }

        /// <summary>
        /// DetailURL is kept as a plain string; nothing here checks that it is well formed or
        /// reachable.
        /// </summary>
        [JsonProperty]
        public String DetailURL
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(DetailURL));
                }
                return _DetailURL;
            }

            set
            {
                if (!IsManaged)
                {
                    _DetailURL = value;
                    RaisePropertyChanged(nameof(DetailURL));
                }
                else
                {
                    this.SetValue(nameof(DetailURL), value);
                }
            }
        }

        /// <summary>
        /// GetRecordType returns RecordTypeKey directly, so changing this property also changes
        /// what GetRecordType reports.
        /// </summary>
        [JsonProperty]
        public String RecordTypeKey
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(RecordTypeKey));
                }
                return _RecordTypeKey;
            }

            set
            {
                if (!IsManaged)
                {
                    _RecordTypeKey = value;
                    RaisePropertyChanged(nameof(RecordTypeKey));
                }
                else
                {
                    this.SetValue(nameof(RecordTypeKey), value);
                }
            }
        }

        /// <summary>
        /// IsOverDue is a stored flag taken from the data; this class does not compute it from
        /// DueDate.
        /// </summary>
        [JsonProperty]
        public bool IsOverDue
        {
            get
            {
                if (IsManaged)
                {
                    return (bool)this.GetValue(nameof(IsOverDue));
                }
                return _IsOverDue;
            }

            set
            {
                if (!IsManaged)
                {
                    _IsOverDue = value;
                    RaisePropertyChanged(nameof(IsOverDue));
                }
                else
                {
                    this.SetValue(nameof(IsOverDue), value);
                }
            }
        }

        /// <summary>
        /// IsLoading has [JsonProperty] and the same Realm storage as the data fields, so it is
        /// persisted and serialized just like them.
        /// </summary>
        [JsonProperty]
        public Boolean IsLoading
        {
            get
            {
                if (IsManaged)
                {
                    return (Boolean)this.GetValue(nameof(IsLoading));
                }
                return _IsLoading;
            }

            set
            {
                if (!IsManaged)
                {
                    _IsLoading = value;
                    RaisePropertyChanged(nameof(IsLoading));
                }
                else
                {
                    this.SetValue(nameof(IsLoading), value);
                }
            }
        }



        #endregion

        #region - Download Record Details
        /// <summary>
        /// By default [JsonProperty] uses the property name for the JSON key, and nameof uses it
        /// for the storage key. Renaming DowunloadingStatus therefore changes both names.
        /// </summary>
        [JsonProperty]
        public String DowunloadingStatus
        {
            get
            {
                if (IsManaged)
                {
                    return (String)this.GetValue(nameof(DowunloadingStatus));
                }
                return _DowunloadingStatus;
            }

            set
            {
                if (!IsManaged)
                {
                    _DowunloadingStatus = value;
                    RaisePropertyChanged(nameof(DowunloadingStatus));
                }
                else
                {
                    this.SetValue(nameof(DowunloadingStatus), value);
                }
            }
        }


        /// <summary>
        /// DetailLastUpdated uses the same managed/unmanaged switch as the other properties but has
        /// no [JsonProperty] attribute.
        /// </summary>
        public RecordLastUpdatedModel DetailLastUpdated
        {
            get
            {
                if (IsManaged)
                {
                    // When managed, this returns the related object read from Realm, which is null
                    // when no object is linked.
                    return (RecordLastUpdatedModel)this.GetValue(nameof(DetailLastUpdated));
                }
                return _DetailLastUpdated;
            }

            set
            {
                if (!IsManaged)
                {
                    _DetailLastUpdated = value;
                    // Raised after the reference changes, only while unmanaged.
                    RaisePropertyChanged(nameof(DetailLastUpdated));
                }
                else
                {
                    this.SetValue(nameof(DetailLastUpdated), value);
                }
            }
        }


        #endregion

        #region - Getter Properties

        /// <summary>
        /// Computed on every read from RecordTypeKey, so it follows whichever storage RecordTypeKey
        /// currently uses and needs no field of its own.
        /// </summary>
        public string GetRecordType
        {
            get
            {
                return RecordTypeKey;
            }
        }

        /// <summary>
        /// Every instance returns the fixed text "UnifiedAudit", whatever its stored data. Code
        /// that compares against this value must use exactly the same text.
        /// </summary>
        public string RecordInternalType
        {
            get
            {
                return "UnifiedAudit";
            }
        }


        #endregion
    }
}
