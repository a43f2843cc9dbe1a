/// <summary>
/// How a store purchase ended, as IAPManager reports it through OnPurchaseProcessed.
/// </summary>
public enum PurchaseResult
{
    success,
    cancel,
    failure
}
