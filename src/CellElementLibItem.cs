using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

[Serializable]
public class CellElementLibItem : BaseLibItem
{
    [SerializeField]
    public bool isFront;
    [SerializeField]
    public bool isReliance;
    [SerializeField]
    public int nextCellElement;

    public bool isBlock
    {
        get
        {
            string result = string.Empty;
            string[] _blocks = Controls.instance.blockIDs.Split(',');

            result = Array.Find(_blocks, element => element == id.ToString());
            if (result != null)
            {
                return true;
            }
            return false;
        }
    }

    public bool isColored
    {
        get
        {
            string result = string.Empty;
            string[] _blocks = Controls.instance.colorShellCellElementIDs.Split(',');

            result = Array.Find(_blocks, element => element == id.ToString());
            if (result != null)
            {
                return true;
            }
            return false;
        }
    }

    public bool isShell
    {
        get
        {
            string result = string.Empty;
            string[] _blocks = Controls.instance.shellIDs.Split(',');

            result = Array.Find(_blocks, element => element == id.ToString());
            if (result != null)
            {
                return true;
            }
            string[] _coloredBlocks = Controls.instance.colorShellCellElementIDs.Split(',');

            result = Array.Find(_coloredBlocks, element => element == id.ToString());
            if (result != null)
            {
                return true;
            }
            return false;
        }
    }

    public bool isDirt
    {
        get
        {
            string result = string.Empty;
            string[] _blocks = Controls.instance.dirtIDs.Split(',');

            result = Array.Find(_blocks, element => element == id.ToString());
            if (result != null)
            {
                return true;
            }
            return false;
        }
    }

    public bool isChest
    {
        get
        {
            string result = string.Empty;
            string[] _blocks = Controls.instance.chestIDs.Split(',');

            result = Array.Find(_blocks, element => element == id.ToString());
            if (result != null)
            {
                return true;
            }
            return false;
        }
    }
}
