/*
 * Defines the text keys and labels used for audit filters and the models that carry filter
 * choices. A section groups a list of filter options, and each option pairs a display name with a
 * numeric code, optional status text, an ordering type and a nested filter model. The section and
 * option types are shaped for Newtonsoft JSON, which skips a null option list and the alias name
 * property.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlteRix
{
	public static class FilterTypes
	{
		//Key for filters
		public const string UnifiedAudit = "UnifiedAudit";
		public const string FilterTypeString = "String";
		public const string FilterTypeFlatList = "flatList";

		//Names
        public static string Finding = "Finding";
		public static string Findings = "Findings";
		public static string NORLANIAFinding = "NORLANIA Finding";
		public static string NORLANIAFindings = "NORLANIA Findings";
		public static string Action = "Action";
		public static string Actions = "Actions";
		public static string BSICAPs = "NORLANIA CAPs";


		public static string ScheduleAudits = "Schedule Audits";
		public static string QuickAudits = "Quick Audits";
        public static string BestPractice = "Best practice";
        public static string NonConformance = "Non-conformance";
        public static string Observation = "Observation";
        public static string OpportunityForImprovement = "Opportunity for improvement";
        public static string Recommendation = "Recommendation";
	}

	public class FiltersSectionList
	{
		public string SectionName { get; set; }
		public string SectionTitle { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public List<FilterOption> Filters { get; set; }

		public int LastUsedOption { get; set; }

		/// <summary>
		/// Returns the Filters list itself, not a copy, so callers that change it change this
		/// section; the result is null when no filters were set.
		/// </summary>
		public List<FilterOption> GetDisplayOption()
		{
			return Filters;
		}
	}

	public class FilterOption
	{

        public string Name { get; set; }
        public int StatusCode { get; set; }
        public string StatusString { get; set; }
		public string OrderType { get; set; }
        public bool IsSelected { get; set; }
        public UnifiedAuditFilterModel Filter { get; set; }
		[JsonIgnore]
		public string OptionName { get => Name; set => Name = value; }
		public string OptionSubText { get; set; }
		public string Icon { get; set; }
		public FilterOption()
		{
		}
		public FilterOption(string name, int statusCode)
		{
			Name = name;
			StatusCode = statusCode;
		}
		public FilterOption(string name, int statusCode, string statusString, bool isSelected, string orderType = "")
		{
			Name = name;
			StatusCode = statusCode;
			StatusString = statusString;
			IsSelected = isSelected;
			OrderType = orderType;
		}
		public FilterOption(string name, int statusCode, string statusString, UnifiedAuditFilterModel filter, string orderType = "")
		{
			Name = name;
			StatusCode = statusCode;
			StatusString = statusString;
			Filter = filter;
			OrderType = orderType;
		}

		/// <summary>
		/// ItemsType is stored in StatusCode; this overload differs from the ones above only by
		/// taking neither a selection flag nor a filter model.
		/// </summary>
		public FilterOption(string name, int ItemsType, string statusString, string orderType = "")
		{
			Name = name;
			StatusCode = ItemsType;
			StatusString = statusString;
			OrderType = orderType;
		}
	}

	public static class Icons
	{
		public const string Save = "Save";
		public const string SaveChangesAndStatus = "SaveChangesAndStatus";
	}

}
