/// <summary>
/// The special offer's state: shown, hidden after the player bought it, or hidden after it was
/// left unbought. SaleManager cycles through them.
/// </summary>
public enum SpecialOfferState
{
    show,
    hideAfterAccept,
    hideAfterCancel
}
