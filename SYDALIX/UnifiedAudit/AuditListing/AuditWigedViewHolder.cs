/*
 * Binds one audit data field into a recycled list row that holds several alternative sub-layouts
 * (free text, rich text, pick list, geolocation and a question header), showing only the one that
 * fits the field. The constructor resolves every child view once and wires the row click. SetData
 * stores the field in auditDatafield and then dispatches on its FieldType string to one Set*
 * method. That method hides the other sub-layouts and fills the label, required marker and value
 * of the visible one. Because holders are reused, each Set* method resets every property it
 * touches rather than relying on defaults.
 */
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using Xamarin.Essentials;

namespace SYDALIX.UnifiedAudit.AuditListing
{
    internal class AuditWigedViewHolder : RecyclerView.ViewHolder
    {
        #region controls
        ImageView allAnsweredImg;
        TextView question;
        /// <summary>
        /// Picks the answered or not-answered drawable in SetIsAllAnsweredImg; the constructor
        /// reads it once, while it is still false.
        /// </summary>
        bool IsQuestionAnswered = false;
        Android.App.Activity activity;
        /// <summary>
        /// The field last passed to SetData; every Set* method reads it, so SetData must assign it
        /// before dispatching.
        /// </summary>
        AuditDatafield auditDatafield;


        LinearLayout locationLL;
        View freeTextLayout;
        View pickListLayout;
        View questionLayout;
        View richTextLayout;
        TextView richTextlable;
        TextView richTextRequired;
        TextView freeTextlable;
        TextView freeTextRequired;
        TextView geoLocationLable;
        TextView pickListLable;
        TextView pickListRequired;
        TextView pickTextLable;
        TextView pickTextRequired;
        TextView latTv, longTv, tool_tip_tv;
        EditText freeTextEdit;
        EditText richTextEdit;
        Spinner pickListSpinner;
        Spinner pickTextSpinner;
        ImageView infoIcon;
        LinearLayout geoLocationLayout;
        #endregion
        public AuditWigedViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            // The sub-layouts are found first because their children reuse the same ids (lbl,
            // required, freeTextEdit, spinner); searching inside each sub-layout picks that
            // layout's own instance.
            locationLL = itemView.FindViewById<LinearLayout>(Resource.Id.locationLL);
            freeTextLayout = itemView.FindViewById<View>(Resource.Id.freeTextLayout);
            pickListLayout = itemView.FindViewById<View>(Resource.Id.pickListLayout);
            geoLocationLayout = (LinearLayout)itemView.FindViewById(Resource.Id.geoLocationLayout);
            questionLayout = (View)itemView.FindViewById(Resource.Id.questionlayout);
            richTextLayout = (View)itemView.FindViewById(Resource.Id.richTextLayout);
            //freetex
            freeTextlable = (TextView)freeTextLayout.FindViewById(Resource.Id.lbl);
            freeTextRequired = (TextView)freeTextLayout.FindViewById(Resource.Id.required);
            freeTextEdit = (EditText)freeTextLayout.FindViewById(Resource.Id.freeTextEdit);
            //rich text
            richTextlable = (TextView)richTextLayout.FindViewById(Resource.Id.lbl);
            richTextRequired = (TextView)richTextLayout.FindViewById(Resource.Id.required);
            richTextEdit = (EditText)richTextLayout.FindViewById(Resource.Id.freeTextEdit);

            //pickList
            pickListLable = (TextView)pickListLayout.FindViewById(Resource.Id.lbl);
            pickListRequired = (TextView)pickListLayout.FindViewById(Resource.Id.required);
            pickListSpinner = (Spinner)pickListLayout.FindViewById(Resource.Id.spinner);

            //pickTextList
            pickTextLable = (TextView)pickListLayout.FindViewById(Resource.Id.lbl);
            pickTextRequired = (TextView)pickListLayout.FindViewById(Resource.Id.required);
            pickTextSpinner = (Spinner)pickListLayout.FindViewById(Resource.Id.spinner);

            //geolocation
            geoLocationLable = (TextView)geoLocationLayout.FindViewById(Resource.Id.lbl);
            latTv = (TextView)geoLocationLayout.FindViewById(Resource.Id.latTv);
            longTv = (TextView)geoLocationLayout.FindViewById(Resource.Id.longTv);
            infoIcon = (ImageView)geoLocationLayout.FindViewById(Resource.Id.infoIcon);
            tool_tip_tv = (TextView)geoLocationLayout.FindViewById(Resource.Id.tool_tip_tv);

