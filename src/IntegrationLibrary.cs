using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class IntegrationLibrary : BaseLibrary
{
    [SerializeField]
    public List<IntegrationLibItem> items = new List<IntegrationLibItem>();

    /// <summary>
    /// The book integration whose rewards the advertising popup previews.
    /// </summary>
    public static int BELVEMEX_ID = 2;

    public static IntegrationLibrary instance { get; private set; }

    public override void Init()
    {
        Init<IntegrationLibItem>(items);
        instance = this;
    }

    public IntegrationLibItem GetItem(int id)
    {
        return (IntegrationLibItem)GetBaseItem(id);
    }

    public IntegrationLibItem GetIntegrationByZone(int zoneId)
    {
        foreach (IntegrationLibItem integration in items) {
            if (integration.zoneId == zoneId) {
                return integration;
            }
        }
        return null;
    }

    public IntegrationLibItem GetIntegrationByTextId(string id) {
        if (string.IsNullOrEmpty(id)) {
            return null;
        }
        
        foreach (IntegrationLibItem integration in items)
        {
            if (integration.integrationId == id)
            {
                return integration;
            }
        }
        return null;
    }

    public List<IntegrationLibItem> GetCurrentLiveIntegrations(string type)
    {
        List<IntegrationLibItem> result = new List<IntegrationLibItem>();

        foreach (IntegrationLibItem integration in items)
        {
            TimeSpan dateStart = TimeSpan.FromSeconds(integration.dateStart);
            TimeSpan dateFinish = TimeSpan.FromSeconds(integration.dateFinish);

            TimeSpan curenetTime = DateTime.UtcNow - new DateTime(1970, 1, 1);

            if (integration.type == type && curenetTime >= dateStart && curenetTime <= dateFinish) {

                if (integration.integrationId != PFEvents.GALVEZA_INTEGRATION) {
                    result.Add(integration);
                }
                else if(SettingsManager.IsSynchronized())
                {
                    int age = UserData.instance.age;
                    string country = UserData.instance.country;
                    Debug.Log("for integ age = " + age + " country = " + country);

                    if (age > 18)
                    {
                        if (country == "Россия" || country == "RU" || country == "Russia")
                        {
                            result.Add(integration);
                        }
                    }
                }
            }
        }
        return result;
    }

    public List<int> GetZoneLevels(int zoneId) {
        return ZoneLibrary.instance.GetItem(zoneId).levels;
    }

    public IntegrationLibItem GetIntegrationByLevel(int levelId)
    {
        int zoneId = ZoneLibrary.instance.GetByLevel(levelId).id;
        foreach (IntegrationLibItem integration in items)
        {
            if (integration.zoneId == zoneId)
            {
                return integration;
            }
        }
        return null;
    }
}
