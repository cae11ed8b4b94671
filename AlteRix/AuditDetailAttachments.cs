/*
 * Holds one audit attachment as a Realm object that also maps to JSON. With opt-in serialization,
 * only members marked JsonProperty are read from or written to JSON, so local paths, byte
 * payloads, flags and contact fields stay out of it. A copy constructor builds a separate
 * duplicate, and two read-only aliases expose FileName and ID under other names.
 */
using System;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditDetailAttachments : RealmObject
    {
        /// <summary>
        /// FilePath and DocPath carry no JsonProperty, so they are set only locally and never come
        /// from or go to JSON.
        /// </summary>
        public string FilePath { get; set; }
        public string DocPath { get; set; }
        // Properties
        [JsonProperty]
        public string FileName { get; set; }
        [JsonProperty]
        public string Url { get; set; }

        [JsonProperty]
        public string ThumbnailUrl { get; set; }

        [JsonProperty]
        public string Type { get; set; }
        [JsonProperty]
        public string FileType { get; set; }

        [JsonProperty]
        public string Size { get; set; }

        [JsonProperty]
        public int Count { get; set; }

        [JsonProperty]
        public int ReferencedEntityId { get; set; }

        [JsonProperty]
        public int ID { get; set; }

        [JsonProperty]
        public string Title { get; set; }

        [JsonProperty]
        public string LastUpdated { get; set; }

        [JsonProperty]
        public int QuestionId { get; set; }

        public bool IsFocus { get; set; }

        /// <summary>
        /// The copy constructor gives MediaData and ThumbnailData new arrays but shares the
        /// FileData array with its source.
        /// </summary>
        public byte[] MediaData { get; set; }
        public byte[] ThumbnailData { get; set; }

        public string FileSize { get; set; }

        public byte[] FileData { get; set; }

        public string FileExtension { get; set; }
        public string FileUrl { get; set; }

        public string FileFrom { get; set; }
        public bool IsOffline { get; set; }
        public bool AlreadyAdded { get; set; }
        public bool IsCopiedToAppFolder { get; set; }
        public AuditReferencesResponseModel Detail { get; set; }

        public string DisplayNameAttribute { get; set; }

        public string companyName { get; set; }

        public string companyEmail { get; set; }

        public string contractName { get; set; }

        public string email { get; set; }

        public string percentage { get; set; }

        public bool IsRemoved { get; set; }

        /// <summary>
        /// This getter-only alias of FileName has no setter, so Realm does not store it, and opt-in
        /// JSON leaves it out.
        /// </summary>
        public string Filename => FileName;

        public int Id => ID;

        /// <summary>
        /// Realm needs a parameterless constructor to create instances when reading stored objects.
        /// </summary>
        public AuditDetailAttachments() { }
        
        /// <summary>
        /// The new object is not yet managed by Realm. DisplayNameAttribute, companyName,
        /// companyEmail, contractName, email and percentage are not copied and stay null.
        /// </summary>
        public AuditDetailAttachments(AuditDetailAttachments attachment)
        {
            this.FileName = attachment.FileName;
            this.Url = attachment.Url;
            this.ThumbnailUrl = attachment.ThumbnailUrl;

            this.Type = attachment.Type;
            this.Count = attachment.Count;

            this.ReferencedEntityId = attachment.ReferencedEntityId;

            this.Title = attachment.Title;
            this.LastUpdated = attachment.LastUpdated;
            this.QuestionId = attachment.QuestionId;
            this.ID = attachment.ID;
            this.FilePath = attachment.FilePath;
            this.DocPath = attachment.DocPath;
            this.FileFrom = attachment.FileFrom;
            this.IsCopiedToAppFolder = attachment.IsCopiedToAppFolder;
            this.IsRemoved = attachment.IsRemoved;
            this.IsFocus = attachment.IsFocus;
            this.FileSize = attachment.FileSize;
            // FileData and Detail are assigned by reference, so the copy and its source share the
            // same array and object.
            this.FileData = attachment.FileData;
            this.FileExtension = attachment.FileExtension;
            this.FileUrl = attachment.FileUrl;
            this.Detail = attachment.Detail;
            this.IsOffline = attachment.IsOffline;
            this.Size = attachment.Size;
            this.FileType = attachment.FileType;
            this.AlreadyAdded = attachment.AlreadyAdded;

            // If the source MediaData is null, the copy's MediaData stays null. Otherwise a new
            // array of equal length gets every byte, so a 2048-byte source gives an independent
            // 2048-byte copy.
            if (attachment.MediaData != null) { 
                this.MediaData = new byte[attachment.MediaData.Length];
                Buffer.BlockCopy(attachment.MediaData, 0, this.MediaData, 0, attachment.MediaData.Length);
            }

            if (attachment.ThumbnailData != null) { 
                this.ThumbnailData = new byte[attachment.ThumbnailData.Length];
                Buffer.BlockCopy(attachment.ThumbnailData, 0, this.ThumbnailData, 0, attachment.ThumbnailData.Length);
            }
 
        }

    }
}
