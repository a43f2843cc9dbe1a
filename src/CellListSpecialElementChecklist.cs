/*
 * Records which special cell elements appear in a level. Its constructor scans the cell list once,
 * setting static flags and filling static dictionaries with every element in each shell, block,
 * dirt and chest chain found, plus the colored-shell colors. All state is static, so it is shared
 * by every instance and can be read without one. Loading only ever sets flags to true, which is
 * why Clear must reset them between levels. Each dictionary stays null until the first matching
 * element is seen.
 */
using System.Collections.Generic;

public class CellListSpecialElementChecklist {

    public static bool hasHungryCat;
    public static bool hasBlock;
    public static bool hasFloor;
    public static bool hasShell;
    public static bool hasChameleon;
    public static bool hasFetter;
    public static bool hasPortal;
    public static bool hasQuicksand;
    public static bool hasTornado;
    public static bool hasColoredShell;
    public static bool hasRuneReciever;
    public static bool hasPortalConverter;
    /// <summary>
    /// These dictionaries serve as sets: every stored value is true.
    /// </summary>
    public static Dictionary<CellElementLibItem, bool> blockDict;
    public static Dictionary<CellElementLibItem, bool> shellDict;
    public static Dictionary<CellElementLibItem, bool> dirtDict;
    public static Dictionary<CellElementLibItem, bool> chestDict;
    public static Dictionary<ColorLibItem, bool> shellColorDict;
    public static Dictionary<CellElementLibItem, bool> coloredShellLibItemDict;

    public CellListSpecialElementChecklist(List<CellData> list) {
        this.Load(list);
    }

    /// <summary>
    /// Colored shells go to coloredShellLibItemDict and shellColorDict, and plain shells go to
    /// shellDict; one cell can add to several dictionaries.
    /// </summary>
    private void Load(List<CellData> list) {
        foreach (var cell in list) {
            if (cell.hasFetter) hasFetter = true;
            if (cell.hasQuicksand) hasQuicksand = true;
            if (cell.hasTornado) hasTornado = true;
            if (cell.hasPortal) hasPortal = true;
            if (cell.hasPortalColorConverter) hasPortalConverter = true;
            if (cell.hasRuneReceiver) hasRuneReciever = true;
            if (cell.hasFloor) hasFloor = true;
            if (cell.hasChameleon) hasChameleon = true;
            if (cell.hasHungryCatPosition) hasHungryCat = true;

            if (cell.shell != null) {
                if (cell.shell.isColored) {
                    TryFillColoredShellList(cell);
                    TryFillShellColorList(cell);
                    hasColoredShell = true;
                }
                else {
                    TryFillShellList(cell);
                    hasShell = true;
                }
            }
            if (cell.block != null) {
                TryFillBlockList(cell);
                hasBlock = true;
            }
            if (cell.HasDirt) TryFillDirtList(cell);
            if (cell.chest != null) TryFillChestList(cell);
        }
    }

    /// <summary>
    /// Adds one entry for each distinct shell color seen.
    /// </summary>
    private void TryFillShellColorList(CellData cell) {
        if (shellColorDict == null) shellColorDict = new Dictionary<ColorLibItem, bool>();
        if (shellColorDict.ContainsKey(cell.shellColor) && shellColorDict[cell.shellColor]) return;

        shellColorDict[cell.shellColor] = true;
    }

    /// <summary>
    /// Marks the cell's shell element, then every element reached through nextCellElement, until
    /// GetItem returns null or an already-marked element is met. Example: shell A whose next is B,
    /// whose next resolves to null, marks A and B; a later cell whose shell is B stops at once.
    /// Stopping on a marked element also ends a chain that loops back on itself.
    /// </summary>
    private void TryFillColoredShellList(CellData cell) {
        if (coloredShellLibItemDict == null) coloredShellLibItemDict = new Dictionary<CellElementLibItem, bool>();
        if (coloredShellLibItemDict.ContainsKey(cell.shell) && coloredShellLibItemDict[cell.shell]) return;

        coloredShellLibItemDict[cell.shell] = true;
        CellElementLibItem elex = CellElementLibrary.instance.GetItem(cell.shell.nextCellElement);

        while (elex != null) {
            if (coloredShellLibItemDict.ContainsKey(elex) && coloredShellLibItemDict[elex]) break;
            coloredShellLibItemDict[elex] = true;
            elex = CellElementLibrary.instance.GetItem(elex.nextCellElement);
        }
    }

