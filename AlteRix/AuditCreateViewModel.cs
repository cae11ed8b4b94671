/*
 * Backs a create or detail screen for audit, finding and action records. It holds the server Form
 * in DetailResponse, flattens the form's sections into Datasource for a table view, and writes
 * user edits straight into the form's fields through RealmManager.Update. Construction,
 * UpdateDetailResponse, ChangeState, picklist changes and start-date changes all lead into
 * SetupModel. SetupModel re-reads header values, reapplies the classification or priority
 * configuration in WorkFlowChanges and rebuilds Datasource, so row positions can change after any
 * of those calls. Network work runs on Task.Run and reports back through completion callbacks;
 * responses that carry an entity are cached in Realm under a per-record tag and the current
 * username. Offline reference and media edits are merged into the form by SaveInOffline and
 * AddMedia, and the mandatory-field checks build a user-facing message before saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Connectivity;
using RestSharp;
using System.Threading.Tasks;
using System.Text;
using System.Diagnostics;
using AlteRix.Models;
using AlteRix.Services;
using System.ComponentModel;

namespace AlteRix
{

    /// <summary>
    /// Shared state lives in DetailResponse and the working lists below. Several getters clear and
    /// refill the same list instance on each read, so a list a caller already holds changes
    /// whenever the property is read again.
    /// </summary>
    public class AuditCreateViewModel
    {

        /// <summary>
        /// Backing store for DetailResponse; IsRecordEditable reads it directly rather than through
        /// the property.
        /// </summary>
        Form _detailRespose;

        /// <summary>
        /// A plain get and set with no rebuild. Assigning it alone leaves Datasource, ProgressText
        /// and the media view model built from the old form, which is why UpdateDetailResponse and
        /// ChangeState follow the assignment with SetupModel.
        /// </summary>
        public Form DetailResponse
        {
            get
            {
                return this._detailRespose;
            }
            set
            {
                this._detailRespose = value;
            }
        }

        /// <summary>
        /// Null when no form is loaded. CreateNewRecord sends this value as the Title save field.
        /// The property is virtual, so a subclass can change where the title comes from.
        /// </summary>
        public virtual string Title
        {
            get { return DetailResponse?.Title; }
        }

        /// <summary>
        /// Returns 0 when no form is loaded or the form's limit is null. The form's limit is filled
        /// from the reference response in AddReferencesToDetailResponse.
        /// </summary>
        public long GetFileSizeLimitInBytes
        {
            get { return DetailResponse?.FileSizeLimitInBytes ?? 0; }
        }

        #region Delegate Methods 
        //List of events/function that we'll call on viewmodel   
        public event ServiceError ServiceErrorOccured;
        /// <summary>
        /// Raised with the exception message when a status-change request throws inside
        /// UpateActionStatus or UpateFindingsStatus.
        /// </summary>
        public delegate void ServiceError(string message);

        //Events To Assessment viewcontroller
        public NavigateToQuestions GoToQuestions;
        /// <summary>
        /// Public delegate fields that the view controller assigns to receive navigation requests
        /// carrying the next view model or the data fields to associate.
        /// </summary>
        public delegate void NavigateToQuestions(AuditQuestionsViewModel vm);
        public NavigateToAuditAssociations GoToAuditAssociations;
        public delegate void NavigateToAuditAssociations(List<AuditDatafield> auditDatafieldList);

        #endregion

        #region Variables
        /// <summary>
        /// Controls which sections are filtered out, whether the record counts as a create form,
        /// which transition endpoint is used and which offline save applies. The two-argument
        /// constructor sets it before SetupModel runs.
        /// </summary>
        public FormTypes FormType = FormTypes.CreateAudit;

        /// <summary>
        /// Table rows in section order. AddSection appends one AuditCreateSectionItem per visible
        /// section, then AddCreateDetails may append a detail row last, so CIndexPath.Section
        /// indexes this list directly.
        /// </summary>
        public List<AuditBaseItem> Datasource = new List<AuditBaseItem>();

        public CIndexPath selectedIndexPath;

        /// <summary>
        /// SectionTapped calls ReloadTableView on this reference without a null check, so it has to
        /// be assigned before sections can be tapped.
        /// </summary>
        public IAuditCreateViewModel Delegate; //Reference of delegate should be weak else you will get a leak!!      
      
        /// <summary>
        /// Recreated by InitializeProgress on every datasource rebuild and handed to the progress
        /// cell view model.
        /// </summary>
        public ProgressCalculator ProgressCalc;
        public RecentSearchViewModel RecentSearchViewModelObj;

        public List<LocationsDetailAPI> InternalLocationList = new List<LocationsDetailAPI>();
        public List<LocationsDetailAPI> ExternalLocationList = new List<LocationsDetailAPI>();
        /// <summary>
        /// Maps a section Name to its collapsed flag. ApplyUserExpandCollapseSections reads it
        /// after a rebuild to restore what the user had open.
        /// </summary>
        public Dictionary<string, bool> sectionsDic = new Dictionary<string, bool >();

        #region Variables

        private readonly AuditStatus EStatus;

        string ProgressText;
        string RecordTypeText;
        bool IsRecordTypeConfidentail;
        Conditional ConditionalObj;
        ChooseActionViewModel chooseActionViewModel = null;
        string chooseActionTitle;
        #endregion
        /// <summary>
        /// Chooses the create and detail endpoints in CreateNewRecord and GetAuditDetail. Any value
        /// other than the action or findings overview is treated as an audit.
        /// </summary>
        public OverviewTypes overviewTypes = OverviewTypes.AuditOverview;

        /// <summary>
        /// Supplies the references added and removed offline that SaveInOffline merges into the
        /// form. It must be set before SaveInOffline is called, which dereferences it at once.
        /// </summary>
        public AuditReferenceModel RefViewModel;

        public CIndexPath CheckListIndexPath;

        /// <summary>
        /// Set to true by each field-edit method in this class and by GetOrderedLocationList.
        /// ShouldShowWarningAlert reads it to decide whether an unsaved create form needs a
        /// warning.
        /// </summary>
        public bool IsFormModified;

        /// <summary>
        /// Record subtype sent as part of the create URLs and stored with offline create forms.
        /// </summary>
        public string RecordSubTypeKey;

        public List<FilterOption> SelectedStatusKeywords { get; set; } = new List<FilterOption>();

        private List<object> auditReferences = new List<object>();

        /// <summary>
        /// Rebuilt on every read from the form's text, document and system references, in that
        /// order, into the same list instance. It dereferences DetailResponse without a null check,
        /// unlike Title.
        /// </summary>
        public List<object> AuditReferences
        {
            get
            {
                auditReferences.Clear();

                auditReferences.AddRange(DetailResponse.TextReferences);
                auditReferences.AddRange(DetailResponse.DocumentAttachment);
                auditReferences.AddRange(DetailResponse.SystemReferences);

                return auditReferences;
            }
        }

        /// <summary>
        /// Grows by RefViewModel.RemovedReferences on each SaveInOffline call; no method in this
        /// class clears it.
        /// </summary>
        public List<object> RemovedReferences = new List<object>();

        /// <summary>
        /// Working copy of the form's media. AddMedia appends here and then rewrites
        /// DetailResponse.MediaAttachments from it, while reading mediaAttachments or
        /// MediaViewModel first resets this list from the form.
        /// </summary>
        public List<AuditDetailAttachments> MediaAttachments = new List<AuditDetailAttachments>();


        private List<AuditSystemReferences> recordActions = new List<AuditSystemReferences>();

        public List<AuditSystemReferences> AssociatedSystemRecords = new List<AuditSystemReferences>();

        private List<FindingsActionSysRecordCellViewModel> findingsActionSysRecordCellViewModels = new List<FindingsActionSysRecordCellViewModel>();

        /// <summary>
        /// Each read rebuilds the action cell view models. It starts from the form's associated
        /// actions and adds locally stored action short forms for the current user whose FindingsId
        /// equals this record's InternalId.
        /// </summary>
        public List<FindingsActionSysRecordCellViewModel> RecordActions
        {
            get
            {
                recordActions.Clear();
                findingsActionSysRecordCellViewModels.Clear();
                recordActions.AddRange(DetailResponse.AssociatedActions);
                try
                {
                    // Offline-created actions linked to this record are converted and appended so
                    // they show next to the server's actions. A failure in this lookup is
                    // swallowed, and then only the server list is used.
                    var findingsActions = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName && x.FindingsId == DetailResponse.InternalId.ToString());
                    if (findingsActions != null && findingsActions.Count() > 0)
                    {
                        foreach (var detailAction in findingsActions)
                        {
                            recordActions.Add(ActionsListModel.ConvertActionListModelFromActionShortFormModel(detailAction));
                        }
                    }
                }
                catch { }
                foreach (AuditSystemReferences action in recordActions)
                {
                    try
                    {
                        // For each action, the cached short form is matched by entity InternalId
                        // against the action's detail id. If none matches, the lookup falls back
                        // to the offline action-to-finding tag for that id.
                        var sourceList = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                        var model = sourceList.FirstOrDefault(o => o.Entity.InternalId == action.Detail.Id.ToString());
                        if (model == null)
                        {
                            model = model = RealmManager.GetObject<ActionShortFormResponse>(FindingsActionNetworkModel.GetOfflineActionToFindings(action.Detail.Id.ToString()));
                        }
                        {
                            // A cell is added even when no short form was found, leaving
                            // actionShortFormResponse null. An exception while handling one action
                            // drops only that action's cell.
                            FindingsActionSysRecordCellViewModel FindingsActionSysRecordCellViewModelobj = new FindingsActionSysRecordCellViewModel();
                            FindingsActionSysRecordCellViewModelobj.actionReference = action;
                            FindingsActionSysRecordCellViewModelobj.actionShortFormResponse = model;
                            findingsActionSysRecordCellViewModels.Add(FindingsActionSysRecordCellViewModelobj);
                        }
                    }
                    catch
                    {

                    }
                }
                // Returns the same list instance on every read, cleared and refilled each time.
                return findingsActionSysRecordCellViewModels;
            }
        }

        private List<CorrectiveActionPlanModel> correctiveActionPlanHistory = new List<CorrectiveActionPlanModel>();

        /// <summary>
        /// Copy of the form's corrective action plan history, rebuilt on each read into the same
        /// list instance.
        /// </summary>
        public List<CorrectiveActionPlanModel> CorrectiveActionPlanHistory
        {
            get
            {
                correctiveActionPlanHistory.Clear();
                correctiveActionPlanHistory.AddRange(DetailResponse.correctiveActionPlanHistory);
                return correctiveActionPlanHistory;
            }
        }

        /// <summary>
        /// Resets the public MediaAttachments list to the form's current media on every read. Any
        /// entries appended to MediaAttachments but not yet written to the form are discarded.
        /// </summary>
        public List<AuditDetailAttachments> mediaAttachments
        {
            get
            {
                MediaAttachments.Clear();
                MediaAttachments.AddRange(DetailResponse.MediaAttachments);
                return MediaAttachments;
            }

        }

        private AuditQuestionMediaViewModel mediaViewModel = null;
        /// <summary>
        /// Each read builds a new media view model from mediaAttachments. It moves the image-viewer
        /// handler from the previous instance to the new one, so only the newest instance forwards
        /// taps.
        /// </summary>
        public AuditQuestionMediaViewModel MediaViewModel
        {
            get
            {
                if (mediaViewModel != null)
                {
                    mediaViewModel.NavigateToImageViewerController -= MediaViewModel_NavigateToImageViewerController;
                }
                mediaViewModel = new AuditQuestionMediaViewModel(mediaAttachments);
                mediaViewModel.NavigateToImageViewerController += MediaViewModel_NavigateToImageViewerController;

                return mediaViewModel;
            }
        }

        #endregion

        /// <summary>
        /// Both constructors load the form and run SetupModel, so Datasource is ready when
        /// construction returns.
        /// </summary>
        public AuditCreateViewModel(Form form)
        {
            DetailResponse = form;
            SetupModel();
        }

        /// <summary>
        /// FormType is assigned before SetupModel because section filtering, the detail row and the
        /// create-form checks all read it during the rebuild.
        /// </summary>
        public AuditCreateViewModel(Form form, FormTypes formType)
        {
            DetailResponse = form;
            FormType = formType;
            SetupModel();
        }


        /// <summary>
        /// Invoked by MediaViewModel_NavigateToImageViewerController without a null check, so the
        /// view assigns it before any media tap can arrive.
        /// </summary>
        public GoToImageViewerController NavigateToImageViewerController;

        public delegate void GoToImageViewerController(ImageViewerViewModel imageViewerViewModel, int index);

        /// <summary>
        /// Swaps in a new form and rebuilds all derived state through SetupModel.
        /// </summary>
        public void UpdateDetailResponse(Form form)
        {
            DetailResponse = form;
            SetupModel();
        }

        /// <summary>
        /// Reads the backing field directly, so it throws when no form is loaded.
        /// </summary>
        public bool IsRecordEditable()
        {
            return _detailRespose.RecordEditable;
        }

        /// <summary>
        /// Re-reads the progress and record-type header values, then rebuilds Datasource. fieldType
        /// and selectedLevel are passed on to WorkFlowChanges so that a newly picked classification
        /// or priority is applied.
        /// </summary>
        public void SetupModel(string fieldType = null, string selectedLevel = null)
        {
            try
            {
                // The progress label prefers the state's display name and falls back to
                // InitialState when the form has no state.
                ProgressText = DetailResponse?.State != null ? DetailResponse?.State.DisplayName : DetailResponse?.InitialState;
                // A create form that was saved offline and has no state label shows the localised
                // offline label instead.
                if (string.IsNullOrEmpty(ProgressText) && IsCreateForm() && DetailResponse.IsOfflineSaved)
                {
                    ProgressText = DisplayStrings.ActionFindings.OfflineState.Localised();
                }
                // Takes the RecordType field of the TopLayout header. First throws when either one
                // is missing; that skips the rest of this block and leaves RecordTypeText and
                // IsRecordTypeConfidentail at their previous values.
                var detailFieldsObject = DetailResponse?.Headers.ToList().Where(x => x.Name == "TopLayout").ToList().First().Fields.ToList().Where(x => x.Name == "RecordType").ToList().First();
                RecordTypeText = detailFieldsObject?.Value?.ValueStr;
                // Confidential masking of the record type applies only to existing records and
                // never to create forms.
                IsRecordTypeConfidentail = (detailFieldsObject.Confidential && !IsCreateForm());
            }
            catch
            {

            }
            // A new recent-search model is created on each setup, replacing any earlier one.
            RecentSearchViewModelObj = new RecentSearchViewModel(RecentSearchListType.AuditDetail);
            // The rebuild sits outside the try block, so it runs even when the header lookup
            // failed.
            CreateDatasource(fieldType, selectedLevel);
            // Reading the property builds a media view model bound to the form's current media and
            // hooks up its image-viewer event.
            var searchDocText = this.MediaViewModel;
        }

        /// <summary>
        /// Applies the workflow configuration to finding and action forms only; audits pass through
        /// unchanged. When called with no arguments, it finds the current level in the form and
        /// calls itself with that level.
        /// </summary>
        public void WorkFlowChanges(string fieldType = null, string selectedLevel = null)
        {
            if (DetailResponse is FindingCreateModel || DetailResponse is FindingsDetailModel || DetailResponse is ActionCreateModel || DetailResponse is ActionsDetailModel)
            {
                ConfigurationModel configurationModel = null;
                configurationModel = this.DetailResponse.Configuration;
                if (fieldType == null && selectedLevel == null)
                {
                    // Findings are driven by their Classification field and actions by their
                    // Priority field.
                    string options = (DetailResponse is FindingCreateModel || DetailResponse is FindingsDetailModel) ? "Classification" : "Priority";
                    foreach (var section in this.DetailResponse.Body)
                    {
                        foreach (var field in section.Fields)
                        {
                            if (field.Name == options && field?.Value?.ValueDict != null)
                            {
                                var selectedLevelVar = field?.Value?.ValueDict?.DisplayName;

                                if (selectedLevelVar != null)
                                {
                                    // The selected display name is mapped back to the option's
                                    // InnerValue, which is the key compared against the
                                    // configuration items.
                                    DetailFieldOptionsModel value = field != null? field.Options.MSCategoryList.ToList().Find(x => x.DisplayValue == selectedLevelVar) : null;
                                    if (value != null)
                                    {
                                        // The recursive call always passes a field name, so it
                                        // takes the configuration branch below instead of scanning
                                        // again.
                                        this.WorkFlowChanges(field.Name, value.InnerValue);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A form with no configuration, or with an empty item list, is left unchanged.
                    if (configurationModel != null)
                    {
                        if (configurationModel.Items.Count > 0)
                        {
                            ConfigurationItemsModel selectedConfiguration = null;

                            // Items are looked up by the exact level first, then by an 'All' item,
                            // then by a 'Low' item. For example, a level with no item of its own
                            // uses the 'All' item when one exists. Any other fieldType leaves the
                            // selection null, and ModifyFieldsAccordingToConfiguration ignores a
                            // null selection.
                            if (fieldType == "Classification")
                            {
                                selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Classification == selectedLevel);
                                if (selectedConfiguration == null)
                                {
                                    selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Classification == "All");
                                }
                                if (selectedConfiguration == null)
                                {
                                    selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Classification == "Low");
                                }
                            }
                            else if (fieldType == "Priority")
                            {
                                // Action forms use the same three-step fallback, keyed on
                                // Priority.
                                selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Priority == selectedLevel);
                                if (selectedConfiguration == null)
                                {
                                    selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Priority == "All");
                                }
                                if (selectedConfiguration == null)
                                {
                                    selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Priority == "Low");
                                }
                            }
                            ModifyFieldsAccordingToConfiguration(selectedConfiguration, configurationModel);
                        }
                        else
                        { return; }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same fallback lookup as WorkFlowChanges but changes no fields. It returns null
        /// when no level is given, when there is no configuration or no items, or when fieldType is
        /// neither Classification nor Priority.
        /// </summary>
        private ConfigurationItemsModel GetCurrentConfiguration(string fieldType = null, string selectedLevel = null)
        {
            if (selectedLevel == null)
            {
                return null;
            }
            else
            {
                ConfigurationModel configurationModel = null;
                configurationModel = this.DetailResponse.Configuration;
                if (configurationModel != null)
                {
                    if (configurationModel.Items.Count > 0)
                    {
                        ConfigurationItemsModel selectedConfiguration = null;

                        if (fieldType == "Classification")
                        {
                            selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Classification == selectedLevel);
                            if (selectedConfiguration == null)
                            {
                                selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Classification == "All");
                            }
                            if (selectedConfiguration == null)
                            {
                                selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Classification == "Low");
                            }
                        }
                        else if (fieldType == "Priority")
                        {
                            selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Priority == selectedLevel);
                            if (selectedConfiguration == null)
                            {
                                selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Priority == "All");
                            }
                            if (selectedConfiguration == null)
                            {
                                selectedConfiguration = configurationModel.Items.ToList().Find(x => x.Priority == "Low");
                            }
                        }
                        return selectedConfiguration;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Pushes the chosen configuration item into the form. It fills the acceptance and
        /// completion due dates, sets whether they can be edited, and shows or hides the acceptance
        /// and approval field groups. It does nothing when no item was selected.
        /// </summary>
        private void ModifyFieldsAccordingToConfiguration(ConfigurationItemsModel selectedConfiguration, ConfigurationModel configurationModel)
        {
            // Despite its name, this holds the first StartDate field found. It is looked up for
            // each section before that section's fields are scanned, so it is available to a
            // DueDate in the same or a later section but not in an earlier one.
            DetailFieldsModel dueDate = null;
            if (selectedConfiguration != null)
            {
                foreach (var section in this.DetailResponse.Body)
                {
                    if (dueDate == null)
                    {
                        dueDate = section.Fields.ToList().Find(x => x.Name == DatafieldName.StartDate);
                    }
                    foreach (var field in section.Fields)
                    {
                        if (field.Name == DatafieldName.AcceptanceDueDate)
                        {
                            // The field is editable only when the period type is not 'Any' and the
                            // field was not already read-only. ReadOnly is then written as the
                            // opposite of that result, so a field made read-only once stays
                            // read-only on later runs.
                            bool isEditable = selectedConfiguration.AcceptancePeriodType != "Any";
                            isEditable &= !field.ReadOnly;
                            // Fields change only for a positive period on an editable record. With
                            // a period of 0, the date and the flags are left as they are.
                            if (selectedConfiguration.AcceptancePeriod > 0 && DetailResponse.RecordEditable)
                            {
                                RealmManager.Update(() =>
                                {
                                    field.IsEditable = isEditable;
                                });

                                RealmManager.Update(() =>
                                {
                                    field.ReadOnly = !isEditable;
                                });
                                // The acceptance due date is the current local time plus
                                // AcceptancePeriod days; a period of 14 gives the moment fourteen
                                // days from now, written as yyyy-MM-dd HH:mm:ss. It goes through
                                // the overload that does not set IsFormModified.
                                UpdateValuesForDateField(field, DateTime.Now.AddDays(selectedConfiguration.AcceptancePeriod).ToString("yyyy-MM-dd HH:mm:ss"));
                            }
                        }
                        if (field.Name == DatafieldName.DueDate)
                        {
                            // Uses the same editability rule as the acceptance date, driven by the
                            // completion period type.
                            bool isEditable = selectedConfiguration.CompletionPeriodType != "Any";
                            isEditable &= !field.ReadOnly;
                            if (selectedConfiguration.CompletionPeriod > 0 && DetailResponse.RecordEditable)
                            {
                                RealmManager.Update(() =>
                                {
                                    field.IsEditable = isEditable;
                                });
                                RealmManager.Update(() =>
                                {
                                    field.ReadOnly = !isEditable;
                                });

                                //This case is meant for actions only
                                if (DetailResponse is ActionsDetailModel) {
                                    // For action records, the due date counts from the StartDate
                                    // value instead of from now. If there is no StartDate value,
                                    // the due date is left unchanged.
                                    if (dueDate != null && dueDate.Value != null && !string.IsNullOrEmpty(dueDate.Value.ValueStr))
                                    {
                                        string startDate = dueDate.Value.ValueStr;
                                        // Parsed with the invariant culture. A start date that
                                        // cannot be parsed throws out of this method, and
                                        // CreateDatasource swallows the exception.
                                        var currentStartDate = DateTime.Parse(startDate, CultureInfo.InvariantCulture);
                                        UpdateValuesForDateField(field, currentStartDate.AddDays(selectedConfiguration.CompletionPeriod).ToString("yyyy-MM-dd HH:mm:ss"));
                                    }
                                } else
                                {
                                    // All other records count the completion period from the
                                    // current time.
                                    UpdateValuesForDateField(field, DateTime.Now.AddDays(selectedConfiguration.CompletionPeriod).ToString("yyyy-MM-dd HH:mm:ss"));
                                }
                            }
                        }

                        // Fields named in AcceptanceFields are shown when the item makes
                        // acceptance mandatory and hidden otherwise. Hidden fields are then
                        // skipped by the mandatory check and by
                        // ConvertDetailSectionToRecordSaveFields.
                        if (selectedConfiguration.MandatoryAcceptance)
                        {
                            var validField = configurationModel.AcceptanceFields.Contains(field.Name);
                            if (validField)
                            {
                                RealmManager.Update(() =>
                                {
                                    field.IsHidden = false;
                                });
                            }
                        }
                        else
                        {
                            var validField = configurationModel.AcceptanceFields.Contains(field.Name);
                            if (validField)
                            {
                                RealmManager.Update(() =>
                                {
                                    field.IsHidden = true;
                                });
                            }
                        }

                        // Applies the same show-or-hide rule to ApprovalFields, driven by
                        // MandatoryApprove.
                        if (selectedConfiguration.MandatoryApprove)
                        {
                            var validField = configurationModel.ApprovalFields.Contains(field.Name);
                            if (validField)
                            {
                                RealmManager.Update(() =>
                                {
                                    field.IsHidden = false;
                                });
                            }
                        }
                        else
                        {
                            var validField = configurationModel.ApprovalFields.Contains(field.Name);
                            if (validField)
                            {
                                RealmManager.Update(() =>
                                {
                                    field.IsHidden = true;
                                });
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// When the section has fields, the first field's IsGridEditable decides on its own. Only
        /// an empty section or a failed lookup falls through to the state check, which refuses
        /// Archived, NotImplemented and Closed records.
        /// </summary>
        public bool IsAddingPhotosAllowed(DetailSectionModel model)
        {
            try
            {
                if (model.Fields.Count > 0)
                {
                    return model.Fields[0].IsGridEditable;
                }
            }
            catch (Exception)
            {
                
            }
            if (DetailResponse?.State?.StateKey == "Archived" || DetailResponse?.State?.StateKey == "NotImplemented" || DetailResponse?.State?.StateKey == "Closed")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses the same first-field rule, but an empty section or a failed lookup counts as not
        /// editable.
        /// </summary>
        public bool IsSectionEditable(DetailSectionModel model)
        {
            try
            {
                if (model.Fields.Count > 0)
                {
                    return model.Fields[0].IsGridEditable;
                }
            }
            catch (Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// Makes the same decision as IsAddingPhotosAllowed, applied to reference sections.
        /// </summary>
        public bool IsAddingReferencesAllowed(DetailSectionModel model)
        {
            try
            {
                if (model.Fields.Count > 0)
                {
                    return model.Fields[0].IsGridEditable;
                }
            }
            catch (Exception)
            {

            }
            if (DetailResponse?.State?.StateKey == "Archived" || DetailResponse?.State?.StateKey == "NotImplemented" || DetailResponse?.State?.StateKey == "Closed")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks every option whose Id appears in the field's selected list as checked, so the
        /// picker opens with the current selection ticked.
        /// </summary>
        public void UpdateSelectedField(DetailFieldsModel fields)
        {
            if (fields.Value != null)
            {
                foreach (var _field in fields.Value.ValueList)
                {
                    try
                    {
                        // First throws for a selected id that has no matching option. The catch
                        // skips that id and moves on to the rest.
                        var selectedField = fields.Options.MSCategoryList.Where(i => i.Id == _field.Id).First();

                        if (selectedField != null)
                        {
                            RealmManager.Update(() => selectedField.IsChecked = true);
                        }
                    }
                    catch (Exception)
                    {
                     
                    }
                }

            }
        }

        /// <summary>
        /// Gives the open chooser the title exactly as passed. The stored chooseActionTitle falls
        /// back to the localised Choose Action text when the title is null or empty.
        /// </summary>
        public void UpdateChooseActiontitle(string title)
        {
            if (chooseActionViewModel != null)
            {
                chooseActionViewModel.Title = title;
            }

            if (string.IsNullOrEmpty(title))
            {
                chooseActionTitle = DisplayStrings.Common.ChooseAction.Localised();
            }
            else
            {
                chooseActionTitle = title;
            }
        }
        /// <summary>
        /// Offers the two offline-conflict choices in a fixed order: continue-and-replace-web at
        /// index 0 and download-and-replace-local at index 1. It keeps the instance so that
        /// UpdateChooseActiontitle can retitle it later.
        /// </summary>
        public ChooseActionViewModel GetChooseActionViewModel()
        {
            List<string> actionsList = new List<string>
            {
                DisplayStrings.OfflineSync.ContinueAndReplaceWeb.Localised(),
                DisplayStrings.OfflineSync.DownloadAndReplaceLocal.Localised()
            };
            chooseActionViewModel = new ChooseActionViewModel(actionsList);
            chooseActionViewModel.Title = DisplayStrings.Common.ChooseAction.Localised();
            return chooseActionViewModel;
        }

        /// <summary>
        /// Builds a list of labels for required inputs left empty, one per line. The title label
        /// comes first if the MidLayout title field exists and the form has no title, followed by
        /// every mandatory field that is editable, visible and has no value. An empty string means
        /// nothing is missing.
        /// </summary>
        public static string GetUnfilledMandatoryFields(Form detailResponse)
        {
            var strBuilder = new StringBuilder();
            var unfilledMandatoryFields = new List<DetailFieldsModel>();
            DetailFieldsModel titleField;
            try
            {
                // A missing MidLayout header makes Find return null and the Fields access throw.
                // The exception is caught, so the title check is skipped instead of failing the
                // whole check.
                titleField = detailResponse?.Headers.ToList().Find(x => x.Name == "MidLayout").Fields.ToList()
                    .Find(x => x.FieldType == "DataFieldTitle");
                if (titleField != null)
                {
                    if (string.IsNullOrEmpty(detailResponse?.Title))
                    {
                        strBuilder.AppendLine(titleField.FieldLabel);
                    }
                }
            }
            catch (Exception)
            {
            }

            foreach (var layout in detailResponse?.Body)
            {
                // Read-only and hidden fields are exempt, so fields hidden by the workflow
                // configuration never block saving.
                unfilledMandatoryFields = layout.Fields.Where(item => item.IsMandatory &&
                                                                                          !item.ReadOnly &&
                                                                                          !item.IsHidden &&
                                                                                          !AuditDatafieldValues.IsNotNullOrEmpty(item.Value)).ToList();
                foreach (var unfilled in unfilledMandatoryFields)
                {
                    strBuilder.AppendLine(unfilled.FieldLabel);
                }                
            }

            var unfilledString = strBuilder.ToString();
            return unfilledString;
        }

        /// <summary>
        /// Wraps the missing-field list in the localised prompt and returns null when nothing is
        /// missing. For labels A and B the result is the prompt, a newline, a space, A and B each
        /// followed by a line break, another space, then the closing text.
        /// </summary>
        public static string CheckIfMandatoryFieldsFilled(Form detailResponse)
        {
            var unfilledFields = GetUnfilledMandatoryFields(detailResponse) ;
            if (!string.IsNullOrEmpty(unfilledFields))
            {
                string fieldsString = string.Format("{0}\n {1} {2}", DisplayStrings.Common.PleaseComplete.Localised(), unfilledFields, DisplayStrings.Common.ToProceed.Localised());
                return fieldsString;
            }
            return null;
        }

        /// <summary>
        /// Merges references added or removed while offline into the stored form. Additions come
        /// from RefViewModel's lists, removals are matched by value, and every write goes through
        /// RealmManager.Update.
        /// </summary>
        public void SaveInOffline()
        {
            // Appended on every call, so repeated saves add the same removed references again.
            RemovedReferences.AddRange(RefViewModel.RemovedReferences);
            List<AuditDetailAttachments> documentList = new List<AuditDetailAttachments>();
            List<AuditDetailAttachments> textLinkList = new List<AuditDetailAttachments>();
            List<AuditSystemReferences> systemReferencesList = new List<AuditSystemReferences>();
            // Splits the current references by their Type string into link, file and system-record
            // lists. Any other type value goes into none of them.
            foreach (var refrence in this.AuditReferences)
            {
                if (refrence is AuditDetailAttachments)
                {
                    var detail = refrence as AuditDetailAttachments;
                    if (detail.Type == "Text / Link")
                    {
                        textLinkList.Add(detail);
                    }else if (detail.Type == "File")
                    {
                        documentList.Add(detail);
                    }
                }
                else if (refrence is AuditSystemReferences)
                {
                    var detail = refrence as AuditSystemReferences;
                    if (detail.Type == "System Record")
                    {
                        systemReferencesList.Add(detail);
                    }
                }
            }


            // Takes only offline items that have not been merged yet. Each one is flagged
            // AlreadyAdded before it is appended, so a second SaveInOffline does not append it
            // twice.
            var docList = RefViewModel.DocumentReferences.FindAll(x => x.IsOffline && !x.AlreadyAdded);
            foreach (var doc in docList)
            {
                RealmManager.Update(() => doc.AlreadyAdded = true);
                RealmManager.Update(() => DetailResponse.DocumentAttachment.Add(doc));
            }
            foreach (var removeDoc in RefViewModel.RemovedDocumentReferences)
            {
                // Removals match on Title and FileName and remove only the first match, so two
                // identical entries need two removal records.
                List<AuditDetailAttachments> isExist = DetailResponse.DocumentAttachment.ToList().FindAll(x => x.Title == removeDoc.Title && x.FileName == removeDoc.FileName);
                if (isExist.Count > 0)
                {
                    RealmManager.Update(() => DetailResponse.DocumentAttachment.Remove(isExist[0]));
                }
            }

            var textList = RefViewModel.TextLinkReferences.FindAll(x => x.IsOffline && !x.AlreadyAdded);
            foreach (var text in textList)
            {
                RealmManager.Update(() => text.AlreadyAdded = true);
                RealmManager.Update(() => DetailResponse.TextReferences.Add(text));
            }
            foreach (var removeText in RefViewModel.RemovedTextLinkReferences)
            {
                List<AuditDetailAttachments> isExist = DetailResponse.TextReferences.ToList().FindAll(x => x.Title == removeText.Title && x.FileName == removeText.FileName);
                if (isExist.Count > 0)
                {
                    RealmManager.Update(() => DetailResponse.TextReferences.Remove(isExist[0]));
                }
            }

            var sysRecordList = RefViewModel.SystemRecordReferences.FindAll(x => x.IsOffline && !x.AlreadyAdded);
            foreach (var sysRecord in sysRecordList)
            {
                RealmManager.Update(() => sysRecord.AlreadyAdded = true);
                RealmManager.Update(() => DetailResponse.SystemReferences.Add(sysRecord));
            }
            foreach (var removeSys in RefViewModel.RemovedSystemRecordReferences)
            {
                // System records are matched on Title and State instead of on a file name.
                List<AuditSystemReferences> isExist = DetailResponse.SystemReferences.ToList().FindAll(x => x.Title == removeSys.Title && x.State == removeSys.State);
                if (isExist.Count > 0)
                {
                    RealmManager.Update(() => DetailResponse.SystemReferences.Remove(isExist[0]));
                }
            }
        }

        /// <summary>
        /// Instance version of the static check, run over DetailResponse. Its format joins the
        /// prompt, the list and the closing text without the extra spaces the static version
        /// inserts.
        /// </summary>
        public string CheckIfMandatoryFieldsFilled()
        {
            var unfilledFields = GetUnfilledMandatoryFields();
            if (!string.IsNullOrEmpty(unfilledFields))
            {
                string fieldsString = string.Format("{0}\n{1}{2}", DisplayStrings.Common.PleaseComplete.Localised(), unfilledFields, DisplayStrings.Common.ToProceed.Localised());
                return fieldsString;
            }
            return null;
        }

        /// <summary>
        /// Applies the same rules as the static GetUnfilledMandatoryFields, to DetailResponse.
        /// </summary>
        public string GetUnfilledMandatoryFields()
        {
            var strBuilder = new StringBuilder();
            var unfilledMandatoryFields = new List<DetailFieldsModel>();
            DetailFieldsModel titleField;
            try
            {
                titleField = DetailResponse?.Headers.ToList().Find(x => x.Name == "MidLayout").Fields.ToList()
                    .Find(x => x.FieldType == "DataFieldTitle");
                if (titleField != null)
                {
                    if (string.IsNullOrEmpty(DetailResponse?.Title))
                    {
                        strBuilder.AppendLine(titleField.FieldLabel);
                    }
                }
            }
            catch (Exception)
            {
            }

            foreach (var layout in DetailResponse?.Body)
            {
                unfilledMandatoryFields = layout.Fields.Where(item => item.IsMandatory &&
                                                                                          !item.ReadOnly &&
                                                                                          !item.IsHidden &&
                                                                                          !AuditDatafieldValues.IsNotNullOrEmpty(item.Value)).ToList();
                foreach (var unfilled in unfilledMandatoryFields)
                {
                    strBuilder.AppendLine(unfilled.FieldLabel);
                }
            }

            var unfilledString = strBuilder.ToString();
            return unfilledString;
        }

        /// <summary>
        /// Passes the media view model's image tap on to whoever assigned
        /// NavigateToImageViewerController.
        /// </summary>
        private void MediaViewModel_NavigateToImageViewerController(ImageViewerViewModel imageViewerViewModel, int index)
        {
            NavigateToImageViewerController(imageViewerViewModel, index);
        }

        #region API Calls

        private AuditCreateResponse CallSaveApi(string serializedData, int internalID)
        {
            return null;
        }

        public bool GetTableViewSelection()
        {
            return true;
        }
        #region CreateRecordFormMethods
        /// <summary>
        /// Reflects the reciprocal flag that AddReferencesToDetailResponse copies from the
        /// reference response.
        /// </summary>
        public bool IsReciprocalEnabled()
        {
           return DetailResponse.IsReciprocalEnabled;
        }
        /// <summary>
        /// The toggle is disabled on all three create form types and enabled on every detail type.
        /// </summary>
        public bool IsEnabledToggleButton()
        {
            if (FormType == FormTypes.CreateActions || FormType == FormTypes.CreateFindings || FormType == FormTypes.CreateAudit)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps every transition of the form in a single filter section, using the transition's
        /// display name as the label and its destination state as the value. -1 and an empty string
        /// fill the remaining FilterOption arguments.
        /// </summary>
        public List<FiltersSectionList> GetChangeStatusOptions()
        {
            FiltersSectionList sectionObj = new FiltersSectionList();
            sectionObj.Filters = new List<FilterOption>();

            foreach (var transition in DetailResponse.Transitions)
            {
                sectionObj.Filters.Add(new FilterOption(transition.DisplayName, -1, transition.DestinationState, ""));
            }

            return new List<FiltersSectionList> { sectionObj };
        }

        /// <summary>
        /// Looks up the workflow configuration for the form's current classification or priority
        /// and returns that item's transitions. It returns null for audits or when no level or
        /// configuration is found; if several fields match, the last one scanned wins.
        /// </summary>
        private List<Transition> GetCurrentTransitions()
        {
            string options = (DetailResponse is FindingCreateModel || DetailResponse is FindingsDetailModel) ? "Classification" : "Priority";

            if (DetailResponse is FindingCreateModel || DetailResponse is FindingsDetailModel || DetailResponse is ActionCreateModel || DetailResponse is ActionsDetailModel)
            {
                List<Transition> transitions = null;
                foreach (var section in this.DetailResponse.Body)
                {
                    foreach (var field in section.Fields)
                    {
                        if (field.Name == options && field?.Value?.ValueDict != null)
                        {
                            var selectedLevelVar = field?.Value?.ValueDict?.DisplayName;

                            if (selectedLevelVar != null)
                            {
                                var configuration = this.GetCurrentConfiguration(options, selectedLevelVar);
                                transitions = configuration?.Transitions?.ToList();
                            }
                        }
                    }
                }
                return transitions;
            }
            else
            {
                return null;
            }
        }
        #endregion

        public List<AuditDetailAttachments> GetMedia(int questionId)
        {


            return null;
        }

        /// <summary>
        /// Only the NORLANIA finding model is checked. For that model the plan is disabled exactly
        /// when the record is not editable, and every other form returns false.
        /// </summary>
        public bool IsCorrectiveActionPlanDisabled()
        {
            if (this.DetailResponse is NORLANIAFindingDetailModel)
            {
                try
                {
                    var auditModelTemp = this.DetailResponse as NORLANIAFindingDetailModel;
                    return !auditModelTemp.RecordEditable;
                }
                catch (Exception)
                {

                }
            }
            return false;
        }

        public bool IsTitleReadOnly()
        {
            return DetailResponse.IsTitleReadOnly;
        }
        public bool IsTitleConfidentail()
        {
            return DetailResponse.IsTitleConfidentail;
        }

        /// <summary>
        /// Virtual; the base implementation reports success at once with a null error list.
        /// </summary>
        public virtual void SaveRecord(Action<List<ErrorsModel>> completion)
        {
            completion(null);
        }

        /// <summary>
        /// Virtual; the base implementation reports success at once without reloading anything.
        /// </summary>
        public virtual void RefreshRefrences(Action<List<ErrorsModel>> completion)
        {
            completion(null);
        }

        /// <summary>
        /// Posts a new record and caches the response. The method is async void, so callers learn
        /// the outcome only through completion: a null object with errors on failure, or the saved
        /// response with null errors on success.
        /// </summary>
        public virtual async void CreateNewRecord(Action<object, List<ErrorsModel>> completion)
        {
            // No request is made while offline; the localised offline message is returned instead.
            if (!CrossConnectivity.Current.IsConnected) {
                completion(null, new List<ErrorsModel>{new ErrorsModel {Message = DisplayStrings.Common.Offline.Localised()}});
                return;
            }
            // The subtype and body are read on the calling thread before the request moves to a
            // worker task.
            string subTypeKey = this.RecordSubTypeKey;
            string title = this.Title;
            var body = DetailResponse.Body.ToList();
            AuditDetailFormResponse obj = null;
            FindingsDetailResponse fobj = null;
            ActionsDetailResponse aobj = null;

            List<Task> allTasks = new List<Task>();
            allTasks.Add(Task.Run(() =>
            {
                // overviewTypes picks the endpoint, and audit is the default for any other
                // overview type.
                if (this.overviewTypes == OverviewTypes.ActionOverview)
                    aobj = CallActionsCreateAPI(subTypeKey, body, this.Title);
                else if (this.overviewTypes == OverviewTypes.FindingsOverview)
                    fobj = CallFindingsCreateAPI(subTypeKey, body, this.Title);
                else
                    obj = CallAuditCreateAPI(subTypeKey, body, this.Title);
            }));
            await Task.WhenAll(allTasks);

            if (this.overviewTypes == OverviewTypes.ActionOverview)
            {
                // A null response covers every request or parse failure, because the
                // Call*CreateAPI helpers return null from their catch blocks.
                if (aobj == null)
                {
                    completion(null, new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                    return;
                }

                // Server validation errors are passed back as they are, and nothing is cached.
                if (aobj.Errors.Count > 0)
                {
                    completion(null, aobj.Errors.ToList());
                    return;
                }

                if (aobj != null)
                {
                    // Only a successful response is written to Realm, under the tag set in
                    // CallActionsCreateAPI.
                    RealmManager.Add<ActionsDetailResponse>(aobj);
                    completion(aobj, null);
                    return;
                }
            }
            else if (this.overviewTypes == OverviewTypes.FindingsOverview)
            {
                if (fobj == null)
                {
                    completion(null, new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                    return;
                }

                if (fobj.Errors.Count > 0)
                {
                    completion(null, fobj.Errors.ToList());
                    return;
                }

                if (fobj != null)
                {
                    RealmManager.Add<FindingsDetailResponse>(fobj);
                    completion(fobj, null);
                    return;
                }
            } else
            {
                if (obj == null)
                {
                    completion(null, new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                    return;
                }

                if (obj.Errors.Count > 0)
                {
                    completion(null, obj.Errors.ToList());
                    return;
                }

                if (obj != null)
                {
                    RealmManager.Add<AuditDetailFormResponse>(obj);
                    completion(obj, null);
                    return;
                }
            }
            completion(null, null);
        }

        /// <summary>
        /// POSTs the findings create form: the visible body fields converted by
        /// ConvertDetailSectionToRecordSaveFields, with a Title field appended last. The response
        /// is tagged with the new record's InternalId and the current user so it can be cached and
        /// filtered per user.
        /// </summary>
        FindingsDetailResponse CallFindingsCreateAPI(string subTypeKey, List<DetailSectionModel> body, string title)
        {
            // These create calls send Platform as Web, while the read and status calls further
            // down send Mobile.
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                {"Authorization", SharedAppManager.Instance.AccessToken},
                {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                {"Platform", "Web"}
            };
            try
            {
                var serialzedPostBody = this.ConvertDetailSectionToRecordSaveFields(body);
                var newRecord = new RecordSaveFields();
                newRecord.Name = "Title";
                newRecord.Value = new AuditDatafieldValues(title);
                serialzedPostBody.Add(newRecord);

                // FindingCreateUrl is formatted with the username first and the subtype key
                // second.
                var resp = new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.FindingCreateUrl, SharedAppManager.Instance.UserName, subTypeKey),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.POST,
                    ContentType = eContentType.JSON,
                    PostData = serialzedPostBody
                };

        

                // Any exception during serialisation or the request is swallowed and reported as a
                // null result.
                var response = RequestHelper.GetResponse<FindingsDetailResponse>(resp);

                if (response != null && response.Entity != null)
                {
                    // GetValueOrDefault maps a missing InternalId to 0, so such a response is
                    // tagged as record 0.
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.Entity.InternalId.GetValueOrDefault());
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;

            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Same request shape as CallFindingsCreateAPI, sent to the action create URL.
        /// </summary>
        ActionsDetailResponse CallActionsCreateAPI(string subTypeKey, List<DetailSectionModel> body, string title)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                {"Authorization", SharedAppManager.Instance.AccessToken},
                {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                {"Platform", "Web"}
            };
            try
            {
                var serialzedPostBody = this.ConvertDetailSectionToRecordSaveFields(body);
                var newRecord = new RecordSaveFields();
                newRecord.Name = "Title";
                newRecord.Value = new AuditDatafieldValues(title);
                serialzedPostBody.Add(newRecord);

                var resp = new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.ActionCreateUrl, SharedAppManager.Instance.UserName, subTypeKey),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.POST,
                    ContentType = eContentType.JSON,
                    PostData = serialzedPostBody
                };

                var response = RequestHelper.GetResponse<ActionsDetailResponse>(resp);
                if (response != null && response.Entity != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.Entity.InternalId.GetValueOrDefault());
                    response.Username = SharedAppManager.Instance.UserName;
                }

                return response;

            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Same request shape as CallFindingsCreateAPI, sent to the audit create URL.
        /// </summary>
        AuditDetailFormResponse CallAuditCreateAPI(string subTypeKey, List<DetailSectionModel> body, string title)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                {"Authorization", SharedAppManager.Instance.AccessToken},
                {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                {"Platform", "Web"}
            };
            try
            {
                var serialzedPostBody = this.ConvertDetailSectionToRecordSaveFields(body);
                var newRecord = new RecordSaveFields();
                newRecord.Name = "Title";
                newRecord.Value = new AuditDatafieldValues(title);
                serialzedPostBody.Add(newRecord);

                var resp = new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.CreateAuditUrl, SharedAppManager.Instance.UserName, subTypeKey),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.POST,
                    ContentType = eContentType.JSON,
                    PostData = serialzedPostBody
                };

                var response = RequestHelper.GetResponse<AuditDetailFormResponse>(resp);
                if (response != null && response.Entity != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.Entity.InternalId.GetValueOrDefault());
                    response.Username = SharedAppManager.Instance.UserName;
                }

                return response;

            } catch (Exception)
            {
                
            }
            return null;
        }

        /// <summary>
        /// Fetches a record preview and caches it. Success means a non-null response with an empty
        /// error list, even when Message is set.
        /// </summary>
        public virtual async void DownloadRecordShortForm(string recordId, Action<object, List<ErrorsModel>> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(null, new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }
            string subTypeKey = this.RecordSubTypeKey;
            RecordPreviewDetailResponse obj = null;
            List<Task> allTasks = new List<Task>();
            allTasks.Add(Task.Run(() =>
            {
                obj = CallRecordPreviewAPI(recordId);
            }));
            await Task.WhenAll(allTasks);

            if (obj == null)
            {
                completion(null, new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }

            if (obj != null && !(obj.Errors.Count > 0))
            {
                RealmManager.Add<RecordPreviewDetailResponse>(obj);
                completion(obj, null);
                return;
            }

            if (obj.Errors.Count > 0 || !string.IsNullOrEmpty(obj.Message))
            {
                if (obj.Errors.Count > 0)
                {
                    completion(null, obj.Errors.ToList());
                    return;
                }

                if (!string.IsNullOrEmpty(obj.Message))
                {
                    completion(null, new List<ErrorsModel>() { new ErrorsModel() { Message = obj.Message } });
                    return;
                }
            }
            completion(null, null);
        }

        /// <summary>
        /// GETs the preview for recordId and reports download progress through handler when one is
        /// given.
        /// </summary>
        RecordPreviewDetailResponse CallRecordPreviewAPI(string recordId, ProgressChangedHandler handler = null)
        {

            try
            {
                eHttpMethod method = eHttpMethod.GET;
                Dictionary<string, string> headers = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken},
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                    {"Platform", "Mobile"}
                };
                var response = RequestHelper.GetResponse<RecordPreviewDetailResponse>(
                    new RequestParams 
                    { 
                        Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetRecordPreview, recordId, SharedAppManager.Instance.UserName),
                        AdditionalHeaders = headers,
                        Method = method,
                        ContentType = eContentType.JSON}, 
                    false,
                    handler);
                if (response != null)
                {
                    // The Preview suffix stores the preview under a different key from
                    // GetDatabaseTag(recordId) alone, so it sits next to any full detail cached
                    // for the same id.
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(recordId) + "Preview";
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {
                
            }
            return null;
        }

        public virtual void UpdateMobileUpdateDateTime()
        {

        }

        #region Update Last Update Date 

        /// <summary>
        /// Refreshes the cached action's last-updated data from the server. Completion always
        /// receives true, including when the request returned null and nothing was written.
        /// </summary>
        public async void UpdateActionLastUpdateDate(string recordId, Action<bool> completion)
        {
            List<Task> allTasks = new List<Task>();
            RecordLastUpdatedModel recordLastUpdatedModel = null;
            allTasks.Add(Task.Run(() =>
            {
                recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(recordId);
            }));
            await Task.WhenAll(allTasks);
            if (recordLastUpdatedModel != null)
            {
                ActionNetworkModel.AddRecordLastupdateToActions(recordId, recordLastUpdatedModel);
            }
            completion(true);
        }

        // Findings
        public async void UpdateFindingsLastUpdateDate(string recordId, Action<bool> completion)
        {
            // Findings version of UpdateActionLastUpdateDate, writing through FindingNetworkModel.
            // Its completion also always receives true.
            List<Task> allTasks = new List<Task>();
            RecordLastUpdatedModel recordLastUpdatedModel = null;
            allTasks.Add(Task.Run(() =>
            {
                recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(recordId);
            }));
            await Task.WhenAll(allTasks);
            if (recordLastUpdatedModel != null)
            {
                FindingNetworkModel.AddRecordLastupdateToFindings(recordId, recordLastUpdatedModel);
            }
            completion(true);
        }

        #endregion

        /// <summary>
        /// Reloads the record's references, and optionally its photos, from the server. A record
        /// without an InternalId is rejected before any request is made, and only a null reference
        /// result is reported as an error.
        /// </summary>
        public virtual async void GetReciprocalReferences(bool isReciprocol, bool withPhotos, Action<List<ErrorsModel>> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }
            // GetValueOrDefault turns a missing id into 0, which the next check rejects.
            var internalID = this.DetailResponse.InternalId.GetValueOrDefault();
            if (internalID == 0)
            {
                completion(new List<ErrorsModel> { new ErrorsModel { Message = "Api doesn't return InternalId" } });
                return;
            }

            AuditReferenceResponse findingReferences = null;
            AuditReferenceResponse findingMediaReferences = null;
            // Cached objects are read first. The reference variables are then overwritten by the
            // network results, so the cached values only serve as starting values.
            FindingsDetailResponse objectFromRealm = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
            findingReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
            findingMediaReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID) + "Photos");

            List<Task> allTasks = new List<Task>();
            allTasks.Add(Task.Run(() =>
            {
                findingReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), false, isReciprocol);

            }));
            if (withPhotos)
            {
                allTasks.Add(Task.Run(() =>
                {
                    // The photo request starts 100 ms after its task begins, so when both requests
                    // run it goes out just after the reference request.
                    int count = 100;
                    System.Threading.Thread.Sleep(count);
                    findingMediaReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), true, false);
                }));
            }
            await Task.WhenAll(allTasks);

            // A null media result is not treated as an error here.
            if (findingReferences == null)
            {
                completion(new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }

            completion(null);
            return;
        }

        /// <summary>
        /// This function will convert Detail Section to RecordsSaveFields for API calling
        /// </summary>
        /// <param name="body">List of Detail Section</param>
        /// <returns>List of RecordSaveFields for API posting</returns>
        public List<RecordSaveFields> ConvertDetailSectionToRecordSaveFields(List<DetailSectionModel> body)
        {
            // Walks sections and then fields in order, so the save list follows the form layout.
            var saveFields = new List<RecordSaveFields>();
            foreach(var section in body)
            {
                foreach(var field in section.Fields)
                {
                    // Hidden fields are never sent, which matches their exemption from the
                    // mandatory check.
                    if (field.IsHidden)
                    {
                        continue;
                    }
                    try
                    {
                        // A unit-of-measure field is sent only when a unit is chosen; a null
                        // value, a unit id of 0 or empty unit text drops it. A value created by
                        // UpdateUOMValue before a unit is picked has id 0 and empty text, so it is
                        // dropped. If the unit object itself is missing, the lookup throws, the
                        // catch ignores it and the field is sent.
                        if (field.FieldType == "DataFieldUnitOfMeasure")
                        {
                            if (field.Value == null || field.Value.DataFieldUnit.Unit.Id == 0 || string.IsNullOrEmpty(field.Value.DataFieldUnit.Unit.Value))
                            {
                                continue;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        
                    }
                    // The field name and value are sent as they are; the caller appends the Title
                    // field.
                    var newFieldInstance = new RecordSaveFields();
                    newFieldInstance.Name = field.Name;
                    newFieldInstance.Value = field.Value;
                    saveFields.Add(newFieldInstance);
                }
            }
            return saveFields;
        }

        /// <summary>
        /// Moves a detail action or finding to destinationState on the server. It then merges
        /// locally cached references into the returned entity, caches it, makes it the new
        /// DetailResponse and rebuilds the screen. Completion receives null on success or an error
        /// list on failure.
        /// </summary>
        public virtual async void ChangeState(String destinationState, Action<List<ErrorsModel>> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }
            string sData = JsonConvert.SerializeObject(DetailResponse, Formatting.None);
            var internalID = this.DetailResponse.InternalId.GetValueOrDefault();
            ActionsDetailResponse actionsDetailResponse = null; 
            FindingsDetailResponse findingsDetailResponse = null;

            // References and photos cached under the record tag and under its Photos suffix are
            // read before the request, so they can be attached again to the returned entity.
            AuditReferenceResponse references = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
            AuditReferenceResponse mediaReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID) + "Photos");

            // Cached action list for this finding, stored under the tag of the id joined with the
            // ActionsToFindings constant.
            var ActionReferences = RealmManager.GetObject<ActionsListResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID.ToString() + Constants.ActionsToFindings.ToString()));

            RecordLastUpdatedModel recordLastUpdatedModel = null;
            ActionsListResponse actionListResponse = null;
            List<Task> allTasks = new List<Task>();
            // Only DetailActions and DetailFindings send a transition. For other form types no
            // status request is made, and the method goes straight on to the last-update call and
            // SetupModel.
            if (this.FormType == FormTypes.DetailActions)
            {
                allTasks.Add(Task.Run(() =>
                {
                    actionsDetailResponse = UpateActionStatus(internalID, destinationState);
                }));
            }
            if (this.FormType == FormTypes.DetailFindings)
            {
                allTasks.Add(Task.Run(() =>
                {
                    findingsDetailResponse = UpateFindingsStatus(internalID, destinationState);
                }));

                // Findings also fetch their linked action list while the transition request runs.
                allTasks.Add(Task.Run(() =>
                {
                    actionListResponse = FindingNetworkModel.CallRecordActionPopupAPI(internalID.ToString());
                }));
            }
            await Task.WhenAll(allTasks);

            // Added after the first await, so the last-update request starts only once the
            // transition has returned. The second WhenAll also waits on the tasks that already
            // finished, which returns immediately for them.
            allTasks.Add(Task.Run(() =>
            {
                recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalID.ToString());
            }));
            await Task.WhenAll(allTasks);

            if (this.FormType == FormTypes.DetailActions)
            {
                // Because && binds more tightly than ||, this fails on a null response or on a
                // missing entity that has a message. A missing entity without a message falls
                // through, skips the merge, and ends in SetupModel and a null completion.
                if (actionsDetailResponse == null || actionsDetailResponse?.Entity == null && !string.IsNullOrEmpty(actionsDetailResponse?.Message))
                {
                    completion(new List<ErrorsModel> { new ErrorsModel { Message = !string.IsNullOrEmpty(actionsDetailResponse?.Message) ? actionsDetailResponse?.Message : DisplayStrings.Common.ServerConnectionError.Localised() } });
                    return;
                }
                if (actionsDetailResponse.Entity != null)
                {
                    // Cached references and media are copied into the new entity before it becomes
                    // DetailResponse and is saved.
                    AddReferencesToDetailResponse(actionsDetailResponse.Entity, references);
                    AddMediaReferencesToDetailResponse(actionsDetailResponse.Entity, mediaReferences);
                    this.DetailResponse = actionsDetailResponse.Entity;
                    RealmManager.Add<ActionsDetailResponse>(actionsDetailResponse);
                    if (recordLastUpdatedModel != null && actionsDetailResponse != null)
                    {
                        // Last-update details are written only when that request returned
                        // something.
                        AddRecordLastupdateToActions(internalID.ToString(), recordLastUpdatedModel);
                        ActionNetworkModel.AddRecordLastDownloaded(internalID.ToString(), recordLastUpdatedModel);
                    }
                    ActionFindingsCreateViewModel.UpdateActionsDownloadList(internalID);
                }
                // Errors are reported only after the entity has already been saved and assigned to
                // DetailResponse.
                if (actionsDetailResponse.Errors.Count > 0)
                {
                    completion(actionsDetailResponse.Errors.ToList());
                    return;
                }
            }
            else if (this.FormType  == FormTypes.DetailFindings)
            {
                if (findingsDetailResponse == null || findingsDetailResponse?.Entity == null && !string.IsNullOrEmpty(findingsDetailResponse?.Message))
                {
                    completion(new List<ErrorsModel> { new ErrorsModel { Message = !string.IsNullOrEmpty(findingsDetailResponse?.Message) ? findingsDetailResponse?.Message : DisplayStrings.Common.ServerConnectionError.Localised() } });
                    return;
                }
                if (findingsDetailResponse.Entity != null)
                {
                    AddReferencesToDetailResponse(findingsDetailResponse.Entity, references);
                    AddMediaReferencesToDetailResponse(findingsDetailResponse.Entity, mediaReferences);
                    // Both the cached action list and the newly fetched one are merged into the
                    // finding; the fetched list is used only when it has rows.
                    if (ActionReferences != null)
                    {
                        FindingNetworkModel.AddActionRecordsToFinding(findingsDetailResponse.Entity, ActionReferences);
                    }
                    if (actionListResponse != null && actionListResponse.rows != null)
                    {
                        FindingNetworkModel.AddActionRecordsToFinding(findingsDetailResponse.Entity, actionListResponse);
                    }
                    this.DetailResponse = findingsDetailResponse.Entity;
                    RealmManager.Add<FindingsDetailResponse>(findingsDetailResponse);
                    if (recordLastUpdatedModel != null && findingsDetailResponse != null)
                    {
                        AddRecordLastupdateToFindings(internalID.ToString(), recordLastUpdatedModel);
                        FindingNetworkModel.AddRecordLastDownloaded(internalID.ToString(), recordLastUpdatedModel);
                    }
                    ActionFindingsCreateViewModel.UpdateFindingsDownloadList(internalID);
                }
                if (findingsDetailResponse.Errors.Count > 0)
                {
                    completion(findingsDetailResponse.Errors.ToList());
                    return;
                }
            }
            
            // Rebuilds Datasource from the new DetailResponse before reporting success.
            this.SetupModel();
            completion(null);
        }

        public virtual void UpdateDownloadRecordTitle()
        {

        }

        /// <summary>
        /// Copies last-updated information into the current user's cached action detail whose
        /// InternalId matches recordID. The first write stores the model as it is, and later writes
        /// copy the person id, name and time into the existing object. MobileUpdatedDateTime then
        /// takes the server time.
        /// </summary>
        public static void AddRecordLastupdateToActions(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var existingRecordsModels = RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                // A non-numeric recordID makes int.Parse throw, and the catch skips the whole
                // update.
                var DetailModel = existingRecordsModels.FirstOrDefault(o => o.Entity.InternalId == int.Parse(recordID))?.Entity;
                if (DetailModel != null)
                {
                    if (DetailModel.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            DetailModel.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        // A model whose RecordLastUpdated is null throws here, and the catch then
                        // also skips the mobile-time update.
                        RealmManager.Update(() =>
                        {
                            DetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            DetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            DetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                    
                    if (recordLastUpdatedModel != null && recordLastUpdatedModel.RecordLastUpdated != null)
                    {
                        RealmManager.Update(() =>
                        {
                            DetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Findings version of AddRecordLastupdateToActions, with the same first-write and copy
        /// rules.
        /// </summary>
        public static void AddRecordLastupdateToFindings(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var existingRecordsModels = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                var DetailModel = existingRecordsModels.FirstOrDefault(o => o.Entity.InternalId == int.Parse(recordID))?.Entity;
                if (DetailModel != null)
                {
                    if (DetailModel.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            DetailModel.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {

                            DetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            DetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            DetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }

                    if (recordLastUpdatedModel != null && recordLastUpdatedModel.RecordLastUpdated != null)
                    {
                        RealmManager.Update(() =>
                        {
                            DetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Hands the request to the action, finding or audit network model according to
        /// overviewTypes. The string error list from those calls is replaced by null before
        /// completion runs.
        /// </summary>
        public void GetAuditDetail(int auditId, ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            if (this.overviewTypes == OverviewTypes.ActionOverview)
            {
                ActionNetworkModel.GetActionsDetail(auditId.ToString(), handler, (isSuccess, Errors, errorModel) =>
                {
                    completion?.Invoke(isSuccess, null, errorModel);
                });
            }
            else if (this.overviewTypes == OverviewTypes.FindingsOverview)
            {
                FindingNetworkModel.GetFindingsDetail(auditId.ToString(), handler, (isSuccess, Errors, errorModel) =>
                {
                    completion?.Invoke(isSuccess, null, errorModel);
                });
            }
            else
            {
                AuditNetworkModel.GetAuditDetail(auditId.ToString(), handler, (isSuccess, Errors, errorModel) =>
                {
                    completion?.Invoke(isSuccess, null, errorModel);
                });
            }
        }

        /// <summary>
        /// Loads the short create form for an action. Offline, it looks for a cached subtype whose
        /// first action URL ends with the same key as Url; online, it fetches the form. The
        /// 'Refresh TableView' error code comes back together with a usable model and does not mean
        /// failure.
        /// </summary>
        public async void GetActionShortForm(string Url, Action<ActionShortFormModel, List<ErrorsModel>> completion)
        {
            ActionShortFormResponse obj = null;

            if (!CrossConnectivity.Current.IsConnected)
            {
                ActionShortFormModel model = null;
                try
                {
                    char[] subtypeSeperator = { '=' };
                    char[] urlSeperator = { '/' };
                    char[] urlSeperatorQuestionmark = { '?' };

                    var strArray = Url.Split(urlSeperator);
                    // The key is the last path segment before any query string; for a url ending
                    // in /Create/Key?x=1 it is Key. It is compared with the text after the last
                    // '=' of each subtype's first action Url.
                    var subtypeUrl = strArray?.Reverse()?.First()?.Split(urlSeperatorQuestionmark)?.First();

                    ActionSubTypeResponse subtypeObj = RealmManager.GetObject<ActionSubTypeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionSubTypeTag));
                    if (subtypeObj != null && !string.IsNullOrEmpty(subtypeUrl))
                    {
                        // First throws when no subtype matches, and the catch below handles it. A
                        // match is deep-copied before it is returned.
                        model = subtypeObj?.SubTypes?.Where(c => string.Equals(c.Actions[0]?.Url?.Split(subtypeSeperator)?.Last(), subtypeUrl))?.First().DeepCopy();
                    }
                }
                catch (Exception)
                {
                }

                if (model != null)
                {
                    // A successful offline lookup returns the model together with the refresh
                    // code.
                    completion(model, new List<ErrorsModel> { new ErrorsModel { Code = "Refresh TableView" } });
                    return;
                }
                
                completion(null, new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }

            List<Task> allTasks = new List<Task>();
            allTasks.Add(Task.Run(() =>
            {
                obj = GetActionShortFormAPI(Url);
            }));
            await Task.WhenAll(allTasks);

            if (obj == null)
            {
                completion(null, new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }

            if (obj.Errors.Count > 0)
            {
                completion(null, obj.Errors.ToList());
                return;
            }

            // A message with no errors returns the entity along with a refresh code that carries
            // the message.
            if (obj != null && !string.IsNullOrEmpty(obj.Message))
            {
                completion(obj?.Entity, new List<ErrorsModel>() { new ErrorsModel() { Code = "Refresh TableView", Message = obj.Message } });
                return;
            }

            completion(obj.Entity, null);
        }

        /// <summary>
        /// Builds the request URL from url through GetDynamicUrl, renames parentId to
        /// ParentRecordId (the replacement is case-sensitive), and appends the username extension.
        /// The response is tagged with the raw url.
        /// </summary>
        public static ActionShortFormResponse GetActionShortFormAPI(string url, ProgressChangedHandler handler = null)
        {
            try
            {
                string requestUrl = StringExtensionClass.GetDynamicUrl(url).Replace("parentId", "ParentRecordId");
                eHttpMethod method = eHttpMethod.GET;
                Dictionary<string, string> headers = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken},
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                    {"Platform", "Mobile"},
                };
                var response = RequestHelper.GetResponse<ActionShortFormResponse>(
                    new RequestParams
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() + requestUrl + String.Format(AppAPI.ShortFormUrlExtension, SharedAppManager.Instance.UserName),
                        AdditionalHeaders = headers,
                        Method = method,
                        ContentType = eContentType.JSON}, 
                        false,
                        handler
                    );
                if (response != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(url);
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Gets one corrective action plan for a record. The URL takes CAPId, then internalId, then
        /// the username, and the cache tag joins internalId and CAPId.
        /// </summary>
        static CorrectiveActionPlanShortFormResponse ViewCorrectiveActionPlanShortFormAPI(string internalId, string CAPId, ProgressChangedHandler handler = null)
        {
            try
            {
                eHttpMethod method = eHttpMethod.GET;
                Dictionary<string, string> headers = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken},
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                    {"Platform", "Mobile"},
                };
                var response = RequestHelper.GetResponse<CorrectiveActionPlanShortFormResponse>(
                    new RequestParams
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetCorretiveActionPlanDetailAPI, CAPId, internalId, SharedAppManager.Instance.UserName),
                        AdditionalHeaders = headers,
                        Method = method,
                        ContentType = eContentType.JSON
                    }, 
                        false,
                        handler
                    );
                if (response != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(internalId + CAPId);
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Uses the same offline, null, error and message handling as the online path of
        /// GetActionShortForm, but passes back the full response.
        /// </summary>
        public async void ViewCorrectiveActionPlanShortForm(string recordId, string CAPId, Action<CorrectiveActionPlanShortFormResponse, List<ErrorsModel>> completion)
        {
            CorrectiveActionPlanShortFormResponse obj = null;

            if (!CrossConnectivity.Current.IsConnected)
            {
                completion(null, new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }

            List<Task> allTasks = new List<Task>();
            allTasks.Add(Task.Run(() =>
            {
                obj = ViewCorrectiveActionPlanShortFormAPI(recordId, CAPId);
            }));
            await Task.WhenAll(allTasks);

            if (obj == null)
            {
                completion(null, new List<ErrorsModel> { new ErrorsModel { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }

            if (obj.Errors.Count > 0)
            {
                completion(null, obj.Errors.ToList());
                return;
            }

            if (obj != null && !string.IsNullOrEmpty(obj.Message))
            {
                completion(obj, new List<ErrorsModel>() { new ErrorsModel() { Code = "Refresh TableView", Message = obj.Message } });
                return;
            }

            completion(obj, null);
        }

        /// <summary>
        /// For create-findings forms only, stores the unsaved form in Realm under the record-id tag
        /// and lists it in the downloaded findings list. A form already stored is kept rather than
        /// replaced, and a list row is added only if its id is not there yet.
        /// </summary>
        public void SaveOfflineFindingsCreateForm(int recordId, Form detailResponse)
        {
            if (!(FormType == FormTypes.CreateFindings))
            {
                return;
            }
            try
            {
                // The downloaded list is created and stored the first time it is needed.
                var findingDownloadedList = RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));
                if (findingDownloadedList == null)
                {
                    findingDownloadedList = new FindingsListDownloaded();
                    findingDownloadedList.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList);
                    RealmManager.Add<FindingsListDownloaded>(findingDownloadedList);
                }
                var record = new FindingsListModel();
                record.Id = recordId.ToString();
                // If Already there
                var isRecordIdAvailable =
                        RealmManager.GetObject<FindingCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

                if (isRecordIdAvailable == null)
                {
                    FindingCreateResponse offlineCreateForm = new FindingCreateResponse();
                    // The cast throws for a form that is not a FindingCreateModel, and the outer
                    // catch then ends the whole save.
                    var findingCreateModel = (FindingCreateModel)detailResponse;
                    if (findingCreateModel != null)
                    {
                        // Properties are set inside Update calls before the object is added to
                        // Realm.
                        RealmManager.Update(() => offlineCreateForm.Tag = SharedAppManager.Instance.GetDatabaseTag(recordId));
                        RealmManager.Update(() => offlineCreateForm.Entity = findingCreateModel);
                        RealmManager.Update(() => offlineCreateForm.Username = SharedAppManager.Instance.UserName);
                        RealmManager.Update(() => offlineCreateForm.SubTypeKey = this.RecordSubTypeKey);
                        RealmManager.Add<FindingCreateResponse>(offlineCreateForm);
                        isRecordIdAvailable = offlineCreateForm;
                    }
                }
                if (isRecordIdAvailable != null)
                {
                    // The list row takes the DueDate value. A DueDate field with a null Value
                    // throws, and the outer catch then drops the row after the form itself has
                    // been stored.
                    foreach (var section in isRecordIdAvailable.Entity.Form.Body)
                    {
                        foreach (var field in section.Fields)
                        {
                            if (field.Name == "DueDate" && !string.IsNullOrEmpty(field.Value.ValueStr))
                            {
                                record.DueDate = field.Value.ValueStr;
                            }
                        }
                    }
                }

                // Title and SuperStatus are filled where possible; a missing state leaves
                // SuperStatus unset, but the row is still added.
                try
                {
                    record.Title = isRecordIdAvailable.Entity.Title;
                    record.SuperStatus = isRecordIdAvailable.Entity.State.SuperStatus;
                }
                catch (Exception)
                {
                    
                }

                // Rows are kept unique by Id.
                if (findingDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString()) == null)
                {
                    RealmManager.Update(() => findingDownloadedList.rows.Add(record));
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Action version of SaveOfflineFindingsCreateForm, which runs only for CreateActions
        /// forms.
        /// </summary>
        public void SaveOfflineActionCreateForm(int recordId, Form detailResponse)
        {
            if (!(FormType == FormTypes.CreateActions))
            {
                return;
            }
            try
            {
                var actionDownloadedList = RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));
                if (actionDownloadedList == null)
                {
                    actionDownloadedList = new ActionsListDownloaded();
                    actionDownloadedList.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList);
                    RealmManager.Add<ActionsListDownloaded>(actionDownloadedList);
                }
                var record = new ActionsListModel();
                record.Id = recordId.ToString();
                // If Already there
                var isRecordIdAvailable =
                        RealmManager.GetObject<ActionCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

                if (isRecordIdAvailable == null)
                {
                    ActionCreateResponse offlineCreateForm = new ActionCreateResponse();
                    var actionCreateModel = (ActionCreateModel)detailResponse;
                    if (actionCreateModel != null)
                    {
                        RealmManager.Update(() => offlineCreateForm.Tag = SharedAppManager.Instance.GetDatabaseTag(recordId));
                        RealmManager.Update(() => offlineCreateForm.Entity = actionCreateModel);
                        RealmManager.Update(() => offlineCreateForm.Username = SharedAppManager.Instance.UserName);
                        RealmManager.Update(() => offlineCreateForm.SubTypeKey = this.RecordSubTypeKey);
                        RealmManager.Add<ActionCreateResponse>(offlineCreateForm);
                        isRecordIdAvailable = offlineCreateForm;
                    }
                }
                if (isRecordIdAvailable != null)
                {
                    foreach (var section in isRecordIdAvailable.Entity.Form.Body)
                    {
                        foreach (var field in section.Fields)
                        {
                            if (field.Name == "DueDate" && !string.IsNullOrEmpty(field.Value.ValueStr))
                            {
                                record.DueDate = field.Value.ValueStr;
                            }
                        }
                    }
                }

                try
                {
                    record.Title = isRecordIdAvailable.Entity.Title;
                    record.SuperStatus = isRecordIdAvailable.Entity.State.SuperStatus;
                }
                catch (Exception)
                {
                    
                }

                if (actionDownloadedList.rows.ToList().Find(x => x.Id == recordId.ToString()) == null)
                {
                    RealmManager.Update(() => actionDownloadedList.rows.Add(record));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the form's text, system and file references with those in the response, and
        /// copies the response's reciprocal flag and file size limit. Nothing happens when either
        /// argument is null. A response without a reference model still clears all three lists.
        /// </summary>
        public void AddReferencesToDetailResponse(Form detailResponse, AuditReferenceResponse referenceResponse)
        {
            if (detailResponse != null && referenceResponse != null)
            {

                if (referenceResponse.RecordReferenceModel != null)
                {
                    RealmManager.Update(() => detailResponse.IsReciprocalEnabled = referenceResponse.RecordReferenceModel.IsResiprocal);  
                    RealmManager.Update(() => detailResponse.FileSizeLimitInBytes = (referenceResponse?.RecordReferenceModel?.FileSizeLimitInBytes).GetValueOrDefault());

                }
                RealmManager.Update(() =>
                {
                    detailResponse.SystemReferences.Clear();
                });
                RealmManager.Update(() =>
                {
                    detailResponse.TextReferences.Clear();
                });
                RealmManager.Update(() =>
                {
                    detailResponse.DocumentAttachment.Clear();
                });
                // References are sorted by ReferenceType: URL and Text go to text references,
                // System Record to system references and File to documents. Any other type is
                // dropped.
                if (referenceResponse.RecordReferenceModel != null && referenceResponse.RecordReferenceModel.Count > 0)
                {
                    foreach (var reference in referenceResponse.RecordReferenceModel.RecordReferences)
                    {
                        if (reference.ReferenceType == "URL" || reference.ReferenceType == "Text")
                        {
                            var refer = detailResponse.TextReferences.ToList().Find(x => x.ID == reference.Id);
                            if (refer != null)
                            {
                                RealmManager.Update(() => refer.Detail = reference);
                            }
                            else
                            {
                                AuditDetailAttachments textRefrence = new AuditDetailAttachments
                                {
                                    Type = "Text / Link",
                                    Detail = reference
                                };
                                textRefrence.Title = reference.Title;
                                textRefrence.Url = reference.Url;
                                RealmManager.Update(() => detailResponse.TextReferences.Add(textRefrence));
                            }
                        }
                        else if (reference.ReferenceType == "System Record")
                        {
                            // The lists were cleared above, so a match here can only be an entry
                            // added earlier in this same loop. A repeated id updates that entry's
                            // Detail instead of adding a second entry.
                            var refer = detailResponse.SystemReferences.ToList().Find(x => x?.Detail?.Id == reference.Id);
                            if (refer != null)
                            {
                                RealmManager.Update(() => refer.Detail = reference);
                            }
                            else
                            {
                                AuditSystemReferences systemReferences = new AuditSystemReferences
                                {
                                    RecordType = "System Record",
                                    Detail = reference
                                };
                                RealmManager.Update(() => detailResponse.SystemReferences.Add(systemReferences));
                            }
                        }
                        else if (reference.ReferenceType == "File")
                        {
                            var refer = detailResponse.DocumentAttachment.ToList().Find(x => x?.Detail?.Id == reference.Id);
                            if (refer != null)
                            {
                                RealmManager.Update(() => refer.Detail = reference);
                            }
                            else
                            {
                                AuditDetailAttachments auditDocAttachments = new AuditDetailAttachments
                                {
                                    Type = "File",
                                    Detail = reference
                                };
                                auditDocAttachments.FileName = reference.FileName;
                                auditDocAttachments.FileSize = reference.FileSize;
                                auditDocAttachments.Title = reference.Title;
                                auditDocAttachments.Url = reference.Url;
                                RealmManager.Update(() => detailResponse.DocumentAttachment.Add(auditDocAttachments));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the form's media with the references in the response. A null response or an
        /// empty reference model leaves the existing media untouched, unlike
        /// AddReferencesToDetailResponse, which clears first.
        /// </summary>
        public void AddMediaReferencesToDetailResponse(Form detailResponse, AuditReferenceResponse referenceResponse)
        {
            if (referenceResponse == null)
            {
                return;
            }

            if (detailResponse != null)
            {

                if (referenceResponse.RecordReferenceModel != null && referenceResponse.RecordReferenceModel.Count > 0)
                {
                    RealmManager.Update(() => detailResponse.MediaAttachments.Clear());

                    foreach (var reference in referenceResponse.RecordReferenceModel.RecordReferences)
                    {
                        AuditDetailAttachments mediaRefrence = new AuditDetailAttachments
                        {
                            Type = "File",
                            Detail = reference
                        };

                        if (!string.IsNullOrEmpty(reference.Url))
                        {
                            // The file name is the last segment of the URL path, without the
                            // query; a URL whose path ends in /media/photo.jpg gives photo.jpg. An
                            // empty Url leaves FileName unset.
                            var fileName = Path.GetFileName(new Uri(reference.Url).AbsolutePath);
                            mediaRefrence.FileName = fileName;
                        }
                        mediaRefrence.Title = reference.Title;
                        mediaRefrence.Url = reference.Url;
                        mediaRefrence.ThumbnailUrl = reference.ThumbnailURL;
                        RealmManager.Update(() => detailResponse.MediaAttachments.Add(mediaRefrence));
                    }
                }
            }
        }

        /// <summary>
        /// Sends the action transition as a PUT with an empty JSON body to the URL from
        /// GetUpdateStatusUrl. It returns null for any other form type, and also on failure after
        /// raising ServiceErrorOccured with the exception message.
        /// </summary>
        public ActionsDetailResponse UpateActionStatus(int internalID, String destinationState)
        {
            if (FormType != FormTypes.DetailActions)
            {
                return null;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                {"Authorization", SharedAppManager.Instance.AccessToken},
                {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                {"Platform", "Mobile"}
            };

            Dictionary<string, string> postData = new Dictionary<string, string>() { };

            try
            {
                var response = RequestHelper.GetResponse<ActionsDetailResponse>(
                   requestParams: new RequestParams
                   {
                       Url = GetUpdateStatusUrl(internalID, destinationState),
                       AdditionalHeaders = headers,
                       Method = eHttpMethod.PUT,
                       ContentType = eContentType.JSON,
                       PostData = postData
                   }
               );
                if (response != null && response.Entity != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.Entity.InternalId.GetValueOrDefault());
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception ex)
            {
                ServiceErrorOccured(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns true when the server's last update is later than the local download time. It
        /// also returns true when either string fails to parse, so an unreadable time counts as
        /// newer.
        /// </summary>
        public bool isLastUpdateGreaterThanLocalTime(string localDownloadedDateTime, string lastUpdatedDateTime)
        {
            try
            {
                DateTimeOffset localTime = DateTimeOffset.Parse(localDownloadedDateTime, CultureInfo.InvariantCulture);
                // A value ending in ' 00:00' without '+00:00' has those six characters replaced by
                // '+00:00'. This turns a trailing space-separated zero offset into an explicit UTC
                // offset before parsing.
                if (lastUpdatedDateTime.EndsWith(" 00:00") && !lastUpdatedDateTime.Contains("+00:00"))
                {
                    lastUpdatedDateTime = lastUpdatedDateTime.Substring(0, lastUpdatedDateTime.Length - 6) + "+00:00";
                }
                // AssumeUniversal treats a value with no offset as UTC, and both sides are
                // compared in UTC.
                DateTimeOffset serverTime = DateTimeOffset.Parse(lastUpdatedDateTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                var utcCurrentTime = serverTime.UtcDateTime;

                if (DateTime.Compare(utcCurrentTime, localTime.UtcDateTime) > 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fetches last-update details on a worker thread. Completion receives false with messages
        /// when offline, on a null response or on server errors. Otherwise the details are stored
        /// through AddRecordLastUpdateToRecord and true is passed.
        /// </summary>
        public async void GetRecordLastUpdateDetails(int recordId, ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            RecordLastUpdatedModel tempResp = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<string>() { DisplayStrings.Common.Offline.Localised() }, null);
                return;
            }
            await Task.Factory.StartNew(() =>
            {
                tempResp = CommonNetworkModel.CallRecordLastUpdateAPI(recordId.ToString(), handler);
            });

            if (tempResp == null)
            {
                completion?.Invoke(false, new List<string>() { DisplayStrings.Common.ServerConnectionError.Localised() }, null);
                return;
            }

            if (tempResp.Errors.Count > 0)
            {
                completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());
                return;
            }

            RecordLastUpdatedModel recordLastUpdatedModel = tempResp;
            AddRecordLastUpdateToRecord(recordId, recordLastUpdatedModel);
            completion?.Invoke(recordLastUpdatedModel != null, null, null);
        }

        /// <summary>
        /// Audit version: finds the current user's cached audit detail by AuditModel.InternalId and
        /// copies the last-update information using the same first-write rule as the action
        /// version. It does not touch the mobile time.
        /// </summary>
        public virtual void AddRecordLastUpdateToRecord(int recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var existingRecordsModels = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                var DetailModel = existingRecordsModels.FirstOrDefault(o => o.AuditModel.InternalId == recordID)?.AuditModel;
                if (DetailModel != null)
                {
                    if (DetailModel.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            DetailModel.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            DetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            DetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            DetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Display name of the transition that leads to destinationState, or an empty string when
        /// no transition matches or it has no name.
        /// </summary>
        public string GetTransitDisplayName(string destinationState)
        {
            string transitDisplayName = "";
            var transition = DetailResponse.Transitions.ToList().Find(x => x.DestinationState == destinationState);
            if (transition != null && transition.DisplayName != null)
            {
                return transition.DisplayName;
            }

            return transitDisplayName;
        }

        /// <summary>
        /// Findings version of UpateActionStatus.
        /// </summary>
        public FindingsDetailResponse UpateFindingsStatus(int internalID, String destinationState)
        {
            if (FormType != FormTypes.DetailFindings)
            {
                return null;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                {"Authorization", SharedAppManager.Instance.AccessToken},
                {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                {"Platform", "Mobile"}
            };

            Dictionary<string, string> postData = new Dictionary<string, string>() { };

            try
            {
                var response = RequestHelper.GetResponse<FindingsDetailResponse>(
                   requestParams: new RequestParams
                   {
                       Url = GetUpdateStatusUrl(internalID, destinationState),
                       AdditionalHeaders = headers,
                       Method = eHttpMethod.PUT,
                       ContentType = eContentType.JSON,
                       PostData = postData
                   }
               );
                if (response != null && response.Entity != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.Entity.InternalId.GetValueOrDefault());
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception ex)
            {
                ServiceErrorOccured(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Builds the transition URL. Actions start from ActionTransitUrl and switch to
        /// CommonTransitUrl when a cached action list row for this id has an EditUrl. Findings use
        /// FindingTransitUrl, and other form types get an empty string.
        /// </summary>
        private string GetUpdateStatusUrl(int internalID, String destinationState)
        {
            if (FormType == FormTypes.DetailActions)
            {
                var urlString = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.ActionTransitUrl, internalID, SharedAppManager.Instance.UserName, destinationState);
                try
                {
                    // The type key is the segment at index 1 after splitting EditUrl on '/'. For
                    // /Kind/Edit/5 that is Kind, because the leading slash produces an empty first
                    // segment. Any failure keeps the ActionTransitUrl form.
                    string actionTypeURL = RealmManager.GetList<ActionsListResponse>().Where(x => (x.rows.ToList().Find(y => y.Id == internalID.ToString())?.EditUrl != null)).ToList()[0].rows.ToList().Find(z => z.Id == internalID.ToString()).EditUrl.Split('/')[1];
                    urlString = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.CommonTransitUrl, actionTypeURL, internalID, SharedAppManager.Instance.UserName, destinationState);
                }
                catch (Exception)
                {
                    
                }                
                return urlString;
            }
            else if (FormType == FormTypes.DetailFindings)
            {
                return SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.FindingTransitUrl, internalID, SharedAppManager.Instance.UserName, destinationState);
            }
            return "";
        }


        #endregion

        #region Data 
        /// <summary>
        /// The rebuild runs in this order: clear the rows, apply the workflow configuration,
        /// refresh ProgressItem, append the sections, then add the detail row. Configuration errors
        /// are swallowed so the table still builds.
        /// </summary>
        public void CreateDatasource(string fieldType = null, string selectedLevel = null)
        {
            this.Datasource.Clear();
            try
            {
                this.WorkFlowChanges(fieldType, selectedLevel);
            }
            catch (Exception)
            {
            }
            // The progress item is kept in ProgressItem, not in Datasource, so section indices
            // start at 0.
            AddProgress();
            AddSection();
            AddCreateDetails();
        }

        /// <summary>
        /// Completion runs on both branches.
        /// </summary>
        public void UpdateProgress(Action completion)
        {
            if (IsDataAbsent())
            {
                completion();
            }
            else
                completion();
        }

        public AuditPreviewViewModel GetPreviewViewModel()
        {
            return null;
        }

        private bool IsDataAbsent()
        {
            return false;
        }

        public AuditProgressItem ProgressItem;
        /// <summary>
        /// Rebuilds the progress calculator and stores a new progress item built from the values
        /// SetupModel read.
        /// </summary>
        void AddProgress()
        {
            InitializeProgress();
            ProgressItem = null;
            var viewModel = new AuditProgressCellViewModel(ProgressCalc, EStatus, ProgressText, IsRecordTypeConfidentail, RecordTypeText);
            var item = new AuditProgressItem(viewModel);
            ProgressItem = new AuditProgressItem(viewModel);
        }

        void AddDetail()
        {
            var viewModel = new AuditDetailCellViewModel();
            var item = new AuditDetailItem(viewModel);
            Datasource.Add(item);
        }

        void AddAttachment()
        {
        }

        /// <summary>
        /// Existing records get a trailing row built from GetFormDetails: the joined header text,
        /// plus the CreatedFrom value (or its mask) stored as RecordId.
        /// </summary>
        void AddCreateDetails()
        {

            if (FormType != FormTypes.CreateAudit && FormType != FormTypes.CreateActions && FormType != FormTypes.CreateFindings)
            {
                var data = GetFormDetails();
                var headingName = data.Item1;
                var viewModel = new AuditCreateDetailViewModel(headingName);
                viewModel.RecordId = data.Item2;
                var item = new AuditCreateDetailItem(viewModel);
                Datasource.Add(item);
            }
        }

        /// <summary>
        /// True for the three create form types and false for every detail type.
        /// </summary>
        public bool IsCreateForm()
        {
            if (FormType == FormTypes.CreateAudit || FormType == FormTypes.CreateActions || FormType == FormTypes.CreateFindings)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Warns only for create forms that were edited and have not been saved offline.
        /// </summary>
        public bool ShouldShowWarningAlert()
        {
            if (IsCreateForm() && !DetailResponse.IsOfflineSaved && IsFormModified)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Joins the BottomLayout Creator, LastUpdated and CreatedFrom fields into one line
        /// separated by ' | '. Each part is the field's display name followed by its value, or by
        /// ***** when the field is confidential. Item2 is the CreatedFrom value or *****, and empty
        /// when CreatedFrom is absent.
        /// </summary>
        public virtual Tuple<string, string> GetFormDetails()
        {
            var labelText = "";
            string creator = "";

            DetailFieldsModel creatorObj, updatedByObj, createdFromObj;
            try
            {
                // First throws when the header or a field is missing. The catch keeps whatever
                // text was already built, so a missing LastUpdated field also drops CreatedFrom.
                var creatorResponse = DetailResponse?.Headers.ToList().Where(x => x.Name == "BottomLayout").ToList().First().Fields.ToList().Where(x => x.Name == "Creator").ToList().First();
                creatorObj = creatorResponse;
                if (creatorObj != null && creatorObj.Value != null && !string.IsNullOrEmpty(creatorObj.PlainValue))
                {
                    labelText += creatorObj.Confidential ? creatorObj.DisplayName + " *****" : creatorObj.DisplayName + " " + creatorObj.Value.ValueStr;
                }

                var updatedResponse = DetailResponse?.Headers.ToList().Where(x => x.Name == "BottomLayout").ToList().First().Fields.ToList().Where(x => x.Name == "LastUpdated").ToList().First();
                updatedByObj = updatedResponse;
                if (updatedByObj != null && updatedByObj.Value != null && !string.IsNullOrEmpty(updatedByObj.PlainValue))
                {
                    labelText += updatedByObj.Confidential ? " | " + updatedByObj.DisplayName + " *****" : " | " + updatedByObj.DisplayName + " " + updatedByObj.Value.ValueStr;
                }

                var createdFromResponse = DetailResponse?.Headers.ToList().Where(x => x.Name == "BottomLayout").ToList().First().Fields.ToList().Where(x => x.Name == "CreatedFrom").ToList().First();
                createdFromObj = createdFromResponse;

                // CreatedFrom is tested and printed using PlainValue only, unlike the two fields
                // above.
                if (createdFromObj != null && !string.IsNullOrEmpty(createdFromObj.PlainValue))
                {
                    labelText += createdFromObj.Confidential ? " | " + createdFromObj.DisplayName + " *****" : " | " + createdFromObj.DisplayName + " " + createdFromObj.PlainValue;
                    creator = createdFromObj.Confidential ? "*****" : createdFromObj.PlainValue ?? "";
                }
            }
            catch (Exception)
            {
            }

            return new Tuple<string, string>(labelText, creator);
        }


        /// <summary>
        /// Appends one section item per visible body section. Create-audit forms drop sections by
        /// DisplayName, while action and finding forms drop them by Name, and create-findings forms
        /// also drop Actions. Detail audits show every section.
        /// </summary>
        void AddSection()
        {
            if (IsDataAbsent())
            {
                return;
            }
            var displaySections = DetailResponse.Body;

            if (FormType == FormTypes.CreateAudit)
            {
                var FilterSections = new List<string> { "RevisionHistory", "ChangeHistory", "Audits Group", "Schedule" };
                displaySections = ManipulateCreateAuditForm(displaySections, FilterSections);
            }
            else if (FormType == FormTypes.CreateActions || FormType == FormTypes.DetailActions)
            {
                var FilterSections = new List<string> { "RevisionHistory", "ChangeHistory", "Predecessors" };
                displaySections = ManipulateActionFindings(displaySections, FilterSections);
            }
            else if (FormType == FormTypes.CreateFindings || FormType == FormTypes.DetailFindings)
            {
                var FilterSections = new List<string> { "RevisionHistory", "ChangeHistory" };
                if (FormType == FormTypes.CreateFindings)
                {
                    FilterSections.Add("Actions");
                }
                displaySections = ManipulateActionFindings(displaySections, FilterSections);
            }



            foreach (var section in displaySections)
            {
                var item = new AuditCreateSectionItem(section, false);
                // Each item flattens its section into display rows, which GetDataField later
                // indexes by row.
                item.CreateLinearDatasource(section);
                Datasource.Add(item);
            }
        }
        /// <summary>
        /// Filters DetailResponse.Body by section Name, always starting from the form's own body
        /// whatever list is passed in.
        /// </summary>
        IList<DetailSectionModel> ManipulateActionFindings(IList<DetailSectionModel> displaySections, List<string> FilterSections)
        {
            IList<DetailSectionModel> updatedSection = displaySections;
            updatedSection = DetailResponse.Body.ToList().FindAll(x => !FilterSections.Contains(x.Name));

            return updatedSection;
        }
        /// <summary>
        /// Filters DetailResponse.Body by section DisplayName.
        /// </summary>
        IList<DetailSectionModel> ManipulateCreateAuditForm(IList<DetailSectionModel> displaySections, List<string> FilterSections)
        {

            displaySections = DetailResponse.Body.ToList().FindAll(x => !FilterSections.Contains(x.DisplayName));
            return displaySections;
        }

        /// <summary>
        /// Both checklist methods go through UpdateCheckList with the given path and mark the form
        /// as modified.
        /// </summary>
        public void AddCheckList(CIndexPath indexPath, AuditCheckListModel model)
        {
            UpdateCheckList(model, indexPath);
            IsFormModified = true;
        }

        public void RemoveCheckList(CIndexPath indexPath)
        {
            UpdateCheckList(null, indexPath);
            IsFormModified = true;
        }
        #endregion

        #region Child VM

        /// <summary>
        /// Progress is driven by status. The percentage comes from the form state when there is one
        /// and otherwise stays at the calculator's default.
        /// </summary>
        void InitializeProgress()
        {

            ProgressCalc = new ProgressCalculator();
            ProgressCalc.progressFromStatus = true;

            if (DetailResponse?.State != null)
            {
                ProgressCalc.progressPercentage = DetailResponse.State.ProgressPercentage;
            }
        }

        /// <summary>
        /// Returns the first default finding for the given question and option ids, or null if
        /// there is none.
        /// </summary>
        AuditDefaultFinding GetDefaultFinding(int QuestionOptionInternalId, List<AuditDefaultFinding> defaultFindings, int questionId)
        {
            if (defaultFindings != null && defaultFindings.Any(item => item.QuestionId == questionId && item.QuestionOptionId == QuestionOptionInternalId))
            {
                AuditDefaultFinding defaultFinding = defaultFindings.First(item => item.QuestionId == questionId && item.QuestionOptionId == QuestionOptionInternalId);
                return defaultFinding;
            }
            else
                return null;
        }
        public AuditDefaultFinding GetAssignedDefaultFinding(int questionId)
        {
            try
            {
                var sc = Datasource.OfType<AuditSectionItem>().ToList();
                List<AuditQuestionItem> qItems = null;
                int count = sc.Select(item =>
                                {
                                    qItems = item.SectionDatasource.OfType<AuditQuestionItem>().ToList();
                                    return item;
                                }).Count();
                AuditElement q = qItems.First(qItem => qItem.Question.InternalId == questionId).Question;
                List<AuditDefaultFinding> defaultFindings = null;
                AuditDefaultFinding defaultFinding = null;
                if (defaultFindings != null)
                {
                    switch (q.QuestionType)
                    {
                        case "DropDown":
                        case "RadioButton":
                            defaultFinding = GetDefaultFinding(q.Answer.Value.ValueDict.Id.GetValueOrDefault(), defaultFindings, q.InternalId.GetValueOrDefault());
                            break;
                        case "TickBox":
                            defaultFinding = GetDefaultFinding(q.Answer.Value.ValueList[0].Id.GetValueOrDefault(), defaultFindings, q.InternalId.GetValueOrDefault());
                            break;
                    }
                }
                return defaultFinding;
            }
            catch
            {
                return null;
            }
        }

        public void NavigateToQuestionsPage(int section, AuditElement question)
        {
        }

        public void NavigateToAuditAssociationsPage()
        {

        }

        /// <summary>
        /// Toggles the collapsed state of the tapped section in both the item and its view model,
        /// then asks the delegate to reload that section. ToList forces the lazy Select to run, so
        /// the toggles actually happen.
        /// </summary>
        public void SectionTapped(AuditCreateSectionHeaderCellViewModel vm)
        {
            _ = Datasource.OfType<AuditCreateSectionItem>().Select(item =>
             {
                 if (item.ViewModel == vm)
                 {
                     item.IsCollapsed = !item.IsCollapsed;
                     item.ViewModel.IsCollapsed = item.IsCollapsed;
                 }
                 return item;
             }).ToList();

            // -1 is passed as the row argument, together with the tapped section number.
            this.Delegate.ReloadTableView(-1, vm.SectionNumber);
        }

        /// <summary>
        /// Works as an accordion: the named section is opened and every other section is collapsed.
        /// </summary>
        public void ExpandSection(string SectionName)
        {
            _ = Datasource.OfType<AuditCreateSectionItem>().Select(item =>
            {
                if (item.ViewModel.Name == SectionName)
                {
                    item.IsCollapsed = false;
                    item.ViewModel.IsCollapsed = item.IsCollapsed;
                }
                else if (item.ViewModel.Name != SectionName)
                {
                    item.IsCollapsed = true;
                    item.ViewModel.IsCollapsed = item.IsCollapsed;
                }
                return item;
            }).ToList();
        }

        /// <summary>
        /// Deletes the files, but not subfolders, in the temporary attachments folder under
        /// documentsPath. Nothing happens for an empty path or a missing folder.
        /// </summary>
        public void DeleteTemperoryDirectoryFiles(string documentsPath)
        {
            if (!(string.IsNullOrEmpty(documentsPath)))
            {
                string recordId = Constants.RecordTempAttachmentsDir;
                string tempoPath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, recordId);
                if (Directory.Exists(tempoPath))
                {
                    // CreateDirectory on a folder that already exists leaves it unchanged and
                    // returns its DirectoryInfo.
                    DirectoryInfo f = Directory.CreateDirectory(tempoPath);
                    foreach (FileInfo file in f.EnumerateFiles())
                    {
                        file.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Same cleanup, rooted at the MyDocuments folder, which is where AddMedia(mediaAttachment)
        /// writes.
        /// </summary>
        public void DeleteTemperoryDirectoryFiles()
        {
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); // Documents folder
            string recordId = Constants.RecordTempAttachmentsDir;
            string tempoPath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, recordId);
            if (Directory.Exists(tempoPath))
            {
                DirectoryInfo f = Directory.CreateDirectory(tempoPath);
                foreach (FileInfo file in f.EnumerateFiles())
                {
                    file.Delete();
                }
            }
        }
        /// <summary>
        /// The flag is written straight into IsCollapsed, so true marks every section as collapsed
        /// and false opens them all.
        /// </summary>
        public void ExpandCollapseAllSections(bool isExpand)
        {
            _ = Datasource.OfType<AuditCreateSectionItem>().Select(item =>
            {
                if (item.ViewModel != null)
                {
                    item.IsCollapsed = isExpand;
                    item.ViewModel.IsCollapsed = item.IsCollapsed;
                }
                return item;
            }).ToList();
        }

        /// <summary>
        /// Restores each section's collapsed flag from sectionsDic by section Name after a rebuild.
        /// A name missing from the dictionary throws, and the catch ends the pass, leaving the
        /// remaining sections unchanged.
        /// </summary>
        public void ApplyUserExpandCollapseSections()
        {
            try
            {
                _ = Datasource.OfType<AuditCreateSectionItem>().Select(item =>
                {
                    if (item.ViewModel != null)
                    {
                        item.IsCollapsed = sectionsDic[item.ViewModel.Section.Name];
                        item.ViewModel.IsCollapsed = item.IsCollapsed;
                    }
                    return item;
                }).ToList();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Returns the row index of the first question in the given subsection, or else of the
        /// subsection header row, or else -1 from FindIndex. A section that is not an
        /// AuditSectionItem throws.
        /// </summary>
        public int FirstIndexForSubsectionID(int sectionNumber, long subSectionID)
        {
            var questionIndex = (this.Datasource[sectionNumber] as AuditSectionItem).SectionDisplayDatasource.FindIndex(nItem => nItem.Type == AuditItemType.Question && (nItem as AuditQuestionItem).SubsectionId == subSectionID);
            if (questionIndex != -1)
            {
                return questionIndex;
            }
            var subSectionIndex = (this.Datasource[sectionNumber] as AuditSectionItem).SectionDisplayDatasource.FindIndex(nItem => nItem.Type == AuditItemType.Subsection && (nItem as AuditSubsectionItem).SubsectionID == subSectionID);
            return subSectionIndex;
        }

        #endregion

        #region Search
        /// <summary>
        /// Empty text turns search off for every section; otherwise each question is flagged by
        /// whether its title matches the text. The Count calls force the lazy Selects to run, and
        /// completion runs only when no exception occurred.
        /// </summary>
        public void FilterSearchResults(String text, Action completion)
        {
            bool isSearchNotActive = String.IsNullOrEmpty(text);
            try
            {
                _ = Datasource.OfType<AuditSectionItem>().Select(sItem =>
                {
                    if (isSearchNotActive)
                    {
                        sItem.IsSearchActive = false;
                        return sItem;
                    }

                    sItem.IsSearchActive = true;
                    _ = sItem.SectionDatasource.OfType<AuditQuestionItem>().Select(qItem =>
                    {
                        bool isCompare = SharedUtility.CompareStrings(qItem.Question.Title, text);
                        qItem.IsInvolvedInSearch = isCompare;
                        return qItem;
                    }).ToList().Count();
                    return sItem;
                }).ToList().Count();
                completion();
            }
            catch (Exception)
            {
                
            }
            
        }

        #endregion

        #region AuditAttachedMedia

        public List<AuditDetailActionFinding> Findings(int questionId)
        {
            return null;
        }

        public List<AuditDetailActionFinding> Actions(int questionId)
        {
            return null;
        }

        public List<AuditDetailAttachments> AllMediaAttachments()
        {
            return null;
        }

        public List<AuditActionSubtypes> FindingSubtypes()
        {
                return null;
        }

        public List<AuditActionSubtypes> ActionSubtypes()
        {
                return null;
        }

        /// <summary>
        /// Returns 0 when the form has no InternalId.
        /// </summary>
        public int RecordId()
        {
            return this.DetailResponse.InternalId.GetValueOrDefault();
        }

        /// <summary>
        /// Saves a media attachment as a local offline file under path and adds it to the form's
        /// media. A '/' in the name becomes '-' so the name stays a single path segment. FileData
        /// holds the media bytes and FileSize their formatted length.
        /// </summary>
        public void AddMedia(string path, AuditDetailAttachments mediaAttachment)
        {

            AuditDetailAttachments newAttachment = new AuditDetailAttachments
            {
                Url = mediaAttachment.Url,
                ThumbnailUrl = mediaAttachment.ThumbnailUrl,
                FileExtension = mediaAttachment.FileExtension,
                ThumbnailData = mediaAttachment.ThumbnailData,
                MediaData = mediaAttachment.MediaData,
                FileName = mediaAttachment.FileName?.Replace("/", "-"),
                IsOffline = true,
                Type = "File",
                FileData = mediaAttachment.MediaData,
                Title = mediaAttachment.Title,
                FileSize = GetFileSize(mediaAttachment.MediaData?.Length ?? 0)
            };

            var documentsPath = path;

            string filename = newAttachment.FileName ?? "";
            string PersonalPhotoFilePath = "";
            // Records without an id yet use the temporary attachments folder, which
            // DeleteTemperoryDirectoryFiles empties. A null InternalId is not equal to 0 and
            // formats as an empty string, so such a file goes directly into the attachments
            // folder.
            string recordId = this.DetailResponse.InternalId == 0 ? Constants.RecordTempAttachmentsDir : this.DetailResponse.InternalId.ToString();
            try
            {
                // The first write fails when the folder is missing. The retry creates the folder,
                // and a second failure propagates to the caller.
                PersonalPhotoFilePath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, recordId, filename);
                File.WriteAllBytes(PersonalPhotoFilePath, newAttachment.FileData);
            }
            catch (Exception)
            {
                //Directory didn't exist. Create it and try again.
                PersonalPhotoFilePath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, recordId);
                if (!Directory.Exists(PersonalPhotoFilePath.ToString()))
                {
                    Directory.CreateDirectory(PersonalPhotoFilePath);
                }
                PersonalPhotoFilePath = Path.Combine(PersonalPhotoFilePath, filename);
                File.WriteAllBytes(PersonalPhotoFilePath, newAttachment.FileData);
            }

            // The working list gets the new item and then fully replaces the form's media list, so
            // afterwards the form holds exactly MediaAttachments.
            MediaAttachments.Add(newAttachment);

            RealmManager.Update(() => DetailResponse.MediaAttachments.Clear());
            foreach (var media in MediaAttachments)
            {
                RealmManager.Update(() => DetailResponse.MediaAttachments.Add(media));
            }
        }

        /// <summary>
        /// Works like the path overload, but is rooted at MyDocuments, does not replace '/', and
        /// for videos sets Url to the saved file's path.
        /// </summary>
        public void AddMedia(AuditDetailAttachments mediaAttachment)
        {

            AuditDetailAttachments newAttachment = new AuditDetailAttachments
            {
                MediaData = mediaAttachment.MediaData,
                FileName = mediaAttachment.FileName,
                IsOffline = true,
                Type = "File",
                FileData = mediaAttachment.MediaData,
                Title = mediaAttachment.Title,
                FileSize = GetFileSize(mediaAttachment.MediaData.Length)
            };

            // ThumbnailData
            newAttachment.ThumbnailData = mediaAttachment.ThumbnailData;

            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); // Documents folder
            string filename = newAttachment.FileName ?? "";
            string PersonalPhotoFilePath = "";
            string recordId = this.DetailResponse.InternalId == 0 ? Constants.RecordTempAttachmentsDir : this.DetailResponse.InternalId.ToString();
            try
            {
                PersonalPhotoFilePath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, recordId, filename);
                File.WriteAllBytes(PersonalPhotoFilePath, newAttachment.FileData);
            }
            catch (Exception)
            {
                //Directory didn't exist. Create it and try again.
                string path = Path.Combine(documentsPath, Constants.AttachmentsLocDir, recordId);
                Directory.CreateDirectory(path);
                PersonalPhotoFilePath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, recordId, filename);
                File.WriteAllBytes(PersonalPhotoFilePath, newAttachment.FileData);
            }

            if (IsVideo(newAttachment.FileName))
            {
                newAttachment.Url = PersonalPhotoFilePath;
            }

            MediaAttachments.Add(newAttachment);

            RealmManager.Update(() => DetailResponse.MediaAttachments.Clear());
            foreach (var media in MediaAttachments)
            {
                RealmManager.Update(() => DetailResponse.MediaAttachments.Add(media));
            }
        }

        /// <summary>
        /// True for .mov and .mp4 in any letter case. A null name or a name without an extension
        /// gives false.
        /// </summary>
        private bool IsVideo(string fileName)
        {
            if (fileName != null)
            {
                string extension = Path.GetExtension(fileName);
                if (extension.Equals(".MOV", StringComparison.OrdinalIgnoreCase) || extension.Equals(".MP4", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Formats a byte count with two decimals and the largest unit reached by repeated
        /// division. 1536 gives 1.50 KB, while exactly 1024 stays as 1,024.00 bytes because the
        /// loop needs a value above 1024, and 0 gives 0.00 bytes. Digit grouping follows the
        /// current culture.
        /// </summary>
        private string GetFileSize(int fileLength)
        {
            try
            {
                float len = fileLength;
                int order = 0;
                string[] sizes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
                while (len > 1024)
                {
                    len = (float)(len / 1024.0);
                    order++;
                }

                return String.Format("{0:N2} {1}", len, sizes[order]);
            }

            catch (Exception)
            {
                return "";
            }
        }

        #endregion

        #region DataFields

        /// <summary>
        /// Resolves a table path to its data field: Datasource[Section] cast to a create section
        /// item, then the row within its display rows. Returns null when the section is not a
        /// create section, the row is out of range, or the row is not a data field.
        /// </summary>
        public DetailFieldsModel GetDataField(CIndexPath indexPath)
        {
            try
            {
                var section = Datasource[indexPath.Section] as AuditCreateSectionItem;
                var item = section.SectionDisplayDatasource[indexPath.Row];
                var dataField = (AuditDataFieldItem)item;
                // A CheckList Type is copied into FieldType, so code that checks FieldType treats
                // the field as a checklist.
                if (dataField.Field.Type == "CheckList")
                {
                    dataField.Field.FieldType = "CheckList";
                }
                return dataField.Field;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Writes the checklist into every section whose first display row is the Checklist field.
        /// A null checklist changes nothing, and the return value is null on every path.
        /// </summary>
        public AuditDatafield SetChecList(AuditCheckListModel checklist)
        {
            try
            {
                for (var sectionN = 0; sectionN < Datasource.Count; sectionN++)
                {
                    var section = Datasource[sectionN];
                    try
                    {
                        var item = (section as AuditCreateSectionItem).SectionDisplayDatasource[0];
                        var dataField = (AuditDataFieldItem)item;
                        if (dataField.Field.Name == DatafieldName.Checklist)
                        {
                            var valueObj = new DataFieldChecklistDict();
                            if (checklist != null)
                            {
                                valueObj.Id = checklist.Id;
                                valueObj.DisplayName = checklist.Title;
                                valueObj.Sequence = checklist.Sequence;
                                var values = new AuditDatafieldValues(valueObj);
                                dataField.Field.Value = values;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Returns an empty string when the path has no field or the field has no value; a value
        /// whose ValueStr is null returns null.
        /// </summary>
        public string GetSelectedDateForPicker(CIndexPath indexPath)
        {
            var selectedDateString = "";

            var field = GetDataField(indexPath);
            if (field != null)
            {
                if (field.Value != null)
                {
                    selectedDateString = field.Value.ValueStr;
                }
            }

            return selectedDateString;
        }

        /// <summary>
        /// Confidential masking is off on create forms, the same rule SetupModel uses.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetCellViewModel(CIndexPath indexPath)
        {
            var field = GetDataField(indexPath);
            if (field == null)
            {
                return null;
            }

            var viewModel = new ActionFindingDetailTVCellViewModel(field, false);
            viewModel.IsFieldConfidentail = !IsCreateForm() && field.Confidential;
            viewModel.formTypes = FormType;
            return viewModel;
        }

        /// <summary>
        /// Returns the text of the option at rowIndex, or an empty string when the field or the
        /// index is invalid.
        /// </summary>
        public string GetPickListNames(CIndexPath indexPath, int rowIndex)
        {
            var nameStr = "";
            try
            {
                var dataField = GetDataField(indexPath);
                DetailFieldOptionsModel value = dataField.Options.MSCategoryList[rowIndex];
                nameStr = value.Value;
            }
            catch
            {

            }
            return nameStr;
        }

        public int GetPickListNamesCount(CIndexPath indexPath)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                var count = dataField.Options.MSCategoryList.Count;
                return count;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Removes the selected value at cellIndex and unticks the option with the same Id, so the
        /// picker and the list stay in step. An out-of-range index does nothing.
        /// </summary>
        public void DeleteSelectedValue(CIndexPath indexPath, int cellIndex, Action completion)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                if (dataField.Value.ValueList.Count > cellIndex)
                {
                    var foundIndex = dataField.Value.ValueList[cellIndex].Id.Value;
                    RealmManager.Update(() => dataField.Value.ValueList.RemoveAt(cellIndex));
                    foreach (var item in dataField.Options.MSCategoryList)
                    {
                        if (item.Id == foundIndex)
                        {
                            RealmManager.Update(() => item.IsChecked = false);
                            IsFormModified = true;
                        }
                    }
                }

            }
            catch
            {

            }
        }

        public void UpdateSelectedCostAuditField(CIndexPath indexPath, string selectedValues)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                var unit = new DataFieldMeasureUnit();
                unit.Value = (double)(float)(Convert.ToDouble(selectedValues));
                var fieldValues = new AuditDatafieldValues(unit);
                RealmManager.Update(() => dataField.Value = fieldValues);
                IsFormModified = true;
            }
            catch { }
        }

        /// <summary>
        /// Leaves the field with a value object whose ValueStr is null, rather than with a null
        /// Value.
        /// </summary>
        public void ClearSelectedDateField(CIndexPath indexPath)
        {
            var emptyValue = new AuditDatafieldValues("");
            var dataField = GetDataField(indexPath);
            if (dataField != null)
            {
                RealmManager.Update(() => dataField.Value = emptyValue);
                RealmManager.Update(() => dataField.Value.ValueStr = null);
            }
        }

        /// <summary>
        /// Text that cannot be parsed, including an empty box, clears the value to null. Both
        /// outcomes mark the form as modified.
        /// </summary>
        public void UpdateSelectedFloatField(CIndexPath indexPath, string selectedValues)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                float floatValue;
                var result = Single.TryParse(selectedValues, out floatValue);
                if (result)
                {
                    var fieldValues = new AuditDatafieldValues(floatValue);
                    RealmManager.Update(() => dataField.Value = fieldValues);
                    IsFormModified = true;
                }
                else
                {
                    RealmManager.Update(() => dataField.Value = null);
                    IsFormModified = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// HTML fields store the text converted to HTML. A missing value object is created first,
        /// and ValueStr is then written in either case.
        /// </summary>
        public void UpdateSelectedStringField(CIndexPath indexPath, string selectedValues)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                try
                {
                    if (dataField.FieldType == "DataFieldHtml")
                    {
                        selectedValues = StringExtensionClass.ConvertPlainTextToHtml(selectedValues);
                    }
                }
                catch (Exception)
                {
                    
                }

                if (dataField.Value == null)
                {
                    var values = new AuditDatafieldValues(selectedValues);
                    RealmManager.Update(() => dataField.Value = values);
                    IsFormModified = true;
                }
                RealmManager.Update(() => dataField.Value.ValueStr = selectedValues);
                IsFormModified = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the value object when it is missing, then sets ValueBool.
        /// </summary>
        public void UpdateSelectedBoolField(CIndexPath indexPath, bool isSelected)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                if (dataField.Value == null)
                {
                    var values = new AuditDatafieldValues(isSelected);
                    RealmManager.Update(() => dataField.Value = values);
                    IsFormModified = true;
                }
                RealmManager.Update(() => dataField.Value.ValueBool = isSelected);
                IsFormModified = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same create-then-write pattern, for ValueFloat.
        /// </summary>
        public void UpdateSelectedDecimalField(CIndexPath indexPath, float floatValue)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                if (dataField.Value == null)
                {
                    var values = new AuditDatafieldValues(floatValue);
                    RealmManager.Update(() => dataField.Value = values);
                    IsFormModified = true;
                }
                RealmManager.Update(() => dataField.Value.ValueFloat = floatValue);
                IsFormModified = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the number of a unit-of-measure field. With no value or unit yet, it creates one
        /// with unit id 0 and empty text. ConvertDetailSectionToRecordSaveFields drops that field
        /// until UpdateUOMListValues picks a unit.
        /// </summary>
        public void UpdateUOMValue(CIndexPath indexPath, float floatValue)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                if (dataField.Value == null || dataField.Value.DataFieldUnit == null)
                {
                    DataFieldMeasureUnit unit = new DataFieldMeasureUnit();
                    UnitDict unitValue = new UnitDict();
                    unitValue.Id = 0;
                    unitValue.Value = "";
                    unit.Unit = unitValue;
                    unit.Value = (double)floatValue;
                    var fieldValues = new AuditDatafieldValues(unit);
                    RealmManager.Update(() => dataField.Value = fieldValues);
                }
                else
                {
                    var auditDataFieldValue = dataField.Value;
                    RealmManager.Update(() => auditDataFieldValue.DataFieldUnit.Value = floatValue);
                    RealmManager.Update(() => dataField.Value = auditDataFieldValue);
                }

                IsFormModified = true;
            }
            catch
            {

            }
        }

        public void UpdateSelectedWholeNumberField(CIndexPath indexPath, int intValue)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                if (dataField.Value == null)
                {
                    var values = new AuditDatafieldValues(intValue);
                    RealmManager.Update(() => dataField.Value = values);
                    IsFormModified = true;
                }
                RealmManager.Update(() => dataField.Value.ValueInt = intValue);
                IsFormModified = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Replaces the value with a one-item list that holds the checklist. An id that is not a
        /// number makes Parse throw, and the value is left as it was.
        /// </summary>
        public void UpdateChecklistField(CIndexPath indexPath, AuditCheckListModel checklist)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                IList<DataFieldListItem> valueList = new List<DataFieldListItem>();
                var valueObj = new DataFieldListItem
                {
                    DisplayName = checklist.Title,
                    Id = (int)Int64.Parse(checklist.Id)
                };
                valueList.Add(valueObj);
                var fieldValues = new AuditDatafieldValues(valueList.ToList());
                RealmManager.Update(() => dataField.Value = fieldValues);
                IsFormModified = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Replaces the value with the full multi-select list, in the order given. An empty
        /// selection stores an empty list.
        /// </summary>
        public void UpdateSelectedAuditField(CIndexPath indexPath, List<DetailFieldOptionsModel> selectedValues)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                IList<DataFieldListItem> valueList = new List<DataFieldListItem>();
                foreach (var value in selectedValues)
                {
                    var valueObj = new DataFieldListItem
                    {
                        DisplayName = value.DisplayValue,
                        Id = value.Id
                    };
                    valueList.Add(valueObj);
                }
                var fieldValues = new AuditDatafieldValues(valueList.ToList());
                RealmManager.Update(() => dataField.Value = fieldValues);
                IsFormModified = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Overwrites the media and thumbnail bytes of the attachment at photoIndex and writes it
        /// back into the same slot.
        /// </summary>
        public void UpdatePhotos(CIndexPath indexPath, int photoIndex, AuditDetailAttachments attachmentData, Action completion)
        {
            var updatePhoto = DetailResponse.MediaAttachments.ToList().ElementAt(photoIndex); // Replace Photos, in Realm the attachment wont exist
            updatePhoto.MediaData = attachmentData.MediaData;
            updatePhoto.ThumbnailData = attachmentData.ThumbnailData;
            RealmManager.Update(() =>
            {
                this.DetailResponse.MediaAttachments[photoIndex] = updatePhoto;
            });
            completion();
        }

        /// <summary>
        /// Stores the picked option as the field's single value. Picking a Classification or
        /// Priority runs SetupModel again with the option's InnerValue, which applies the matching
        /// configuration and rebuilds Datasource. Index paths the caller holds may then point to
        /// different rows.
        /// </summary>
        public void UpdatePickListValues(int selectedIndexPath, CIndexPath indexPath)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                var valueObje = new DataFieldDict();
                valueObje.Id = dataField.Options.MSCategoryList[selectedIndexPath].Id;
                valueObje.DisplayName = dataField.Options.MSCategoryList[selectedIndexPath].Value;
                var fieldValues = new AuditDatafieldValues(valueObje);
                RealmManager.Update(() => dataField.Value = fieldValues);

                if (dataField.Name == DatafieldName.Classification ||  dataField.Name == DatafieldName.Priority)
                {
                    SetupModel(dataField.Name, dataField.Options.MSCategoryList[selectedIndexPath].InnerValue);
                }
                IsFormModified = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sets or replaces the unit of a unit-of-measure field from the picked option, keeping any
        /// number already entered.
        /// </summary>
        public void UpdateUOMListValues(int selectedIndexPath, CIndexPath indexPath)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                if (dataField.Value == null || dataField.Value.DataFieldUnit == null)
                {
                    DataFieldMeasureUnit unit = new DataFieldMeasureUnit();
                    UnitDict unitValue = new UnitDict();
                    unitValue.Id = dataField.Options.MSCategoryList[selectedIndexPath].Id;
                    unitValue.Value = dataField.Options.MSCategoryList[selectedIndexPath].Value;
                    unit.Unit = unitValue;

                    var fieldValues = new AuditDatafieldValues(unit);
                    RealmManager.Update(() => dataField.Value = fieldValues);
                }
                else
                {
                    var auditDataFieldValue = dataField.Value;
                    UnitDict unitValue = new UnitDict();
                    unitValue.Id = dataField.Options.MSCategoryList[selectedIndexPath].Id;
                    unitValue.Value = dataField.Options.MSCategoryList[selectedIndexPath].Value;
                    RealmManager.Update(() => auditDataFieldValue.DataFieldUnit.Unit = unitValue);
                    RealmManager.Update(() => dataField.Value = auditDataFieldValue);
                }
                IsFormModified = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Internal locations are stored as a one-item list, while external ones
        /// (UpdateExternalLocationValues) are stored as a single dictionary value.
        /// </summary>
        public void UpdateInternalLocationValues(LocationFilterAPI internalLocation, CIndexPath indexPath)
        {
            try
            {
                IList<DataFieldListItem> valueList = new List<DataFieldListItem>();
                var dataField = GetDataField(indexPath);
                var valueObj = new DataFieldListItem
                {
                    Id = internalLocation.Id,
                    DisplayName = internalLocation.Name
                };
                valueList.Add(valueObj);
                var fieldValues = new AuditDatafieldValues(valueList.ToList());
                RealmManager.Update(() => dataField.Value = fieldValues);
                IsFormModified = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Stores the whole breadcrumb path as the value, with each node Id converted to int. A
        /// conversion failure leaves the value unchanged.
        /// </summary>
        public void UpdateCategoryValues(List<BreadCrumModel> breadCrumModels, CIndexPath indexPath)
        {
            try
            {
                IList<DataFieldListItem> valueList = new List<DataFieldListItem>();
                var dataField = GetDataField(indexPath);
                foreach (var item in breadCrumModels)
                {
                    int selectedId = System.Convert.ToInt32(item.Id);
                    var valueObj = new DataFieldListItem
                    {
                        Id = selectedId,
                        DisplayName = item.Name
                    };
                    valueList.Add(valueObj);
                }
                var fieldValues = new AuditDatafieldValues(valueList.ToList());
                RealmManager.Update(() => dataField.Value = fieldValues);
                IsFormModified = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Maps the field's stored ids to nodes of the cached location tree for nodeType, in stored
        /// order, and always marks them selectable. Ids with no matching node are skipped by the
        /// per-item catch. An empty list is returned when there is no value or no cached tree.
        /// </summary>
        public List<BreadCrumModel> GetSelectedValues(CIndexPath indexPath, string nodeType)
        {
            var valueList = new List<BreadCrumModel>();
            var dataField = GetDataField(indexPath);
            AuditDatafieldValues value = dataField.Value;

            
            if (value != null && value.ValueList != null)
            {
                var locationIDs = value.ValueList;
                var tree = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
                if (tree != null)
                {
                    var locationList = tree.ConvertTolocationsDetail(nodeType);
                    foreach (var _item in locationIDs)
                    {
                        try
                        {
                            var selectedLocations = locationList.Find(x => x.Id == _item.Id);
                            var breadcrumbsobj = new BreadCrumModel
                            {
                                Name = selectedLocations.Name,
                                Id = selectedLocations.Id,
                                ParentId = selectedLocations.ParentId,
                                Type = selectedLocations.Type,
                                IsSelectable = true,
                            };
                            valueList.Add(breadcrumbsobj);
                        }
                        catch (Exception) { }
                    }
                }
            }
            return valueList;
        }

        /// <summary>
        /// Same mapping, against the cached category tree.
        /// </summary>
        public List<BreadCrumModel> GetCategoriesValue(CIndexPath indexPath)
        {
            var valueList = new List<BreadCrumModel>();
            var dataField = GetDataField(indexPath);
            AuditDatafieldValues value = dataField.Value;
            if (value != null && value.ValueList != null)
            {
                var locationIDs = value.ValueList;
                var tree = RealmManager.GetObject<CategoryResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.CategoriesTag));
                if (tree != null)
                {
                    var locationList = tree.ConvertTolocationsDetail();
                    foreach (var _item in locationIDs)
                    {
                        try
                        {
                            var selectedLocations = locationList.Find(x => x.Id == _item.Id);
                            var breadcrumbsobj = new BreadCrumModel
                            {
                                Name = selectedLocations.Name,
                                Id = selectedLocations.Id,
                                ParentId = selectedLocations.ParentId,
                                Type = selectedLocations.Type,
                                IsSelectable = true
                            };
                            valueList.Add(breadcrumbsobj);
                        }
                        catch (Exception) { }
                    }
                }
            }
            return valueList;
        }

        /// <summary>
        /// Same mapping, against the cached causes tree.
        /// </summary>
        public List<BreadCrumModel> GetCausesValue(CIndexPath indexPath)
        {
            var valueList = new List<BreadCrumModel>();
            var dataField = GetDataField(indexPath);
            AuditDatafieldValues value = dataField.Value;
            if (value != null && value.ValueList != null)
            {
                var locationIDs = value.ValueList;
                var tree = RealmManager.GetObject<CausesModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.CausesTag));
                if (tree != null)
                {
                    var locationList = tree.ConvertTolocationsDetail();
                    foreach (var _item in locationIDs)
                    {
                        try
                        {
                            var selectedLocations = locationList.Find(x => x.Id == _item.Id);
                            var breadcrumbsobj = new BreadCrumModel
                            {
                                Name = selectedLocations.Name,
                                Id = selectedLocations.Id,
                                ParentId = selectedLocations.ParentId,
                                Type = selectedLocations.Type,
                                IsSelectable = true
                            };
                            valueList.Add(breadcrumbsobj);
                        }
                        catch (Exception) { }
                    }
                }
            }
            return valueList;
        }
        /// <summary>
        /// Works like GetSelectedValues, except that each breadcrumb keeps the node's own
        /// selectable flag.
        /// </summary>
        public List<BreadCrumModel> GetOrganisationstructureValues(CIndexPath indexPath, string nodeType)
        {
            var valueList = new List<BreadCrumModel>();
            var dataField = GetDataField(indexPath);
            AuditDatafieldValues value = dataField.Value;
            if (value != null && value.ValueList != null)
            {
                var locationIDs = value.ValueList;
                var tree = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
                if (tree != null)
                {
                    var locationList = tree.ConvertTolocationsDetail(nodeType);
                    foreach (var _item in locationIDs)
                    {
                        try
                        {
                            var selectedLocations = locationList.Find(x => x.Id == _item.Id);
                            var breadcrumbsobj = new BreadCrumModel
                            {
                                Name = selectedLocations.Name,
                                Id = selectedLocations.Id,
                                ParentId = selectedLocations.ParentId,
                                Type = selectedLocations.Type,
                                IsSelectable = selectedLocations.selectable,
                            };
                            valueList.Add(breadcrumbsobj);
                        }
                        catch (Exception) { }
                    }
                }
            }
            return valueList;
        }

        public void UpdateExternalLocationValues(LocationFilterAPI externalLocation, CIndexPath indexPath)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                var valueObj = new DataFieldDict
                {
                    Id = externalLocation.Id,
                    DisplayName = externalLocation.Name
                };
                var fieldValues = new AuditDatafieldValues(valueObj);
                RealmManager.Update(() => dataField.Value = fieldValues);
                IsFormModified = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// A non-null model becomes the field's checklist value, and null clears the value.
        /// </summary>
        public void UpdateCheckList(AuditCheckListModel model, CIndexPath indexPath)
        {
            try
            {
                var valueObje = new DataFieldChecklistDict();
                var dataField = GetDataField(indexPath);
                if (model != null)
                {
                    valueObje.Id = model.Id;
                    valueObje.DisplayName = model.Title;
                    valueObje.Sequence = model.Sequence;
                    var fieldValues = new AuditDatafieldValues(valueObje);
                    RealmManager.Update(() => dataField.Value = fieldValues);
                    IsFormModified = true;
                }
                else
                {
                    RealmManager.Update(() => dataField.Value = null);
                    IsFormModified = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes a picked date, or clears it when datePickerValue is null, stamps the cached
        /// detail record's mobile time and calls completion. Changing StartDate then rebuilds
        /// through SetupModel, which recomputes action due dates from the new start, and reapplies
        /// the saved collapse state. Completion also runs when anything throws.
        /// </summary>
        public void UpdateValuesForDateField(CIndexPath indexPath, string datePickerValue, Action completion)
        {
            try
            {
                var dataField = GetDataField(indexPath);
                if (dataField.Value == null)
                {
                    var values = new AuditDatafieldValues(datePickerValue);
                    RealmManager.Update(() => dataField.Value = values);
                    IsFormModified = true;
                }
                if (datePickerValue == null)
                {
                    RealmManager.Update(() => dataField.Value = null);
                }
                else
                {
                    RealmManager.Update(() => dataField.Value.ValueStr = datePickerValue);
                }

                IsFormModified = true;
                UpdateMobileDateTime();
                // Completion runs before the StartDate rebuild, not after it.
                completion();
                if (dataField.Name == DatafieldName.StartDate)
                {
                    SetupModel();
                    ApplyUserExpandCollapseSections();
                }
            }
            catch
            {
                completion();
            }
        }

        /// <summary>
        /// True when a short form for the action exists locally, either matched by
        /// Entity.Properties.InternalId against the action's detail id or found under the offline
        /// action-to-finding tag.
        /// </summary>
        public bool IsActionDownloaded(AuditSystemReferences action)
        {
            var offLineFindingsActions = RealmManager.GetObject<ActionShortFormResponse>(FindingsActionNetworkModel.GetOfflineActionToFindings(action.Detail.Id.ToString()));
            var sourceList = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            var model = sourceList.FirstOrDefault(o => o.Entity?.Properties?.InternalId == action?.Detail?.Id);
            if (model == null)
            {
                model = model = RealmManager.GetObject<ActionShortFormResponse>(FindingsActionNetworkModel.GetOfflineActionToFindings(action.Detail.Id.ToString()));
            }
            if (model == null) return false; else return true;
        }
        /// <summary>
        /// Stamps the cached detail record with the current time converted to UTC. Only detail
        /// findings and detail actions are touched, and a record missing from Realm is skipped by
        /// the catch.
        /// </summary>
        public void UpdateMobileDateTime()
        {
            try
            {
                if (this.FormType == FormTypes.DetailFindings)
                {
                    var findingResponse = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(this.DetailResponse.InternalId.GetValueOrDefault()));
                    RealmManager.Update(() =>
                    {
                        findingResponse.Entity.MobileUpdatedDateTime = StringExtensionClass.ConvertLocalTimeToUTCD(DateTime.Now);
                    });
                }
                else if (this.FormType == FormTypes.DetailActions)
                {
                    var actionResponse = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(this.DetailResponse.InternalId.GetValueOrDefault()));
                    RealmManager.Update(() =>
                    {
                        actionResponse.Entity.MobileUpdatedDateTime = StringExtensionClass.ConvertLocalTimeToUTCD(DateTime.Now);
                    });
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Writes a date string into the field without marking the form modified or calling back.
        /// ModifyFieldsAccordingToConfiguration uses it, so dates filled in by the configuration
        /// leave IsFormModified unchanged.
        /// </summary>
        public void UpdateValuesForDateField(DetailFieldsModel dataField, string datePickerValue)
        {
            try
            {
                if (dataField.Value == null)
                {
                    var values = new AuditDatafieldValues(datePickerValue);
                    RealmManager.Update(() => dataField.Value = values);
                }

                RealmManager.Update(() => dataField.Value.ValueStr = datePickerValue);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Flattens the location tree depth first, each parent before its children, and stamps each
        /// Level. Root A with child B, B with child C, and root D, starting at level 0, give A 0, B
        /// 1, C 2 and D 0. Each location visited also sets IsFormModified.
        /// </summary>
        public IList<LocationsDetailAPI> GetOrderedLocationList(List<LocationsDetailAPI> locationsList, int level)
        {
           
            System.Collections.Generic.List<LocationsDetailAPI> access = new System.Collections.Generic.List<LocationsDetailAPI>();
            foreach (var location in locationsList)
            {
                RealmManager.Update(() => location.Level = level);
                IsFormModified = true;
                access.Add(location);
                if (location.SubLocations.Count > 0)
                {
                    access.AddRange(GetOrderedLocationList(location.SubLocations.ToList(), level + 1));
                }
            }
            return access;                   
        }
        #endregion
    }

}
