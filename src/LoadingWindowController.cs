/*
 * Shows a loading animation. On Start it takes the "loader" clip from the loading prefab's movie
 * clip controller and parents it to this object at zero local position and unit scale.
 */
using UnityEngine;

public class LoadingWindowController : MonoBehaviour
{
	private void Start()
	{
		GameObject prefab = PrefabHelper.GetPrefab("Loading/loading");
		MovieClip movieClip = prefab.GetComponent<MovieClipController>().GetMovieClip("loader", 1, "Windows");
		movieClip.transform.parent = base.transform;
		movieClip.transform.localPosition = Vector3.zero;
		movieClip.transform.localScale = Vector3.one;
	}
}
