using System;
using UnityEngine;

[Serializable]
public class IntegrationLibItem : BaseLibItem
{
    [SerializeField]
    public string integrationId;
    [SerializeField]
    public int stars;
    [SerializeField]
    public Drops drops;
    
    [SerializeField]
    public int zoneId;

    [SerializeField]
    public double dateStart;
    [SerializeField]
    public double dateFinish;

    [SerializeField]
    public string type;

    [SerializeField]
    public string text;
}
