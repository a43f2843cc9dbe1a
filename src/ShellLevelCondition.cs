/*
 * Describes the shell level condition; the base class parses the JSON, and this subclass supplies
 * the name keys: "shells" for the locale and "shell" for the hint, level title and pillow.
 */
using System;
using Newtonsoft.Json.Linq;

[Serializable]
public class ShellLevelCondition : BaseLevelCondition
{
    public ShellLevelCondition(JToken source) : base(source)
    {
    }

    public override string localeName
    {
        get { return "shells"; }
    }

    public override string hintName
    {
        get { return "shell"; }
    }

    public override string levelTitlePillowName
    {
        get { return "shell"; }
    }

    public override string pillowName
    {
        get { return "shell"; }
    }
}
