/*
 * Plays the "click" sound on press only, not on release.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
	private void OnPress(bool pressed)
	{
		if(pressed)
		{
			AudioManager.instance.Play("click");
		}
	}
	
}
