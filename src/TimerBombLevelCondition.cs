/*
 * A level condition whose JSON source is passed to BaseLevelCondition; only its localeName,
 * "timerBomb", is its own.
 */
using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// Condition type 7.
/// </summary>
[Serializable]
public class TimerBombLevelCondition : BaseLevelCondition
{
    public TimerBombLevelCondition(JToken source) : base(source)
    {
    }

    public override string localeName
    {
        get { return "timerBomb"; }
    }
}
