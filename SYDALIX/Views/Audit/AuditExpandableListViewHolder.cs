/*
 * Renders one audit question as a row holding a nested list of selectable options, and turns a tap
 * on an option into a saved selection plus callbacks to the owner. Instance inflates the row,
 * builds the holder through its (View, int) constructor and only then attaches the question view
 * model, so LoadOptions and taps must come after Instance. LoadOptions builds the option adapter
 * once and later only refreshes it. SelectedOption is the adapter's click handler: it saves the
 * choice, signals ItemSelected, and passes the option's default action and finding to
 * SelectRadioOrCheckBox.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Incident;
using AlteRix;
using System;

namespace SYDALIX.Views.Audit
{
    public class AuditExpandableListViewHolder
    {
        int rowPosition;
        public LinearLayout Layout;
        readonly TextView Header;
        private AuditQuestionBaseCellViewModel _ViewModel;
        /// <summary>
        /// Both callbacks are invoked in SelectedOption without a null check, so the owner must
        /// assign them before any option can be tapped.
        /// </summary>
        public Action<BottomItem> ItemSelected;
        public Action<AuditDefaultFinding, int, ActionFindingType> SelectRadioOrCheckBox;
        private readonly AutofitRecyclerView ExpandableRecycler;

        private ListAdapter<AuditQuestionSelectableCellViewModel, FilterItemViewHolder> ListAdapter;

        public static Tuple<View, AuditExpandableListViewHolder> Instance(Android.Content.Context context, int position, AuditQuestionBaseCellViewModel ViewModel)
        {
            var itemView = LayoutInflater.From(context).Inflate(Resource.Layout.row_filter_item, null);
            // The argument array must match the public (View, int) constructor in order and type;
            // _ViewModel is set only after construction, so the constructor cannot use it.
            var view = Activator.CreateInstance(typeof(AuditExpandableListViewHolder), new object[] { itemView, position }) as AuditExpandableListViewHolder;
            view._ViewModel = ViewModel;
            return new Tuple<View, AuditExpandableListViewHolder>(itemView, view);
        }
        public AuditExpandableListViewHolder(View itemView, int position)
        {
            rowPosition = position;
            Header = itemView.FindViewById<TextView>(Resource.Id.list_item_name);
            Header.Visibility = ViewStates.Gone;
            Layout = itemView.FindViewById<LinearLayout>(Resource.Id.layout);
            ExpandableRecycler = itemView.FindViewById<AutofitRecyclerView>(Resource.Id.RecyclerView);
            ExpandableRecycler.IsExpanded = true;
        }
        public void LoadOptions(bool ViewOnly)
        {
            if (_ViewModel.IsQuestionNotApplicable)
            {
                // The header is dimmed to 0.4 only when the question can be not applicable and has
                // been marked so; when IsQuestionNotApplicable is false the alpha is left
                // untouched.
                Header.Alpha = _ViewModel.IsQuestionMadeNotApplicable ? 0.4f : 1;
            }

            // The adapter is built on the first call only, and the bind lambda captures ViewOnly
            // at that moment, so later calls keep the first value.
            if (ListAdapter == null)
            {
                var recyclerlayoutManger = new LinearLayoutManager(ExpandableRecycler.Context);
                ExpandableRecycler.SetLayoutManager(recyclerlayoutManger);
                ListAdapter = new ListAdapter<AuditQuestionSelectableCellViewModel, FilterItemViewHolder>(
                                    _ViewModel.SelectableViewModel.CellViewModels,
                                    (cellViewModel, holder) =>
                                    {
                                        holder.ViewOnly = ViewOnly;
                                        // The second argument is true only when both flags are
                                        // true: NotApplicable true and MadeNotApplicable true
                                        // gives true, while NotApplicable false gives false
                                        // whatever MadeNotApplicable holds.
                                        holder.SetQuestionOptions(cellViewModel, !_ViewModel.IsQuestionNotApplicable ? false : _ViewModel.IsQuestionMadeNotApplicable);

                                    },
                                    Resource.Layout.row_filter_item, SelectedOption, false);

                ExpandableRecycler.SetAdapter(ListAdapter);
                // Returning skips the refresh below, since the adapter was just attached with the
                // current cells.
                return;
            }
            // Later calls keep the same adapter and list and redraw every cell from the view
            // model's current state.
            ListAdapter.NotifyDataSetChanged();
        }
        void SelectedOption(AuditQuestionSelectableCellViewModel selectedCellViewModel, SYDALIX.ReusableListAdapter.ListAdapterClickEventArgs args)
        {
            // Taps are ignored while the question is marked not applicable, matching the disabled
            // state each cell receives in LoadOptions.
            if(_ViewModel.IsQuestionNotApplicable && _ViewModel.IsQuestionMadeNotApplicable)
            {
                return;
            }
            // The selection is saved before the refresh and the ItemSelected call, so redrawn
            // cells and the owner's reload both see the new state.
            _ViewModel.SelectableViewModel.SaveSelection(selectedCellViewModel);
            ListAdapter.NotifyDataSetChanged();
            ItemSelected(BottomItem.ReloadItemReference);
            // A tap on a checkbox or multi-choice cell may leave it unselected, so defaults are
            // applied only when it ends up selected; other taps always apply them.
            if (args.View is CheckBox || selectedCellViewModel.Type == QuestionType.MultiChoice)
            {                
                if (selectedCellViewModel.IsCellSelected)
                {
                    var defaultAction = _ViewModel.GetDefaultAction(selectedCellViewModel.QuestionOptionInternalId);
                    if (defaultAction != null)
                    {
                        // The action is sent before the finding, and each is skipped when the view
                        // model returns null for this option.
                        SelectRadioOrCheckBox(defaultAction, _ViewModel.QuestionId, ActionFindingType.Action);
                    }

                    var defaultFinding = _ViewModel.GetDefaultFinding(selectedCellViewModel.QuestionOptionInternalId);
                    if (defaultFinding != null)
                    {
                        SelectRadioOrCheckBox(defaultFinding, _ViewModel.QuestionId, ActionFindingType.Finding);
                    }
                }
            }
            else
            {
                var defaultAction = _ViewModel.GetDefaultAction(selectedCellViewModel.QuestionOptionInternalId);
                if (defaultAction != null)
                {
                    SelectRadioOrCheckBox(defaultAction, _ViewModel.QuestionId, ActionFindingType.Action);
                }

                var defaultFinding = _ViewModel.GetDefaultFinding(selectedCellViewModel.QuestionOptionInternalId);
                if (defaultFinding != null)
                {
                    SelectRadioOrCheckBox(defaultFinding, _ViewModel.QuestionId, ActionFindingType.Finding);
                }
            }
        }
    }
}
