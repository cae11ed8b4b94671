/*
 * Represents one update item that Json.NET fills through its opt-in [JsonProperty] members and
 * Realm stores. It also exposes display properties drawn from the first LocalizedContent entry.
 * Those properties read index 0 only, so any other cultures in the list never reach them, and
 * their setters discard whatever is assigned.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;
using SQLite;

namespace AlteRix
{
    [Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
	public class UpdatesModel : RealmObject, HomeUpdatesModel
    {

        [JsonProperty] public int Id { get; set; }

        [JsonProperty] public int OriginalId { get; set; }

        [JsonProperty] public string DefaultCultureCode { get; set; }

        [JsonProperty] public string CTAButton { get; set; }
        [JsonProperty] public string EffectiveFrom { get; set; }

        [JsonProperty] public string EffectiveTo { get; set; }

        [JsonProperty] public string ExpirationDate { get; set; }

        [JsonProperty] public bool Operational { get; set; }

        [JsonProperty] public bool NORLANIAPost { get; set; }

        [JsonProperty] public string LastUpdated { get; set; }

        /// <summary>
        /// These lists are getter-only, as Realm requires for list properties, so Json.NET adds
        /// parsed items into the existing list instead of assigning a new one.
        /// </summary>
        [JsonProperty] public IList<LocalizedContentModel> LocalizedContent { get; }

        [JsonProperty] public IList<string> Platforms { get; }

        [JsonProperty] public IList<string> Applications { get; }

        [JsonProperty] public IList<int> DundasCountriesIds { get; }

        [JsonProperty] public IList<MsCategoriesModel> MsCategories { get; }

        [JsonProperty] public float Score { get; set; }

        [JsonProperty] public bool AlreadyRead { get; set; }

        public string ImageText
        {
            get
            {
                // Indexing an empty list throws, so an update without localized content yields
                // null here instead of failing.
                try { return LocalizedContent[0].Title; } catch (Exception) { return null; }
            }
            set { }
        }

        public string ImageDetailText
        {
            get
            {
                try { return LocalizedContent[0].Body; } catch (Exception) { return null; }
            }
            set { }
        }

        public string Thumbnail
        {
            get
            {
                // Any exception from the index or from GetImageUrl is caught and turned into null.
                try { return LocalizedContent[0].Thumbnail.GetImageUrl(); } catch (Exception) { return null; }
            }
            set { }
        }
        public string FullImage
        {
            get
            {
                try { return LocalizedContent[0].FullImage.GetImageUrl(); } catch (Exception) { return null; }
            }
            set { }
        }
        /// <summary>
        /// Without JsonProperty, deserialization leaves VideoUrl, ExternalLink and IsInternal at
        /// their defaults.
        /// </summary>
        public string VideoUrl { get; set; }
        public string ExternalLink { get; set; }

        public bool IsRead
        {
            // Alias of AlreadyRead, so setting IsRead also changes the serialized flag.
            get => AlreadyRead; set => AlreadyRead = value;
        }

        public bool IsInternal { get; set; }
    }
}
