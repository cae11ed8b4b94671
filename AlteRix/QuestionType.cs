/*
 * Question kinds 0 to 6: Boolean aliases DropDown, three names alias TickBox, MultiText is 5 and
 * Image is 6.
 */
namespace AlteRix
{
    public enum QuestionType
    {
        DropDown,
        RadioButton,
        Text,
        TickBox,
        Numeric,
        Radio = RadioButton,
        MultipleChoice = TickBox,
        MultiChoice = TickBox,
        SelectMultiple = TickBox,
        Boolean = DropDown,
        MultiText = 5,
        Image = 6
    }
}
