/*
 * Row holder with a title, a check box and a radio button, used for filter lists and for audit
 * option and question choices. The first constructor serves a reusable list adapter: it makes the
 * row itself inert and reports taps on each control with the adapter position at tap time. The
 * second constructor only looks the controls up. Each binding method shows one kind of option
 * model, generally the check box for multi-select and the radio button for single-select, with a
 * white title when the option is selected. One overload also syncs the option's selected flag with
 * the saved audit filter before showing it.
 */
using System;
using System.Linq;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;

namespace SYDALIX.Views.Audit
{
    public class FilterItemViewHolder : BaseViewHolder
    {
        protected TextView Title;
        protected CheckBox CheckBox;
        protected RadioButton RadioButton;
        /// <summary>
        /// When true, SetQuestionOptions leaves the controls disabled and not clickable.
        /// </summary>
        public bool ViewOnly = false;
        public FilterItemViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position)
            : base(itemView, clickListener, position)
        {
            GetResource(itemView);
            // The row itself is disabled and made unfocusable, so only the three controls respond.
            itemView.Enabled = false;
            // The int-based SetFocusable overload is tried first; if it throws, the boolean focus
            // properties are cleared instead.
            try
            {
                itemView.SetFocusable(Android.Views.ViewFocusability.NotFocusable);
            }
            catch (Exception)
            {
                itemView.Focusable = false;
                itemView.FocusableInTouchMode = false;
            }
            // AdapterPosition is read when the tap happens, so the reported position matches the
            // row's current place in the adapter.
            this.Title.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = this.Title, Position = AdapterPosition });
            this.CheckBox.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = this.CheckBox, Position = AdapterPosition });
            this.RadioButton.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = this.RadioButton, Position = AdapterPosition });
        }

        public FilterItemViewHolder(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition) :base(view, item, completion, groupPosition, childPosition)
        {
            // This constructor attaches no click handlers.
            GetResource(view);
        }
        protected void GetResource(View itemView)
        {
            this.CheckBox = itemView.FindViewById<CheckBox>(Resource.Id.threeCheckBox);
            this.Title = itemView.FindViewById<TextView>(Resource.Id.textFilterName);
            this.RadioButton = itemView.FindViewById<RadioButton>(Resource.Id.threeRadioButton);
        }

        /// <summary>
        /// Selection comes from IsChecked. Both controls get the same checked state, but only one
        /// of them is visible.
        /// </summary>
        public void SetData(FilterCellViewModel viewModel, bool canSelectMultiple = false)
        {
            this.Title.Text = viewModel.filterOptions.Name;
            this.CheckBox.Visibility = canSelectMultiple ? ViewStates.Visible : ViewStates.Gone;
            this.RadioButton.Visibility = canSelectMultiple ? ViewStates.Gone : ViewStates.Visible;
            this.RadioButton.Checked = viewModel.IsChecked;
            this.CheckBox.Checked = viewModel.IsChecked;
            this.Title.SetTextColor(viewModel.IsChecked ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));
        }
        public void SetData(FilterOption filterOption, bool canSelectMultiple)
        {
            this.Title.Text = filterOption.Name;
            this.CheckBox.Visibility = canSelectMultiple ? ViewStates.Visible : ViewStates.Gone;
            this.RadioButton.Visibility = canSelectMultiple ? ViewStates.Gone : ViewStates.Visible;
            this.RadioButton.Checked = filterOption.IsSelected;
            this.CheckBox.Checked = filterOption.IsSelected;
            this.Title.SetTextColor(filterOption.IsSelected ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));
        }

        /// <summary>
        /// Shows or hides both controls together and sets no checked state; the title colour still
        /// follows IsChecked.
        /// </summary>
        public void SetData(AuditOptions AuditOptions, bool showRadioAndCheck)
        {
            this.Title.Text = AuditOptions.DisplayValue;
            this.RadioButton.Visibility = showRadioAndCheck ? ViewStates.Visible : ViewStates.Gone;
            this.CheckBox.Visibility = showRadioAndCheck ? ViewStates.Visible : ViewStates.Gone;
            this.Title.SetTextColor(AuditOptions.IsChecked ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));
        }

        /// <summary>
        /// Single-select binding. The check box's visibility is left as it was and the radio is
        /// checked from IsDefault. The content description is "rbtn" + label + display value, e.g.
        /// "rbtnColourRed" for label Colour and value Red.
        /// </summary>
        public void SetData(string FieldLabel, AuditOptions AuditOptions, bool canSelectMultiple, Action<bool> attachmentVisibility, bool IsReadOnly = false)
        {
            this.RadioButton.ContentDescription = "rbtn" + FieldLabel + AuditOptions.DisplayValue;
            this.Title.Text = AuditOptions.DisplayValue;
            this.RadioButton.Visibility = canSelectMultiple ? ViewStates.Gone : ViewStates.Visible;
            this.RadioButton.Checked = AuditOptions.IsDefault;

            this.Title.SetTextColor(AuditOptions.IsDefault ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));

            // attachmentVisibility is called only for the checked option, passing whether it
            // requires an action; unchecked options do not call it.
            if (this.RadioButton.Checked)
            {
                attachmentVisibility(AuditOptions.ActionRequired);
            }
            // Read-only rows disable all three controls and grey the title. The else branch
            // re-enables them for rows bound as editable.
            if (IsReadOnly)
            {
                this.RadioButton.Enabled = false;
                this.CheckBox.Enabled = false;
                this.Title.Enabled = false;
                this.Title.SetTextColor(SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.grey));
            }
            else
            {
                this.RadioButton.Enabled = true;
                this.CheckBox.Enabled = true;
                this.Title.Enabled = true;
                this.Title.SetTextColor(SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));
            }
        }

        /// <summary>
        /// Multi-select reads IsChecked and single-select reads IsDefault, and only the visible
        /// control's checked state is set.
        /// </summary>
        public void SetOptionsForCategory(string title, AuditOptions AuditOptions, bool canSelectMultiple)
        {
            this.Title.Text = AuditOptions.DisplayText;

            // Each control's content description is a "chkb" or "rbtn" prefix followed by the
            // title and the option's text.
            this.CheckBox.ContentDescription = "chkb" + title + AuditOptions.DisplayText;
            this.RadioButton.ContentDescription = "rbtn" + title + AuditOptions.DisplayText;

            this.CheckBox.Visibility = canSelectMultiple ? ViewStates.Visible : ViewStates.Gone;
            this.RadioButton.Visibility = canSelectMultiple ? ViewStates.Gone : ViewStates.Visible;
            if (canSelectMultiple)
            {
                this.CheckBox.Checked = AuditOptions.IsChecked;
                this.Title.SetTextColor(AuditOptions.IsChecked ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));

            } else
            {
                this.RadioButton.Checked = AuditOptions.IsDefault;
                this.Title.SetTextColor(AuditOptions.IsDefault ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));
            }       
        }



        /// <summary>
        /// Same as the FlatListOptionsModel SetData overload but without the saved-filter sync, and
        /// it defaults to multi-select.
        /// </summary>
        public void SetFilterData(FlatListOptionsModel flatListOptionsModel, bool canSelectMultiple = true)
        {
            this.Title.Text = flatListOptionsModel.value;
            this.CheckBox.Visibility = canSelectMultiple ? ViewStates.Visible : ViewStates.Gone;
            this.RadioButton.Visibility = canSelectMultiple ? ViewStates.Gone : ViewStates.Visible;
            this.RadioButton.Checked = flatListOptionsModel.selected;
            this.CheckBox.Checked = flatListOptionsModel.selected;
            this.Title.SetTextColor(flatListOptionsModel.selected ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));
        }

        public void SetData(FlatListOptionsModel flatListOptionsModel, bool canSelectMultiple)
        {
            this.Title.Text = flatListOptionsModel.value;
            this.CheckBox.Visibility = canSelectMultiple ? ViewStates.Visible : ViewStates.Gone;
            this.RadioButton.Visibility = canSelectMultiple ? ViewStates.Gone : ViewStates.Visible;
            // The radio state is taken before the sync below, while the check box and title use
            // the value after it.
            this.RadioButton.Checked = flatListOptionsModel.selected;


            // Loads the saved audit filter from the local store under the unified audit filter
            // tag.
            UnifiedAuditSavedFilter OfflineFilter = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));

            // Only the first saved filter and its first applied filter are consulted. When either
            // list is null or empty, the option keeps its current selected flag.
            if (OfflineFilter.Filter != null && OfflineFilter.Filter.Count > 0 && OfflineFilter.Filter[0].Filter.appliedFilter != null && OfflineFilter.Filter[0].Filter.appliedFilter.Count > 0)
            {
                // Find returns the matching key or null, so a non-null result means this option's
                // key is among the applied values.
                var index = OfflineFilter.Filter[0].Filter.appliedFilter[0].arrValue.ToList().Find(item =>
               {
                   return item == flatListOptionsModel.key;
               });

                if (index != null)
                {
                    // selected is written inside RealmManager.Update so the stored option matches
                    // the saved filter: a key found in arrValue sets true, and a missing key sets
                    // false.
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

            this.CheckBox.Checked = flatListOptionsModel.selected;
            this.Title.SetTextColor(flatListOptionsModel.selected ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));
        }

        /// <summary>
        /// A not-applicable question is dimmed to 40% opacity. SelectMultiple shows the check box;
        /// any other type shows the radio button.
        /// </summary>
        public void SetQuestionOptions(AuditQuestionSelectableCellViewModel cellViewModel, bool isQuestionNotApplicable)
        {
            this.Title.Text = cellViewModel.Text;
            this.Title.Alpha = isQuestionNotApplicable ? 0.4f : 1.0f;
            this.CheckBox.Alpha = isQuestionNotApplicable ? 0.4f : 1.0f;
            this.RadioButton.Alpha = isQuestionNotApplicable ? 0.4f : 1.0f;
            bool isMultiselect = cellViewModel.Type == QuestionType.SelectMultiple;
            this.CheckBox.Visibility = isMultiselect ? ViewStates.Visible : ViewStates.Gone;
            this.RadioButton.Visibility = isMultiselect ? ViewStates.Gone : ViewStates.Visible;
            this.RadioButton.Checked = cellViewModel.IsCellSelected;
            this.CheckBox.Checked = cellViewModel.IsCellSelected;
            this.Title.SetTextColor(cellViewModel.IsCellSelected ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));

            // For not-applicable questions and ViewOnly holders, all three controls are disabled
            // and made unclickable; otherwise they are re-enabled.
            if (isQuestionNotApplicable || ViewOnly)
            {
                this.Title.Enabled = false;
                this.Title.Clickable = false;
                this.CheckBox.Enabled = false;
                this.RadioButton.Enabled = false;
                this.CheckBox.Clickable = false;
                this.RadioButton.Clickable = false;
            }
            else
            {
                this.Title.Enabled = true;
                this.Title.Clickable = true;
                this.CheckBox.Enabled = true;
                this.RadioButton.Enabled = true;
                this.CheckBox.Clickable = true;
                this.RadioButton.Clickable = true;
            }

            // These lines run after the branch, so the two controls' clickability follows ViewOnly
            // alone, while Enabled keeps the branch's value.
            this.CheckBox.Clickable = ViewOnly ? false : true;
            this.RadioButton.Clickable = ViewOnly ? false : true;
        }

        /// <summary>
        /// A type of "flatList" shows the check box and "Cards" shows the radio button; any other
        /// value hides both. Both controls get IsChecked either way.
        /// </summary>
        internal void SetData(FlatListoptions flatListoptions, bool v, string type)
        {
            this.Title.Text = flatListoptions.Value;
            this.Title.SetTextColor(flatListoptions.IsChecked ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.white) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.textLabelColor));
            this.CheckBox.Visibility = type == "flatList" ? ViewStates.Visible : ViewStates.Gone;
            this.CheckBox.Checked = flatListoptions.IsChecked;
            this.RadioButton.Visibility = type == "Cards" ? ViewStates.Visible : ViewStates.Gone;
            this.RadioButton.Checked = flatListoptions.IsChecked;
        }

    }
}
