/*
 * Runs the incident capture screen, where the user picks an event type, a location, a date and a
 * time, lists the people involved, attaches photos or videos and types or dictates a description
 * before submitting. Initialize wires the views to their handlers. LoadEventData fills the event
 * list from the API and a default location from user settings, and the first GPS fix is stored as
 * geo data. Form values collect in a SubmitIncidentViewModel, whose mediaAttachments list also
 * backs the media strip, while people edits go through a copied list shown in a bottom sheet until
 * Done applies them. Other screens get their input from static view-model fields set just before
 * StartActivity and report back through OnActivityResult request codes, the CameraEdit listener
 * and the image viewer delegate. Submit always shows a confirm dialog first, then posts the
 * incident and uploads its media when online, or saves it locally when offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Speech;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AlteRix;
using Plugin.Connectivity;
using SYDALIX.ReusableListAdapter;
using AlteRix.Models;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Locations;
using System.Linq;
using System.IO;
using Android.Runtime;
using System;
using System.Collections.Generic;
using Android.Net;
using Android.Provider;
using AndroidX.Core.Content;
using Android;
using AndroidX.Core.App;
using System.Timers;
using SYDALIX.Controller.Gallery;
using SYDALIX.Views.Incident;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using Android.Util;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Utility;
using Newtonsoft.Json;

namespace SYDALIX.Controller.Incident
{
	[Activity(Label = "CaptureIncidentActivity", Theme = "@style/AppTheme.Launcher", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
		public class CaptureIncidentActivity : BaseActivity.BaseActivity, Android.Locations.ILocationListener, EventImageActionListener, AlteRix.IImageViewerDelegate
    {
        public static readonly int CaptureImage = 0;
        string Time;
        LocationViewModel locationViewModel;
        SubmitIncidentViewModel submitIncident;
        SubmitIncidenceMediaViewModel submitIncidenceMediaViewModel;
		/// <summary>
		/// Replaced with a new handler on every event selection, so it only ever holds the event
		/// chosen most recently.
		/// </summary>
		CaptureDataHandler captureEventHandler;
        public List<LocationFilterAPI> locationsModels;
        LocationFilterAPI locationDetail;
        List<EventTypes> Events;
        RelativeLayout eventRecyclerLayout;
        private LocationManager locationManager;
        ListAdapter<EventTypes, ListAdapterViewHolder> adapter;
        ListAdapter<AuditDetailAttachments, PhotoViewHolder> mediaAdapter;
        /// <summary>
        /// Static, so it is shared by every instance of this screen; Initialize resets it to an
        /// empty EventTypes each time the screen is created.
        /// </summary>
        public static EventTypes selectedEventType;
        /// <summary>
        /// Set by the first GPS fix in OnLocationChanged and null until one arrives; IncidentData
        /// copies it into the submission.
        /// </summary>
        GeoDataModel geo;
        /// <summary>
        /// Committed names for the incident. AddPeople_Click only adds while the count is nine or
        /// less, and the people chip shows the last entry.
        /// </summary>
        public List<string> peopleInvolvedNames = new List<string>();
        /// <summary>
        /// Working copy edited in the people bottom sheet. OpenOptions refreshes it from
        /// peopleInvolvedNames, and ApplyChanges makes it the committed list.
        /// </summary>
        public List<string> modifiedPeopleInvolvedNames = new List<string>();
        RelativeLayout relativeLayout;
        LinearLayout ReportEventLayout, PeoplesGrid, linearLayoutScroll;
        ImageButton HomeButton, STTIcon, SubmitButton;
        EditText PeopleInvolvedText, AddDescription;
        ImageView EventIcon, LocationIcon, DateIcon, TimeIcon;
        Button CameraButton, GalleryButton,AddPeople;
        BottomSheetFragment<string, ListAdapterViewHolder> DialogFragment;
        TextView Header, ReportEvent, LocationIncident, DateTimeIncident, NumberOfPeople, EventText,DateText, TimeText, PeopleInvolved, PeopleName;
        EditText LocationText;
        /// <summary>
        /// Request code for the location picker; OnActivityResult matches the same value as the
        /// literal 1010.
        /// </summary>
        private readonly int SELECT_LOCATION = 1010;
        /// <summary>
        /// Cleared while code writes a picked location's name into LocationText, so the
        /// text-changed handler does not replace that full location record with a name-only one.
        /// </summary>
        private bool listenForChanges = true;

        RecyclerView EventRecycler,MediaRecycler;
        public static readonly int VIDEO_CAPTURE = 101;
        public static readonly int CAPTURE_IMAGE_FULLSIZE_ACTIVITY_REQUEST_CODE = 1777;
        public List<ImageData> dataArray = new List<ImageData>();

        /// <summary>
        /// Source of the user's default location, which LoadEventData reads.
        /// </summary>
        SettingsViewModel settings = new SettingsViewModel();

        UIStyles uIStyles = new UIStyles();

        public static CaptureIncidentActivity NewInstance()
        {
            return new CaptureIncidentActivity();
        }

        /// <summary>
        /// The order matters: the content view must exist before Initialize looks up views,
        /// AddDefaultStrings writes into views that Initialize found, and LoadEventData runs last
        /// because its callback fills the event list and hides the loader shown here.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ShowLoading();
            SetContentView(Resource.Layout.CaptureIncidentLayout);
            Initialize();
            locationManager = (LocationManager)GetSystemService(LocationService);
            // A minimum time and distance of zero ask for GPS updates as soon as they are
            // available; OnLocationChanged unregisters after the first fix, so only one position
            // is kept.
            locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 0, 0, this);
            AddDefaultStrings();
            isRecording = false;
            LoadEventData();
        }

        /// <summary>
        /// Hides the soft keyboard when the background layouts are tapped. If no view has focus,
        /// CurrentFocus is null and the exception that follows is caught, so the tap does nothing.
        /// </summary>
        void onHideKeyBoard(object sender, EventArgs e)
        {
            try{
            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch(Exception ex){
                
            }
        }

        /// <summary>
        /// Registers this activity with CameraEdit each time it becomes visible, removing any
        /// earlier listener first, so edited images are delivered to Edited_img_to_save on this
        /// instance.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            CameraEdit.removeListener();
            CameraEdit.addListener(this);
        }

        /// <summary>
        /// Looks up the screen's views, sets localised hints and attaches click and text handlers.
        /// The view fields it assigns are used by nearly every other method, so it must run before
        /// them.
        /// </summary>
        public void Initialize()
        {
            locationViewModel = new LocationViewModel();
            submitIncident = new SubmitIncidentViewModel();
            submitIncidenceMediaViewModel = new SubmitIncidenceMediaViewModel();
            eventRecyclerLayout = FindViewById<RelativeLayout>(Resource.Id.EventRecycler_Layout);
            relativeLayout = FindViewById<RelativeLayout>(Resource.Id.RelativeLayout);
            relativeLayout.Click += onHideKeyBoard;
            // Places the Loader view inside the root layout so ShowLoading and HideLoading can
            // show it over the form.
            relativeLayout.AddView(Loader, Parameters);
            Header = FindViewById<TextView>(Resource.Id.txtHeader);
            EventText = FindViewById<TextView>(Resource.Id.txtEvent);
            EventText.Hint = DisplayStrings.Common.Choose.Localised();
            EventText.Click += OpenEventList;
            ReportEvent = FindViewById<TextView>(Resource.Id.txtReportEvent);
            ReportEvent.Text = DisplayStrings.Capture.ReportEvent.Localised();
            LocationText = FindViewById<EditText>(Resource.Id.txtLocation);
			// AfterTextChanged fires on every edit, including text set from code, which is why the
			// handler checks listenForChanges.
			LocationText.AfterTextChanged += Location_Textbox_TextChanged;
            LocationText.Hint = DisplayStrings.Common.SelectOrType.Localised(); //"Type or select";
            DateText = FindViewById<TextView>(Resource.Id.lblDate);
            EventText.TextChanged += Textbox_TextChanged;
            DateText.TextChanged += Textbox_TextChanged;
            DateText.Click += OpenDateComponent;
            TimeText = FindViewById<TextView>(Resource.Id.lblTime);
            TimeText.TextChanged += Textbox_TextChanged;
            TimeText.Click += OpenTimeComponent;
            PeopleInvolved = FindViewById<TextView>(Resource.Id.PeopleInvolved);
            LocationIncident = FindViewById<TextView>(Resource.Id.LocationIncident);
            DateTimeIncident = FindViewById<TextView>(Resource.Id.DateTimeIncident);
            ReportEventLayout = FindViewById<LinearLayout>(Resource.Id.ReportEventLayout);
            linearLayoutScroll = FindViewById<LinearLayout>(Resource.Id.linearLayoutScroll);
            linearLayoutScroll.Click += onHideKeyBoard;
            // The bottom sheet is first built over peopleInvolvedNames; ShowPeoples later swaps in
            // an adapter bound to the working copy.
            DialogFragment = new BottomSheetFragment<string, ListAdapterViewHolder>(peopleInvolvedNames, Resource.Layout.ListRowLayout, DisplayStrings.Capture.PeopleInvolved.Localised(), DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.Cancel.Localised(),1,true);
            DialogFragment.ApplyChanges = ApplyChanges;
            DialogFragment.cancelChanges = DismissChanges;
            PeoplesGrid = FindViewById<LinearLayout>(Resource.Id.PeoplesGrid);
            PeopleName = PeoplesGrid.FindViewById<TextView>(Resource.Id.NamesTakencell);
            PeoplesGrid.FindViewById<ImageButton>(Resource.Id.Remove_Button).Click += RemovePeople_Click;
            // Hidden at start because no names exist yet; LoadPeopleInvolved keeps this in step
            // with the list afterwards.
            PeoplesGrid.Visibility = peopleInvolvedNames.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            NumberOfPeople = FindViewById<TextView>(Resource.Id.NumberOfPeople);
            EventIcon = FindViewById<ImageView>(Resource.Id.EventIcon);
            EventIcon.SetImageResource(Resource.Drawable.caret_down);
            LocationIcon = FindViewById<ImageView>(Resource.Id.LocationIcon);
            DateIcon = FindViewById<ImageView>(Resource.Id.DateIcon);
            DateIcon.SetImageResource(Resource.Drawable.calendar);
            TimeIcon = FindViewById<ImageView>(Resource.Id.TimeIcon);
            TimeIcon.SetImageResource(Resource.Drawable.calendar);
            HomeButton = FindViewById<ImageButton>(Resource.Id.btnBack);
            STTIcon = FindViewById<ImageButton>(Resource.Id.btnReportMic);
            AddPeople = FindViewById<Button>(Resource.Id.btnAddPeople);
            CameraButton = FindViewById<Button>(Resource.Id.btnCamera);
            GalleryButton = FindViewById<Button>(Resource.Id.btnImage);
            SubmitButton = FindViewById<ImageButton>(Resource.Id.btnSubmit);
            CameraButton.Click += OpenCamera;
            EventIcon.Click += OpenEventList;
            GalleryButton.Click += OpenGallery;
            AddPeople.Click += AddPeople_Click;
            HomeButton.Click += HomeButton_Click;
            LocationIcon.Click += OpenLocationList;
            SubmitButton.Click += SubmitButton_Click;
            DateIcon.Click += OpenDateComponent;
            TimeIcon.Click += OpenTimeComponent;
            NumberOfPeople.Click += NumberOfPeople_Click;
            STTIcon.SetImageResource(Resource.Drawable.voice_icon);
            AddDescription = FindViewById<EditText>(Resource.Id.ActuleDescrebeTheIssue);
            PeopleInvolvedText = FindViewById<EditText>(Resource.Id.PeopleInvolvedText);
            EventRecycler = FindViewById<RecyclerView>(Resource.Id.EventRecyclerView);
            PeopleInvolvedText.Hint = DisplayStrings.Common.TypeHere.Localised();
            LinearLayoutManager gridLayoutManager = new LinearLayoutManager(this);
            EventRecycler.SetLayoutManager(gridLayoutManager);
            PeopleInvolvedText.TextChanged += PeopleInvolvedText_TextChanged;
            MediaRecycler = FindViewById<RecyclerView>(Resource.Id.MediaRecycler);
            StartRecording(STTIcon);
            // Resets the shared static selection so a previous screen's event does not carry over.
            selectedEventType = new EventTypes();
            SetAutomationId();
        }

		/// <summary>
		/// Typing a location turns it into a name-only LocationFilterAPI through
		/// LocationViewSource_SelectedLocation(null). A picked location sets listenForChanges to
		/// false first, so its Id, ParentId and Type survive the text update. The submit button
		/// state is rechecked in both cases.
		/// </summary>
		void Location_Textbox_TextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
		{
			if (listenForChanges)
			{
				LocationViewSource_SelectedLocation(null);
			}
			ValidateSubmit();
		}

        /// <summary>
        /// Builds accessibility and automation descriptions by prefixing the label text with "txt",
        /// "btn", "img" or "lbl". It runs at the end of Initialize, before AddDefaultStrings, so
        /// the prefixed labels use the text they have at that moment.
        /// </summary>
        void SetAutomationId()
        {
            EventText.ContentDescription = "txt" + ReportEvent.Text;
            EventIcon.ContentDescription = "img" + ReportEvent.Text;
            ReportEvent.ContentDescription = "btn" + ReportEvent.Text;
            LocationText.ContentDescription = "btn" + LocationIncident.Text;
            LocationIncident.ContentDescription = "lbl" + LocationIncident.Text;
            LocationIcon.ContentDescription = "img" + LocationIncident.Text;
            DateText.ContentDescription = "btnDate"; //"btnDate";
            TimeText.ContentDescription = "btnTime"; //"btnTime";
            DateIcon.ContentDescription = "imgDate"; //"imgDate";
            TimeIcon.ContentDescription = "imgTime"; //"imgTime";
            AddPeople.ContentDescription = "btn" + AddPeople.Text;
            PeopleInvolved.ContentDescription = "lbl" + PeopleInvolved.Text;
            NumberOfPeople.ContentDescription = "btn" + PeopleInvolved.Text;
            PeopleInvolvedText.ContentDescription = "txt" + PeopleInvolved.Text;
            STTIcon.ContentDescription = "btnSpeech To TextDescription";
            AddDescription.ContentDescription = "txtDescription";
            Header.ContentDescription = "lbl" + Header.Text;
            CameraButton.ContentDescription = "btn" + DisplayStrings.Gallery.OpenCamera.Localised();
            GalleryButton.ContentDescription = "btn" + DisplayStrings.Gallery.ChooseFromGallery.Localised();
            DateTimeIncident.ContentDescription = "lbl" + DateTimeIncident.Text;
            HomeButton.ContentDescription = "btnBack";
            SubmitButton.ContentDescription = "btnSubmit"; //"btnSubmit";
        }

		/// <summary>
		/// The submit button is enabled only when the event, location, date and time fields all
		/// have text; people and description are checked later by MandatoryFieldValidation.
		/// </summary>
		void ValidateSubmit()
		{
			bool isAllFilesFilled = !string.IsNullOrEmpty(EventText.Text) &&
							!string.IsNullOrEmpty(LocationText.Text) &&
							!string.IsNullOrEmpty(DateText.Text) &&
							!string.IsNullOrEmpty(TimeText.Text);
			EnableSubmit(isAllFilesFilled);
		}

        /// <summary>
        /// Removes the name shown on the chip, which LoadPeopleInvolved sets to the last entry.
        /// List.Remove drops the first matching name, so with duplicates an earlier equal entry
        /// goes. The sheet adapter and the chip are then refreshed.
        /// </summary>
        void RemovePeople_Click(object sender, EventArgs e)
        {
            peopleInvolvedNames.Remove(PeopleName.Text);
            ShowPeoples();
            LoadPeopleInvolved();
        }

        void NumberOfPeople_Click(object sender, EventArgs e)
        {
            OpenOptions();
        }

        void Textbox_TextChanged(object sender, EventArgs e)
        {
            ValidateSubmit();
        }

        /// <summary>
        /// Swaps the button image along with the enabled flag, so the disabled state is also
        /// visible.
        /// </summary>
        private void EnableSubmit(bool isEnabled)
        {
            SubmitButton.Enabled = isEnabled;
            SubmitButton.SetImageResource(isEnabled ? Resource.Drawable.Submit_button : Resource.Drawable.submit_button_disabled);
        }

        /// <summary>
        /// Applies the downloaded language strings to labels and hints, and does nothing when none
        /// are loaded, so the layout's own text stays.
        /// </summary>
        public void AddDefaultStrings()
        {
            var langStrings = SharedAppManager.Instance.LangStrings;
            if (langStrings != null && langStrings.Count > 0)
            {
                uIStyles.AddLangStringsToLabel("MobileApp:Location", LocationIncident, true, "");
                uIStyles.AddLangStringsToLabel("MobileApp:Date:and:Time", DateTimeIncident, true, "");
                uIStyles.AddLangStringsToLabel("MobileApp:People:Involved", PeopleInvolved, false, "");
                uIStyles.AddLangStringsToText("MobileApp:Description", AddDescription);
                uIStyles.AddLangStringsToText("MobileApp:Type:or:Select", LocationText);
                uIStyles.AddLangStringsToText("MobileApp:Select", DateText);
                uIStyles.AddLangStringsToText("MobileApp:Select", TimeText);
                uIStyles.AddLangStringsToLabel(DisplayStrings.Home.capture.Localised(), Header, true, "");
            }
        }

        /// <summary>
        /// Opens the people sheet on a fresh copy of the committed names, so removals made in the
        /// sheet only take effect when Done runs ApplyChanges.
        /// </summary>
        void OpenOptions()
        {
            modifiedPeopleInvolvedNames = new List<string>(peopleInvolvedNames);
            // Clearing the adapter makes ShowPeoples build a new one bound to the new copy, rather
            // than notifying an adapter that still points at the previous list.
            DialogFragment.Adapter = null;
            ShowPeoples();
            DialogFragment.Show(SupportFragmentManager, DialogFragment.Tag);
        }

        /// <summary>
        /// Builds the sheet adapter once per OpenOptions, with a visible close button per row wired
        /// to RemoveItem. Later calls just point the sheet's list at the working copy and notify,
        /// so the rows redraw after each removal.
        /// </summary>
        void ShowPeoples()
        {
            if (DialogFragment.Adapter == null)
            {
                DialogFragment.Adapter = new ListAdapter<String, ListAdapterViewHolder>(modifiedPeopleInvolvedNames, (name, holder) =>
                {
                    
                    holder.completion = RemoveItem;
                    holder.Close.Visibility = ViewStates.Visible;
                    holder.genericText.Text = name;
                }, Resource.Layout.FilterListRowLayout);
            }
            else
            {
                DialogFragment._Filters = modifiedPeopleInvolvedNames;
                DialogFragment.Adapter.NotifyDataSetChanged();
            }
            DialogFragment.removeIremDecoration();
            DialogFragment.SetVisibilityGone();
        }

        /// <summary>
        /// Adopts the working list itself rather than copying it, so both fields refer to one list
        /// until OpenOptions copies again; the chip is then refreshed.
        /// </summary>
        private void ApplyChanges() {
            peopleInvolvedNames = modifiedPeopleInvolvedNames;
            LoadPeopleInvolved();
        }

        /// <summary>
        /// Cancel keeps the committed names as they were; the edited copy is replaced the next time
        /// OpenOptions runs.
        /// </summary>
        private void DismissChanges()
        {
        }

        /// <summary>
        /// Removes by the tapped row position from the working copy only. For example, with three
        /// names, tapping the second row removes index 1 and the sheet redraws two rows.
        /// </summary>
        void RemoveItem(ListAdapterClickEventArgs obj)
        {
            modifiedPeopleInvolvedNames.RemoveAt(obj.Position);
            ShowPeoples();
        }

        void HomeButton_Click(object sender, EventArgs e)
        {

            OnBackButtonPressed();

        }

        /// <summary>
        /// Loads event types and the user's default location. Nothing happens unless the stored
        /// access token is valid for the current user and licence.
        /// </summary>
        void LoadEventData()
        {
            if(!SharedAppManager.Instance.IsValidAccessToken(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId)){
                return;
            }
            locationViewModel.GetEventsAPI((List<EventTypes> events) =>
            {
                Events = events;
                // The first event becomes the default selection. SelectedItem is given null
                // arguments so it does not try to move a highlight on an adapter that is not yet
                // created.
                EventText.Text = events[0].Name;
                HideLoading();
                SelectedItem(events.First(), null);
                adapter = new ListAdapter<EventTypes, ListAdapterViewHolder>(events, (EventType, holder) =>
                {
                    holder.genericText.Text = EventType.Name;
                    // A row is highlighted when its position equals the adapter's
                    // selectedPosition, which SelectedItem updates on each tap and which starts at
                    // 0 below.
                    if (adapter.selectedPosition == holder.AdapterPosition)
                    {
                        holder.SetViewColor(Helper.GetColorString(this, Resource.Color.buttonColor), Helper.GetColorString(this, Resource.Color.deSelectText));
                    }
                    else
                    {
                        holder.SetViewColor("", "");
                    }
                }, Resource.Layout.FilterListRowLayout, SelectedItem);
                EventRecycler.SetAdapter(adapter);
                adapter.selectedPosition = 0;
            });
            try
            {
                // Prefills the location from user settings. The text is set before locationDetail,
                // so the record with Id, Type and ParentId built below is what locationDetail
                // holds afterwards and what GetSelectedLocationValue uses to preselect it.
                var val = settings.GetUserDefault(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
                if (!string.IsNullOrEmpty(val.Name))
                {
                    LocationText.Text = val.Name;
                    locationDetail = new LocationFilterAPI()
                    {
                        Id = val.LocId,
                        Type = val.Type,
                        Name = val.Name,
                        ParentId = val.ParentId
                    };
                }
            }
            catch (Exception e)
            {
                RunOnUiThread(() =>
                {
                    HideLoading();
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.GeneralError.Localised(), null, null, true, null, null);
                });
            }


        }

        /// <summary>
        /// A recorded video comes back as a content Uri. A thumbnail attachment is built from it
        /// and shown in the image viewer for confirmation.
        /// </summary>
        void FetchVideo(Intent data)
        {
            Android.Net.Uri uri = data.Data;
            DisplayImageViewer(GalleryViewModel.videoThumbnail(this, uri, true), 0, 0);
        }

        /// <summary>
        /// Creates the horizontal media strip on first use. Later calls only notify, so the item
        /// decoration and layout manager are not added twice.
        /// </summary>
        void ReloadMedia()
        {
            if (mediaAdapter == null)
            {
                LinearLayoutManager gridLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
                GridSpaceItemDecoration itemDecoration = new GridSpaceItemDecoration(0x11);
                MediaRecycler.AddItemDecoration(itemDecoration);
                MediaRecycler.SetLayoutManager(gridLayoutManager);
                // The adapter is bound to submitIncident.mediaAttachments itself, so adding,
                // removing or clearing that list only needs NotifyDataSetChanged afterwards.
                mediaAdapter = new ListAdapter<AuditDetailAttachments, PhotoViewHolder>(submitIncident.mediaAttachments, (imageData, holder) =>
                {
                    holder.ItemInteracted = ItemInteracted;
                    holder.SetData(imageData, true, true);
                }, Resource.Layout.MediaShowLayout, SelectedImage);
                MediaRecycler.SetAdapter(mediaAdapter);

            }
            else
            {
                mediaAdapter.NotifyDataSetChanged();
            }

        }

        /// <summary>
        /// Handles the per-thumbnail actions. Remove asks for confirmation before dropping the
        /// attachment at that position; any other action opens CameraEdit on the existing image.
        /// </summary>
        void ItemInteracted(BottomItem item, ListAdapterClickEventArgs args)
        {
            if (item == BottomItem.RemoveImage)
            {
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Confirm.Localised(), DisplayStrings.Common.FileDelete.Localised(), () => {
                    submitIncident.RemovePhotos(args.Position, mediaAdapter.NotifyDataSetChanged);
                }, null, true, null, null);
            }
            else
            {
                AuditDetailAttachments imageData = submitIncident.mediaAttachments[args.Position];
                // NewImage false and Position tell Edited_img_to_save to replace the attachment at
                // this index instead of adding a new one.
                Intent edits_area = new Intent(this, typeof(CameraEdit));
                edits_area.PutExtra("imagePath", imageData.Url);
                edits_area.PutExtra("NewImage", false);
                edits_area.PutExtra("CamaraPicked", false);
                edits_area.PutExtra("Position", args.Position);
                StartActivity(edits_area);
            }
        }
		
		/// <summary>
		/// After the text is cleared the visibility check always resolves to Gone, so the add
		/// button hides until the user types again.
		/// </summary>
		void ClearPeopleInvolvedText()
		{
			PeopleInvolvedText.Text = "";
			var text = PeopleInvolvedText.Text;
			AddPeople.Visibility = string.IsNullOrWhiteSpace(text) || text.Length == 0 ? ViewStates.Gone : ViewStates.Visible;
		}

        /// <summary>
        /// Resets the form after a submission. It runs on the UI thread because
        /// SubmitIncidentWithFile calls it from a background task. The event falls back to the
        /// first loaded type, and the media list is cleared in place so the strip's adapter stays
        /// bound to it.
        /// </summary>
        void ClearAllDataFields() {
            this.RunOnUiThread(() =>
            {
                LocationText.Text = "";
                DateText.Text = "";
                TimeText.Text = "";
                if (Events != null && Events.Count > 0) {
                    SelectedItem(Events.First(), null);
                }
                AddDescription.Text = "";
                PeopleInvolvedText.Text = "";
                peopleInvolvedNames.Clear();
                LoadPeopleInvolved();
                submitIncident.mediaAttachments.Clear();
                ReloadMedia();
            });
        }

        /// <summary>
        /// Completion callback for media upload and for offline saving. On success the form is
        /// cleared before the alert appears, and confirming the alert leaves the screen; on failure
        /// the entries stay so the user can try again.
        /// </summary>
        void HasUploadedIncident(bool isSuccess, string title, string message)
        {
            if (isSuccess) {
                ClearAllDataFields();
            }
            this.RunOnUiThread(() => {
                HideLoading();
                CommonFunctionality.alertDialogShow(this, title, message, () => {
                    if (isSuccess)
                    {
                        OnBackPressed();
                    }
                }, null, false, null, null);
            });
        }

        void SubmitButton_Click(object sender, EventArgs e)
        {
            MandatoryFieldValidation();
        }

        /// <summary>
        /// Asks for camera and storage permissions while fewer than ten items are attached. The
        /// result arrives in OnRequestPermissionsResult under code 0, which starts MediaCapture.
        /// </summary>
        void OpenCamera(object sender, EventArgs e)
        {
            if (submitIncident.mediaAttachments.Count < 10)
            {
                RequestPermissions(new string[] { Manifest.Permission.Camera, Manifest.Permission.WriteExternalStorage, Manifest.Permission.CaptureVideoOutput }, 0);
                return;
            }
            Toast.MakeText(this, "only 10 media items allowed", ToastLength.Short).Show();
        }

        /// <summary>
        /// Same limit as the camera. Request code 2 routes the permission result to FetchGallery.
        /// </summary>
        void OpenGallery(object sender, EventArgs e)
        {
            if (submitIncident.mediaAttachments.Count < 10)
            {
                RequestPermissions(new string[] { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage }, 2);
                return;
            }
            Toast.MakeText(this, "only 10 media items allowed", ToastLength.Short).Show();
        }

        /// <summary>
        /// Toggles the event list open or closed and switches the row background to match the new
        /// state.
        /// </summary>
        void OpenEventList(object sender, EventArgs e)
        {
            eventRecyclerLayout.Visibility =  eventRecyclerLayout.Visibility == ViewStates.Gone ? ViewStates.Visible : ViewStates.Gone ;
            ReportEventLayout.SetBackgroundResource(eventRecyclerLayout.Visibility == ViewStates.Gone ? Resource.Drawable.unselected_text_background_gradient : Resource.Drawable.selected_text_background_gradient);
        }

        /// <summary>
        /// A count of nine or less allows one more, so ten is the most. With ten names the toast
        /// shows, and the typed text is cleared whether or not it was added.
        /// </summary>
        void AddPeople_Click(object sender, EventArgs e)
        {
            if (peopleInvolvedNames.Count <= 9)
            {
                peopleInvolvedNames.Add(PeopleInvolvedText.Text);
            }
            else
            {
                Toast.MakeText(this, "only 10 names Can be added", ToastLength.Short).Show();
            }
            ClearPeopleInvolvedText();
            LoadPeopleInvolved();
        }

        /// <summary>
        /// Hands its settings to MultiSelectViewPager through a static field that is cleared and
        /// then set before the activity starts. The chosen location comes back in OnActivityResult
        /// under SELECT_LOCATION.
        /// </summary>
        public void OpenLocationList(object sender, EventArgs e)
        {
            Intent nextScreen = new Intent(this, typeof(MultiSelectViewPager));
            MultiSelectViewPager.ViewModel = null;
            string title = DisplayStrings.Audit.Location.Localised();
            List<string> keys = new List<string> { "LocationType" };
            var breadCrumModels = GetSelectedLocationValue();
            MultiSelectViewPager.ViewModel = new BreadCrumTabViewModel(title, keys, breadCrumModels, true) { isTabBarDisabled = true };
#pragma warning disable CS0618 // Type or member is obsolete
            this.StartActivityForResult(nextScreen, SELECT_LOCATION);
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Returns the current location as a single-item list to preselect in the picker. The list
        /// is empty when no location is set, when it was typed (Id 0), when the cached tree is
        /// missing or when the Id is not found in it.
        /// </summary>
        public List<BreadCrumModel> GetSelectedLocationValue()
        {
            var list = new List<BreadCrumModel>();
			if (locationDetail != null && locationDetail.Id != 0)
			{
				var val = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));

				if (val != null)
				{
					var data = val.ConvertTolocationsDetail("LocationType");

					try
					{
						// Find returns null when the Id is not in the tree, and reading its Name
						// then throws. The catch leaves the list empty in that case.
						var Item = data.Find((x) => x.Id == locationDetail.Id);
						BreadCrumModel breadCrumModel = new BreadCrumModel
						{
							Name = Item.Name,
							Id = Item.Id,
							ParentId = Item.ParentId,
							Type = Item.Type,
							IsSelectable = Item.selectable
						};
						list.Add(breadCrumModel);
					}
					catch (Exception ex)
					{
                        
					}
				}
			}
            return list;
        }



        /// <summary>
        /// Opens a date picker on today's date.
        /// </summary>
        void OpenDateComponent(object sender, EventArgs e)
        {
            var currentDate = DateTime.Today;

            // Android date pickers count months from zero while DateTime counts from one, so March
            // (3) is passed as 2.
            DatePickerDialog datePickerDialogFragment = new DatePickerDialog(this, OnDateSet, currentDate.Year, currentDate.Month - 1, currentDate.Day);
            datePickerDialogFragment.DatePicker.MinDate = currentDate.Millisecond;

            datePickerDialogFragment.Show();
        }

        /// <summary>
        /// Shows a time picker dialog fragment starting at 00:00.
        /// </summary>
        void OpenTimeComponent(object sender, EventArgs e)
        {
            TimePickerFragment dialogFragment = TimePickerFragment.NewInstance((delegate (TimeSpan time)
            {
                // TimeSpan.ToString gives "hh:mm:ss", for example 14:05:00. The same text is kept
                // in Time so OnDateSet can join it to a date picked afterwards.
                TimeText.Text = time.ToString();
                Time = time.ToString();
            }), 0, 0);
            this.SupportFragmentManager.BeginTransaction().Add(dialogFragment, TimePickerFragment.TAG).Commit();
        }

        /// <summary>
        /// Shows the add button only when the box holds non-whitespace text, and hides the people
        /// chip and the "+N" count while anything is typed.
        /// </summary>
        void PeopleInvolvedText_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = PeopleInvolvedText.Text;
            AddPeople.Visibility = string.IsNullOrWhiteSpace(text) || text.Length == 0 ? ViewStates.Gone : ViewStates.Visible;
            // The condition is true for any non-empty text, whitespace included, so the chip
            // returns only once the box is completely empty.
            PeoplesGrid.Visibility = !string.IsNullOrWhiteSpace(text) || text.Length != 0 ? ViewStates.Gone : ViewStates.Visible;
            // With a single name there is no count to show, so the "+N" label is left as it is.
            if (peopleInvolvedNames.Count > 1)
            {
                NumberOfPeople.Text = "+" + (peopleInvolvedNames.Count - 1);
                NumberOfPeople.Visibility = !string.IsNullOrWhiteSpace(text) || text.Length != 0 ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Replaces the incident's location list with one entry. A null argument makes a name-only
        /// record from the typed text; a picked location keeps its Id, ParentId and Type and writes
        /// its name into the text box.
        /// </summary>
        void LocationViewSource_SelectedLocation(BreadCrumModel loc)
        {
            try
            {
                if (loc == null){
                    locationDetail = new LocationFilterAPI()
                    {
                        Name = LocationText.Text
                    };
                    submitIncident.Locations = new List<LocationFilterAPI> { locationDetail };

                }else{
                    locationDetail = new LocationFilterAPI()
                    {
                        Name = loc.Name,
                        Id = (int)loc.Id,
                        ParentId = (int)loc.ParentId,
                        Type = loc.Type
                    };
					// Turned off around the text update so Location_Textbox_TextChanged, which
					// fires right away, does not turn the picked record back into a name-only one.
					listenForChanges = false;
                    LocationText.Text = loc.Name;
                    submitIncident.Locations = new List<LocationFilterAPI> { locationDetail };
					listenForChanges = true;
                }
            }
            catch (Exception e)
            {
            }

        }

        /// <summary>
        /// Decides which confirm text to show before submitting. Missing people and description are
        /// only warnings, because each branch opens a dialog whose Yes still submits. For example,
        /// no names and a description of only spaces gives the combined "not entered" message,
        /// since Trim reduces it to empty.
        /// </summary>
        public void MandatoryFieldValidation()
        {
            if (peopleInvolvedNames.Count() <= 0 && string.IsNullOrEmpty(AddDescription.Text.Trim()))
            {
                var descriptionString = uIStyles.AddLangStringsMessage("MobileApp:Not:Entered") + " " + uIStyles.AddLangStringsMessage("MobileApp:Description") + ", " + uIStyles.AddLangStringsMessage("MobileApp:People:Involved") + ". " + uIStyles.AddLangStringsMessage("MobileApp:Do:Proceed");
                ErroralertDialog("", this, descriptionString);
            }
            else if (peopleInvolvedNames.Count == 0)
            {
                var peoplesString = uIStyles.AddLangStringsMessage("MobileApp:Not:Entered") + " " + uIStyles.AddLangStringsMessage("MobileApp:People:Involved") + ". " + uIStyles.AddLangStringsMessage("MobileApp:Do:Proceed");
                ErroralertDialog("", this, peoplesString);
            }
            else if (string.IsNullOrEmpty(AddDescription.Text.Trim()))
            {
                var descriptionString = uIStyles.AddLangStringsMessage("MobileApp:Not:Entered") + " " + uIStyles.AddLangStringsMessage("MobileApp:Description") + ". " + uIStyles.AddLangStringsMessage("MobileApp:Do:Proceed");
                ErroralertDialog("", this, descriptionString);
            }
            else
            {
               ErroralertDialog("", this, DisplayStrings.SubmitIncident.IncidentUploadConfirmation.Localised());
            }
        }

        /// <summary>
        /// Shows the confirm dialog with Yes and Cancel. Yes starts SubmitIncidentWithFile, and
        /// Cancel leaves the form as it is.
        /// </summary>
        public void ErroralertDialog(string title, Context context, string message)
        {
            CommonFunctionality.alertDialogShow(this, title, message, () =>
            {
                SubmitIncidentWithFile();
            }, null, true, DisplayStrings.Common.Yes.Localised(), DisplayStrings.Common.Cancel.Localised());
        }

        /// <summary>
        /// Writes the picked date in short date format and sets a provisional occurrence time.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            DateText.Text = e.Date.ToShortDateString();
            // If no time has been picked yet, Time is null and only the date plus a trailing space
            // is formatted. IncidentData rebuilds this value from the date and time fields at
            // submit.
            submitIncident.OccurrenceDateTime = CommonFunctionality.FormatDateTimeToEntropy(e.Date.ToShortDateString() + " " + Time);
        }

        /// <summary>
        /// Receives the edited image from CameraEdit. The image is re-encoded as JPEG bytes and
        /// turned into an attachment. A new capture is shown in the image viewer to confirm, while
        /// an existing one replaces the attachment at the passed Position and refreshes the strip.
        /// In both cases the path from the intent is kept as the attachment's Url.
        /// </summary>
        public void Edited_img_to_save(Stream stream, Intent intent, CameraEdit cameraEdit)
        {
            bool isEditNewImage = intent.GetBooleanExtra("NewImage", false);
            if (isEditNewImage)
            {
                if (stream != null)
                {
                    var mediaData = GalleryViewModel.GetImageListFromByteArray(Displayeditedimg(BitmapFactory.DecodeStream(stream), intent.GetIntExtra("Position", 0), isEditNewImage));
                    mediaData.First().Url = intent.GetStringExtra("imagePath");
                    DisplayImageViewer(mediaData, 0, 0);
                    
                }
            }
            else
            {
                if (stream != null)
                {
                    var position = intent.GetIntExtra("Position", 0);
                    var mediaData = GalleryViewModel.GetImageListFromByteArray(Displayeditedimg(BitmapFactory.DecodeStream(stream), position, false)).First();
                    mediaData.Url = intent.GetStringExtra("imagePath");
                    submitIncident.UpdatePhotos(position, mediaData, mediaAdapter.NotifyDataSetChanged);
                }
            }
            // Closes the editor once the image has been handled.
            cameraEdit.PopView();
        }
        /// <summary>
        /// Encodes the bitmap as JPEG at quality 100 into memory and returns the bytes.
        /// </summary>
        public byte[] Displayeditedimg(Bitmap bitmap, int position, bool isEditNewImage, bool isVideo = false)
        {
            MemoryStream stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            byte[] imagedata = stream.ToArray();

            return imagedata;
        }

        /// <summary>
        /// Opens the carousel at the tapped thumbnail over the attachments already added, using
        /// Local access. The view model is passed through a static field set just before the
        /// activity starts.
        /// </summary>
        public void SelectedImage(object sender, ListAdapterClickEventArgs args)
        {

            ImageCarousalActivity.ViewModel = null;
            ImageViewerViewModel viewModel = new ImageViewerViewModel(submitIncident.mediaAttachments, ImageAccessType.Local, ScreenType.CaptureIncident, 0, 0, 0, args.Position);
            viewModel.ImageViewerDelegate = this;
            Intent mediaScreen = new Intent(this, typeof(ImageCarousalActivity));
            ImageCarousalActivity.ViewModel = viewModel;
            StartActivity(mediaScreen);
        }

        /// <summary>
        /// Shows the last name on the chip plus a "+N" count of the others. For example, three
        /// names show the third name and "+2"; one name hides the count; none hides the chip.
        /// </summary>
        void LoadPeopleInvolved()
        {
            PeopleName.Text = peopleInvolvedNames.Count > 0 ? peopleInvolvedNames.Last() : "";
            PeoplesGrid.Visibility = peopleInvolvedNames.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            NumberOfPeople.Visibility = peopleInvolvedNames.Count > 1 ? ViewStates.Visible : ViewStates.Gone;

            if (peopleInvolvedNames.Count > 1)
            {
                NumberOfPeople.Text = "+" + (peopleInvolvedNames.Count - 1);
            }
            else {
                    if (peopleInvolvedNames.Count == 1) {
                            NumberOfPeople.Visibility = ViewStates.Gone;
                    }
            }
        }

        /// <summary>
        /// Sets the chosen event as the incident's type key, closes the list and puts the event
        /// name into the location and date labels. The highlight only moves when args is present,
        /// meaning a row was tapped rather than a call from code.
        /// </summary>
        public void SelectedItem(EventTypes sender, ListAdapterClickEventArgs args)
        {
			captureEventHandler = new CaptureDataHandler();
			captureEventHandler.selectedEvent = sender;
            EventText.Text = captureEventHandler.selectedEvent.Name;
            eventRecyclerLayout.Visibility = ViewStates.Gone;
            submitIncident.EventTypeKey = sender.Key;
            if (captureEventHandler.selectedEvent.Name != null) {
                uIStyles.AddLangStringsToLabel("MobileApp:Location", LocationIncident, true, captureEventHandler.selectedEvent.Name);
                uIStyles.AddLangStringsToLabel("MobileApp:Date:and:Time", DateTimeIncident, true, captureEventHandler.selectedEvent.Name);
            }
            if (args != null)
            {
                adapter.selectedPosition = args.Position;
                adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Copies the form into the submission just before it is posted. The occurrence time is the
        /// short date text, a space and the "hh:mm:ss" time text, so it follows the latest picker
        /// values.
        /// </summary>
        public void IncidentData()
        {
            // Text equal to the localised "Type Description" prompt is treated as no description.
            if(AddDescription.Text == uIStyles.AddLangStringsMessage("MobileApp:Type") + " " + uIStyles.AddLangStringsMessage("MobileApp:Description")){
                AddDescription.Text = "";
            }
            submitIncident.Description = AddDescription.Text;
            submitIncident.CreatedDate = CommonFunctionality.FormatDateTime(DateTime.Now);
            submitIncident.GeoData = geo;
            submitIncident.OccurrenceDateTime = CommonFunctionality.FormatDateTimeToEntropy(DateText.Text + " " + TimeText.Text);
        }

        /// <summary>
        /// Posts the incident when connected and otherwise saves it locally. Online, the request
        /// runs on a background task and UI work is posted back with RunOnUiThread. A null response
        /// shows a failure. Details with attachments start the media upload, which reports through
        /// HasUploadedIncident, and details without attachments and without errors show success. A
        /// response without details shows its first error.
        /// </summary>
        public async void SubmitIncidentWithFile()
        {
            bool incidentUploadInProgress = false;

            submitIncident.Description = AddDescription.Text.Trim();
            submitIncident.SetPeopleInvolved(peopleInvolvedNames);
            if (CrossConnectivity.Current.IsConnected && !incidentUploadInProgress)
            {
                ShowLoading();
                IncidentData();
                // The blocking SubmitIncident call runs off the UI thread; the awaited task
                // finishes once the response has been handled.
                await Task.Factory.StartNew(() =>
                {
                    var incidentResponse = submitIncident.SubmitIncident(SharedAppManager.Instance.AccessToken, SharedAppManager.Instance.CustomerLicenseId, SharedAppManager.Instance.UserName);
                    if (incidentResponse == null)
                    {
                        this.RunOnUiThread(() => {
                            HideLoading();
							CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), "", null, null, true, null, null);
                        });
                    }
                    else if (incidentResponse?.IncidentDetails != null)
                    {
                        int incidentId = incidentResponse.IncidentDetails.Id;
                        if (submitIncident.mediaAttachments.Any())
                        {
                            submitIncidenceMediaViewModel.UploadMedia(submitIncident.mediaAttachments, incidentId, HasUploadedIncident);
                        }
                        else if (incidentResponse.Errors.Count == 0)
                        {
                            this.RunOnUiThread(() =>
                            {
                                HideLoading();
                                displayUploadAlertonlineSuccess(uIStyles.AddLangStringsMessage("MobileApp:Submissions:Successful"));
                            });
                        }
                    }
                    else if (incidentResponse.Errors.Count > 0)
                    {
                        this.RunOnUiThread(() =>
                        {
                            HideLoading();
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), incidentResponse.Errors[0].Message.Localised(), null, null, true, null, null);
                        });
                    }
                    // Runs after each online outcome, so the form is cleared even when the post
                    // failed.
                    ClearAllDataFields();
                });
            }
            else
            {
                // Offline, each attachment becomes an ImageData holding its bytes, extension,
                // length and Url, and the incident is stored with them; HasUploadedIncident
                // reports the result.
                submitIncidenceMediaViewModel.MediaItems = submitIncident.mediaAttachments.Select(media => new ImageData(media.FileName, media.MediaData, System.IO.Path.GetExtension(media.FileName), IntPtr.Zero, media.MediaData.Length, media.Url)).ToList();
                submitIncidenceMediaViewModel.SaveIncident(submitIncident.InsertIncident(), HasUploadedIncident);
            }
        }

        /// <summary>
        /// Shows the localised success message, and confirming it leaves the screen.
        /// </summary>
        public void displayUploadAlertonlineSuccess(string message) {
            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Success.Localised(), uIStyles.AddLangStringsMessage("MobileApp:Submissions:Successful"), () => {
                this.OnBackButtonPressed();
            }, null, false, null, null);
        }

        /// <summary>
        /// Opens the carousel on newly captured or picked media with Capture access, starting at
        /// the first item. This activity is the viewer's delegate.
        /// </summary>
        public void DisplayImageViewer(List<AuditDetailAttachments> dataArray, int questionID, int actionFindingID)
        {
            ImageCarousalActivity.ViewModel = null;
            ImageViewerViewModel viewModel = new ImageViewerViewModel(dataArray, ImageAccessType.Capture, ScreenType.CaptureIncident, 0, questionID, actionFindingID, 0);
            viewModel.ImageViewerDelegate = this;
            Intent mediaScreen = new Intent(this, typeof(ImageCarousalActivity));
            ImageCarousalActivity.ViewModel = viewModel;
            StartActivity(mediaScreen);
        }

        /// <summary>
        /// Routes permission results by request code: 0 for the camera and 2 for the gallery.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            switch (requestCode)
            {
                case 0:
                    {
                        MediaCapture();
                        break;
                    }
                case 2:
                    {
                        FetchGallery(false);
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles results by request code: 1001 for the camera, 1111 for the gallery, 10 for
        /// speech recognition and 1010 for the location picker.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            try
            {
                switch (requestCode)
                {
                    case 1001:
                        {
                            if (resultCode == Result.Ok)
                            {
                                // A result carrying a Uri is a recorded video. Otherwise the photo
                                // was written to the stored file path, which is opened in
                                // CameraEdit as a new image.
                                if (data != null && data.Data != null)
                                {
                                    FetchVideo(data);
                                }
                                else
                                {
                                    Intent edits_area = new Intent(this, typeof(CameraEdit));
                                    edits_area.PutExtra("imagePath", currentPhotoPath);
                                    edits_area.PutExtra("NewImage", true);
                                    edits_area.PutExtra("CamaraPicked", true);
                                    StartActivity(edits_area);
                                }
                            }
                            break;
                        }
                    case 1111:
                        {
                            if (resultCode == Result.Ok && data != null)
                            {
                                List<AuditDetailAttachments> mediaAttachments = new List<AuditDetailAttachments>();
                                GalleryViewModel viewModel = new GalleryViewModel(0, 0, 0, mediaAttachments, ScreenType.CaptureIncident, GalleryMediaOpType.Editable);
                                // Selected gallery media is collected into a fresh list, and the
                                // viewer opens once the asynchronous load reports back.
                                viewModel.GetSelectedMediaFromGallery(BaseContext, data, () =>
                                {
                                    DisplayImageViewer(viewModel.GetUserSelectedMedia(), 0, 0);
                                });

                            }
                            break;
                        }
                    case 10:
                        {
                            if (resultCode == Result.Ok)
                            {
                                IList<string> voiceToText =
                                    data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                                if (voiceToText.Count != 0)
                                {
                                    // Appends the best recognition result to the existing
                                    // description without a separator.
                                    var text = AddDescription.Text + voiceToText[0];
                                    // The description is capped at 1000 characters. For example,
                                    // 990 existing characters plus 20 recognised ones are cut back
                                    // to the first 1000.
                                    if(text.Length > 1000)
                                    {
                                        text = text.Substring(0, 1000);
                                    }
                                    AddDescription.Text = text;
                                }
                            }
                            break;
                        }
                    case 1010:
                        {
                            if (resultCode == Result.Ok)
                            {
                                // The picker returns its selection as a JSON list of
                                // BreadCrumModel, and only the first entry is used.
                                var locationViewModel = JsonConvert.DeserializeObject<List<BreadCrumModel>>(data.GetStringExtra("SelectedOptions"));
                                LocationViewSource_SelectedLocation(locationViewModel.First());
                            }
                            break;
                        }
                }
            }
            catch (System.Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Stores the first fix as decimal latitude and longitude on both the field and the
        /// submission, then stops listening, so later movement does not change the reported
        /// position.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
            geo = new GeoDataModel()
            {
                Latitude = Convert.ToDecimal(location.Latitude),
                Longitude = Convert.ToDecimal(location.Longitude)
            };
            submitIncident.GeoData = geo;
            locationManager.RemoveUpdates(this);
        }

        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }

        /// <summary>
        /// Appends one attachment to the list backing the media strip and refreshes it, creating
        /// the strip if this is the first item.
        /// </summary>
        public void UpdateMediaAttachment(AuditDetailAttachments mediaAttachment)
        {
            submitIncident.mediaAttachments.Add(mediaAttachment);
            ReloadMedia();
        }


    }
}
