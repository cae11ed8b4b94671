/*
 * Shows the questions of one audit section as a list and lets the user answer them, dictate
 * comments, attach or download files, filter, search and move to other sections. OnCreate binds
 * the views, reads the intent extras to build the view models for the audit id and starting
 * section, then SetAdapter rebuilds the list from the category view model's current elements.
 * Search text, filter choices and next/previous clicks each change view-model state and then call
 * SetAdapter again. Row clicks reach SelectedItem, which dispatches on the clicked view's type to
 * the answer, microphone, attachment, edit/delete or download handlers. For attachments,
 * AttachActionAsync stores the target row and attachment in fields, optionally routes images
 * through CameraEdit (which calls back Edited_img_to_save), and SetAttachment then saves them
 * offline or uploads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Speech;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYDALIX;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Incident;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Unified.AuditMasterActivity;
using SYDALIX.UnifiedAudit.AuditListing;
using SYDALIX.UnifiedAudit.AuditMaster;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using AlteRix;
using Plugin.Connectivity;
using static AlteRix.StringExtensionClass;

namespace SYDALIX.UnifiedAudit.UnifiedAuditCategory
{
    /// <summary>
    /// The screen is locked to portrait orientation.
    /// </summary>
    [Activity(Label = "UnifiedAuditCategoryActivity", Theme = "@style/AppTheme.Launcher", ScreenOrientation = ScreenOrientation.Portrait)]   
    public class UnifiedAuditCategoryActivity : BaseActivity, EventImageActionListener
    {
        /// <summary>
        /// Starts empty; it is handed to LoadBottomSheets in Initilize as the option list for the
        /// filter view model.
        /// </summary>
        private List<FilterOption> SortOptionList = new List<FilterOption>();

        CategoryViewModel categoryViewModel;
        TextView categoryTitle;
        TextView Cancelbtn;
        TextView nextSectionTv, previousSectionTv;
        TextView noDataFound;
        TextView allQuestion;
        RelativeLayout auditBackButton;
        RelativeLayout filterRL;
        LinearLayout prevRL, nextRL;
        LinearLayout header_layout;
        LinearLayout buttomLayout;
        string id;
        /// <summary>
        /// position is the section index sent back to AuditMasterActivity, subposition is the row
        /// scrolled to on the first load, categoryposition is the section currently shown and
        /// changed by next/previous, and AttachmentPos is the row receiving an attachment.
        /// </summary>
        int position, subposition, categoryposition,AttachmentPos;
        View vieweOne;
        View searchbar;
        ImageView allQuetionFilter;
        ImageView audit_detail_search_icon;
        RecyclerView recyclerView;
        /// <summary>
        /// Static so that the static GoToTopOff and GoToTopOn, called from the nested scroll
        /// listener, can reach it; it holds the view of the most recently created instance.
        /// </summary>
        static ImageView goToTopIv;
        protected BottomSheetFragment<FilterOption, FilterItemViewHolder> DialogFragment;
        protected FilterViewModel filterViewModel;
        ImageButton Mic;
        protected EditText SearchText;
        /// <summary>
        /// Replaced by each SetAdapter call; the view-model callbacks notify whichever adapter is
        /// current when they run.
        /// </summary>
        static ListAdapter<Element, UnifiedAuditCategoryViewHolder> adapter;
        IList<Element> _list;
        
        CertificateSelectBottomSheet certificateSelectBottomSheet;
        UpdateMobileDateTime updateMobileDateTime;
        /// <summary>
        /// micPos and micType keep the row and comment field between launching speech input and
        /// OnActivityResult.
        /// </summary>
        int micPos;
        string micType;
        FilterOption filterOption;
        UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;
        /// <summary>
        /// Makes SetAdapter scroll to subposition only the first time it shows a non-empty list.
        /// </summary>
        bool IsScrolled = false;
       
        int EditDeleteItemPos, EditDeleteItemSubPos;
        CShowProgress cSProgress;
        AuditDetailAttachments auditDetailAttachments;
        string displayname;
        string categoryTitles;
        DownloadDialogFragment fragment;
        /// <summary>
        /// Blocks DeleteFile from opening a second confirmation dialog while one is already
        /// showing; cleared by either answer.
        /// </summary>
        private bool deletePop;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.listOfItemsView);
            // Must run before GetIntentData, because GetIntentData ends in SetAdapter, which uses
            // allQuetionFilter, recyclerView and the other views bound here.
            Initilize();//Initilize the Layout
            GetIntentData();
            LoadString();
        }

        void LoadString()
        {
            nextSectionTv.Text = DisplayStrings.Common.MobileAppNextCategory.Localised();
            previousSectionTv.Text = DisplayStrings.Common.MobileAppPrevCategory.Localised();
            SearchText.Hint = DisplayStrings.Search.Placeholder.Localised();
            Cancelbtn.Text = DisplayStrings.Common.Cancel.Localised();
        }

        /// <summary>
        /// get the value from intent data
        /// </summary>
        void GetIntentData()
        {
            // Any exception while building the view models is swallowed, and SetAdapter still runs
            // afterwards.
            try
            {
                id = Intent.GetStringExtra("id");
                displayname = Intent.GetStringExtra("title");
                categoryTitles = Intent.GetStringExtra("categoryTitle");
                // Missing extras default to 0, which means the first section and the top row.
                position = Intent.GetIntExtra("position", 0);
                categoryposition = Intent.GetIntExtra("categoryposition", 0);
                subposition = Intent.GetIntExtra("subposition", 0);
                uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
                // The stored audit is loaded before GetUnifiedAuditSections(position) is read, and
                // the result seeds CategoryViewModel together with categoryposition as the
                // starting section.
                uniFiedAuditCreateViewModel.GetObjectFromRealm(id);
                updateMobileDateTime = new UpdateMobileDateTime(id);
                categoryViewModel = new CategoryViewModel(uniFiedAuditCreateViewModel, updateMobileDateTime, uniFiedAuditCreateViewModel.GetUnifiedAuditSections(position), categoryposition);
            }
            catch (Exception ex)
            {

            }

            SetAdapter();
        }

        /// <summary>
        /// Wired to each row's DeleteAttachemnt event in SetAdapter; pos is the row index and
        /// subPos is the attachment index within that row, and only that row is redrawn after
        /// deletion.
        /// </summary>
        void DeleteFile(int pos,int subPos)
        {
            if (deletePop == false)
            {
                deletePop = true;

                UIStyles uIStyles = new UIStyles();

                CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Confirm.Localised(), uIStyles.AddLangStringsMessage("MobileApp:Delete:Confirm"), DisplayStrings.Common.Yes.Localised(),
                    DisplayStrings.Common.No.Localised(), (res) =>
                    {
                        if (res)
                        {
                            deletePop = false;
                            // The element is looked up by pos in the view model's current list, so
                            // pos must index that list as it is shown.
                            categoryViewModel.DeleteAttachmentDetails(subPos, categoryViewModel.GetCategoryElements().ElementAt(pos), () =>
                            {
                                adapter.NotifyItemChanged(pos);
                            });
                        }
                        else
                        {
                            deletePop = false;
                        }

                    });
            }
        }

        private void SetAdapter()
        {
            // Any filterState other than 0 or 100 shows the clear-filter icon; for example, once
            // ApplyFilter stores an option's StatusCode of 0 or 100 the plain filter icon returns.
            if (categoryViewModel.filterState != 0 && categoryViewModel.filterState != 100)
            {
                allQuetionFilter.SetImageResource(Resource.Drawable.clear_filter_icon);
            }
            else
            {
                allQuetionFilter.SetImageResource(Resource.Drawable.filter_icon);
            }

            // Elements are regenerated before anything is read, so the section controls, title and
            // list all reflect the current CategoryIndex, filter and search.
            categoryViewModel.GenerateOriginalElements();
            SetNextPreviousLayout(categoryposition);
            SetCategoryTitle(categoryposition);

            if (categoryViewModel.GetCategoryElements() != null && categoryViewModel.GetCategoryElements().Count > 0)

            {
                _list = categoryViewModel.GetCategoryElements();
                // The adapter gets its own list from ToList, so elements added to or removed from
                // the view model afterwards appear only when SetAdapter builds a new adapter.
                adapter = new ListAdapter<Element, UnifiedAuditCategoryViewHolder>(_list.ToList(), (item, holder) =>
                {
                    // The bind callback wires row deletes to DeleteFile and gives the holder this
                    // activity, the view model and the section index before filling it.
                    holder.DeleteAttachemnt += DeleteFile;
                    holder.SetContext(this, categoryViewModel, categoryposition);
                    holder.SetData(item);

                }, Resource.Layout.NewUnifiedCategoryq, SelectedItem);
                recyclerView.SetAdapter(adapter);
                recyclerView.Visibility = ViewStates.Visible;
                noDataFound.Visibility = ViewStates.Gone;
                // Only the first populated load scrolls to subposition; later rebuilds keep the
                // list where it is.
                if (IsScrolled == false)
                {
                    recyclerView.SmoothScrollToPosition(subposition);
                    IsScrolled = true;
                }
            }
            else
            {
                // On a null or empty element list, the list is hidden and the no-data text is
                // shown, while the previous adapter stays attached.
                recyclerView.Visibility = ViewStates.Gone;
                noDataFound.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// The dialog downloads the file and then invokes its action with a local path, which
        /// OpenFile handles; errors while creating or showing the dialog are ignored.
        /// </summary>
        private void DowunloadDocument(string FileName, string url)
        {
            try
            {
                fragment = DownloadDialogFragment.getInstance(FileName, url);
                fragment.action += OpenFile;
                fragment.Show(SupportFragmentManager, "tag");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Dismisses the download dialog, then asks the system to view the file through a content
        /// URI with a MIME type taken from its extension; for example, a path ending in ".PDF"
        /// gives "pdf" and then "application/pdf".
        /// </summary>
        private void OpenFile(string filePath)
        {
            if (fragment != null)
            {
                fragment.Dismiss();
            }

            try
            {
                Java.IO.File file = new Java.IO.File(filePath);
                Intent intent = new Intent();
                intent.AddFlags(ActivityFlags.NewTask);
                intent.SetAction(Intent.ActionView);
                string extension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(filePath);
                string mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
                // FileProvider only issues URIs for an authority declared in the app manifest and
                // for files under its configured paths.
                Android.Net.Uri ImageUri = AndroidX.Core.Content.FileProvider.GetUriForFile(this, "com.norlania.connect.provider",
                file);
                // The read grant lets the receiving app open the content URI; if no app can handle
                // the type, the ActivityNotFoundException is swallowed.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(ImageUri, mimeType);
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {

            }
        }

        /// <summary>
        /// Editing reuses the attach flow for the whole row, and the sub position is not used.
        /// </summary>
        void EditCertificate(int pos, int EditDeleteItemSubPos)
        {
            AddButtonClick(pos);
        }

        /// <summary>
        /// Unlike DeleteFile, this dialog has no deletePop guard, and it redraws the whole list
        /// after deletion.
        /// </summary>
        void DeleteCertificate(int pos, int EditDeleteItemSubPos)
        {
            UIStyles uIStyles = new UIStyles();

            CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Confirm.Localised(), uIStyles.AddLangStringsMessage("MobileApp:Delete:Confirm"), DisplayStrings.Common.Yes.Localised(),
                DisplayStrings.Common.No.Localised(), (res) =>
                {
                    if (res)
                    {
                        categoryViewModel.DeleteAttachmentDetails(EditDeleteItemSubPos, categoryViewModel.GetCategoryElements().ElementAt(pos), () =>
                        {
                            adapter.NotifyDataSetChanged();
                        });
                    }
                });
        }

        /// <summary>
        /// Dispatches on the exact runtime type of the clicked view, so a subclass of ImageView,
        /// TextView and so on does not match these checks.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            if (arg2.ListAdapterClickEventArg != null)
            {
                if (arg2.ListAdapterClickEventArg.View != null && arg2.ListAdapterClickEventArg.View.GetType() == typeof(ImageView))
                {
                    // An ImageView click with a string sender is an edit or delete on an
                    // attachment: "edit" edits, and any other string deletes.
                    if (arg2.ListAdapterClickEventArg.Sender is string)
                    {
                        EditDeleteItemPos = arg2.Position;
                        EditDeleteItemSubPos = arg2.ListAdapterClickEventArg.SubPosition;

                        if ((arg2.ListAdapterClickEventArg.Sender).Equals("edit"))
                            EditCertificate(EditDeleteItemPos, EditDeleteItemSubPos);
                        else
                            DeleteCertificate(EditDeleteItemPos, EditDeleteItemSubPos);
                    }
                }

                // A LinearLayout click carries the attachment as its sender and starts downloading
                // it.
                if (arg2.ListAdapterClickEventArg != null && arg2.ListAdapterClickEventArg.View != null && arg2.ListAdapterClickEventArg.View.GetType() == typeof(LinearLayout))
                {
                    AuditDetailAttachments auditDetailAttachments = (AuditDetailAttachments)arg2.Sender;
                    DowunloadDocument(auditDetailAttachments.FileName, auditDetailAttachments.Url);
                }
            }

            if (arg2.View.GetType() == typeof(ImageButton))
            {
                // Resetting isRecording to false makes the toggle in StartRecording flip it to
                // true, so every microphone tap starts a new recording.
                isRecording = false;
                if ((string)arg2.Sender == "Comment")
                {
                    micPos = arg2.Position;
                    micType = (string)arg2.Sender;
                    StartRecording();
                }
                else if ((string)arg2.Sender == "InternalComment")
                {
                    micPos = arg2.Position;
                    micType = (string)arg2.Sender;
                    StartRecording();
                }
            }

            else if (arg2.View.GetType() == typeof(TextView) && arg2.Sender == null)
            {
                // A TextView click with no sender is the add-attachment button for that row.
                AddButtonClick(arg2.Position);
            }
            else if (arg2.View.GetType() == typeof(RadioButton) || arg2.View.GetType() == typeof(CheckBox) || arg2.View.GetType() == typeof(TextView))
            {
                // The row's Element arrives as the sender, and the nested click position picks the
                // option within it; for example, tapping the third radio button of row 4 passes
                // Options[2] for element 4.
                var answer = (sender as Element).QuestionType;
                switch (answer)
                {
                    case "Single Response":
                        // Radio and check changes redraw the whole list rather than the single
                        // row.
                        categoryViewModel.UpdateRadioButtonValue(categoryposition, arg2.Position, categoryViewModel.GetCategoryElements()[arg2.Position].Options[arg2.ListAdapterClickEventArg.Position], () =>
                        {
                            adapter.NotifyDataSetChanged();
                        });
                        break;
                    case "Multiple Choice":
                        categoryViewModel.UpdateCheckBoxValue(categoryposition, arg2.Position, categoryViewModel.GetCategoryElements()[arg2.Position].Options[arg2.ListAdapterClickEventArg.Position], () =>
                        {
                            adapter.NotifyDataSetChanged();
                        });
                        break;
                    case "Free Text":
                        categoryViewModel.UpdateCheckBoxValue(categoryposition, arg2.Position, categoryViewModel.GetCategoryElements()[arg2.Position].Options[arg2.ListAdapterClickEventArg.Position], () =>
                        {
                            adapter.NotifyDataSetChanged();
                        });
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Flips isRecording and, when it becomes true, launches the recording activity, whose
        /// result comes back through OnActivityResult; any failure to launch is swallowed.
        /// </summary>
        public void StartRecording()
        {
            string rec = Android.Content.PM.PackageManager.FeatureMicrophone;

            if (rec != "android.hardware.microphone")
            {
                var speechErrorAlert = new AlertDialog.Builder(this);
                speechErrorAlert.SetTitle(DisplayStrings.MicroPhone.NoMicrophone.Localised());
                speechErrorAlert.SetPositiveButton("OK", (sender, e) =>
                {
                });
                speechErrorAlert.Show();
            }
            else
            {
                isRecording = !isRecording;
                if (isRecording == true)
                {
                    try
                    {
                        StartMicRecordingActivity(10);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Speech results are written into the comment field picked by micType on row micPos, using
        /// the first match.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                if (requestCode == VOICE)
                {
                    IList<string> matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                    // Any exception, such as data being null, is swallowed, and the base handler
                    // still runs afterwards.
                    if (matches.Count != 0)
                    {
                        if ((micType).Equals("Comment"))
                        {
                            categoryViewModel.UpdateCommentValue(categoryposition, micPos, matches[0], () =>
                            {
                                adapter.NotifyItemChanged(micPos);
                            });

                        }
                        else if ((micType).Equals("InternalComment"))
                        {
                            categoryViewModel.UpdateInternalCommentValue(categoryposition, micPos, matches[0], () =>
                            {
                                adapter.NotifyItemChanged(micPos);
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Invoked through the bottom sheet's cancle event and only closes the sheet.
        /// </summary>
        void Cancel(int pos, AuditDetailAttachments auditDetailAttachments)
        {
            if (certificateSelectBottomSheet != null)
            {
                certificateSelectBottomSheet.Dismiss();
            }
        }

        /// <summary>
        /// Each tap builds a new sheet that remembers the row in pos and reports back through
        /// cancle, erroraction and action; since it is not cancelable, it closes only through its
        /// own callbacks.
        /// </summary>
        void AddButtonClick(int pos)
        {
            certificateSelectBottomSheet = CertificateSelectBottomSheet.newInstance();
            certificateSelectBottomSheet.pos = pos;
            certificateSelectBottomSheet.cancle += Cancel;
            certificateSelectBottomSheet.erroraction += ErrorAction;
            certificateSelectBottomSheet.action += AttachActionAsync;
            certificateSelectBottomSheet.Cancelable = false;
            certificateSelectBottomSheet.OnCancelBottomSheet += Cancel_Click;
            certificateSelectBottomSheet.Show(SupportFragmentManager, certificateSelectBottomSheet.Tag);
        }

        /// <summary>
        /// Maps the sheet's error codes to localized messages; any other code shows nothing.
        /// </summary>
        public void ErrorAction(int errorCode)
        {
            switch (errorCode)
            {
                case 100:
                    Alert(DisplayStrings.Common.Error.Localised(), DisplayStrings.Attachments.SizeError.Localised());
                    break;
                case 200:
                    Alert(DisplayStrings.Common.Error.Localised(), DisplayStrings.Attachments.FileError.Localised());
                    break;
                case 300:
                    Alert(DisplayStrings.Common.Error.Localised(), DisplayStrings.Attachments.SizeTypeError.Localised());
                    break;
            }
        }

        /// <summary>
        /// Shows a one-button dialog whose OK action does nothing.
        /// </summary>
        public void Alert(string title, string msg)
        {
            UIStyles uiStyles = new UIStyles();
            CommonFunctionality.alertDialogWithOkButtonShow(this, title, msg, () =>
            {

            });
        }
        void Cancel_Click()
        {
            
        }
        /// <summary>
        /// Called by CameraEdit through the listener registered in OnStart. When NewImage is false,
        /// as AttachActionAsync sends it, the edited bitmap's JPEG bytes and the image path replace
        /// the pending attachment's data and URLs, and SetAttachment stores them.
        /// </summary>
        public void Edited_img_to_save(Stream stream, Intent intent, CameraEdit cameraEdit)
        {
            var isEditNewImage = intent.GetBooleanExtra("NewImage", false);

            if (isEditNewImage == true)
            {
                if (stream != null)
                {
                    var attachment = GalleryViewModel.GetImageListFromByteArray(Displayeditedimg(BitmapFactory.DecodeStream(stream), intent.GetIntExtra("Position", 0),
                            isEditNewImage, false), false).First();
                    attachment.Url = intent.GetStringExtra("imagePath");
                }
            }
            else
            {
                if (stream != null)
                {

                    var pos = intent.GetIntExtra("Position", 0);
                    var indexpath = new CIndexPath(intent.GetIntExtra("groupPosition", 0), intent.GetIntExtra("childPosition", 0));
                    var filedata = Displayeditedimg(BitmapFactory.DecodeStream(stream), pos,
                        isEditNewImage, false);

                    var attachment = GalleryViewModel.GetImageListFromByteArray(filedata, false).First();
                    attachment.Url = intent.GetStringExtra("imagePath");
                    auditDetailAttachments.FileData = filedata;
                    auditDetailAttachments.Url = attachment.Url;
                    auditDetailAttachments.FilePath = attachment.Url;
                    SetAttachment();
                }
            }

            // Both branches end by closing the edit view.
            cameraEdit.PopView();
        }

        /// <summary>
        /// Only the bitmap is used: it is compressed to JPEG at the highest quality, 100, and the
        /// resulting bytes are returned.
        /// </summary>
        public byte[] Displayeditedimg(Bitmap bitmap, int position, bool isEditNewImage, bool isVideo = false)
        {
            MemoryStream stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Removing the previous listener before adding this one makes this activity the receiver
        /// of edited images each time it starts.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            CameraEdit.removeListener();
            CameraEdit.addListener(this);
        }

        /// <summary>
        /// async void: it dismisses the sheet, then either stores the attachment locally for row
        /// AttachmentPos when offline, or uploads it and updates that row from the server response.
        /// </summary>
        private async void SetAttachment()
        {
            if (certificateSelectBottomSheet != null)
            {
                certificateSelectBottomSheet.Dismiss();
            }

            CategoryAttachmentResponse categoryAttachmentResponse = null;

            if (!CrossConnectivity.Current.IsConnected)
            {
                categoryViewModel.UpdateAttachmentOfflineValue(categoryposition, AttachmentPos, auditDetailAttachments);
                adapter.NotifyItemChanged(AttachmentPos);
            }
            else
            {
                AttachmentUpload attachmentUpload = new AttachmentUpload(id, categoryViewModel.CustomSections.Sections[categoryposition].Elements[AttachmentPos].ElementId, "Question");

                cSProgress = CShowProgress.getInstance();
                cSProgress.showProgress(this);

                try
                {
                    // The upload runs on a background task so the UI thread can keep showing
                    // progress; after the await, the code continues on the UI thread, and upload
                    // exceptions are swallowed, leaving the response null.
                    await Task.Factory.StartNew(() =>
                    {
                        categoryAttachmentResponse = MediaUploadManager.CallAttachmentDataAPIAsync(attachmentUpload, auditDetailAttachments);
                    });
                }
                catch (Exception)
                {
                }

                if (categoryAttachmentResponse != null)
                {
                    // An empty error list means success; otherwise the message of one of the
                    // returned errors is shown.
                    if (categoryAttachmentResponse.Errors.Count == 0)
                    {
                        Alert(DisplayStrings.Common.Success.Localised(), categoryAttachmentResponse.Message);
                        categoryViewModel.UpdateAttachmentValue(categoryposition, AttachmentPos, categoryAttachmentResponse.AttachmentDetails, () =>
                        {
                            adapter.NotifyItemChanged(AttachmentPos);
                        });
                    }
                    else if (categoryAttachmentResponse.Errors.Count > 1)
                    {
                        Alert(DisplayStrings.Common.Error.Localised(), categoryAttachmentResponse.Errors[1].Message);
                    }
                    else
                    {
                        Alert(DisplayStrings.Common.Error.Localised(), categoryAttachmentResponse.Errors[0].Message);
                    }

                }

                // The progress indicator is hidden whether the upload succeeded, failed or threw.
                if (cSProgress != null)
                {
                    cSProgress.hideProgress();
                }
            }
        }

        /// <summary>
        /// Stores the row and attachment in fields read later by SetAttachment and
        /// Edited_img_to_save. Anything not from the file manager is first opened in CameraEdit
        /// with NewImage false, so the edited result takes the replace branch of
        /// Edited_img_to_save.
        /// </summary>
        void AttachActionAsync(int pos, AuditDetailAttachments auditDetailAttachments)
        {
            AttachmentPos = pos;
            this.auditDetailAttachments = auditDetailAttachments;
            if (!auditDetailAttachments.FileFrom.Equals("FileManager"))
            {
                Intent img_intent = new Intent(this, typeof(CameraEdit));
                img_intent.PutExtra("imagePath", auditDetailAttachments.FilePath);
                img_intent.PutExtra("NewImage", false);
                img_intent.PutExtra("CamaraPicked", false);
                StartActivity(img_intent);
            }
            else
            {
                SetAttachment();
            }

        }

        void SelectedBottomSheetItem(object sender, ListAdapterClickEventArgs args)
        {

        }

        /// <summary>
        /// For example, with 3 sections, position 0 hides previous, position 2 hides next, and
        /// position 1 shows both; a single section hides both. Invisible keeps the layout space,
        /// and invisible views receive no clicks, which keeps PrevClick and NextClick within range.
        /// </summary>
        private void SetNextPreviousLayout(int pos)
        {
            if (categoryViewModel.CustomSections.Sections.Count == 1)
            {
                prevRL.Visibility = ViewStates.Invisible;
                nextRL.Visibility = ViewStates.Invisible;
            }
            else
            {
                if (pos == 0)
                {
                    buttomLayout.Visibility = ViewStates.Visible;
                    prevRL.Visibility = ViewStates.Invisible;
                    nextRL.Visibility = ViewStates.Visible;
                }
                else if (categoryViewModel.CustomSections.Sections.Count - 1 == pos)
                {
                    buttomLayout.Visibility = ViewStates.Visible;
                    nextRL.Visibility = ViewStates.Invisible;
                    prevRL.Visibility = ViewStates.Visible;
                }
                else
                {
                    prevRL.Visibility = ViewStates.Visible;
                    nextRL.Visibility = ViewStates.Visible;
                    buttomLayout.Visibility = ViewStates.Visible;
                }

            }
        }

        /// <summary>
        /// Initilize the Layout
        /// </summary>
        void Initilize()
        {
            // Binds the views and subscribes the click and text handlers that drive search,
            // filtering, navigation and scrolling to the top.
            allQuestion = FindViewById<TextView>(Resource.Id.all_questions);
            allQuestion.Text = DisplayStrings.Audit.MobileAppAllQuestions.Localised();
            buttomLayout = FindViewById<LinearLayout>(Resource.Id.linear_layout_NextPrev);
            nextSectionTv = FindViewById<TextView>(Resource.Id.nextTvCategory);
            previousSectionTv = FindViewById<TextView>(Resource.Id.prevTvCategory);
            categoryTitle = FindViewById<TextView>(Resource.Id.categoryTitle);

            filterRL = FindViewById<RelativeLayout>(Resource.Id.filter_relative_layout);
            filterRL.Click += FilterClick;

            auditBackButton = FindViewById<RelativeLayout>(Resource.Id.audit_detail_back_btn);
            auditBackButton.Click += OnBackClick;

            header_layout = FindViewById<LinearLayout>(Resource.Id.header_layout);

            searchbar = FindViewById(Resource.Id.bottomSearchbar);
            Mic = searchbar.FindViewById<ImageButton>(Resource.Id.searchBarMic);
            Cancelbtn = searchbar.FindViewById<TextView>(Resource.Id.searchbarcancel);
            Cancelbtn.Click += CancelClick;
            SearchText = searchbar.FindViewById<EditText>(Resource.Id.searchbaredittext);
            // Every text change re-runs the search and rebuilds the adapter.
            SearchText.TextChanged += SearchText_TextChanged;

            audit_detail_search_icon = FindViewById<ImageView>(Resource.Id.audit_detail_search_icon);
            audit_detail_search_icon.Click += SearchClick;
            allQuetionFilter = FindViewById<ImageView>(Resource.Id.all_questions_filter);
            allQuetionFilter.Click += FilterClick;

            vieweOne = FindViewById<View>(Resource.Id.auditviewContainerone);

            prevRL = FindViewById<LinearLayout>(Resource.Id.prevTv);
            nextRL = FindViewById<LinearLayout>(Resource.Id.nextTv);
            prevRL.Click += PrevClick;
            nextRL.Click += NextClick;

            recyclerView = FindViewById<RecyclerView>(Resource.Id.auditContainerRv);
            recyclerView.HasFixedSize = true;
            RecyclerView.LayoutManager linearLayoutManager = new LinearLayoutManager(this);
            recyclerView.SetLayoutManager(linearLayoutManager);
            // The listener shows or hides the go-to-top icon as the list scrolls.
            var listener = new XamarinRecyclerViewOnScrollListener((LinearLayoutManager)linearLayoutManager);
            recyclerView.AddOnScrollListener(listener);
            goToTopIv = FindViewById<ImageView>(Resource.Id.goToTopCategory);
            goToTopIv.Click += GoToTopClick;

            noDataFound = FindViewById<TextView>(Resource.Id.no_data_found);
            noDataFound.Text = DisplayStrings.Common.NoData.Localised();

            // Creates the filter view model that FilterClick reads its options from.
            filterViewModel = LoadBottomSheets(FilterDataType.UnifiedCategoryFilter, FilterOperationType.Sort, DisplayStrings.Common.Filter.Localised(), SortOptionList);
        }

        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            categoryViewModel.SearchedList(e.Text.ToString(), () =>
            {
                SetAdapter();
            });
        }

        /// <summary>
        /// On each scroll, hides the go-to-top icon when row 0 is completely visible and shows it
        /// otherwise, including when FindFirstCompletelyVisibleItemPosition returns -1 because no
        /// row is fully visible.
        /// </summary>
        public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
        {
            public delegate void LoadMoreEventHandler(object sender, EventArgs e);
            LinearLayoutManager LayoutManager;

            public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager)
            {
                LayoutManager = layoutManager;
            }

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);

                var visibleItemCount = recyclerView.ChildCount;
                var totalItemCount = recyclerView.GetAdapter().ItemCount;
                var pastVisiblesItems = LayoutManager.FindFirstVisibleItemPosition();

                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() == 0)
                {
                    GoToTopOff();
                }

                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() != 0)
                {
                    GoToTopOn();
                }
            }
        }

        /// <summary>
        /// Setting the text raises TextChanged, which also searches and rebuilds the list. The
        /// explicit empty search then notifies the current adapter before the header replaces the
        /// search bar.
        /// </summary>
        void CancelClick(object sender, EventArgs args)
        {
            SearchText.Text = "";
            categoryViewModel.SearchedList("", () =>
            {
                adapter.NotifyDataSetChanged();
            });
            OnHideKeyBoard();
            searchbar.Visibility = ViewStates.Gone;
            header_layout.Visibility = ViewStates.Visible;
        }

        public void OnHideKeyBoard()
        {
            try
            {
                InputMethodManager manager = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
                // CurrentFocus can be null, and the resulting exception is caught and written to
                // the console.
                manager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
        }
        /// <summary>
        /// Builds a new sheet on each tap from the first filter group. Item taps go to
        /// SelectedFilter, and the sheet's apply action runs ApplyFilter.
        /// </summary>
        void FilterClick(object sender, EventArgs args)
        {
            DialogFragment = null;
            List<FilterOption> SectionList = filterViewModel.DataSource.First().Filters;
            DialogFragment = new BottomSheetFragment<FilterOption, FilterItemViewHolder>(SectionList,
                   Resource.Layout.FilterBottomSheetList, DisplayStrings.Common.FilterBy.Localised(), DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.Cancel.Localised(), 1, true, "");
            DialogFragment.ApplyChanges = ApplyFilter;

            DialogFragment.Adapter = new ListAdapter<FilterOption, FilterItemViewHolder>(SectionList, (item, holder) =>
            {
                holder.SetData(item, false);
            }, Resource.Layout.FilterBottomSheetItemList, SelectedFilter);

            DialogFragment.Show(SupportFragmentManager, DialogFragment.Tag);
        }

        /// <summary>
        /// Replaces the filterViewModel field, sets its dialog title and returns the same instance.
        /// </summary>
        protected FilterViewModel LoadBottomSheets(FilterDataType dataType, FilterOperationType operationType, string dialogTitle, List<FilterOption> options)
        {
            filterViewModel = null;
            filterViewModel = new FilterViewModel(dataType, operationType, options);
            filterViewModel.DialogTile = dialogTitle;
            return filterViewModel;
        }

        protected void ApplyFilter()
        {
            // Single requires exactly one selected option and throws otherwise; the chosen
            // option's name becomes the header text, and its StatusCode becomes the filter used by
            // SetAdapter.
            filterOption = filterViewModel.DataSource.First().Filters.Where(x => x.IsSelected == true).Single();
            allQuestion.Text = filterOption.Name;
            categoryViewModel.filterState = filterOption.StatusCode;
            SetAdapter();
        }

        void SelectedFilter(FilterOption SectionList, ListAdapterClickEventArgs args)
        {
            // Passes group 0 and the tapped position to the filter view model, then redraws the
            // sheet so the selection shows.
            filterViewModel.UpdateCategoryState(0, args.Position);
            DialogFragment.Adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// The microphone button in the search bar stays hidden while searching.
        /// </summary>
        void SearchClick(object sender, EventArgs args)
        {
            header_layout.Visibility = ViewStates.Gone;
            Mic.Visibility = ViewStates.Gone;
            searchbar.Visibility = ViewStates.Visible;
        }


        private void SetCategoryTitle(int pos)
        {
            try
            {
                // An out-of-range index is swallowed and leaves the previous title in place.
                categoryTitle.Text = categoryViewModel.CustomSections.Sections[pos].DisplayTitle;
            }
            catch (Exception ex)
            {

            }
        }

        public void PrevClick(object sender, EventArgs e)
        {
            // No lower bound is checked here; SetNextPreviousLayout hides this button at section
            // 0.
            categoryposition--;
            subposition = 0;
            SetCategoryTitle(categoryposition);

            SetNextPreviousLayout(categoryposition);

            // CategoryIndex must be set before GenerateOriginalElements so that the elements come
            // from the new section; both branches then rebuild through SetAdapter.
            categoryViewModel.CategoryIndex = categoryposition;
            categoryViewModel.GenerateOriginalElements();
            if (categoryViewModel.GetCategoryElements().Any(x => x.ShowQuestion))
            {
                SetAdapter();
            }
            else
            {
                categoryViewModel.CategoryIndex = categoryposition;

                SetAdapter();
            }

        }

        public void NextClick(object sender, EventArgs e)
        {
            // No upper bound is checked here; SetNextPreviousLayout hides this button at the last
            // section.
            categoryposition++;
            subposition = 0;
            SetCategoryTitle(categoryposition);
            SetNextPreviousLayout(categoryposition);
            categoryViewModel.CategoryIndex = categoryposition;
            categoryViewModel.GenerateOriginalElements();
            if (categoryViewModel.GetCategoryElements().Any(x => x.ShowQuestion))
            {
                SetAdapter();
            }
            else
            {
                categoryViewModel.CategoryIndex = categoryposition;

                SetAdapter();
            }

        }

        /// <summary>
        /// Returns to AuditMasterActivity with the original position, id and titles rather than the
        /// current categoryposition, and finishes this activity so it leaves the back stack.
        /// </summary>
        public void OnBackClick(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(AuditMasterActivity));
            intent.PutExtra("position", position);
            intent.PutExtra("id", id);
            intent.PutExtra("title", displayname);
            intent.PutExtra("categoryTitle", categoryTitles);
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// The hardware back button follows the same path as the on-screen back button.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent intent = new Intent(this, typeof(AuditMasterActivity));
            intent.PutExtra("position", position);
            intent.PutExtra("id", id);
            intent.PutExtra("title", displayname);
            intent.PutExtra("categoryTitle", categoryTitles);
            StartActivity(intent);
            Finish();

        }

        /// <summary>
        /// Static so that the nested scroll listener can call these without an activity reference.
        /// </summary>
        static void GoToTopOff()
        {
            goToTopIv.Visibility = ViewStates.Gone;
        }
        static void GoToTopOn()
        {
            goToTopIv.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Hides the icon at once instead of waiting for the scroll listener to do so.
        /// </summary>
        void GoToTopClick(object sender, EventArgs e)
        {
            recyclerView.SmoothScrollToPosition(0);
            GoToTopOff();
        }
    }
}
