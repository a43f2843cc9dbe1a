using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pools of the hungry cat's clips, one a phase of its feeding (a phase a fish).
/// </summary>
public class HungryCatContent
{
    public HungryCatContent(int phaseCount)
    {
        GameObject prefab = Resources.Load<GameObject>("SpecialTiles/specialTiles");
        for (int i = 0; i <= phaseCount; i++)
        {
            this.phases.Add(new MovieClipPoolHelper(prefab, "hungry_cat_" + i));
        }
    }

    public List<MovieClipPoolHelper> phases = new List<MovieClipPoolHelper>();

    public void Clear()
    {
        foreach (MovieClipPoolHelper phase in this.phases)
        {
            phase.Clear();
        }
    }
}
