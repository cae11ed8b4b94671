/*
 * Builds four localised audit sort labels, each pairing a field (due date or title) with a
 * direction word in parentheses.
 */
namespace AlteRix
{
	public class AuditSortString
	{
		public AuditSortString()
		{
		}

		/// <summary>
		/// These strings are built once, when the class's static fields are initialised, so later
		/// results from Localised never change them.
		/// </summary>
		public static string DueDateAscending    = StringExtensionClass.Localised(DisplayStrings.Audit.DueDate) + " (" + StringExtensionClass.Localised(DisplayStrings.Audit.Ascending) + ")";
		public static string DueDateDecending    = StringExtensionClass.Localised(DisplayStrings.Audit.DueDate) + " (" + StringExtensionClass.Localised(DisplayStrings.Audit.Decending) + ")";
		public static string TitleAscending    = StringExtensionClass.Localised(DisplayStrings.Audit.Title) + " (" + StringExtensionClass.Localised(DisplayStrings.Audit.Ascending) + ")";
		public static string TitleDecending    = StringExtensionClass.Localised(DisplayStrings.Audit.Title) + " (" + StringExtensionClass.Localised(DisplayStrings.Audit.Decending) + ")";

	}
}
