/*
 * Renders the won level's map number as bitmap digits, read from the win window's LevelData and
 * raised by one when bIncreaseByOne is set.
 */
using UnityEngine;

public class LevelWinLevelIdController : MonoBehaviour
{
    [SerializeField]
    private LevelWinWindowController windowController;

    [SerializeField]
    private BitmapNumber levelId;

    [SerializeField]
    private bool bIncreaseByOne;

    public void LoadLevelId()
    {
        levelId.value = windowController.LevelData.levelLib.dotID + (bIncreaseByOne ? 1 : 0);
        levelId.spacing = -10;
        levelId.Render();
    }
}
