/*
 * Renders the level's dotID as a bitmap number with a spacing of -10 when the component starts.
 */
using UnityEngine;

public class StartLevelLevelIdController : MonoBehaviour
{
	[SerializeField]
	StartLevelWindowController windowController;
	[SerializeField]
	BitmapNumber levelId;

	void Start ()
	{
		LoadLevelId();
	}

	private void LoadLevelId()
	{
		levelId.value = windowController.levelLib.dotID;
		levelId.spacing = -10;
		levelId.Render();
	}
}
