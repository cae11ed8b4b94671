/*
 * Builds an expandable list of audit categories whose rows let the user edit a field's answer or
 * comment and manage its first named attachment. Child rows come from GetFields, which prefers a
 * category's summarydammyElements over its Datafields when that list has entries, so the child
 * count and the row views read the same list. Each edit is written into the field inside
 * RealmManager.Update as it is typed. The text-changed handler is called only once the box loses
 * focus after an edit. Taps on a whole row arrive through the list's ChildClick event, subscribed
 * in the constructor, and go to both the item-click and selected-item handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AlteRix;

namespace SYDALIX.ReusableListAdapter
{
    /// <summary>
    /// The summary of a unified audit grouped by category: a header per category, then its fields, each with
    /// its comment (typed or spoken), its attachment (tap to open) and buttons to attach or remove one.
    /// The handlers get the group and child positions.
    /// </summary>
    public class ExpandableSummaryListAdapter : BaseExpandableListAdapter
    {
        #region Variable declaration

        /// <summary>
        /// The list whose ChildClick event the constructor subscribes to, so row taps reach
        /// ListView_ChildClick rather than listeners on the row views.
        /// </summary>
        private readonly ExpandableListView _listView;
        private readonly Context _context;
        private readonly SummaryViewModel _summaryViewModel;
        /// <summary>
        /// The group source; a null list given to the constructor becomes an empty one, so
        /// GroupCount is 0 instead of throwing.
        /// </summary>
        private readonly List<AuditDatafield> _categories;
        private readonly Action<ListAdapterClickEventArgs> _itemClick;
        /// <summary>
        /// Row handlers receive (groupPosition, childPosition); any of them may be null because
        /// every call site uses ?.Invoke.
        /// </summary>
        private readonly Action<int, int> _deleteClick;
        private readonly Action<AuditDetailAttachments, int, int> _attachmentClick;
        private readonly Action<int, int> _attachClick;
        private readonly Action<int, int> _textChanged;
        private readonly Action<int, int> _micClick;
        private readonly Action<int, int> _selectedItem;

        #endregion

        public ExpandableSummaryListAdapter(ExpandableListView listView, Context context, SummaryViewModel summaryViewModel, List<AuditDatafield> categories,
            Action<ListAdapterClickEventArgs> itemClick, Action<int, int> deleteClick, Action<AuditDetailAttachments, int, int> attachmentClick,
            Action<int, int> attachClick, Action<int, int> textChanged, Action<int, int> micClick, Action<int, int> selectedItem)
        {
            _listView = listView;
            _context = context;
            _summaryViewModel = summaryViewModel;
            _categories = categories ?? new List<AuditDatafield>();
            _itemClick = itemClick;
            _deleteClick = deleteClick;
            _attachmentClick = attachmentClick;
            _attachClick = attachClick;
            _textChanged = textChanged;
            _micClick = micClick;
            _selectedItem = selectedItem;
            _listView.ChildClick += ListView_ChildClick;
        }

        /// <summary>
        /// Returns summarydammyElements when it holds at least one item, otherwise a new list built
        /// from Datafields; for example a category with 3 summarydammyElements and 5 Datafields
        /// shows 3 rows.
        /// </summary>
        private List<AuditDatafield> GetFields(int groupPosition)
        {
            var category = _categories[groupPosition];
            return category.summarydammyElements != null && category.summarydammyElements.Count > 0 ? category.summarydammyElements : category.Datafields.ToList();
        }

        public override int GroupCount => _categories.Count;

        /// <summary>
        /// Ids are plain positions, which change whenever categories or fields move.
        /// </summary>
        public override bool HasStableIds => false;

        public override int GetChildrenCount(int groupPosition)
        {
            return GetFields(groupPosition).Count;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// The header reuses convertView when given. The completion icon comes from
        /// IsAllFiledEntered, and the toggle shows minus while the group is expanded and plus
        /// otherwise.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(Resource.Layout.expandable_category_header, parent, false);
            var category = _categories[groupPosition];
            view.FindViewById<TextView>(Resource.Id.Catogeryname).Text = category.DisplayTitle;
            view.FindViewById<ImageView>(Resource.Id.AllAnsweredImg).SetImageResource(category.IsAllFiledEntered() ? Resource.Drawable.Complete : Resource.Drawable.incomplete);
            view.FindViewById<ImageView>(Resource.Id.dropDownToggleBtn).SetImageResource(isExpanded ? Resource.Drawable.minus_white : Resource.Drawable.plus_blue);
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // A fresh row each time: the handlers below hold this row's positions.
            var view = LayoutInflater.From(_context).Inflate(Resource.Layout.expandable_summary_item, parent, false);
            var field = GetFields(groupPosition)[childPosition];
            // The first attachment with a non-empty FileName is the one this row shows, opens and
            // offers to change. It is null when Attachments is null or no entry has a name.
            var attachment = field.Attachments?.FirstOrDefault(item => !string.IsNullOrEmpty(item.FileName));

            var title = view.FindViewById<TextView>(Resource.Id.summaryTitle);
            var comment = view.FindViewById<EditText>(Resource.Id.summaryValue);
            var mic = view.FindViewById<ImageButton>(Resource.Id.summaryMic);
            var attachmentName = view.FindViewById<TextView>(Resource.Id.summaryAttachmentName);
            var attach = view.FindViewById<Button>(Resource.Id.summaryAttach);
            var delete = view.FindViewById<ImageButton>(Resource.Id.summaryDelete);

            // FieldLabel wins; DisplayTitle is used only when FieldLabel is null or empty.
            title.Text = string.IsNullOrEmpty(field.FieldLabel) ? field.DisplayTitle : field.FieldLabel;
            // A text field's answer is its value (as the summary widget keeps it), any other field's its comment.
            bool isText = field.FieldType == "Free Text" || field.FieldType == "DataFieldString";
            comment.Text = isText ? field.Value?.ValueStr : field.Comments;
            // Editable only when IsEditable and not ReadOnly; the mic button's visibility follows
            // this value.
            comment.Enabled = field.IsEditable && !field.ReadOnly;
            // The attach button shows only for fields with ShowAttachments that are not ReadOnly.
            // Its text switches to Change once a named attachment exists.
            attach.Visibility = field.ShowAttachments && !field.ReadOnly ? ViewStates.Visible : ViewStates.Gone;
            attach.Text = attachment == null ? DisplayStrings.Attachments.Attach.Localised() : DisplayStrings.UnifiedAudit.Change.Localised();
            attachmentName.Visibility = attachment == null ? ViewStates.Gone : ViewStates.Visible;
            // DisplayNameAttribute is preferred and FileName is the fallback; with no attachment
            // the text is null but the view is already Gone.
            attachmentName.Text = attachment?.DisplayNameAttribute ?? attachment?.FileName;
            // Remove is offered only when there is an attachment and the field is writable.
            delete.Visibility = attachment != null && !field.ReadOnly ? ViewStates.Visible : ViewStates.Gone;
            mic.Visibility = comment.Enabled ? ViewStates.Visible : ViewStates.Gone;

            // Kept as typed (as the summary widget keeps it); the list is told when the field loses focus.
            bool changed = false;
            // Returns early when the box already equals the stored value, so changed is set and
            // Realm is written only for a real difference.
            comment.TextChanged += (sender, e) =>
            {
                if (comment.Text == (isText ? field.Value?.ValueStr : field.Comments))
                {
                    return;
                }
                changed = true;
                RealmManager.Update(() =>
                {
                    if (!isText)
                    {
                        field.Comments = comment.Text;
                        return;
                    }
                    // A text field with no Value gets a new AuditDatafieldValues built from the
                    // text before ValueStr is set.
                    field.Value = field.Value ?? new AuditDatafieldValues(comment.Text);
                    field.Value.ValueStr = comment.Text;
                    // Answered when the trimmed text is non-empty or the field is optional. For
                    // example, a mandatory field holding "  " becomes unanswered, while an
                    // optional field holding "" stays answered.
                    field.IsAnswered = comment.Text.Trim().Length > 0 || !field.IsMandatory;
                });
            };
            comment.FocusChange += (sender, e) =>
            {
                // changed is reset after notifying, so a later blur without new typing does not
                // call the handler again.
                if (!e.HasFocus && changed)
                {
                    changed = false;
                    _textChanged?.Invoke(groupPosition, childPosition);
                }
            };
            mic.Click += (sender, e) => _micClick?.Invoke(groupPosition, childPosition);
            attach.Click += (sender, e) => _attachClick?.Invoke(groupPosition, childPosition);
            delete.Click += (sender, e) => _deleteClick?.Invoke(groupPosition, childPosition);
            // Passes the attachment found when this row was built, not one looked up at tap time.
            attachmentName.Click += (sender, e) => _attachmentClick?.Invoke(attachment, groupPosition, childPosition);
            return view;
        }

        private void ListView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // Position carries the group and SubPosition the child; the item-click handler runs
            // before the selected-item handler.
            _itemClick?.Invoke(new ListAdapterClickEventArgs { View = e.ClickedView, Position = e.GroupPosition, SubPosition = e.ChildPosition });
            _selectedItem?.Invoke(e.GroupPosition, e.ChildPosition);
            // Marks the click as consumed by this handler.
            e.Handled = true;
        }
    }
}
