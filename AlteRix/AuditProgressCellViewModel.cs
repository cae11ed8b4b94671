/*
 * Holds display data for an audit's progress cell. It formats answered-question text and
 * percentage text from a ProgressCalculator that is read again on each access.
 */
using System;

namespace AlteRix
{
	public class AuditProgressCellViewModel
	{
		private ProgressCalculator ProgressCalc;

		//"{0} of {1} questions completed"
		public string OutOfText
		{
			// Produces text such as "<answered label> 3 <of label> 10", recomputed from the
			// calculator each time it is read.
			get => String.Format ("{0} {1} {2} {3}",
                                   DisplayStrings.Audit.QuestionsAnswered.Localised (),
				                   ProgressCalc.AnsweredQuestion,
                                   DisplayStrings.Common.Of.Localised(),
				                   ProgressCalc.TotalQuestions) ;
		}

		public string PercentageCompleteText
		{
			// The fraction is truncated, so 0.756 shows as 75 rather than 76.
			get => String.Format ("{0}% {1}",
                                   (int)(ProgressCalc.CompletionFraction * 100),
                                   DisplayStrings.Audit.Complete.Localised ());
		}

		public float Progress
		{
			get => ProgressCalc.CompletionFraction;
		}

        public readonly string ProgressText;
        public readonly string RecordTypeText;
        public readonly AuditStatus EStatus;
        public bool IsConfidentail;

        public AuditProgressCellViewModel(ProgressCalculator progressCalc, AuditStatus eStatus, string progressText, bool isConfidentail, string recordTypeText="")
		{
			ProgressCalc = progressCalc;
            EStatus = eStatus;
            ProgressText = progressText;
            RecordTypeText = recordTypeText;
            IsConfidentail = isConfidentail;
		}
	}
}
