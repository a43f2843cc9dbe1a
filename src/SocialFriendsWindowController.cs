/*
 * Base window holding a landscape and a portrait view of the social panel, plus the controller
 * that fills them. The social controller is disabled in Awake and enabled only once the window has
 * opened, so its Start waits for that. Setting the top or auth panel switches both views and
 * animates the one matching the current orientation. After an orientation change, that animation
 * is repeated once a splash delay has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SocialFriendsWindowController : OrientableWindowController
{
	[SerializeField]
	protected SocialFriendsWindowView viewLandscape;

	[SerializeField]
	protected SocialFriendsWindowView viewPortrait;

	[SerializeField]
	private TweenPosition animator;

	[SerializeField]
	private SocialFriendsBaseController socialController;

	[SerializeField]
	private SocialFriendsButtonsBaseController mainPartButtonsController;

	private bool hasPanel;

	private readonly Vector2 deltaLandscape = new Vector2(-100f, 0f);

	private readonly Vector2 deltaPortrait = new Vector2(0f, 100f);

	public TweenPosition Animator => animator;

	public SocialFriendsBaseController SocialController => socialController;

	public SocialFriendsButtonsBaseController MainPartButtonsController => mainPartButtonsController;

	private void Awake()
	{
		// Unity defers Start until a component is enabled, so the social request does not begin
		// before OnOpened.
		socialController.enabled = false;
	}

	protected override void Start()
	{
		base.Start();
		Open(true);
	}

	protected override void OnOpened()
	{
		base.OnOpened();
		socialController.enabled = true;
	}

	protected override void OnOrientationChanged()
	{
		base.OnOrientationChanged();
		// The animation is replayed only after SetTopPanel or SetAuthPanel has chosen a panel.
		// Before that, the views have no current panel to animate.
		if (hasPanel)
		{
			StartCoroutine(AnimateForChangeOrientationCoroutine());
		}
	}

	protected override IEnumerator HideForOneSecondCoroutine()
	{
		Hide();
		yield return new WaitForSeconds(1f);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Show();
	}

	protected IEnumerator AnimateForChangeOrientationCoroutine()
	{
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration);
		StartAnimations();
	}

	public void SetTopPanel()
	{
		hasPanel = true;
		viewLandscape.SetTopPanel();
		viewPortrait.SetTopPanel();
		StartAnimations();
	}

	public void SetAuthPanel()
	{
		hasPanel = true;
		viewLandscape.SetAuthPanel();
		viewPortrait.SetAuthPanel();
		StartAnimations();
	}

	public void LoadAllItemsToTopPanel(Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> playerDatasDictionary)
	{
		viewLandscape.LoadAllItemsToPanel(playerDatasDictionary);
		viewPortrait.LoadAllItemsToPanel(playerDatasDictionary);
	}

	private void StartAnimations()
	{
		// Both portrait orientations use the portrait view and shift it by (0, 100). Every other
		// orientation uses the landscape view and shifts it by (-100, 0).
		if (orientationCurrent == ScreenOrientation.Portrait || orientationCurrent == ScreenOrientation.PortraitUpsideDown)
		{
			viewLandscape.Panel.TurnGameObjectOff();
			viewPortrait.Panel.TurnGameObjectOn();
			viewPortrait.Panel.Animate();
			animator.AnimateFromCurrentPosition(deltaPortrait);
		}
		else
		{
			viewPortrait.Panel.TurnGameObjectOff();
			viewLandscape.Panel.TurnGameObjectOn();
			viewLandscape.Panel.Animate();
			animator.AnimateFromCurrentPosition(deltaLandscape);
		}
	}
}
