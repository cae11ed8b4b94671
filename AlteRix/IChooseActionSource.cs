/*
 * Reports which option index was picked from a choose-action list.
 */
namespace AlteRix
{
    public interface IChooseActionSource
    {
        void OptionSelected(int index);
    }
}
