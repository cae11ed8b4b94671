/*
 * Shows an audit's references in tabs, one ReferenceListFragment per entry of the static
 * ViewModel's AuditRefTableViewControllers, and lets the user add URL, system-record or attachment
 * references depending on the selected tab's type. The static ViewModel must be assigned before
 * the activity starts, because OnCreate reads it to build the tabs. URL entries are typed into a
 * bottom sheet whose rows write into the section's Filters. System records are picked in
 * SystemRecordListActivity, which shares the same ViewModel. Attachments go through a permission
 * request, the system document picker, a size check and a file bottom sheet before their bytes are
 * read. CurrentItem, set on tab selection, indexes ListFragments, DataSource and
 * AuditRefTableViewControllers together, and Done saves and reports whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Audit;
using SYDALIX.Views.Fragments;
using AlteRix;
using Google.Android.Material.Tabs;
using Java.IO;
using Java.Lang;
using Java.Util;
using Newtonsoft.Json;
using static SYDALIX.Views.Fragments.ReferenceListFragment;
using static Android.Widget.TextView;

namespace SYDALIX.Controller.Audit
{
	[Activity(Label = "ReferenceListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ReferenceListActivity : BaseActivity.BaseActivity, TabLayout.IOnTabSelectedListener
    {
        /// <summary>
        /// Request codes that let OnActivityResult tell a document pick from a system-record pick.
        /// </summary>
        private readonly int PICKFILE_RESULT_CODE = 1120;
        private readonly int SELECT_SYSTEM_RECORD = 1110;
        /// <summary>
        /// Index of the selected tab. It stays 0 until a tab is selected and must be a valid index
        /// into ListFragments, DataSource and AuditRefTableViewControllers.
        /// </summary>
        private int CurrentItem;
        private TabLayout TabLayout;
        private ImageButton Done;
        private ImageButton Add;
        private TextView NavigationTitle;
        private View Framelayout;
        private DocumentPicker DocumentPicker;
        /// <summary>
        /// Holds one fragment per tab, in tab order, so a tab position can be used directly as an
        /// index.
        /// </summary>
        public List<ReferenceListFragment> ListFragments = new List<ReferenceListFragment>();
        private BottomSheetFragment<FilterOption, AuditAnswerLayout> DialogFragment;
        private BottomSheetFragment<AuditDetailAttachments, FileListLayout> FileDialogFragment;
        /// <summary>
        /// Static so the launching code and SystemRecordListActivity can hand the same model in and
        /// out without passing it through an intent.
        /// </summary>
        public static AuditReferenceModel ViewModel;
        public Action<AuditReferenceModel> DoneButtonTapAction;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ReferenceContainer);

            // Initialize must run first because AddTabs uses the TabLayout and relies on the
            // tab-selected listener it registers.
            Initialize();
            AddTabs();
        }

        private void AddTabs()
        {
            // The loop count comes from AuditRefTableViewControllers but titles come from
            // DataSource, so DataSource needs at least as many sections.
            for (int i = 0; i < ViewModel.AuditRefTableViewControllers.Count; i++)
            {
                var fragment = ReferenceListFragment.NewInstance(ViewModel, i);
                // The fragment is added before its tab, so when the first tab is added as selected
                // and the listener fires, OnPageSelected(0) finds fragment 0.
                ListFragments.Add(fragment);
                TabLayout.AddTab(TabLayout.NewTab().SetText(ViewModel.DataSource[i].SectionTitle), i == 0);
                // Content description is the section title with a "btn" prefix, so a section
                // titled "Files" gives "btnFiles".
                TabLayout.GetTabAt(i).SetContentDescription("btn"+ViewModel.DataSource[i].SectionTitle);
            }
        }

        private void Initialize()
        {
            // Starts from an empty list that AddTabs then fills in tab order.
            ListFragments = new List<ReferenceListFragment>();

            RelativeLayout mainWrapper = FindViewById<RelativeLayout>(Resource.Id.mainWrapper);
            mainWrapper.AddView(Loader, Parameters);

            var navigationVIew = FindViewById(Resource.Id.ReferenceNavigationView);

            Framelayout = FindViewById(Resource.Id.frameLayout);

            NavigationTitle = navigationVIew.FindViewById<TextView>(Resource.Id.NavigationTitle);
            Done = navigationVIew.FindViewById<ImageButton>(Resource.Id.DoneButton);

            var backButton = navigationVIew.FindViewById<ImageButton>(Resource.Id.BackButton);
            Add = FindViewById<ImageButton>(Resource.Id.AddButton);

            TabLayout = FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.Tabs);
            TabLayout.AddOnTabSelectedListener(this);

            backButton.Click += BackButton_Click;
            Add.Visibility = ViewStates.Visible;
            Add.Click += Add_Click;
            Done.Visibility = ViewStates.Visible;
            Done.Click += Done_Click;
            Done.SetScaleType(ImageView.ScaleType.CenterInside);
            Done.SetImageResource(Resource.Drawable.Done);

            NavigationTitle.Text = DisplayStrings.References.ReferenceTitle.Localised();

            // In view-only mode only the back button stays, so nothing can be added or saved from
            // this screen.
            if (ViewModel.ViewOnly)
            {
                Add.Visibility = ViewStates.Gone;
                Done.Visibility = ViewStates.Gone;
            }

            SetAutomationId();
            // The picker's FileReferences list is what the file bottom sheet shows and what
            // ApplyFileChanges copies and adds to the model.
            DocumentPicker = new DocumentPicker(this.BaseContext, ViewModel);

            backButton.ContentDescription = "btnBack";
        }

        private void SetAutomationId()
        {
            Done.ContentDescription = "btnSubmit";
            Add.ContentDescription = "btnAddReference";
            NavigationTitle.ContentDescription = "lbl"+DisplayStrings.References.ReferenceTitle.Localised();
        }

        private void ShowPopupController(int currentItem)
        {
            // Reference types other than these three do nothing on Add.
            switch (ViewModel.GetAuditReferenceTypeFromIndex(currentItem))
            {
                case AuditReferenceTypeEnum.URL:
                    ShowURLBottomSheet(currentItem);
                    break;
                case AuditReferenceTypeEnum.SystemRecord:
                    ShowRecordSearchController();
                    break;
                case AuditReferenceTypeEnum.Attachment:
                    // Attachments do not open the picker here. The picker opens from
                    // OnRequestPermissionsResult, which ignores the grant results and request
                    // code.
                    RequestPermissions(new[] { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage }, 0);
                    break;
            }
        }

        private void OpenDocumentPicker()
        {
            string[] mimeTypes =
                {"application/*", "font/*", "message/*", "model/*", "text/*" };

            var intent = new Intent(Intent.ActionOpenDocument);
            intent.SetType("*/*");
            intent.PutExtra(Intent.ExtraLocalOnly, true);
            intent.PutExtra(Intent.ExtraMimeTypes, mimeTypes);
            intent.PutExtra(Intent.ExtraAllowMultiple, true);


            StartActivityForResult(intent, PICKFILE_RESULT_CODE);

        }

        private void ShowURLBottomSheet(int currentItem)
        {
            FiltersSectionList _filterlist = ViewModel.DataSource[currentItem];
            var _filterWithTextView = _filterlist;
            // Replaces the section's fields with two empty rows, title first and URL second.
            // ApplyChanges depends on this order when it reads First as the title and Last as the
            // URL.
            _filterWithTextView.Filters = new List<FilterOption> { new FilterOption("", 0, "", "Title *"), new FilterOption("", 0, "", "URL") };
            DialogFragment = null;

            DialogFragment = new BottomSheetFragment<FilterOption, AuditAnswerLayout>(_filterlist.Filters, Resource.Layout.RefDetail_List_Layout, ViewModel.DataSource[currentItem].SectionTitle,
            AlteRix.DisplayStrings.Common.Done.Localised(), AlteRix.DisplayStrings.Common.Cancel.Localised(), 1);

            DialogFragment.ApplyChanges = ApplyChanges;
            DialogFragment.removeIremDecoration();

            DialogFragment.Adapter = new ListAdapter<FilterOption, AuditAnswerLayout>(_filterlist.Filters, (item, holder) =>
            {
                // Each row reports typed text through FieldsUpdated, which stores it by row
                // position in DataSource[CurrentItem].Filters.
                holder.ChangedField = FieldsUpdated;
                holder.SetReference(item, holder.AdapterPosition, EnableDone);
            }, Resource.Layout.AnswerCell);

            DialogFragment.Show(SupportFragmentManager, DialogFragment.Tag);
            // Apply starts disabled, so the sheet cannot be confirmed until a title is typed.
            DialogFragment.EnableApply(false);
        }

        private void ShowFileBottomSheet(int currentItem)
        {
            FileDialogFragment = null;

            FileDialogFragment = new BottomSheetFragment<AuditDetailAttachments, FileListLayout>(DocumentPicker.FileReferences, Resource.Layout.RefDetail_List_Layout, ViewModel.DataSource[currentItem].SectionTitle,
            AlteRix.DisplayStrings.Common.Done.Localised(), AlteRix.DisplayStrings.Common.Cancel.Localised(), 0);

            FileDialogFragment.ApplyChanges = ApplyFileChanges;
            FileDialogFragment.removeIremDecoration();

             FileDialogFragment.Adapter = new ListAdapter<AuditDetailAttachments, FileListLayout> (DocumentPicker.FileReferences, (item, holder) =>
             {
                 // Every row edit calls DoneEnable, which re-checks all titles in the list.
                 holder.SetData(item, holder.AdapterPosition, DoneEnable);
             }, Resource.Layout.FileList_Layout);

            FileDialogFragment.Show(SupportFragmentManager, FileDialogFragment.Tag);
            FileDialogFragment.EnableApply(false);
        }

        /// <summary>
        /// Enables Apply while it walks the list and disables it at the first empty title. For
        /// titles "a" then "", it is enabled after the first and disabled at the second. An empty
        /// list leaves it as it was. Any exception, such as a null Title, is swallowed and leaves
        /// the button unchanged.
        /// </summary>
        private void DoneEnable(bool obj)
        {
            try
            {
                foreach (AuditDetailAttachments attachment in DocumentPicker.FileReferences)
                {
                    if (attachment is null)
                        continue;
                    if (attachment.Title.Length == 0)
                    {
                        FileDialogFragment.EnableApply(false);
                        break;
                    }
                    FileDialogFragment.EnableApply(true);
                }
            }
            catch (System.Exception)
            {
            }
        }
                
        /// <summary>
        /// Passes the row's own validity verdict straight to the Apply button.
        /// </summary>
        private void EnableDone(bool obj)
        {
            DialogFragment.EnableApply(obj);
        }

        private void ApplyChanges()
        {
            // A title made only of spaces counts as missing.
            var titleEntered = !string.IsNullOrEmpty(DialogFragment._Filters.First().Name.Trim());
            var validURLEntered = CommonFunctionality.IsURLValid(DialogFragment._Filters.Last().Name);
            if (validURLEntered && titleEntered)
            {
                DialogFragment.Dismiss();
                var fragment = ListFragments[CurrentItem];

                // The fragment's view model is refreshed from the current tab before the save
                // calls back into LoadReferences.
                fragment.RefTabViewModel = ViewModel.AuditRefTableViewControllers[CurrentItem];

                // Saves the section's two rows and passes fragment.LoadReferences as the callback,
                // so the list can refresh when the save completes.
                ViewModel.SaveAuditURLReference(ViewModel.DataSource[CurrentItem].Filters, fragment.LoadReferences);
                Done.SetImageResource(Resource.Drawable.Done);
            }
            else
            {
                RunOnUiThread(() =>
                {
                    // When the title is missing, the title message is shown even if the URL is
                    // also invalid. The invalid-URL message appears only once a title is present.
                    CommonFunctionality.alertDialogWithOkButtonShow(DialogFragment.Context, DisplayStrings.Common.Warning.Localised(), titleEntered? DisplayStrings.Common.InvalidURL.Localised(): DisplayStrings.References.FileTitleMandatory.Localised(), ()=> { });
                });
            }
        }

        private void ApplyFileChanges()
        {
            // The mandatory check is made on the whole ViewModel, not on the sheet's rows alone.
            if (ViewModel.IsMandatoryFieldsCompleted())
            {
                FileDialogFragment.Dismiss();

                RunOnUiThread(() =>
                {
                    ShowLoading();
                });

                try
                {
                    for (int i = 0; i < DocumentPicker.FileReferences.Count(); i++)
                    {
                        AuditDetailAttachments attachment = DocumentPicker.FileReferences[i];

                        Java.IO.File localFile = new Java.IO.File(attachment.DocPath);

                        if (!localFile.Exists())
                            localFile.Mkdirs();

                        // Files already in the app folder are not copied again, and an existing
                        // copy at DocPath is overwritten.
                        if(!attachment.IsCopiedToAppFolder)
                            System.IO.File.Copy(attachment.FilePath, attachment.DocPath, true);

                        // Stores the file's bytes on the attachment. GetFileData returns null on a
                        // read failure, so FileData can be null here.
                        DocumentPicker.FileReferences[i].FileData = GetFileData(localFile);
                    }
                }
                catch (System.Exception ex)
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), ex.Message);
                    });
                    // Returns before AddRange, so none of the batch is added to the model after an
                    // exception, even for files handled earlier in the loop.
                    return;
                }

                RunOnUiThread(() =>
                {
                    HideLoading();
                });

                // The picked files join DocumentReferences only after every file has been copied
                // and read.
                ViewModel.DocumentReferences.AddRange(DocumentPicker.FileReferences);

                var fragment = ListFragments[CurrentItem];
                fragment.RefTabViewModel = ViewModel.AuditRefTableViewControllers[CurrentItem];
                fragment.LoadReferences();
                Done.SetImageResource(Resource.Drawable.Done);

            }
            else
            {
                RunOnUiThread(() =>
                {
                    CommonFunctionality.alertDialogShow(FileDialogFragment.Context, DisplayStrings.Common.Warning.Localised(), DisplayStrings.References.FileTitleMandatory.Localised());
                });
            }
        }
                
        private void ShowRecordSearchController()
        {
            try
            {
                Intent _intent = new Intent(this, typeof(SystemRecordListActivity));
                // Assigns the shared model before starting the list, so selected records are
                // worked on against this same ViewModel.
                SystemRecordListActivity.ViewModel = null;
                SystemRecordListActivity.ViewModel = ViewModel;
                StartActivityForResult(_intent, SELECT_SYSTEM_RECORD);
            }
            catch (System.Exception)
            {
            }
        }

        private void FieldsUpdated(string text, int position)
        {
            // Writes the text into the same Filters list that ShowURLBottomSheet assigned, with
            // position 0 for the title and 1 for the URL.
            ViewModel.DataSource[CurrentItem].Filters[position].Name = text;

            // Only the title row toggles Apply. URL validity is checked later in ApplyChanges.
            if (position == 0)
            {
                DialogFragment.EnableApply(text.Trim().Length > 0);
            }
        }

        public void ReplaceFragment(ReferenceListFragment fragment)
        {
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameLayout, fragment).Commit();
            // LoadReferences is called here only when the fragment's ReferenceRecycler is already
            // non-null.
            if (fragment.ReferenceRecycler != null)
            {
                fragment.LoadReferences();
            }
        }

        

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            OpenDocumentPicker();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == SELECT_SYSTEM_RECORD)
            {
                if (resultCode == Result.Ok)
                {
                    // Selected records arrive as a JSON list in the "SelectedRecords" extra and
                    // are appended to any records already held.
                    var records = JsonConvert.DeserializeObject<List<AuditSystemReferences>>(data.GetStringExtra("SelectedRecords"));
                    ViewModel.SystemRecordReferences.AddRange(records);

                    // Guards against a result arriving before any tab fragments exist.
                    if (ListFragments.Count > 0)
                    {
                        ListFragments[CurrentItem].LoadReferences();
                        Done.SetImageResource(Resource.Drawable.Done);

                    }
                }
            }
            else if(resultCode == Result.Ok)
            {
                var attachments = DocumentPicker.getUrisFromIntent(data);

                bool _fileSizeExceeded = false;
                foreach (var attachment in attachments)
                {
                    // Stops at the first file over the size limit, shows its message, and then
                    // skips the file sheet for the whole selection.
                    if (_fileSizeExceeded)
                        break;
                    var selectedFile = new Java.IO.File(attachment.FileUrl);
                    if (selectedFile is null)
                        continue;
                    var alertMessage = DocumentPicker.IsFileSizeExceeded(selectedFile);
                    if (!string.IsNullOrEmpty(alertMessage))
                    {
                        _fileSizeExceeded = true;
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), alertMessage);
                    }
                }

                if (!_fileSizeExceeded)
                {
                    ShowFileBottomSheet(CurrentItem);
                }
            }
        }

        public void OnTabReselected(TabLayout.Tab tab)
        {
            
        }

        public void OnTabSelected(TabLayout.Tab tab)
        {
            // CurrentItem is set before the fragment swap, and every later add or apply reads it.
            CurrentItem = tab.Position;
            OnPageSelected(CurrentItem);
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {
            
        }

        /// <summary>
        /// Swaps in the tab's fragment. It does nothing while ListFragments is empty.
        /// </summary>
        public void OnPageSelected(int position)
        {
            if (ListFragments.Count > 0)
            {
                var fragment = ListFragments[position];
                ReplaceFragment(fragment);
            }
        }

        private void Done_Click(object sender, EventArgs e)
        {
            // SaveReferences runs before the counts are checked, so the flag reflects the model's
            // lists as they stand after saving.
            ViewModel.SaveReferences();

            bool _isItemAdded = false;
            // The flag is true when any added or removed list is non-empty. One removed text link
            // with nothing added still gives true.
            if (ViewModel.DocumentReferences.Count > 0 || ViewModel.TextLinkReferences.Count > 0 || ViewModel.SystemRecordReferences.Count > 0)
                _isItemAdded = true;
            if (ViewModel.RemovedDocumentReferences.Count > 0 || ViewModel.RemovedTextLinkReferences.Count > 0 || ViewModel.RemovedSystemRecordReferences.Count > 0)
                _isItemAdded = true;
            var resultIntent = new Intent();
            // The extra key is spelled "referanceAdded", so code reading this result must use that
            // exact spelling.
            resultIntent.PutExtra("referanceAdded", _isItemAdded);
            SetResult(Result.Ok,resultIntent);
            OnBackButtonPressed();
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }

        private void Add_Click(object sender, EventArgs e)
        {
            ShowPopupController(CurrentItem);
        }

        /// <summary>
        /// Copies the file one byte at a time until Read returns -1. Any exception is swallowed and
        /// null is returned in place of partial data.
        /// </summary>
        private byte[] GetFileData(Java.IO.File file)
        {
            byte[] bytes = null;

            try
            {
                FileInputStream input = new FileInputStream(file);
                ByteArrayOutputStream output = new ByteArrayOutputStream();
                var data = input.Read();
                while (data != -1)
                {
                    output.Write(data);
                    data = input.Read();
                }
                bytes = output.ToByteArray();
            }
            catch (System.Exception)
            {
            }

            return bytes;
        }
    }
}
