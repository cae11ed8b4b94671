/*
 * Renders one audit question row. SetQuestion stores the cell view model and rebuilds the row's
 * inner LinearLayout from empty. It adds an answer view chosen by question type, an optional
 * remarks view and a photo strip, then applies the disabled, not-applicable and view-only states.
 * User actions leave through public delegates that the owner assigns, most of them reporting a
 * BottomItem plus the current adapter position so the owner decides what to open or refresh. The
 * not-applicable toggle writes through the view model and then requests a reload of the row. The
 * delegates are invoked directly in all but one handler, so the owner must assign them before the
 * row can be tapped.
 */
using Android.Content;
using Android.Media;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using AlteRix;
using System;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;

namespace SYDALIX.Views.Audit
{
    public class QuestionViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Tappable sections of the bottom bar; each forwards its BottomItem only while the bound
        /// question is not marked not applicable.
        /// </summary>
        private LinearLayout MediaLayout;
        private LinearLayout ActionsLayout;
        private LinearLayout FindingsLayout;
        private LinearLayout AttachmentLayout;

        private readonly CheckBox NACheckBox;
        private readonly ImageButton InfoButton;
        /// <summary>
        /// LinearLayout is the container emptied and refilled on every SetQuestion; MailLL is the
        /// block dimmed and made unclickable when the question is disabled or the row is view-only.
        /// </summary>
        private readonly LinearLayout LinearLayout, MailLL;
        private readonly RadioButton NARadioButton;
        private readonly View BottomBar;
        private readonly View NotApplicable;
        /// <summary>
        /// Set by SetQuestion. Before the first bind it is null, and the bottom-bar guards treat
        /// null as "do nothing" through the null-conditional comparison.
        /// </summary>
        private AuditQuestionBaseCellViewModel _ViewModel;
        private View itemView;
        /// <summary>
        /// Delegates assigned by the owner; the nested answer views report to private relay methods
        /// here, which call these.
        /// </summary>
        public Action TextValueChange;
        public Action<AuditDefaultFinding, int, ActionFindingType> NumericValueChange;
        public Action<AuditDefaultFinding, int, ActionFindingType> SelectRadioOrCheckBox;
        public Action<BottomItem, int> BottomItemSelected;
        /// <summary>
        /// When true, SetQuestion builds the row read-only: nested-view handlers are detached and
        /// this holder's tap targets are made unclickable.
        /// </summary>
        public bool ViewOnly;
        /// <summary>
        /// Kept across binds so a later bind with no media can remove the previously added photo
        /// layout by reference.
        /// </summary>
        private Tuple<View, AuditPhotoRecyclerViewHolder> PhotoView;
        private readonly TextView Question;
        private readonly TextView Findings;
        private readonly TextView Actions;
        private readonly TextView Attachment;
        private readonly TextView Media;
        private readonly TextView NAText;
        /// <summary>
        /// Handed to the photo strip when it is created, so image deletions go straight to the
        /// owner.
        /// </summary>
        public Action<BottomItem, int, object> DeleteImageAction;
        /// <summary>
        /// Looks up every child view once. Bottom-bar and not-applicable children are searched
        /// under their own sub-containers, so those containers must exist in the inflated layout.
        /// </summary>
        public QuestionViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            this.itemView = itemView;
            MailLL = itemView.FindViewById<LinearLayout>(Resource.Id.MailLL);
            BottomBar = itemView.FindViewById<View>(Resource.Id.BottomBar);
            Media = BottomBar.FindViewById<TextView>(Resource.Id.Media);
            Question = itemView.FindViewById<TextView>(Resource.Id.Question);
            Actions = BottomBar.FindViewById<TextView>(Resource.Id.Actions);
            Findings = BottomBar.FindViewById<TextView>(Resource.Id.Findings);
            NotApplicable = itemView.FindViewById<View>(Resource.Id.NotApplicable);
            InfoButton = itemView.FindViewById<ImageButton>(Resource.Id.InfoButton);
            NACheckBox = NotApplicable.FindViewById<CheckBox>(Resource.Id.NACheckBox);
            NAText = NotApplicable.FindViewById<TextView>(Resource.Id.NAText);
            Attachment = BottomBar.FindViewById<TextView>(Resource.Id.Attachment);
            LinearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.LinearLayout);
            NARadioButton = NotApplicable.FindViewById<RadioButton>(Resource.Id.NARadioButton);
            MediaLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.MediaLayout);
            ActionsLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.ActionsLayout);
            FindingsLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.FindingsLayout);
            AttachmentLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.AttachmentLayout);

            // The info button is not gated by the not-applicable state, unlike the four bottom-bar
            // sections below.
            InfoButton.Click += (sender, e) => BottomItemSelected(BottomItem.InfoReference, AdapterPosition);

            // The test is false both when the question is marked not applicable and when no model
            // is bound yet (null compared with false), so either case drops the tap.
            MediaLayout.Click += (sender, e) => { if (_ViewModel?.IsQuestionMadeNotApplicable == false) { BottomItemSelected(BottomItem.MediaReference, AdapterPosition); } };

            ActionsLayout.Click += (sender, e) => { if (_ViewModel?.IsQuestionMadeNotApplicable == false) { BottomItemSelected(BottomItem.ActionReference, AdapterPosition); } };
            FindingsLayout.Click += (sender, e) => { if (_ViewModel?.IsQuestionMadeNotApplicable == false) { BottomItemSelected(BottomItem.FindingsReference, AdapterPosition); } };
            AttachmentLayout.Click += (sender, e) => { if (_ViewModel?.IsQuestionMadeNotApplicable == false) { BottomItemSelected(BottomItem.AttachmentReference, AdapterPosition); } };

            // The row area and the checkbox share one handler, so tapping either one toggles the
            // flag.
            NotApplicable.Click += NotApplicable_Click;

            NACheckBox.Click += NotApplicable_Click;

            // Tapping the row background hides the soft keyboard.
            itemView.Click += onHideKeyBoard;
        }
        /// <summary>
        /// Updates the checkbox and label from the saved value rather than from the click, so the
        /// checkbox and the view model cannot disagree afterwards.
        /// </summary>
        private void NotApplicable_Click(object sender, EventArgs e)
        {
            // Saves the negation of the current value; every read below therefore sees the new
            // state, e.g. false becomes true and the label turns yellow.
            _ViewModel.SaveQuestionNotApplicable(!_ViewModel.IsQuestionMadeNotApplicable);
            NACheckBox.Checked = _ViewModel.IsQuestionMadeNotApplicable;
            NAText.SetTextColor(_ViewModel.IsQuestionMadeNotApplicable ? Helper.GetColor(ItemView.Context, Resource.Color.ColorYellow) : Helper.GetColor(ItemView.Context, Resource.Color.white));
            
                // Lets the delegate re-evaluate conditional questions that depend on this one;
                // this runs before the reload request below.
                _ViewModel.Delegate?.CheckForConditionalOption(_ViewModel.Question);

            // Requests a reload with the current adapter position so the owner can refresh this
            // row, rebuilding its answer area and bottom bar.
            BottomItemSelected(BottomItem.ReloadItemReference, AdapterPosition);
        }

        /// <summary>
        /// Order matters: the container is emptied first, then the conditional banner, the
        /// type-specific answer view, the remarks view and the photo strip are appended, so they
        /// appear top to bottom in that sequence.
        /// </summary>
        public void SetQuestion(AuditQuestionBaseCellViewModel ViewModel)
        {
            _ViewModel = ViewModel;
            Question.Text = ViewModel.QuestionTitle;
            // Needed because the holder is recycled; without it, views from the previously bound
            // question would stay in the container.
            LinearLayout.RemoveAllViews();
            if (_ViewModel.ShouldShowConditionalView)
            {
                // Inflated without a parent; the AddView call below attaches it to the container.
                var view = (LinearLayout)LayoutInflater.From(LinearLayout.Context).Inflate(Resource.Layout.AuditConditionalQuestionLayout, null);
                view.FindViewById<TextView>(Resource.Id.CondionalTextView).Text = DisplayStrings.Common.ConditionalQuestion.Localised();
                view.SetPadding(10, 0, 10, 0);
                LinearLayout.AddView(view);
            }

            // In editable mode ShouldDisableQuestion dims the block and blocks the not-applicable
            // toggles. View-only mode skips this and applies its own lock at the end.
            if (!ViewOnly)
            {
                if (_ViewModel.ShouldDisableQuestion)
                {
                    MailLL.Alpha = (float)0.5;
                    MailLL.Enabled = false;
                    MailLL.Clickable = false;
                    NotApplicable.Clickable = false;
                    NACheckBox.Clickable = false;
                }
                else
                {
                    // The enabled branch sets each flag back to true, because a recycled holder
                    // may still carry the disabled settings from another question.
                    MailLL.Alpha = (float)1;
                    MailLL.Enabled = true;
                    MailLL.Clickable = true;
                    itemView.Enabled = true;
                    NotApplicable.Clickable = true;
                    NACheckBox.Clickable = true;
                }
            }

            // Counts are shown as plain numbers, e.g. 0 when nothing has been added.
            Media.Text = ViewModel.MediaCount.ToString();
            Actions.Text = ViewModel.ActionCount.ToString();
            Findings.Text = ViewModel.FindingsCount.ToString();
            Attachment.Text = ViewModel.AttachmentCount.ToString();
            NACheckBox.Checked = ViewModel.IsQuestionMadeNotApplicable;
            NAText.Text = DisplayStrings.Audit.QuestionNotApplicable.Localised();

            // Only the checkbox form of the not-applicable control is used; the radio form is
            // hidden on every bind.
            NARadioButton.Visibility = ViewStates.Gone;
            NACheckBox.Visibility = ViewStates.Visible;
            InfoButton.Visibility = ViewModel.ShouldEnableInfoButton ? ViewStates.Visible : ViewStates.Gone;

            // Whether the control is shown follows IsQuestionNotApplicable, while its checked
            // state, label colour and the bottom-bar fade follow IsQuestionMadeNotApplicable.
            NotApplicable.Visibility = ViewModel.IsQuestionNotApplicable ? ViewStates.Visible : ViewStates.Gone;

            NAText.SetTextColor(_ViewModel.IsQuestionMadeNotApplicable ? Helper.GetColor(ItemView.Context, Resource.Color.ColorYellow) : Helper.GetColor(ItemView.Context, Resource.Color.white));

            // A question marked not applicable shows its bottom bar at half opacity, matching the
            // click guards that ignore those sections.
            BottomBar.Alpha = ViewModel.IsQuestionMadeNotApplicable ? (float)0.5 : 1;

            AddLayouts();

            // Remarks get a second AuditAnswerView created with true as its last argument, and
            // their RemarkLayout is made visible. ItemSelected is assigned rather than added, so
            // it replaces any handler already on that instance.
            if (_ViewModel.IsRemarksEnabled)
            {
                var mediaView = AuditAnswerView.Instance(LinearLayout.Context, AdapterPosition, _ViewModel, true);
                LinearLayout.AddView(mediaView.Item2.AnswerLayout);
                LinearLayout.FindViewById<RelativeLayout>(Resource.Id.RemarkLayout).Visibility = ViewStates.Visible;
                mediaView.Item2.ItemSelected = ReloadQuestionTable;
                mediaView.Item2.SetRemark(ViewOnly);
            }

            ShowPhotoRecycler();
            // The view-only lock runs last, after all nested views are added, so the row's own
            // controls end up unclickable whatever the earlier branches set.
            if(ViewOnly)
              {
                MailLL.Alpha = (float)0.5;
                MailLL.Enabled = false;
                MailLL.Clickable = false;
                itemView.Enabled = !ViewOnly;
                itemView.Clickable = !ViewOnly;
                InfoButton.Clickable = false;
                MediaLayout.Clickable = false;
                ActionsLayout.Clickable = false;
                FindingsLayout.Clickable = false;
                AttachmentLayout.Clickable = false;
                NotApplicable.Clickable = false;
                NACheckBox.Clickable = false;
                itemView.Clickable = false;
                
              }
        }

        /// <summary>
        /// Adds one answer view matched to the question type; an unrecognised type adds nothing.
        /// Each branch wires or unwires the handlers first and calls SetData or LoadOptions last,
        /// so the view fills itself with its handlers already in place.
        /// </summary>
        private void AddLayouts()
        {
            switch (_ViewModel.Type)
            {
                case QuestionType.Boolean:
                    var boolView = AuditAnswerView.Instance(LinearLayout.Context, AdapterPosition, _ViewModel, false);
                    LinearLayout.AddView(boolView.Item2.AnswerLayout);
                    if (ViewOnly)
                    {
                        // In read-only mode the reload handler is detached; otherwise it is
                        // subscribed so selections reach ReloadQuestionTable.
                        boolView.Item2.ItemSelected -= ReloadQuestionTable;
                    }
                    else
                    {
                        boolView.Item2.ItemSelected += ReloadQuestionTable;
                    }
                    if (!ViewOnly && !_ViewModel.IsQuestionMadeNotApplicable)
                    {
                        // Only the Up action counts, so one tap sends one drop-down request rather
                        // than one per touch event. It is hooked up only when the row is editable
                        // and not marked not applicable.
                        boolView.Item2.Answer.Touch += (sender, e) =>
                        {
                            if (e.Event.Action == MotionEventActions.Up)
                            {
                                BottomItemSelected?.Invoke(BottomItem.DropDown, AdapterPosition);
                            }
                        };
                    }
                    boolView.Item2.SetData(ViewOnly);
                    break;

                case QuestionType.Radio:
                    var radioView = AuditExpandableListViewHolder.Instance(LinearLayout.Context, AdapterPosition, _ViewModel);
                    LinearLayout.AddView(radioView.Item2.Layout);
                    if (ViewOnly)
                    {
                        radioView.Item2.ItemSelected -= ReloadQuestionTable;
                    }
                    else
                    {
                        radioView.Item2.ItemSelected += ReloadQuestionTable;
                    }
                    // Option picks from the radio list are relayed through SelectRadioOrCheckBoxs
                    // to the public SelectRadioOrCheckBox delegate.
                    radioView.Item2.SelectRadioOrCheckBox = SelectRadioOrCheckBoxs;
                    radioView.Item2.LoadOptions(ViewOnly);
                    break;

                case QuestionType.Text:
                    var textView = AuditAnswerView.Instance(LinearLayout.Context, AdapterPosition, _ViewModel, false);
                    LinearLayout.AddView(textView.Item2.AnswerLayout);
                    // Text answers lock both input fields against clicks, focus and long clicks
                    // when the question is disabled, read-only or marked not applicable. The else
                    // branch sets all of these back to true.
                    if (_ViewModel.ShouldDisableQuestion || ViewOnly || _ViewModel.IsQuestionMadeNotApplicable)
                    {
                        textView.Item2.ItemSelected -= ReloadQuestionTable;
                        textView.Item2.TextValueChange -= TextValueChanges;
                        textView.Item2.Answer.Clickable = false;
                        textView.Item2.Answer.FocusableInTouchMode = false;
                        textView.Item2.Answer.Focusable = false;
                        textView.Item2.Answer.LongClickable = false;
                        textView.Item2.Answer2.Clickable = false;
                        textView.Item2.Answer2.FocusableInTouchMode = false;
                        textView.Item2.Answer2.Focusable = false;
                        textView.Item2.Answer2.LongClickable = false;
                    }
                    else
                    {
                        textView.Item2.ItemSelected += ReloadQuestionTable;
                        textView.Item2.TextValueChange += TextValueChanges;
                        textView.Item2.Answer.Clickable = true;
                        textView.Item2.Answer.FocusableInTouchMode = true;
                        textView.Item2.Answer.Focusable = true;
                        textView.Item2.Answer.LongClickable = true;
                        textView.Item2.Answer2.Clickable = true;
                        textView.Item2.Answer2.FocusableInTouchMode = true;
                        textView.Item2.Answer2.Focusable = true;
                        textView.Item2.Answer2.LongClickable = true;
                    }
                    textView.Item2.SetData(ViewOnly);
                    break;

                case QuestionType.MultipleChoice:
                    var multipleChoiceView = AuditExpandableListViewHolder.Instance(LinearLayout.Context, AdapterPosition, _ViewModel);
                    LinearLayout.AddView(multipleChoiceView.Item2.Layout);
                    if (ViewOnly)
                    {
                        multipleChoiceView.Item2.ItemSelected -= ReloadQuestionTable;
                    }
                    else
                    {
                        multipleChoiceView.Item2.ItemSelected += ReloadQuestionTable;
                    }

                    // Multiple choice uses the same list holder and relay as radio; only the
                    // question type differs.
                    multipleChoiceView.Item2.SelectRadioOrCheckBox = SelectRadioOrCheckBoxs;
                    multipleChoiceView.Item2.LoadOptions(ViewOnly);
                    break;

                case QuestionType.Numeric:
                    var numericView = AuditAnswerView.Instance(LinearLayout.Context, AdapterPosition, _ViewModel, false);
                    LinearLayout.AddView(numericView.Item2.AnswerLayout);
                    // Numeric answers follow the text rules and also relay ValueChange through
                    // NumericValueChanges.
                    if (_ViewModel.ShouldDisableQuestion || ViewOnly || _ViewModel.IsQuestionMadeNotApplicable)
                    {
                        numericView.Item2.ItemSelected -= ReloadQuestionTable;
                        numericView.Item2.ValueChange -= NumericValueChanges;
                        numericView.Item2.TextValueChange -= TextValueChanges;
                        numericView.Item2.Answer.Clickable = false;
                        numericView.Item2.Answer.FocusableInTouchMode = false;
                        numericView.Item2.Answer.Focusable = false;
                        numericView.Item2.Answer.LongClickable = false;
                        numericView.Item2.Answer2.Clickable = false;
                        numericView.Item2.Answer2.FocusableInTouchMode = false;
                        numericView.Item2.Answer2.Focusable = false;
                        numericView.Item2.Answer2.LongClickable = false;
                    }
                    else
                    {
                        numericView.Item2.ItemSelected += ReloadQuestionTable;
                        numericView.Item2.ValueChange += NumericValueChanges;
                        numericView.Item2.TextValueChange += TextValueChanges;
                        numericView.Item2.Answer.Clickable = true;
                        numericView.Item2.Answer.FocusableInTouchMode = true;
                        numericView.Item2.Answer.Focusable = true;
                        numericView.Item2.Answer.LongClickable = true;
                        numericView.Item2.Answer2.Clickable = true;
                        numericView.Item2.Answer2.FocusableInTouchMode = true;
                        numericView.Item2.Answer2.Focusable = true;
                        numericView.Item2.Answer2.LongClickable = true;
                    }
                    numericView.Item2.SetData(ViewOnly);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// A method of this holder that the nested list can be wired to. It reads the public
        /// delegate at call time, so reassigning that delegate later still takes effect.
        /// </summary>
        private void SelectRadioOrCheckBoxs(AuditDefaultFinding auditDefaultFinding, int id, ActionFindingType actionFindingType)
        {
            SelectRadioOrCheckBox(auditDefaultFinding, id, actionFindingType);
        }

        /// <summary>
        /// Adds the photo strip only when MediaCount is above zero: 3 photos add it, 0 does not.
        /// With no media, a strip kept from an earlier bind is removed from the container by
        /// reference.
        /// </summary>
        private void ShowPhotoRecycler()
        {
            if (_ViewModel.MediaCount > 0)
            {
                PhotoView = AuditPhotoRecyclerViewHolder.Instance(LinearLayout.Context, AdapterPosition, _ViewModel.MediaViewModel, DeleteImageAction);
                LinearLayout.AddView(PhotoView.Item2.Layout);
                // ViewOnly and the reload handler are set on the strip before LoadPhotos is called
                // with the not-applicable flag.
                PhotoView.Item2.ViewOnly = ViewOnly;
                PhotoView.Item2.ItemSelected = ReloadQuestionTable;
                PhotoView.Item2.LoadPhotos(_ViewModel.IsQuestionMadeNotApplicable);
            }
            else if (PhotoView != null)
            {
                LinearLayout.RemoveView(PhotoView.Item2.Layout);
            }
        }

        /// <summary>
        /// Relays to the owner's delegate; Invoke on an unassigned delegate throws
        /// NullReferenceException.
        /// </summary>
        private void NumericValueChanges(AuditDefaultFinding auditDefaultFinding, int id, ActionFindingType actionFindingType)
        {
            NumericValueChange.Invoke(auditDefaultFinding, id, actionFindingType);
        }

        /// <summary>
        /// Relays text edits to the owner; the same precondition applies, so TextValueChange must
        /// be assigned.
        /// </summary>
        private void TextValueChanges()
        {
            TextValueChange.Invoke();
        }

        /// <summary>
        /// Forwards only the five listed items, tagged with this row's current adapter position;
        /// any other BottomItem from a nested view is ignored.
        /// </summary>
        private void ReloadQuestionTable(BottomItem item)
        {
            switch (item)
            {
                case BottomItem.ReloadItemReference:
                    BottomItemSelected(BottomItem.ReloadItemReference, AdapterPosition); break;
                case BottomItem.DropDown:
                    BottomItemSelected(BottomItem.DropDown, AdapterPosition); break;
                case BottomItem.STT:
                    BottomItemSelected(BottomItem.STT, AdapterPosition); break;
                case BottomItem.STTanswer:
                    BottomItemSelected(BottomItem.STTanswer, AdapterPosition); break;
                case BottomItem.STTremarks:
                    BottomItemSelected(BottomItem.STTremarks, AdapterPosition); break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Public so it can be attached as an event handler. NotAlways hides the keyboard unless it
        /// was shown forcibly, and any exception is written to the console and swallowed so the tap
        /// does not propagate an error.
        /// </summary>
        public void onHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                var inputMethodManager = ItemView.Context.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
                inputMethodManager.HideSoftInputFromWindow(ItemView.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }
    }
}
