/*
 * Feeds an ExpandableListView with the given categories as groups and their visible questions as
 * children. GetQuestions is the one source for child counts, child views and the header's
 * completion icon: it uses dammyElements when that list has items, otherwise Elements, and keeps
 * only questions with ShowQuestion set. The adapter subscribes to the list view's ChildClick
 * itself, so a child tap calls both callbacks and is marked handled.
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
    /// The questions of a unified audit grouped by category: a header per category (its title and whether all
    /// its questions are answered), its visible questions below. A tap on a question goes to the selection
    /// handler with the category's title and the group and child positions.
    /// </summary>
    public class ExpandableQuestionsListAdapter : BaseExpandableListAdapter
    {
        #region Variable declaration

        private readonly ExpandableListView _listView;
        private readonly Context _context;
        private readonly List<AuditDatafield> _categories;
        private readonly Action<ListAdapterClickEventArgs> _itemClick;
        private readonly Action<string, int, int> _selectedItem;

        #endregion

        public ExpandableQuestionsListAdapter(ExpandableListView listView, Context context, List<AuditDatafield> categories, Action<ListAdapterClickEventArgs> itemClick, Action<string, int, int> selectedItem)
        {
            _listView = listView;
            _context = context;
            // A null list becomes empty, so GroupCount is zero instead of throwing.
            _categories = categories ?? new List<AuditDatafield>();
            _itemClick = itemClick;
            _selectedItem = selectedItem;
            _listView.ChildClick += ListView_ChildClick;
        }

        private List<Element> GetQuestions(int groupPosition)
        {
            var category = _categories[groupPosition];
            // E.g. a dammyElements list with 3 entries wins even when Elements has 10; a null or
            // empty dammyElements falls back to Elements.
            var elements = category.dammyElements != null && category.dammyElements.Count > 0 ? category.dammyElements : category.Elements.ToList();
            // Hidden questions are dropped here, so child positions count visible questions only.
            return elements.Where(element => element.ShowQuestion).ToList();
        }

        public override int GroupCount => _categories.Count;

        public override bool HasStableIds => false;

        public override int GetChildrenCount(int groupPosition)
        {
            return GetQuestions(groupPosition).Count;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // No data objects are exposed; the views read the categories directly.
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
            // Positions serve as ids, which matches HasStableIds being false.
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(Resource.Layout.expandable_category_header, parent, false);
            var category = _categories[groupPosition];
            var questions = GetQuestions(groupPosition);
            view.FindViewById<TextView>(Resource.Id.Catogeryname).Text = category.DisplayTitle;
            // All is true for an empty list, so a category with no visible questions shows as
            // complete.
            view.FindViewById<ImageView>(Resource.Id.AllAnsweredImg).SetImageResource(questions.All(question => question.IsAnswered) ? Resource.Drawable.Complete : Resource.Drawable.incomplete);
            view.FindViewById<ImageView>(Resource.Id.dropDownToggleBtn).SetImageResource(isExpanded ? Resource.Drawable.minus_white : Resource.Drawable.plus_blue);
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(Resource.Layout.expandable_question_item, parent, false);
            var question = GetQuestions(groupPosition)[childPosition];
            view.FindViewById<TextView>(Resource.Id.questionTitle).Text = question.DisplayTitle;
            view.FindViewById<ImageView>(Resource.Id.questionAnswered).SetImageResource(question.IsAnswered ? Resource.Drawable.Complete : Resource.Drawable.incomplete);
            return view;
        }

        private void ListView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            var title = _categories[e.GroupPosition].DisplayTitle;
            // Position carries the group and SubPosition the child within the visible questions.
            _itemClick?.Invoke(new ListAdapterClickEventArgs { View = e.ClickedView, Position = e.GroupPosition, SubPosition = e.ChildPosition });
            _selectedItem?.Invoke(title, e.GroupPosition, e.ChildPosition);
            // Marks the click as consumed by this handler.
            e.Handled = true;
        }
    }
}
