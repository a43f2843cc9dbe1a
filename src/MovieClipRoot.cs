/*
 * A movie clip root that reassigns z depths to all of its sprite objects after a frame change
 * while needSort is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovieClipRoot : MovieClip
{
	public Dictionary<string, Library> libraryDict;
	public Dictionary<string, tk2dSpriteCollectionData> scdDict;

    public bool needSort;

	/// <summary>
	/// Depth-first: each object without a nested clip gets z = −counter, and nested clips continue
	/// the same counter. Example: leaf A, nested clip with B and C, then leaf D gives A 0, B −1, C
	/// −2, D −3 and returns 4.
	/// </summary>
	public int SortByZ (MovieClip mc, int z)
	{
		int nextZ = z;
		
		foreach (MovieClipLayer layer in mc.layers.Values)
		{
			foreach (LayerObject obj in layer.objects)
			{
				if (obj.mc == null)
				{
					Vector3 pos = obj.go.transform.localPosition;
					pos.z = -nextZ;
					obj.go.transform.localPosition = pos;
					nextZ++;
				}
				else
				{
					nextZ = SortByZ (obj.mc, nextZ);
				}
			}
		}
		
		return nextZ;
	}


    protected override void GotoFrame(int frameIndex)
    {
        base.GotoFrame(frameIndex);

        // Sorts once on the next frame change after needSort is set, then clears it.
        if (needSort)
        {
            SortByZ (this, 0);
            needSort = false;
        }
    }
}
