using UnityEngine;

/// <summary>
/// A row of a friend list built with Unity's own UI (the Canvas rows of TabFriendsItemBaseControllerCanvas):
/// Load hands the row's data to loadProcess, which the row's controller adds to.
/// </summary>
public class InfiniteItemNew : MonoBehaviour
{
	public delegate void LoadProcess(object data);
	public LoadProcess loadProcess;

	public void Load(object data)
	{
		if (loadProcess != null)
		{
			loadProcess(data);
		}
	}
}
