using UnityEngine;

public static class LayerMaskExtensions
{
    /// <summary>
    /// A mask of the named layers; names that are not layers are skipped.
    /// </summary>
    public static LayerMask Create(string[] layerNames)
    {
        int mask = 0;
        foreach (string name in layerNames)
        {
            int layer = LayerMask.NameToLayer(name);
            if (layer >= 0)
            {
                mask |= 1 << layer;
            }
        }
        return mask;
    }
}
