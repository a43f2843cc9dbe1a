/*
 * Describes the mouse level condition; the base class reads its data, and this subclass only
 * supplies the locale key "mouse".
 */
using System;
using Newtonsoft.Json.Linq;

[Serializable]
public class MouseMechanicsLevelCondition : BaseLevelCondition
{
    public MouseMechanicsLevelCondition(JToken source) : base(source)
    {
    }

    public override string localeName
    {
        get { return "mouse"; }
    }
}
