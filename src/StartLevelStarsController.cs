/*
 * Replaces star sprites with the full-star sprite, one per best star count in the player's
 * statistics for this level; with no statistics the stars stay as set up.
 */
using System.Collections.Generic;
using UnityEngine;

public class StartLevelStarsController : MonoBehaviour
{
	[SerializeField]
	StartLevelWindowController windowController;
	[SerializeField]
	List<UISprite> stars;

	void Start ()
	{
		LoadStars();
	}

	private void LoadStars ()
	{
		var statistics = UserData.instance.levelStatistics.GetStatistics(windowController.levelLib.id);
		if(statistics == null)
			return;

		int starCount = statistics.bestStarCount;
		// Example: a bestStarCount of 2 fills stars[0] and stars[1].
		for(int i = 0; i < starCount; i++)
		{
			stars[i].spriteName = "ico_star_full_70x70";
		}
	}
}
