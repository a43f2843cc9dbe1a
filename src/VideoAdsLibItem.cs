using System;
using UnityEngine;

/// <summary>
/// The reward for watching a video ad.
/// </summary>
[Serializable]
public class VideoAdsLibItem : BaseLibItem
{
    [SerializeField]
    public Drops drops;
}
