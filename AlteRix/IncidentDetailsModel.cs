/*
 * Carries nothing but an incident's integer Id and is wrapped by IncidentResponseModel.
 */
namespace AlteRix
{
    public class IncidentDetailsModel
    {
        #region Property

        public int Id { get; set; }

        #endregion
    }
}
