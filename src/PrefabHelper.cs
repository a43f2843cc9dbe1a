using UnityEngine;

/// <summary>
/// Loads prefabs from Resources and puts copies of them under a parent object.
/// </summary>
public static class PrefabHelper
{
	/// <summary>
	/// The prefab itself, not a copy; null when there is no prefab at the path.
	/// </summary>
	public static GameObject GetPrefab(string path)
	{
		return Resources.Load<GameObject>(path);
	}

	public static GameObject InstantiatePrefab(string path, GameObject parent)
	{
		return InstantiatePrefab(GetPrefab(path), parent);
	}

	/// <summary>
	/// The copy sits at the parent's origin with unit scale, on the parent's layer. setActive turns
	/// on a copy of a prototype that is kept inactive.
	/// </summary>
	public static GameObject InstantiatePrefab(GameObject prefab, GameObject parent, bool setActive = false)
	{
		GameObject instance = NGUITools.AddChild(parent, prefab);

		if (setActive)
		{
			instance.SetActive(true);
		}

		return instance;
	}
}
