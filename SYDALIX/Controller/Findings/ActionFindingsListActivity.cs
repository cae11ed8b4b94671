/*
 * Shows the actions or findings of one audit in a RecyclerView and opens a detail screen for the
 * item the user taps. The list comes from the static allActionFindingsViewModal, which must be set
 * before this activity starts. The title, content type, child content type and operation type come
 * from intent extras. Detail screens get their data through their own static ViewModel, set just
 * before StartActivity or StartActivityForResult. Returning from a result-started screen refreshes
 * the list. On back, the shared view model may be rebuilt with a new IsFrom value before the
 * activity finishes. OnCreate must call Initialize before AllFindingsList, because the latter
 * writes to Heading and ListRecycler.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.App;
using Android.Runtime;
using Android.Widget;
using AlteRix;
using System.Collections.Generic;
using SYDALIX.Views.ActionFindings;
using SYDALIX.Controller.ActionFindings;
using Android.Content.PM;
using SYDALIX.ReusableListAdapter;
using System.Linq;
using Java.Lang;

namespace SYDALIX.Controller.Findings
{
    [Activity(Label = "ActionFindingsListActivity",ScreenOrientation =ScreenOrientation.Portrait)]
    public class ActionFindingsListActivity : SYDALIX.Controller.BaseActivity.BaseActivity
    {
        /// <summary>
        /// Request codes passed to StartActivityForResult so OnActivityResult knows which detail
        /// screen returned; both cases only refresh the list.
        /// </summary>
        const int ComingBackFromActionsDetailsDisplayActivity = 1;
        const int ComingBackFromFindingsDetailsDisplayActivity = 2;
        protected RecyclerView ListRecycler;
        protected View HeaderBar, DefaultNew,BottomTab;
        TextView Heading;
        ImageButton AddButton;
        string TitleText;

        ListAdapter<AuditDetailActionFinding, ActionFindingsViewHolder> FindingsListAdapter;
        /// <summary>
        /// Static state shared with other screens: read to fill the list and build detail view
        /// models, and replaced by SetViewModel on back.
        /// </summary>
        public static AllActionFindingsViewModal allActionFindingsViewModal;
        public ActionFindingsViewModel ViewModel;
        /// <summary>
        /// contentType picks action or finding titles and detail screens; childContentType is
        /// passed on to the detail screen's view model and intent.
        /// </summary>
        public ActionFindingType contentType, childContentType;
        public ActionFindingsOpType opType;

        /// <summary>
        /// Any exception during setup is swallowed, leaving a partly built screen rather than
        /// closing it.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                SetContentView(Resource.Layout.ActionsFindingListActivity);
                Initialize();
                AllFindingsList();
            }
            catch(System.Exception)
            {

            }
            
        }

        /// <summary>
        /// Hides the default and bottom-tab views, wires the header back button and sets a vertical
        /// linear layout on the list.
        /// </summary>
        public void Initialize()
        {
            DefaultNew = this.FindViewById(Resource.Id.Default_New);
            DefaultNew.Visibility = ViewStates.Gone;
            HeaderBar = this.FindViewById(Resource.Id.HeaderBar);
            BottomTab = this.FindViewById(Resource.Id.BottomTabs);
            BottomTab.Visibility = ViewStates.Gone;

            var BackButton = (View)HeaderBar.FindViewById<ImageButton>(Resource.Id.back);
            BackButton.Click += BackButton_Click;
            Heading = HeaderBar.FindViewById<TextView>(Resource.Id.heading);
            AddButton = HeaderBar.FindViewById<ImageButton>(Resource.Id.add);
            AddButton.Visibility = opType == ActionFindingsOpType.Editable ? ViewStates.Visible : ViewStates.Invisible;
            ListRecycler = (RecyclerView)this.FindViewById(Resource.Id.listRecycler);
            LinearLayoutManager layoutMgr = new LinearLayoutManager(this);
            ListRecycler.SetLayoutManager(layoutMgr);
            BackButton.ContentDescription = "btnBack";

        }

        /// <summary>
        /// Opens a detail screen in Add mode for the audit's whole action or finding list, with
        /// question ID 0 and the audit's VersionItemId.
        /// </summary>
        public void OpenActivity()
        {
            if (this.contentType == AlteRix.ActionFindingType.Action)
            {
                PushToActionFindingsScreen(AlteRix.ActionFindingType.Action, allActionFindingsViewModal.GetAuditFindingsList(), AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Audit.Actions), AlteRix.SegementedType.Add, 0, allActionFindingsViewModal.GetAuditDetailResponse().VersionItemId);
            }
            else
            {
                PushToActionFindingsScreen(AlteRix.ActionFindingType.Finding, allActionFindingsViewModal.GetAuditFindingsList(), AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Audit.Findings), AlteRix.SegementedType.Add, 0, allActionFindingsViewModal.GetAuditDetailResponse().VersionItemId);
            }
        }

        public override void OnBackPressed()
        {
            CallBack();
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            CallBack();
        }

        /// <summary>
        /// When the shared model exists, the route depends on the screen it came from. From the
        /// update screen, an action list first rebuilds the model with IsFrom.ActionsList. From the
        /// add-findings screen, the activity just finishes. From any other screen, an action list
        /// rebuilds with IsFrom.FindingsList. Every path, including an exception, ends in Finish.
        /// </summary>
        private void CallBack()
        {
            try
            {
                if (allActionFindingsViewModal != null)
                {
                    if (allActionFindingsViewModal.IsFromScreen() == IsFrom.UpdateActionFindingScreen)
                    {
                        if (contentType == ActionFindingType.Action)
                        {
                            SetViewModel(IsFrom.ActionsList);
                        }
                        Finish();
                    }
                    else if (allActionFindingsViewModal.IsFromScreen() == IsFrom.AddFindingsScreen)
                    {
                        Finish();
                    }
                    else
                    {
                        if (contentType == ActionFindingType.Action)
                        {
                            SetViewModel(IsFrom.FindingsList);
                        }
                        Finish();
                    }
                }
                else
                {
                    Finish();
                }
            }
            catch (System.Exception)
            {
                 Finish();
                 
            }

        }

        /// <summary>
        /// Starts from the audit's Findings list, appends locally saved Action objects for the
        /// detail model's InternalId, and replaces the static model with one built from that list.
        /// A null DetailModel makes the int cast throw, and a null Findings list makes AddRange
        /// throw; CallBack catches either and still finishes.
        /// </summary>
        public void SetViewModel(IsFrom isFrom)
        {
            var actionFindingModel = allActionFindingsViewModal.GetAuditDetailResponse()?.Findings?.ToList();
            var savedObjects = ActionFindingUploadManager.GetSavedObjects(ActionFindingType.Action, (int)allActionFindingsViewModal.DetailModel?.InternalId);
            if (savedObjects != null)
            {
                actionFindingModel.AddRange(savedObjects);
            }

            allActionFindingsViewModal = new AllActionFindingsViewModal(actionFindingModel, allActionFindingsViewModal.GetAuditDetailResponse(), isFrom);
        }
        public void AllFindingsList()
        {
            try
            {

                this.Intent.GetStringExtra("ViewModel");
                TitleText = this.Intent.GetStringExtra("Title");
                // Intent ints map to two enum values only: any ContentType other than Action,
                // including the missing-extra default 0, means Finding. Any OpType other than
                // ViewOnly means Editable.
                contentType = this.Intent.GetIntExtra("ContentType", 0) == (int)ActionFindingType.Action ? ActionFindingType.Action : ActionFindingType.Finding;
                childContentType = this.Intent.GetIntExtra("ChildContentType", 0) == (int)ActionFindingType.Action ? ActionFindingType.Action : ActionFindingType.Finding;
                opType = this.Intent.GetIntExtra("OpType", 0) == (int)ActionFindingsOpType.ViewOnly ? ActionFindingsOpType.ViewOnly : ActionFindingsOpType.Editable;

                Heading.Text = TitleText;

                // The bind callback ignores its item argument and asks the shared model for a cell
                // view model at holder.AdapterPosition. SelectedFindings handles taps.
                FindingsListAdapter = new ListAdapter<AuditDetailActionFinding, ActionFindingsViewHolder>(allActionFindingsViewModal?.AuditActionFindings,
                                 (ActionFinding, holder) =>
                                 {
                                     holder.SetFindings(allActionFindingsViewModal?.AllActionfindingsCellViewModal(holder.AdapterPosition));
                                 }, SYDALIX.Resource.Layout.actionfindingList, SelectedFindings);

                ListRecycler.SetAdapter(FindingsListAdapter);


            }
            catch (System.Exception)
            {

            }

        }

        /// <summary>
        /// Both operation types open the tapped position in Edit segment mode; opType only decides
        /// whether View or Edit access is passed on.
        /// </summary>
        public void SelectedFindings(AuditDetailActionFinding arg1, ListAdapterClickEventArgs arg2)
        {
            var title = contentType == ActionFindingType.Action ? AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Audit.Actions)
                                                                : AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Audit.Findings);

            switch (opType)
            {
                case ActionFindingsOpType.ViewOnly:
                    PushToActionFindingsEditScreen(contentType, title, allActionFindingsViewModal.GetAuditFindingsList(), false, AlteRix.SegementedType.Edit, arg2.Position, AlteRix.AccessType.View);
                    break;
                case ActionFindingsOpType.Editable:
                    PushToActionFindingsEditScreen(contentType, title, allActionFindingsViewModal.GetAuditFindingsList(), false, AlteRix.SegementedType.Edit, arg2.Position, AlteRix.AccessType.Edit);
                    break;
            }

        }



        #region AttachedToFindings

        /// <summary>
        /// Returns (true, InternalId) only for an action in Edit mode whose index is in range,
        /// whose InternalId is nonzero and whose DataFields count is zero or less. A null
        /// DataFields makes the lifted comparison false, so it returns (false, 0).
        /// </summary>
        Tuple<bool, int> IsActionAttachedToFindings(ActionFindingType type, IList<AuditDetailActionFinding> actionFindingModel, SegementedType segmentType, int selectedIndex)
        {
            if (type == ActionFindingType.Action && segmentType == SegementedType.Edit)
            {
                if (actionFindingModel != null && actionFindingModel.Count > selectedIndex)
                {
                    var action = actionFindingModel[selectedIndex];
                    if (action.InternalId != 0 && action.DataFields?.Count <= 0)
                    {
                        return new Tuple<bool, int>(true, action?.InternalId ?? 0);
                    }
                }
            }
            return new Tuple<bool, int>(false, 0);
        }

        /// <summary>
        /// Always builds a View-access model keyed by Identifier and childContentType, whatever
        /// accessType is passed in. Because it uses StartActivity, no result comes back and the
        /// list is not refreshed on return.
        /// </summary>
        void DisplayActionsAttachedToFindings(int Identifier, ActionFindingType type, string title, IList<AuditDetailActionFinding> actionFindingModel, bool isDefault, SegementedType segmentType, int selectedIndex, AccessType accessType)
        {
            var viewModel = new ActionFindingsViewModel(Identifier, childContentType, segmentType, allActionFindingsViewModal.GetAuditDetailResponse(), actionFindingModel, 0, selectedIndex, AccessType.View);
            viewModel.SetDrafActionFinding(0);
            Intent intent = new Intent(this, typeof(ActionsDetailsDisplay));
            intent.PutExtra("ContentType", (int)ActionFindingType.Action);
            intent.PutExtra("Identifier", Identifier);
            intent.PutExtra("ChildContentType", (int)childContentType);
            intent.PutExtra("Title", TitleText);
            intent.PutExtra("OpType", (int)opType);
            intent.PutExtra("RecordTypeVisible", false);
            ActionsDetailsDisplay.ViewModel = viewModel;
            StartActivity(intent);
        }

        #endregion

        void PushToActionFindingScreen(ActionFindingType type, string title, IList<AuditDetailActionFinding> actionFindingModel, bool isDefault, SegementedType segmentType, int selectedIndex, AccessType accessType)
        {
            
            // An item with InternalId 0 opens with Edit access and any other item with View
            // access. An out-of-range selectedIndex throws here.
            var viewModel = new ActionFindingsViewModel(type, segmentType, allActionFindingsViewModal.GetAuditDetailResponse(), actionFindingModel, 0, selectedIndex,
                                                        actionFindingModel[selectedIndex].InternalId == 0 ? AccessType.Edit : AccessType.View);
            viewModel.SetDrafActionFinding(0);


            if (type == ActionFindingType.Action)
            {
                Intent intent = new Intent(this, typeof(ActionsDetailsDisplay));
                intent.PutExtra("ContentType", (int)type);
                intent.PutExtra("ChildContentType", (int)childContentType);
                intent.PutExtra("Title", TitleText);
                intent.PutExtra("OpType", (int)opType);
                intent.PutExtra("RecordTypeVisible", false);
                ActionsDetailsDisplay.ViewModel = viewModel;
                // The detail screen starts only when SetDrafActionFinding(0) produced a draft;
                // otherwise the tap does nothing.
                if (viewModel.DrafActionFinding != null)
                    StartActivityForResult(intent, ComingBackFromActionsDetailsDisplayActivity);
            }
            else
            {
                Intent intent = new Intent(this, typeof(FindingsDetailsDisplay));
                intent.PutExtra("ContentType", (int)type);
                intent.PutExtra("ChildContentType", (int)childContentType);
                intent.PutExtra("Title", TitleText);
                intent.PutExtra("OpType", (int)opType);
                intent.PutExtra("RecordTypeVisible", false);
                FindingsDetailsDisplay.ViewModel = viewModel;
                if (viewModel.DrafActionFinding != null)
                    StartActivityForResult(intent, ComingBackFromFindingsDetailsDisplayActivity);
            }
        }

        /// <summary>
        /// Both request codes just redraw the adapter; resultCode and data are not read.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {

                switch (requestCode)
                {
                    case ComingBackFromActionsDetailsDisplayActivity:
                        FindingsListAdapter.NotifyDataSetChanged();
                        break;
                    case ComingBackFromFindingsDetailsDisplayActivity:
                        FindingsListAdapter.NotifyDataSetChanged();
                        break;
                }

            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Actions attached to findings, as IsActionAttachedToFindings decides, open the view-only
        /// attached display; every other item goes to the regular detail screen.
        /// </summary>
        void PushToActionFindingsEditScreen(ActionFindingType type, string title, IList<AuditDetailActionFinding> actionFindingModel, bool isDefault, SegementedType segmentType, int selectedIndex, AccessType accessType)
        {
            var isAttachedToFindings = IsActionAttachedToFindings(type, actionFindingModel, segmentType, selectedIndex);
            if (isAttachedToFindings.Item1 && isAttachedToFindings.Item2 > 0)
            {
                DisplayActionsAttachedToFindings(isAttachedToFindings.Item2, type, title, actionFindingModel, isDefault, segmentType, selectedIndex, accessType);
            }
            else
            {
                PushToActionFindingScreen(type, title, actionFindingModel, isDefault, segmentType, selectedIndex, accessType);
            }
        }

        void PushToActionFindingsScreen(ActionFindingType type, IList<AuditDetailActionFinding> actionFindingModel, string title, SegementedType segmentType, int questionID, int VersionItemId, AuditDefaultFinding defaultFinding = null)
        {

            // The model is built with selected index 0 and View access. The intent always marks
            // the operation as Editable, and RecordTypeVisible is true only when a defaultFinding
            // is passed.
            var viewModel = new ActionFindingsViewModel(type, segmentType, allActionFindingsViewModal.GetAuditDetailResponse(), actionFindingModel, 0, 0, AccessType.View);
            viewModel.SetDrafActionFinding(0);

            if (type == ActionFindingType.Action)
            {
                ActionsDetailsDisplay.ViewModel = null;
                ActionsDetailsDisplay.ViewModel = viewModel;
                try
                {
                    Intent intent = new Intent(this, typeof(ActionsDetailsDisplay));
                    intent.PutExtra("Title", title);
                    ActionFindingType actionFindingType = type == ActionFindingType.Action ? ActionFindingType.Action : ActionFindingType.Finding;
                    intent.PutExtra("ContentType", (int)actionFindingType);
                    intent.PutExtra("ChildContentType", (int)actionFindingType);
                    intent.PutExtra("VersionItemId", VersionItemId);
                    intent.PutExtra("OpType", (int)ActionFindingsOpType.Editable);
                    intent.PutExtra("RecordTypeVisible", defaultFinding != null);

                    if (viewModel.DrafActionFinding != null)
                    {
                        // This activity finishes right after starting the detail screen, so no
                        // result returns here and back from the detail screen does not land on
                        // this list.
                        StartActivity(intent);
                        this.Finish();
                    }

                }
                catch (System.Exception)
                {

                }
            }
            else
            {
                FindingsDetailsDisplay.ViewModel = null;
                FindingsDetailsDisplay.ViewModel = viewModel;
                try
                {
                    Intent intent = new Intent(this, typeof(FindingsDetailsDisplay));
                    intent.PutExtra("Title", title);
                    ActionFindingType actionFindingType = type == ActionFindingType.Action ? ActionFindingType.Action : ActionFindingType.Finding;
                    intent.PutExtra("ContentType", (int)actionFindingType);
                    intent.PutExtra("ChildContentType", (int)actionFindingType);
                    intent.PutExtra("VersionItemId", VersionItemId);

                    intent.PutExtra("OpType", (int)ActionFindingsOpType.Editable);
                    intent.PutExtra("RecordTypeVisible", defaultFinding != null);

                    // As in the action branch, nothing starts and the activity stays open when no
                    // draft was produced.
                    if (viewModel.DrafActionFinding != null)
                    {
                        StartActivity(intent);
                        this.Finish();
                    }
                }
                catch (System.Exception)
                {

                }
            }
        }
    }
}
