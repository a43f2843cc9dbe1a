using Newtonsoft.Json.Linq;
using System;

[Serializable]
public class ComboLevelCondition : BaseLevelCondition
{
    public int comboType;
    public int comboCount;

    public ComboLevelCondition(JToken comboSource, JToken source) : base(source) {
        comboType = (int)comboSource["type"];
        comboCount = (int)comboSource["count"];
    }

    public override void Load(JToken source) { }

    public override string localeName {
        get {
            switch (comboType) { 
                case (int)ComboTypes.COMBO_TYPE_FIVE:
                    return "figureOfFive";
                case (int)ComboTypes.COMBO_TYPE_FOUR_VER:
                    return "lineOfFourVer";
                case (int)ComboTypes.COMBO_TYPE_FOUR_HOR:
                    return "lineOfFourHor";
                case (int)ComboTypes.COMBO_TYPE_LINE_FIVE:
                    return "lineOfFive";

            }
            return string.Empty;
        }
    }
}
