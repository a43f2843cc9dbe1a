using System;
using UnityEngine;

/// <summary>
/// One possible reward of a rewarded ad; the reward is picked by weight.
/// </summary>
[Serializable]
public class AdvDropListItem
{
    [SerializeField]
    public int weight;

    [SerializeField]
    public AdvReward drops;
}
