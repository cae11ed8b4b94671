namespace AlteRix {
    public enum DetailsType {
        ViewOnly,
        Editable
    }
}
