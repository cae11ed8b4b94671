/*
 * Lists the data fields of one section of a stored audit, picking the section by the id and index
 * passed as arguments. newInstance packs those arguments into a Bundle. Once the view exists,
 * OnViewCreated sets up the RecyclerView and then builds the adapter from the Realm record.
 */
using System;
using System.Linq;

using Android.OS;
using Android.Views;

using SYDALIX.ReusableListAdapter;
using SYDALIX.Controller.Audit;

using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;

namespace SYDALIX.UnifiedAudit.AuditLanding
{
    public class AuditDetailFragment : AndroidX.Fragment.App.Fragment
    {
        private RecyclerView recyclerView;
        private RecyclerView.LayoutManager recyclerviewManager;
        protected static AlteRix.UnifiedAuditListViewModel unifiedAuditListViewModel = new AlteRix.UnifiedAuditListViewModel();
        /// <summary>
        /// Uses the keys "id" and "position", which setAdapter reads back.
        /// </summary>
        public static AuditDetailFragment newInstance(string id, int position)
        {
            AuditDetailFragment fragment = new AuditDetailFragment();
            Bundle args = new Bundle();
            args.PutString("id", id);
            args.PutInt("position", position);
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_audit_detail, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // InitView must run before setAdapter, because setAdapter assigns to the recyclerView
            // field that InitView sets.
            InitView(view);
            setAdapter();

        }

        private void InitView(View view)
        {
            recyclerView = (RecyclerView)view.FindViewById(Resource.Id.detailLayoutRecycler);
            // Declares that the RecyclerView's size does not change when its adapter contents
            // change.
            recyclerView.HasFixedSize = true;
            recyclerviewManager = new LinearLayoutManager(Context);
            recyclerView.SetLayoutManager(recyclerviewManager);
        }

        private void setAdapter()
        {
            // Any exception while loading is caught, for example a section index out of range. The
            // recycler is then left without an adapter and shows nothing.
            try
            {
                string id = Arguments.GetString("id");
                // GetInt returns 0 when the key is missing.
                int position = Arguments.GetInt("position");
                ListAdapter<AlteRix.AuditDatafield, AuditDetailViewHolder> adapter = new ListAdapter<AlteRix.AuditDatafield, AuditDetailViewHolder>(
                      new AlteRix.UniFiedAuditCreateViewModel(id).GetObjectFromRealm(id).AuditModel.Sections[position].DataFields.ToList(),
                            (item, holder) =>
                            {
                                // Each row gets a new cell view model built from its own data
                                // field.
                                holder.SetDataFields(item, new AlteRix.ActionFindingDetailTVCellViewModel(item));
                            },
                            Resource.Layout.detail_recycler_item, SelectedItem, false);
                recyclerView.SetAdapter(adapter);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The adapter sends row taps here, and this method does nothing with them.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
        }
    }
}
