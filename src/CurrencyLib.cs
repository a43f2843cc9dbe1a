/// <summary>
/// Currency ids in CurrencyLibrary.
/// </summary>
public static class CurrencyLib
{
    public const int Crystal = 2;
}
