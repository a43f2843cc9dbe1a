using System;
using Newtonsoft.Json.Linq;

[Serializable]
public class IvyMechanicsLevelCondition : BaseLevelCondition
{
    public IvyMechanicsLevelCondition(JToken source) : base(source) { }

    public override string localeName
    {
        get
        {
            return "ivy";
        }
    }
}
