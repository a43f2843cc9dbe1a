using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[Serializable]
public class FieldsLibItem : BaseLibItem
{
    [SerializeField]
    public List<FieldMap> map;
}

public class FieldMap
{
    [SerializeField]
    public int x;
    [SerializeField]
    public int y;
    [SerializeField]
    public CellPortalStruct portal;
    [SerializeField]
    public CellColorShellStruct colorShell;
    [SerializeField]
    public List<int> elements = new List<int>();

    public FieldMap(JToken source)
    {
        x = (int)source["x"];
        y = (int)source["y"];
        JArray jArray = (JArray)source["elements"];
        if (jArray != null)
        {
            foreach (JToken sourceElementItem in jArray)
            {
                elements.Add((int)sourceElementItem);
            }
        }
        if (source["portal"] != null) {
            portal = new CellPortalStruct(source["portal"]);
        }
        if (source["color_shell"] != null)
        {
            colorShell = new CellColorShellStruct(source["color_shell"]);
            elements.Add(colorShell.element);
        }
    }
}
