/*
 * Node kinds numbered 0 to 5; CauseCategory aliases Causes (3), and Control is pinned to 6.
 */
namespace AlteRix
{
    //Enums used for types 
    public enum NodeType {
        OrganisationType,
        LocationType,
        Categories,
        Causes,
        PersonType,
        ProcessType,
        CauseCategory = Causes,
        Control = 6
    }
}
