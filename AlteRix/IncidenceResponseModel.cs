/*
 * Adds a list of incidence detail entries to the fields inherited from ResponseModel.
 */
using System.Collections.Generic;
using AlteRix.Models;

namespace AlteRix
{
    public class IncidenceResponseModel : ResponseModel
    {
        public List<IncidenceDetailsModel> EventTypes { get; set; }
    }
}
