using UnityEngine;

/// <summary>
/// The pools of one shell's clips: the shell, and the parts that fly off in front when it breaks.
/// </summary>
public class ShellContent
{
    public ShellContent(GameObject prefab, string id)
    {
        this.shellHelper = new MovieClipPoolHelper(prefab, "shell_" + id);
        this.partsFront = new MovieClipPoolHelper(prefab, "shell_parts_front_" + id);
    }

    public MovieClipPoolHelper shellHelper { get; private set; }
    public MovieClipPoolHelper partsFront { get; private set; }

    public void Clear()
    {
        this.shellHelper.Clear();
        this.partsFront.Clear();
    }
}
