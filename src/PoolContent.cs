/*
 * Holds pooled visual content for each gem color. GemContent and ClewContent wrap
 * MovieClipPoolHelper pools named from an id. ColorContent builds one of each gem-type content for
 * its color plus one ShellContent per colored shell element. Every Clear empties its pools, and
 * ColorContent forwards both Clear and shell preloading to everything it owns.
 */
using System.Collections.Generic;
using UnityEngine;

public class GemContent {
	public GemContent(GameObject prefab, int id) {
		// The pool name is "gem_" plus the id; for example, id 3 gives "gem_3".
		this.gemHelper = new MovieClipPoolHelper(prefab,"gem_"+id);
	}

	public MovieClipPoolHelper gemHelper {get; private set;}

	public void Preload(int count) {
		this.gemHelper.Fill(count);
	}

    public void Clear() {
        this.gemHelper.Clear();
    }
}

public class ClewContent {
	public ClewContent(GameObject prefab, int id) {
		this.gemHelper = new MovieClipPoolHelper(prefab,"klubok_gem_"+id);
		this.blastHelper = new MovieClipPoolHelper(prefab,"klubok_blast_"+id);
	}

	public MovieClipPoolHelper gemHelper { get; private set; }
	public MovieClipPoolHelper blastHelper { get; private set; }

	public void Clear() {
		this.gemHelper.Clear();
		this.blastHelper.Clear();
	}
}

public class ColorContent {
	public ColorContent(ColorLibItem color) {
		// The gem-type contents share the "Gems/gems" prefab; the shell contents use the separate
		// prefab loaded below.
		GameObject prefab = Resources.Load<GameObject>("Gems/gems");
		this.gem = new GemContent(prefab, color.id);
		this.clew = new ClewContent(prefab, color.id);
		this.bird = new BirdContent(prefab, color.id);
		this.timerbomb = new TimerBombContent(prefab, color.id);
        this.fish = new FishContent(prefab, color.id);

        ShellContent shellContent = null;
        prefab = Resources.Load<GameObject>("SpecialTiles/specialTiles");
        // shellDict is keyed by shell element id, which is the key GetShell searches by.
        foreach (var item in CellElementLibrary.instance.colorShellItems) {
            shellContent = new ShellContent(prefab, GetShellID(item, color));
            this.shellDict[item.id] = shellContent;
        }
    }

    /// <summary>
    /// Returns the shell id string for shell element 16 or 17 combined with a color; for example,
    /// lib 17 with color 3 gives "23". Lib 16 with an unlisted color falls through to the last line
    /// and gets "18", lib 17 uses its default "19", and any other lib id gets "19".
    /// </summary>
    private string GetShellID(CellElementLibItem lib, ColorLibItem color) {
        if (lib.id == 16) {
            switch (color.id) {
                case 1: return "18"; // red    R_WOOD
                case 2: return "20"; // orange O_WOOD
                case 3: return "22"; // yellow Y_WOOD
                case 4: return "24"; // green  G_WOOD
                case 5: return "26"; // blue   B_WOOD
                case 6: return "28"; // violett V_WOOD
                case 7: return "34"; // rainbow
                case 8: return "30";
                case 10: return "32"; // H_WOOD
            }
        } else if (lib.id == 17) {
            switch (color.id) {
                case 1: return "19"; // red    R_METAL
                case 2: return "21"; // orange O_METAL
                case 3: return "23"; // yellow Y_METAL
                case 4: return "25"; // green  G_METAL
                case 5: return "27"; // blue   B_METAL
                case 6: return "29"; // violett V_METAL
                case 7: return "35"; // rainbow
                case 8: return "31";
                case 10: return "33"; // H_METAL
                default: return "19";
            }
        }
        return lib.id == 16 ? "18" : "19";
    }

    /// <summary>
    /// Linear search by element id; returns null when no shell content was built for that id.
    /// </summary>
    public ShellContent GetShell(CellElementLibItem lib) {
        foreach (var kvp in shellDict) {
            if (kvp.Key == lib.id) return kvp.Value;
        }
        return null;
    }

	public GemContent gem {get; private set;}
	public ClewContent clew { get; private set; }
	public BirdContent bird {get; private set;}
	public TimerBombContent timerbomb {get; private set;}
    public FishContent fish { get; private set; }

    /// <summary>
    /// Preloads only the partsFront pool of each shell.
    /// </summary>
    public void FillShells(int count) {
        foreach (var shellContent in shellDict.Values) {
            shellContent.partsFront.Fill(count);
        }
    }

	public void Clear() {
		this.gem.Clear();
		this.clew.Clear();
        this.bird.Clear();
        this.timerbomb.Clear();
        this.fish.Clear();

        foreach (var shellContent in shellDict.Values) {
            shellContent.Clear();
        }
    }

    private Dictionary<int, ShellContent> shellDict = new Dictionary<int, ShellContent>();
}
