/*
 * Adds one IncidentDetailsModel to the response fields inherited from ResponseModel.
 */
namespace AlteRix
{
    public class IncidentResponseModel : ResponseModel
    {
        #region Property

        public IncidentDetailsModel IncidentDetails { get; set; }

        #endregion
    }
}
