using System;
using Newtonsoft.Json.Linq;

[Serializable]
public class DestroyAllShellLevelCondition : ShellLevelCondition
{
    CellListData cells;
    bool beLoaded = false;

    public DestroyAllShellLevelCondition(JToken source) : base(source) { }

    public int ShellsInLevelCount(LevelLibItem level)
    {
        int count = 0;
        foreach (FieldCellStruct cell in level.cells)
        {
			foreach (int e in cell.elements) { 
				if (CellElementLibrary.instance.GetItem(e).isShell) {
					count++;
					break;
				}
			}
        }
        return count;
    }
    public override void loadLibDependentParams(LevelLibItem libItem)
    {
        if (beLoaded)
        {
            return;
        }
        beLoaded = true;
        this.value = ShellsInLevelCount(libItem);

    }
}
