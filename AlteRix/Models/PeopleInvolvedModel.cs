/*
 * Holds a list of people from an organisation structure, each given only by full name.
 */
using System.Collections.Generic;

namespace AlteRix.Models
{
    public class PeopleInvolvedModel
    {
        public List<OutOrgStructureModel> OutOrgStructure { get; set; }
    }

    public class OutOrgStructureModel
    {
        public string FullName { get; set; }
    }

}
