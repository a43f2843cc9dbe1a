// Stands in for the TrialPay offer-wall plugin (TrialpayIntegration, ITrialpayIntegration): records the calls;
// no offer wall opens, so the game is never called back.
using UnityEngine;

public interface ITrialpayIntegration
{
    void registerUnitySendMessage(string objectName, string methodName);
    void openOfferwall(string vic, string sid);
}

public class TrialpayIntegration : ITrialpayIntegration
{
    static readonly TrialpayIntegration instance = new TrialpayIntegration();
    TrialpayIntegration() { }
    public static ITrialpayIntegration getInstance() => instance;
    public void registerUnitySendMessage(string objectName, string methodName) =>
        Debug.Log("[trialpay] callback " + objectName + "." + methodName + " registered");
    public void openOfferwall(string vic, string sid) => Debug.Log("[trialpay] offer wall " + vic + " for " + sid + ": not available");
}
