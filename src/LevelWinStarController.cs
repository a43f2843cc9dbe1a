using UnityEngine;

/// <summary>
/// Star shown on the level-win window, swapped between gold and silver, big and small sprites.
/// </summary>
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
		mainStarSprite = ((Component)this).gameObject.GetComponent<UISprite>();
		// The ghost is the child that the ghost animators move; a lookup in children would find
		// this object's own sprite first.
		ghostStarSprite = ((Component)ghostStarPositionAnimator).gameObject.GetComponent<UISprite>();
	}

	public void SetToGold()
	{
		mainStarSprite.spriteName = "ico_star_full_182x182-04";
		((Behaviour)ghostStarSprite).enabled = false;
	}

	/// <summary>
	/// Maps each big sprite to its small one; sprites already small stay unchanged.
	/// </summary>
	public void SetToSmall()
	{
		if (mainStarSprite.spriteName == "ico_star_full_182x182-04")
		{
			mainStarSprite.spriteName = "ico_star_full_70x70";
		}
		if (mainStarSprite.spriteName == "star_210x210")
		{
			mainStarSprite.spriteName = "ico_star_70x70";
		}
	}

	public void AnimateStarForMainPart()
	{
		((Component)ghostStarPositionAnimator).gameObject.SetActive(true);
		((Behaviour)ghostStarPositionAnimator).enabled = true;
		((Behaviour)ghostStarScalingAnimator).enabled = true;
	}

	public void AnimateStarForFadingPart()
	{
		((Behaviour)mainStarPositionAnimator).enabled = true;
		((Behaviour)mainStarScalingAnimator).enabled = true;
	}
}
