/*
 * Controls one win-screen star, made of a main sprite on this object and a ghost copy moved by its
 * own tweens. SetToGold swaps in the gold sprite and hides the ghost, and SetToSmall swaps either
 * big sprite for its small counterpart. The two Animate methods only enable tweens set up in the
 * scene: the ghost's for the main part and the star's own for the fading part.
 */
using UnityEngine;

public class LevelWinStarController : MonoBehaviour
{
	private const string goldBigStarSpriteName = "ico_star_full_182x182-04";

	private const string silverBigStarSpriteName = "star_210x210";

	private const string goldSmallStarSpriteName = "ico_star_full_70x70";

	private const string silverSmallStarSpriteName = "ico_star_70x70";

	private UISprite mainStarSprite;

	private UISprite ghostStarSprite;

	[SerializeField]
	private TweenPosition mainStarPositionAnimator;

	[SerializeField]
	private TweenScale mainStarScalingAnimator;

	[SerializeField]
	private TweenPosition ghostStarPositionAnimator;

	[SerializeField]
	private TweenScale ghostStarScalingAnimator;

	private void Awake()
	{
		mainStarSprite = gameObject.GetComponent<UISprite>();
		// The ghost is the child that the ghost animators move; a lookup in children would find
		// this object's own sprite first.
		ghostStarSprite = ghostStarPositionAnimator.gameObject.GetComponent<UISprite>();
	}

	public void SetToGold()
	{
		mainStarSprite.spriteName = goldBigStarSpriteName;
		ghostStarSprite.enabled = false;
	}

	public void SetToSmall()
	{
		// Only the two big sprite names are mapped, so any other sprite stays as it is. After the
		// gold swap the name is a small one, so the silver check cannot fire as well.
		if (mainStarSprite.spriteName == goldBigStarSpriteName)
		{
			mainStarSprite.spriteName = goldSmallStarSpriteName;
		}
		if (mainStarSprite.spriteName == silverBigStarSpriteName)
		{
			mainStarSprite.spriteName = silverSmallStarSpriteName;
		}
	}

	public void AnimateStarForMainPart()
	{
		// The ghost's object is activated before its tweens are enabled.
		ghostStarPositionAnimator.gameObject.SetActive(true);
		ghostStarPositionAnimator.enabled = true;
		ghostStarScalingAnimator.enabled = true;
	}

	public void AnimateStarForFadingPart()
	{
		mainStarPositionAnimator.enabled = true;
		mainStarScalingAnimator.enabled = true;
	}
}
