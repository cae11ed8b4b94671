/*
 * Declares an empty class with no members or behaviour.
 */
namespace AlteRix
{
    public class InterfaceViewModel
    {
    }
}
