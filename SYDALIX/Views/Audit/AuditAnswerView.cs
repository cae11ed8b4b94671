/*
 * Builds and binds one answer row of an audit question from an inflated layout, showing either the
 * answer controls or the remark controls depending on the remarks flag given at construction.
 * Instance inflates the layout, constructs the holder and attaches the question view model, which
 * every handler here dereferences. SetData then sets up the answer field for the question type,
 * and SetRemark sets up the remark field. Both attach text and focus handlers that write typed
 * values back into the view model and report through the ItemSelected and ValueChange callbacks.
 * Taps on the picker button or icons are only forwarded to the host as a BottomItem request.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AlteRix;
using SYDALIX.ReusableListAdapter;
using Xamarin.Auth;
using Android.Text.Style;
using Android.Graphics;
using Android.Graphics.Drawables;
using static AlteRix.StringExtensionClass;
using Android.Views.InputMethods;


namespace SYDALIX.Views.Audit
{
    /// <summary>
    /// View holder for one audit answer or remark row; public view fields let the host reach the
    /// widgets directly, and the view-model field is private and filled in only by Instance.
    /// </summary>
    class AuditAnswerView
    {
        /// <summary>
        /// Set by SetData and read by ShowMultiOptionView_Click; while true, taps on the picker
        /// button or icon request nothing.
        /// </summary>
        bool Viewonly = false;
        public View ItemView;
        int rowPosition;
        public EditText Answer, Answer2;
        public ImageButton RemoveItem, Icon, Icon2;
        public RelativeLayout Layout, Layout2, LayoutAns, MultiTextLayout;
        public Button ShowMultiOptionView, ShowMultiOptionView2;
        public LinearLayout MultiText, AnswerLayout;
        public TextView HeaderText, HeaderText2, ItemText, CountLabel;
        /// <summary>
        /// Host callback that receives the row's request: STTanswer, DropDown, STTremarks or
        /// ItemTextChanged, depending on the handler that fires.
        /// </summary>
        public Action<BottomItem> ItemSelected;
        /// <summary>
        /// Receives the view model's default action or finding together with the question id after
        /// a numeric answer is saved.
        /// </summary>
        public Action<AuditDefaultFinding, int, ActionFindingType> ValueChange;
        public Action TextValueChange;
        public AuditCreateViewModel AuditCreateViewModel;
        /// <summary>
        /// Null after the constructor runs and set by Instance; handlers that fire before that
        /// throw, and the try blocks swallow the exception.
        /// </summary>
        AuditQuestionBaseCellViewModel _ViewModel;

        /// <summary>
        /// Inflates with a null parent, so the root's layout_ attributes are not applied here; the
        /// returned view is the same object as the holder's ItemView.
        /// </summary>
        public static Tuple<View, AuditAnswerView> Instance(Context context, int position, AuditQuestionBaseCellViewModel ViewModel, bool isRemarks = false)
        {
            View view = LayoutInflater.From(context).Inflate(Resource.Layout.AuditMultitextAnswerView, null);
            // The object array must match the public constructor's (View, int, bool) signature, or
            // CreateInstance throws instead of returning null.
            AuditAnswerView viewAnswer = Activator.CreateInstance(typeof(AuditAnswerView), new object[] { view, position, isRemarks }) as AuditAnswerView;
            viewAnswer._ViewModel = null;
            viewAnswer._ViewModel = ViewModel;
            return new Tuple<View, AuditAnswerView>(view, viewAnswer);
        }
        /// <summary>
        /// Caches every child view once; ItemText and RemoveItem are looked up inside MultiText and
        /// CountLabel inside MultiTextLayout, so those containers must exist in the layout or the
        /// constructor throws.
        /// </summary>
        public AuditAnswerView(View view, int position, bool isRemarks = false)
        {
            ItemView = view;
            rowPosition = position;
            AnswerLayout = view.FindViewById<LinearLayout>(Resource.Id.AnswerLayout);
            Layout = view.FindViewById<RelativeLayout>(Resource.Id.layout);
            Layout2 = view.FindViewById<RelativeLayout>(Resource.Id.layout2);
            LayoutAns = view.FindViewById<RelativeLayout>(Resource.Id.layoutANS);
            MultiTextLayout = view.FindViewById<RelativeLayout>(Resource.Id.MultiTextChoiceView);
            view.FindViewById<RelativeLayout>(Resource.Id.MultiTextChoiceView).Clickable = false;
            HeaderText = view.FindViewById<TextView>(Resource.Id.HeaderText);
            HeaderText2 = view.FindViewById<TextView>(Resource.Id.HeaderText2);
            MultiText = view.FindViewById<LinearLayout>(Resource.Id.MultiOptionTextItem2);
            ItemText = MultiText.FindViewById<TextView>(Resource.Id.MultiTextText);
            RemoveItem = MultiText.FindViewById<ImageButton>(Resource.Id.RemoveItem);
            CountLabel = MultiTextLayout.FindViewById<TextView>(Resource.Id.CountLabel);
            Answer = view.FindViewById<EditText>(Resource.Id.Answer);
            Answer2 = view.FindViewById<EditText>(Resource.Id.Answer2);
            ShowMultiOptionView = view.FindViewById<Button>(Resource.Id.ShowMultiOptionView);
            ShowMultiOptionView2 = view.FindViewById<Button>(Resource.Id.ShowMultiOptionView2);
            // The second picker button is hidden when the row is built and stays hidden in every
            // method of this class.
            ShowMultiOptionView2.Visibility = ViewStates.Gone;
            Icon = view.FindViewById<ImageButton>(Resource.Id.Icon);
            Icon2 = view.FindViewById<ImageButton>(Resource.Id.Icon2);
            // The content descriptions built in SetData and SetRemark embed HeaderText.Text, so
            // they carry the localised header, for example "lbl" + header + "DropDownContent".
            HeaderText.Text = DisplayStrings.Audit.Answer.Localised();
            HeaderText2.Text = DisplayStrings.Audit.Remark.Localised();

            // A remarks row shows the remark header, its layout, Answer2 and LayoutAns and hides
            // the answer triple; any other row does the reverse, so exactly one of the two field
            // sets is visible.
            if (isRemarks)
            {
                HeaderText2.Visibility = ViewStates.Visible;
                Layout2.Visibility = ViewStates.Visible;
                Answer2.Visibility = ViewStates.Visible;
                LayoutAns.Visibility = ViewStates.Visible;

                HeaderText.Visibility = ViewStates.Gone;
                Layout.Visibility = ViewStates.Gone;
                Answer.Visibility = ViewStates.Gone;

            }
            else
            {
                HeaderText2.Visibility = ViewStates.Gone;
                Layout2.Visibility = ViewStates.Gone;
                Answer2.Visibility = ViewStates.Gone;
                LayoutAns.Visibility = ViewStates.Gone;

                HeaderText.Visibility = ViewStates.Visible;
                Layout.Visibility = ViewStates.Visible;
                Answer.Visibility = ViewStates.Visible;
            }
            // The picker button and the answer icon share one handler, so a tap on either one
            // sends the same request.
            ShowMultiOptionView.Click += ShowMultiOptionView_Click;
            Icon.Click += ShowMultiOptionView_Click;
        }

        /// <summary>
        /// A row that is view-only or made not applicable sends nothing; MultiText questions
        /// request STTanswer and every other type requests DropDown.
        /// </summary>
        void ShowMultiOptionView_Click(object sender, EventArgs e)
        {
            try
            {
                // IsQuestionMadeNotApplicable is read before the null-conditional check, so a
                // missing view model throws here and the catch leaves the tap ignored.
                if (!_ViewModel.IsQuestionMadeNotApplicable && !Viewonly)
                    if (_ViewModel?.Type == QuestionType.MultiText)
                        ItemSelected?.Invoke(BottomItem.STTanswer);
                    else ItemSelected?.Invoke(BottomItem.DropDown);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Dims header, answer and icon to 0.4 only when IsQuestionNotApplicable and
        /// IsQuestionMadeNotApplicable are both true; every other combination resets them to 1, so
        /// a row bound again after the flag clears returns to full opacity.
        /// </summary>
        void ConfigureNotApplicable()
        {
            try
            {
                if (_ViewModel.IsQuestionNotApplicable)
                {
                    if (_ViewModel.IsQuestionMadeNotApplicable)
                    {
                        
                        HeaderText.Alpha = 0.4f;
                        Answer.Alpha = 0.4f;
                        Icon.Alpha = 0.4f;
                    }
                    else
                    {
                        HeaderText.Alpha = 1;
                        Answer.Alpha = 1;
                        Icon.Alpha = 1;
                    }
                }
                else
                {
                    HeaderText.Alpha = 1;
                    Answer.Alpha = 1;
                    Icon.Alpha = 1;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Applies shared defaults first and then per-type overrides in the switch, so each call
        /// rebuilds the answer field from a known state whatever type the row showed before.
        /// </summary>
        public void SetData(bool ViewOnly)
        {
            Viewonly = ViewOnly;
            // Numeric questions have no icon; all other types keep it visible and the switch may
            // change its image.
            Icon.Visibility = _ViewModel.Type == QuestionType.Numeric ? ViewStates.Gone : ViewStates.Visible;
            ConfigureNotApplicable();
            Answer.Hint = DisplayStrings.Common.TypeHere.Localised();
            Answer.SetSingleLine(true);
            Answer.SetPadding(20, 0, 20, 0);
            Answer.Gravity = GravityFlags.CenterVertical;
            Layout.Visibility = ViewStates.Visible;
            DisplayMetrics metrics = new DisplayMetrics();
            Layout.SetBackgroundResource(Resource.Drawable.border);
            // Display metrics convert dip to pixels; at density 2.0 the default 40 dip row height
            // becomes 80 px, and the Text case's 100 dip becomes 200 px.
            ItemView.Context.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
            Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, metrics);
            ShowMultiOptionView.Visibility = ViewStates.Gone;
            // Both TextChanged handlers are removed before the switch adds them back, so repeated
            // SetData calls keep a single subscription of each.
            Answer.TextChanged -= Answer_TextChanged;
            Answer2.TextChanged -= Remark_AfterTextChanged;
            MultiTextLayout.Visibility = ViewStates.Gone;
            Icon.ContentDescription = "";
            Icon2.ContentDescription = "";
            switch (_ViewModel.Type)
            {
                case QuestionType.DropDown:
                    // With InputTypes.Null no keyboard opens, so the field only displays
                    // DropDownText and the choice comes through the picker request.
                    Answer.InputType = InputTypes.Null;
                    ShowMultiOptionView.Visibility = ViewStates.Visible;
                    Answer.Hint = DisplayStrings.Common.Choose.Localised();
                    Icon.SetImageResource(Resource.Drawable.chevron_down);
                    Answer.ContentDescription = $"lbl{HeaderText.Text}DropDownContent";
                    // Taps and long presses are enabled only when the row is neither view-only nor
                    // made not applicable.
                    var ClickValue = (ViewOnly || _ViewModel.IsQuestionMadeNotApplicable) ? false : true;
                    ShowMultiOptionView.Clickable = ClickValue;
                    Answer.Clickable = ClickValue;
                    Icon.Clickable = ClickValue;
                    Answer2.Clickable = ClickValue;
                    Answer.LongClickable = ClickValue;
                    Answer2.LongClickable = ClickValue;
                    Answer.Text = _ViewModel.DropDownText;
                    Icon.ContentDescription = $"btn{HeaderText.Text}DropDownContent";
                    // -1 is MATCH_PARENT, so the field fills the bordered layout in both
                    // directions.
                    Answer.LayoutParameters.Width = -1;
                    Answer.LayoutParameters.Height = -1;
                    break;
                // Free-text answers get a multi-line field, five lines tall and scrolling up to
                // ten lines, inside a 100 dip box with top-aligned text.
                case QuestionType.Text:
                    Answer.SetSingleLine(false);
                    Answer.SetPadding(10, 10, 10, 10);
                    Answer.Gravity = GravityFlags.Top;
                    Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 100, metrics);
                    Answer.ImeOptions = ImeAction.ImeNull;
                    Answer.SetLines(5);
                    Answer.SetMaxLines(10);
                    Answer.VerticalScrollBarEnabled = true;
                    Icon.SetImageResource(Resource.Drawable.multi_clear);
                    Icon.Clickable = !ViewOnly;
                    Icon2.SetImageResource(Resource.Drawable.multi_clear);
                    Icon2.Clickable = !ViewOnly;
                    Answer.Hint = DisplayStrings.Common.TypeHere.Localised();
                    Answer2.Hint = DisplayStrings.Common.TypeHere.Localised();
                    Answer.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
                    // Handlers are attached before the stored text is assigned below, so that
                    // assignment fires Answer_TextChanged once.
                    Answer.TextChanged += Answer_TextChanged;
                    Answer2.TextChanged += Remark_AfterTextChanged;
                    Answer.ContentDescription = $"lbl{HeaderText.Text}MultiTextContent";
                    Icon.ContentDescription = $"btn{HeaderText.Text}MultiTextContent";
                    var ClickValue1 = (ViewOnly || _ViewModel.IsQuestionMadeNotApplicable) ? false : true;
                    Answer.Clickable = ClickValue1;
                    Answer2.Clickable = ClickValue1;
                    Answer.Focusable = ClickValue1;
                    Answer2.Focusable = ClickValue1;
                    Answer.LongClickable = ClickValue1;
                    Answer2.LongClickable = ClickValue1;
                    // The handler compares the field with AnswerText, so rebinding the stored
                    // value is not saved again; a null AnswerText shown as an empty field is also
                    // skipped by its second check.
                    Answer.Text = _ViewModel.AnswerText;
                    Answer2.Text = _ViewModel.RemarksFieldText;
                    Answer.LayoutParameters.Width = -1;
                    Answer.LayoutParameters.Height = -1;
                    // SetFilters replaces the field's filter list with one length filter; with
                    // MaxLength 50, text typed or pasted past 50 characters is cut off.
                    if (_ViewModel.IsMaxLenghtEnabled)
                    {
                        Answer.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(_ViewModel.MaxLength) });
                    }
                    break;
                case QuestionType.Numeric:
                    Answer.InputType = InputTypes.ClassNumber;
                    Answer.TextChanged += Answer_TextChanged;
                    Answer2.AfterTextChanged += Remark_AfterTextChanged;
                    Answer.LayoutParameters.Width = -1;
                    Answer.LayoutParameters.Height = -1;
                    Answer.ContentDescription = $"lbl{HeaderText.Text}NumericContent";
                    Answer.Clickable = !ViewOnly;
                    Answer2.Clickable = !ViewOnly;
                    var ClickValue2 = (ViewOnly || _ViewModel.IsQuestionMadeNotApplicable) ? false : true;
                    Answer.Focusable = ClickValue2;
                    Answer.Clickable = ClickValue2;
                    Answer2.Focusable = ClickValue2;
                    Answer2.Clickable = ClickValue2;
                    Answer.LongClickable = ClickValue2;
                    Answer2.LongClickable = ClickValue2;
                    Answer.Text = _ViewModel.NumericText;
                    Answer2.Text = _ViewModel.RemarksFieldText;
                    // Removing before adding keeps one focus subscription however many times
                    // SetData runs.
                    Answer.FocusChange -= NumericFieldFocusChanged;
                    Answer.FocusChange += NumericFieldFocusChanged;
                    Icon.ContentDescription = $"btn{HeaderText.Text}NumericContent";
                    if (_ViewModel.IsMaxLenghtEnabled)
                    {
                        Answer.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(_ViewModel.MaxLength) });
                    }
                    break;
                // MultiText and Image rows keep the defaults set above: picker button and
                // multi-text layout hidden, icon visible.
                case QuestionType.MultiText:
                case QuestionType.Image:
                default:
                    break;
            }
        }
        /// <summary>
        /// Fires both when the field gains and when it loses focus, and saves the current text each
        /// time with true as the second argument, unlike the false passed while typing.
        /// </summary>
        void NumericFieldFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            _ViewModel.SaveNumeric(Answer.Text, true);
        }
        /// <summary>
        /// Does nothing unless remarks are enabled; otherwise it notifies the host and then stores
        /// the remark text in the view model.
        /// </summary>
        void Remark_AfterTextChanged(object sender, EventArgs e)
        {
            try
            {

                if (_ViewModel.IsRemarksEnabled)
                {
                    ItemSelected?.Invoke(BottomItem.ItemTextChanged);
                    _ViewModel.SaveRemarks(Answer2.Text);
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Saves only a real change: text equal to the stored value is skipped, and so is an empty
        /// field when the stored value is null. ItemSelected must be set, because it is invoked
        /// before the save and an exception there skips the save.
        /// </summary>
        void Answer_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                switch (_ViewModel.Type)
                {
                    case QuestionType.Text:
                        if(Answer.Text.ToString() != _ViewModel.AnswerText)
                        {
                            if (_ViewModel.AnswerText != null || !string.IsNullOrEmpty(Answer.Text.ToString()))
                            {
                                ItemSelected.Invoke(BottomItem.ItemTextChanged);
                                _ViewModel.SaveText(Answer.Text);
                            }
                        }
                        break;
                    case QuestionType.Numeric:
                        if (Answer.Text.ToString() != _ViewModel.NumericText)
                        {
                            if (_ViewModel.NumericText != null || !string.IsNullOrEmpty(Answer.Text.ToString()))
                            {
                                ItemSelected.Invoke(BottomItem.ItemTextChanged);
                                _ViewModel.SaveNumeric(Answer.Text, false);
                                // After a numeric save, both the default action and the default
                                // finding are queried, and each non-null one is reported, so one
                                // change can raise two ValueChange calls.
                                var action = _ViewModel.GetSelectedDefaultAction();
                                if (action != null)
                                {
                                    ValueChange.Invoke(action, _ViewModel.QuestionId, ActionFindingType.Action);
                                }
                                var finding = _ViewModel.GetSelectedDefaultFinding();
                                if (finding != null)
                                {
                                    ValueChange.Invoke(finding, _ViewModel.QuestionId, ActionFindingType.Finding);
                                }
                            }
                        }
                        break;
                    case QuestionType.DropDown:
                    case QuestionType.MultiText:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Unlike Answer_TextChanged, this saves without comparing to the stored value, and for
        /// numeric answers a found default action ends the case before any finding is looked up.
        /// </summary>
        void Answer_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            try
            {
                switch (_ViewModel.Type)
                {
                    case QuestionType.Text:
                        ItemSelected.Invoke(BottomItem.ItemTextChanged);
                        _ViewModel.SaveText(Answer.Text);
                        break;
                    case QuestionType.Numeric:
                        ItemSelected.Invoke(BottomItem.ItemTextChanged);
                        _ViewModel.SaveNumeric(Answer.Text, false);
                        var action = _ViewModel.GetSelectedDefaultAction();
                        if (action != null)
                        {
                            ValueChange.Invoke(action, _ViewModel.QuestionId, ActionFindingType.Action);
                            break;
                        }
                        var finding = _ViewModel.GetSelectedDefaultFinding();
                        if (finding != null)
                        {
                            ValueChange.Invoke(finding, _ViewModel.QuestionId, ActionFindingType.Finding);
                        }
                        break;
                    case QuestionType.DropDown:
                    case QuestionType.MultiText:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Asks the host for remark input; SetRemark attaches it to the remark icon.
        /// </summary>
        void Icon_Click(object sender, EventArgs e)
        {
            ItemSelected.Invoke(BottomItem.STTremarks);
        }

        /// <summary>
        /// Sets up the remark field. The icon is clickable only when the row is neither view-only
        /// nor made not applicable: with view-only set and the flag clear, it is made clickable
        /// again and then disabled by DisableTextView.
        /// </summary>
        public void SetRemark(bool ViewOnly)
        {
            try
            {
                ShowMultiOptionView.Visibility = ViewStates.Gone;
                ConfigureNotApplicable();
                // Hint, stored remark, title and icon image are set only when remarks are enabled;
                // otherwise the field keeps whatever it showed before.
                if (_ViewModel.IsRemarksEnabled)
                {
                    Answer2.Hint = DisplayStrings.Common.TypeHere.Localised();
                    Answer2.InputType = InputTypes.TextFlagMultiLine;
                    Answer2.Text = _ViewModel.RemarksFieldText;
                    HeaderText2.Text = _ViewModel.RemarksTitle;
                    Icon2.SetImageResource(Resource.Drawable.multi_clear);
                }
                // Subscribed after the stored remark is assigned above, so that assignment is not
                // reported through this subscription.
                Answer2.TextChanged += Remark_AfterTextChanged;
                Answer2.ContentDescription = $"txt{HeaderText.Text}TextContent";
                Icon2.Click += Icon_Click;
                Icon2.Clickable = !ViewOnly;
                Answer2.Focusable = !_ViewModel.IsQuestionMadeNotApplicable;
                Answer2.Clickable = !_ViewModel.IsQuestionMadeNotApplicable;
                Answer2.LongClickable = !_ViewModel.IsQuestionMadeNotApplicable;
                Icon2.Clickable = !_ViewModel.IsQuestionMadeNotApplicable;
                // The whole row is set to 0.5 alpha; Android multiplies view alpha down the
                // hierarchy, so views already dimmed to 0.4 appear at about 0.2.
                if (_ViewModel.IsQuestionMadeNotApplicable)
                {
                    ItemView.Alpha = 0.5f;
                }
                else
                {
                    ItemView.Alpha = 1;
                }
                Icon2.ContentDescription = $"btn{HeaderText.Text}TextContent";
                if (ViewOnly)
                {
                    DisableTextView(Answer2, Icon2);
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Also clears FocusableInTouchMode, so a touch can neither focus the field nor open the
        /// keyboard, and the paired icon stops taking taps.
        /// </summary>
        void DisableTextView(EditText textView, ImageButton imageButton)
        {
            textView.Clickable = false;
            textView.FocusableInTouchMode = false;
            textView.Focusable = false;
            textView.LongClickable = false;
            imageButton.Clickable = false;
        }

    }
}
