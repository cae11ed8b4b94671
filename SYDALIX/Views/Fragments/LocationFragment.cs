/*
 * Hosts the location screen as a fragment whose view is only the inflated fragment_location
 * layout, with no data or handlers attached.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace SYDALIX.Views.Fragments
{
	public class LocationFragment : Fragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_location, container, false);
			return view;
		}
	}
}
