using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// After a win the map's current-level label hops from the pillow of the level last opened from the map to the
/// pillow of the new current level; that level then counts as the last opened one.
/// </summary>
public class MapLeapfrog
{
    private readonly MapScene mapScene;

    public MapLeapfrog(MapScene mapScene)
    {
        this.mapScene = mapScene;
    }

    /// <summary>
    /// Throws the label (its Ballistics) to the current level's pillow. Without a pillow to start from the label is
    /// put there at once; without the current level's pillow on this map nothing happens.
    /// </summary>
    public void StartLeapfrog(Ballistics ballistics)
    {
        int fromDotID = UserData.instance.iLastLevelOpenedFromMap;
        int toDotID = UserData.instance.CurrentUnlockedLevel.dotID;

        int mapOrder = MapLibrary.instance.GetByZone(mapScene.currentZone.id).order;
        List<Pillow> pillows = mapScene.GetPillowsByMC(mapOrder);

        Pillow toPillow = FindUsualPillow(pillows, toDotID);
        if (toPillow == null)
        {
            return;
        }

        Pillow fromPillow = FindUsualPillow(pillows, fromDotID);
        if (fromPillow == null)
        {
            ballistics.transform.localPosition = toPillow.transform.localPosition;
            OnLanded(toDotID);
            return;
        }

        ballistics.transform.localPosition = fromPillow.transform.localPosition;
        ballistics.Throw(toPillow.transform.localPosition, () => OnLanded(toDotID));
    }

    private void OnLanded(int dotID)
    {
        UserData.instance.iLastLevelOpenedFromMap = dotID;
        UserData.instance.Save();
    }

    private Pillow FindUsualPillow(List<Pillow> pillows, int dotID)
    {
        return pillows.Find(p => p != null && p.level != null && p.level.isUsualType && p.level.dotID == dotID);
    }
}
