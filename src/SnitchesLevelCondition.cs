/*
 * A level condition whose JSON source is passed to BaseLevelCondition; only its localeName,
 * "snitches", is its own.
 */
using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// Condition type 16.
/// </summary>
[Serializable]
public class SnitchesLevelCondition : BaseLevelCondition
{
    public SnitchesLevelCondition(JToken source) : base(source)
    {
    }

    public override string localeName
    {
        get { return "snitches"; }
    }
}
