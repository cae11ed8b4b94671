/*
 * Realm models for media attachments queued on the device. Each entry keeps the attachment, the
 * ids of its question and its action or finding, and its parent type as a raw int. MediaTypeEnum
 * casts that int to and from the enum. AuditDetailMediaList groups entries under a unique Tag.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class AuditDetailMedia : RealmObject
	{
		[Preserve(AllMembers = true)]
		public AuditDetailAttachments MediaAttachment { get; set; }

		public int MediaQuestionID;
		public int MediaActionFindingID;

		[Preserve(AllMembers = true)]
		public int MediaParentTypeEnumRaw { get; set; }
		public MediaParentType MediaTypeEnum
		{
			// A plain cast, so a stored int with no matching member still converts without error.
			get => (MediaParentType)MediaParentTypeEnumRaw;
			set => MediaParentTypeEnumRaw = (int)value;
		}

		[Preserve]
		public AuditDetailMedia() { }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class AuditDetailMediaList : RealmObject
	{
		[Preserve(AllMembers = true)]
		public IList<AuditDetailMedia> MediaList { get; }

		[PrimaryKey]
		[Preserve(AllMembers = true)]
		public string Tag { get; set; }

		[Preserve]
		public AuditDetailMediaList() { }
	}
}
