/*
 * Binds one location audit field to a RecyclerView row and shows one of three sub-layouts chosen
 * by the field's FieldType: free text, latitude/longitude, or a pick list. The pick list is either
 * a spinner or, for "Pick Text", an autocomplete box with a selection dialog. The constructor
 * looks up every view once and wires the edit and click handlers. SetContext supplies the activity
 * that the adapters, the dialog and keyboard hiding use, and SetData then stores the field and
 * view model and fills the matching layout. User edits flow back through the text-changed and
 * selection handlers to the LocationInformationViewModel, keyed by the row's AdapterPosition;
 * because rows are recycled, each handler first checks the currently bound FieldType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Audit;
using AlteRix;
using FFImageLoading;
using Java.Lang;
using SearchableSpinner.Droid.Controls;
using AlteRix.Models;
using Com.Tomergoldst.Tooltips;

namespace SYDALIX.Unified.AuditMaster.ViewHolders
{
    /// <summary>
    /// Implements ToolTipsManager.ITipListener only through the empty OnTipDismissed; the info
    /// tooltip shown to the user is a plain TextView toggled by InfoIconClick.
    /// </summary>
    public class LocationInformationViewHolder : RecyclerView.ViewHolder, ToolTipsManager.ITipListener
    {
        protected View freeTextLayout;
        protected View pickListLayout;
        protected View geoLocationLayout;
        protected TextView freeTextlable;
        protected TextView freeTextRequired;
        protected TextView geoLocationLable;
        protected TextView pickListLable;
        protected TextView pickListRequired;
        protected TextView pickTextLable;
        protected TextView pickTextRequired;
        protected TextView tool_tip_tv;
        protected EditText freeTextEdit;
        protected EditText latTv;
        protected EditText longTv;
        protected AutoCompleteTextView edittext;
        protected Spinner pickListSpinner;
        protected ImageView infoIcon;
        protected ImageView dropdownIcon;
        protected LinearLayout locationMain;

        RecyclerView childRecycler;
        RecyclerView.LayoutManager LayoutManager;
        /// <summary>
        /// Tracks whether tool_tip_tv is showing so InfoIconClick can toggle it; binding a new
        /// field does not reset it.
        /// </summary>
        bool toolTipVisible = false;
        Activity activity;
        /// <summary>
        /// Field bound by the latest SetData; it is null until the first bind, which is why every
        /// text handler returns early on null.
        /// </summary>
        AuditDatafield auditDatafield;
        RelativeLayout recycleRL;
        RelativeLayout li_ll;
        LocationInformationViewModel locationInformationViewModel;
        /// <summary>
        /// Options of the bound "Pick Text" field, kept in the same order as list;
        /// SetPickTextAdapter fills both, and the dialog and SelectedItem index into this one.
        /// </summary>
        List<AuditOptions> newlist = new List<AuditOptions>();
        ListAdapter<AuditOptions, FilterItemViewHolder> auditadapter;
        SpinnerSearch SpnMultiTest;
        /// <summary>
        /// Dialog opened by SetItemsToDialog, kept in a field so SelectedItem and the dialog's
        /// buttons can cancel it.
        /// </summary>
        AlertDialog builder;
        /// <summary>
        /// Display strings of newlist, used as the autocomplete adapter's data and to map a clicked
        /// string back to its option index.
        /// </summary>
        List<string> list = new List<string>();
        /// <summary>
        /// Display value picked in the dialog; SelectedItem sets it, copies it into edittext and
        /// clears it again, and the done button treats an empty value as no selection.
        /// </summary>
        string SItem = "";

        AndroidX.AppCompat.Widget.PopupMenu menu;
        ToolTipsManager _toolTipsManager;

        public LocationInformationViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            // The sub-layouts reuse ids such as lblFreeText, so each child lookup goes through its
            // own sub-layout to reach the right instance.
            freeTextLayout = itemView.FindViewById(Resource.Id.freeTextLayout);
            pickListLayout = itemView.FindViewById(Resource.Id.pickListLayout);
            geoLocationLayout = itemView.FindViewById(Resource.Id.geoLocationLayout);

            freeTextlable = (TextView)freeTextLayout.FindViewById(Resource.Id.lblFreeText);
            freeTextRequired = (TextView)freeTextLayout.FindViewById(Resource.Id.lblFreeTextReq);
            freeTextEdit = (EditText)freeTextLayout.FindViewById(Resource.Id.txtFreeText);

            pickListLable = (TextView)pickListLayout.FindViewById(Resource.Id.lblFreeText);
            pickListRequired = (TextView)pickListLayout.FindViewById(Resource.Id.lblFreeTextReq);
            pickListSpinner = (Spinner)pickListLayout.FindViewById(Resource.Id.spnPickList);
            recycleRL = pickListLayout.FindViewById(Resource.Id.rl_mv) as RelativeLayout;
            childRecycler = pickListLayout.FindViewById(Resource.Id.child_rv) as RecyclerView;
            edittext = pickListLayout.FindViewById(Resource.Id.txtPickText) as AutoCompleteTextView;
            // Fires on user typing and also on every programmatic Text assignment, so writing a
            // stored or picked value into the box also reaches AddPickListValues.
            edittext.TextChanged += EditTextValueChange;

            dropdownIcon = pickListLayout.FindViewById(Resource.Id.txtPickTextDD) as ImageView;
            dropdownIcon.Click += DropDownClick;

            // Same ids looked up in the same sub-layout as the pick-list label and required marker
            // above, so these fields refer to those same views.
            pickTextLable = (TextView)pickListLayout.FindViewById(Resource.Id.lblFreeText);
            pickTextRequired = (TextView)pickListLayout.FindViewById(Resource.Id.lblFreeTextReq);
            SpnMultiTest = pickListLayout.FindViewById(Resource.Id.SpnMultiTest) as SpinnerSearch;


            geoLocationLable = (TextView)geoLocationLayout.FindViewById(Resource.Id.lblFreeText);
            latTv = (EditText)geoLocationLayout.FindViewById(Resource.Id.edtLatitude);
            longTv = (EditText)geoLocationLayout.FindViewById(Resource.Id.edtLongitude);
            infoIcon = (ImageView)geoLocationLayout.FindViewById(Resource.Id.infoIcon);
            tool_tip_tv = geoLocationLayout.FindViewById(Resource.Id.tvTooltipAudit) as TextView;
            li_ll = geoLocationLayout.FindViewById(Resource.Id.li_ll) as RelativeLayout;

            // Handlers are attached once here; SetGeoLocationData detaches and reattaches the
            // latitude and longitude ones around clearing the boxes.
            freeTextEdit.TextChanged += ValueTextChanged;
            latTv.TextChanged += LatitudeTextChage;
            longTv.TextChanged += LongtitudeTextChange;

            _toolTipsManager = new ToolTipsManager();
            locationMain = itemView.FindViewById<LinearLayout>(Resource.Id.llMaster);

            // Tapping the row background hides the soft keyboard, which needs the activity from
            // SetContext.
            locationMain.Click += OnHideKeyBoard;
            // AdapterPosition is read when the click happens, not when the holder is built, so the
            // reported position follows rebinding.
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });


        }

        /// <summary>
        /// Opens the option dialog only for "Pick Text" fields, using newlist as SetPickTextAdapter
        /// last filled it; for other field types a tap only hides the keyboard.
        /// </summary>
        protected void DropDownClick(object sender, EventArgs e)
        {
            OnHideKeyBoard(sender, e);
            if (auditDatafield.FieldType == "Pick Text")
            {
                SetItemsToDialog(auditDatafield.FieldLabel, newlist);
            }
        }

        /// <summary>
        /// Builds a new dialog on every call, with a vertical list of the options. Here list is the
        /// AuditOptions parameter, not the string field of the same name. A tap goes to
        /// SelectedItem, whose position indexes newlist, so the list passed in must be newlist in
        /// the same order.
        /// </summary>
        private void SetItemsToDialog(string distitle, List<AuditOptions> list)
        {
            View view = activity.LayoutInflater.Inflate(Resource.Layout.DailogPickListItem, null);
            builder = new AlertDialog.Builder(activity).Create();
            builder.SetView(view);
            builder.SetCanceledOnTouchOutside(true);
            TextView dialogtitle = view.FindViewById<TextView>(Resource.Id.titleTV);
            dialogtitle.Text = distitle;

            RecyclerView dialogRecycler = (RecyclerView)view.FindViewById(Resource.Id.ManuFacture_recycle);
            RecyclerView.LayoutManager mLayoutManager = new LinearLayoutManager(activity, LinearLayoutManager.Vertical, false);
            dialogRecycler.SetLayoutManager(mLayoutManager);
            // ToList gives the adapter its own list, so a later rebind that replaces newlist does
            // not change the rows of a dialog already open.
            auditadapter = new ListAdapter<AuditOptions, FilterItemViewHolder>(list.ToList(),
                 (AuditOptions cutsID, FilterItemViewHolder holder) => { holder.SetData(cutsID, false); },
                 Resource.Layout.MF_Item, (index, data) =>
                 {
                     SelectedItem(index, data);
                 }, false);
            dialogRecycler.SetAdapter(auditadapter);
            Button doneButton = view.FindViewById<Button>(Resource.Id.cust_doneTV);
            doneButton.Text = AlteRix.DisplayStrings.Common.Done.Localised();
            doneButton.Click += (object c, EventArgs d) =>
            {
                // An empty SItem means no option has been chosen, so the dialog stays open and a
                // prompt is shown.
                if (SItem == "")
                {
                    Toast.MakeText(activity, "Please select state/province", ToastLength.Short).Show();
                }
                else
                {

                    edittext.Text = SItem;
                    SItem = "";
                    builder.Cancel();
                }
            };
            Button btnCancel = view.FindViewById<Button>(Resource.Id.cust_btnCancel);
            btnCancel.Text = AlteRix.DisplayStrings.Common.Cancel.Localised();

            // Cancel closes the dialog without touching edittext or the view model.
            btnCancel.Click += (object c, EventArgs d) =>
            {
                builder.Cancel();
            };
            builder.Show();

        }
        protected void ValueTextChanged(object sender, TextChangedEventArgs e)
        {
            //Auditdatafield can be null, so return
            if (auditDatafield == null)
            {
                return;
            }

            //If auditDatafield is null already, then implies the view has gotta recycled
            //this has nothing to do with the current auditfield.
            //These null checks and auditFields null checks are only to check for right data field value text changed.
            if (auditDatafield.FieldType == "DataFieldString")
            {
                // Each keystroke sends the full current text to the view model for this row's
                // position.
                locationInformationViewModel.UpdateSelectedStringField(AdapterPosition, freeTextEdit.Text);
            }

        }


        protected void EditTextValueChange(object sender, TextChangedEventArgs e)
        {
            //Auditdatafield can be null, so return
            if (auditDatafield == null)
            {
                return;
            }

            //If auditDatafield is null already, then implies the view has gotta recycled
            //this has nothing to do with the current auditfield.
            //These null checks and auditFields null checks are only to check for right data field value text changed.
            if (auditDatafield.FieldType == "Pick Text")
            {

                // Programmatic assignments from SetPickTextData, SelectedItem and the done button
                // land here too, so they pass the text on in the same way.
                locationInformationViewModel.AddPickListValues(AdapterPosition, e.Text.ToString());
            }

        }

        protected void LatitudeTextChage(object sender, TextChangedEventArgs e)
        {
            //Auditdatafield can be null, so return
            if (auditDatafield == null)
            {
                return;
            }

            //If auditDatafield is null already, then implies the view has gotta recycled
            //this has nothing to do with the current auditfield.
            //These null checks and auditFields null checks are only to check for right data field value text changed.
            if (auditDatafield.FieldType == "Geo Location")
            {
                // Sends the whole latitude text on each change; SetGeoLocationData keeps this
                // handler detached while it clears the box.
                locationInformationViewModel.UpdateLatStringField(AdapterPosition, latTv.Text);
            }

        }
        protected void LongtitudeTextChange(object sender, TextChangedEventArgs e)
        {
            //Auditdatafield can be null, so return
            if (auditDatafield == null)
            {
                return;
            }

            //If auditDatafield is null already, then implies the view has gotta recycled
            //this has nothing to do with the current auditfield.
            //These null checks and auditFields null checks are only to check for right data field value text changed.
            if (auditDatafield.FieldType == "Geo Location")
            {
                // Same pattern as the latitude handler, for the longitude box.
                locationInformationViewModel.UpdateLongStringField(AdapterPosition, longTv.Text);
            }

        }
        /// <summary>
        /// Supplies the activity that the adapters built in SetData, the dialog and keyboard hiding
        /// rely on; the child list gets its vertical layout manager only here.
        /// </summary>
        public void SetContext(Activity activity)
        {
            this.activity = activity;
            LayoutManager = new LinearLayoutManager(activity);
            childRecycler.SetLayoutManager(LayoutManager);
            childRecycler.HasFixedSize = true;
            childRecycler.NestedScrollingEnabled = true;
        }

        /// <summary>
        /// Stores the field and view model before filling the views, so text-changed events raised
        /// by the fills already see the new field. Any exception during binding is swallowed. A
        /// FieldType matching none of the four cases changes no views, leaving them as the previous
        /// binding set them.
        /// </summary>
        public void SetData(AuditDatafield auditDatafieldm, LocationInformationViewModel locationInformationViewModel)
        {
            try
            {
                auditDatafield = auditDatafieldm;
                this.locationInformationViewModel = locationInformationViewModel;

                switch (auditDatafield.FieldType)
                {
                    case "DataFieldString":
                        // Content Description
                        freeTextlable.ContentDescription = $"lbl{auditDatafield.FieldLabel}";
                        // For example, label "City" on an editable field gives
                        // "txtCityIsEnableFalse", since bool.ToString() yields "False".
                        freeTextEdit.ContentDescription = $"txt{auditDatafield.FieldLabel}IsEnable{auditDatafield.ReadOnly.ToString()}";

                        SetShortTextData();
                        break;

                    case "Geo Location":
                        // Content Description
                        infoIcon.ContentDescription = $"img{auditDatafield.FieldLabel}";
                        geoLocationLable.ContentDescription = $"lbl{auditDatafield.FieldLabel}";
                        latTv.ContentDescription = $"txtLat{auditDatafield.FieldLabel}IsEnable{auditDatafield.ReadOnly.ToString()}";
                        longTv.ContentDescription = $"txtLong{auditDatafield.FieldLabel}IsEnable{auditDatafield.ReadOnly.ToString()}";

                        SetGeoLocationData();
                        break;

                    case "DataFieldPickList":
                        // Content Description
                        pickListLable.ContentDescription = $"lbl{auditDatafield.FieldLabel}";
                        pickListSpinner.ContentDescription = $"spn{auditDatafield.FieldLabel}IsEnable{auditDatafield.ReadOnly.ToString()}";

                        SetPickListData();
                        break;

                    case "Pick Text":
                        // Content Description
                        pickTextLable.ContentDescription = $"lbl{auditDatafield.FieldLabel}";
                        edittext.ContentDescription = $"txt{auditDatafield.FieldLabel}IsEnable{auditDatafield.ReadOnly.ToString()}";

                        SetPickTextData();
                        break;
                }
            }
            catch (System.Exception)
            {

            }

        }

        /// <summary>
        /// Shows the pick-list layout in autocomplete form: the spinner is hidden and, only when
        /// options exist, the text box and dropdown icon are shown and backed by
        /// SetPickTextAdapter.
        /// </summary>
        private void SetPickTextData()
        {
            pickListSpinner.Visibility = ViewStates.Gone;
            freeTextLayout.Visibility = ViewStates.Gone;
            pickListLayout.Visibility = ViewStates.Visible;
            geoLocationLayout.Visibility = ViewStates.Gone;
            if (auditDatafield.IsMandatory)
            {
                pickTextRequired.Visibility = ViewStates.Visible;
            }
            else
            {
                pickTextRequired.Visibility = ViewStates.Gone;
            }
            pickTextLable.Text = auditDatafield.FieldLabel;


            if (auditDatafield.Value != null && auditDatafield.Value.ValueDict != null)
            {
                // Assigning the stored display value raises EditTextValueChange, which passes it
                // to AddPickListValues for this row.
                edittext.Text = auditDatafield.Value.ValueDict.DisplayValue;
            }

            if (auditDatafield.Options != null && auditDatafield.Options.Count > 0)
            {
                SetPickTextAdapter(auditDatafield.Options);
                SpnMultiTest.Visibility = ViewStates.Gone;
                edittext.Visibility = ViewStates.Visible;
                dropdownIcon.Visibility = ViewStates.Visible;
            }

            if (auditDatafield.ReadOnly)
            {
                // SetFocusable(ViewFocusability) is the API level 26 form; if the call throws, the
                // older Focusable and FocusableInTouchMode properties are set instead.
                try
                {
                    edittext.SetFocusable(ViewFocusability.NotFocusable);
                }
                catch (System.Exception)
                {
                    edittext.Focusable = false;
                    edittext.FocusableInTouchMode = false;
                }
                edittext.SetBackgroundResource(Resource.Drawable.editbox_background_normal_readonly);
            }
            else
            {
                try
                {
                    edittext.SetFocusable(ViewFocusability.Focusable);
                }
                catch (System.Exception)
                {
                    edittext.Focusable = true;
                    edittext.FocusableInTouchMode = true;
                }
                edittext.SetBackgroundResource(Resource.Drawable.editbox_background_audit);
            }

        }



        /// <summary>
        /// Replaces newlist and list with the given options and their display strings, in matching
        /// order, and backs the autocomplete box with the strings.
        /// </summary>
        private void SetPickTextAdapter(IList<AuditOptions> options)
        {
            newlist = options.ToList();
            list = options.Select(x => x.DisplayValue).ToList();
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(activity, Resource.Layout.DestinationItem, Resource.Id.destinationTV, list);
            edittext.Adapter = adapter;

            // Autocomplete positions refer to the filtered suggestions, so the chosen string is
            // mapped back to its index in the full list. IndexOf returns the first match: with
            // display values A, B, A, picking the second A reports index 0.
            edittext.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                //Auditdatafield can be null, so return
                if (auditDatafield == null)
                {
                    return;
                }

                //If auditDatafield is null already, then implies the view has gotta recycled
                //this has nothing to do with the current auditfield.
                //These null checks and auditFields null checks are only to check for right data field value text changed.
                if (auditDatafield.FieldType == "Pick Text")
                {
                    locationInformationViewModel.UpdatePickListValues(list.IndexOf(e.Parent.GetItemAtPosition(e.Position).ToString()), AdapterPosition);
                }


            };

        }

        /// <summary>
        /// Handles a tap in the dialog. Position indexes newlist, and its display value goes into
        /// edittext, which also raises EditTextValueChange. The option index is then reported with
        /// this row's position, SItem is cleared and the dialog closes.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            SItem = newlist[arg2.Position].DisplayValue;
            edittext.Text = SItem;
            locationInformationViewModel.UpdatePickListValues(arg2.Position, AdapterPosition);
            SItem = "";
            builder.Cancel();
        }

        /// <summary>
        /// Shows a spinner when the field has options, and otherwise falls back to the free-entry
        /// text box holding the stored display value.
        /// </summary>
        private void SetPickListData()
        {
            freeTextLayout.Visibility = ViewStates.Gone;
            pickListLayout.Visibility = ViewStates.Visible;
            geoLocationLayout.Visibility = ViewStates.Gone;
            if (auditDatafield.IsMandatory)
            {
                pickListRequired.Visibility = ViewStates.Visible;
            }
            else
            {
                pickListRequired.Visibility = ViewStates.Gone;
            }
            pickListLable.Text = auditDatafield.FieldLabel;


            List<string> data = new List<string>();

            // Stays -1 when there is no stored value or it matches no option.
            int selectedPosition = -1;

            if (auditDatafield.Options != null && auditDatafield.Options.Count > 0)
            {

                for (int i = 0; i < auditDatafield.Options.Count; i++)
                {
                    // The loop does not stop at a match, so the last option with an equal
                    // DisplayValue wins: with A, B, A and a stored A, selectedPosition becomes 2.
                    if (auditDatafield.Value != null && auditDatafield.Value.ValueDict != null && auditDatafield.Options[i].DisplayValue.Equals(auditDatafield.Value.ValueDict.DisplayValue))
                        selectedPosition = i;
                    data.Add(auditDatafield.Options[i].DisplayValue);
                }

                ArrayAdapter<string> adapter = new ArrayAdapter<string>(activity, Resource.Layout.Spinner, Resource.Id.SpinnerItemtext, data);
                pickListSpinner.Adapter = adapter;
                pickListSpinner.SetSelection(selectedPosition);

                recycleRL.Visibility = ViewStates.Gone;
                edittext.Visibility = ViewStates.Gone;
                pickListSpinner.Visibility = ViewStates.Visible;

                pickListLayout.Visibility = ViewStates.Visible;

                // Read-only here disables the spinner rather than changing focusability, and swaps
                // its background.
                if (auditDatafield.ReadOnly)
                {
                    pickListSpinner.Enabled = false;
                    pickListSpinner.SetBackgroundResource(Resource.Drawable.editbox_background_normal_readonly);
                }
                else
                {
                    pickListSpinner.Enabled = true;
                    pickListSpinner.SetBackgroundResource(Resource.Drawable.editbox_background_audit);
                }

            }
            else
            {
                // No options, so the user types the value directly into the text box instead of
                // choosing it.
                edittext.Visibility = ViewStates.Visible;

                pickListSpinner.Visibility = ViewStates.Gone;
                pickListLayout.Visibility = ViewStates.Visible;

                if (auditDatafield.Value != null && auditDatafield.Value.ValueDict != null)
                {
                    edittext.Text = auditDatafield.Value.ValueDict.DisplayValue;
                }


                if (auditDatafield.ReadOnly)
                {
                    // Same focusability fallback as in SetPickTextData.
                    try
                    {
                        edittext.SetFocusable(ViewFocusability.NotFocusable);
                    }
                    catch (System.Exception)
                    {
                        edittext.Focusable = false;
                        edittext.FocusableInTouchMode = false;
                    }
                    edittext.SetBackgroundResource(Resource.Drawable.editbox_background_normal_readonly);
                }
                else
                {
                    try
                    {
                        edittext.SetFocusable(ViewFocusability.Focusable);
                    }
                    catch (System.Exception)
                    {
                        edittext.Focusable = true;
                        edittext.FocusableInTouchMode = true;
                    }

                    edittext.SetBackgroundResource(Resource.Drawable.editbox_background_audit);
                }
            }

        }

        /// <summary>
        /// Shows the latitude/longitude layout, sets focusability from ReadOnly, loads the stored
        /// coordinates or the placeholder hints, and limits both boxes to signed decimal input.
        /// </summary>
        private void SetGeoLocationData()
        {
            freeTextLayout.Visibility = ViewStates.Gone;
            pickListLayout.Visibility = ViewStates.Gone;
            geoLocationLayout.Visibility = ViewStates.Visible;
            geoLocationLable.Text = auditDatafield.FieldLabel;
            // Removing before adding keeps exactly one InfoIconClick handler however often the row
            // is rebound.
            infoIcon.Click -= InfoIconClick;
            infoIcon.Click += InfoIconClick;



            if (auditDatafield.ReadOnly)
            {
                try
                {
                    latTv.SetFocusable(ViewFocusability.NotFocusable);
                }
                catch (System.Exception)
                {
                    latTv.Focusable = false;
                    latTv.FocusableInTouchMode = false;
                }
                latTv.SetBackgroundResource(Resource.Drawable.editbox_background_normal_readonly);
                try
                {
                    longTv.SetFocusable(ViewFocusability.NotFocusable);
                }
                catch (System.Exception)
                {
                    longTv.Focusable = false;
                    longTv.FocusableInTouchMode = false;
                }
                longTv.SetBackgroundResource(Resource.Drawable.editbox_background_normal_readonly);
            }
            else
            {
                try
                {
                    latTv.SetFocusable(ViewFocusability.Focusable);
                }
                catch (System.Exception)
                {
                    latTv.Focusable = true;
                    latTv.FocusableInTouchMode = true;
                }
                try
                {
                    longTv.SetFocusable(ViewFocusability.Focusable);
                }
                catch (System.Exception)
                {
                    longTv.Focusable = true;
                    longTv.FocusableInTouchMode = true;
                }
            }


            // Both handlers are detached while the boxes are cleared, so clearing sends no empty
            // coordinates to the view model. They are reattached before the stored values are
            // written, so those assignments do reach it.
            latTv.TextChanged -= LatitudeTextChage;
            longTv.TextChanged -= LongtitudeTextChange;
            latTv.Text = "";
            longTv.Text = "";
            latTv.TextChanged += LatitudeTextChage;
            longTv.TextChanged += LongtitudeTextChange;
            // With no Value at all, neither text nor hint is set here.
            if (auditDatafield.Value != null)
            {
                if (auditDatafield.Value.ValueGeoLocation != null)
                {
                    latTv.Text = auditDatafield.Value.ValueGeoLocation.Latitude;

                }
                else
                {
                    // No stored coordinates: the placeholder is shown as a hint and the box stays
                    // empty.
                    latTv.Hint = auditDatafield.GeoLocationPlaceHolder.Latitude;

                }

                if (auditDatafield.Value.ValueGeoLocation != null)
                {
                    longTv.Text = auditDatafield.Value.ValueGeoLocation.Longitude;
                }
                else
                {
                    longTv.Hint = auditDatafield.GeoLocationPlaceHolder.Longitude;

                }

            }

            // Lets the keyboard enter digits, a decimal point and a sign, e.g. -12.5;
            // SetRawInputType changes only the content type.
            latTv.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned);
            longTv.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned);
        }

        /// <summary>
        /// Shows the free-text layout with the stored ValueStr, focusability from ReadOnly, the
        /// placeholder hint and an optional length limit.
        /// </summary>
        private void SetShortTextData()
        {
            freeTextLayout.Visibility = ViewStates.Visible;
            pickListLayout.Visibility = ViewStates.Gone;
            geoLocationLayout.Visibility = ViewStates.Gone;

            if (auditDatafield.IsMandatory)
            {
                freeTextRequired.Visibility = ViewStates.Visible;
            }
            else
            {
                freeTextRequired.Visibility = ViewStates.Gone;
            }

            freeTextlable.Text = auditDatafield.FieldLabel;
            // Either assignment raises ValueTextChanged, which passes the value back through
            // UpdateSelectedStringField.
            if (auditDatafield.Value == null)
            {
                freeTextEdit.Text = "";
            }
            else
            {
                freeTextEdit.Text = auditDatafield.Value.ValueStr;
            }

            if (auditDatafield.FieldName == "Phone1" || auditDatafield.FieldName == "OtherPhone" || auditDatafield.FieldName == "PostalCode")
            {
                freeTextEdit.SetRawInputType(InputTypes.ClassText);
            }
            else
            {
                freeTextEdit.SetRawInputType(InputTypes.ClassText);
            }


            if (auditDatafield.ReadOnly)
            {
                try
                {
                    freeTextEdit.SetFocusable(ViewFocusability.NotFocusable);
                }
                catch (System.Exception)
                {
                    freeTextEdit.Focusable = false;
                    freeTextEdit.FocusableInTouchMode = false;
                }

                freeTextEdit.SetBackgroundResource(Resource.Drawable.editbox_background_normal_readonly);
            }
            else
            {
                try
                {
                    freeTextEdit.SetFocusable(ViewFocusability.Focusable);
                }
                catch (System.Exception)
                {
                    freeTextEdit.Focusable = true;
                    freeTextEdit.FocusableInTouchMode = true;
                }
            }

            freeTextEdit.Hint = auditDatafield.PlaceHolder;
            // A limit of 10, for example, stops input at 10 characters; the empty filter array
            // otherwise removes a limit left by the field previously bound to this recycled row.
            if (auditDatafield.MaximumCharLimit.HasValue)
                freeTextEdit.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(auditDatafield.MaximumCharLimit.Value) });
            else
                freeTextEdit.SetFilters(new IInputFilter[0]);

        }
        /// <summary>
        /// Dismisses menu when the item with id 1 is chosen; other items are ignored.
        /// </summary>
        private void Popupmenu_MenuItemClick(object sender, AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == 1)
            {
                menu.Dismiss();
            }
        }

        /// <summary>
        /// Toggles the tooltip text under the geo-location label; hiding it also sets li_ll back to
        /// wrap-content height.
        /// </summary>
        private void InfoIconClick(object sender, EventArgs e)
        {
            if (toolTipVisible)
            {
                tool_tip_tv.Visibility = ViewStates.Gone;
                toolTipVisible = false;
                li_ll.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;

            }
            else
            {
                tool_tip_tv.Text = AlteRix.DisplayStrings.AuditDetailsSection.ToolTipText.Localised();
                tool_tip_tv.Visibility = ViewStates.Visible;
                toolTipVisible = true;
            }
        }

        /// <summary>
        /// Hides the soft keyboard for whichever view has focus; if the activity or its focused
        /// view is missing, the resulting exception is written to the console instead.
        /// </summary>
        public void OnHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                // NotAlways hides the keyboard unless it was shown with the forced flag.
                inputMethodManager.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex);
            }
        }

        /// <summary>
        /// Required by ToolTipsManager.ITipListener; nothing needs doing when a tip is dismissed.
        /// </summary>
        public void OnTipDismissed(View p0, int p1, bool p2)
        {

        }
    }
}
