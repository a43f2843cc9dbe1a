/*
 * Depth-first search by name through a GameObject and its descendants, checking the starting
 * object first.
 */
using UnityEngine;

public class GameObjectHelper 
{
    public static GameObject FindChild(GameObject parent, string childName, ulong depth = 0)
    {
		if (parent.name == childName)
		{
			return parent;
		}
		
		for (int i = 0; i < parent.transform.childCount; i++)
		{
			GameObject result = FindChild(parent.transform.GetChild(i).gameObject, childName, depth + 1);
			if (result != null)
			{
				return result;
			}
		}
		
		// Only the outermost call, at depth 0, throws on a miss. Nested calls return null so the
		// search can continue through sibling branches.
		if(depth == 0)
		{
			throw new System.Exception("Child '" + childName + "' not found");
		}
		return null;
	}
}
