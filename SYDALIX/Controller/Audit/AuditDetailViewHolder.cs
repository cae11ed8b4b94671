/*
 * Binds one audit data field into a RecyclerView row: a title label, an input box, an action icon
 * and, for list-valued fields, a horizontal strip of names with a "last name and +N" summary.
 * SetDataFields stores the field and its cell view model. SetData then resets every view to a
 * default state, applies the mandatory marker and displayed value, and adjusts the row for the
 * field type. Taps on the icons and the transit button go to Listener with the holder's current
 * adapter position; removing a person goes through ItemSelected. The text-change hooks are virtual
 * and empty here, so input handling comes only from overrides.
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
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using SYDALIX;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using SYDALIX.Utility;
using SYDALIX.Views.Incident;
using AndroidX.Core.Content;
using AndroidX.Core.Text;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.Controller.Audit
{
    public class AuditDetailViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        Android.Content.Context context;
        /// <summary>
        /// Invoked when the remove button is tapped, with BottomItem.RemoveItem, the row's adapter
        /// position and the index of the last shown name; it has to be assigned before that button
        /// can be tapped.
        /// </summary>
        public Action<BottomItem, int, Object> ItemSelected;
        private ImageButton removePeople;
        /// <summary>
        /// Ten dp converted to pixels once in the constructor and reused for the text box padding
        /// on every rebind.
        /// </summary>
        private int padding;
        public AuditDatafield dataFields;

        protected readonly Android.Widget.TextView Label;
        protected readonly Android.Widget.Button Transit;
        protected readonly Android.Widget.TextView NumberOfPeople;
        protected readonly Android.Widget.TextView PeopleName;
        protected readonly Android.Widget.EditText Value;
        protected readonly Android.Widget.ImageView Image;
        protected readonly Android.Widget.ImageView imgHierarchy;
        protected readonly Android.Widget.LinearLayout TextLayout;
        protected readonly Android.Widget.LinearLayout PeoplesGrid;
        protected readonly Android.Widget.RelativeLayout PeopleLayout;
        protected readonly AndroidX.RecyclerView.Widget.RecyclerView CollectionView;
        public Action<ListAdapterClickEventArgs> Listener;//Listener To Each Cell,is Called to custom Events
        public ActionFindingDetailTVCellViewModel _CellViewModel;
        /// <summary>
        /// Created on the first bind that has values, then reused: later binds replace its backing
        /// list in place instead of building a new adapter.
        /// </summary>
        public ListAdapter<string, PeopleInvolvedViewHolder> CollectionAdapter;
        public AuditDetailViewHolder(Android.Views.View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            Label = itemView.FindViewById<TextView>(Resource.Id.tvTitle);
            Value = itemView.FindViewById<EditText>(Resource.Id.tvQuestion);
            Image = itemView.FindViewById<ImageView>(Resource.Id.imgQuestionInformation);
            imgHierarchy = itemView.FindViewById<ImageView>(Resource.Id.AddMore);
            TextLayout = itemView.FindViewById<LinearLayout>(Resource.Id.questionTextLayout);
            CollectionView = itemView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.CollectionView);
            Transit = itemView.FindViewById<Button>(Resource.Id.btnTransit);
            NumberOfPeople = itemView.FindViewById<TextView>(Resource.Id.labelPeopleCount);
            PeopleLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.PeopleLayoutIncident);
            PeoplesGrid = itemView.FindViewById<LinearLayout>(Resource.Id.peoplesGrid);
            // PeopleName and removePeople are looked up inside PeoplesGrid rather than the whole
            // row, so that layout must contain them.
            PeopleName = PeoplesGrid.FindViewById<TextView>(Resource.Id.tvPeopleName);
            removePeople = PeoplesGrid.FindViewById<ImageButton>(Resource.Id.removeInvolvedPeople);
            context = itemView.Context;
            // Hidden until a list-valued field is bound; SetData hides PeopleLayout again on every
            // bind because holders are recycled between fields.
            PeoplesGrid.Visibility = ViewStates.Gone;
            PeopleLayout.Visibility = ViewStates.Gone;

            Listener = clickListener;
            Value.TextChanged += Value_TextChanged;
            // Position is read from AdapterPosition at click time rather than from the
            // constructor's position argument, so the reported row stays correct after items move.
            imgHierarchy.Click += (sender, e) => { Listener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition }); };
            Image.Click += (sender, e) => { Listener(new ListAdapterClickEventArgs { View = Image, Position = AdapterPosition }); };
            Transit.Click += (sender, e) => { Listener(new ListAdapterClickEventArgs { View = Image, Position = AdapterPosition }); };
            removePeople.Click += RemovePeople_Click;
            // Runs once per holder, since the display density does not change between binds.
            CalculatePaddingInDp();
        }

        private void RemovePeople_Click(object sender, System.EventArgs e)
        {
            // LastIndexOf of the last element is the last index, e.g. three names give 2. This
            // targets the most recent name, which is the one PeopleName displays.
            ItemSelected(BottomItem.RemoveItem, this.AdapterPosition, CollectionAdapter._list.LastIndexOf(CollectionAdapter._list.Last()));
            
        }

        public virtual void RemoveItem(String text, ListAdapterClickEventArgs args)
        {
            
        }
       
        protected virtual void Value_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        /// <summary>
        /// Converts 10 dp into pixels with the default display's metrics, e.g. a density of 2.0
        /// gives 20 px.
        /// </summary>
        public void CalculatePaddingInDp()
        {
            DisplayMetrics metrics = new DisplayMetrics();
            var windowManager = Android.Runtime.Extensions.JavaCast<IWindowManager>(ItemView.Context.GetSystemService(Android.Content.Context.WindowService));
            windowManager.DefaultDisplay.GetMetrics(metrics);
            padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, metrics);
        }
        /// <summary>
        /// Binding entry point. SetMandatoryData reads the view model without a null check, so
        /// CellViewModel has to be non-null here.
        /// </summary>
        public void SetDataFields(AuditDatafield Fields, ActionFindingDetailTVCellViewModel CellViewModel)
        {
            dataFields = Fields;
            _CellViewModel = CellViewModel;
            Value.Hint = "-";  
            SetData();
        }
        /// <summary>
        /// Starts with a reset because a recycled holder may still carry the visibility, input
        /// type, icon and padding of a previous field. The switch then overrides only what each
        /// field type needs.
        /// </summary>
        private void SetData()
        {
            Value.Visibility = ViewStates.Visible;
            // InputTypes.Null keeps the soft keyboard from opening, so the field stays tap-driven
            // unless a case below sets a text input type.
            Value.InputType = InputTypes.Null;
            Image.Visibility = ViewStates.Visible;
            TextLayout.Visibility = ViewStates.Visible;
            CollectionView.Visibility = ViewStates.Gone;
            PeopleLayout.Visibility = ViewStates.Gone;

            TextLayout.SetBackgroundResource(Resource.Drawable.bg_edittext_whitecolor);
            TextLayout.SetPadding(padding, padding, padding, padding);
            // Runs before the switch so the date and HTML cases can overwrite the text it sets,
            // for example with the masked value.
            SetMandatoryData(dataFields, _CellViewModel);
            switch (dataFields.FieldType)
            {
                // Plain text fields show no icon and no bordered background.
                case DatafieldKey.DataFieldSequence:
                case DatafieldKey.DataFieldTitle:
                case DatafieldKey.DataFieldUnitOfMeasure:
                    Value.InputType = InputTypes.ClassText;
                    Image.Visibility = ViewStates.Gone;
                    TextLayout.Background = null;
                    TextLayout.SetPadding(0, 0, 0, 0);
                    break;

                // Selection fields: the organisational scope location fields get a menu icon and
                // keep the plain text box, while the others may switch to the name strip through
                // SetCollectionData.
                case DatafieldKey.DataFieldCause:
                case DatafieldKey.DataFieldCategory:
                case DatafieldKey.DataFieldOrganisationUnit:
                case DatafieldKey.DataFieldPrivateOrganisationUnit:
                case DatafieldKey.DataFieldManagementSystemCategory:
                    Value.Hint = DisplayStrings.Common.Choose.Localised();
                    if (dataFields.FieldName == DatafieldName.OrganisationalScopeLocations || dataFields.FieldName == DatafieldName.OrganisationalScopeLocationsInternal || dataFields.FieldName == DatafieldName.OrganisationalScopeLocationsInternal)
                    {
                        Image.SetImageResource(Resource.Drawable.ic_menu_24);
                    }
                    else
                    {
                        SetCollectionData(dataFields, _CellViewModel);
                        Image.SetImageResource(Resource.Drawable.ic_arrow_forward_24);
                    }
                    break;

                case DatafieldKey.DataFieldDateTime:
                    Value.Hint = DisplayStrings.Common.Choose.Localised();
                    Value.Text = _CellViewModel.GetDisplayStringFromValue();
                    Image.SetImageResource(Resource.Drawable.ic_date_time_24);
                    // The mask replaces the real text after it was set, so a confidential value is
                    // never left on screen.
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                        Value.Text = "*****";
                    }
                    break;

                case DatafieldKey.DataFieldHtml:
                    Value.SetSingleLine(false);
                    Value.InputType = InputTypes.TextFlagImeMultiLine;
                    Value.Gravity = GravityFlags.Top;
                    Image.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent) { Gravity = GravityFlags.Bottom };
                    Value.ImeOptions = ImeAction.ImeNull;
                    Value.VerticalScrollBarEnabled = true;
                    Value.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
                    Value.AfterTextChanged += Answer_AfterTextChanged;

                    // Read-only HTML fields lose the box and the icon; editable ones show 5 lines
                    // and can grow to 10.
                    if (dataFields.IsEditable == false)
                    {
                        TextLayout.Background = null;
                        TextLayout.SetPadding(0, 0, 0, 0);
                        Image.Visibility = ViewStates.Gone;
                }
                    else
                    {
                        Image.SetImageResource(Resource.Drawable.ic_baseline_text_24);
                        Value.SetLines(5);
                        Value.SetMaxLines(10);
                }
                    if (dataFields.FieldType == DatafieldName.ScopeDescription)
                    {
                        Value.InputType = InputTypes.Null;
                }
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                    Value.Text = "*****";
                }
                    break;

                case DatafieldKey.DataFieldPickList:
                    Value.Hint = DisplayStrings.Common.Choose.Localised();
                    Image.SetImageResource(Resource.Drawable.ic_action_navigate_next_24);
                    break;

                default:
                    Image.Visibility = ViewStates.Gone;
                    TextLayout.Background = null;
                    TextLayout.SetPadding(0, 0, 0, 0);
                    break;
            }
            // Built from the label text, e.g. a label of "Title" gives "txtTitleTextContent".
            Value.ContentDescription = "txt" + Label.Text + "TextContent";
            // Runs after the switch so it hides the icon even when a case above made it visible.
            if(dataFields.FieldType == DatafieldName.ScopeDescription)
            {
                Image.Visibility = ViewStates.Gone;
            }
        }

        protected virtual void Answer_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
        }

        /// <summary>
        /// The first call creates the adapter, a horizontal layout manager and a spacing decoration
        /// of 10. Adding the decoration only here keeps rebinds from stacking extra spacing.
        /// </summary>
        private void PopulateCollectionView(List<string> displayValues)
        {
            if (CollectionAdapter == null)
            {
                CollectionAdapter = new ListAdapter<string, PeopleInvolvedViewHolder>(displayValues,
                   (name, holder) =>
                   {
                       holder.Name.Text = name;
                   }, Resource.Layout.PeopleInvolvedItemCollectionCell, RemoveItem, false);

                var layoutManager = new LinearLayoutManager(CollectionView.Context, LinearLayoutManager.Horizontal, false);
                CollectionView.SetLayoutManager(layoutManager);
                var gridSpace = new GridSpaceItemDecoration(10);
                CollectionView.AddItemDecoration(gridSpace); 
                CollectionView.SetAdapter(CollectionAdapter);
            }
            else
            {
                // Reuses the existing adapter: its contents are replaced, then a full refresh is
                // requested.
                CollectionAdapter._list.Clear();
                CollectionAdapter._list.AddRange(displayValues);
                CollectionAdapter.NotifyDataSetChanged();
            }
            PeopleInvolvedText_TextChanged(displayValues);
        }
        /// <summary>
        /// Shows the last value and a "+N" count for the rest, e.g. ["A","B","C"] shows "C" and
        /// "+2". With a single value only the name is shown and the counter is hidden.
        /// </summary>
        private void PeopleInvolvedText_TextChanged(List<string> displayValues)
        {
            if (displayValues.Count > 0)
            {
                PeoplesGrid.Visibility = ViewStates.Visible;
                PeopleName.Text = displayValues.Last();
            }
            else
            {
                PeoplesGrid.Visibility = ViewStates.Visible;
                PeopleName.Text = "";
            }
            if (displayValues.Count > 1)
            {
               int count  = displayValues.Count-1;
                NumberOfPeople.Text = "+" + (count );
                NumberOfPeople.Visibility = ViewStates.Visible;
            }
            else
            {
                NumberOfPeople.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Also resets the hint and focusability, which a recycled holder may have changed for a
        /// previous field.
        /// </summary>
        private void SetMandatoryData(AuditDatafield fields, ActionFindingDetailTVCellViewModel CellViewModel)
        {

            Value.Hint = "-";
            Value.Focusable = true;
            if (fields.IsMandatory)
            {
                SpannableString styledQuestion = new SpannableString(fields.FieldLabel + "*");
                // Colors only the appended star: the span runs from the label length to one past
                // it, e.g. "Cause" gives 5..6.
                styledQuestion.SetSpan(new ForegroundColorSpan(Helper.GetColor(context, Resource.Color.delete_red_color)), fields.FieldLabel.Length, fields.FieldLabel.Length + 1, 0);
                Label.SetText(styledQuestion, TextView.BufferType.Spannable);
            }
            else
            {
                Label.Text = fields.FieldLabel;
            }
            if (fields.IsEditable == true)
            {
                Value.Focusable = true;
                AndroidX.Core.Text.HtmlCompat.FromHtml(CellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeCompact);
                // The display string is parsed as HTML, so stored markup is shown as styled text.
                // The two branches differ only in focusability.
                Value.SetText(HtmlCompat.FromHtml(CellViewModel.GetDisplayStringFromValue(), 0), TextView.BufferType.Normal);
            }
            else
            {
                Value.Focusable = false;
                AndroidX.Core.Text.HtmlCompat.FromHtml(CellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeCompact);
                Value.SetText(HtmlCompat.FromHtml(CellViewModel.GetDisplayStringFromValue(), 0), TextView.BufferType.Normal);
            }
        }
        /// <summary>
        /// The display value is a comma-separated list: an empty value keeps the plain text box,
        /// while "A,B" shows the name strip with two entries.
        /// </summary>
        private void SetCollectionData(AuditDatafield fields, ActionFindingDetailTVCellViewModel CellViewModel)
        {
            //populate collection view if data available
            if (CellViewModel == null)
            {
                PeopleLayout.Visibility = ViewStates.Gone;
                TextLayout.Visibility = ViewStates.Visible;
                return;
            }
            PeopleLayout.Visibility = CellViewModel.GetDisplayStringFromValue().Length == 0 ? ViewStates.Gone : ViewStates.Visible;
            TextLayout.Visibility = CellViewModel.GetDisplayStringFromValue().Length == 0 ? ViewStates.Visible : ViewStates.Gone;

            if (CellViewModel.GetDisplayStringFromValue().Length > 0)
            {
                List<string> displayValues = CellViewModel.GetDisplayStringFromValue().Split(',').ToList<string>();
                if (displayValues != null && displayValues.Any())
                {
                    PopulateCollectionView(displayValues);
                }
            }
        }
    }
}
