/*
 * Binds one profile data field to a list row that shows either a text box or a drop-down spinner.
 * SetMyProfileDetailEdit binds it in edit mode and SetMyProfileDetails in display mode. Edits flow
 * back through MyProfileViewModel: text changes on DataFieldString fields call
 * UpdateSelectedStringField, and spinner selections on Drop Down fields call UpdatePickListValues,
 * both keyed by the holder's AdapterPosition. SetContext has to run before a Drop Down field is
 * bound in edit mode and before the keyboard-hiding tap, because both use the stored Activity.
 */
using System;
using Android.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AlteRix;
using AndroidX.RecyclerView.Widget;
 
namespace SYDALIX.UnifiedAudit.MyProfile
{
    [Activity(Label = "MyProfileViewHolder")]
    public class MyProfileViewHolder : RecyclerView.ViewHolder
    {


        /// <summary>
        /// Stays null until a bind method runs, and both change handlers return early while it is
        /// null.
        /// </summary>
        AuditDatafield dataFields;
        MyProfileViewModel myProfileViewModel;
        Activity activity;


        private TextView LabelMyprof, defaultLable, required_tv;
        private EditText DisplayTextMyprof;
        private Spinner spinner;
        private RelativeLayout spinnerRl;
        private LinearLayout llmyprofMain;
        /// <summary>
        /// Whole-row taps report the position given at construction time, not the holder's current
        /// AdapterPosition.
        /// </summary>
        public MyProfileViewHolder(View itemView, Action<SYDALIX.ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            spinnerRl = itemView.FindViewById<RelativeLayout>(Resource.Id.spinnerRl);
            LabelMyprof = itemView.FindViewById<TextView>(Resource.Id.tv_questionname);
            defaultLable = itemView.FindViewById<TextView>(Resource.Id.TvDefaultLabel);
            required_tv = itemView.FindViewById<TextView>(Resource.Id.tv_required);
            DisplayTextMyprof = itemView.FindViewById<EditText>(Resource.Id.txt_myprof);
            DisplayTextMyprof.TextChanged += ValueTextChanged;
            spinner = itemView.FindViewById<Spinner>(Resource.Id.spinn_myprof);
            spinner.ItemSelected += ItemSelected;
            llmyprofMain = (LinearLayout)itemView.FindViewById(Resource.Id.hidllmyprof);
            llmyprofMain.Click += onHideKeyBoard;
            itemView.Click += (sender, e) => {
                clickListener(new SYDALIX.ReusableListAdapter.ListAdapterClickEventArgs
                {
                    View = itemView,
                    Position = position
                });
            };
        }

        public void SetContext(Activity activity)
        {
            this.activity = activity;
        }

        /// <summary>
        /// e.Position is the index into the field's Options, because the spinner list is built in
        /// Options order.
        /// </summary>
        protected void ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {

            if (dataFields == null)
            {
                return;
            }

            if (dataFields.FieldType == "Drop Down")
            {
                myProfileViewModel.UpdatePickListValues(e.Position, AdapterPosition);

            }
        }


        /// <summary>
        /// Forwards the typed text only for DataFieldString fields. Drop Down fields are updated
        /// through ItemSelected instead.
        /// </summary>
        protected void ValueTextChanged(object sender, TextChangedEventArgs e)
        {
           
           
            if (dataFields == null)
            {
                return;
            }

            if (dataFields.FieldType == "DataFieldString")
            {


                myProfileViewModel.UpdateSelectedStringField(AdapterPosition, DisplayTextMyprof.Text);

            }
        }



