/*
 * Computes a completion fraction for progress display, taken either directly from a status-derived
 * percentage or from answered versus total question counts.
 */
namespace AlteRix
{
    public class ProgressCalculator
    {
        public int TotalQuestions = 0;
        public int AnsweredQuestion = 0;

        public float progressPercentage = 0;
        public bool progressFromStatus = false;

        //Helping Operations
        public float CompletionFraction
        {
            // With progressFromStatus set, progressPercentage is returned unchanged. With no
            // questions and none answered the result is 1. Otherwise, 3 answered of 4 gives 0.75.
            get {
                if (progressFromStatus)
                {
                    return progressPercentage;
                }
                else if (TotalQuestions == 0 && AnsweredQuestion == 0)
                {
                    return 1f;
                }
                else return (float)AnsweredQuestion / (float)TotalQuestions; }
        }
    }
}
