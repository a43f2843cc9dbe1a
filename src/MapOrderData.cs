using UnityEngine;

/// <summary>
/// The map shown by the map scene: its object once placed, whether it exists (a failed bundle load says it does not)
/// and whether its pillows are placed.
/// </summary>
public class MapOrderData
{
    public bool Exist { get; set; }

    public bool Loaded { get; set; }

    public GameObject Object { get; set; }

    public MapOrderData(GameObject mapObject)
    {
        this.Object = mapObject;
        this.Exist = true;
        this.Loaded = false;
    }
}
