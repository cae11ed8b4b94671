/*
 * Adds a list of language string entries to the base response.
 */
using System.Collections.Generic;

namespace AlteRix.Models
{
    public class LanguageStringsResponseModel : ResponseModel
    {
        public List<LanguageStringDetailsModel> LanguageStrings { get; set; }
    }
}
