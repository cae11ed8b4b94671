/*
 * Realm models for actions and findings queued on the device until they are uploaded. Each
 * ActionFinding keeps its detail model and stores its record type as a raw int. RecordTypeEnum
 * casts that int to and from the enum. ActionFindingList holds all queued items for one audit.
 */
using Realms;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlteRix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ActionFinding : RealmObject
	{
		[Preserve(AllMembers = true)]
		public AuditDetailActionFinding DetailActionFinding { get; set; }

		[Preserve(AllMembers = true)]
		public int RecordTypeEnumRaw { get; set; }
		public ActionFindingType RecordTypeEnum
		{
			get => (ActionFindingType)RecordTypeEnumRaw;
			set => RecordTypeEnumRaw = (int)value;
		}

		[Preserve]
		public ActionFinding() { }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class ActionFindingList : RealmObject
	{
		[Preserve(AllMembers = true)]
		public IList<ActionFinding> ActionFindings { get; }

		/// <summary>
		/// Primary key built from a prefix plus the audit's database tag, so each audit has at most
		/// one list.
		/// </summary>
		[PrimaryKey]
		[Preserve(AllMembers = true)]
		public string Tag { get; set; }

		[Preserve]
		public ActionFindingList() { }
	}
}
