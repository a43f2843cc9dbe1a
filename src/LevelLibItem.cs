/*
 * Holds the configuration of one level as loaded into the library, together with small record
 * types for its field cells, portal and color-shell cell parts, preset gem fills and move
 * restriction. LevelLibItem turns its type and winning-action strings and its generator IDs into
 * typed flags. It looks up conditions through LevelConditions.allConditions and derives a star
 * count from its grading thresholds. The record types that take a JToken read their own fields
 * from JSON, and the cell and fill records can shift their coordinates by an offset through
 * TranslatePos.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[Serializable]
public class LevelLibItem : BaseLibItem
{
    #region Constants

    /// <summary>
    /// The type field is compared against these strings by the is...Type getters and by
    /// LevelLibrary when it indexes levels by dot.
    /// </summary>
    public static string TYPE_USUAL = "usual";
    public static string TYPE_BONUS = "bonus";
    public static string TYPE_SPECIAL = "special";
    public static string TYPE_ADV = "advertising";
    public static string TYPE_REPLACE = "mobile";

    /// <summary>
    /// HasGeneratorID looks for these values in specialGeneratorIDs.
    /// </summary>
    public static int ID_MOVABLE_GARBAGE_GENERATOR = 1;
    public static int ID_ANTILINE_GARBAGE_GENERATOR = 2;
    public static int ID_TIMER_BOMB_GENERATOR = 3;
    public static int ID_WHIRL_GENERATOR = 5;
    public static int ID_TORNADO_GENERATOR = 6;
    public static int ID_SNITCH_GENERATOR = 7;
    public static int ID_BUBBLE_GENERATOR = 8;

    /// <summary>
    /// winningAction is compared against these two strings by isWinningActionLine and
    /// isWinningActionClew.
    /// </summary>
    public static string WINNING_ACTION_LINE = "line";
    public static string WINNING_ACTION_CLEW = "clew";

    #endregion

    #region Serializable fields

    [SerializeField]
    public Drops dropsPoints1;

    [SerializeField]
    public Drops dropsPoints2;

    [SerializeField]
    public Drops dropsPoints3;

    [SerializeField]
    public Needs needs;

    [SerializeField]
    public string type;

    [SerializeField]
    public List<int> gradingPoints;

    [SerializeField]
    public List<int> colors;

    [SerializeField]
    public int tornadoDelay = 1;

    [SerializeField]
    public int tornadoPeriod = 1;

    [SerializeField]
    public LevelRestriction restriction;

    [SerializeField]
    public List<int> boostBeforeStarts;

    [SerializeField]
    public List<int> boostAfterStarts;

    [SerializeField]
    public List<int> boostAfterLosing;

    [SerializeField]
    public List<CustomFillColorStruct> customFillColors;

    [SerializeField]
    public bool isFreeGreneration;

    [SerializeField]
    public int globalMapID;

    [SerializeField]
    public int dotID;

    [SerializeField]
    public string winningAction;

    [SerializeField]
    public bool isGenerateMovableGarbage;

    [SerializeField]
    public string additionalDescription;

    [SerializeField]
    public List<int> specialGeneratorIDs;

    [SerializeField]
    public int whirlMaxCount = int.MaxValue;

    [SerializeField]
    public int whirlOnFieldCount = int.MaxValue;

    [SerializeField]
    public LevelConditions conditions;

    [SerializeField]
    public int rowCount;

    [SerializeField]
    public int colCount;

    [SerializeField]
    public int rowOffset;

    [SerializeField]
    public int colOffset;

    [SerializeField]
    public List<FieldCellStruct> cells;

    [SerializeField]
    public int timerBombMaxInterval;

    [SerializeField]
    public int timerBombTurnsCount;

    [SerializeField]
    public bool generateTimerBombs;

    [SerializeField]
    public int bubbleLayerCount = 1;

    #endregion

    public int totalSnitches;

    public int aliveSnitches;

    public float probabilitySnitches;

    [SerializeField]
    public float whirlProbability;

    [SerializeField]
    public float bubbleProbability;

    [SerializeField]
    public int replaceLvlID;

    #region Methods

    /// <summary>
    /// Scans allConditions, which rebuilds the combined list on every call, and returns the first
    /// condition whose type equals conditionType, or null when none matches.
    /// </summary>
    public BaseLevelCondition FindCondition(int conditionType)
    {
        foreach(BaseLevelCondition condition in conditions.allConditions)
        {
            if(condition.type == conditionType) return condition;
        }
        return null;
    }

    /// <summary>
    /// MapLibrary.GetItem falls back to the nearest lower existing map id, so a globalMapID with no
    /// map of its own still yields a world. The result is 0 only when that lookup returns null.
    /// </summary>
    public int worldID
    {
        get
        {
            var map = MapLibrary.instance.GetItem(globalMapID);
            return map != null ? map.worldID : 0;
        }
    }

    public bool isWinningActionLine
    {
        get { return winningAction == WINNING_ACTION_LINE; }
    }

    public bool isWinningActionClew
    {
        get { return winningAction == WINNING_ACTION_CLEW; }
    }

    /// <summary>
    /// True when id appears anywhere in specialGeneratorIDs; the list must not be null.
    /// </summary>
    public bool HasGeneratorID(int id)
    {
        return specialGeneratorIDs.IndexOf(id) >= 0 ? true : false;
    }

    public bool isUsualType
    {
        get { return type == TYPE_USUAL; }
    }

    public bool isSpecialType
    {
        get { return type == TYPE_SPECIAL; }
    }

    public bool isBonusType
    {
        get { return type == TYPE_BONUS; }
    }

    public bool isAdvType
    {
        get { return type == TYPE_ADV; }
    }

    public bool isReplaceType 
    {
        get 
        { 
            return type == TYPE_REPLACE; 
        }
    }

    /// <summary>
    /// Walks the thresholds from the highest grade down and returns the first grade reached. With
    /// gradingPoints [100, 200, 300], 250 fails 300, passes 200 and returns 2, while 99 passes none
    /// and returns 0. gradingPoints needs at least GRADING_COUNT entries.
    /// </summary>
    public int GetCompleteStarsCount(int points)
    {
        for(int i=LevelLibrary.GRADING_COUNT-1; i>=0; i--)
        {
            if(points >= this.gradingPoints[i]) return i+1;
        }
        return 0;
    }

    #endregion
}

[Serializable]
public class FieldCellStruct
{
    #region Serializable fields

    [SerializeField]
    public int row;

    [SerializeField]
    public int col;

    [SerializeField]
    public CellPortalStruct portal;

    [SerializeField]
    public CellColorShellStruct colorShell;

    [SerializeField]
    public List<int> elements = new List<int>();

    #endregion

    #region Constructor

    /// <summary>
    /// Copies coordinates from the FieldMap, mapping its y to row and its x to col, and takes its
    /// element list, portal and color shell.
    /// </summary>
    public FieldCellStruct(FieldMap source)
    {
        this.row = source.y;
        this.col = source.x;
        this.elements = source.elements;
        this.portal = source.portal;
        this.colorShell = source.colorShell;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Subtracts the offsets in place: a cell at row 5, col 3 translated by (2, 1) moves to row 3,
    /// col 2. Calling it twice shifts the cell twice.
    /// </summary>
    public void TranslatePos(int rowDecrement, int colDecrement)
    {
        this.row -= rowDecrement;
        this.col -= colDecrement;
    }

    #endregion
}

[Serializable]
public class CellPortalStruct 
{
    [SerializeField]
    public int id;

    [SerializeField]
    public bool isInput;

    /// <summary>
    /// isInput is true only when the "type" text is exactly "input".
    /// </summary>
    public CellPortalStruct(JToken source)
    {
        id = (int)source["id"];
        isInput = source["type"].ToString() == "input";
    }
}

[Serializable]
public class CellColorShellStruct 
{
    [SerializeField]
    public int element;

    [SerializeField]
    public int color;

    public CellColorShellStruct(JToken source)
    {
        // The JSON "id" is stored as element.
        element = (int)source["id"];        
        color = (int)source["color_id"];
    }
}

[Serializable]
public class CustomFillColorStruct 
{
    [SerializeField]
    public int row;

    [SerializeField]
    public int col;

    [SerializeField]
    public int gem;

    [SerializeField]
    public int color;

    [SerializeField]
    public string isVerticalLine;

    /// <summary>
    /// JSON x becomes col and y becomes row. color_id, gem_id and is_vertical are optional; when a
    /// key is absent, color and gem stay 0 and isVerticalLine stays null.
    /// </summary>
    public CustomFillColorStruct(JToken source)
    {
        col = (int)source["x"];
        row = (int)source["y"];
        if(source["color_id"] != null)
            color = (int)source["color_id"];
        if(source["gem_id"] != null)
            gem = (int)source["gem_id"];
        if(source["is_vertical"] != null)
            isVerticalLine = source["is_vertical"].ToString();
    }

    public void TranslatePos(int rowDecrement, int colDecrement)
    {
        this.row -= rowDecrement;
        this.col -= colDecrement;
    }

    /// <summary>
    /// Looks the gem up in GemLibrary's guidable list on every access; the getters below each
    /// compare gem to a single GemLibrary id.
    /// </summary>
    public bool isRune
    {
        get { return GemLibrary.instance.guidableGemList.Contains(gem); }
    }

    public bool isLine
    {
        get { return gem == GemLibrary.ID_LINE; }
    }

    public bool isBomb
    {
        get { return gem == GemLibrary.ID_BOMB; }
    }

    public bool isColorBomb
    {
        get { return gem == GemLibrary.ID_COLOR_BOMB; }
    }

    public bool isBird
    {
        get { return gem == GemLibrary.ID_BIRD; }
    }

    public bool isTimerBomb
    {
        get { return gem == GemLibrary.ID_TIMER_BOMB; }
    }

    public bool isCatBomb
    {
        get { return gem == GemLibrary.ID_CAT_BOMB; }
    }

    public bool isSnitch
    {
        get { return gem == GemLibrary.ID_SNITCH; }
    }

    public bool isFish
    {
        get { return gem == GemLibrary.ID_FISH; }
    }

    public bool isMouse
    {
        get { return gem == GemLibrary.ID_MOUSE; }
    }
}

[Serializable]
public class LevelRestriction
{
    private static string TYPE_TURN = "on_count_action";

    [SerializeField]
    public string type;

    [SerializeField]
    public int value;

    /// <summary>
    /// A null source leaves type null and value 0, so isTurnType reports false.
    /// </summary>
    public LevelRestriction(JToken source)
    {
        if(source != null)
        {
            this.type = source["type"].ToString();
            this.value = (int)source["value"];
        }
    }

    #region Getters

    public bool isTurnType
    {
        get { return this.type == TYPE_TURN; }
    }

    #endregion
}
