using System;
using UnityEngine;

/// <summary>
/// The money a rewarded ad gives.
/// </summary>
[Serializable]
public class AdvReward
{
    [SerializeField]
    public int currency2;
}
