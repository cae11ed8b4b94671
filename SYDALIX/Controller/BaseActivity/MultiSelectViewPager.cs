/*
 * Hosts one MultiSelectFragment per tab in a ViewPager, lets the user pick items across tabs and
 * returns the combined selection to the calling activity. It is driven by the static ViewModel and
 * selectedCreateIndex, which must be set before the activity starts. OnCreate builds the views,
 * optionally asks the view model to load its tree and pushes the results into the fragments, then
 * builds the tabs. Fragments report through CanSubmit whether Done is enabled, and Done_Click
 * merges each tab's selection and finishes with Result.Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Util;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using SYDALIX.Views.Fragments;
using Newtonsoft.Json;
using static SYDALIX.Views.Fragments.MultiSelectFragment;
using SYDALIX.Views.Audit;
using Newtonsoft.Json.Serialization;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;

namespace SYDALIX.Controller.BaseActivity
{
    [Activity(Label = "MultiSelectViewPager", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MultiSelectViewPager : BaseActivity
    {
        ImageButton Done;
        ViewPager ViewPager;
        TabLayout TabLayout;
        /// <summary>
        /// Static, so it is shared by every instance and outlives the activity; Done_Click returns
        /// it serialised as JSON.
        /// </summary>
        public static CIndexPath selectedCreateIndex = null;
        public static BreadCrumTabViewModel ViewModel;
        MultiSelectFragment fragment;
        /// <summary>
        /// Fragments in tab order; index i matches ViewModel.CrumViewModels[i].
        /// </summary>
        List<MultiSelectFragment> fragments = new List<MultiSelectFragment>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_multiSelect);
            Initialize();
            // A tree is requested only when the view model has a field name; otherwise the tabs
            // show the view models as given.
            if (!string.IsNullOrEmpty(ViewModel.fieldName))
            {
                ShowLoading();
                ViewModel.GetTreePOSTAPI((errorList) =>
                {
                    HideLoading();
                    if (errorList == null || errorList.Count <= 0)
                    {
                        ViewPager.CurrentItem = 0;
                        if (ViewModel.CrumViewModels.Count > 0)
                        {
                            // Results are matched to fragments by position, up to the shorter of
                            // the two lists.
                            for (int i = 0; i < fragments.Count && i < ViewModel.CrumViewModels.Count; i++)
                                fragments[i].Update(ViewModel.CrumViewModels[i]);
                        }
                    }
                    else
                    {
                        // Errors are numbered one per line, e.g. two errors give "1. first\n2.
                        // second".
                        string errorMessage = "";
                        for (int i = 0; i < errorList.Count; i++)
                        {
                            errorMessage = errorMessage + (i + 1).ToString() + ". " + errorList[i].Message;
                            if (i < errorList.Count - 1)
                            {
                                errorMessage = errorMessage + "\n";
                            }
                        }
                        CommonFunctionality.alertDialogWithOkButtonShow(this, "", errorMessage,null);
                    }
                }); 
                
            }
            // Tabs are built from CrumViewModels as they stand when this line runs.
            AddTabs();
            // The caller can hide Done with a false "doneVisible" extra; it defaults to visible.
            if(!Intent.GetBooleanExtra("doneVisible",true))
                Done.Visibility = ViewStates.Gone;
        }

        private void Initialize()
        {
            FindViewById<RelativeLayout>(SYDALIX.Resource.Id.container).AddView(Loader,Parameters);
            View vreportDate = FindViewById<View>(SYDALIX.Resource.Id.toolbarMultiSelectLinearLayout);
            TextView reportDate = vreportDate.FindViewById<TextView>(SYDALIX.Resource.Id.toolbarTitle);
            Done = vreportDate.FindViewById<ImageButton>(Resource.Id.done);
            ImageButton backButton = vreportDate.FindViewById<ImageButton>(SYDALIX.Resource.Id.backbutton);
            ViewPager = FindViewById<ViewPager>(Resource.Id.TabPager);
            TabLayout = FindViewById<TabLayout>(Resource.Id.taskTabs);
            TabLayout.SetupWithViewPager(ViewPager);
             
            backButton.SetImageResource(Resource.Drawable.icon_backarrow_header);
            reportDate.Text = ViewModel.Title;
            // Done starts disabled with the grey tick until a fragment reports through CanSubmit
            // that submission is possible.
            Done.SetImageResource(Resource.Drawable.tick_disabled);
            Done.SetScaleType(ImageView.ScaleType.CenterInside);
            Done.Enabled = false;
            Done.Click += Done_Click;
            backButton.Click += BackButton_Click;
        }

        void AddTabs()
        {
            var viewPageAdapter = new ViewPageAdapter(SupportFragmentManager);
            TabLayout.Visibility = ViewModel.isTabBarDisabled ? ViewStates.Gone : ViewStates.Visible;
            foreach (var viewModel in ViewModel.CrumViewModels)
            {
                // Each crumb view model's Title is overwritten with its TabTitle before its
                // fragment is created.
                viewModel.Title = viewModel.TabTitle;
                fragment = MultiSelectFragment.NewInstance(viewModel, CanSubmit);
                fragment.ForceEnabled = viewModel.isForceEnabled;
                fragments.Add(fragment);
                viewPageAdapter.addFragment(fragment, new Java.Lang.String(viewModel.TabTitle));
            }
            ViewPager.Adapter = viewPageAdapter;
        }
        /// <summary>
        /// Called by the fragments; the last call decides Done's state, so any one tab can enable
        /// or disable it for all.
        /// </summary>
        void CanSubmit(BaseCrumViewModel viewModel)
        {
            Done.Enabled = viewModel.canSubmit;
            Done.SetImageResource(viewModel.canSubmit ? Resource.Drawable.selectall_icon : Resource.Drawable.tick_disabled);
        }
        void Done_Click(object sender, EventArgs e)
        {
            List<BreadCrumModel> selectedOption = new List<BreadCrumModel>();
            foreach (var s in MultiSelectViewPager.ViewModel.CrumViewModels)
            {
                var selected = s.SelectedBreadCrumModels;
                if (selected != null && selected.Count > 0)
                {
                    selectedOption.AddRange(selected);
                }
            }
            // An item selected in several tabs is returned once; the first occurrence by Id is
            // kept.
            selectedOption = selectedOption.DistinctBy(x => x.Id).ToList();
            Intent res = new Intent();
            // Options are written as camel-case JSON without null fields under "SelectedOptions",
            // beside the serialised selectedCreateIndex under "SelectedIndex".
            var options = JsonConvert.SerializeObject(selectedOption, Formatting.None,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                ContractResolver = new CamelCasePropertyNamesContractResolver()
                            });
            res.PutExtra("SelectedIndex", JsonConvert.SerializeObject(selectedCreateIndex).ToString());
            res.PutExtra("SelectedOptions", options);
            SetResult(Result.Ok, res);
            Finish();
        }
        void BackButton_Click(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }
    }
}
