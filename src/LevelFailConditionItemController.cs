/*
 * Shows one goal row on the level-fail screen as an icon, a number and a check or cross mark
 * telling whether that goal was met. Load branches on the condition type, asks LevelData whether
 * that goal is done and writes the label. A null condition stands for the score goal.
 * LoadColorCombo does the same for a colour-combo goal, using the remaining count that LevelData
 * reports. GetWidth and GetHeight return the label's far corner so a parent can lay rows out.
 */
using UnityEngine;

public class LevelFailConditionItemController : MonoBehaviour
{
    [SerializeField]
    private UISprite sprite;

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private UISprite completeSprite;

    public BaseLevelCondition condition { get; private set; }

    /// <summary>
    /// The label text is the goal alone, so a goal of 20 reads "20".
    /// </summary>
    private void SetLabel(bool isComplete, int current, int goal)
    {
        label.text = goal.ToString();
    }

    public void Load(BaseLevelCondition condition, LevelData level)
    {
        this.condition = condition;

        bool isComplete = false;

        // No condition means the score goal, so the row shows a star icon and the first entry of
        // gradingPoints as its target.
        if (condition == null)
        {
            sprite.spriteName = "ico_star_full_74x74";
            isComplete = level.TestScoreGoalDone();
            label.text = level.levelLib.gradingPoints[0].ToString();
        }
        else
        {
            sprite.spriteName = condition.SpriteName;

            // DISSOLVE and SWITCHER both count shells, and progress is the total minus what
            // remains. For example, a total of 12 with 5 remaining gives a current of 7.
            if (condition.type == ConditionType.DISSOLVE || condition.type == ConditionType.SWITCHER)
            {
                isComplete = level.TestShellGoalDone();
                SetLabel(isComplete, condition.GetTotalCount() - level.GetShellRemainingCount(), condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.GUIDE)
            {
                isComplete = level.TestGuideGoalDone();
                SetLabel(isComplete, condition.GetTotalCount() - level.CalculateGuideRemainingCount(), condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.COLOR)
            {
                isComplete = level.TestColorConditionComplete();
                SetLabel(isComplete, condition.GetTotalCount() - level.CalculateColorRemainingCount(), condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.COLOR_BIRD)
            {
                isComplete = level.TestColorBirdGoalDone();
                SetLabel(isComplete, condition.GetTotalCount() - level.CalculateColorBirdRemainingCount(), condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.BIRD)
            {
                isComplete = level.TestBirdGoalDone();
                SetLabel(isComplete, condition.GetTotalCount() - level.GetBirdRemainingCount(), condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.TIMER_BOMB)
            {
                isComplete = level.TestTimerBombGoalDone();
                SetLabel(isComplete, condition.GetTotalCount() - level.CalculateTimerBombRemainingCount(), condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.HONEY)
            {
                // HONEY reads its number from the level's ivy goal count, not from the condition's
                // GetTotalCount.
                label.text = level.IvyGoalCount.ToString();
                isComplete = level.TestIvyGoalDone();
            }
            else if (condition.type == ConditionType.COMBO)
            {
                // A COMBO-typed condition must be a ComboLevelCondition, or the cast throws
                // InvalidCastException.
                label.text = ((ComboLevelCondition)condition).comboCount.ToString();
                isComplete = level.TestComboGoalDone(((ComboLevelCondition)condition).comboType);
            }
            else if (condition.type == ConditionType.CHEST_TREASURE)
            {
                isComplete = level.TestChestTreasureGoalDone();
                // Chest, bubble, snitch and mouse goals pass a collected count straight through,
                // rather than computing total minus remaining.
                SetLabel(isComplete, level.currentChestTreasureCount, condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.BURST_BUBBLES)
            {
                isComplete = level.TestBurstBubblesGoalDone();
                SetLabel(isComplete, level.currentBurstBubbleCount, condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.SNITCH)
            {
                isComplete = level.snitchManager.TestSnitchGoalDone();
                SetLabel(isComplete, level.snitchManager.destroyed, condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.CAT)
            {
                isComplete = level.TestFeedCatGoalDone();
                SetLabel(isComplete, condition.GetTotalCount() - level.fishCountToCollect, condition.GetTotalCount());
            }
            else if (condition.type == ConditionType.MOUSE)
            {
                isComplete = level.TestMousesGoalDone();
                SetLabel(isComplete, level.MousesCollectedCount, condition.GetTotalCount());
            }
        }

        // A type that matches no branch keeps isComplete false and leaves the label unchanged, so
        // it shows a cross.
        completeSprite.spriteName = isComplete ? "ico_check" : "ico_cross";
    }

    public void LoadColorCombo (ColorComboStruct str, int totalCount, LevelData level) {
        // The count is what is still left to collect, so zero means the goal is done.
        int count = level.getColorComboCountToCollect (str);
        bool isCompleted = (count == 0);

        SetLabel (isCompleted, count, totalCount);

        sprite.spriteName = ColorComboConditionItem.iconName (str);
        completeSprite.spriteName = isCompleted ? "ico_check" : "ico_cross";
    }

    public float GetWidth ()
    {
        // The label's local x plus its width. For example, x 40 and width 60 give 100.
        return label.transform.localPosition.x + label.width;
    }

    public float GetHeight ()
    {
        // The label's local y plus its height, measured the same way as GetWidth.
        return label.transform.localPosition.y + label.height;
    }
}
