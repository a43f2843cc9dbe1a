using UnityEngine;

/// <summary>
/// Slides the map's tutorial cat in from the right edge (up) and back out of sight (down); MapUI
/// puts the cat out of sight, two panel widths to the right, before it slides it up.
/// </summary>
public class TutorialCatAnimationSlide : MonoBehaviour
{
	/// <summary>
	/// Whether the cat is on screen.
	/// </summary>
	public static bool catOpened;

	[SerializeField]
	private float duration = 0.5f;

	public void SlideCatOnMapUp()
	{
		Vector3 position = transform.localPosition;
		TweenPosition.Begin(gameObject, duration, new Vector3(0, position.y, position.z));
		catOpened = true;
	}

	public void SlideCatOnMapDown()
	{
		Vector3 position = transform.localPosition;
		TweenPosition.Begin(gameObject, duration, new Vector3(GetComponent<UIPanel>().width * 2, position.y, position.z));
		catOpened = false;
	}
}
