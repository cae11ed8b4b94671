namespace AlteRix
{
    public enum QuestionType
    {
        DropDown,
        RadioButton,
        Text,
        TickBox,
        Numeric
    }
}
