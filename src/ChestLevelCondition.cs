using Newtonsoft.Json.Linq;
using System;

[Serializable]
public class ChestLevelCondition : BaseLevelCondition
{
    public ChestLevelCondition(JToken source) : base(source) { }

    public override void Load(JToken source)
    {
        base.Load(source);
    }

    public override string localeName
    {
        get
        {
            return "chest";
        }
    }
}
