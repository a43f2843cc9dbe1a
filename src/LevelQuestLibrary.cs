/*
 * Keeps level quest entries and serves them by id through a static instance set in Init. Each
 * entry lists its levels, needs, time and related ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelQuestLibrary : BaseLibrary 
{
    [SerializeField]
    public List<LevelQuestLibItem> items = new List<LevelQuestLibItem>();

    #region Properties

    public static LevelQuestLibrary instance { get; private set; }

    #endregion

    #region Methods (public)

    /// <summary>
    /// Registers the items with the base library before publishing instance, so instance stays null
    /// until Init runs.
    /// </summary>
    public override void Init()
    {
        Init<LevelQuestLibItem>(this.items);
        instance = this;
    } 

    public LevelQuestLibItem GetItem(int id) 
    {
        return (LevelQuestLibItem)GetBaseItem(id); 
    }
    #endregion
}

[Serializable]
public class LevelQuestLibItem : BaseLibItem
{
    [SerializeField]
    public List<int> levelList;

    [SerializeField]
    public Needs needs;

    [SerializeField]
    public int time;

    [SerializeField]
    public int viralityCounter;

    [SerializeField]
    public int viralityID;

    [SerializeField]
    public int pointID;

    [SerializeField]
    public int marketID;
}
