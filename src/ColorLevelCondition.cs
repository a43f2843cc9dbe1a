using Newtonsoft.Json.Linq;
using System;

[Serializable]
public class ColorLevelCondition : BaseLevelCondition
{
    public ColorLevelCondition(JToken source) : base(source) { }

    public override void Load(JToken source)
    {
        collectionLibraryName = "color";
        base.Load(source);
    }

    public override string localeName
    {
        get
        {
            return "gems";
        }
    }
}