            allAnsweredImg = (ImageView)questionLayout.FindViewById(Resource.Id.allAnsweredIconIMG);
            question = (TextView)questionLayout.FindViewById(Resource.Id.questionTV);
            SetIsAllAnsweredImg();

            // AdapterPosition is read when the click happens, not when the holder is built, so the
            // reported position follows the row after inserts or moves.
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
        private void SetIsAllAnsweredImg()
        {
            allAnsweredImg.SetBackgroundResource(IsQuestionAnswered ? Resource.Drawable.AllAnsweredLogo : Resource.Drawable.NotAllAnsweredLogo);
        }

        /// <summary>
        /// Only the six listed FieldType strings are handled; any other value runs no branch and
        /// leaves the row showing whatever the previous bound field set up. Both "DataFieldString"
        /// and "Free Text" use the free-text layout.
        /// </summary>
        internal void SetData(AuditDatafield data)
        {
            auditDatafield = data;
            switch (auditDatafield.FieldType)
            {
                case "DataFieldString":
                    SetFreeTextLayoutData();
                    break;
                case "Free Text":
                    SetFreeTextLayoutData();
                    break;
                case "DataFieldHtml":
                    SetRichTextLayoutData();
                    break;
                case "DataFieldPickList":
                    SetPickListLayout();
                    break;
                case "Pick Text":
                    SetPickTextLAyout();
                    break;
                case "Geo Location":
                    SetGeoLocationLayout();
                    break;
            }
        }

