using UnityEngine;

/// <summary>
/// Where the map camera stood when the player left the map, and in which screen orientation, so the map can open
/// there again.
/// </summary>
public class MapLastPosition
{
    public Vector3 mapPosition;
    public ScreenOrientation mapOrientation;

    public MapLastPosition(Vector3 mapPosition, ScreenOrientation mapOrientation)
    {
        this.mapPosition = mapPosition;
        this.mapOrientation = mapOrientation;
    }
}
