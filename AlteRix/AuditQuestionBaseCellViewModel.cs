/*
 * Wraps one audit question element for display and editing in a list cell, deriving its question
 * type, answer texts and flags from the element and its saved answer. Each save method makes sure
 * the question has an answer object and writes the new value through RealmManager.Update. It then
 * stamps the audit's mobile update time, and for choice-type questions asks Delegate to re-check
 * conditional follow-up questions. Tick box and radio questions get a selectable child view model
 * whose cells call back into IsSelectionSaved and the selection save methods. Media taps from the
 * media child view model are forwarded through NavigateToImageViewerController. Default findings
 * and actions are looked up from the answered option, with numeric answers first mapped to an
 * option by range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace AlteRix
{
    /// <summary>
    /// Implements the callback interface that AuditQuestionSelectableViewModel uses to read and
    /// save option selections.
    /// </summary>
    public class AuditQuestionBaseCellViewModel : IAuditQuestionSelectableViewModel
    {
        /// <summary>
        /// Backing element for every derived property; all save methods write into its Answer
        /// through RealmManager.Update.
        /// </summary>
        public readonly AuditElement Question;

        public AuditQuestionSelectableViewModel SelectableViewModel;
        public AuditQuestionMediaViewModel MediaViewModel;
        /// <summary>
        /// Receives CheckForConditionalOption after drop-down, radio and tick box saves, and after
        /// numeric saves when requested, so it must be assigned before those calls.
        /// </summary>
        public IAuditQuestionBaseCellViewModel Delegate;
        public int FindingsCount;
        public int ActionCount ;
        public int  AttachmentCount;
        public int MediaCount ;
        /// <summary>
        /// Candidate default findings, matched by question id and option id in GetDefaultFinding;
        /// while null, every lookup returns null.
        /// </summary>
        public List<AuditDefaultFinding> DefaulFindings;
        /// <summary>
        /// Candidate default actions, matched the same way in GetDefaultAction.
        /// </summary>
        public List<AuditDefaultFinding> DefaulActions;
        /// <summary>
        /// Key used to locate the audit detail record whose mobile update time each save stamps.
        /// </summary>
        public string RecordId;
        public bool ShouldDisableQuestion;
        public delegate void GoToImageViewerController (ImageViewerViewModel imageViewerViewModel, int index);
        /// <summary>
        /// Invoked when a media item is tapped; the forwarding handler calls it directly, so it
        /// must be assigned before any tap.
        /// </summary>
        public GoToImageViewerController NavigateToImageViewerController;
        public QuestionType Type
        {
            get
            {
                // Any string other than the four listed, including null, is treated as Numeric.
                switch (Question.QuestionType)
                {
                    case "DropDown": return QuestionType.DropDown;
                    case "RadioButton": return QuestionType.RadioButton;
                    case "Text": return QuestionType.Text;
                    case "TickBox": return QuestionType.TickBox;
                    default: return QuestionType.Numeric;
                }
            }
        }

        public string QuestionTitle { get => Question.DisplayTitle; }

        /// <summary>
        /// A missing internal id becomes 0, which is also the question id the default lookups
        /// compare against.
        /// </summary>
        public int QuestionId { get => Question.InternalId ?? default(int); }
        public string RemarksFieldText { get => Question.Answer?.Remarks; }
        /// <summary>
        /// Returns a new list on every read, so changes made to the returned list are not kept.
        /// </summary>
        public List<AuditQuestionOptions> QuestionOptions { get => Question.QuestionOptions.ToList(); }
        public int ProgressMaxvalue { get => 10; }

        public bool ShouldShowConditionalView
        {
            // True when at least one option names a next question; false when the question or its
            // options are null.
            get => Question?.QuestionOptions?.ToList().Find(x => x.NextQuestionInternalId != null) != null;
        }

        public bool IsQuestionAnswered
        {
            // Counts as answered when a non-empty value is stored, or when the question is marked
            // not applicable; after SaveText with empty text the value is null, so this becomes
            // false.
            get =>
            Question.Answer?.Value != null && AuditDatafieldValues.IsNotNullOrEmpty(Question.Answer?.Value) ||
                Question.Answer?.NotApplicable == true;
        }

        public bool ShouldEnableInfoButton
        {
            get => Question.GuidanceEnabled || Question.NotesEnabled;
        }

        public string RemarksTitle
        {
            get
            {
                // Falls back to the localised generic remark label when the question has no
                // remarks title of its own.
                if (!string.IsNullOrEmpty(Question.RemarksTitle))
                {
                    return Question.RemarksTitle;
                }
                else
                {
                    return DisplayStrings.Audit.Remark.Localised();
                }
            }
        }

        public string DropDownText
        {
            get
            {
                // Only a dictionary-typed value on a drop-down question yields text; any other
                // value type or question type gives null.
                if (Question.Answer?.Value != null && Question.Answer?.Value.FieldTypeEnum == DataFieldTypeEnum.eFTDict && Question.Answer?.Value.ValueDict != null && Type == QuestionType.DropDown)
                {
                    return Question.Answer?.Value.ValueDict.DisplayName;
                }
                else
                {
                    return null;
                }
            }
            private set{}
        }
        public string NumericText
        {
            get
            {
                // Numeric answers are stored as ints, so the text is the int rendered back, e.g. a
                // stored 42 gives "42".
                if (Question.Answer?.Value != null && Question.Answer?.Value.FieldTypeEnum == DataFieldTypeEnum.eFTInt && Type == QuestionType.Numeric)
                {
                    return Question.Answer?.Value.ValueInt.ToString();
                }
                else
                {
                    return null;
                }
            } private set{}
        }

        public int MaxLength { 
            get {
                // Zero when there is no question or no length value.
                return  Question?.MaxLenght ?? 0;
            }
        }
        public bool IsMaxLenghtEnabled{
            get{
                return  Question.MaxCharacterEnabled;
            }
        }

        public string AnswerText
        {
            get
            {
                // Text is shown only for a string-typed value on a Text question.
                if (Question.Answer?.Value != null && Question.Answer?.Value.FieldTypeEnum == DataFieldTypeEnum.eFTString && Type == QuestionType.Text)
                {
                    return Question.Answer?.Value.ValueStr;
                }
                else
                {
                    return null;
                }
            }
            private set { }
        }

        public bool IsRemarksEnabled { get => Question.RemarksEnabled; }

        public bool IsQuestionNotApplicable { get => Question.NotApplicableEnabled; }

        /// <summary>
        /// Reads the saved not-applicable flag, false when no answer exists yet.
        /// </summary>
        public bool IsQuestionMadeNotApplicable { get => Question.Answer?.NotApplicable ?? false; 
            private set {
            }
        }

        public AuditQuestionBaseCellViewModel(AuditElement question, List<AuditDetailAttachments> MediaAttachments)
        {
            // Question must be set first, because Type and the selection check below both read it.
            Question = question;

            if (Type == QuestionType.TickBox || Type == QuestionType.RadioButton)
            {
                // Delegate is set in the initializer because UpdateForCellSelection throws without
                // it; that call then asks IsSelectionSaved about each option to mark the saved
                // choices.
                SelectableViewModel = new AuditQuestionSelectableViewModel(QuestionOptions, Type) { Delegate = this };
                SelectableViewModel.UpdateForCellSelection();
            }
            if (Type == QuestionType.DropDown)
            {
                // Picks the text of the first option flagged as default, or null when none is
                // flagged.
                DropDownText = question.QuestionOptions.Select(item => { if (item.IsDefault) { return item.Text; } else { return null; } }).OfType<string>().DefaultIfEmpty().First();
            }
            MediaViewModel = new AuditQuestionMediaViewModel(MediaAttachments);
            // Media taps come back through this handler and are passed on to this view model's own
            // navigation delegate.
            MediaViewModel.NavigateToImageViewerController += MediaViewModel_NavigateToImageViewerController;

        }

        private void MediaViewModel_NavigateToImageViewerController(ImageViewerViewModel imageViewerViewModel, int index)
        {
            NavigateToImageViewerController(imageViewerViewModel, index);
        }


        /// <summary>
        /// Returns the first default finding for this question and the given option id, or null
        /// when the list is unset or nothing matches.
        /// </summary>
        public AuditDefaultFinding GetDefaultFinding(int QuestionOptionInternalId)
        {
            if (DefaulFindings != null && DefaulFindings.Any(item => item.QuestionId == QuestionId && item.QuestionOptionId == QuestionOptionInternalId))
            {
                return DefaulFindings.First(item => item.QuestionId == QuestionId && item.QuestionOptionId == QuestionOptionInternalId);
            }
            return null;
        }
        /// <summary>
        /// Same lookup as GetDefaultFinding, but over the default actions.
        /// </summary>
        public AuditDefaultFinding GetDefaultAction(int QuestionOptionInternalId)
        {
            if (DefaulActions != null && DefaulActions.Any(item => item.QuestionId == QuestionId && item.QuestionOptionId == QuestionOptionInternalId))
            {
                return DefaulActions.First(item => item.QuestionId == QuestionId && item.QuestionOptionId == QuestionOptionInternalId);
            }
            return null;
        }
        /// <summary>
        /// Derives an option id from the saved answer according to question type and looks up its
        /// default finding; Text questions, a missing answer value or an unset findings list yield
        /// null.
        /// </summary>
        public AuditDefaultFinding GetSelectedDefaultFinding()
        {
            AuditDefaultFinding audit = null;
            if (Question.Answer?.Value == null || DefaulFindings == null)
                return audit;
            else
            {
                switch (Type)
                {
                    case QuestionType.DropDown:
                            // Drop-down and radio answers store the chosen option as a dictionary
                            // value whose id is the option id; a null id becomes 0.
                            audit = GetDefaultFinding(Question.Answer?.Value.ValueDict.Id ?? default);
                        break;
                    case QuestionType.TickBox:
                        // Only the first ticked option is considered; for example, ticks [4, 9]
                        // look up option 4.
                        if (Question.Answer?.Value.ValueList.Count > 0)
                        {
                            audit = GetDefaultFinding(Question.Answer?.Value.ValueList[0].Id ?? default);
                        }
                        break;
                    case QuestionType.RadioButton:
                        audit = GetDefaultFinding(Question.Answer?.Value.ValueDict.Id ?? default);
                        break;
                    case QuestionType.Numeric:
                        // Numeric answers have no option id, so the value is first mapped to a
                        // range option; Item1 false means no option applies.
                        var numericResult = GetNumericDefaultFindingId(Question);
                        if (numericResult.Item1)
                        {
                            audit = GetDefaultFinding(numericResult.Item2);
                        }
                        break;
                }
                return audit;

            }

        }
        /// <summary>
        /// Mirrors GetSelectedDefaultFinding, choosing the option the same way but reading the
        /// default actions.
        /// </summary>
        public AuditDefaultFinding GetSelectedDefaultAction()
        {
            AuditDefaultFinding audit = null;
            if (Question.Answer?.Value == null || DefaulActions == null)
                return audit;
            else
            {
                switch (Type)
                {
                    case QuestionType.DropDown:
                        audit = GetDefaultAction(Question.Answer?.Value.ValueDict.Id ?? default);
                        break;
                    case QuestionType.TickBox:
                        if (Question.Answer?.Value.ValueList.Count > 0)
                        {
                            audit = GetDefaultAction(Question.Answer?.Value.ValueList[0].Id ?? default);
                        }
                        break;
                    case QuestionType.RadioButton:
                        audit = GetDefaultAction(Question.Answer?.Value.ValueDict.Id ?? default);
                        break;
                    case QuestionType.Numeric:
                        var numericResult = GetNumericDefaultFindingId(Question);
                        if (numericResult.Item1)
                        {
                            audit = GetDefaultAction(numericResult.Item2);
                        }
                        break;
                }
                return audit;
            }

        }

        /// <summary>
        /// Treats the options, in listed order, as ascending upper bounds: an integer option covers
        /// answers above the previous bound up to itself, and a "&gt;" option with a positive id
        /// catches anything that reaches it. With options "10", "20", "&gt;" and ids 1, 2, 3, an
        /// answer of 15 fails the first range, raises the bound to 10, then falls in (10, 20] and
        /// returns (true, 2). An answer of 25 returns (true, 3), and 0 returns (false, 0) at the
        /// first numeric option. The answer value must be non-null.
        /// </summary>
        public Pair<bool, int> GetNumericDefaultFindingId(AuditElement question)
        {
            int lastMaxNo = 0;
            foreach (var option in QuestionOptions)
            {
                var InternalId = option?.InternalId ?? default(int);
                // The ">" check runs before any range test, so that option wins as soon as it is
                // reached, whatever the value.
                if (option.Text.Equals(">") && InternalId > 0)
                {
                    return new Pair<bool, int>(true, InternalId);
                }
                var maxNo = 0;
                // Texts that do not parse, or that parse to 0, leave maxNo at 0, and the option is
                // skipped without moving the bound.
                int.TryParse(option.Text, out maxNo);
                if (maxNo != 0)
                {
                    if (question.Answer.Value.ValueInt > lastMaxNo && question.Answer.Value.ValueInt <= maxNo)
                    {
                        // A matching range option without an id ends the search with no result
                        // instead of trying later options.
                        if (option.InternalId.HasValue)
                        {
                            return new Pair<bool, int>(true, InternalId);
                        }

                        return new Pair<bool, int>(false, 0); ;
                    }
                    else
                    {
                        if (question.Answer.Value.ValueInt == 0)
                        {
                            return new Pair<bool, int>(false, 0);
                        }
                        else
                        {
                            // Remember this bound so the next option's range starts just above it.
                            lastMaxNo = maxNo;
                        }
                    }
                }
            }
            return new Pair<bool, int>(false, 0);
        }

        /// <summary>
        /// Loads the audit detail stored under this record's database tag and sets its mobile
        /// update time to now in UTC; any failure is ignored, so the calling save still completes.
        /// </summary>
        public void UpdateMobileUpdatedDateTime()
        {
            try
            {
                AuditDetailResponse DetailModel = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(RecordId));

                RealmManager.Update(()=>DetailModel.AuditModel.MobileUpdatedDateTime = DateTime.Now.ConvertLocalTimeToUTCD());
            }
            catch (Exception)
            {

            }

        }

        public void SaveRemarks(string text)
        {
            // An answer object must exist before its fields can be set, so each save method
            // creates one in a separate write first.
            if (Question.Answer == null)
            {
                RealmManager.Update(() => Question.Answer = new AuditAnswer());
            }
            RealmManager.Update(() => Question.Answer.Remarks = text);

            UpdateMobileUpdatedDateTime();
        }

        /// <summary>
        /// Does nothing unless the question allows not-applicable. Marking it not applicable clears
        /// the stored value, the remarks and the on-screen selection; unmarking leaves them
        /// cleared.
        /// </summary>
        public void SaveQuestionNotApplicable(bool flag)
        {
            if (!IsQuestionNotApplicable) { return; }

            IsQuestionMadeNotApplicable = flag;
            if (Question.Answer == null)
            {
                RealmManager.Update(() => Question.Answer = new AuditAnswer());
            }
            RealmManager.Update(() => Question.Answer.NotApplicable = flag);

            if (flag)
            {
                RealmManager.Update(() => Question.Answer.Value = null);
                RealmManager.Update(() => Question.Answer.Remarks = null);
                clearSelection();
            }
            UpdateMobileUpdatedDateTime();
        }

        /// <summary>
        /// Stores the choice as a dictionary value of option id and display text, which
        /// DropDownText and the default lookups read back, then lets Delegate re-evaluate
        /// conditional questions.
        /// </summary>
        public void SaveDropDownOption(int internalID, string text)
        {
            var Dict = new DataFieldDict() { Id = internalID, DisplayName = text };
            if (Question.Answer == null)
            {
                RealmManager.Update(() => Question.Answer = new AuditAnswer());
            }
            RealmManager.Update(() => Question.Answer.Value = new AuditDatafieldValues(Dict));

            UpdateMobileUpdatedDateTime();
            Delegate.CheckForConditionalOption(Question);
        }

        public void SaveText(string text)
        {
            if (Question.Answer == null)
            {
                RealmManager.Update(() => Question.Answer = new AuditAnswer());
            }
            RealmManager.Update(() =>
            {
                // Empty text clears the value instead of storing an empty string, so the question
                // reads as unanswered.
                if (string.IsNullOrEmpty(text))
                {
                    Question.Answer.Value = null;
                }
                else
                {
                    Question.Answer.Value = new AuditDatafieldValues(text);
                }
            }
            );
            UpdateMobileUpdatedDateTime();
        }

        /// <summary>
        /// Conditional questions are re-checked only when the caller passes checkConditionalOption
        /// as true.
        /// </summary>
        public void SaveNumeric(string text, bool checkConditionalOption = false)
        {
            if (Question.Answer == null)
            {
                RealmManager.Update(() => Question.Answer = new AuditAnswer());
            }
            RealmManager.Update(() =>
            {
                if (string.IsNullOrEmpty(text))
                {
                    Question.Answer.Value = null;
                }
                else
                {
                    // Text that is not an integer, e.g. "12a", writes nothing and leaves the
                    // previous value in place.
                    if (int.TryParse(text, out int intValue))
                    {
                        Question.Answer.Value = new AuditDatafieldValues(intValue);
                    }
                }
            }
            );
            UpdateMobileUpdatedDateTime();
            if (checkConditionalOption)
            {
                Delegate.CheckForConditionalOption(Question);
            }
        }

        /// <summary>
        /// Replaces any earlier radio choice with this option's id and text, then notifies
        /// Delegate.
        /// </summary>
        public void SaveRadioSelection(AuditQuestionOptions option)
        {
            var Dict = new DataFieldDict() { Id = option.InternalId, DisplayName = option.Text };
            if (Question.Answer == null)
            {
                RealmManager.Update(() => Question.Answer = new AuditAnswer());
            }
            if (Question?.Answer != null)
            {
                RealmManager.Update(() => Question.Answer.Value = new AuditDatafieldValues(Dict));
            }
            UpdateMobileUpdatedDateTime();
            Delegate.CheckForConditionalOption(Question);
        }

        /// <summary>
        /// Clears both the cell flags and the stored value, but only for questions that allow
        /// not-applicable; errors inside are ignored and the update time is stamped either way.
        /// </summary>
        public void clearSelection()
        {
            try
            {
                if (IsQuestionNotApplicable)
                {
                    SelectableViewModel.clearSelection();
                    if (Question.Answer == null)
                    {
                        RealmManager.Update(() => Question.Answer = new AuditAnswer());
                    }
                    RealmManager.Update(() => Question.Answer.Value = null);
                }
                
            }
            catch (Exception)
            {

            }
            UpdateMobileUpdatedDateTime();
        }

        /// <summary>
        /// Toggles one option in the ticked list: the saved list is rebuilt without it, and the
        /// option is appended only if it was not already there. Saved [1, 3] with option 3 gives
        /// [1]; with option 2 it gives [1, 3, 2]. The whole new list is then written as the value.
        /// </summary>
        public void SaveTickBoxSelection(AuditQuestionOptions option)
        {
            List<DataFieldListItem> items;
            var listItem = new DataFieldListItem() { Id = option.InternalId, DisplayName = option.Text };
            if (Question.Answer?.Value == null)
            {
                items = new List<DataFieldListItem>() { listItem };
            }
            else
            {
                bool shouldAddNewItem = true;
                // ToList runs the filter before shouldAddNewItem is tested, so the flag is already
                // final when it is read.
                items = Question.Answer?.Value.ValueList.Where(obj =>
                {
                      if (obj.Id == option.InternalId)
                    {
                        shouldAddNewItem = false;
                        return false;
                    }
                    return true;
                }).ToList();

                if (shouldAddNewItem)
                {
                    items.Add(listItem);
                }
            }

            if (Question.Answer == null)
            {
                RealmManager.Update(() => Question.Answer = new AuditAnswer());
            }
           

            RealmManager.Update(()=> Question.Answer.Value= new AuditDatafieldValues(items));
            UpdateMobileUpdatedDateTime();
            Delegate.CheckForConditionalOption(Question);
        }

        /// <summary>
        /// True when the option is among the ticked items and false when a saved value lacks it;
        /// with no answer, no value, or a read that throws, it returns true.
        /// </summary>
        public bool shouldShowDefaultRecords(AuditQuestionOptions option)
        {
            try
            {
                if (Question?.Answer != null && Question?.Answer.Value != null)
                {
                    var listItem = Question?.Answer.Value.ValueList.ToList().Find(x => x.Id == option.InternalId);
                    if (listItem != null)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception)
            {

            }
            return true;
        }
        /// <summary>
        /// Reports whether an option is the saved choice: radio compares the dictionary id, tick
        /// box scans the list, and other types give false. Each call also stamps the update time.
        /// </summary>
        public bool IsSelectionSaved(int QuestionOptionInternalId)
        {
            UpdateMobileUpdatedDateTime();
            if (Question.Answer?.Value == null)
            {
                return false;
            }

            else
            {
                bool ret = false;
                if (Type == QuestionType.RadioButton && Question.Answer?.Value.ValueDict != null)
                {
                    ret = Question.Answer?.Value.ValueDict.Id == QuestionOptionInternalId;
                }
                else if (Type == QuestionType.TickBox && Question.Answer?.Value.ValueList != null)
                {
                    foreach (var listItem in Question.Answer?.Value.ValueList)
                    {
                        if (listItem.Id == QuestionOptionInternalId)
                        {
                            ret = true;
                            break;
                        }
                    }
                }
                return ret;
            }
        }
    }
}
