/*
 * Shows an audit's data fields as a scrolling list and sends each tap to the editor its field type
 * needs: a date then time picker, an inline pick list, a location, category, person or process
 * picker activity, a management system activity, or speech input. Picker activities get their view
 * model and the tapped row through static members of MultiSelectViewPager or
 * ManagementSystemViewActivity. They return JSON extras, which OnActivityResult matches by request
 * code. Each result is written into AuditAssociationViewModel for the row it names, then the list
 * adapter is refreshed and the static AuditAssociationDelegate's ValueChanged is called.
 * NewInstance must run first, since it supplies the view model, the delegate and the tag used to
 * find the stored audit record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Speech;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.ActionFindings;
using SYDALIX.Controller.Audit;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Findings;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.Fragments;
using SYDALIX.Views.Incident;
using AlteRix;
using AlteRix.Models;
using Newtonsoft.Json;

namespace SYDALIX.Views.Audit
{
    /// <summary>
    /// Fragment holding the editable list of AuditDatafield rows; field data lives in ViewModel,
    /// and the adapters are built when the view is first created.
    /// </summary>
    public class AuditAssociationFragment : BaseFragment
    {
        /// <summary>
        /// Row index of the field that the next speech recognition result is appended to; it is set
        /// just before StartRecording and read by request code 10 in OnActivityResult.
        /// </summary>
        private int pos;
        /// <summary>
        /// Request code for the location picker; OnActivityResult matches it as the literal 1010,
        /// so both values must stay equal.
        /// </summary>
        private readonly int SELECT_LOCATION = 1010;
        /// <summary>
        /// Request code for ManagementSystemViewActivity; OnActivityResult matches it as the
        /// literal 1011.
        /// </summary>
        private readonly int SELECT_MANAGEMENT_SYSTEM = 1011;
        /// <summary>
        /// True between launching speech input and receiving its result; StartRecording toggles it
        /// and request code 10 clears it.
        /// </summary>
        public bool isRecording = false;
        protected string currentPhotoPath;

        /// <summary>
        /// Request code shared by category and person pickers; OnActivityResult handles both
        /// through the literal 1013.
        /// </summary>
        protected readonly int CategoryItem = 1013;
        /// <summary>
        /// Request code for the process type picker, matched as the literal 4040.
        /// </summary>
        protected readonly int OrganisationalScopeOthersItem = 4040;

        AndroidX.RecyclerView.Widget.LinearLayoutManager verticaLayoutManager;
        public AuditAssociationViewModel ViewModel;
        RecyclerView AssociationRecycler;
        RecyclerView DropDownRecycler;
        /// <summary>
        /// Rebuilt by LoadPickList for every pick list field that is opened; its selectedPosition
        /// holds the row of the field being edited, not an option index.
        /// </summary>
        ListAdapter<AuditOptions, ListAdapterViewHolder> DropDownListAdapter;
        /// <summary>
        /// Adapter over ViewModel.AuditDatafields; created once by LoadAuditFields and refreshed
        /// after every saved change.
        /// </summary>
        ListAdapter<AuditDatafield, AuditAssociationViewHolder> DetailsAdapter;
        /// <summary>
        /// Static, so every instance shares the delegate from the most recent NewInstance call;
        /// each saved value change calls its ValueChanged.
        /// </summary>
        static AuditAssociationDelegate Delegates;

        /// <summary>
        /// The view model goes into an instance field, but the delegate and tag go into static
        /// fields, so a later call replaces them for any fragment already shown.
        /// </summary>
        public static AuditAssociationFragment NewInstance(AuditAssociationViewModel viewModel , AuditAssociationDelegate auditAssociationDelegate , string tag = null)
        {
            Delegates = auditAssociationDelegate;
            Tags = tag;
            var fragment = new AuditAssociationFragment() { ViewModel = viewModel };
            return fragment;
        }

        /// <summary>
        /// Tag of the audit being edited, shared statically like Delegates;
        /// UpdateManagementContents matches it against AuditDetailResponse.Tag to find the stored
        /// record.
        /// </summary>
        static string Tags = "";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // DropDownRecycler is the pick list overlay; SelectedItem shows it and SelectedOption
            // hides it again.
            var view = inflater.Inflate(Resource.Layout.AuditAssociationFragment, container, false);

            AssociationRecycler = view.FindViewById<RecyclerView>(Resource.Id.AssociationRecycler);
            DropDownRecycler = view.FindViewById<RecyclerView>(Resource.Id.DropDownRecycler);

            var dropDownverticaLayoutManager = new LinearLayoutManager(view.Context);
            DropDownRecycler.SetLayoutManager(dropDownverticaLayoutManager);
            verticaLayoutManager = new LinearLayoutManager(view.Context);
            AssociationRecycler.AddOnScrollListener(new RecyclerviewScroll());

            AssociationRecycler.SetLayoutManager(verticaLayoutManager);

            // Adds 25 units of spacing around each field row.
            GridSpaceItemDecoration gridSpaceItemDecoration = new GridSpaceItemDecoration(25);
            AssociationRecycler.AddItemDecoration(gridSpaceItemDecoration);
            // Needs AssociationRecycler assigned above, since it attaches the adapter to it.
            LoadAuditFields();
            return view;
        }

        /// <summary>
        /// Builds the details adapter once and only refreshes it on later calls, so an existing
        /// adapter keeps its selectedPosition.
        /// </summary>
        void LoadAuditFields()
        {
            if (DetailsAdapter == null)
            {
                // Each bind reads the field from ViewModel by the holder's AdapterPosition instead
                // of the field argument, and routes the holder's edit and button callbacks back to
                // this fragment.
                DetailsAdapter = new ListAdapter<AuditDatafield, AuditAssociationViewHolder>(ViewModel.AuditDatafields, (field, holder) =>
                {
                    holder.ChangedField += ChangeFields;
                    holder.CellSelected = ItemSelected;
                    holder.SetDataFields(ViewModel.GetDataField(holder.AdapterPosition), ViewModel);
                }, Resource.Layout.AuditAssociationCell, SelectedItem);
                AssociationRecycler.SetAdapter(DetailsAdapter);
                // Cache size equals the field count, so RecyclerView can keep a view for every row
                // instead of recycling it.
                AssociationRecycler.SetItemViewCacheSize(ViewModel.AuditDatafields.Count);
            }
            else
            {
                DetailsAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The title and id are ignored; any in-cell edit is only reported through ValueChanged.
        /// </summary>
        void ChangeFields(string titlem, int id)
        {
            Delegates.ValueChanged();
        }

        /// <summary>
        /// Handles buttons inside a cell: STT starts speech input for that row, and RemoveItem
        /// deletes one chosen value.
        /// </summary>
        void ItemSelected(BottomItem item, int position, object argument)
        {
            switch (item)
            {
                case BottomItem.STT:
                    pos = position;
                    StartRecording();
                    break;
                case BottomItem.RemoveItem:
                    // argument must be a boxed int giving the value's index within the field; the
                    // adapter refresh is passed as the callback to run after the delete.
                    ViewModel.DeleteSelectedValue(position, (int)argument, DetailsAdapter.NotifyDataSetChanged);
                    break;
            }
        }

        /// <summary>
        /// Launches speech input for the row stored in pos, unless the view model reports that
        /// editing is off.
        /// </summary>
        public void StartRecording()
        {
            // Same editing gate as the pickers in SelectedItem; when it returns false, no
            // recording starts and isRecording is left unchanged.
            if (!ViewModel.GetTableViewSelection())
            {
                return;
            }
            if (PackageManager.FeatureMicrophone != "android.hardware.microphone")
            {
                CommonFunctionality.alertDialogShow(Context, "", StringExtensionClass.Localised(DisplayStrings.MicroPhone.NoMicrophone), () => { }, null, true, null, null);
            }
            else
            {
                // The flag flips on each call, so a call while a recognition is pending only turns
                // it off without launching again.
                isRecording = !isRecording;
                if (isRecording)
                {
                    try
                    {
                        StartMicRecordingActivity();
                    }
                    catch (Exception e)
                    {
                        // A failed launch resets the flag so the next tap can try again.
                        isRecording = false;
                    }
                }
            }
        }

        /// <summary>
        /// Example: tapping a pick list at row 4 with three options creates an adapter over those
        /// three options and stores 4 in selectedPosition, which SelectedOption later passes as the
        /// field row.
        /// </summary>
        void LoadPickList(List<AuditOptions> Options, int selectedIndex)
        {
            // Checked before the field is reassigned, to tell the first opening from later ones.
            var isNewAdapter = DropDownListAdapter == null;
            DropDownListAdapter = new ListAdapter<AuditOptions, ListAdapterViewHolder>(Options, (option, holder) =>
            {
                var data = Options[holder.AdapterPosition];
                holder.genericText.Text = data.DisplayValue;
            }, Resource.Layout.PickListViewCell, SelectedOption);

            DropDownRecycler.SetAdapter(DropDownListAdapter);
            // A decoration is added on every AddItemDecoration call, so the divider is added only
            // when the first adapter is created, to avoid stacking dividers.
            if (isNewAdapter)
            {
                var dividerItemDecoration = new AndroidX.RecyclerView.Widget.DividerItemDecoration(DropDownRecycler.Context, AndroidX.RecyclerView.Widget.DividerItemDecoration.Vertical);
                DropDownRecycler.AddItemDecoration(dividerItemDecoration);
            }
            else
            {
                DropDownListAdapter.NotifyDataSetChanged();
            }
            DropDownListAdapter.selectedPosition = selectedIndex;
        }

        /// <summary>
        /// Opens a date picker seeded with the field's current value; a null value opens nothing,
        /// and an empty string starts at the current date and time.
        /// </summary>
        void OpenDateComponent(string SelectedDate, int selectedIndex)
        {
            DateTime parsedDate;

            if (SelectedDate != null)
            {
                parsedDate = SelectedDate == "" ? DateTime.Now : DateTime.Parse(SelectedDate);
                // DatePickerDialog months are zero-based, so the parsed month is reduced by one;
                // the chosen date then goes to OnDateSet with the row index.
                var dateDialog = new Android.App.DatePickerDialog(this.Context, (sender, args) =>
                {
                    OnDateSet(sender, args, parsedDate, selectedIndex);
                }, parsedDate.Year, parsedDate.Month - 1, parsedDate.Day);
                // Limits selection to the range given by CalendarHelper.
                dateDialog.DatePicker.MinDate = CalendarHelper.GetMinDate();
                dateDialog.DatePicker.MaxDate = CalendarHelper.GetMaxDate();
                dateDialog.DatePicker.UpdateDate(parsedDate.Year, parsedDate.Month - 1, parsedDate.Day);
                dateDialog.Show();
            }
        }

        /// <summary>
        /// Row tap in the pick list: hides the overlay, stores the option at its position into the
        /// field row kept in selectedPosition, then reports and redraws.
        /// </summary>
        void SelectedOption(AuditOptions option, ListAdapterClickEventArgs args)
        {
            DropDownRecycler.Visibility = ViewStates.Gone;
            ViewModel.UpdatePickListValues(args.Position, DropDownListAdapter.selectedPosition);
            Delegates.ValueChanged();
            DetailsAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Runs after a date is chosen; it opens a time picker seeded with the old hour and minute,
        /// and only the time callback saves the combined value.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e, DateTime parsedDate, int index)
        {
            var timePicker = TimePickerFragment.NewInstance(delegate (TimeSpan time)
            {
                // The dialog's month is zero-based, so one is added back; for month index 2, day
                // 5, 9 hours and 7 minutes the text holds "-3-5 9:7", which the unpadded "yyyy-M-d
                // H:m" pattern accepts.
                var dateValue = DateTime.ParseExact($"{e.Year.ToString()}-{(e.Month + 1).ToString()}-{e.DayOfMonth.ToString()} {time.Hours.ToString()}:{time.Minutes.ToString()}", "yyyy-M-d H:m", null);
                // The formatted text is saved for the row, and the callback redraws only that row
                // before reporting the change.
                ViewModel.UpdateValuesForDateField(index, CommonFunctionality.FormatDateTime(dateValue), () =>
                {
                    DetailsAdapter.NotifyItemChanged(index);
                    Delegates.ValueChanged();
                });
            }, parsedDate.Hour, parsedDate.Minute);
            FragmentManager.BeginTransaction().Add(timePicker, TimePickerFragment.TAG).Commit();
        }

        /// <summary>
        /// Replaces a field's stored values with the options returned from
        /// ManagementSystemViewActivity; an index of -1, which is GetIntExtra's default when
        /// "Index" is missing, does nothing.
        /// </summary>
        void UpdateManagementContents(List<AuditOptions> listContents, int index)
        {
            if (index != -1)
            {
                // First throws when no stored audit for the current user has the static tag, which
                // ends the update before any value is written; OnActivityResult's outer catch
                // absorbs it.
                var auditsResponse = (from x in RealmManager.GetList<AuditDetailResponse>() where x.Username == SharedAppManager.Instance.UserName select x).ToList().Where(item => item.Tag.Equals(Tags)).ToList().First();
                var dataField = ViewModel.GetDataField(index);
                var newOptions = new List<DataFieldListItem>();
                // Each returned option becomes a DataFieldListItem keeping only its display value
                // and id.
                foreach (var item in listContents)
                {
                    DataFieldListItem datafield = new DataFieldListItem
                    {
                        DisplayName = item.DisplayValue,
                        Id = item.Id,
                    };
                    newOptions.Add(datafield);
                }
                AuditDatafieldValues ValuesItem = new AuditDatafieldValues(newOptions.ToList());
                
                // The field object is changed only inside RealmManager.Update, the same way option
                // flags are set elsewhere in this class.
                RealmManager.Update(() =>
                {
                    dataField.Value = ValuesItem;
                });

                ReloadData(index);
            }
        }

        /// <summary>
        /// Redraws one row instead of the whole list.
        /// </summary>
        void ReloadData(int index)
        {
            DetailsAdapter.NotifyItemChanged(index);
        }

        /// <summary>
        /// Converts the first chosen breadcrumb into LocationFilterAPI, casting its ids to int; any
        /// exception while building it returns null, which OnActivityResult treats as no selection.
        /// </summary>
        LocationFilterAPI LocationViewSource_SelectedLocation(BreadCrumModel loc)
        {
            try
            {
                return new LocationFilterAPI
                {
                    Name = loc.Name,
                    Id = (int)loc.Id,
                    ParentId = (int)loc.ParentId,
                    Type = loc.Type
                };
            }
            catch (Exception e)
            {
            }

            return null;
        }

        /// <summary>
        /// Opens MultiSelectViewPager for a location field, preselecting its current location; the
        /// result comes back as request code 1010.
        /// </summary>
        void ShowLocationBreadCrumController(AuditDatafield datafield, CIndexPath indexPath, bool isEditable, string displayName, bool isInternalLocations = true)
        {
            var locationType = isInternalLocations ? LocationType.Internal : LocationType.External;
            var locationsBreadCrumViewModel = new LocationsBreadCrumViewModel(isEditable, locationType);
            locationsBreadCrumViewModel.Title = DisplayStrings.Capture.SelectLocation.Localised();
            // Reads the row's current internal or external value so the picker opens with it
            // selected; if nothing is stored or it cannot be converted, the list starts empty.
            var location = isInternalLocations ? locationsBreadCrumViewModel.GetInternalLocationValue(indexPath, ViewModel.GetDataField(indexPath.Row)) : locationsBreadCrumViewModel.GetExternalLocationValue(indexPath, ViewModel.GetDataField(indexPath.Row));
            if (location != null)
            {
                var selectedModel = locationsBreadCrumViewModel.LocationConvertLocationFilterAPI_To_BreadCrumModel(location);
                if (selectedModel != null)
                {
                    locationsBreadCrumViewModel.SelectedBreadCrumModels.Add(selectedModel);
                }
            }
            Intent intent = new Intent(Context, typeof(MultiSelectViewPager));
            // The picker gets its state from static members instead of intent extras, so ViewModel
            // and selectedCreateIndex must be set before the activity starts.
            MultiSelectViewPager.ViewModel = null;

            var controls = new BreadCrumTabViewModel(displayName, new List<string> { "LocationType" }, locationsBreadCrumViewModel.SelectedBreadCrumModels, isEditable, datafield.AllowMultiple, ViewModel.GetVersionItemId(), datafield.FieldName);
            controls.isTabBarDisabled = true;
            controls.Title = displayName;
            // The picker returns this index as the "SelectedIndex" extra, which tells
            // OnActivityResult which row to update.
            MultiSelectViewPager.selectedCreateIndex = indexPath;
            MultiSelectViewPager.ViewModel = controls;
            StartActivityForResult(intent, SELECT_LOCATION);
        }

        /// <summary>
        /// Picks the editor for a tapped row from FieldType; most editors open only when the field
        /// is editable and GetTableViewSelection is true, while picker activities still open
        /// read-only with that flag passed as false.
        /// </summary>
        void SelectedItem(AuditDatafield dataField, ListAdapterClickEventArgs args)
        {
            switch (dataField.FieldType)
            {
                case "DataFieldDateTime":
                    if (dataField.IsEditable && ViewModel.GetTableViewSelection())
                    {
                        var selectedIndex = ViewModel.GetSelectedDateForPicker(args.Position);
                        OpenDateComponent(selectedIndex, args.Position);
                    }
                    break;
                case "DataFieldPickList":
                    if (dataField.IsEditable && ViewModel.GetTableViewSelection())
                    {
                        // The overlay is shown and the tapped row scrolled to the top before the
                        // options are loaded.
                        DropDownRecycler.Visibility = ViewStates.Visible;
                        verticaLayoutManager.ScrollToPositionWithOffset(args.Position, 0);
                        LoadPickList(dataField.Options.ToList(), args.Position);
                    }
                    break;
                case "DataFieldCategory":
                case "DataFieldManagementSystemCategory":
                case "DataFieldOrganisationUnit":
                case "DataFieldPrivateOrganisationUnit":
                    // Organisational scope location fields are checked by name before the category
                    // branch, so they open the location picker even though their type is a
                    // category.
                    if (dataField.FieldName == DatafieldName.OrganisationalScopeLocations || dataField.FieldName == DatafieldName.OrganisationalScopeLocationsInternal)
                    {
                        DetailsAdapter.selectedPosition = args.Position;
                        ShowLocationBreadCrumController(dataField, new CIndexPath(0, args.Position), dataField.IsEditable && ViewModel.GetTableViewSelection(), dataField.FieldLabel);
                    }
                    else if (dataField.FieldName == DatafieldName.OrganisationalScopeLocationsExternal)
                    {
                        DetailsAdapter.selectedPosition = args.Position;
                        ShowLocationBreadCrumController(dataField, new CIndexPath(0, args.Position), dataField.IsEditable && ViewModel.GetTableViewSelection(), dataField.FieldLabel, false);
                    }
                    else if (dataField.FieldType == "DataFieldCategory")
                    {
                        // Clearing the static view model first means the picker never sees the
                        // previous field's model.
                        MultiSelectViewPager.ViewModel = null;
                        Intent intent = new Intent(Context, typeof(MultiSelectViewPager));
                        MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(dataField.FieldLabel, new List<string>() { "Categories" }, ViewModel.GetCategoriesValue(args.Position), dataField.IsEditable && ViewModel.GetTableViewSelection(), dataField.AllowMultiple, 0, null, true)
                        {
                            Title = dataField.FieldLabel
                        };
                        MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                        StartActivityForResult(intent, CategoryItem);
                    }
                    else if (dataField.FieldName == DatafieldName.Owner || dataField.FieldName == DatafieldName.Auditor || dataField.FieldName == DatafieldName.AuditScheduleTeam || dataField.FieldName == DatafieldName.PrivateGroup)
                    {
                        MultiSelectViewPager.ViewModel = null;
                        Intent intent = new Intent(Context, typeof(MultiSelectViewPager));
                        // Person fields reuse the CategoryItem request code, so their result goes
                        // through case 1013 and the same UpdateCategoryValues call.
                        MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(dataField.FieldLabel, new List<string>() { "PersonType" }, ViewModel.GetSelectedValues(new CIndexPath(0, args.Position), "PersonType"), dataField.IsEditable && ViewModel.GetTableViewSelection(), dataField.AllowMultiple, ViewModel.GetVersionItemId(), dataField.FieldName)
                        {
                            Title = dataField.FieldLabel
                        };
                        MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                        StartActivityForResult(intent, CategoryItem);
                    }
                    else if (dataField.FieldName == DatafieldName.OrganisationalScopeOthers)
                    {
                        MultiSelectViewPager.ViewModel = null;
                        var intent = new Intent(Context, typeof(MultiSelectViewPager));
                        // Process type selections come back as request code 4040, which redraws
                        // only this row.
                        MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(dataField.FieldLabel, new List<string>() { "ProcessType" }, ViewModel.GetSelectedValues(new CIndexPath(0, args.Position), "ProcessType"), dataField.IsEditable && ViewModel.GetTableViewSelection(), dataField.AllowMultiple, ViewModel.GetVersionItemId(), dataField.FieldName)
                        {
                            Title = dataField.FieldLabel
                        };
                        MultiSelectViewPager.selectedCreateIndex = new CIndexPath(0, args.Position);
                        StartActivityForResult(intent, OrganisationalScopeOthersItem);
                    }
                    else if (dataField.Options.Count > 0)
                    {
                        // Marks each stored value's option as checked so the screen opens with the
                        // saved choices ticked.
                        if (dataField.Value != null)
                            foreach (var _field in dataField.Value.ValueList)
                            {
                                try
                                {
                                    // First throws when a stored id has no option; the catch skips
                                    // only that value, so the remaining values are still marked.
                                    var selectedField = dataField.Options.Where(i => i.Id == _field.Id).First();
                                    if (selectedField != null)
                                    {
                                        RealmManager.Update(() =>
                                        {
                                            selectedField.IsChecked = true;
                                        });
                                    }
                                }
                                catch (Exception e)
                                {
                                }
                            }

                        // The screen reads its options, editability and row from static members,
                        // which are set before the intent starts.
                        ManagementSystemViewActivity.ManagementOwnerViewModel = null;
                        ManagementSystemViewActivity.ManagementOwnerViewModel = new ManagementOwnerViewModel(dataField.Options.ToList().ConvertAll(x => (RecordOptions)x).ToList(), dataField.IsEditable && ViewModel.GetTableViewSelection())
                        {
                            SelectedIndex = args.Position
                        };
                        ManagementSystemViewActivity.opType = ActionFindingsOpType.Editable;
                        var intent = new Intent(Context, typeof(ManagementSystemViewActivity));
                        intent.PutExtra("Title", dataField.FieldLabel);
                        // The row index travels as an extra and comes back as "Index" for
                        // UpdateManagementContents.
                        intent.PutExtra("Index", args.Position);
                        StartActivityForResult(intent, SELECT_MANAGEMENT_SYSTEM);
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(Context, DisplayStrings.Common.OptionsEmptyAlert.Localised(), "", null, null, true, null, null);
                    }
                    break;
                case "DataFieldUnitOfMeasure":
                    // Unit of measure rows do nothing on tap.
                    break;
                case "DataFieldLongString":
                case "DataFieldHtml":
                    // Long text and HTML fields start speech input on tap, and the recognised
                    // words are appended to the field.
                    if (dataField.IsEditable && ViewModel.GetTableViewSelection())
                    {
                        pos = args.Position;
                        StartRecording();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies a returned selection to the row it names; -1 is Android's Result.Ok, so
        /// cancelled activities change nothing.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // Any exception while reading or applying a result is absorbed here, leaving the field
            // as it was before the failing step.
            try
            {
                switch (requestCode)
                {
                    case 1010:
                        if (resultCode == -1)
                        {
                            var output = data.GetStringExtra("SelectedOptions");
                            // SelectedIndex is the CIndexPath set in selectedCreateIndex before
                            // launch, returned as JSON; its Row is the field to update.
                            CIndexPath SelectedIndex = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));
                            var result = JsonConvert.DeserializeObject<List<BreadCrumModel>>(output);
                            // Only the first selected location is stored, even when several come
                            // back.
                            if (result.Count > 0)
                            {
                                var value = LocationViewSource_SelectedLocation(result.First());

                                if (value != null)
                                {
                                    var viewmodel = MultiSelectViewPager.ViewModel.CrumViewModels.First() as OrganisationScopeBreadCrumViewModel;
                                    // The internal or external choice is read from the picker's
                                    // static view model: an organisation scope view model or an
                                    // internal location type saves an internal value, anything
                                    // else saves an external one.
                                    if (viewmodel != null || (MultiSelectViewPager.ViewModel.CrumViewModels.First() as LocationsBreadCrumViewModel).LocationType == LocationType.Internal)
                                    {
                                        ViewModel.UpdateInternalLocationValues(value, SelectedIndex.Row);
                                        Delegates.ValueChanged();
                                    }
                                    else
                                    {
                                        ViewModel.UpdateExternalLocationValues(value, SelectedIndex.Row);
                                        Delegates.ValueChanged();
                                    }

                                    DetailsAdapter.NotifyDataSetChanged();
                                }
                            }
                        }
                        break;
                    case 1011:
                        if (resultCode == -1)
                        {
                            // "Index" is the row sent when launching; -1 here makes
                            // UpdateManagementContents do nothing.
                            var selectedIndex = data.GetIntExtra("Index", -1);
                            var resultContents = data.GetStringExtra("ManagementSystemList");
                            var listContents = JsonConvert.DeserializeObject<List<AuditOptions>>(resultContents);
                            UpdateManagementContents(listContents, selectedIndex);
                        }

                        break;
                    // Speech recognition result for the row in pos; the recording flag is cleared
                    // first, whatever the result code.
                    case 10:
                        isRecording = false;
                        string currentText = "";
                        if (resultCode == -1)
                        {
                            IList<string> matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                            var spokenText = matches.Count > 0 ? matches[0] : "";
                            // Recognised text is cut to its first 1000 characters before use.
                            if (spokenText.Length > 1000)
                            {
                                spokenText = spokenText.Substring(0, 1000);
                            }
                            currentText = spokenText;

                            var datafieldValue = ViewModel.AuditDatafields[pos];
                            if (datafieldValue.Value != null)
                            {
                                try
                                {
                                    // The stored value is turned from HTML into plain text, its
                                    // newlines are removed, and the new words are added after a
                                    // space; "<p>Door</p>" plus "open" gives "Door open", and Trim
                                    // drops the leading space when the old text is empty.
                                    var currentValue = $"{(HtmlCompat.FromHtml(datafieldValue.Value.ValueStr, 0).ToString().Replace("\n", "") + " " + currentText).Trim()}";

                                    ViewModel.UpdateSelectedStringField(pos, currentValue);
                                    try
                                    {
                                        // FindViewHolderForAdapterPosition gives null when the row
                                        // is not laid out; the inner catch then skips only the
                                        // on-screen update, since the value is already saved.
                                        var selectedCell = AssociationRecycler.FindViewHolderForAdapterPosition(pos).ItemView.FindViewById<EditText>(Resource.Id.DescriptionText);
                                        selectedCell.Text = currentValue;
                                        selectedCell.RequestFocus();
                                        selectedCell.SetSelection(selectedCell.Text.Length);
                                    }
                                    catch (Exception e)
                                    {

                                    }
                                }
                                catch (Exception e)
                                {
                                }
                            }
                            else
                            {
                                // Without a stored value, the recognised text becomes the whole
                                // value, and the row is redrawn from the view model.
                                ViewModel.UpdateSelectedStringField(pos, currentText);
                                ReloadData(pos);
                            }

                        }
                        break;
                    case 1013:
                        if (resultCode == -1)
                        {
                            try
                            {
                                var output = data.GetStringExtra("SelectedOptions");
                                CIndexPath Index = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));
                                var selectedModel = JsonConvert.DeserializeObject<List<BreadCrumModel>>(output);
                                if (selectedModel != null)
                                {
                                    // Duplicate ids are dropped before saving, so the same
                                    // category or person chosen twice is stored once; the whole
                                    // list is then redrawn.
                                    ViewModel.UpdateCategoryValues(selectedModel.DistinctBy(x => x.Id).ToList(), Index.Row);
                                    Delegates.ValueChanged();
                                    DetailsAdapter.NotifyDataSetChanged();
                                }
                            }
                            catch(Exception e)
                            {

                            }
                        }
                        break;
                    case 4040:
                        if (resultCode == -1)
                        {
                            var output = data.GetStringExtra("SelectedOptions");
                            CIndexPath Index = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));
                            var selectedModel = JsonConvert.DeserializeObject<List<BreadCrumModel>>(output);
                            if (selectedModel != null)
                            {
                                // Same saving as 1013, but only the returned row is redrawn.
                                ViewModel.UpdateCategoryValues(selectedModel.DistinctBy(x => x.Id).ToList(), Index.Row);
                                Delegates.ValueChanged();
                                ReloadData(Index.Row);

                            }
                        }
                        break;
                    // Request code 1012 has no handling here.
                    case 1012:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {

            }

        }
    }
}
