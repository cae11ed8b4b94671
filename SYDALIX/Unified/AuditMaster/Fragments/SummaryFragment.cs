/*
 * Shows one audit section's summary categories in an expandable list where the user can attach,
 * view and delete files and dictate comments; a floating button scrolls the list back to the top.
 * The section id and index travel in the fragment arguments: GetData loads the audit and builds
 * the view models, then SetAdapters binds the list and passes the click handlers below. Handlers
 * save the tapped group and child indexes in fields such as categoryposition, subPos and pos,
 * because the results arrive later through a bottom sheet, the speech activity or the camera
 * editor and are written back at those indexes. An attachment goes from AddButtonClick to the
 * bottom sheet and then to AttachActionAsync. It then either passes through CameraEdit, which
 * calls Edited_img_to_save on the listener registered in OnStart, or goes straight to
 * SetAttachment, which queues the file while offline and uploads it while online.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Speech;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AlteRix;
using Plugin.Connectivity;
using SYDALIX.UnifiedAudit;
using SYDALIX.UnifiedAudit.AuditListing;
using SYDALIX.Unified.AuditMasterActivity;
using SYDALIX.Controller.Incident;
using SYDALIX.Controller.BaseActivity;
using Android.Views;
using SYDALIX.UnifiedAudit.AuditMaster;
using SYDALIX.ReusableListAdapter;
namespace SYDALIX.Unified.AuditMaster.Fragments
{
    public class SummaryFragment : Fragment, IOnAttachmentClick, EventImageActionListener,AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Flipped by StartRecording; the click and result paths set it to false beforehand so the
        /// next StartRecording call flips it to true and launches recognition.
        /// </summary>
        public bool isRecording;
        /// <summary>
        /// Request code for the speech recognizer activity; OnActivityResult handles only results
        /// carrying this code.
        /// </summary>
        protected readonly int VOICE = 10;
        private UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;
        private SummaryViewModel summaryViewModel;
        private RecyclerView recyclerView;
        /// <summary>
        /// Static so the static GoToTopOff/GoToTopOn helpers and the nested scroll listener can
        /// reach it; each InitRecycleView call overwrites it with the newest view's button.
        /// </summary>
        private static ImageView goToTopIv;
        private AuditInformationViewModel auditInformationViewModel;
        private CertificateSelectBottomSheet certificateSelectBottomSheet;
        /// <summary>
        /// Category (group) index used by uploads, offline updates and deletes; set by edit, delete
        /// and attachment clicks before the bottom sheet or dialog opens.
        /// </summary>
        private int categoryposition;
        private ListAdapter<AuditDatafield, AuditSummaryCatogaryViewHolder> adapter;
        private string id;
        /// <summary>
        /// Group and child index of the comment that the next speech result will be written to;
        /// subPos also serves as the child index for attachment updates.
        /// </summary>
        private int pos;
        private int subPos;
        private UpdateMobileDateTime updateMobileDateTime;
        private UnifiedAuditCreateResponse unifiedAuditCreateResponse;
        private UnifiedAuditSections auditDetailResponse;
        /// <summary>
        /// Receives the file name and URL of a tapped attachment; the host must assign it before
        /// any attachment is tapped, because DowunloadDocument invokes it directly.
        /// </summary>
        public Action<string, string> action;
        private int EditDeleteItemPos, EditDeleteItemSubPos;
        private TextView noDataFound;
        private int position;
        private AuditDetailAttachments auditDetailAttachments;
        private ExpandableListView ExpandableListRecycler;
        /// <summary>
        /// First visible row index from the previous OnScroll call, used to tell scroll direction.
        /// </summary>
        protected int lastFirstVisibleItem;
        protected ExpandableSummaryListAdapter listAdapter;
        /// <summary>
        /// Guards that stop a second bottom sheet or a second delete confirmation from opening
        /// while one is already showing.
        /// </summary>
        private bool SelectPopVisible = false,DeletePopVisible=false;
        /// <summary>
        /// Stores the section id and section index in the arguments bundle; GetData reads them back
        /// under the same "id" and "position" keys.
        /// </summary>
        public static SummaryFragment newInstance(string id, int position)
        {
            SummaryFragment fragment = new SummaryFragment();
            Bundle bundle = new Bundle();
            bundle.PutString("id", id);
            bundle.PutInt("position", position);
            fragment.Arguments = bundle;
            return fragment;
        }

        /// <summary>
        /// The local position is the section index into the audit's Sections and shadows the field
        /// of the same name. ConstructCustomSections runs its callback to load the data fields and
        /// the elements for categoryposition, which is still 0 on first load.
        /// </summary>
        private void GetData()
        {
            id = Arguments.GetString("id");
            var position = Arguments.GetInt("position");
            uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
            unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObjectFromRealm(id);
            auditDetailResponse = unifiedAuditCreateResponse.AuditModel.Sections[position];
            updateMobileDateTime = new UpdateMobileDateTime(id);
            auditInformationViewModel = new AuditInformationViewModel(auditDetailResponse, updateMobileDateTime);
            summaryViewModel = new SummaryViewModel(updateMobileDateTime, id);
            summaryViewModel.GetUnifiedAuditCreateResponse();
            summaryViewModel.GetUnifiedAuditSections(position);
            summaryViewModel.unifiedAuditSections = auditDetailResponse;
            summaryViewModel.ConstructCustomSections(() => {
                summaryViewModel.GetDataFields();
                summaryViewModel.GetDataFieldsElements(categoryposition);
            });
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_audit_all_summry_catogeriese, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Xamarin.Forms is initialised before GetData so that the view models and adapter can
            // use Forms services.
            Xamarin.Forms.Forms.Init(this.Activity, savedInstanceState);
            base.OnViewCreated(view, savedInstanceState);
            GetData();
            InitRecycleView(view);
        }
        void InitRecycleView(View view)
        {
            noDataFound = (TextView)view.FindViewById(Resource.Id.noDataFound);
            noDataFound.Text = DisplayStrings.Common.NoData.Localised();
            goToTopIv = (ImageView)view.FindViewById(Resource.Id.gotoTopImageView);
            goToTopIv.Click += GoToTopClick;
            ExpandableListRecycler = view.FindViewById<ExpandableListView>(Resource.Id.expandableList);
            SetAdapters();
        }
        /// <summary>
        /// Rebuilds the adapter from the current summary data each time, which SearchLoad relies
        /// on; an empty or null result hides the list and shows the no-data label instead.
        /// </summary>
        void SetAdapters()
        {
            var categories = auditInformationViewModel.getSummaryListData();
            if (categories != null && categories.Count > 0)
            {
                ExpandableListRecycler.SetOnScrollListener(this);
                // The adapter receives this fragment's handlers as callbacks, so every row action
                // in the list comes back through the methods below.
                listAdapter = new ExpandableSummaryListAdapter(ExpandableListRecycler, Context, summaryViewModel, categories, ItemClickListner, DeleteButtonClick, AttachmentClick, AttachButtonClick, TextChanged, MicClick, SelectedItem);
                ExpandableListRecycler.SetAdapter(listAdapter);
                noDataFound.Visibility = ViewStates.Gone;
                ExpandableListRecycler.Visibility = ViewStates.Visible;
            }
            else
            {
                ExpandableListRecycler.Visibility = ViewStates.Gone;
                noDataFound.Visibility = ViewStates.Visible;
            }
        }
        void ItemClickListner(ListAdapterClickEventArgs args)
        {

        }
        void AttachmentClick(AuditDetailAttachments auditDetailAttachments,int groupPosition,int childPosition)
        {
            DowunloadDocument(auditDetailAttachments.FileName, auditDetailAttachments.Url);
        }
        void DeleteButtonClick(int groupPosition, int childPosition)
        {
            DeleteCertificate(groupPosition,childPosition);
        }
        /// <summary>
        /// Saves the indexes in the edit fields before opening the picker, so the chosen file is
        /// later stored at this group and child.
        /// </summary>
        void AttachButtonClick(int groupPosition, int childPosition)
        {
            EditDeleteItemPos = groupPosition;
            EditDeleteItemSubPos = childPosition;
            EditCertificate(EditDeleteItemPos, EditDeleteItemSubPos);
        }
        /// <summary>
        /// Saves the target comment's indexes so OnActivityResult writes the transcript into the
        /// right row.
        /// </summary>
        void MicClick(int groupPosition, int childPosition)
        {
            pos=groupPosition;
            subPos = childPosition;
            StartRecording();
        }
        /// <summary>
        /// Any text edit triggers a full refresh of the expandable list.
        /// </summary>
        void TextChanged(int groupPosition,int childPosition)
        {
            listAdapter.NotifyDataSetChanged();
        }
        void SelectedItem(int groupPosition, int childPosition)
        {
            
        }

        /// <summary>
        /// Sets the view model's search string, then rebuilds the adapter so getSummaryListData is
        /// read again with that string.
        /// </summary>
        public void SearchLoad(string text)
        {
            auditInformationViewModel.searchString = text;
            SetAdapters();
        }

        /// <summary>
        /// Builds a RecyclerView adapter that binds each AuditDatafield through its holder's
        /// SetData, passing isExpand through; SelectedadaptoeItem calls it with true.
        /// </summary>
        private void setAdapter(bool isExpand = false)
        {

            var categories = auditInformationViewModel.getSummaryListData();
            if (categories != null && categories.Count > 0)
            {
                try
                {
                    adapter = new ListAdapter<AuditDatafield, AuditSummaryCatogaryViewHolder>(categories, (AuditDatafield item, AuditSummaryCatogaryViewHolder holder) =>
                    {
                        holder.SetData(item, uniFiedAuditCreateViewModel, summaryViewModel, this, isExpand);
                    }, Resource.Layout.auditor_information_adapter_listitem, SelectedadaptoeItem, false);

                    // Exceptions raised while building or setting the adapter are caught below,
                    // leaving the visibility unchanged.
                    recyclerView.SetAdapter(adapter);
                    noDataFound.Visibility = ViewStates.Gone;
                    recyclerView.Visibility = ViewStates.Visible;
                }
                catch (Exception ex)
                { }
            }
            else
            {
                recyclerView.Visibility = ViewStates.Gone;
                noDataFound.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Forwards the attachment's name and URL to the host through action.
        /// </summary>
        private void DowunloadDocument(string FileName, string url)
        {
            action.Invoke(FileName, url);
        }


        /// <summary>
        /// Dispatches a row click by the kind of view clicked. When nested event args are present,
        /// an ImageView means edit or delete as given by the Sender string, and a LinearLayout
        /// means open the attachment carried in Sender. Without them, an ImageButton whose Sender
        /// is "Comment" starts dictation, and any other non-null view rebuilds the list expanded.
        /// For example, Sender "delete" with Position 2 and SubPosition 1 calls
        /// DeleteCertificate(2, 1).
        /// </summary>
        internal void SelectedadaptoeItem(object sender, ListAdapterClickEventArgs arg2)
        {
            if ((arg2.ListAdapterClickEventArg) != null && arg2.ListAdapterClickEventArg.ListAdapterClickEventArg != null)
            {

                if (arg2.ListAdapterClickEventArg.ListAdapterClickEventArg.View.GetType() == typeof(ImageView))
                {
                    EditDeleteItemPos = arg2.Position;
                    EditDeleteItemSubPos = arg2.SubPosition;
                    if (arg2.ListAdapterClickEventArg.ListAdapterClickEventArg.Sender.Equals("edit"))
                    {
                        EditCertificate(EditDeleteItemPos,EditDeleteItemSubPos);
                    }
                    else if (arg2.ListAdapterClickEventArg.ListAdapterClickEventArg.Sender.Equals("delete"))
                    {
                        DeleteCertificate(EditDeleteItemPos, EditDeleteItemSubPos);
                    }
                }
                else if (arg2.ListAdapterClickEventArg.ListAdapterClickEventArg.View.GetType() == typeof(LinearLayout))
                {
                    var datafieldelement = (AuditDetailAttachments)arg2.Sender;
                    DowunloadDocument(datafieldelement.FileName, datafieldelement.Url);
                }
            }
            else if (arg2.View.GetType() == typeof(ImageButton))
            {
                // Reset first so that StartRecording's toggle turns recording on rather than off.
                isRecording = false;
                if ((string)arg2.Sender == "Comment")
                {
                    pos = arg2.Position;
                    subPos = arg2.SubPosition;
                    StartRecording();
                }
            }
            else if ((arg2.View) != null)
            {
                setAdapter(true);
            }
        }

        /// <summary>
        /// Shows an alert and stops on devices without a microphone; otherwise it toggles
        /// isRecording and starts the recognizer only when the toggle lands on true. The recognizer
        /// is asked for a single free-form result in the default locale, with 1500 ms silence
        /// limits and a 15000 ms minimum input length.
        /// </summary>
        public void StartRecording()
        {
            var PackageManager = Android.Content.PM.PackageManager.FeatureMicrophone;
            if (!Context.PackageManager.HasSystemFeature(PackageManager))
            {
                var alert = new AlertDialog.Builder(this.Context);

                alert.SetTitle(DisplayStrings.MicroPhone.NoMicrophone.Localised());

                alert.SetPositiveButton("OK", (sender, e) =>
                {

                });

                alert.Show();
                return;
            }
            // If isRecording was already true, as when a mic tap comes before any result resets
            // it, this turns it off and nothing is launched; the next tap starts recognition.
            isRecording = !isRecording;
            if (isRecording)
            {
                try
                {
                    var voiceIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
                    voiceIntent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);

                    voiceIntent.PutExtra(RecognizerIntent.ExtraPrompt, "Speak Now");

                    voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);

                    voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);

                    voiceIntent.PutExtra(RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);

                    voiceIntent.PutExtra(RecognizerIntent.ExtraMaxResults, 1);

                    voiceIntent.PutExtra(RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default);

                    // Any exception while launching the recognizer is caught, and isRecording
                    // stays true until a later toggle or reset.
                    StartActivityForResult(voiceIntent, VOICE);
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Writes the first recognised phrase into the comment at pos and subPos and refreshes the
        /// list; an empty match list changes nothing.
        /// </summary>
        public void SetSpeechText(IList<string> matches)
        {
            if (matches.Count != 0)
            {
                summaryViewModel.UpdateCommentValue(pos, subPos, matches[0]);
                listAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// isRecording is reset before data is read, so a cancelled recognition, whose data can be
        /// null, still leaves the next tap able to start recording; the resulting exception is
        /// caught.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            try
            {
                if (requestCode == VOICE)
                {
                    isRecording = false;
                    var matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                    if (matches.Count != 0)
                    {
                        summaryViewModel.UpdateCommentValue(pos, subPos, matches[0]);
                        listAdapter.NotifyDataSetChanged();
                    }
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Records the group and child to edit, then opens the attachment picker for that group;
        /// the pos parameter shadows the field of the same name.
        /// </summary>
        void EditCertificate(int pos, int SubPos)
        {
            categoryposition = pos;
            subPos = SubPos;
            AddButtonClick(pos);
        }

        /// <summary>
        /// Shows at most one confirmation at a time. On Yes it deletes the attachment at index
        /// SubPos from the first data field of category pos and refreshes the list when the view
        /// model calls back. The guard flag is cleared on both answers so the dialog can open
        /// again.
        /// </summary>
        void DeleteCertificate(int pos, int SubPos)
        {
            if(!DeletePopVisible)
            {
                DeletePopVisible = true;
                categoryposition = pos;
                subPos = SubPos;
                var sharedPreference = new UIStyles();
                CommonFunctionality.alertDialogShowWithYesNo((AuditMasterActivity.AuditMasterActivity)Context, DisplayStrings.Common.Confirm.Localised(), sharedPreference.AddLangStringsMessage("MobileApp:Delete:Confirm"), DisplayStrings.Common.Yes.Localised(), DisplayStrings.Common.No.Localised(), (res) =>
                {
                    if (res)
                    {
                        summaryViewModel.DeleteAttachmentDetails(SubPos, auditInformationViewModel.getSummaryListData().ElementAt(pos).Datafields[0], () =>
                        {
                            listAdapter.NotifyDataSetChanged();
                        });
                        DeletePopVisible = false;
                    }
                    else
                        DeletePopVisible = false;
                });
            }
            
        }

        /// <summary>
        /// Opens the attachment picker for the clicked row, but only when the clicked view is a
        /// TextView.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            if (arg2.View is TextView)
            {
                AddButtonClick(arg2.Position);
            }
        }

        /// <summary>
        /// Opens the attachment picker at most once at a time. The sheet cannot be cancelled by the
        /// user, so it closes only through its callbacks; each of Cancle, ErrorAction, Cancel_Click
        /// and AttachActionAsync clears SelectPopVisible. A new sheet instance is created for each
        /// open, so its handlers are attached fresh each time.
        /// </summary>
        void AddButtonClick(int pos)
        {
            if (!SelectPopVisible)
            {
                SelectPopVisible = true;
                certificateSelectBottomSheet = CertificateSelectBottomSheet.newInstance();
                certificateSelectBottomSheet.pos = pos;
                certificateSelectBottomSheet.Cancelable = false;
                certificateSelectBottomSheet.erroraction += ErrorAction;
                certificateSelectBottomSheet.OnCancelBottomSheet = Cancel_Click;
                certificateSelectBottomSheet.cancle += Cancle;
                certificateSelectBottomSheet.action += AttachActionAsync;
                certificateSelectBottomSheet.Show(FragmentManager, certificateSelectBottomSheet.Tag);
            }
        }

        /// <summary>
        /// Closes the picker and allows it to open again.
        /// </summary>
        void Cancle(int pos, AuditDetailAttachments auditDetailAttachments)
        {
            if (certificateSelectBottomSheet != null)
            {
                certificateSelectBottomSheet.Dismiss();
            }
            SelectPopVisible = false;
        }

        /// <summary>
        /// Maps picker error codes to messages: 100 is a size error, 200 a file error and 300 a
        /// size or type error. Any other code only clears the guard flag, with no alert.
        /// </summary>
        public void ErrorAction(int errorCode)
        {
            SelectPopVisible = false;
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

        /// <summary>
        /// Casts Context to AuditMasterActivity, so this fragment must be hosted by that activity.
        /// </summary>
        public void Alert(string msg)
        {
            var sharedPreference = new UIStyles();
            CommonFunctionality.alertDialogWithOkButtonShow((AuditMasterActivity.AuditMasterActivity)Context, DisplayStrings.Common.Error.Localised(), msg, () =>
            {
            });
        }

        void Cancel_Click()
        {
            SelectPopVisible = false;
        }

        /// <summary>
        /// Same upload flow as the parameterless overload, but for the RecyclerView adapter, with
        /// the child index passed in. Offline it stores the file locally and refreshes row pos;
        /// online it uploads and refreshes row categoryposition. When more than one error comes
        /// back the second message is shown, so with two errors Errors[1].Message appears.
        /// </summary>
        public async void SetAttachment(int pos, AuditDetailAttachments auditDetailAttachments)
        {
            if (certificateSelectBottomSheet != null)
            {
                certificateSelectBottomSheet.Dismiss();
            }
            if (!CrossConnectivity.Current.IsConnected)
            {
                summaryViewModel.UpdateAttachmentOfflineValue(categoryposition, pos, auditDetailAttachments);
                ((AndroidX.Fragment.App.FragmentActivity)Activity).RunOnUiThread(() =>
                {
                    adapter.NotifyItemChanged(pos);
                });
                return;

            }
            var uploadData = new AttachmentUpload(id, summaryViewModel.GetDataFields().ElementAt(categoryposition).Id, "Summary");
            var res = await summaryViewModel.UploadAttachment(uploadData, auditDetailAttachments);
            if (res != null)
            {
                if (res.Errors.Count == 0)
                {
                    summaryViewModel.UpdateAttachmentValue(categoryposition, pos, res.AttachmentDetails);
                    ((AndroidX.Fragment.App.FragmentActivity)Activity).RunOnUiThread(() =>
                    {
                        adapter.NotifyItemChanged(categoryposition);
                    });
                }
                else
                {
                    if (res.Errors.Count > 1)
                    {
                        CommonFunctionality.alertDialogWithOkButtonShow(this.Context, "", res.Errors[1].Message, null);
                    }
                    else
                    {
                        CommonFunctionality.alertDialogWithOkButtonShow(this.Context, "", res.Errors[0].Message, null);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces any earlier CameraEdit listener with this fragment, so edited images come back
        /// to the fragment that was most recently started.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            CameraEdit.removeListener();
            CameraEdit.addListener(this);
        }
        /// <summary>
        /// Saves the picked file and its index in fields for the later upload. Any source other
        /// than "FileManager" first opens CameraEdit on the file's path, and the upload then
        /// happens in Edited_img_to_save; files from the file manager are uploaded at once.
        /// </summary>
        private void AttachActionAsync(int pos, AuditDetailAttachments auditDetailAttachments)
        {
            SelectPopVisible = false;
                position = pos;
                this.auditDetailAttachments = auditDetailAttachments;
                if (!auditDetailAttachments.FileFrom.Equals("FileManager"))//for camera
                {
                    var intent = new Intent(Activity, typeof(CameraEdit));
                    intent.PutExtra("imagePath", auditDetailAttachments.FilePath);
                    intent.PutExtra("NewImage", false);
                    intent.PutExtra("CamaraPicked", false);
                    StartActivity(intent);
                }
                else
                {
                    SetAttachment();
                }
        }

        /// <summary>
        /// Uploads the file held in auditDetailAttachments for category categoryposition and child
        /// subPos. Offline it stores the file in the view model and refreshes the list without
        /// contacting the server. Online it shows a progress dialog and uploads under the data
        /// field id at categoryposition, tagged "Summary".
        /// </summary>
        async void SetAttachment()
        {
            if (certificateSelectBottomSheet != null)
            {
                certificateSelectBottomSheet.Dismiss();
            }
            if (!CrossConnectivity.Current.IsConnected)
            {
                summaryViewModel.UpdateAttachmentOfflineValue(categoryposition, subPos, auditDetailAttachments);
                ((AndroidX.Fragment.App.FragmentActivity)Activity).RunOnUiThread(() =>
                {
                    listAdapter.NotifyDataSetChanged();
                });
                return;
            }
            var progress = CShowProgress.getInstance();
                progress.showProgress(Activity);
                // ElementAt requires categoryposition to be a valid index into the current data
                // fields.
                var uploadData = new AttachmentUpload(id, summaryViewModel.GetDataFields().ElementAt(categoryposition).Id, "Summary");
                var res = await summaryViewModel.UploadAttachment(uploadData, auditDetailAttachments);
            if (res != null)
            {
                // The progress dialog is hidden in both the success and the null-result branches
                // before any alert is shown.
                if (progress != null)
                    progress.hideProgress();
                if (res.Errors.Count == 0)
                {
                    summaryViewModel.UpdateAttachmentValue(categoryposition, subPos, res.AttachmentDetails);
                    ((AndroidX.Fragment.App.FragmentActivity)Activity).RunOnUiThread(() =>
                    {
                        listAdapter.NotifyDataSetChanged();
                    });
                }
                else
                {
                    // With two or more errors the second message is shown; with exactly one, the
                    // first.
                    if (res.Errors.Count > 1)
                    {
                        CommonFunctionality.alertDialogWithOkButtonShow(this.Context, DisplayStrings.Common.Error.Localised(), res.Errors[1].Message, null);
                    }
                    else
                    {
                        CommonFunctionality.alertDialogWithOkButtonShow(this.Context,DisplayStrings.Common.Error.Localised(), res.Errors[0].Message, null);
                    }
                }
            }
            else
            {
                if (progress != null)
                    progress.hideProgress();
                // A null response is treated as a general failure and the "something went wrong"
                // message is shown.
                CommonFunctionality.alertDialogWithOkButtonShow(this.Context, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.SomthingWrong.Localised(), null);
            }
        }
        /// <summary>
        /// Callback from CameraEdit with the edited image. When the intent flags a new image, the
        /// bytes are converted and the image path is set on the first converted item, then the
        /// editor closes. Otherwise the edited bitmap is re-encoded as JPEG and its bytes and path
        /// are copied into the attachment saved by AttachActionAsync. The editor then closes and
        /// the upload starts. A null stream does nothing in either case.
        /// </summary>
        public void Edited_img_to_save(System.IO.Stream stream, Intent intent, CameraEdit cameraEdit)
        {

            bool newImage = intent.GetBooleanExtra("NewImage", false);
            if(newImage)
            {
                if(stream!=null)
                {
                    GalleryViewModel.GetImageListFromByteArray(Displayeditedimg(Android.Graphics.BitmapFactory.DecodeStream(stream), intent.GetIntExtra("Position", 0), newImage)).First().Url = intent.GetStringExtra("imagePath");
                    cameraEdit.PopView();
                }
            }
            else
            {
                if (stream != null)
                {
                    // "Position" falls back to 0 when the intent lacks it.
                    int position = intent.GetIntExtra("Position", 0);

                    var groupPositions = new CIndexPath(intent.GetIntExtra("groupPosition", 0), intent.GetIntExtra("childPosition", 0));
                    var attachments = Displayeditedimg(Android.Graphics.BitmapFactory.DecodeStream(stream), position, false);
                    var attachment = GalleryViewModel.GetImageListFromByteArray(attachments).First();
                    attachment.Url = intent.GetStringExtra("imagePath");
                    // The attachment saved by AttachActionAsync takes the re-encoded bytes, and
                    // its Url and FilePath both take the editor's image path.
                    auditDetailAttachments.FileData = attachments;
                    auditDetailAttachments.Url = attachment.Url;
                    auditDetailAttachments.FilePath = attachment.Url;

                    cameraEdit.PopView();
                    SetAttachment();

                }
            }
           
        }

        /// <summary>
        /// Compresses the bitmap to JPEG at quality 100 in memory and returns the bytes.
        /// </summary>
        public byte[] Displayeditedimg(Android.Graphics.Bitmap bitmap, int position, bool isEditNewImage, bool isVideo = false)
        {

            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Static helpers that show or hide the shared go-to-top button.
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
        /// Hides the button and scrolls smoothly to the first row over 200 ms.
        /// </summary>
        private void GoToTopClick(object sender, EventArgs e)
        {
            GoToTopOff();
            ExpandableListRecycler.SmoothScrollToPositionFromTop(0, 0, 200);
        }
        /// <summary>
        /// Load CertificateBottomsheet 
        /// </summary>
        private void LoadAttachmentBottomsheet()
        {
            // Opens a picker without the SelectPopVisible guard and without attaching any result
            // callbacks.
            var bottomSheet = CertificateSelectBottomSheet.newInstance();
            bottomSheet.Show(FragmentManager, bottomSheet.Tag);
        }

        /// <summary>
        /// Row callback from the item holder: sets the active category, loads that category's
        /// elements, then opens the picker at the row's position.
        /// </summary>
        public void OnAttachmentClick(AuditDatafield auditDatafield, int adapterPosition, int catagoryPos)
        {
            categoryposition = catagoryPos;
            summaryViewModel.GetDataFieldsElements(categoryposition);
            AddButtonClick(adapterPosition);
        }

        /// <summary>
        /// Lets a pinned-header list update its header, then shows the go-to-top button when the
        /// first visible index grows and hides it when it shrinks. For example, going from 3 to 5
        /// shows it and going from 5 to 2 hides it; an unchanged index leaves it as it is.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (view is PinnedHeaderExpandableList)
            {
                ((PinnedHeaderExpandableList)view).ConfigureHeaderView(firstVisibleItem);
            }
            if (lastFirstVisibleItem < firstVisibleItem)
            {
                goToTopIv.Visibility = ViewStates.Visible;
            }
            if (lastFirstVisibleItem > firstVisibleItem)
            {
                goToTopIv.Visibility = ViewStates.Gone;
            }
            lastFirstVisibleItem = firstVisibleItem;
        }

        /// <summary>
        /// Required by IOnScrollListener; scroll state changes need no handling.
        /// </summary>
        public void OnScrollStateChanged(AbsListView view, [Android.Runtime.GeneratedEnum] ScrollState scrollState)
        {
            
        }

        /// <summary>
        /// RecyclerView scroll listener that toggles the static go-to-top button depending on
        /// whether the first item is fully visible.
        /// </summary>
        public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
        {
            public delegate void LoadMoreEventHandler(object sender, EventArgs e);

            private LinearLayoutManager LayoutManager;

            public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager)
            {
                LayoutManager = layoutManager;
            }

            /// <summary>
            /// Hides the button only when item 0 is completely visible; any other index shows it,
            /// including -1, which the layout manager returns when no item is completely visible.
            /// </summary>
            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);

                var visibleItemCount = recyclerView.ChildCount;
                var totalItemCount = recyclerView.GetAdapter().ItemCount;

                var firstVisibleItem = LayoutManager.FindFirstVisibleItemPosition();
                //top scrolled
               
                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() == 0)
                {
                    GoToTopOff();
                }
                if (LayoutManager.FindFirstCompletelyVisibleItemPosition()!= 0)
                {
                    GoToTopOn();
                }
            }

        }
    }


}
