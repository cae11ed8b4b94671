/*
 * Realm-persisted record for one reference entry, holding its file metadata, status fields, and
 * people, location and system lists. Scalar properties with public setters are stored as Realm
 * columns. The getter-only IList properties are Realm-managed lists, filled by adding to them
 * rather than by assignment.
 */
using Realms;
using System;
using System.Collections.Generic;

namespace AlteRix
{
    public class AuditReferencesResponseModel : RealmObject
    {
        public string FileType { get; set; }
        public string? FileSize { get; set; }
        public string FileName { get; set; }
        public int Id { get; set; }
        public int? RecordId { get; set; }
        public string? Title { get; set; }
        public string? ReferenceType { get; set; }
        public string Url { get; set; }
        public string? ThumbnailURL { get; set; }
        public bool IsVideo { get; set; }
        public string Type { get; set; }
        public IList<string>? ManagementSystems { get; }
        public IList<string> Locations { get; }
        public string? DueDate { get; set; }
        public string? Status { get; set; }
        public string? SuperStatus { get; set; }
        public IList<string> Peoples { get; }
        public string? ImageClassName { get; set; }
        public bool CanView { get; set; }
    }
}
