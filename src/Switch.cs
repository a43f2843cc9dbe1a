using UnityEngine;

/// <summary>
/// On/off switch of the settings and notifications windows. Presses are handled by the window;
/// the switch only shows the state it is given.
/// </summary>
public class Switch : MonoBehaviour
{
	[SerializeField]
	private GameObject on;

	[SerializeField]
	private GameObject off;

	public void SetState(bool state)
	{
		on.SetActive(state);
		off.SetActive(!state);
	}
}