        /// <summary>
        /// Edit-mode binding. The label is made focusable, and the required marker follows
        /// IsMandatory. The field type then decides whether the spinner or the text box is shown,
        /// and the read-only flag decides styling and the status label.
        /// </summary>
        public void SetMyProfileDetailEdit(AuditDatafield myprof_result,
                                MyProfileViewModel myProfileVM)
        {
            dataFields = myprof_result;

            myProfileViewModel = myProfileVM;

            LabelMyprof.Text = myprof_result.FieldLabel;

            // Calls the focusability overload first and falls back to the boolean Focusable and
            // FocusableInTouchMode properties if that call throws.
            try
            {
                LabelMyprof.SetFocusable(ViewFocusability.Focusable);
            }
            catch (Exception e)
            {
                LabelMyprof.Focusable = true;
                LabelMyprof.FocusableInTouchMode = true;
            }

            // Hide and Show required field   
            if (myprof_result.IsMandatory)
            {

                required_tv.Visibility = ViewStates.Visible;

            }
            else
            {

                required_tv.Visibility = ViewStates.Gone;

            }

            // Check if DropDown List or Not
            if (myprof_result.FieldType == "Drop Down")
            {

                var list = new System.Collections.Generic.List<String>();
                // Holds the index of the option matching the current value. It stays -1 when the
                // value is null or nothing matches.
                int defvalue = -1;
                for (int i = 0; i < myprof_result.Options.Count; i++)
                {
                    // Equals with a null argument is false, so a missing value or dictionary never
                    // matches. With duplicate display values, the last match wins. For example,
                    // options A, B, C with current value B give defvalue 1.
                    if (myprof_result.Options[i].DisplayValue.Equals(myprof_result.Value?.ValueDict?.DisplayValue))
                    {

                        defvalue = i;
                    }

                    list.Add(myprof_result.Options[i].DisplayValue);

                }



                // The adapter is created with the stored activity as its context, which SetContext
                // must have supplied.
                ArrayAdapter<String> adapter = new ArrayAdapter<String>(activity, Resource.Layout.listspinner_items, Resource.Id.drop_down_row_category, list);
                spinner.Adapter = adapter;
                spinner.SetPadding(5, 25, 50, 25);
                spinner.SetSelection(defvalue);
                DisplayTextMyprof.Visibility = ViewStates.Gone;
                spinnerRl.Visibility = ViewStates.Visible;
                // The content description is "spn" followed by the field label.
                spinner.ContentDescription = "spn" + myprof_result.FieldLabel;
            }
            else if (myprof_result.FieldType == "DataFieldString")
            {

                // The handler is detached while the text is filled in, so binding does not send
                // the stored value back through UpdateSelectedStringField. It is reattached after
                // the if/else.
                DisplayTextMyprof.TextChanged -= ValueTextChanged;
                if (myprof_result.Value != null)
                {
                    // If there is no value show a placeholder and description
                    if (myprof_result.Value.ValueStr == "")
                    {
                        DisplayTextMyprof.Text = "";
                        DisplayTextMyprof.Hint = myprof_result.PlaceHolder;
                        // An empty stored string is treated the same as a missing value: empty
                        // text, the placeholder as hint, and a description ending in "--".
                        DisplayTextMyprof.ContentDescription = "txt" + myprof_result.FieldLabel + "--";
                    }
                    // Set value and description
                    else
                    {
                        DisplayTextMyprof.Text = myprof_result.Value.ValueStr;
                        DisplayTextMyprof.ContentDescription = "txt" + myprof_result.FieldLabel + myprof_result.Value.ValueStr;
                    }
                }
                else
                {
                    // Set placeholder and description if there is no value
                    DisplayTextMyprof.Text = "";
                    DisplayTextMyprof.Hint = myprof_result.PlaceHolder;
                    DisplayTextMyprof.ContentDescription = "txt" + myprof_result.FieldLabel + "--";
                }
                DisplayTextMyprof.TextChanged += ValueTextChanged;

                DisplayTextMyprof.Visibility = ViewStates.Visible;
                spinnerRl.Visibility = ViewStates.Gone;
            }

            // check if its an editable field
            if (!myprof_result.ReadOnly && myprof_result.FieldType == "DataFieldString")
            {
                //Hide status label if its not a readonly field
                defaultLable.Visibility = ViewStates.Invisible;
                DisplayTextMyprof.SetBackgroundResource(Resource.Drawable.EditTextLine);
                DisplayTextMyprof.SetPadding(35, 25, 15, 25);

                if (myprof_result.MaximumCharLimit.HasValue)
                    DisplayTextMyprof.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(myprof_result.MaximumCharLimit.Value) });
                else
                    DisplayTextMyprof.SetFilters(new IInputFilter[0]);






            }
            // If its readonly
            else if (myprof_result.ReadOnly)
            {
                // For a ShortTextWithStatus field (Readonly)
                if (myprof_result.FieldType == "DataFieldString" && myprof_result.FieldName == "ShortTextWithStatus")
                {
                    // Show status
                    defaultLable.Text = myprof_result.Status.Value;
                    defaultLable.ContentDescription = "txt" + myprof_result.FieldLabel + myprof_result.Status.Value;
                    defaultLable.Visibility = ViewStates.Visible;

                    // Set to non editable by default
                    try
                    {
                        DisplayTextMyprof.SetFocusable(ViewFocusability.NotFocusable);
                    }
                    catch (Exception e)
                    {
                        DisplayTextMyprof.Focusable = false;
                        DisplayTextMyprof.FocusableInTouchMode = false;
                    }

                }
                else if (myprof_result.FieldType == "DataFieldString")
                {
                    // Show Status
                    defaultLable.Text = myprof_result.Status.Value;
                    defaultLable.ContentDescription = "txt" + myprof_result.FieldLabel + myprof_result.Status.Value;
                    defaultLable.Visibility = ViewStates.Invisible;

                    // Set to non editable by default
                    try
                    {
                        DisplayTextMyprof.SetFocusable(ViewFocusability.NotFocusable);
                    }
                    catch (Exception e)
                    {
                        DisplayTextMyprof.Focusable = false;
                        DisplayTextMyprof.FocusableInTouchMode = false;
                    }
                    // Set non editable line
                    DisplayTextMyprof.SetBackgroundResource(Resource.Drawable.bgRepeatLine);
                }
                else if (myprof_result.FieldType == "Drop Down")
                {

                    // Hide status
                    defaultLable.Visibility = ViewStates.Invisible;
                    // A read-only drop-down keeps its selection but cannot be changed.
                    spinner.Enabled = false;

                    spinner.SetBackgroundResource(Resource.Drawable.bgRepeatLine);

                }
            }

        }

        /// <summary>
        /// Display-mode binding. The label and the text box are both made non-focusable, and the
        /// value is shown as text, with "--" when it is missing or empty.
        /// </summary>
        public void SetMyProfileDetails(AuditDatafield myprof_result,
                                         MyProfileViewModel myProfileVM)
        {
            dataFields = myprof_result;

            myProfileViewModel = myProfileVM;

            LabelMyprof.Text = myprof_result.FieldLabel;

            try
            {
                LabelMyprof.SetFocusable(ViewFocusability.NotFocusable);
            }
            catch (Exception e)
            {
                LabelMyprof.Focusable = false;
                LabelMyprof.FocusableInTouchMode = false;
            }
            try
            {
                DisplayTextMyprof.SetFocusable(ViewFocusability.NotFocusable);


            }
            catch (Exception e)
            {
                DisplayTextMyprof.Focusable = false;
                DisplayTextMyprof.FocusableInTouchMode = false;
            }

            // The same detach-and-reattach guard as in edit mode keeps the "--" placeholder from
            // reaching the view model.
            DisplayTextMyprof.TextChanged -= ValueTextChanged;
            // If there is no value show a dash and description
            if (myprof_result.Value != null)
            {
                if (myprof_result.Value.ValueStr == "")
                {
                    DisplayTextMyprof.ContentDescription = "txt" + myprof_result.FieldLabel + "--";
                    DisplayTextMyprof.Text = "--";
                }
                else
                {
                    DisplayTextMyprof.ContentDescription = "txt" + myprof_result.FieldLabel + myprof_result.Value.ValueStr;
                    DisplayTextMyprof.Text = myprof_result.Value.ValueStr;

                }
            }
            else
            {
                DisplayTextMyprof.ContentDescription = "txt" + myprof_result.FieldLabel + "--";
                DisplayTextMyprof.Text = "--";
            }
            DisplayTextMyprof.TextChanged += ValueTextChanged;



            // Hide Status if its not readonly
            if (!myprof_result.ReadOnly)
            {
                defaultLable.Visibility = ViewStates.Invisible;
            }
            else if (myprof_result.FieldType == "DataFieldString")
            {
                // Show Status
                defaultLable.Text = myprof_result.Status.Value;
                defaultLable.ContentDescription = "txt" + myprof_result.FieldLabel + myprof_result.Status.Value;
                defaultLable.Visibility = ViewStates.Visible;
            }

            // If there is a PickList Value
            if (myprof_result.FieldType == "Drop Down")
            {
                DisplayTextMyprof.ContentDescription = "txt" + myprof_result.FieldLabel + myprof_result.Value?.ValueDict?.DisplayValue;
                DisplayTextMyprof.Text = myprof_result.Value?.ValueDict?.DisplayValue;

                DisplayTextMyprof.Visibility = ViewStates.Visible;

                spinnerRl.Visibility = ViewStates.Gone;

            }
            else if (myprof_result.FieldType == "DataFieldString")
            {

                DisplayTextMyprof.Visibility = ViewStates.Visible;
                spinnerRl.Visibility = ViewStates.Gone;
            }

        }



        /// <summary>
        /// Hides the keyboard using the activity's focused view. Any exception is caught and
        /// written to the console, including those raised when SetContext was never called or no
        /// view has focus.
        /// </summary>
        public void onHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                InputMethodManager inputManager = (InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception exception)
            {
                Console.Write("" + exception);
            }


        }

    }
}
