/*
 * Loads the specialTiles prefab from Resources once and builds seven clip pools from it, each
 * keyed by its clip name; Clear passes on to every pool.
 */
using UnityEngine;

/// <summary>
/// The pools of the cells' clips: the breaking of a shell, a block, dirt and a chest, the whirl,
/// the sand and the tornado.
/// </summary>
public class CellContent
{
    public CellContent()
    {
        // Resources.Load returns null when no asset is at this path, and each pool below then
        // receives that null.
        GameObject prefab = Resources.Load<GameObject>("SpecialTiles/specialTiles");
        this.shellBreak = new MovieClipPoolHelper(prefab, "shell_break");
        this.blockBreak = new MovieClipPoolHelper(prefab, "block_break");
        this.dirtBreak = new MovieClipPoolHelper(prefab, "dirt_break");
        this.chestOpen = new MovieClipPoolHelper(prefab, "chest_open");
        this.whirl = new MovieClipPoolHelper(prefab, "whirl");
        this.quicksand = new MovieClipPoolHelper(prefab, "quicksand");
        this.tornado = new MovieClipPoolHelper(prefab, "tornado");
    }

    public MovieClipPoolHelper shellBreak { get; private set; }
    public MovieClipPoolHelper blockBreak { get; private set; }
    public MovieClipPoolHelper dirtBreak { get; private set; }
    public MovieClipPoolHelper chestOpen { get; private set; }
    public MovieClipPoolHelper whirl { get; private set; }
    public MovieClipPoolHelper quicksand { get; private set; }
    public MovieClipPoolHelper tornado { get; private set; }

    /// <summary>
    /// Clears all seven pools in turn; the pool references stay assigned, since their setters are
    /// private and nothing here replaces them.
    /// </summary>
    public void Clear()
    {
        this.shellBreak.Clear();
        this.blockBreak.Clear();
        this.dirtBreak.Clear();
        this.chestOpen.Clear();
        this.whirl.Clear();
        this.quicksand.Clear();
        this.tornado.Clear();
    }
}
