using System;
using Newtonsoft.Json.Linq;

[Serializable]
public class GuideLevelCondition : BaseLevelCondition
{
    public GuideLevelCondition(JToken source) : base(source) { }

    public override void Load(JToken source)
    {
        collectionLibraryName = "gem";
        base.Load(source);
    }

    public override string localeName
    {
        get
        {
            return "dropDown";
        }
    }


    public override string hintName
    {
        get
        {
            return "drop";
        }
    }


    public override string levelTitlePillowName
    {
        get
        {
            return "drop";
        }
    }


    public override string pillowName
    {
        get
        {
            return "drop";
        }
    }
}
