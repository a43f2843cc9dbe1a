/*
 * Sends Facebook app events for app activation, credit spending and tutorial completion through
 * the Facebook SDK, and echoes each one to the Unity log. Every public method first calls
 * IsLogAvailable and returns silently when it fails. Events raised before Facebook is initialized,
 * or while another platform is current, are therefore dropped rather than queued.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public static class FacebookEventManager
{
    public static void ActivateApp()
    {
        if (!IsLogAvailable())
        {
            return;
        }
        FB.ActivateApp();
        Debug.Log(string.Format("FB event: Activate App"));
    }

    public static void LogMoneySpent(LogTable.TransactionType itemType, int itemId, float amount)
    {
        if (!IsLogAvailable())
        {
            return;
        }
        var parameters = new Dictionary<string, object>();
        parameters[AppEventParameterName.ContentType] = itemType;
        parameters[AppEventParameterName.ContentID] = itemId;
        // amount goes in as the event's value to sum; the item type and id travel only as
        // parameters.
        FB.LogAppEvent(AppEventName.SpentCredits, amount, parameters);
        Debug.Log(string.Format("FB event: Spent Credits: type = {0}, id = {1}", itemType, itemId));
    }

    public static void LogTutorialCompleted(bool isSuccess, int levelId)
    {
        if (!IsLogAvailable())
        {
            return;
        }
        var parameters = new Dictionary<string, object>();
        // Success is sent as the bool's string form ("True" or "False"), while the level id stays
        // an int.
        parameters[AppEventParameterName.Success] = isSuccess.ToString();
        parameters[AppEventParameterName.ContentID] = levelId;
        FB.LogAppEvent(AppEventName.CompletedTutorial, null, parameters);
        Debug.Log(string.Format("FB event: Completed Tutorial: is successful = {0}, level id = {1}", isSuccess, levelId));
    }

    private static bool IsLogAvailable()
    {
        if (!PlatformFB.isInit)
        {
            return false;
        }

        // Initialization alone is not enough: an initialized Facebook SDK is still skipped when
        // the current platform is a different one.
        if (PlatformCurrent.GetName() != PlatformFB.name)
        {
            return false;
        }

        return true;
    }
}
