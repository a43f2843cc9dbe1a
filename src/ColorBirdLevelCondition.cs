using Newtonsoft.Json.Linq;
using System;

[Serializable]
public class ColorBirdLevelCondition : BaseLevelCondition
{
    public ColorBirdLevelCondition(JToken source) : base(source) { }

    public override void Load(JToken source)
    {
        collectionLibraryName = "color";
        base.Load(source);
    }

    public override string localeName
    {
        get
        {
            return "colorBird";
        }
    }
}
