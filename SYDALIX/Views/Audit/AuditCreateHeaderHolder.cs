/*
 * Binds one collapsible section header row in the audit form. The constructor sizes the toggle
 * button and header text and routes taps and long presses. CreateAuditSectionHeader fills in the
 * numbered title, child count badge, info icon, colours and a check or error mark. The mark comes
 * from IsAllMandatoryFieldsFilled, which renders each mandatory field through
 * GetDisplayStringFromValue and its per-type helpers and treats an empty rendering as unanswered.
 * CellViewModel and groupPosition are stored at bind time and read again by Toggle_Click, so a
 * header must be bound before it is tapped, and collapsing is handed to the owner through
 * SectionTapped.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AlteRix;
using Java.Util;
using System.Collections.Generic;
using SYDALIX.Utility;
using System.Linq;
using Constants = AlteRix.Constants;
namespace SYDALIX.Views.Audit
{
    internal class AuditCreateHeaderHolder : BaseViewHolder
    {
        readonly View _view;
        readonly View Line;
        readonly ImageView DidAnswer;
        readonly ImageButton Toggle;
        readonly ImageButton Info;
        readonly TextView HeaderText;
        readonly TextView SectionCount;
        /// <summary>
        /// Set by CreateAuditSectionHeader and read by Toggle_Click; holds the section whose
        /// collapse state a tap flips.
        /// </summary>
        AuditCreateSectionHeaderCellViewModel CellViewModel;

        /// <summary>
        /// Receives the view model after its IsCollapsed has been flipped, plus the group position;
        /// the owner must assign it before the first tap.
        /// </summary>
        public Action<AuditCreateSectionHeaderCellViewModel, int> SectionTapped;
        public AuditCreateHeaderHolder(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition) : base(view, item, completion, groupPosition, childPosition)
        {
            // Full screen width in pixels, used below to bound the header text width.
            DisplayMetrics displayMetrics = new DisplayMetrics();
            view.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);
            int width = displayMetrics.WidthPixels;

            _view = view;
            Line = view.FindViewById<View>(Resource.Id.line);
            Info = view.FindViewById<ImageButton>(Resource.Id.infoButton);
            DidAnswer = view.FindViewById<ImageView>(Resource.Id.imgSecAnswered);
            Toggle = view.FindViewById<ImageButton>(Resource.Id.toggleButton);

            // 10 dp is converted to pixels for the toggle's left and right margins, e.g. 20 px on
            // a screen with density 2.
            int MarginsForToggleButtonInDp = 10 ;
            // Convert the dps to pixels
            int finalMarginsForToggleButtoninPixels =(int) TypedValue.ApplyDimension(ComplexUnitType.Dip, MarginsForToggleButtonInDp, view.Context.Resources.DisplayMetrics);

            // The toggle gets new layout params so it is centred with the computed side margins.
            LinearLayout.LayoutParams tooleButtonParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            tooleButtonParameters.Gravity = GravityFlags.Center;
            tooleButtonParameters.SetMargins(finalMarginsForToggleButtoninPixels, 0, finalMarginsForToggleButtoninPixels, 0);
            this.Toggle.LayoutParameters = tooleButtonParameters;
            this.SectionCount = view.FindViewById<TextView>(Resource.Id.sectionCount);

            // The info button starts hidden; CreateAuditSectionHeader shows it when the view model
            // asks for it.
            this.Info.Visibility = ViewStates.Gone;
            // Tapping the toggle and tapping anywhere on the row run the same handler.
            Toggle.Click += Toggle_Click;
            HeaderText = view.FindViewById<TextView>(Resource.Id.txtViewMedia);
            int toggleButtonWidth = Toggle.Width;
            int InfoButtonWidth = Info.Width;
            int DidAnswerWidth = DidAnswer.Width;

            // Only the first group's header gets a minimum width: screen width minus the toggle,
            // info and answer widths as read at this point.
            if (groupPosition == 0)
                {
                HeaderText.SetMinWidth(width - (toggleButtonWidth + InfoButtonWidth + DidAnswerWidth));
            }
                // Every header's text is capped at screen width minus 80 pixels, e.g. 1000 px on a
                // 1080 px wide screen.
                HeaderText.SetMaxWidth(width - 80);


            view.Click += Toggle_Click;
            // A long press on the row is passed on through LongPress.
            view.LongClick += LongPress;
        }

        public void CreateAuditSectionHeader(AuditCreateSectionItem item, int position, int sectionCount = 0)
        {
            // The position is stored on each bind so Toggle_Click reports the group this row
            // currently shows.
            this.groupPosition = position;
            this.CellViewModel = item.ViewModel;
            this.SectionCount.Text = $"{sectionCount}";

            // The shown number is SectionNumber plus one, formatted with at least one and at most
            // three decimals: 0 gives "1.0 Title" and 1.5 gives "2.5 Title".
            double val = CellViewModel.SectionNumber + 1.0;
            HeaderText.Text = String.Format("{0:0.0##}", val) + " " + CellViewModel.Title;

            // A count of 0 hides the badge.
            this.SectionCount.Visibility = sectionCount == 0 ? ViewStates.Gone : ViewStates.Visible;
            this.Info.Visibility = CellViewModel.ShouldShowInfoButton ? ViewStates.Visible : ViewStates.Gone;
            HeaderText.SetTextColor(CellViewModel.IsSubsection ? SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.subSectionTextColor) : SYDALIX.Utility.Helper.GetColor(base.ItemView.Context, Resource.Color.primaryTextColor));

            // Checkmark when every mandatory field has a value, otherwise the error symbol.
            var IsMandatory = IsAllMandatoryFieldsFilled(CellViewModel);
            this.DidAnswer.SetBackgroundResource(IsMandatory ? Resource.Mipmap.checkmark : Resource.Mipmap.ErrorSymbol);
            ((ImageView)this.Toggle).SetImageResource(CellViewModel.IsCollapsed ? Resource.Mipmap.plus : Resource.Mipmap.minus);
        }
        /// <summary>
        /// Returns true when the section has no mandatory fields. Otherwise it stops at the first
        /// mandatory field whose Value is null or renders to null or empty, and returns false. A
        /// numeric 0 renders as "0" and counts as answered.
        /// </summary>
        private bool IsAllMandatoryFieldsFilled(AuditCreateSectionHeaderCellViewModel model)
        {
            bool ismand = true;
            foreach (var item in model.Section.Fields)
            {
                if (item.IsMandatory)
                {
                    string val = GetDisplayStringFromValue(item);
                    if (string.IsNullOrEmpty(val) || item.Value == null)
                    {
                        ismand = false;
                        break;
                    }
                }
            }
            return ismand;
        }

        /// <summary>
        /// Renders a field's value as text according to its FieldTypeEnum. It returns an empty
        /// string for a null field or value and falls back to ValueStr when the type is null or is
        /// not one of the listed cases.
        /// </summary>
        public string GetDisplayStringFromValue(DataField Datafield)
        {
            string returnString = "";

            if (Datafield != null && Datafield.Value != null)
            {
                DataFieldTypeEnum? fieldType = Datafield.Value?.FieldTypeEnum;
                if (fieldType != null)
                {
                    switch (fieldType)
                    {
                        case DataFieldTypeEnum.Array:
                            returnString = GetDisplayStringForArray(Datafield.Value.ValueList.ToList());
                            break;
                        case DataFieldTypeEnum.Dict:
                            returnString = GetDisplayStringForPickList(Datafield.Value.ValueDict);

                            break;
                        case DataFieldTypeEnum.Measure:
                            returnString = GetDisplayStringForMesaureUnit(Datafield.Value.DataFieldUnit);
                            break;
                        case DataFieldTypeEnum.Double:
                            // Numbers are turned into text with ToString, so they follow the
                            // current culture's formatting.
                            returnString = Datafield.Value.ValueFloat.ToString();
                            break;
                        case DataFieldTypeEnum.Int:
                            returnString = Datafield.Value.ValueInt.ToString();
                            break;
                        case DataFieldTypeEnum.Status:
                            returnString = GetDisplayStringForDisplayState(Datafield.Value.ValueStatusInfo);
                            break;
                        case DataFieldTypeEnum.StringList:
                            returnString = GetDisplayStringForStringArray(Datafield.Value.StringList.ToList());
                            break;
                        case DataFieldTypeEnum.RelatedDocuments:
                            returnString = GetDisplayStringForOptionModelArray(Datafield.Value.MSCategoryList.ToList());
                            break;
                        default:
                            returnString = Datafield.Value.ValueStr;
                            break;

                    }
                }
                else
                {
                    returnString = Datafield.Value.ValueStr;
                }
            }

            return returnString;
        }

        /// <summary>
        /// Joins display names with commas: for A and B the loop builds ", A, B", TrimStart drops
        /// the leading comma and Trim the space, giving "A, B". An empty or null list gives an
        /// empty string.
        /// </summary>
        private string GetDisplayStringForArray(List<DataFieldListItem> output)
        {
            string label = "";
            if (output != null)
            {
                foreach (var item in output)
                {
                    label += String.Format(", {0}", item.DisplayName);
                }
                label = label.TrimStart(',');
                label = label.Trim();
            }

            return label;

        }

        /// <summary>
        /// Same joining as GetDisplayStringForArray, applied to the strings themselves.
        /// </summary>
        private string GetDisplayStringForStringArray(List<string> output)
        {
            string label = "";
            if (output != null)
            {
                foreach (var item in output)
                {
                    label += String.Format(", {0}", item);
                }
                label = label.TrimStart(',');
                label = label.Trim();
            }

            return label;

        }

        /// <summary>
        /// Same joining as GetDisplayStringForArray, applied to each option's Value.
        /// </summary>
        private string GetDisplayStringForOptionModelArray(List<DetailFieldOptionsModel> output)
        {
            string label = "";
            if (output != null)
            {
                foreach (var item in output)
                {
                    label += String.Format(", {0}", item.Value);
                }
                label = label.TrimStart(',');
                label = label.Trim();
            }

            return label;

        }

        /// <summary>
        /// Uses the picked entry's DisplayName, or an empty string when there is no entry or no
        /// name.
        /// </summary>
        private string GetDisplayStringForPickList(DataFieldDict output)
        {
            string label = "";

            if (output != null)
            {
                if (output.DisplayName != null)
                {
                    label = output.DisplayName;
                }
            }

            return label;

        }

        /// <summary>
        /// Gives "value unit" when both are set and the value alone when the unit is null, e.g. 5
        /// and kg give "5 kg". It gives an empty string when the value is null.
        /// </summary>
        private string GetDisplayStringForMesaureUnit(DataFieldMeasureUnit output)
        {
            string label = "";
            if (output != null)
            {
                if (output.Value != null && output.MeasureUnit != null)
                {
                    label = output.Value.ToString() + " " + output.MeasureUnit;
                }
                else
                {
                    if (output.Value != null)
                    {
                        label = output.Value.ToString();
                    }

                }
            }
            return label;
        }


        /// <summary>
        /// Uses the status Name, or an empty string when either the status or its name is null.
        /// </summary>
        private string GetDisplayStringForDisplayState(DataFieldStatus output)
        {
            string label = "";
            if (output != null)
            {
                if (output.Name != null)
                {
                    label = output.Name;
                }
            }

            return label;
        }

        /// <summary>
        /// Flips the collapse flag on the view model and hands it to SectionTapped. The plus or
        /// minus icon is not changed here; it follows IsCollapsed on the next
        /// CreateAuditSectionHeader.
        /// </summary>
        public void Toggle_Click(object sender, EventArgs e)
        {
            this.CellViewModel.IsCollapsed = !this.CellViewModel.IsCollapsed;
            this.SectionTapped(this.CellViewModel, this.groupPosition);
        }

        /// <summary>
        /// Forwards the long press by invoking the inherited longPress callback with true.
        /// </summary>
        void LongPress(object sender, View.LongClickEventArgs e)
        {
             longPress.Invoke(true);
        }

    }
}
