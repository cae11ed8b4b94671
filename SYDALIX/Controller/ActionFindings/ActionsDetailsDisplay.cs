/*
 * Portrait Android activity that shows action details by handing the static
 * ActionFindingsViewModel to the shared base details screen.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AlteRix;

namespace SYDALIX.Controller.ActionFindings {
	[Activity(Label = "ActionsDetailsDisplay",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ActionsDetailsDisplay: BaseDetailsDisplay {
		/// <summary>
		/// Static, so callers set it before starting this activity; OnCreate reads it.
		/// </summary>
		public static ActionFindingsViewModel ViewModel;

        protected override void OnCreate(Bundle savedInstanceState) {
            // Assigned first, so BaseViewModel is already set when base.OnCreate runs.
            BaseViewModel = ViewModel;
            base.OnCreate(savedInstanceState);
		}
		protected override void OnStart() {
            base.OnStart();
		}
	}
}
