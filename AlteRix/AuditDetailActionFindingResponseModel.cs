namespace AlteRix
{
	public class AuditDetailActionFindingResponseModel : ResponseModel
	{
		public AuditDetailActionFinding ActionModel { get; set; }
		public AuditDetailActionFinding FindingModel { get; set; }

		/// <summary>
		/// Gets the detail model gets whichever has data
		/// </summary>
		/// <returns>The detail model.</returns>
		public AuditDetailActionFinding GetDetailModel()
		{

			// ActionModel wins when both are set; null comes back when neither is.
			if (ActionModel != null)
			{
				return ActionModel;
			}
			else
			{
				return FindingModel;
			}
		}
	}
}
