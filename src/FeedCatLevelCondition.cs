/*
 * A feed-the-cat goal, built from its JSON entry by the base condition, with its own locale name.
 */
using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// Condition type 11.
/// </summary>
[Serializable]
public class FeedCatLevelCondition : BaseLevelCondition
{
    public FeedCatLevelCondition(JToken source) : base(source)
    {
    }

    public override string localeName
    {
        get { return "feedCat"; }
    }
}
