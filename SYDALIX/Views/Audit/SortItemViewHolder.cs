/*
 * Binds one row of a sort or filter option list, with SetData overloads for each kind of model a
 * row can show. These are filter cells with a sort-direction icon, radio-style single choices,
 * plain FilterOptions in a bottom sheet, and flat option models whose selection is synced with a
 * saved filter in the Realm database. Each overload sets the visibility of the checkbox, radio
 * button and icon itself, because holders are reused across lists. Taps on the row, the checkbox
 * or the radio button all report the current position through the same listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using SYDALIX.Utility;
using AlteRix;
using Realms;

namespace SYDALIX.Views.Audit
{
    public class SortItemViewHolder : BaseViewHolder
    {
        protected TextView Title;
        protected CheckBox CheckBox;
        protected RadioButton RadioButton;
        protected ImageView ImageView;
        View Underline;
        protected RelativeLayout bottomsheetrow;

        Action<bool> EnableDone;

        public SortItemViewHolder(View itemView, Action<ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            GetResource(itemView);
            itemView.Click += (s, e) =>
            {
                // AdapterPosition is -1 when the holder has no current position, such as during
                // removal; row taps in that state are dropped.
                if (AdapterPosition != -1)
                {
                    clickListener(new ReusableListAdapter.ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
                }
            };
            CheckBox.Click += (sender, e) =>
            {
                clickListener(new ReusableListAdapter.ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            };
            RadioButton.Click += (sender, e) =>
            {
                clickListener(new ReusableListAdapter.ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            };
        }

        /// <summary>
        /// Constructor for grouped lists: it looks up the same views but wires no click handlers.
        /// </summary>
        public SortItemViewHolder(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition)
            : base(view, item, completion, groupPosition, childPosition)
        {
            GetResource(view);
        }

        protected void GetResource(View itemView)
        {
            CheckBox = itemView.FindViewById<CheckBox>(Resource.Id.CheckBox);
            Title = itemView.FindViewById<TextView>(Resource.Id.Title);
            RadioButton = itemView.FindViewById<RadioButton>(Resource.Id.rdoBtnSelect);
            ImageView = itemView.FindViewById<ImageView>(Resource.Id.filterSortingIcon);
            bottomsheetrow = itemView.FindViewById<RelativeLayout>(Resource.Id.bottomsheetrow);
            Underline = itemView.FindViewById<View>(Resource.Id.underLine);
        }

        /// <summary>
        /// When called with two arguments, C# picks this overload over the one taking
        /// SelectedFilters, because it prefers a candidate that needs no defaulted parameter.
        /// </summary>
        public void SetData(FilterCellViewModel viewModel, bool canSelectMultiple)
        {
            Title.Text = viewModel.Title;

            CheckBox.Visibility = canSelectMultiple ? ViewStates.Visible : ViewStates.Gone;

            // The sort icon shows only for the checked option. Its image is ascending when
            // OrderType is exactly "Asc" and descending for any other value, including null.
            ImageView.Visibility = viewModel.IsChecked ? ViewStates.Visible : ViewStates.Gone;

            if (viewModel.filterOptions.OrderType == "Asc")
            {
                ImageView.SetImageResource(Resource.Drawable.sortAscending);
            }
            else
            {
                ImageView.SetImageResource(Resource.Drawable.sortDescending);
            }

            CheckBox.Checked = viewModel.IsChecked;

            Title.SetTextColor(viewModel.IsChecked ? Helper.GetColor(ItemView.Context, Resource.Color.primary) : Helper.GetColor(ItemView.Context, Resource.Color.text));
        }

        /// <summary>
        /// Single-choice layout: only the radio button and the title show, but the hidden checkbox
        /// is still set so that both controls agree with IsChecked.
        /// </summary>
        public void SetData(FilterCellViewModel viewModel, Action<bool> enableDone = null)
        {
            enableDone?.Invoke(false);

            Title.Text = viewModel.Title;
            CheckBox.Visibility = ViewStates.Gone;
            RadioButton.Visibility = ViewStates.Visible;
            ImageView.Visibility = ViewStates.Gone;

            RadioButton.Checked = viewModel.IsChecked;
            CheckBox.Checked = viewModel.IsChecked;

            Title.SetTextColor(viewModel.IsChecked ? Helper.GetColor(ItemView.Context, Resource.Color.primary) : Helper.GetColor(ItemView.Context, Resource.Color.text));
        }

        public void SetData(FilterCellViewModel viewModel, bool canSelectMultiple, List<FilterOption> SelectedFilters = null)
        {
            // Selection here comes from the first entry in SelectedFilters rather than from
            // IsChecked, and only that entry's Name is compared.
            bool isSelect = false;
            var aud = SelectedFilters != null && SelectedFilters.Count > 0 ? SelectedFilters[0].Name : null;
            Title.Text = viewModel.Title.TrimStart();
            // The comparison uses the untrimmed title while the display uses the trimmed one, so a
            // Name of "Date" does not match a title of "  Date".
            if (aud != null && aud == viewModel.Title)
            {
                isSelect = true;
            }
            else
            {
                isSelect = false;
            }
            CheckBox.Visibility = canSelectMultiple ? ViewStates.Visible : ViewStates.Gone;

            ImageView.Visibility = isSelect ? ViewStates.Visible : ViewStates.Gone;

            if (viewModel.filterOptions.OrderType == "Asc")
            {
                ImageView.SetImageResource(Resource.Drawable.sortAscending);
            }
            else
            {
                ImageView.SetImageResource(Resource.Drawable.sortDescending);
            }

            // The checkbox still follows IsChecked, which can differ from the highlight computed
            // above.
            CheckBox.Checked = viewModel.IsChecked;

            Title.SetTextColor(isSelect ? Helper.GetColor(ItemView.Context, Resource.Color.primary) : Helper.GetColor(ItemView.Context, Resource.Color.text));
        }

        public void SetData(FilterOption AuditOptions, bool canSelectMultiple, Action<bool> enableDone = null)
        {
            enableDone?.Invoke(false);
            // The callback is stored only when one is supplied, so a later call without one leaves
            // the earlier callback in place.
            if (enableDone is object)
            {
                EnableDone = enableDone;
            }

            // Bottom-sheet styling: the row fills the width, gets 20 pixels of padding at the top
            // and bottom, and loses its underline.
            bottomsheetrow.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            bottomsheetrow.SetPadding(0, 20, 0, 20);
            Underline.Visibility = ViewStates.Gone;

            Title.Text = AuditOptions.Name;
            // Multi-select hides the radio button; this overload leaves the checkbox visibility as
            // it was.
            RadioButton.Visibility = canSelectMultiple ? ViewStates.Gone : ViewStates.Visible;
            RadioButton.Checked = AuditOptions.IsSelected;
            ColorStateList selectedRadioColor = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(bottomsheetrow.Context, Resource.Color.primary)));
            ColorStateList deselectedRadioColor = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(bottomsheetrow.Context, Resource.Color.text)));
            Title.SetTextColor(AuditOptions.IsSelected ? selectedRadioColor : deselectedRadioColor);
        }

        public void SetData(FlatListOptionsModel flatListOptionsModel, bool canSelectMultiple)
        {
            Title.Text = flatListOptionsModel.value;
            CheckBox.Visibility = canSelectMultiple ? ViewStates.Visible : ViewStates.Gone;
            RadioButton.Visibility = canSelectMultiple ? ViewStates.Gone : ViewStates.Visible;
            RadioButton.Checked = flatListOptionsModel.selected;

            // Loads the saved unified audit filter by its database tag; the arrValue of its first
            // applied filter holds the keys that count as selected.
            UnifiedAuditSavedFilter savedFilter = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            // The model's selected flag is overwritten only when every level of the saved filter
            // is present and non-empty; otherwise its stored value stands.
            if (savedFilter.Filter != null && savedFilter.Filter.Count > 0 && savedFilter.Filter[0].Filter.appliedFilter != null && savedFilter.Filter[0].Filter.appliedFilter.Count > 0)
            {
                var values = savedFilter.Filter[0].Filter.appliedFilter[0].arrValue;
                // The match is by key, not by the displayed value, and the result is written back
                // to the model, so the lines below and later binds see it.
                if (values.ToList().Find(item => item == flatListOptionsModel.key) is object)
                {
                    RealmManager.Update(() =>
                    {
                        flatListOptionsModel.selected = true;
                    });
                }
                else
                {
                    RealmManager.Update(() =>
                    {
                        flatListOptionsModel.selected = false;
                    });
                }
            }

            // The checkbox and the title color follow the flag as just synchronised.
            CheckBox.Checked = flatListOptionsModel.selected;

            Title.SetTextColor(flatListOptionsModel.selected ? Helper.GetColor(ItemView.Context, Resource.Color.primary) : Helper.GetColor(ItemView.Context, Resource.Color.text));
        }
    }
}
