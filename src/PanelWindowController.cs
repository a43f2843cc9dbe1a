/*
 * Adds slide animations to an orientable window. Entry tweens restart after each orientation
 * change and play in reverse on exit, and the window closes once the reverse has had time to
 * finish.
 */
using UnityEngine;
using System.Collections;
using System;

public class PanelWindowController : OrientableWindowController
{
	/// <summary>
	/// Seconds ExitCoroutine waits after reversing the tweens before calling Close.
	/// </summary>
	private static float ANIMATION_DURATION = 0.25f;
	
	[SerializeField]
	protected TweenPosition[] animatorsList;
	
	[SerializeField]
	protected UIPanel changebaleObjectsPanel;
	
	protected override void OnOrientationChanged()
	{
		base.OnOrientationChanged();

		StartCoroutine(AnimateForChangeOrientationCoroutine());
	}
	
	public override void Close(bool forced = false, bool needHide = true)
	{
        // The arguments are not forwarded; the base always receives forced false and needHide
        // true.
        base.Close(false, true);
    }
	
	protected IEnumerator AnimateForChangeOrientationCoroutine()
	{
		// The panel stays hidden through the splash wait, then reappears as the tweens restart.
		changebaleObjectsPanel.alpha = 0;
		
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration);

		Array.ForEach(animatorsList, f => f.Restart());
		
		changebaleObjectsPanel.alpha = 1;
	}
	
	public void AnimateForExit()
	{
		Array.ForEach(animatorsList, f => f.PlayReverse());
		
		StartCoroutine(ExitCoroutine());
	}
	
	IEnumerator ExitCoroutine()
	{
		yield return new WaitForSeconds(ANIMATION_DURATION);
		
		Close();
	}
	
	protected override void OnDestroy()
	{
		// Destroying the window hides the loading indicator, so one shown by a subclass does not
		// outlive it.
		WindowsManager.instance.HideLoading();
	}
}
