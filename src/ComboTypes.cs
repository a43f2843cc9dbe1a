/// <summary>
/// The figures a match can make, as combo goals count them.
/// </summary>
public enum ComboTypes
{
    COMBO_TYPE_FOUR_HOR = 1,
    COMBO_TYPE_FOUR_VER = 2,
    COMBO_TYPE_FIVE = 3,
    COMBO_TYPE_LINE_FIVE = 4
}
