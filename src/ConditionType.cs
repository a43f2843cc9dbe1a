/// <summary>
/// The "type" numbers of the level goals (the entries of a level's "condition_list").
/// </summary>
public static class ConditionType
{
    public const int GUIDE = 1;
    public const int DISSOLVE = 2;
    public const int COLOR = 3;
    public const int COLOR_BIRD = 4;
    public const int BIRD = 5;
    public const int TIMER_BOMB = 7;
    public const int COMBO = 8;
    public const int BURST_BUBBLES = 10;
    public const int CAT = 11;
    public const int CHEST_TREASURE = 12;
    public const int MOUSE = 13;
    public const int HONEY = 14;
    public const int SNITCH = 16;
    public const int SWITCHER = 17;
}
