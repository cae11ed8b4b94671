using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYDALIX.Controller.BaseActivity;
using AlteRix;

namespace SYDALIX.Account
{
    /// <summary>
    /// Portrait-only screen; its layout supplies the labels, the two edit fields and the back and
    /// Done buttons.
    /// </summary>
    [Activity(Label = "AdvancedSettings", ScreenOrientation = ScreenOrientation.Portrait)]
    class AdvancedSettings : Activity
    {
        /// <summary>
        /// All reads and writes of the stored record go through this view model, which is created
        /// in OnCreate before LoadOnPremise uses it.
        /// </summary>
        AdvancedSettingsViewModel advancedSettingsViewModel;
        RelativeLayout back;
        RelativeLayout done;
        EditText licenseID;
        EditText msaDomain;
        ImageView doneImage;

        TextView backgroundimg;
        TextView licenseIDLable;
        TextView msaDomainLable;

        /// <summary>
        /// Rebuilt on each Done tap from the current field text and then passed to update or
        /// insert.
        /// </summary>
        OnPremiseMSA objOnPremise;
        /// <summary>
        /// Added to the domain when saving and stripped when loading, so the user types and sees
        /// only the host part.
        /// </summary>
        const string httpsStr = "https://";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            advancedSettingsViewModel = new AdvancedSettingsViewModel();
            SetContentView(Resource.Layout.AdvancedSettings);

            backgroundimg = FindViewById<TextView>(Resource.Id.backgroundimg);
            licenseIDLable = FindViewById<TextView>(Resource.Id.LicenseIDLbl);
            msaDomainLable = FindViewById<TextView>(Resource.Id.msaDomianLbl);
            back = FindViewById<RelativeLayout>(Resource.Id.back);
            done = FindViewById<RelativeLayout>(Resource.Id.btnDone);

            done.Enabled = false;
            doneImage = FindViewById<ImageView>(Resource.Id.doneImage);

            licenseID = FindViewById<EditText>(Resource.Id.somecontain);

            licenseID.TextChanged += Textbox_TextChanged;

            msaDomain = FindViewById<EditText>(Resource.Id.MSADomainET);

            msaDomain.TextChanged += Textbox_TextChanged;

            back.Click += Back_Click;

            done.Click += Done_Click;

            back.ContentDescription = "btnBack";

            // Leaves the Done button enabled with the filled background, overriding the false set
            // above; the text-change handler does nothing, so the button stays enabled.
            EnableSubmit(true);

            // Loading and localisation share one try, so an exception while loading (for example a
            // null stored domain) also skips the label strings; the screen still opens.
            try
            {
                LoadOnPremise();
                AddDefaultStrings();
            }
            catch (System.Exception)
            {
                
            }

            // These run after the try block, so both hints are set even when loading or
            // localisation threw.
            licenseID.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
            msaDomain.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
        }

        public void LoadOnPremise()
        {

            var totalOnPremise = advancedSettingsViewModel.GetOnPremise().FirstOrDefault();
            if (totalOnPremise != null)
            {
                licenseID.Text = totalOnPremise.CustomerLicenseId;
                msaDomain.Text = totalOnPremise.OnPremiseMSADomain.Replace(httpsStr, "");
            }
        }

        void Textbox_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the button's enabled state and its background drawable in step.
        /// </summary>
        void EnableSubmit(bool isEnabled)
        {
            done.Enabled = isEnabled;


            if (isEnabled)
                doneImage.SetImageResource(Resource.Drawable.button_background_fill);
            else
                doneImage.SetImageResource(Resource.Drawable.button_background_disabled);
        }

        /// <summary>
        /// Calls the base Activity back handling directly, bypassing this class's override, then
        /// finishes the activity.
        /// </summary>
        void BackPressed()
        {
            base.OnBackPressed();

            Finish();
        }

        /// <summary>
        /// If no view has focus, CurrentFocus is null; the resulting exception is caught and
        /// written to the console, and saving goes ahead.
        /// </summary>
        public void HideKeyBoard(Object sender, EventArgs e)
        {
            try
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex);
            }
        }

        void Done_Click(object sender, EventArgs e)
        {
            HideKeyBoard(sender, e);
            AddButton_TouchUpInside();
        }

        void Back_Click(object sender, EventArgs e)
        {
            BackPressed();
        }

        /// <summary>
        /// The hardware back key only finishes this screen; nothing is saved.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
        }

        void AddButton_TouchUpInside()
        {
            try
            {
                if(string.IsNullOrEmpty(msaDomain.Text.Trim()))
                {
                    this.objOnPremise = new OnPremiseMSA
                    {
                        CustomerLicenseId = licenseID.Text.Trim(),
                        OnPremiseMSADomain = msaDomain.Text.Trim()
                    };
                }
                else
                {
                    this.objOnPremise = new OnPremiseMSA
                    {
                        CustomerLicenseId = licenseID.Text.Trim(),
                        OnPremiseMSADomain = httpsStr.Trim()+ msaDomain.Text.Trim().Replace(httpsStr, "")
                    };
                }

                // Any stored record means this is an update, reported through a bool. Otherwise it
                // is an insert, and success means a returned count above zero.
                var totalOnPremise = advancedSettingsViewModel.GetOnPremise();
                if (totalOnPremise != null && totalOnPremise.Any())
                {
                    var updated = advancedSettingsViewModel.UpdateOnPremise(objOnPremise);

                    if (updated)
                    {
                        CommonFunctionality.alertDialogShow(this, "", AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Common.Success), null, null);
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, "", AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Common.Error), null, null);
                    }
                }
                else
                {
                    var isSaved = advancedSettingsViewModel.InsertOnPremise(objOnPremise);

                    if (isSaved > 0)
                    {
                        CommonFunctionality.alertDialogShow(this, "", AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Common.Success), null, null);
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, "", AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Common.Error), null, null);
                    }
                }
            }
            catch (System.Exception)
            {
                CommonFunctionality.alertDialogShow(this, "", AlteRix.StringExtensionClass.Localised(AlteRix.DisplayStrings.Common.Error), null, null);
            }
        }

        UIStyles uIStyles = new UIStyles();
        /// <summary>
        /// Applies localised strings, looked up by key, to the three labels and to both edit
        /// fields.
        /// </summary>
        public void AddDefaultStrings()
        {
            uIStyles.AddLangStringsToLabel("MobileApp:Customer:License:ID", licenseIDLable, true);
            uIStyles.AddLangStringsToLabel("Mobile:Advanced:OnPremiseMSADomain", msaDomainLable, true);
            uIStyles.AddLangStringsToLabel("Mobile:Button:Register:Advanced", backgroundimg, true);

            uIStyles.AddLangStringsToText("MobileApp:Type", licenseID);
            uIStyles.AddLangStringsToText("MobileApp:Type", msaDomain);

        }



    }
}
