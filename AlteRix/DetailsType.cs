/*
 * Two form modes; Audit aliases Editable (1) and Preview aliases ViewOnly (0).
 */
namespace AlteRix {
    public enum DetailsType {
        ViewOnly,
        Editable,
        Audit = Editable,
        Preview = ViewOnly
    }
}
