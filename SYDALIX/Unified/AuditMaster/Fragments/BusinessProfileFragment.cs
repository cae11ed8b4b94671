/*
 * Shows one section of a unified audit, picked by the "id" and "pos" arguments, as a RecyclerView
 * of data fields, and routes taps on those rows to edit, delete, download, attachment and
 * radio-option handling. OnCreate reads the arguments; OnCreateView inflates the layout, wires the
 * list and go-to-top button, then GetData loads the sections and builds the view models and row
 * adapter. Editing a certification, consolidated or outsourcing field opens a bottom sheet backed
 * by an AttachmentSelectionViewModel. Picking a file goes through CertificateSelectBottomSheet,
 * sometimes through the CameraEdit image editor, and back into that sheet, and Applyattachment
 * submits the values and redraws the row. Fields such as EditDeleteItemPos, updateDataPosition,
 * AttchmentPos and SelectPop carry state between these callbacks, so the click handler sets them
 * before any dialog opens.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using SYDALIX.Controller.Incident;
using SYDALIX.ReusableListAdapter;
using SYDALIX.UnifiedAudit;
using SYDALIX.UnifiedAudit.AuditMaster;
using SYDALIX.UnifiedAudit.AuditMaster.ViewHolders;
using AlteRix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Util;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System.Net.Http;
using SYDALIX.Controller.BaseActivity;
using Android.Views.InputMethods;
using static SYDALIX.UnifiedAudit.AuditMaster.CertificateSelectBottomSheet;
using SYDALIX.UnifiedAudit.AuditListing;

namespace SYDALIX.Unified.AuditMaster.Fragments
{
    using AuditMasterActivity = SYDALIX.Unified.AuditMasterActivity.AuditMasterActivity;

    public class BusinessProfileFragment : AndroidX.Fragment.App.Fragment, IOnAttachmentClick, EventImageActionListener
    {
        /// <summary>
        /// Audit identifier from the "id" argument; it is handed to every view model built here.
        /// </summary>
        string id;
        /// <summary>
        /// Index into the loaded section list that picks which section this fragment shows; it
        /// comes from the "pos" argument and defaults to 0.
        /// </summary>
        int position;
        private List<UnifiedAuditSections> unifiedAuditSectionsList;
        UnifiedAuditModel unifiedAuditModel;
        List<AuditDatafield> auditDatafields;
        AndroidX.RecyclerView.Widget.RecyclerView recyclerView;
        ProgressBar progressBar;
        private AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager recyclerviewManager;
        View view;
        ListAdapter<AuditDatafield, BusinessProfileViewHolder> adapter;
        BusinessProfileViewModel businessProfileViewModel;
        /// <summary>
        /// Static because the nested scroll listener reaches it only through the static GoToTopOff
        /// and GoToTopOn.
        /// </summary>
        static ImageView goToTopIv;
        protected BottomSheetFragment<Fields, BusinessProfileBottomSheetViewHolder> DialogFragment;
        AuditInformationViewModel auditInformationViewModel;
        BottomSheetFragment<Fields, AttachmentBottomSheetViewHolder> AttachmentDialogFragment;
        UpdateMobileDateTime updateMobileDateTime;
        public Fields AttachmentDataItem { get; private set; }
        AttachmentSelectionViewModel attachmentSelectionViewModel;
        /// <summary>
        /// Row redrawn by UpdateListData after Applyattachment succeeds; set on the edit, delete
        /// and text taps in SelectedItem.
        /// </summary>
        int updateDataPosition;
        /// <summary>
        /// Row of the last edit or delete tap; the delete confirmation and AddButtonClick read it
        /// later, after the click handler has returned.
        /// </summary>
        int EditDeleteItemPos;
        /// <summary>
        /// Position inside that row's attachments, passed to DeleteAttachmentDetails when a delete
        /// is confirmed.
        /// </summary>
        int EditDeleteItemSubPos;
        /// <summary>
        /// Index in the attachment sheet's list that receives the next picked file; set by
        /// setAttachment and read by SetAttachment.
        /// </summary>
        int AttchmentPos;
        /// <summary>
        /// Set to true on the certificate-edit paths and back to false on add, cancel and apply.
        /// </summary>
        bool isattachmentloaded;
        /// <summary>
        /// Receives the file name and URL of a tapped certificate; the owner must assign it before
        /// such a tap, since Invoke on a null delegate throws.
        /// </summary>
        public Action<String, String> action;
        CShowProgress cShowProgress;
        private AttachmentType actionIdentifier;
        private CertificateSelectBottomSheet certificateSelectBottomSheet;
        /// <summary>
        /// File returned by the picker, held here while CameraEdit runs, until SetAttachment writes
        /// it into the sheet's field.
        /// </summary>
        AuditDetailAttachments attachmentFileData;
        /// <summary>
        /// True while CertificateSelectBottomSheet is open, so OnAttachmentClick ignores further
        /// taps; cancel, pick and the error alert's OK clear it.
        /// </summary>
        bool SelectPop = false;
        protected int lastFirstVisibleItem;
        UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;
        private List<UnifiedAuditSections> unifiedAuditSections = new List<UnifiedAuditSections>();

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Arguments must have been set, as newInstance does, or this throws on a null bundle.
            id = Arguments.GetString("id");
            position = Arguments.GetInt("pos", 0);
            cShowProgress = CShowProgress.getInstance();
        }

        /// <summary>
        /// Loads the audit's sections and builds both view models around the section at pos. With
        /// three sections, pos 2 selects the third; a pos at or past the count throws
        /// ArgumentOutOfRangeException before the adapter exists.
        /// </summary>
        private void GetData(string id, int pos)
        {
            progressBar.Visibility = ViewStates.Visible;
            uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
            uniFiedAuditCreateViewModel.GetObjectFromRealm(id);
            unifiedAuditSectionsList = uniFiedAuditCreateViewModel.GetSectionList().ToList();
            // A single UpdateMobileDateTime is shared by both view models and by every
            // AttachmentSelectionViewModel created later.
            updateMobileDateTime = new UpdateMobileDateTime(id);
            businessProfileViewModel = new BusinessProfileViewModel(updateMobileDateTime, unifiedAuditSectionsList[pos]);
            auditInformationViewModel = new AuditInformationViewModel(unifiedAuditSectionsList[pos], updateMobileDateTime);
            SetDataFields();
        }

        private void SetDataFields()
        {
            SetAdapter();
        }

        private void SetAdapter()
        {
            try
            {
                // The null-conditional chain gives a null list if the section, its CustomSections
                // or DataFields is missing. The binder passes the whole view model to each holder
                // rather than the row item, and every row tap goes to SelectedItem.
                adapter = new ListAdapter<AuditDatafield, BusinessProfileViewHolder>(businessProfileViewModel?.CustomSections?.DataFields?.ToList(),
                (item, holder) =>
                {
                    holder.SetContext(Activity);
                    holder.SetData(businessProfileViewModel);
                },
                Resource.Layout.listitem_customsection,
                (item, arg2) => { SelectedItem(item, arg2); }, false
                );
            recyclerView.SetAdapter(adapter);
                // The progress bar shown in GetData is hidden only after the adapter is attached.
                progressBar.Visibility = ViewStates.Gone;
                recyclerView.Visibility = ViewStates.Visible;
            }
            catch (Exception ex) { }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_customsection, container, false);
            // Initialize must run before GetData, because GetData uses progressBar and SetAdapter
            // uses recyclerView.
            Initialize();
            GetData(id, position);
            return view;
        }

        public void Initialize()
        {
            recyclerView = (AndroidX.RecyclerView.Widget.RecyclerView)view.FindViewById(Resource.Id.recyclerView);
            recyclerviewManager = new LinearLayoutManager(this.Context);
            recyclerView.SetLayoutManager(recyclerviewManager);
            progressBar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
            // The listener keeps the go-to-top icon in step with the scroll position; it needs the
            // same LinearLayoutManager the list uses.
            var onScrollListener = new XamarinRecyclerViewOnScrollListener((LinearLayoutManager)recyclerviewManager);
            recyclerView.AddOnScrollListener(onScrollListener);
            progressBar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
            goToTopIv = view.FindViewById<ImageView>(Resource.Id.goToTopIV);
            goToTopIv.Click += GoToTopClick;
        }
        void GoToTopClick(object sender, EventArgs e)
        {
            recyclerView.SmoothScrollToPosition(0);
            // Hides the icon at once; the scroll listener hides it again once item 0 is fully
            // visible.
            GoToTopOff();
        }

        /// <summary>
        /// Builds a new fragment whose bundle keys are the ones OnCreate reads; the instance this
        /// is called on is not changed.
        /// </summary>
        public BusinessProfileFragment newInstance(string id, int position, bool isCertificateRejected)
        {
            BusinessProfileFragment fragment = new BusinessProfileFragment();
            Bundle bundle = new Bundle();
            bundle.PutString("id", id);
            bundle.PutInt("pos", position);
            bundle.PutBoolean("isCertificateRejected", isCertificateRejected);
            fragment.Arguments = bundle;
            return fragment;
        }

        private void DowunloadDocument(String CertificateFileName, String url)
        {
            action.Invoke(CertificateFileName, url);
        }

        /// <summary>
        /// attachmentSelectionViewModel must already hold the tapped row, as SelectedItem creates
        /// it just before this call. Its CertifcateView type makes ShowAttachmentDialog use the
        /// edit-certificate title.
        /// </summary>
        private void EditCertificate()
        {
            isattachmentloaded = true;
            actionIdentifier = AttachmentType.CertifcateView;
            attachmentSelectionViewModel.Type = AttachmentType.CertifcateView;
            AddButtonClick(EditDeleteItemPos);
        }

        /// <summary>
        /// Follows the same steps as EditCertificate for the company edit tap.
        /// </summary>
        private void EditCompanyCertificate()
        {
            isattachmentloaded = true;
            actionIdentifier = AttachmentType.CertifcateView;
            attachmentSelectionViewModel.Type = AttachmentType.CertifcateView;
            AddButtonClick(EditDeleteItemPos);
        }

        /// <summary>
        /// Nothing is deleted unless the user confirms. The field is looked up again by
        /// EditDeleteItemPos when they confirm, and the callback redraws only that row.
        /// </summary>
        private void DeleteCertificate(View view)
        {
            UIStyles uIStyles = new UIStyles();
            CommonFunctionality.alertDialogShow((AuditMasterActivity)Context, DisplayStrings.Common.Confirm.Localised(),
uIStyles.AddLangStringsMessage("MobileApp:Delete:Confirm"),
() => {
    businessProfileViewModel.DeleteAttachmentDetails(EditDeleteItemSubPos,
        businessProfileViewModel?.CustomSections?.DataFields?.ToList().ElementAt(EditDeleteItemPos),
        () => { adapter.NotifyItemChanged(EditDeleteItemPos); });
},
null,
true,
null,
null
);
        }

        /// <summary>
        /// Same confirmation and delete flow as DeleteCertificate, used for the company delete tap.
        /// </summary>
        private void DeleteCompanyCertificate(View view)
        {
            UIStyles uIStyles = new UIStyles();
            CommonFunctionality.alertDialogShow((AuditMasterActivity)Context, DisplayStrings.Common.Confirm.Localised(),
uIStyles.AddLangStringsMessage("MobileApp:Delete:Confirm"),
() => {
    businessProfileViewModel.DeleteAttachmentDetails(EditDeleteItemSubPos,
        businessProfileViewModel?.CustomSections?.DataFields?.ToList().ElementAt(EditDeleteItemPos),
        () => { adapter.NotifyItemChanged(EditDeleteItemPos); });
},
null,
true,
null,
null
);
        }

        /// <summary>
        /// Chooses a branch by the tapped view and sender. An ImageView with a string sender means
        /// edit or delete, an exact LinearLayout means download, any TextView means an attachment
        /// action, and anything else is a radio choice. The `is` checks also match subclasses, so a
        /// Button, which derives from TextView on Android, takes the TextView branch; the
        /// LinearLayout test compares exact types.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            if (arg2.View is ImageView && arg2.Sender is string)
            {
                updateDataPosition = arg2.Position;
                EditDeleteItemPos = arg2.Position;
                EditDeleteItemSubPos = arg2.SubPosition;
                if (arg2.Sender.Equals("edit"))
                {
                    actionIdentifier = AttachmentType.CertifcateView;
                    // The adapter's own list element for the tapped row seeds the attachment view
                    // model, at the sub-position given by the tap.
                    attachmentSelectionViewModel = new AttachmentSelectionViewModel(arg2.SubPosition, actionIdentifier, adapter._list[EditDeleteItemPos], id, updateMobileDateTime);
                    EditCertificate();
                }
                else if (arg2.Sender.Equals("delete"))
                {
                    actionIdentifier = AttachmentType.DeleteCertifcateView;
                    attachmentSelectionViewModel = new AttachmentSelectionViewModel(arg2.SubPosition, actionIdentifier, adapter._list[EditDeleteItemPos], id, updateMobileDateTime);
                    DeleteCertificate(arg2.View);
                }
                else if (arg2.Sender.Equals("companyEdit"))
                {
                    actionIdentifier = AttachmentType.CertifcateView;
                    attachmentSelectionViewModel = new AttachmentSelectionViewModel(arg2.SubPosition, actionIdentifier, adapter._list[EditDeleteItemPos], id, updateMobileDateTime);
                    EditCompanyCertificate();
                }
                else if (arg2.Sender.Equals("companyDelete"))
                {
                    actionIdentifier = AttachmentType.DeleteCertifcateView;
                    attachmentSelectionViewModel = new AttachmentSelectionViewModel(arg2.SubPosition, actionIdentifier, adapter._list[EditDeleteItemPos], id, updateMobileDateTime);
                    DeleteCompanyCertificate(arg2.View);
                }
            }
            else if (arg2.View != null && arg2.View.GetType() == typeof(LinearLayout))
            {
                // Sender must be a CertificateOptions here, or the cast throws
                // InvalidCastException.
                var value = (CertificateOptions)arg2.Sender;
                DowunloadDocument(value.CertificateFileName, value.Url);
            }
            else if (arg2.View is TextView)
            {
                var item = businessProfileViewModel.GetAuditDatafield(arg2.Position);
                updateDataPosition = arg2.Position;
                int pos = 0;
                // When the tap carries its own action, that action and its position are used;
                // otherwise it is treated as Add at position 0.
                if (arg2.action != null && arg2.action.action != null)
                {
                    actionIdentifier = arg2.action.action.Value;
                    pos = arg2.action.Position;
                }
                else
                {
                    actionIdentifier = AttachmentType.Add;
                }
                attachmentSelectionViewModel = new AttachmentSelectionViewModel(pos, actionIdentifier, item, id, updateMobileDateTime);
                attachmentSelectionViewModel.SelectedIndex = pos;
                if (actionIdentifier == AttachmentType.Delete)
                {
                    // Delete needs no dialog: the row in the adapter list is replaced by the field
                    // that removeData returns, then only that row is redrawn.
                    adapter._list[arg2.Position] = attachmentSelectionViewModel.removeData(pos);
                    adapter.NotifyItemChanged(arg2.Position);
                }
                else if (actionIdentifier == AttachmentType.CertifcateView)
                {
                    isattachmentloaded = true;
                    AddButtonClick(arg2.Position);
                }
                else
                {
                    isattachmentloaded = false;
                    AddButtonClick(arg2.Position);
                }
            }
            else
            {
                // Radio choice: the inner click position picks the option. A tap on the second
                // option of row 4 sends UpdateRadioButtonValue(4, Options[1].Id), and the whole
                // list is refreshed.
                var item = sender as AuditDatafield;
                if (item != null)
                {
                    businessProfileViewModel.UpdateRadioButtonValue(arg2.Position, item.Options[arg2.ListAdapterClickEventArg.Position].Id,
                    () =>
                    {
                        adapter.NotifyDataSetChanged();
                    });
                }
            }
        }


        public void Cancle(int pos, AuditDetailAttachments attachmentFileData)
        {
            // Cleared so that OnAttachmentClick can open the picker again.
            SelectPop = false;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Removing first and then adding makes this fragment the editor's listener, so
            // Edited_img_to_save calls return here.
            CameraEdit.removeListener();
            CameraEdit.addListener(this);
        }

        /// <summary>
        /// Closes the picker on the UI thread, writes the file into the sheet field at AttchmentPos
        /// inside a RealmManager.Update write, passes it to the attachment view model, then redraws
        /// that item and re-checks the Done button.
        /// </summary>
        private void SetAttachment()
        {
            if (attachmentFileData == null)
            {
                SelectPop = false;
            }
            if (certificateSelectBottomSheet != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    certificateSelectBottomSheet.Dismiss();
                });
                SelectPop = false;
            }
            // Same list element the sheet shows, so the change made in the write below appears in
            // the sheet.
            var item = AttachmentDialogFragment.Adapter._list[AttchmentPos];
            RealmManager.Update(() =>
             {
                 item.IsAnswered = true;
                 item.Attachment = attachmentFileData;
             });
            AttachmentDialogFragment.Adapter._list[AttchmentPos] = item;
            try
            {
                attachmentSelectionViewModel.addattachment(attachmentFileData);
            }
            catch (Exception e) { }
            AttachmentDialogFragment.Adapter.NotifyItemChanged(AttchmentPos);
            setAdaptorDoneButton();
        }

        public void setAttachment(int pos, AuditDetailAttachments attachmentFileData)
        {
            SelectPop = false;
            AttchmentPos = pos;
            this.attachmentFileData = attachmentFileData;
            // Any file not from "FileManager" goes through CameraEdit first, and SetAttachment
            // runs later from Edited_img_to_save. Files from "FileManager" are attached at once.
            if (!attachmentFileData.FileFrom.Equals("FileManager"))
            {
                Intent intent = new Intent(Activity, typeof(CameraEdit));
                intent.PutExtra("imagePath", attachmentFileData.FilePath);
                // NewImage is false, so when CameraEdit returns, Edited_img_to_save takes its
                // non-new-image branch, which finishes the attachment.
                intent.PutExtra("NewImage", false);
                intent.PutExtra("CamaraPicked", false);
                StartActivity(intent);
            }
            else
            {
                SetAttachment();
            }
        }

        public void Edited_img_to_save(Stream stream, Intent intent, CameraEdit cameraEdit)
        {
            // The NewImage extra selects the branch: true builds an image entry from the edited
            // bytes but does not attach it, false overwrites attachmentFileData and attaches it.
            bool isEditNewImage = intent.GetBooleanExtra("NewImage", false);
            if (isEditNewImage)
            {
                if (stream != null)
                {
                    byte[] data = Displayeditedimg(Android.Graphics.BitmapFactory.DecodeStream(stream), intent.GetIntExtra("Position", 0), isEditNewImage);
                    GalleryViewModel.GetImageListFromByteArray(data, false).First().Url = intent.GetStringExtra("imagePath");
                }
            }
            else if(stream != null)
            {
                var position = intent.GetIntExtra("Position", 0);
                var pos = new CIndexPath(intent.GetIntExtra("groupPosition", 0), intent.GetIntExtra("childPosition", 0));
                var data = Displayeditedimg(Android.Graphics.BitmapFactory.DecodeStream(stream), position, false);
                AuditDetailAttachments auditDetailAttachments = GalleryViewModel.GetImageListFromByteArray(data, false).First();
                auditDetailAttachments.Url = intent.GetStringExtra("imagePath");
                // The held file takes the edited JPEG bytes, and both its Url and FilePath become
                // the editor's imagePath.
                attachmentFileData.FileData = data;
                attachmentFileData.Url = auditDetailAttachments.Url;
                attachmentFileData.FilePath = auditDetailAttachments.Url;
                SetAttachment();
            }
            // The editor is closed in every case, including when stream is null and nothing was
            // saved.
            cameraEdit.PopView();
        }

        /// <summary>
        /// Re-encodes the bitmap as JPEG at quality 100 whatever the source format was, and returns
        /// the bytes; the other parameters do not affect the result.
        /// </summary>
        public byte[] Displayeditedimg(Android.Graphics.Bitmap bitmap, int position, bool isEditNewImage, bool isVideo = false)
        {
            MemoryStream targetStream = new MemoryStream();
            bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, targetStream);
            return targetStream.ToArray();
        }

        /// <summary>
        /// Opens the dialog that matches the field's FieldType string; field types or outsourcing
        /// names not listed here do nothing. attachmentSelectionViewModel must already be set for
        /// this row.
        /// </summary>
        private void AddButtonClick(int pos)
        {
            var businessItem = businessProfileViewModel.GetAuditDatafield(pos);

            switch (businessItem.FieldType)
            {
                case "Certification":
                    {
                        // The sheet opens only if the first listed field has options; otherwise an
                        // error alert is shown. getList().First() throws on an empty list.
                        if (attachmentSelectionViewModel.getList().First().Options != null && attachmentSelectionViewModel.getList().First().Options.Count > 0)
                        {
                            var form = businessItem.CertificationForm;
                            ShowAttachmentDialog(form.Title, attachmentSelectionViewModel.getList(), form.Actions);
                            return;
                        }
                        else
                        {
                            CommonFunctionality.alertDialogWithOkButtonShow((AuditMasterActivity)Context, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.NoCertification.Localised(), () =>
                            {
                            });
                        }
                    }
                    break;
                case "Consolidated":
                    var consolidatedItems = businessItem.ConsolidatedForm;
                    var consolidatedFields = new List<Field>();
                    consolidatedFields.Add(consolidatedItems.Field);
                    // Consolidated fields use ShowFormDialog, whose button labels come from the
                    // field's Options instead of form Actions.
                    ShowFormDialog(consolidatedItems.Field.DisplayName, attachmentSelectionViewModel.getList(), businessItem.Options);
                    break;
                case "OutsourceServices":
                    // Only these two FieldName values open a sheet; any other outsourcing name
                    // leaves the tap with no effect.
                    switch (businessItem.FieldName)
                    {
                        case "OutsourceTransportationServices":
                            var outsourcetransportto = businessItem.TransportationForm;
                            ShowAttachmentDialog(outsourcetransportto.Title, attachmentSelectionViewModel.getList(), outsourcetransportto.Actions);
                            break;
                        case "OutsourceManufacturingServices":
                            var outsourceServiceto = businessItem.ManufacturingForm;
                            ShowAttachmentDialog(outsourceServiceto.Title, attachmentSelectionViewModel.getList(), outsourceServiceto.Actions);
                            break;
                    }
                    break;

            }
        }

        /// <summary>
        /// Enables Apply first, then disables it at the first mandatory field not yet answered.
        /// With three fields where only the second is mandatory and unanswered, Apply ends up
        /// disabled.
        /// </summary>
        public void setAdaptorDoneButton()
        {
            try
            {
                AttachmentDialogFragment.EnableApply(true, "");
                foreach (var field in AttachmentDialogFragment.Adapter._list.ToList())
                {
                    if (field.Mandatory && !field.IsAnswered)
                    {
                        AttachmentDialogFragment.EnableApply(false, "");
                        break;
                    }
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Builds and shows a new attachment sheet on every call. The actions list needs at least
        /// two entries, since indexes 1 and 0 supply the two button labels, or it throws.
        /// </summary>
        void ShowAttachmentDialog(string title, IList<Fields> fields, IList<Actions> actions)
        {
            var list = fields.ToList();
            var actionList = actions.ToList();
            if (attachmentSelectionViewModel.Type == AttachmentType.CertifcateView)
            {
                title = DisplayStrings.Attachments.EditCertificate.Localised();
            }
            else if (attachmentSelectionViewModel.Type == AttachmentType.Add)
            {
                // In Add mode, each "Attachment" field's stored file is cleared inside a Realm
                // write before the sheet is built, so the sheet opens with no file shown.
                foreach (var item in list)
                {
                    if (item.FieldType == "Attachment")
                    {
                        RealmManager.Update(() =>
                        {
                            item.Attachment = null;
                        });
                    }
                }
            }
            AttachmentDialogFragment = new BottomSheetFragment<Fields, AttachmentBottomSheetViewHolder>(list, Resource.Layout.dialog_businessprofile_attachments, title, actionList[1].DisplayName, actionList[0].DisplayName, 1, true);
            // Apply submits through Applyattachment, and cancel resets isattachmentloaded through
            // cancelAction.
            AttachmentDialogFragment.ApplyChanges += Applyattachment;
            AttachmentDialogFragment.cancelChanges += cancelAction;
            AttachmentDialogFragment.removeIremDecoration();
            AttachmentDialogFragment.Adapter = new ListAdapter<Fields, AttachmentBottomSheetViewHolder>(
            list,
            (item, holder) =>
            {
                holder.SetContext(Activity);
                // Each holder gets this fragment as the attachment click listener, and
                // setAdaptorDoneButton to re-check Apply after edits.
                holder.setData(item, auditInformationViewModel, this, attachmentSelectionViewModel, setAdaptorDoneButton);
            },
            Resource.Layout.dialogitem_certifcate_attachment,
           SelectedBottomSheetItem
            );
            AttachmentDialogFragment.Show(FragmentManager, AttachmentDialogFragment.Tag);
        }

        void cancelAction()
        {
            isattachmentloaded = false;
        }

        /// <summary>
        /// Same sheet as ShowAttachmentDialog, but the labels come from AuditOptions.DisplayValue
        /// at indexes 1 and 0, so at least two options are required. Only ApplyChanges is
        /// subscribed, and holders get no context.
        /// </summary>
        void ShowFormDialog(string title, IList<Fields> fields, IList<AuditOptions> actions)
        {
            if (attachmentSelectionViewModel.Type == AttachmentType.CertifcateView)
            {
                title = DisplayStrings.Attachments.EditCertificate.Localised();
            }
            var list = fields.ToList();
            var actionList = actions.ToList();
            AttachmentDialogFragment = new BottomSheetFragment<Fields, AttachmentBottomSheetViewHolder>(list,
                Resource.Layout.dialog_businessprofile_attachments,
                title,
                actionList[1].DisplayValue,
                actionList[0].DisplayValue, 1, true);
            AttachmentDialogFragment.removeIremDecoration();
            AttachmentDialogFragment.ApplyChanges += Applyattachment;
            AttachmentDialogFragment.Adapter = new ListAdapter<Fields, AttachmentBottomSheetViewHolder>(
                    list,
                    (item, holder) =>
                    {
                        holder.setData(item, auditInformationViewModel, this, attachmentSelectionViewModel, setAdaptorDoneButton);

                    },
                    Resource.Layout.dialogitem_certifcate_attachment,
                   SelectedBottomSheetItem
                    );
            AttachmentDialogFragment.Show(FragmentManager, AttachmentDialogFragment.Tag);
        }

        /// <summary>
        /// Dismisses the sheet, shows progress and submits through UpdateAddValues. On success
        /// UpdateListData hides the progress and redraws the edited row; on failure the progress is
        /// hidden and an error alert is shown.
        /// </summary>
        void Applyattachment()
        {
            if (AttachmentDialogFragment != null)
                AttachmentDialogFragment.Dismiss();
            cShowProgress.showProgress((AuditMasterActivity)Context);
            isattachmentloaded = false;

            attachmentSelectionViewModel.UpdateAddValues(
                    (res, data) =>
                    {
                        if (res)
                        {
                            UpdateListData();
                        }
                        else
                        {
                            if (cShowProgress != null)
                                cShowProgress.hideProgress();
                            string message = "";
                            if (data != null && data.Errors != null)
                            {
                                // Only the first error's message is shown, even when the response
                                // lists several.
                                message = data.Errors[0].Message;
                                UIStyles uIStyles = new UIStyles();
                                CommonFunctionality.alertDialogWithOkButtonShow((AuditMasterActivity)Context, DisplayStrings.Common.Error.Localised(), message, () =>
                                {
                                });
                            }
                            else
                            {
                                CommonFunctionality.alertDialogWithOkButtonShow((AuditMasterActivity)Context, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.SomthingWrong.Localised(), () =>
                                {
                                });
                            }
                        }
                    });
        }

        /// <summary>
        /// Redraws just the row recorded in updateDataPosition rather than the whole list.
        /// </summary>
        internal void UpdateListData()
        {
            if (cShowProgress != null)
                cShowProgress.hideProgress();
            adapter.NotifyItemChanged(updateDataPosition);
        }

        private void SelectedBottomSheetItem(object sender, ListAdapterClickEventArgs args)
        {
            if (args.View.GetType() == typeof(Spinner))
            {
                // A spinner change inside the sheet redraws the item at index 2 of the sheet list.
                AttachmentDialogFragment.Adapter.NotifyItemChanged(2);
            }

        }

        /// <summary>
        /// Static so the nested scroll listener can call it without a fragment reference.
        /// </summary>
        private static void GoToTopOff()
        {
            goToTopIv.Visibility = ViewStates.Gone;
        }

        private static void GoToTopOn()
        {
            goToTopIv.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Wires the picker's pick, cancel and error callbacks to this fragment. Cancelable is
        /// false, so the sheet cannot be dismissed by tapping outside or pressing back, and
        /// SelectPop stays true until a callback clears it.
        /// </summary>
        private void LoadAttachmentBottomsheet(int adapterPosition)
        {
            certificateSelectBottomSheet = CertificateSelectBottomSheet.newInstance();
            certificateSelectBottomSheet.action = setAttachment;
            certificateSelectBottomSheet.cancle = Cancle;
            certificateSelectBottomSheet.erroraction += ErrorAction;
            // The sheet's pos is the sheet-item index that comes back to setAttachment and becomes
            // AttchmentPos.
            certificateSelectBottomSheet.pos = adapterPosition;
            certificateSelectBottomSheet.Cancelable = false;
            certificateSelectBottomSheet.Show(FragmentManager, certificateSelectBottomSheet.Tag);
            SelectPop = true;
        }

        private void Cancel_Click()
        {
            SelectPop = false;
        }

        public void OnAttachmentClick(Object auditDatafield, int adapterPosition)
        {
            // While a picker is open, taps are ignored, so a second picker cannot stack on the
            // first.
            if (!(SelectPop))
            {
                // auditDatafield must be a Fields instance, or the cast throws.
                AttachmentDataItem = (Fields)auditDatafield;
                LoadAttachmentBottomsheet(adapterPosition);
            }
        }

        public void ErrorAction(int errorCode)
        {
            // Each of the three codes maps to a localised message; any other code shows nothing
            // and leaves SelectPop unchanged.
            switch (errorCode)
            {
                case 100:
                    Alert(DisplayStrings.Attachments.SizeError.Localised());
                    break;
                case 200:
                    Alert(DisplayStrings.Attachments.FileError.Localised());
                    break;
                case 300:
                    Alert(DisplayStrings.Attachments.SizeTypeError.Localised());
                    break;
            }
        }

        public void Alert(String msg)
        {
            UIStyles uIStyles = new UIStyles();
            CommonFunctionality.alertDialogWithOkButtonShow((AuditMasterActivity)Context, DisplayStrings.Common.Error.Localised(), msg, () =>
            {
                // Pressing OK clears SelectPop so the picker can be opened again after a failed
                // pick.
                SelectPop = false;
            });
        }
        /// <summary>
        /// Shows the go-to-top icon whenever item 0 is not fully visible and hides it when it is.
        /// </summary>
        public class XamarinRecyclerViewOnScrollListener : AndroidX.RecyclerView.Widget.RecyclerView.OnScrollListener
        {
            public delegate void LoadMoreEventHandler(object sender, EventArgs e);
            public event LoadMoreEventHandler LoadMoreEvent;
            private LinearLayoutManager LayoutManager;
            public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager)
            {
                LayoutManager = layoutManager;
            }
            public override void OnScrolled(AndroidX.RecyclerView.Widget.RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);
                // FindFirstCompletelyVisibleItemPosition returns -1 when no item is fully visible,
                // for example a single row taller than the screen, so the icon is shown then as
                // well.
                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() == 0)
                {
                    GoToTopOff();
                }
                else
                {
                    GoToTopOn();
                }
            }
        }
    }
}
