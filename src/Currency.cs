/// <summary>
/// Currency ids in CurrencyLibrary.
/// </summary>
public static class Currency
{
    /// <summary>
    /// The soft money (bows).
    /// </summary>
    public const int Money = 2;
}
