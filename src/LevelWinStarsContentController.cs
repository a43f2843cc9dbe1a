/*
 * Plays the win window's star animations. The main part animates one star for each star the final
 * score earned, and the fading part animates every star in the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelWinStarsContentController : MonoBehaviour
{
    private const float maxMainPartAnimationTime = 2.5f;

    private const float maxFadingPartAnimationTime = 1.1f;

    private bool isMainPartAnimationOn;

    [SerializeField]
    private LevelWinWindowController windowController;

    [SerializeField]
    private List<LevelWinStarController> starsList;

    public void AnimateStarsForMainPart(LevelData levelData)
    {
        // The earned count comes from the level's grading of the score, and it must not exceed
        // starsList.Count or the indexing throws.
        for (int i = 0; i < levelData.levelLib.GetCompleteStarsCount(levelData.score); i++)
        {
            starsList[i].AnimateStarForMainPart();
        }
    }

    public void AnimateStarsForFadingPart()
    {
        foreach (LevelWinStarController star in starsList)
        {
            star.AnimateStarForFadingPart();
        }
    }
}
