/*
 * Portrait-locked edit screen that reuses BaseDetailsEdit unchanged. Its only job is to forward
 * the ActionFindingsViewModel held in the static ViewModel field into BaseViewModel before the
 * base creation code runs.
 */
using Android.App;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Text;
using Android.Graphics;
using Android.Views;
using static SYDALIX.Utility.Helper;
using Android.Content.PM;
using Android.Content;
using AndroidX.AppCompat.App;
using Plugin.Connectivity;
namespace SYDALIX.Controller.ActionFindings
{
    [Activity(Label = "InternalActionsDetailEdit",ScreenOrientation =ScreenOrientation.Portrait)]
    public class InternalActionsDetailEdit : BaseDetailsEdit
    {
        /// <summary>
        /// Static, so the opener sets it on the class rather than on an instance.
        /// </summary>
        public new static ActionFindingsViewModel ViewModel;
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Ordering matters: base.OnCreate reads BaseViewModel, so it has to be set first.
            BaseViewModel = ViewModel;
            base.OnCreate(savedInstanceState);
        }
        protected override void OnStart()
        {
            base.OnStart();
        }
    }
}
