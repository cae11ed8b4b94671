/*
 * Android screen where the user picks a record type from a dropdown, can type a filter text,
 * searches system records of that type and marks records to return to the calling screen. OnCreate
 * builds the views, then asks the static ViewModel for the record types. Submit asks it for the
 * records of the chosen type, passes the trimmed text to RefreshSearchResults and binds the
 * results list. The SystemReferences list holds the current selection. Row binding reads it to
 * show each row's selected state, it decides whether Done is enabled, and Done serializes it into
 * the activity result.
 */
using Android.App;
using SYDALIX.Controller.BaseActivity;
using AlteRix;
using SYDALIX.ReusableListAdapter;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.Views;
using System;
using System.Net.Http;
using Android.Text;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System.Collections.Generic;
using SYDALIX.Views.RecordList;
using Android.Text.Style;
using Android.Content.PM;

namespace SYDALIX.Controller.Audit
{
    [Activity(Label = "SystemRecordListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SystemRecordListActivity : BaseActivity.BaseActivity
    {
        /// <summary>
        /// Current selection, toggled by SelectedRecord. Rows are matched with Contains, so
        /// membership depends on AuditSystemReferences equality. The list is emptied only by Modify
        /// Search.
        /// </summary>
        List<AuditSystemReferences> SystemReferences = new List<AuditSystemReferences>();

        TextView Norecord;
        ImageButton Done;


        /// <summary>
        /// Set only by SelectedRecordType and passed to CallSystemRecordsByType. Submit stays
        /// disabled while RecortType is empty, so normally a type has been chosen before a search.
        /// </summary>
        EventTypes RecordTypeSelected;

        RelativeLayout SearchRecordList;
        /// <summary>
        /// RecortType only displays the chosen type name and cannot be typed into. RecordText is
        /// the free-text filter read when results arrive.
        /// </summary>
        EditText RecortType, RecordText;

        RelativeLayout RecordTypeLayout;

        Button RecordTypeButton;
        Button SubmitButton;

        RelativeLayout RecordTypeRecyclerLayout;

        /// <summary>
        /// Static, so it is shared by every instance of this screen and must be assigned before
        /// OnCreate runs. If it is null, the type request throws inside the try and the
        /// server-error dialog is shown. Both adapters hold its EventsTypeList and
        /// SystemRecordSearchResults lists by reference, so changes to those lists appear after a
        /// notify call.
        /// </summary>
        public static AuditReferenceModel ViewModel; 

        RecyclerView RecordTypeRecycler;
        RecyclerView RecordListRecycler;

        ListAdapter<EventTypes, ListAdapterViewHolder> RecordTypeListAdapter;
        ListAdapter<AuditSystemReferences, SystemRecordViewLayout> SystemReferencesListAdapter;

        public Action<List<AuditSystemReferences>> SelectedAuditReferenceAction;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.record_layout);

            // Must run before RefreshSystemRecordTypes, because the type callback binds into
            // RecordTypeRecycler, which Initialize sets up.
            Initialize();

            RefreshSystemRecordTypes();
        }

        private void Initialize()
        {
            // A tap on the background layout hides the soft keyboard. The shared Loader view is
            // added to this layout with the base class Parameters.
            var loaderLayout = FindViewById<RelativeLayout>(Resource.Id.NoDefinedParams);
            loaderLayout.Clickable = true;
            loaderLayout.Focusable = true;
            loaderLayout.Click += onHideKeyBoard;

            loaderLayout.AddView(Loader, Parameters);

            var Header = FindViewById(Resource.Id.include);

            var PageHeader = Header.FindViewById<TextView>(Resource.Id.PageHeader);

            Done = Header.FindViewById<ImageButton>(Resource.Id.DoneButton);
            var ModuleText = FindViewById<TextView>(Resource.Id.ModuleText);
            Norecord = FindViewById<TextView>(Resource.Id.NoRecordText);
            var ModifySearch = FindViewById<TextView>(Resource.Id.modifyText);

            var BackButton = Header.FindViewById<ImageButton>(Resource.Id.BackButton);

            SearchRecordList = FindViewById<RelativeLayout>(Resource.Id.SearchRecordList);

            RecordTypeRecyclerLayout = FindViewById<RelativeLayout>(Resource.Id.RecordTypesRecyclerLayout);
            RecordTypeRecycler = FindViewById<RecyclerView>(Resource.Id.RecordTypesRecyclerView);
            RecordListRecycler = FindViewById<RecyclerView>(Resource.Id.RecordsRecyclerView);

            LinearLayoutManager RecordTypelayoutManger = new LinearLayoutManager(this);
            RecordTypeRecycler.SetLayoutManager(RecordTypelayoutManger);

            LinearLayoutManager RecordlayoutManger = new LinearLayoutManager(this);
            RecordListRecycler.SetLayoutManager(RecordlayoutManger);


            Done.Click += Done_Click;
            BackButton.Click += BackButton_Click;

            ModifySearch.Click += ModifySearch_Click;

            Done.SetScaleType(ImageView.ScaleType.CenterInside);

            Done.SetImageResource(Resource.Drawable.DoneIcon);

            ModuleText.Text = DisplayStrings.Search.SearchResults.Localised();
            PageHeader.Text = DisplayStrings.References.SystemRecord.Localised();
            ModifySearch.Text = DisplayStrings.Common.ModifySearch.Localised();
            ModifySearch.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;

            Norecord.Text = DisplayStrings.Common.NoSearchResults.Localised();

            var RecordTypeRelativelay = FindViewById<View>(Resource.Id.SearchRecordTypeRelativelayout);
            var RecordTextRelativelay = FindViewById<View>(Resource.Id.SearchRecordTextRelativelayout);

            RecordTypeLayout = RecordTypeRelativelay.FindViewById<RelativeLayout>(Resource.Id.TextboxRelativeLayout);

            var RecordTypeHeader = RecordTypeRelativelay.FindViewById<TextView>(Resource.Id.TextBoxPlaceholder);
            var RecordTextHeader = RecordTextRelativelay.FindViewById<TextView>(Resource.Id.TextBoxPlaceholder);

            // The label is followed by a space and an asterisk. For example, a label of length 11
            // gives a string of length 13. The first span colours 0–11 normally and the second
            // colours 11–13, the space and asterisk, in the error colour.
            SpannableString DataString = new SpannableString(DisplayStrings.References.SelectType.Localised() + " " + "*");

            DataString.SetSpan(new ForegroundColorSpan(Utility.Helper.GetColor(this, Resource.Color.FitColor)), 0, DisplayStrings.References.SelectType.Localised().Length, SpanTypes.ExclusiveExclusive);
            DataString.SetSpan(new ForegroundColorSpan(Utility.Helper.GetColor(this, Resource.Color.FitErrorColor)), DisplayStrings.References.SelectType.Localised().Length, DisplayStrings.References.SelectType.Localised().Length + 2, SpanTypes.ExclusiveExclusive);


            RecordTypeHeader.SetText(DataString, TextView.BufferType.Spannable);
            RecordTextHeader.Text = DisplayStrings.References.Text.Localised();

            RecordTextHeader.SetTextColor(Utility.Helper.GetColor(this, Resource.Color.FitColor));

            var SearchRecordDropDownArrow = RecordTypeRelativelay.FindViewById<ImageButton>(Resource.Id.DropDownBtn);
            var txtDropDown = RecordTextRelativelay.FindViewById<ImageButton>(Resource.Id.DropDownBtn);

            SearchRecordDropDownArrow.SetImageResource(Resource.Drawable.BlueArrowDown);

            txtDropDown.Visibility = ViewStates.Gone;

            RecortType = RecordTypeRelativelay.FindViewById<EditText>(Resource.Id.TextInSearchBox);
            RecortType.Hint = DisplayStrings.Common.Choose.Localised();
            // Not focusable and no long-press, so no keyboard or paste opens. The text changes
            // only through SelectedRecordType.
            RecortType.Focusable = false;
            RecortType.LongClickable = false;
            RecortType.FocusableInTouchMode = false;

            RecordText = RecordTextRelativelay.FindViewById<EditText>(Resource.Id.TextInSearchBox);
            RecordText.Hint = DisplayStrings.Common.TypeHere.Localised();
            RecordText.AfterTextChanged += RecordText_AfterTextChanged;

            RecortType.SetSingleLine(true);
            RecordText.SetSingleLine(true);
            BackButton.ContentDescription = "btnBack";

            RecordTypeButton = RecordTypeRelativelay.FindViewById<Button>(Resource.Id.EditButton);
            var TextEditButton = RecordTextRelativelay.FindViewById<Button>(Resource.Id.EditButton);

            SubmitButton = FindViewById<Button>(Resource.Id.SearchButton);

            SubmitButton.Text = DisplayStrings.Search.Placeholder.Localised();
            TextEditButton.Visibility = ViewStates.Gone;

            SubmitButton.Click += SubmitButton_Click;

            SearchRecordDropDownArrow.Click += RecordTypeButton_Click;
            RecordTypeButton.Click += RecordTypeButton_Click;

            // The type field is still empty at this point, so Submit starts disabled.
            RefreshSearchButton();
        }

        /// <summary>
        /// This method will help to hide soft key board at the time of tab any screen
        /// </summary>
        public void onHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                var Edrop = (Android.Views.InputMethods.InputMethodManager)this.GetSystemService(Android.Content.Context.InputMethodService);
                // CurrentFocus can be null when no view has focus. The resulting exception is
                // caught and written to the console.
                Edrop.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        private void RefreshSearchButton()
        {
            // Submit is usable only when a type is chosen and the device reports a connection.
            if (RecortType.Text.Length == 0 || !CrossConnectivity.Current.IsConnected)
            {
                SubmitButton.Alpha = 0.2f;
                SubmitButton.Enabled = false;
                Done.SetImageResource(Resource.Drawable.NextDisable);
            }
            else
            {
                SubmitButton.Alpha = 1;
                SubmitButton.Enabled = true;
                Done.SetImageResource(Resource.Drawable.DoneIcon);
            }

            // Runs after the branch above, so the Done icon and enabled state end up decided by
            // whether anything is selected, not by the Submit condition.
            EnableDone(SystemReferences.Count > 0);
        }

        #region API
        /// <summary>
        /// Without a connection nothing is requested and no message is shown. The type list stays
        /// empty, so the dropdown click later just keeps the list hidden.
        /// </summary>
        private void RefreshSystemRecordTypes()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();
                try
                {
                    // The callback receives a list of error strings. View work is posted with
                    // RunOnUiThread, since the callback is not assumed to run on the UI thread.
                    ViewModel.CallSystemRecordTypesAPI((errorList) =>
                    {
                        // A null or empty error list counts as success.
                        if (errorList == null || errorList.Count == 0)
                        {
                            HideLoading();
                            RunOnUiThread(() =>
                            {
                                // LoadEventData is called before LoadRecordType, so the adapter
                                // binds whatever EventsTypeList holds after that call.
                                ViewModel.LoadEventData();
                                LoadRecordType();
                            });
                        }
                        else
                        {
                            HideLoading();


                           

                            if (errorList != null && errorList.Count > 0)
                            {
                                string ErrorMessage = "";

                                // Numbers each error and joins them with newlines. For ["Timeout",
                                // "Denied"] the message is "1. Timeout\n2. Denied", with no
                                // trailing newline.
                                for (int counter = 0; counter < errorList.Count; counter++)
                                {
                                    ErrorMessage = ErrorMessage + (counter + 1) + ". " + errorList[counter];
                                    if (counter < errorList.Count - 1)
                                    {
                                        ErrorMessage = ErrorMessage + "\n";
                                    }
                                }

                                CommonFunctionality.alertDialogShow(BaseContext, "", ErrorMessage, null, null, true, null, null);
                            }
                            else
                            {
                                CommonFunctionality.alertDialogShow(BaseContext, "", DisplayStrings.Common.ServerConnectionError.Localised(), null, null, true, null, null);
                            }
                        }
                    });
                }
                catch (Exception)
                {
                    // Catches only exceptions thrown while starting the request, such as a null
                    // ViewModel, not exceptions thrown inside the callback.
                    HideLoading();
                    CommonFunctionality.alertDialogShow(BaseContext, "", DisplayStrings.Common.ServerConnectionError.Localised(), null, null, true, null, null);

                }
            }
        }

        private void GetSystemRecordsByType()
        {
            // Hides the previous results as soon as a search starts, whether or not it can be
            // sent.
            SearchRecordList.Visibility = ViewStates.Gone;

            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();

                // Empties the shared results list the adapter points to, so any rebind before the
                // response shows no rows.
                ViewModel?.SystemRecordSearchResults.Clear();

                ViewModel.CallSystemRecordsByType(RecordTypeSelected, (errorList) =>
                {
                    try
                    {
                        if (errorList == null || errorList.Count == 0)
                        {
                            HideLoading();
                            RunOnUiThread(() =>
                            {
                                // The results panel is shown again only after a successful
                                // response.
                                SearchRecordList.Visibility = ViewStates.Visible;
                                // The filter text is trimmed first, so "  abc " is passed as
                                // "abc".
                                ViewModel.RefreshSearchResults(RecordText.Text.Trim());
                                LoadRecordList();
                            });
                        }
                        else
                        {
                            HideLoading();


                          



                            if (errorList != null && errorList.Count > 0)
                            {
                                string ErrorMessage = "";

                                for (int counter = 0; counter < errorList.Count; counter++)
                                {
                                    ErrorMessage = ErrorMessage + (counter + 1) + ". " + errorList[counter];
                                    if (counter < errorList.Count - 1)
                                    {
                                        ErrorMessage = ErrorMessage + "\n";
                                    }
                                }

                                CommonFunctionality.alertDialogShow(this, "", ErrorMessage, null, null, true, null, null);
                            }
                            else
                            {
                                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Common.ServerConnectionError.Localised(), null, null, true, null, null);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while handling the response is reported with the
                        // no-connection message.
                        CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Common.NoInternetConnection.Localised(), null, null, true, null, null);
                    }
                });
            }
            else
            {
                // Offline: the results panel stays hidden and the user is told there is no
                // connection.
                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Common.NoInternetConnection.Localised(), null, null, true, null, null);
            }
        }
        #endregion

        #region Common Method

        /// <summary>
        /// Enables Done and swaps its icon together, so the icon always matches whether Done can be
        /// pressed.
        /// </summary>
        private void EnableDone(bool value)
        {
            Done.Enabled = value;

            Done.SetImageResource(value ? Resource.Drawable.DoneIcon : Resource.Drawable.NextDisable);
        }

        #endregion
        #region Adapter Methods

        /// <summary>
        /// Adapter click handler for the type list. args is null for a selection not made from a
        /// row click; then the highlighted position is left unchanged. The dropdown closes after
        /// each selection.
        /// </summary>
        private void SelectedRecordType(EventTypes eventType, ListAdapterClickEventArgs args)
        {
            RecordTypeSelected = eventType;
            RecortType.Text = eventType.Name;
            RecordTypeRecyclerLayout.Visibility = ViewStates.Gone;
            if (args != null)
            {
                // selectedPosition is what the bind callback in LoadRecordType compares against.
                // The full refresh clears the old highlight and draws the new one.
                RecordTypeListAdapter.selectedPosition = args.Position;
                RecordTypeListAdapter.NotifyDataSetChanged();
            }

            RefreshSearchButton();
        }

        /// <summary>
        /// Adapter click handler for a result row. It toggles the record in or out of
        /// SystemReferences and reads args.Position to redraw only that row.
        /// </summary>
        private void SelectedRecord(AuditSystemReferences systemReference, ListAdapterClickEventArgs args)
        {
            // Set on every tap, whether the tap selects or deselects the record.
            systemReference.IsOffline = true;

            if (SystemReferences.Contains(systemReference))
            {
                SystemReferences.Remove(systemReference);
            }
            else
            {
                SystemReferences.Add(systemReference);
            }

            // Rebinding the row re-runs SetData with the new Contains result, which updates its
            // selected state.
            SystemReferencesListAdapter.NotifyItemChanged(args.Position);

            EnableDone(SystemReferences.Count > 0);
        }


        private void RecordText_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {

        }

        #endregion

        #region Load Views

        /// <summary>
        /// The adapter is created once around ViewModel.EventsTypeList. Later calls only notify,
        /// because the adapter keeps the same list instance.
        /// </summary>
        public void LoadRecordType()
        {
            if (RecordTypeListAdapter == null)
            {
                RecordTypeListAdapter = new ListAdapter<EventTypes, ListAdapterViewHolder>(ViewModel.EventsTypeList, (listsContents, holder) =>
                {
                    holder.genericText.Text = listsContents.Name;

                    // A row is highlighted only when a type has been chosen and the row's position
                    // equals the stored selectedPosition.
                    if (RecortType.Text.Length != 0 && RecordTypeListAdapter.selectedPosition == holder.AdapterPosition)
                    {
                        holder.SetViewColor(Utility.Helper.GetColorString(this, Resource.Color.DropDownSelected), Utility.Helper.GetColorString(this, Resource.Color.blue));
                    }
                    else
                    {
                        holder.SetViewColor("", "");
                    }
                }, Resource.Layout.drop_list_layout, SelectedRecordType);

                RecordTypeRecycler.SetAdapter(RecordTypeListAdapter);
            }
            else
            {
                RecordTypeListAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Shows the empty-results text when the count is zero. A null ViewModel also makes the
        /// null-conditional comparison false, which shows that text. Exceptions in this method are
        /// swallowed.
        /// </summary>
        public void LoadRecordList()
        {
            try
            {
                // The check runs on every call, so the empty text and the list swap visibility
                // after each search.
                if (ViewModel?.SystemRecordSearchResults.Count > 0)
                {
                    Norecord.Visibility = ViewStates.Gone;
                    RecordListRecycler.Visibility = ViewStates.Visible;
                }
                else
                {
                    Norecord.Visibility = ViewStates.Visible;
                    RecordListRecycler.Visibility = ViewStates.Gone;
                }

                if (SystemReferencesListAdapter == null)
                {
                    // Created once around the shared SystemRecordSearchResults list. Later
                    // searches refill that same list and only call NotifyDataSetChanged.
                    SystemReferencesListAdapter = new ListAdapter<AuditSystemReferences, SystemRecordViewLayout>(ViewModel.SystemRecordSearchResults, (SystemRecord, holder) =>
                    {
                        // The second argument marks the row as selected when the record is already
                        // in SystemReferences. This keeps selections across scrolling and rebinds.
                        holder.SetData(SystemRecord, SystemReferences.Contains(SystemRecord), false, false);
                    }, Resource.Layout.record_view_layout, SelectedRecord);

                    RecordListRecycler.SetAdapter(SystemReferencesListAdapter);
                }
                else
                {
                    SystemReferencesListAdapter.NotifyDataSetChanged();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region DLG BTN Click

        private void Done_Click(object sender, EventArgs e)
        {
            // The selection is serialized to JSON under "SelectedRecords" on the activity's own
            // Intent. That Intent is returned with Result.Ok before the screen closes.
            Intent.PutExtra("SelectedRecords", JsonConvert.SerializeObject(SystemReferences).ToString());

            SetResult(Result.Ok, Intent);
            // Closes through the base class back handling, the same path the back button uses but
            // after a result has been set.
            OnBackButtonPressed();
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            // No result is set here, so the caller gets no selection.
            OnBackButtonPressed();
        }

        private void SubmitButton_Click(object sender, EventArgs e)
        {
            GetSystemRecordsByType();
        }
        /// <summary>
        /// Drops the selection and hides the results so the criteria can be changed. The results
        /// list itself is emptied by the next search.
        /// </summary>
        private void ModifySearch_Click(object sender, EventArgs e)
        {
            SystemReferences.Clear();

            SearchRecordList.Visibility = ViewStates.Gone;

            EnableDone(false);
        }

        /// <summary>
        /// Toggles the type dropdown. When no types were loaded, it stays hidden and nothing else
        /// changes.
        /// </summary>
        private void RecordTypeButton_Click(object sender, EventArgs e)
        {
            if (ViewModel.EventsTypeList.Count == 0)
            {
                RecordTypeRecyclerLayout.Visibility = ViewStates.Gone;
                return;
            }


            RecordTypeRecyclerLayout.Visibility = RecordTypeRecyclerLayout.Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone;

            // The box gets the orange background while the list is open and the normal one when it
            // is closed.
            RecordTypeLayout.SetBackgroundResource(RecordTypeRecyclerLayout.Visibility == ViewStates.Gone ? Resource.Drawable.DropdownBox : Resource.Drawable.DropdownBoxOrange);

        }
        #endregion

    }
}
