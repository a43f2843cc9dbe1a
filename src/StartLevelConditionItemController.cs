/*
 * Fills one goal item on the start-level window with an icon and a target number. A null condition
 * stands for the score goal and shows the first grading threshold in a separate stars label.
 * GetWidth measures the bounds of all the item's widgets for layout.
 */
using UnityEngine;

public class StartLevelConditionItemController : MonoBehaviour
{
    [SerializeField]
    private UISprite sprite;

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private UILabel starsLabel;

    public BaseLevelCondition condition { get; private set; }

    private void Start()
    {
    }

    public void Load(BaseLevelCondition condition, LevelLibItem level)
    {
        this.condition = condition;

        if (condition == null)
        {
            sprite.spriteName = "ico_score_104x104";
            starsLabel.text = level.gradingPoints[0].ToString();
            starsLabel.gameObject.SetActive(true);
            label.gameObject.SetActive(false);
        }
        else
        {
            sprite.spriteName = condition.SpriteName;

            if(condition.type == ConditionType.SWITCHER)
            {
                // Switcher conditions load their level-dependent parameters here, ahead of the
                // GetTotalCount read below.
                condition.loadLibDependentParams(level);
            }
            
            // Combo goals show the required combo count rather than GetTotalCount.
            if (condition.type == ConditionType.COMBO)
            {
                label.text = ((ComboLevelCondition)condition).comboCount.ToString();
            } else
            {
                label.text = condition.GetTotalCount().ToString();
            }
            
        }
    }

    public void LoadColorCombo (string spriteName, int count) {
        sprite.spriteName = spriteName;
        label.text = count.ToString ();
    }

    public float GetWidth()
    {
        return NGUIMath.CalculateRelativeWidgetBounds(this.transform).size.x;
    }
}
