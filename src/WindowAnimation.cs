using UnityEngine;

/// <summary>
/// Scales a window in when it opens and out when it closes; the delegate runs when the tween ends.
/// </summary>
public class WindowAnimation : MonoBehaviour
{
	[SerializeField]
	private float duration = 0.2f;

	public void Open(EventDelegate onFinished)
	{
		Play(Vector3.zero, Vector3.one, onFinished);
	}

	public void Close(EventDelegate onFinished)
	{
		Play(Vector3.one, Vector3.zero, onFinished);
	}

	private void Play(Vector3 from, Vector3 to, EventDelegate onFinished)
	{
		TweenScale tween = TweenScale.Begin(gameObject, duration, to);
		tween.from = from;
		tween.onFinished.Clear();

		if (onFinished != null)
		{
			EventDelegate.Add(tween.onFinished, onFinished);
		}
	}
}
