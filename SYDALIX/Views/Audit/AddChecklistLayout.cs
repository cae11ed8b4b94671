/*
 * Binds one row of the audit checklist list. When the row's field has no value it shows an add
 * panel; otherwise it shows a change panel with the chosen checklist's icon, name and sequence.
 * The constructor wires the three buttons once, and SetData is called per row to refresh the
 * positions and the panels. Add reports through the completion callback from the base class, while
 * change and remove go through ItemSelected, which the owner must assign before either button is
 * tapped.
 */
using System;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.ActionFindings;
using AlteRix;

namespace SYDALIX.Views.Audit
{
	public class AddChecklistLayout : CheckListViewHolder
	{
		TextView Header;
		LinearLayout AddLayout;
		Button Add,Change,Remove;
		RelativeLayout ChangeLayout;
		/// <summary>
		/// Invoked with the action, the group and child positions and a null payload; if it is left
		/// unassigned, a change or remove tap throws a NullReferenceException.
		/// </summary>
		public Action<BottomItem, int, int, object> ItemSelected;


		public AddChecklistLayout(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition) : base(view, item, completion, groupPosition, childPosition)
		{
			Change = view.FindViewById<Button>(Resource.Id.upload);
			Remove = view.FindViewById<Button>(Resource.Id.remove);
			Header = view.FindViewById<TextView>(Resource.Id.headertext);
			Add = view.FindViewById<Button>(Resource.Id.add);
			ChangeLayout = view.FindViewById<RelativeLayout>(Resource.Id.change_layout);
			AddLayout = view.FindViewById<LinearLayout>(Resource.Id.add_layout);
			Add.Click += Add_Click;
			Change.Click += Change_Click;
			Remove.Click += Remove_Click;
			Add.Text = StringExtensionClass.Localised(DisplayStrings.Common.Add);
			Remove.Text = StringExtensionClass.Localised(DisplayStrings.Common.Remove);
			Header.Text = StringExtensionClass.Localised(DisplayStrings.Common.Add) + StringExtensionClass.Localised(DisplayStrings.CheckList.Title);
			GetResource(view.FindViewById<View>(Resource.Id.cameraicon));
		}
		/// <summary>
		/// Stores the positions first so later taps report this row, then reads the entry at
		/// childPosition from the section's display list. item must be an AuditCreateSectionItem,
		/// and its entry there must be an AuditDataFieldItem.
		/// </summary>
		public void SetData(AuditBaseItem item, int groupPosition, int childPosition)
		{
			this.groupPosition = groupPosition;
			this.childPosition = childPosition;
			var sectionItem = item as AuditCreateSectionItem;
			var DisplayData = sectionItem.SectionDisplayDatasource[childPosition];
			var field = DisplayData as AuditDataFieldItem;
			var viewModel = new ActionFindingDetailTVCellViewModel(field.Field, false);
			AddLayout.Visibility = ((field.Field.Value) == null) ? ViewStates.Visible : ViewStates.Gone;
			ChangeLayout.Visibility = ((field.Field.Value) == null) ? ViewStates.Gone : ViewStates.Visible;
			if (((field.Field.Value) != null))
			{
				var checkList = viewModel.GetCheckListDisplayData();
				AuditIcon.SetImageResource(Resource.Drawable.checklist_icon);
				Title.Text = checkList.DisplayName;
				CheckId.Text = checkList.Sequence;
			}
		}
		void Remove_Click(object sender, EventArgs e)
		{
			ItemSelected(BottomItem.RemoveChecklistItem, groupPosition, childPosition, null);
		}
		void Change_Click(object sender, EventArgs e)
		{
			ItemSelected(BottomItem.SelectedItem, groupPosition, childPosition, null);
		}
		void Add_Click(object sender, EventArgs e)
		{
			completion(groupPosition, childPosition);
		}
	}
}
