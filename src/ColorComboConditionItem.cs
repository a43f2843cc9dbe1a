/// <summary>
/// A colour-combo goal's part for one figure of one colour, as the goal lists show it.
/// </summary>
public class ColorComboConditionItem
{
    /// <summary>
    /// The icon of a figure of a colour: "goal_", the figure's name and the colour's id, as
    /// BaseLevelCondition.SpriteName names the icons of the other goals (e.g. "goal_lineOfFive_3").
    /// </summary>
    public static string iconName(ColorComboStruct combo)
    {
        return "goal_" + figureName(combo.ComboType) + "_" + combo.Color;
    }

    private static string figureName(int comboType)
    {
        switch (comboType)
        {
            case (int)ComboTypes.COMBO_TYPE_FIVE:
                return "figureOfFive";
            case (int)ComboTypes.COMBO_TYPE_FOUR_VER:
                return "lineOfFourVer";
            case (int)ComboTypes.COMBO_TYPE_FOUR_HOR:
                return "lineOfFourHor";
            case (int)ComboTypes.COMBO_TYPE_LINE_FIVE:
                return "lineOfFive";
        }
        return string.Empty;
    }
}