    /// <summary>
    /// Uses the same chain walk as TryFillColoredShellList, applied to shellDict.
    /// </summary>
    private void TryFillShellList(CellData cell) {
        if (shellDict == null) shellDict = new Dictionary<CellElementLibItem, bool>();
        if (shellDict.ContainsKey(cell.shell) && shellDict[cell.shell]) return;

        shellDict[cell.shell] = true;
        CellElementLibItem elex = CellElementLibrary.instance.GetItem(cell.shell.nextCellElement);

        while (elex != null) {
            if (shellDict.ContainsKey(elex) && shellDict[elex]) break;
            shellDict[elex] = true;
            elex = CellElementLibrary.instance.GetItem(elex.nextCellElement);
        }
    }

    /// <summary>
    /// Uses the same chain walk, over blockDict.
    /// </summary>
    private void TryFillBlockList(CellData cell) {
        if (blockDict == null) blockDict = new Dictionary<CellElementLibItem, bool>();
        if (blockDict.ContainsKey(cell.block) && blockDict[cell.block])  return;

        blockDict[cell.block] = true;
        CellElementLibItem elex = CellElementLibrary.instance.GetItem(cell.block.nextCellElement);

        while (elex != null) {
            if (blockDict.ContainsKey(elex) && blockDict[elex]) break;
            blockDict[elex] = true;
            elex = CellElementLibrary.instance.GetItem(elex.nextCellElement);
        }
    }

    /// <summary>
    /// Uses the same chain walk, over dirtDict, starting from cell.dirt.
    /// </summary>
    private void TryFillDirtList(CellData cell) {
        if (dirtDict == null) dirtDict = new Dictionary<CellElementLibItem, bool>();
        if (dirtDict.ContainsKey(cell.dirt) && dirtDict[cell.dirt]) return;

        dirtDict[cell.dirt] = true;
        CellElementLibItem elex = CellElementLibrary.instance.GetItem(cell.dirt.nextCellElement);

        while (elex != null) {
            if (dirtDict.ContainsKey(elex) && dirtDict[elex]) break;
            dirtDict[elex] = true;
            elex = CellElementLibrary.instance.GetItem(elex.nextCellElement);
        }
    }

    /// <summary>
    /// Uses the same chain walk, over chestDict.
    /// </summary>
    private void TryFillChestList(CellData cell) {
        if (chestDict == null) chestDict = new Dictionary<CellElementLibItem, bool>();
        if (chestDict.ContainsKey(cell.chest) && chestDict[cell.chest]) return;

        chestDict[cell.chest] = true;
        CellElementLibItem elex = CellElementLibrary.instance.GetItem(cell.chest.nextCellElement);

        while (elex != null) {
            if (chestDict.ContainsKey(elex) && chestDict[elex]) break;
            chestDict[elex] = true;
            elex = CellElementLibrary.instance.GetItem(elex.nextCellElement);
        }
    }

    /// <summary>
    /// Sets the dictionaries back to null so the next Load recreates them lazily.
    /// </summary>
    public void Clear() {
        hasHungryCat = false;
        hasBlock = false;
        hasFloor = false;
        hasShell = false;
        hasChameleon = false;
        hasFetter = false;
        hasPortal = false;
        hasQuicksand = false;
        hasTornado = false;
        hasColoredShell = false;
        hasRuneReciever = false;
        hasPortalConverter = false;
        blockDict = null;
        shellDict = null;
        shellColorDict = null;
        dirtDict = null;
        chestDict = null;
        coloredShellLibItemDict = null;
    }
}
