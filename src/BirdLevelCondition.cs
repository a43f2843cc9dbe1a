/*
 * The bird goal: its icon is plain "goal_bird", and no item id is read.
 */
using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// Condition type 5.
/// </summary>
[Serializable]
public class BirdLevelCondition : BaseLevelCondition
{
    public BirdLevelCondition(JToken source) : base(source)
    {
    }

    public override string localeName
    {
        get { return "bird"; }
    }
}
