/*
 * Shows the best score stored in user statistics for the won level's id, and falls back to 0 when
 * no statistics entry exists.
 */
using UnityEngine;

public class LevelWinRecordLabelController : MonoBehaviour
{
    [SerializeField]
    private LevelWinWindowController windowController;

    [SerializeField]
    private UILabel recordLabel;

    public void LoadRecord()
    {
		CompletedLevelStatisticsStruct stat = UserData.instance.levelStatistics.GetStatistics(windowController.LevelData.levelLib.id);
		recordLabel.text = ((stat != null) ? stat.bestScore : 0).ToString();
    }
}
