using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class Conditional
    {
        readonly List<AuditElement> AuditQuestions;
        readonly List<Pair<int, bool>> AuditQuestionsFlaglist;

        public Conditional(List<AuditElement> questions)
        {
            AuditQuestions = questions;
            AuditQuestionsFlaglist = new List<Pair<int, bool>>();
            ///<summary>
            ///For Loop to implement all the elements iin the question list
            ///</summary>

            int skipStart = 0;
            foreach (var question in questions)
            {
                ///When the skip is not 0, the other questions are not displayed on the UI
                ///the answer for the question is set as NOT APPLICABLE
                if (skipStart != 0)
                {
                    if (skipStart == question.InternalId)
                    {
                        skipStart = 0;
                    }
                    AuditQuestionsFlaglist.Add(new Pair<int, bool>((int)question.InternalId, skipStart != 0 ? true : false));
                }
                ///When start is equal to 0 then the 'IsOptionSelectedHasNextQuestionId' flag is checked within
                ///the question element
                else
                {
                    var hasNextQuestion = IsOptionSelectedHasNextQuestionId(question);
                    if (hasNextQuestion.Item1)
                    {
                        skipStart = hasNextQuestion.Item2;
                    }
                    AuditQuestionsFlaglist.Add(new Pair<int, bool>((int)question.InternalId, false));
                }
            }
        }

        ///<summary>
        ///If the user has selected any option, this method is implemented,
        ///The skip is handled with this method
        ///</summary>

        public void OptionSelected(AuditElement selquestion)
        {
            int indexOfCurrentQuestion = AuditQuestions.IndexOf(selquestion);
            int skipStart = 0;
            foreach (var question in AuditQuestions)
            {
                int i = AuditQuestions.IndexOf(question);
                if (i < indexOfCurrentQuestion)
                {
                    continue;
                }

                if (skipStart != 0)
                {
                    if (skipStart == question.InternalId)
                    {
                        skipStart = 0;
                    }
                    bool isValue = skipStart != 0 ? true : false;
                    if (isValue)
                    {
                        if(question.Answer == null)
                        {
                            RealmManager.Update(() => question.Answer = new AuditAnswer());
                        }
                        RealmManager.Update(() => question.Answer.Value = null);
                        RealmManager.Update(() => question.Answer.NotApplicable = true);
                    }
                    else if (AuditQuestionsFlaglist[i].Item2)
                    {
                        if (question.Answer == null)
                        {
                            RealmManager.Update(() => question.Answer = new AuditAnswer());
                        }
                        RealmManager.Update(() => question.Answer.NotApplicable = false);
                    }
                    AuditQuestionsFlaglist[i].Item2 = isValue;
                }
                else
                {
                    var hasNextQuestion = IsOptionSelectedHasNextQuestionId(question);
                    if (hasNextQuestion.Item1)
                    {
                        skipStart = hasNextQuestion.Item2;
                    }
                    if (AuditQuestionsFlaglist[i].Item2)
                    {
                        if (question.Answer == null)
                        {
                            RealmManager.Update(() => question.Answer = new AuditAnswer());
                        }
                        RealmManager.Update(() => question.Answer.NotApplicable = false);
                    }
                    AuditQuestionsFlaglist[i].Item2 = false;
                }
            }
        }

        ///<summary>
        /// Only when the questions is disabled,it will be checked 
        /// The question answered as not applicable if it is the flag
        /// is marked as TRUE
        ///</summary>

        public bool ShouldDisableQuestion(AuditElement question)
        {
            bool? stopItem = AuditQuestionsFlaglist.FirstOrDefault(x => x.Item1 == question.InternalId)?.Item2;
            return stopItem.Value;
        }

        /// <summary>
        ///For the data type of INT (integer) in the database,this method works 
        /// realm database values are added and the question ID is returned 
        /// based on the 'next question id' value, if the value does not exits then 
        /// the calue of the question ID is returned as 0
        /// </summary>

        private Pair<bool, int> IsNumericHasNextQuestionId(AuditElement question)
        {
            int prev_value = -1;
            foreach (AuditQuestionOptions option in question.QuestionOptions)
            {
                int next_question_id = (option?.NextQuestionInternalId ?? 0);
                if (option.Text.Equals(">") && next_question_id > 0)
                {
                    return new Pair<bool, int>(true, next_question_id);
                }
                int val = 0;
                Int32.TryParse(option.Text, out val);
                if (val != 0)
                {
                    if (question.Answer.Value.ValueInt > prev_value && question.Answer.Value.ValueInt <= val)
                    {
                        if (option.NextQuestionInternalId != null)
                        {
                            return new Pair<bool, int>(true, next_question_id);
                        }
                        return new Pair<bool, int>(false, 0);
                    }
                    else
                    {
                        prev_value = val;
                    }
                }
            }
            return new Pair<bool, int>(false, 0);
        }

        private Pair<bool, int> IsListHasNextQuestionId(AuditElement question)
        {
            int returnQuestionId = 0, index = 0;
            var q = question.QuestionOptions.ToList().FindAll(x => question.Answer.Value.ValueList.ToList().Find(y => y.Id == x.InternalId) != null);
            foreach (var value in question.Answer.Value.ValueList)
            {
                foreach (var opt in q)
                {
                    ///Fetches the value of the next question ID in case if the answer is provided
                    if (value.Id == opt.InternalId && opt.NextQuestionInternalId != null)
                    {
                        if (returnQuestionId == 0)
                        {
                            returnQuestionId = (int)opt.NextQuestionInternalId;
                            index = AuditQuestions.FindIndex(element => element.InternalId == opt.NextQuestionInternalId);
                        }
                        else
                        {
                            int i = AuditQuestions.FindIndex(element => element.InternalId == opt.NextQuestionInternalId);
                            if (i < index)
                            {
                                returnQuestionId = (int)opt.NextQuestionInternalId;
                                index = i;
                            }
                        }
                    }
                }
            }

            var t = q.Find(x => x.NextQuestionInternalId == null);
            return (returnQuestionId != 0 && t == null) ? new Pair<bool, int>(true, returnQuestionId) : new Pair<bool, int>(false, 0);
        }

        /// <summary>
        /// This method handles the data type of DICT, LIST and STATUSINFO types in the database
        /// and it handles the return of the NEXT QUESTION ID
        /// In case there is no next question id, the value of 0 is returned
        /// </summary>

        private Pair<bool, int> IsOptionSelectedHasNextQuestionId(AuditElement question)
        {
            if (!AuditDatafieldValues.IsNotNullOrEmpty(question?.Answer?.Value))
            {
                return new Pair<bool, int>(false, 0);
            }
            if (question.Answer.Value.FieldTypeEnum == DataFieldTypeEnum.eFTInt)
            {
                return IsNumericHasNextQuestionId(question);
            }
            else if (question.Answer.Value.FieldTypeEnum == DataFieldTypeEnum.eFTList)
            {
                return IsListHasNextQuestionId(question);
            }
            foreach (var option in question.QuestionOptions)
            {
                if (option.InternalId == AnswerId(question.Answer) && option.NextQuestionInternalId != null && option.NextQuestionInternalId != -1)
                {
                    return new Pair<bool, int>(true, (int)option.NextQuestionInternalId);
                }
            }
            return new Pair<bool, int>(false, 0);
        }

        ///<summary>
        ///Based on the type of the question being answered,
        ///the AUDITANSWER value is returned
        ///SORT TYPE - "eFTDict"
        ///SEQUENTIAL TYPE - "eFTSTatusInfo"
        ///</summary>

        private int AnswerId(AuditAnswer answer)
        {
            switch (answer.Value.FieldTypeEnum)
            {
                case DataFieldTypeEnum.eFTDict:
                    return (int)answer.Value.ValueDict.Id;
                case DataFieldTypeEnum.eFTSTatusInfo:
                    return (int)answer.Value.ValueStatusInfo.Id;
            }
            return 0;
        }

        ///<summary>
        ///Returns the first NEXT QUESTION ID defined in the options of the question,
        ///or 0 if there is none
        ///</summary>

        private int PossibleNextQuestionId(AuditElement question)
        {
            foreach (var option in question.QuestionOptions)
            {
                if (option.NextQuestionInternalId != null)
                {
                    return (int)option.NextQuestionInternalId;
                }
            }
            return 0;
        }
    }
}
