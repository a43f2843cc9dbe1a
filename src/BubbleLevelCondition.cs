/*
 * The bubble goal: no item id is read, so its icon is plain "goal_bubble" with no suffix.
 */
using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// Condition type 10.
/// </summary>
[Serializable]
public class BubbleLevelCondition : BaseLevelCondition
{
    public BubbleLevelCondition(JToken source) : base(source)
    {
    }

    public override string localeName
    {
        get { return "bubble"; }
    }
}
