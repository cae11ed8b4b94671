/*
 * Represents one audit form section as a list item that holds its visible questions and reports
 * how many rows it shows. A caller builds it from a section model, then calls
 * CreateLinearDatasource to fill SectionDatasource with one AuditDataFieldItem per non-hidden
 * field. RowCount and SectionDisplayDatasource filter that list again on every read, using the
 * collapse state and the search flag. The section name decides which section-kind flag is set and
 * where grid editability comes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
	public class AuditCreateSectionItem: AuditBaseItem
	{
		private bool _IsCollapsed;

		public AuditCreateSectionHeaderCellViewModel ViewModel;

		public bool IsSearchActive;

		public override AuditItemType Type => AuditItemType.Section;

		/// <summary>
		/// Search mode takes priority over collapsing: while IsSearchActive is true, the filtered
		/// rows are counted even if the section is collapsed. Otherwise a collapsed section reports
		/// 0 rows.
		/// </summary>
		public override int RowCount
		{
			get
			{
				if (IsSearchActive && SectionDatasource != null)
				{
					return SectionDisplayDatasource.Count;
				}
				else if (IsCollapsed)
				{
					return 0;
				}
				else if (SectionDatasource != null)
				{
					return SectionDisplayDatasource.Count;
				}
				return 0;
			}
		}


		public override bool IsCollapsed
		{
			get => _IsCollapsed;
			set => _IsCollapsed = value;
		}

		/// <summary>
		/// Builds a new list on each read. During search, a question is kept only if it is involved
		/// in the search; otherwise it is kept only if it is not collapsed. Subsections are always
		/// kept, and items of any other type are dropped. Example: three questions, one of them
		/// collapsed, with no search active, give 2 rows.
		/// </summary>
		public List<AuditBaseItem> SectionDisplayDatasource 
		{
			get 
			{
				return SectionDatasource.Where(item => {
					if (item.Type == AuditItemType.Question)
					{
						if (IsSearchActive)
						{
							return (item as AuditDataFieldItem).IsInvolvedInSearch;
						}
						else
							return !(item as AuditDataFieldItem).IsCollapsed;
					}
					else
						return item.Type == AuditItemType.Subsection;
				}).ToList();
			}
		}

		public bool IsSectionAnswered
		{
			get
			{
				return SectionDisplayDatasource.Any(item => {
					if (item.Type == AuditItemType.Question)
					{
						return false;
					}
					else
						return false;
				});
			}
		}
		private bool isReferenceSection = false;
		private bool isPhotosSection = false;
		private bool isAssociatedActions = false;
		private bool isAssociatedRecords = false;
		private bool isReviewSection = false;
		private bool isCorrectiveActionPlanHistory = false;
		public bool isCorrectiveActionEnableCreateOption = false;
		public bool isGridEditable = false;

		/// <summary>
		/// Only CreateLinearDatasource fills this list, and it never clears it, so calling it again
		/// appends a second copy of each field.
		/// </summary>
		public List<AuditBaseItem> SectionDatasource = new List<AuditBaseItem>();

		public AuditCreateSectionItem(DetailSectionModel section, bool isSubsection)
		{
			ViewModel = new AuditCreateSectionHeaderCellViewModel(section, false);
            // New sections start collapsed, so RowCount stays 0 until the section is expanded or a
            // search is active.
            _IsCollapsed = true;
		}

		public void CreateLinearDatasource(DetailSectionModel section)
		{
			AddSectionItems(section);
		}

		private void AddSectionItems(DetailSectionModel section)
		{
			// Names are compared exactly and case-sensitively, and at most one kind flag is set
			// for a section. Grid editability is read from the first field only.
			if (section.Name == "Photos")
			{
				isPhotosSection = true;
				try
				{
					this.isGridEditable = section.Fields.Count > 0 && section.Fields[0].IsGridEditable;
				}
				catch (Exception e)
				{
				}
			}
			else if (section.Name == "References")
            {
				isReferenceSection = true;
                try
                {
					this.isGridEditable = section.Fields.Count > 0 && section.Fields[0].IsGridEditable;
				}
				catch(Exception e)
                {

                }
            }
			else if (section.Name == "Actions")
            {
				isAssociatedActions = true;
				try
				{
					this.isGridEditable = section.Fields.Count > 0 && section.Fields[0].IsGridEditable;
				}
				catch (Exception e)
				{

				}
			}
			else if (section.Name == "AssociatedRecords")
			{
				isAssociatedRecords = true;
			}
			else if (section.Name == "CorrectiveActionPlanHistory")
			{
				isCorrectiveActionPlanHistory = true;
				isCorrectiveActionEnableCreateOption = CheckCorrectionActionHadCreate(section);
				try
				{
					this.isGridEditable = section.Fields[0].IsGridEditable;
				}
				catch (Exception e)
				{

				}
			}
			else if (section.Name == "Reviews")
			{
				isReviewSection = true;
			}
			// Fields keep their model order whatever the section kind, and hidden fields are
			// skipped, so they never become rows.
			foreach (DetailFieldsModel question in section.Fields)
			{
				if (question.IsHidden)
				{
					continue;
				}

				var item = new AuditDataFieldItem(section, question);
				SectionDatasource.Add(item);
			}
		}
		public bool IsPhotoSection()
        {
			return isPhotosSection;
        }
		public bool IsReferenceSection()
		{
			return isReferenceSection;
		}
		public bool IsAssociatedRecordSection()
		{
			return isAssociatedRecords;
		}
		public bool IsAssociatedActionSection()
		{
			return isAssociatedActions;
		}
		public bool IsCorrectiveActionPlanHistory()
		{
			return isCorrectiveActionPlanHistory;
		}
		public bool IsReviewSection()
        {
			return isReviewSection;
        }

		public bool IsGridEditable()
        {
			return isGridEditable;
        }
		/// <summary>
		/// Returns true only when the first field's first grid action has the identifier "Create".
		/// No fields, or null or empty grid actions, give false.
		/// </summary>
		private bool CheckCorrectionActionHadCreate(DetailSectionModel section)
        {
			if (section.Fields.Count <= 0 ||
				section.Fields[0].GridActions == null ||
				section.Fields[0].GridActions.Count <= 0)
			{
				return false;
			}
			else
			{
				if (section.Fields[0].GridActions[0].Identifier == "Create")
                {
					return true;
                }
				return false;
			}
        }




	}
}