        /// <summary>
        /// Fills the shared pick-list sub-layout for a "Pick Text" field; apart from using the
        /// pickText fields, which resolve to the same views, it runs the same steps as
        /// SetPickListLayout.
        /// </summary>
        private void SetPickTextLAyout()
        {
            richTextLayout.Visibility = ViewStates.Gone;
            questionLayout.Visibility = ViewStates.Gone;
            freeTextLayout.Visibility = ViewStates.Gone;
            pickListLayout.Visibility = ViewStates.Visible;
            geoLocationLayout.Visibility = ViewStates.Gone;
            if (auditDatafield.IsMandatory)
                pickTextRequired.Visibility = ViewStates.Visible;
            else
                pickTextRequired.Visibility = ViewStates.Gone;
            pickTextLable.Text = auditDatafield.FieldLabel;
            var itemList = new List<string>();
            int selectedItemposition = -1;
            // The loop both builds the display strings and finds the stored value; it does not
            // break on a match, so with duplicate display values the last one wins. For example,
            // options ["A","B","A"] with stored "A" give index 2.
            for (int i = 0; i < auditDatafield.Options.Count; i++)
            {
                // With no stored value or no ValueDict, no option matches and the selection index
                // stays -1.
                if (auditDatafield.Value != null && auditDatafield.Value.ValueDict != null)
                {
                    if (auditDatafield.Options[i].DisplayValue.Equals(auditDatafield.Value.ValueDict.DisplayValue))
                    {
                        selectedItemposition = i;
                    }
                }
                itemList.Add(auditDatafield.Options[i].DisplayValue);
            }
            // The ArrayAdapter uses the SpinnerItem row layout and writes each string into its
            // filterTextView.
            var adapter = new ArrayAdapter<string>(ItemView.Context, Resource.Layout.SpinnerItem, Resource.Id.filterTextView, itemList);
            pickListSpinner.Adapter = adapter;
            pickListSpinner.SetSelection(selectedItemposition);
        }
        /// <summary>
        /// Shows the pick-list sub-layout, sets the required marker from IsMandatory, and fills the
        /// spinner with the options' DisplayValue strings, preselecting the option that equals the
        /// stored ValueDict.DisplayValue.
        /// </summary>
        private void SetPickListLayout()
        {
            richTextLayout.Visibility = ViewStates.Gone;
            questionLayout.Visibility = ViewStates.Gone;
            freeTextLayout.Visibility = ViewStates.Gone;
            pickListLayout.Visibility = ViewStates.Visible;
            geoLocationLayout.Visibility = ViewStates.Gone;
            if (auditDatafield.IsMandatory)
                pickListRequired.Visibility = ViewStates.Visible;
            else
                pickListRequired.Visibility = ViewStates.Gone;
            pickListLable.Text = auditDatafield.FieldLabel;
            var itemList = new List<string>();
            int selectedItemposition = -1;
            for (int i = 0; i < auditDatafield.Options.Count; i++)
            {
                if (auditDatafield.Value != null && auditDatafield.Value.ValueDict != null)
                {
                    if (auditDatafield.Options[i].DisplayValue.Equals(auditDatafield.Value.ValueDict.DisplayValue))
                    {
                        selectedItemposition = i;
                    }
                }
                itemList.Add(auditDatafield.Options[i].DisplayValue);
            }
            var adapter = new ArrayAdapter<string>(ItemView.Context, Resource.Layout.SpinnerItem, Resource.Id.filterTextView, itemList);
            pickListSpinner.Adapter = adapter;
            pickListSpinner.SetSelection(selectedItemposition);
        }
        /// <summary>
        /// Geolocation rows set only the label and the latitude/longitude hints from
        /// GeoLocationPlaceHolder; no required marker or stored coordinates are applied here.
        /// </summary>
        private void SetGeoLocationLayout()
        {
            richTextLayout.Visibility = ViewStates.Gone;
            questionLayout.Visibility = ViewStates.Gone;
            freeTextLayout.Visibility = ViewStates.Gone;
            pickListLayout.Visibility = ViewStates.Gone;
            geoLocationLayout.Visibility = ViewStates.Visible;
            geoLocationLable.Text = auditDatafield.FieldLabel;
           
            latTv.Hint = auditDatafield.GeoLocationPlaceHolder.Latitude;
            longTv.Hint = auditDatafield.GeoLocationPlaceHolder.Longitude;
        }
        private void SetFreeTextLayoutData()
        {
            freeTextLayout.Visibility = ViewStates.Visible;
            pickListLayout.Visibility = ViewStates.Gone;
            geoLocationLayout.Visibility = ViewStates.Gone;
            richTextLayout.Visibility = ViewStates.Gone;
            questionLayout.Visibility = ViewStates.Gone;
            if (auditDatafield.IsMandatory)
                freeTextRequired.Visibility = ViewStates.Visible;
            else
                freeTextRequired.Visibility = ViewStates.Gone;
            freeTextlable.Text = auditDatafield.FieldLabel;
            // A null Value clears the edit text, so a recycled row does not keep a previous
            // field's text.
            if (auditDatafield.Value == null)
                freeTextEdit.Text = "";
            else
                freeTextEdit.Text = auditDatafield.Value.ValueStr;
            // Only the fields named exactly "Phone1" or "OtherPhone" get numeric input; every
            // other field is set back to text input, which undoes a numeric type left over from a
            // reused row.
            if (auditDatafield.FieldName == "Phone1" || auditDatafield.FieldName == "OtherPhone")
            {
                freeTextEdit.SetRawInputType(InputTypes.ClassNumber);
            }
            else
            {
                freeTextEdit.SetRawInputType(InputTypes.ClassText);
            }
            freeTextEdit.Hint = auditDatafield.PlaceHolder;
            // A MaximumCharLimit installs a length filter of that size; without one, an empty
            // filter array removes any limit a previous binding installed.
            if (auditDatafield.MaximumCharLimit.HasValue)
                freeTextEdit.SetFilters(new IInputFilter[] { new InputFilterLengthFilter((int)auditDatafield.MaximumCharLimit.Value) });
            else
                freeTextEdit.SetFilters(new IInputFilter[0]);

        }
        /// <summary>
        /// Mirrors SetFreeTextLayoutData step for step but targets the rich-text sub-layout's
        /// label, required marker and edit box; the value goes in as plain ValueStr text.
        /// </summary>
        private void SetRichTextLayoutData()
        {

            richTextLayout.Visibility = ViewStates.Visible;
            questionLayout.Visibility = ViewStates.Gone;
            freeTextLayout.Visibility = ViewStates.Gone;
            pickListLayout.Visibility = ViewStates.Gone;
            geoLocationLayout.Visibility = ViewStates.Gone;
            if (auditDatafield.IsMandatory)
                richTextRequired.Visibility = ViewStates.Visible;
            else
                richTextRequired.Visibility = ViewStates.Gone;
            richTextlable.Text = auditDatafield.FieldLabel;
            if (auditDatafield.Value == null)
                richTextEdit.Text = "";
            else
                richTextEdit.Text = auditDatafield.Value.ValueStr;
            if (auditDatafield.FieldName == "Phone1" || auditDatafield.FieldName == "OtherPhone")
            {
                richTextEdit.SetRawInputType(InputTypes.ClassNumber);
            }
            else
            {
                richTextEdit.SetRawInputType(InputTypes.ClassText);
            }
            richTextEdit.Hint = auditDatafield.PlaceHolder;
            if (auditDatafield.MaximumCharLimit.HasValue)
                richTextEdit.SetFilters(new IInputFilter[] { new InputFilterLengthFilter((int)auditDatafield.MaximumCharLimit.Value) });
            else
                richTextEdit.SetFilters(new IInputFilter[0]);
        }
    }
}
