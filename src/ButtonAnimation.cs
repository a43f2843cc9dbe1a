/*
 * Plays a short scale bounce when NGUI sends OnPress: the object shrinks to 0.9 on press and
 * returns to 1 on release, each over 0.15 seconds.
 */
using UnityEngine;

/// <summary>
/// Each press or release adds a new TweenScale component in place of the last one.
/// </summary>
public class ButtonAnimation : MonoBehaviour
{
	private TweenScale lastTween;

	private void OnPress(bool pressed)
	{
		// Destroying the previous tween first leaves only one TweenScale, so press and release
		// tweens never compete over localScale.
		if(lastTween != null)
		{
			Destroy(lastTween);
		}
		if(pressed)
		{
			TweenScale tween = lastTween = gameObject.AddComponent<TweenScale>();
			// The keys overshoot to 1.2 at one third and dip to 0.8 at two thirds before settling
			// at 1, which gives the bounce. Because from is the current scale, an interrupted
			// tween continues from where it stopped.
			tween.animationCurve.AddKey(new Keyframe(0f, 0f));
			tween.animationCurve.AddKey(new Keyframe(0.333f, 1.2f));
			tween.animationCurve.AddKey(new Keyframe(0.666f, 0.8f));
			tween.animationCurve.AddKey(new Keyframe(1f, 1f));
			tween.from = gameObject.transform.localScale;
			tween.to = new Vector3(0.9f, 0.9f, 1f);
			tween.duration = 0.15f;
		}
		else
		{
			TweenScale tween = lastTween = gameObject.AddComponent<TweenScale>();
			tween.animationCurve.AddKey(new Keyframe(0f, 0f));
			tween.animationCurve.AddKey(new Keyframe(0.333f, 1.2f));
			tween.animationCurve.AddKey(new Keyframe(0.666f, 0.8f));
			tween.animationCurve.AddKey(new Keyframe(1f, 1f));
			tween.from = gameObject.transform.localScale;
			tween.to = Vector3.one;
			tween.duration = 0.15f;
		}
	}
}
