/*
 * Partial activity logic that opens the editor matching each form field's type and writes the
 * chosen or typed value back through ViewModel. PopulateData is the dispatcher: date fields open a
 * date then time picker, booleans toggle in place, pick lists and units of measure fill the inline
 * DropDownRecycler, and category, cause, location, owner and organisation fields launch
 * MultiSelectViewPager or ManagementSystemViewActivity. Those screens get their data through
 * static members set just before StartActivityForResult, and the request code tells the caller
 * which kind of field to update when the result comes back. Text edits go through SaveTextChanged,
 * and most successful updates also refresh listAdapter and the mobile update time when ViewModel
 * is an ActionFindingsCreateViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.ActionFindings;
using SYDALIX.Controller.Findings;
using SYDALIX;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using AlteRix;
using static AlteRix.DisplayStrings;
using Newtonsoft.Json;

namespace SYDALIX.Controller.Audit
{
    public partial class AuditCreateActivity : CreateActivity, IAuditCreateViewModel
    {
        #region Bottom Sheet

        /// <summary>
        /// Handles a tap in the status filter sheet so only one option stays selected. The checked
        /// state is first recorded at section 0 and the tapped position. Each filter in the first
        /// section is then marked selected only if its Name equals the tapped option's Name. Done
        /// is enabled only when at least one name matches.
        /// </summary>
        void SelectedFilter(FilterOption arg1, ListAdapterClickEventArgs args)
        {
            filterViewModel.UpdateCheckedState(0, args.Position);
            foreach (FilterOption filter in filterViewModel.DataSource.First().Filters)
            {
                if (filter.Name == arg1.Name)
                {
                    filter.IsSelected = true;
                    ChangeStatusEnableDone(true);
                }
                else
                    filter.IsSelected = false;
            }
            // The adapter is refreshed once, after every IsSelected flag has been set.
            DialogFragment.Adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Only the first selected option drives the confirmation text. An empty list shows no
        /// dialog and changes nothing.
        /// </summary>
        void ApplyStatusChange(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            if (selectedKeywords.Count > 0)
            {
                string statusString = string.Format(StringExtensionClass.Localised(Common.RecordChangeStatus), ViewModel.GetTransitDisplayName(selectedKeywords[0].StatusString));
                CommonFunctionality.alertDialogShow(this, StringExtensionClass.Localised(Common.Confirm), statusString,
                    () =>
                    {
                        // ChangeStatuses gets the whole list, but only when the user confirms.
                        // Cancelling leaves the record's status as it was.
                        ChangeStatuses(selectedKeywords);
                    },null,true,null,null);
            }
        }

        #endregion


        #region Location Related Functionality

        /// <summary>
        /// Prepares and launches the location picker for one field. isInternalLocations chooses
        /// both the LocationType and whether the current value is read as an internal or external
        /// location.
        /// </summary>
        protected void ShowLocationBreadCrumController(DetailFieldsModel detailFieldsModel,CIndexPath indexPath, bool isEditable, string displayName, bool isInternalLocations= true)
        {
            LocationType locType = isInternalLocations ? LocationType.LocationTypeInternal : LocationType.LocationTypeExternal;
            LocationsBreadCrumViewModel locationsBreadCrumViewModel = new LocationsBreadCrumViewModel(isEditable, locType);
            locationsBreadCrumViewModel.Title = displayName;
            var value = isInternalLocations ? locationsBreadCrumViewModel.GetInternalLocationValue(indexPath, ViewModel.GetDataField(indexPath)) : locationsBreadCrumViewModel.GetExternalLocationValue(indexPath, ViewModel.GetDataField(indexPath));
            // A field with no stored location, or one that cannot be converted to a breadcrumb
            // model, opens the picker with nothing preselected.
            if (value != null)
            {
                var breadCrumLCModel = locationsBreadCrumViewModel.LocationConvertLocationFilterAPI_To_BreadCrumModel(value);
                if (breadCrumLCModel != null)
                {
                    locationsBreadCrumViewModel.SelectedBreadCrumModels.Add(breadCrumLCModel);
                }
            }

            Intent intent = new Intent(this, typeof(MultiSelectViewPager));
            // MultiSelectViewPager reads its view model and target index from static members. They
            // are cleared and then set before the activity starts, so it never shows a previous
            // field's data.
            MultiSelectViewPager.ViewModel = null;
            BreadCrumTabViewModel breadCrumViewModel = new BreadCrumTabViewModel(displayName, new List<string> { "LocationType" }, locationsBreadCrumViewModel.SelectedBreadCrumModels, isEditable, detailFieldsModel.AllowMultiple, ViewModel.DetailResponse.VersionItemId, detailFieldsModel.Name, false) { isTabBarDisabled = true };
            // The title comes from the first section of the new view model. DataSource must
            // therefore hold at least one section here.
            breadCrumViewModel.Title = breadCrumViewModel.DataSource[0]?.SectionTitle;
            MultiSelectViewPager.selectedCreateIndex = indexPath;
            MultiSelectViewPager.ViewModel = breadCrumViewModel;
            NewAudit.ClearFocus();
            // LocationItem is the request code that marks the result as a location selection for
            // the field at selectedCreateIndex.
            StartActivityForResult(intent, LocationItem);
        }
          #endregion





        #region DropDown



        /// <summary>
        /// Builds a new adapter over the field's options for the inline drop-down. The caller must
        /// already have made DropDownLL and DropDownRecycler visible.
        /// </summary>
        protected void OpenDropDown(CIndexPath index)
        {
            DetailFieldsModel datamodel = ViewModel.GetDataField(index);
            LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            DropDownRecycler.SetLayoutManager(layoutManager);
            DropDownListAdapter = new ListAdapter<DetailFieldOptionsModel, ListAdapterViewHolder>(datamodel.Options.MSCategoryList.ToList(), (option, holder) =>
            {
                // Row text is looked up by adapter position through ViewModel rather than read
                // from the bound option object.
                holder.genericText.Text = ViewModel.GetPickListNames(index, holder.AdapterPosition);

            }, Resource.Layout.Generic_List_Item, (values, args) =>
            {
                // After a pick, the drop-down is hidden and DropDownTaped cleared before the
                // chosen position is stored as the field's pick-list value.
                DropDownTaped = false;
                {
                    DropDownLL.Visibility = ViewStates.Gone;
                    DropDownRecycler.Visibility = ViewStates.Gone;
                }
                ViewModel.UpdatePickListValues(args.Position, index);
                // The child items of the main list are cleared before it is refreshed, so its rows
                // are rebuilt from the updated view model.
                listAdapter.childItems.Clear();
                listAdapter.NotifyDataSetChanged();
                UpdateButtonStates();
                // The mobile update time is touched only when ViewModel is an
                // ActionFindingsCreateViewModel. For other view models the cast gives null and the
                // call is skipped.
                var NAuditMobile = ViewModel as ActionFindingsCreateViewModel;
                NAuditMobile?.UpdateMobileUpdateDateTime();
            }, false);
            DropDownRecycler.SetAdapter(DropDownListAdapter);
            DropDownListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Does the same job as OpenDropDown for the unit part of a unit-of-measure field. The pick
        /// is stored with UpdateUOMListValues, and the main list is refreshed without clearing its
        /// child items.
        /// </summary>
        private void ShowOptionsForUnitOfMeasure(CIndexPath index)
        {
            DetailFieldsModel datamodel = ViewModel.GetDataField(index);
            LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            DropDownRecycler.SetLayoutManager(layoutManager);
            // The adapter is reset and then rebuilt, so a fresh adapter bound to the current
            // field's options is attached on each call.
            DropDownListAdapter2 = null;
            if (DropDownListAdapter2 == null)
            {
                DropDownListAdapter2 = new ListAdapter<DetailFieldOptionsModel, ListAdapterViewHolder>(datamodel.Options.MSCategoryList.ToList(), (option, holder) =>
                {
                    holder.genericText.Text = ViewModel.GetPickListNames(index, holder.AdapterPosition);

                }, Resource.Layout.Generic_List_Item, (values, args) =>
                {
                    DropDownTaped = false;
                    DropDownRecycler.Visibility = ViewStates.Gone;
                    DropDownLL.Visibility = ViewStates.Gone;
                    ViewModel.UpdateUOMListValues(args.Position, index);
                    listAdapter.NotifyDataSetChanged();
                    UpdateButtonStates();
                    var NAuditMobile = ViewModel as ActionFindingsCreateViewModel;
                    NAuditMobile?.UpdateMobileUpdateDateTime();
                }, false);
                DropDownRecycler.SetAdapter(DropDownListAdapter2);
                return;
            }
            DropDownListAdapter2.NotifyDataSetChanged();
        }

        #endregion

        #region DateOperations

        /// <summary>
        /// A null SelectedDate opens nothing, and an empty string starts the picker at the current
        /// time. Other values are parsed with the invariant culture first. If that throws, they are
        /// parsed with the exact "dd/MM/yyyy HH:mm:ss" format, and a value matching neither format
        /// throws out of this method.
        /// </summary>
        protected void OpenDateComponent(string SelectedDate, CIndexPath selectedIndex)
        {
            DateTime parsedDate;
            if (SelectedDate != null)
            {
                try
                {
                    parsedDate = SelectedDate.Length == 0 ? DateTime.Now : DateTime.Parse(SelectedDate, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    parsedDate = SelectedDate.Length == 0 ? DateTime.Now : DateTime.ParseExact(SelectedDate, "dd/MM/yyyy HH:mm:ss",System.Globalization.CultureInfo.InvariantCulture);
                }

                // Android's DatePicker counts months from 0, so one is subtracted from the .NET
                // month (1 to 12). The selectable range is limited to CalendarHelper's minimum and
                // maximum dates.
                var dialog = new DatePickerDialog(
                    this,
                    (sender, args) => OnDateSet(sender, args, parsedDate, selectedIndex),
                    parsedDate.Year,
                    parsedDate.Month - 1,
                    parsedDate.Day)
                { DatePicker = { MinDate = CalendarHelper.GetMinDate(),
                    MaxDate = CalendarHelper.GetMaxDate() } };
                // The parsed date is set again after the min and max bounds are applied, so the
                // picker shows it once the range is in place.
                dialog.DatePicker.UpdateDate(parsedDate.Year, parsedDate.Month - 1, parsedDate.Day);
                dialog.Show();
            }
        }

        /// <summary>
        /// Chains a time picker after the date picker. The parsed date's hour and minute are its
        /// starting values, and the combined value is saved only once a time is chosen.
        /// </summary>
        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e, DateTime parsedDate, CIndexPath index)
        {
            TimePickerFragment timepicker = TimePickerFragment.NewInstance(time =>
            {
                // The picker month is zero-based, so 0 becomes 1. The string is built without
                // padding, for example hour 9 and minute 5 give "9:5". That is why the pattern
                // uses the single-letter fields "yyyy-M-d H:m".
                int val = e.Month + 1;
                DateTime Newtime = DateTime.ParseExact(
                    e.Year.ToString() + "-" + val.ToString() + "-" + e.DayOfMonth.ToString() + " " +
                    time.Hours.ToString() + ":" + time.Minutes.ToString(), "yyyy-M-d H:m", null);
                // The value is stored in CommonFunctionality's display format, and the list is
                // refreshed through the callback passed to the view model.
                ViewModel.UpdateValuesForDateField(index, CommonFunctionality.FormatDateTime(Newtime),
                    () => listAdapter.NotifyDataSetChanged());
                // The mobile update time is touched only for an existing record (RecordId not 0)
                // that is not shown in a create form.
                if (ViewModel.RecordId() != 0 && !IsCreateForms())
                {
                    var NAuditMobile = ViewModel as ActionFindingsCreateViewModel;
                    NAuditMobile?.UpdateMobileUpdateDateTime();
                }
            }, parsedDate.Hour, parsedDate.Minute);

            SupportFragmentManager.BeginTransaction().Add(timepicker, TimePickerFragment.TAG).Commit();
        }
        #endregion


        #region NewAudits

        /// <summary>
        /// Chooses and opens the editor for the tapped field at the given group and child position.
        /// A null field does nothing. Every other path, including read-only pick lists and
        /// unmatched field types, ends in UpdateButtonStates.
        /// </summary>
        protected virtual void PopulateData(DetailFieldsModel fields, int groupPosition, int childPosition)
        {
            if (fields == null)
            {
                return;
            }
            switch (fields.FieldType)
            {
                case DataFieldTypes.Key.DateTime:
                    // The keyboard is hidden first so it does not cover the picker dialog.
                    HideKeyBoard(null,null);
                    CIndexPath indexPath = new CIndexPath(groupPosition,childPosition);
                    string SelectedDate = ViewModel.GetSelectedDateForPicker(indexPath);
                    OpenDateComponent(SelectedDate,indexPath);
                    break;

                case DataFieldTypes.Key.Boolean:

                    // The current boolean is read from the data-field item at this position, and
                    // its inverse is stored, so each tap toggles the field.
                    ActionFindingDetailTVCellViewModel model = new ActionFindingDetailTVCellViewModel(((((ViewModel.Datasource[groupPosition]) as AuditCreateSectionItem).SectionDisplayDatasource[childPosition]) as AuditDataFieldItem).Field, false);
                    var value = !model.GetDisplayBoolFromValue(); //Using inverese of bool value because we are updating selected field to reflect changes when enabling or disabling

                    ViewModel.UpdateSelectedBoolField(new CIndexPath(groupPosition, childPosition), value);
                    listAdapter.NotifyDataSetChanged();
                    var NAuditMobile2 = ViewModel as ActionFindingsCreateViewModel;
                    NAuditMobile2?.UpdateMobileUpdateDateTime();
                    break;


                case DataFieldTypes.Key.UnitOfMeasure:
                    HideKeyBoard(null, null);
                    // DropDownTaped and the two visibility changes open the inline drop-down. A
                    // unit-of-measure field opens it without any read-only check.
                    DropDownTaped = true;
                    {
                        DropDownLL.Visibility = ViewStates.Visible;
                        DropDownRecycler.Visibility = ViewStates.Visible;
                    }
                    CIndexPath indexpath2 = new CIndexPath(groupPosition, childPosition);
                    ShowOptionsForUnitOfMeasure(indexpath2);
                    break;

                case DataFieldTypes.Key.PickList:
                    HideKeyBoard(null, null);
                    {
                        // A read-only pick list leaves the switch before the drop-down is shown,
                        // but the keyboard has already been hidden.
                        if (fields.ReadOnly)
                            break;
                    }
                    DropDownTaped = true;
                    {
                        DropDownLL.Visibility = ViewStates.Visible;
                        DropDownRecycler.Visibility = ViewStates.Visible;
                    }
                    CIndexPath indexpath = new CIndexPath(groupPosition, childPosition);

                    OpenDropDown(indexpath);

                    break;
                // Categories and causes both open MultiSelectViewPager with no version id (0) and
                // the last constructor flag set to true. Both use the CategoryItem request code,
                // so their results come back under the same code.
                case DataFieldTypes.Key.Category:
                    MultiSelectViewPager.ViewModel = null;
                    Intent categoryIntent = new Intent(this, typeof(MultiSelectViewPager));
                    MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(fields.DisplayName, new List<string> { "Categories" },
                        ViewModel.GetCategoriesValue(new CIndexPath(groupPosition,childPosition)),
                        !fields.ReadOnly, fields.AllowMultiple,0,  null,true)
                    { Title = fields.DisplayName };
                    MultiSelectViewPager.selectedCreateIndex = new CIndexPath(groupPosition, childPosition);
                    NewAudit.ClearFocus();
                    StartActivityForResult(categoryIntent, CategoryItem);
                    break;
                case DataFieldTypes.Key.Cause:
                    MultiSelectViewPager.ViewModel = null;
                    Intent causeIntent = new Intent(this, typeof(MultiSelectViewPager));
                    MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(fields.DisplayName, new List<string> { "Causes" },
                        ViewModel.GetCausesValue(new CIndexPath(groupPosition, childPosition)),
                        !fields.ReadOnly, fields.AllowMultiple, 0, null, true)
                    { Title = fields.DisplayName };
                    MultiSelectViewPager.selectedCreateIndex = new CIndexPath(groupPosition, childPosition);
                    NewAudit.ClearFocus();
                    StartActivityForResult(causeIntent, CategoryItem);
                    break;
                // These string cases cover management-system, organisation-unit and private-group
                // fields. They are routed by field Name in a fixed order: internal locations,
                // external locations, owner, other organisational scope or tree-linked node types,
                // management-system options, and finally an empty-options alert.
                case "DataFieldManagementSystemCategory":
                case "DataFieldOrganisationUnit":
                case "DataFieldPrivateOrganisationUnit":
                case "Private Group":

                    // True only when a stored tree response exists and converting it for this
                    // field's NodeType yields at least one entry. A missing tree gives a null
                    // count, which compares as false.
                    var containsOrgDLinks = (RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag))?.ConvertTolocationsDetail(fields.NodeType).Count > 0);

                    if (fields.Name == DatafieldName.OrganisationalScopeLocations 
                        || fields.Name == DatafieldName.OrganisationalScopeLocationsInternal)
                    {
                        // Both the plain and the internal organisational-scope location names open
                        // the internal location picker. Only the external name passes false.
                        ShowLocationBreadCrumController(fields, new CIndexPath(groupPosition,childPosition), !fields.ReadOnly, fields.DisplayName);
                    }
                    else if (fields.Name == DatafieldName.OrganisationalScopeLocationsExternal)
                    {
                        ShowLocationBreadCrumController(fields, new CIndexPath(groupPosition, childPosition), !fields.ReadOnly, fields.DisplayName, false);
                    }

                    else if (fields.Name == DatafieldName.Owner)
                    {
                        // Owner fields open a person picker whose preselection comes from
                        // GetSelectedValues for the field's NodeType. The result uses the
                        // OrganisationalScopeOthersItem request code.
                        Intent OwnerIntent = new Intent(this, typeof(MultiSelectViewPager));
                        MultiSelectViewPager.ViewModel = null;
                        BreadCrumTabViewModel breadCrumTabViewModel = new BreadCrumTabViewModel(fields.FieldLabel,
                            new List<string> { "PersonType" },
                            ViewModel.GetSelectedValues(new CIndexPath(groupPosition, childPosition),
                                fields.NodeType),
                            !fields.ReadOnly, fields.AllowMultiple, ViewModel.DetailResponse.VersionItemId, fields.Name, false);
                        breadCrumTabViewModel.Title = fields.DisplayName;
                        MultiSelectViewPager.selectedCreateIndex = new CIndexPath(groupPosition, childPosition);
                        MultiSelectViewPager.ViewModel = breadCrumTabViewModel;
                        NewAudit.ClearFocus();
                        StartActivityForResult(OwnerIntent, OrganisationalScopeOthersItem);
                    }
                    else if (fields.Name == DatafieldName.OrganisationalScopeOthers || containsOrgDLinks)
                    {
                        Intent OrgScopeOthersIntent = new Intent(this, typeof(MultiSelectViewPager));
                        MultiSelectViewPager.ViewModel = null;
                        BreadCrumTabViewModel breadCrumTabViewModel = new BreadCrumTabViewModel(fields.DisplayName, new List<string> { fields.NodeType},
                            ViewModel.GetOrganisationstructureValues(new CIndexPath(groupPosition, childPosition),
                                fields.NodeType),
                            !fields.ReadOnly, fields.AllowMultiple, ViewModel.DetailResponse.VersionItemId, fields.Name, false);
                        breadCrumTabViewModel.Title = fields.DisplayName;
                        MultiSelectViewPager.selectedCreateIndex = new CIndexPath(groupPosition, childPosition);
                        MultiSelectViewPager.ViewModel = breadCrumTabViewModel;
                        NewAudit.ClearFocus();
                        StartActivityForResult(OrgScopeOthersIntent, OrganisationalScopeOthersItem);
                    }

                    else if (fields.Options.MSCategoryList.Count() > 0)
                    {
                        // The field is recorded as the selected one before
                        // ManagementSystemViewActivity opens. Its options are handed over as
                        // RecordOptions, so any option that is not a RecordOptions becomes null in
                        // that list.
                        ViewModel.UpdateSelectedField(fields);
                        ActionFindings.ManagementSystemViewActivity.ManagementOwnerViewModel = null;
                        Intent managementIntent = new Intent(this, typeof(ManagementSystemViewActivity));
                        ManagementOwnerViewModel managementOwnerViewModel = new ManagementOwnerViewModel(
                         fields.Options.MSCategoryList.ToList()
                            .ConvertAll(x => x as RecordOptions), !fields.ReadOnly)
                        {
                            SelectedIndex = childPosition
                        };
                        MultiSelectViewPager.selectedCreateIndex = new CIndexPath(groupPosition, childPosition);
                        // A read-only field opens the management screen in View mode, and an
                        // editable one opens it in Create mode.
                        ManagementSystemViewActivity.opType = fields.ReadOnly ? ActionFindingsOpType.View : ActionFindingsOpType.Create;
                        ManagementSystemViewActivity.ManagementOwnerViewModel = managementOwnerViewModel;
                        CIndexPath mngIndex = new CIndexPath(groupPosition, childPosition);
                        managementIntent.PutExtra("Title", fields.DisplayName);
                        managementIntent.PutExtra("Index", childPosition);
                        // The index is passed both through the static selectedCreateIndex and as
                        // JSON in the intent extras, next to the title and the child position.
                        managementIntent.PutExtra("CIndexPath", JsonConvert.SerializeObject(mngIndex).ToString());
                        NewAudit.ClearFocus();
                        StartActivityForResult(managementIntent, ManagementItem);
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, StringExtensionClass.Localised(Common.OptionsEmptyAlert), "", null, null, true, null, null);
                    }
                    break;
            }
            UpdateButtonStates();
        }

        #endregion

        #region SaveTextChanges

        /// <summary>
        /// Stores typed text in the view model according to the field type at the given section and
        /// row. It returns when the row is not an AuditDataFieldItem, and field types not listed
        /// here are ignored.
        /// </summary>
        private void SaveTextChanged(CIndexPath index, Object changedText)
        {
            // The row is looked up through the section's display data source, so index.Row counts
            // displayed rows of that section.
            AuditDataFieldItem auditDataFieldItem = ((((ViewModel.Datasource[index.Section]) as AuditCreateSectionItem).SectionDisplayDatasource[index.Row]) as AuditDataFieldItem);
            if (auditDataFieldItem == null)
            {
                return;
            }
            switch (auditDataFieldItem.Field.FieldType)
            {
                case DataFieldTypes.Key.LongString:
                case DataFieldTypes.Key.String:
                case DataFieldTypes.Key.Html:
                case DataFieldTypes.Key.Title:
                    ViewModel.UpdateSelectedStringField(index, (string)changedText);
                    var NAuditMobile = ViewModel as ActionFindingsCreateViewModel;
                    NAuditMobile?.UpdateMobileUpdateDateTime();
                    break;
                case DataFieldTypes.Key.Email:
                    ViewModel.UpdateSelectedStringField(index, (string)changedText);
                    var NAuditMobile2 = ViewModel as ActionFindingsCreateViewModel;
                    NAuditMobile2?.UpdateMobileUpdateDateTime();
                    break;
                case DataFieldTypes.Key.Decimal:
                    try
                    {
                        // Blank input is stored as zero ("0.0"). Text that float.Parse rejects
                        // throws before the update call, so the exception is caught and the stored
                        // value stays as it was.
                        var SelectedValue = changedText.ToString().Trim().Length == 0 ? "0.0" : changedText.ToString().Trim();
                        ViewModel.UpdateSelectedDecimalField(index, float.Parse(SelectedValue));
                        var NAuditMobile3 = ViewModel as ActionFindingsCreateViewModel;
                        NAuditMobile3?.UpdateMobileUpdateDateTime();
                    }
                    catch (Exception)
                    {

                    }
                    break;
                case DataFieldTypes.Key.UnitOfMeasure:
                    try
                    {
                        // The unit-of-measure amount follows the decimal rules: blank becomes
                        // zero, and unparsable text leaves the stored amount unchanged.
                        var value = changedText.ToString().Trim().Length == 0 ? "0.0" : changedText.ToString().Trim();
                        ViewModel.UpdateUOMValue(index, float.Parse(value));
                        var NAuditMobile5 = ViewModel as ActionFindingsCreateViewModel;
                        NAuditMobile5?.UpdateMobileUpdateDateTime();
                    }
                    catch (Exception)
                    {

                    }
                    break;
                case DataFieldTypes.Key.Section:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Asks for the permissions needed by the chosen image source. The source value doubles as
        /// the request code, so the permission result can tell gallery from camera. Any other
        /// option does nothing.
        /// </summary>
        void SelectedAction(int option)
        {
            switch (option)
            {
                case (int)ImageSelectionSource.Gallery:
                    RequestPermissions(new String[] {
                        Android.Manifest.Permission.ReadExternalStorage,
                        Android.Manifest.Permission.WriteExternalStorage }, (int)ImageSelectionSource.Gallery);
                    break;
                case (int)ImageSelectionSource.Camera:
                    // The camera path asks for more than the gallery path. It adds camera and
                    // video-capture permissions to the storage read and write permissions.
                    RequestPermissions(new String[] {
                        Android.Manifest.Permission.Camera,
                        Android.Manifest.Permission.WriteExternalStorage,
                        Android.Manifest.Permission.CaptureVideoOutput,
                        Android.Manifest.Permission.ReadExternalStorage
                       }, (int)ImageSelectionSource.Camera);
                    break;
                default:
                    break;
            }
        }
    }
}
