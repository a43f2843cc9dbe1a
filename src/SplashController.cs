/*
 * Keeps one splash screen across scene loads and exposes it through the static instance, which is
 * overwritten by whichever copy wakes last. It sets the localized splash text once in Awake. On
 * each orientation event it makes the background's aspect ratio follow width in landscape and
 * height in portrait.
 */
using UnityEngine;

public class SplashController : MonoBehaviour
{
	#region Inspector

	[SerializeField]
	private UILabel label;
	[SerializeField]
	private OrientationController orientationController;
	[SerializeField]
	protected UITexture orientableBackground;

	#endregion

	#region Properties

	public static SplashController instance { get; private set; }

	#endregion

	#region Mono

	void Awake()
	{
		instance = this;

		// Keeps the object, and its orientation handlers, alive across scene changes.
		DontDestroyOnLoad(this.gameObject);

		label.text = LocaleManager.instance.GetItem("splash-label");
		orientationController.ToLandscapeEvent += OnChangeOrientationToLandscape;
		orientationController.ToPortraitEvent += OnChangeOrientationToPortrait;
	}

	#endregion

	#region Orientation

	void OnChangeOrientationToLandscape(object sender, System.EventArgs e)
	{
		SetBackgroundForLandscape();
	}

	void OnChangeOrientationToPortrait(object sender, System.EventArgs e)
	{
		SetBackgroundForPortrait();
	}

	private void SetBackgroundForLandscape()
	{
		orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
	}

	private void SetBackgroundForPortrait()
	{
		orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
	}

	#endregion
}
