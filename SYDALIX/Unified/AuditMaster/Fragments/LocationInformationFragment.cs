/*
 * Shows one audit section's data fields as a scrolling list, with a button that jumps back to the
 * top. The fragment reads an audit id and a section index from its arguments in OnCreate.
 * OnCreateView then wires up the views in Initialize, after which GetData loads the audit from
 * Realm and hands the section's fields to a ListAdapter. A scroll listener shows or hides the
 * go-to-top image as the list moves, through static helpers that act on a static image field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

using SYDALIX.ReusableListAdapter;
using SYDALIX.Unified.AuditMaster.ViewHolders;
using AlteRix;

using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;


using View = Android.Views.View;
using Android.Widget;

namespace SYDALIX.Unified.AuditMaster.Fragments
{
    public class LocationInformationFragment : AndroidX.Fragment.App.Fragment
    {
        private LocationInformationViewModel locationInformationViewModel;
        private string id;
        private int position;
        private List<UnifiedAuditSections> unifiedAuditSectionsList;
        private IList<AuditDatafield> auditDatafields;
        private RecyclerView recyclerView;
        private ProgressBar progressBar;
        private RecyclerView.LayoutManager recyclerviewManager;

        /// <summary>
        /// Kept from OnCreateView so that Initialize can look up the child views inside it.
        /// </summary>
        private View view;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            id = Arguments.GetString("id");
            // When "pos" is absent, GetInt falls back to 0, so the first section is shown.
            position = Arguments.GetInt("pos", 0);
        }

        private ListAdapter<AuditDatafield, LocationInformationViewHolder> adapter;

        /// <summary>
        /// Needs Initialize to have run first, because it uses progressBar here and recyclerView in
        /// SetDataFields.
        /// </summary>
        private void GetData(string id, int pos)
        {
            progressBar.Visibility = ViewStates.Visible;

            uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
            uniFiedAuditCreateViewModel.GetObjectFromRealm(id);

            unifiedAuditSectionsList = uniFiedAuditCreateViewModel.GetSectionList().ToList();
            // The index is the position field, not the pos parameter, and an index past the end of
            // the section list throws here.
            auditDatafields = unifiedAuditSectionsList[position].DataFields;
            updateMobileDateTime = new UpdateMobileDateTime(id);
            // This view model is built once per section, and every row receives the same instance
            // when it is bound.
            locationInformationViewModel = new LocationInformationViewModel(updateMobileDateTime, unifiedAuditSectionsList[position]);


            SetDataFields(auditDatafields.ToList());
        }

        private void SetDataFields(List<AuditDatafield> auditDatafields)
        {
            // Each bind passes the hosting Activity and the shared view model to the holder, and
            // each row is inflated from location_info_general_exception.
            adapter = new ListAdapter<AuditDatafield, LocationInformationViewHolder>(auditDatafields,
                       (item, holder) =>
                       {
                           holder.SetContext(Activity);
                           holder.SetData(item, locationInformationViewModel);
                       },
            Resource.Layout.location_info_general_exception, SelectedItem, false);

            recyclerView.SetAdapter(adapter);

            // The progress bar is hidden only after the adapter is attached, which happens
            // synchronously within GetData.
            progressBar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Nested and static, so it reaches the image only through the outer class's static
        /// GoToTopOff and GoToTopOn.
        /// </summary>
        public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
        {
            LinearLayoutManager LayoutManager;

            public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager)
            {
                LayoutManager = layoutManager;

            }
            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);

                // The first fully visible row is 0 only at the top of the list, which hides the
                // button. Any other value, including -1 when no row is fully visible, shows it.
                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() == 0)
                {
                    GoToTopOff();
                }

                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() != 0)
                {
                    GoToTopOn();
                }
            }
            public delegate void LoadMoreEventHandler(object sender, EventArgs e);
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.fragment_location_information, container, false);

            // Views must be bound before data loads, because GetData touches progressBar and
            // recyclerView.
            Initialize();
            GetData(id, position);
            return view;
        }

        public void Initialize()
        {
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.audit_landing_rev);
            recyclerviewManager = new LinearLayoutManager(Context);
            recyclerView.SetLayoutManager(recyclerviewManager);
            var xarainRecyclerViewOnScrollListener = new XamarinRecyclerViewOnScrollListener((LinearLayoutManager)recyclerviewManager);
            progressBar = view.FindViewById<ProgressBar>(Resource.Id.location_info_progress);

            recyclerView.AddOnScrollListener(xarainRecyclerViewOnScrollListener);

            goToTopIv = (ImageView)view.FindViewById(Resource.Id.go_to_top_iv);
            // Every fragment instance that runs Initialize adds a handler to whichever image the
            // static field holds at that moment.
            goToTopIv.Click += new EventHandler(GoToTopClick);
        }

        /// <summary>
        /// This is an instance method, so an existing fragment is needed to make another one. The
        /// keys "id" and "pos" match the ones OnCreate reads.
        /// </summary>
        public LocationInformationFragment newInstance(string id, int position)
        {
            LocationInformationFragment fragment = new LocationInformationFragment();
            Bundle args = new Bundle();
            args.PutString("id", id);
            args.PutInt("pos", position);
            fragment.Arguments = args;
            return fragment;
        }
        UpdateMobileDateTime updateMobileDateTime;
        UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;
        /// <summary>
        /// Static, so all instances share one reference, and the latest Initialize call decides
        /// which image is toggled.
        /// </summary>
        private static ImageView goToTopIv;

        private void GoToTopClick(object sender, EventArgs e)
        {
            recyclerView.SmoothScrollToPosition(0);
            // The button is hidden right away instead of waiting for the smooth scroll to reach
            // row 0.
            GoToTopOff();
        }

        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
        }
        private static void GoToTopOff()
        {
            goToTopIv.Visibility = ViewStates.Gone;
        }
        private static void GoToTopOn()
        {
            goToTopIv.Visibility = ViewStates.Visible;
        }
    }
}
