/*
 * Base for windows with separate landscape and portrait layouts. Every frame it compares
 * Screen.orientation with the last value it saw. On a change, it activates the matching layout,
 * sets the background's aspect source and repositions the window. After the first change, later
 * changes hide the window for one second and show it again, unless another window is hiding it.
 */
using System.Collections;
using UnityEngine;

public class OrientableWindowController : WindowController
{
	[SerializeField]
	protected UITexture orientableBackground;

	[SerializeField]
	protected GameObject uiLandscape;

	[SerializeField]
	protected GameObject uiPortrait;

	protected ScreenOrientation orientationCurrent;

	private bool isAlreadyOpened;

	protected override void Start()
	{
		base.Start();
		// Reset so the following call applies a layout for any screen orientation other than
		// Unknown.
		orientationCurrent = ScreenOrientation.Unknown;
		UpdateOrientation();
	}

	private void Update()
	{
		UpdateOrientation();
	}

	protected virtual void OnOrientationChanged()
	{
		// The first call, made from Start, only marks the window as opened, so the window does not
		// flash hidden right after it opens.
		if (isAlreadyOpened && !isHideByAnotherWindow)
		{
			StartCoroutine(HideForOneSecondCoroutine());
		}
		else
		{
			isAlreadyOpened = true;
		}
	}

	protected virtual IEnumerator HideForOneSecondCoroutine()
	{
		Hide();
		yield return new WaitForSeconds(1f);
		Show();
	}

	private void UpdateOrientation()
	{
		ScreenOrientation orientation = Screen.orientation;
		if (orientationCurrent == orientation)
		{
			return;
		}
		orientationCurrent = orientation;
		// Unknown and AutoRotation use the landscape layout; every other value uses portrait.
		switch (orientation)
		{
		case ScreenOrientation.Unknown:
		case ScreenOrientation.LandscapeLeft:
		case ScreenOrientation.LandscapeRight:
		case ScreenOrientation.AutoRotation:
			uiLandscape.SetActive(true);
			uiPortrait.SetActive(false);
			SetBackgroundForLandscape();
			break;
		default:
			uiLandscape.SetActive(false);
			uiPortrait.SetActive(true);
			SetBackgroundForPortrait();
			break;
		}
		OnOrientationChanged();
		Reposition();
	}

	private void SetBackgroundForLandscape()
	{
		if (orientableBackground != null)
		{
			// The background keeps its aspect by width in landscape and by height in portrait.
			// Both setters do nothing when no background is assigned.
			orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		}
	}

	private void SetBackgroundForPortrait()
	{
		if (orientableBackground != null)
		{
			orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		}
	}
}
