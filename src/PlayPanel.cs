using System;
using System.Collections.Generic;
using System.Linq;
using PFExtensions;
using UnityEngine;

/// <summary>
/// The board being played: the player's taps and drags, the swap (and its swap-back when nothing
/// matches), the matches and the special gems they make, the blasts, the combos of two special
/// gems, the hits on the cells' elements, the falls and the refill, the cascades, the turn's end
/// (timer bombs, sand, tornados, chameleons, snitches), the score and the turns, and the level's
/// end. It shows the score, the turns left and the goals left.
/// </summary>
public class PlayPanel : MonoBehaviour
{
    #region Constants

    public static int CELL_WIDTH = 76;
    public static int CELL_HEIGHT = 76;
    public static float PlayPanelScale = 1f;

    /// <summary>
    /// The turns the additional-moves offer gives.
    /// </summary>
    private const int ADDITIONAL_TURNS = 5;

    /// <summary>
    /// The gem that adds Controls.extraTimeBonus seconds on a time level when it goes.
    /// </summary>
    private const int GEM_EXTRA_TIME = 5;

    /// <summary>
    /// The time the removed gems take to blow before the others fall.
    /// </summary>
    private const float BLOW_DELAY = 0.25f;

    private const float WIN_WINDOW_DELAY = 1f;

    /// <summary>
    /// The boosts the play panel's buttons use during the level (the level's boostAfterStarts).
    /// </summary>
    private const int BOOST_HAMMER = 1;
    private const int BOOST_CAT_BOMB = 5;
    private const int BOOST_PAW = 6;
    private const int BOOST_WHIP = 10;
    private const int BOOST_SHUFFLE = 11;

    private enum HitKind
    {
        Match,
        Blast,
        LineBlast,
        Adjacent
    }

    #endregion

    #region Statics

    public static PlayPanel instance { get; private set; }

    /// <summary>
    /// When the level started (Time.realtimeSinceStartup), for the play time the win logs.
    /// </summary>
    public static float levelTimeStart;

    /// <summary>
    /// Matches the player's own swaps made, and all matches of the level (with the cascades).
    /// </summary>
    public static int match3Self;
    public static int match3All;

    /// <summary>
    /// Whether the idle hint may show a possible move.
    /// </summary>
    public static bool canShowAvailableTurn = true;

    #endregion

    #region Fields

    [SerializeField]
    public CellsLayer cellsLayer;

    [SerializeField]
    private GemsLayer gemsLayer;

    [SerializeField]
    private UILabel scoreLabel;

    [SerializeField]
    private UILabel starsLabel;

    [SerializeField]
    private UILabel turnsLabel;

    [SerializeField]
    private UILabel goalsLabel;

    [SerializeField]
    private GameObject pauseButton;

    /// <summary>
    /// The grid of the boost buttons, and the button each is copied from (its children: icon,
    /// countLabel, selection).
    /// </summary>
    [SerializeField]
    private UIGrid boostsGrid;

    [SerializeField]
    private GameObject boostButtonPrefab;

    public List<IvyMechanics> ivyMechanicsList = new List<IvyMechanics>();

    public bool isPaused { get; private set; }

    /// <summary>
    /// Set once the level is won or lost.
    /// </summary>
    public bool isFinished { get; private set; }

    private LevelData level;
    private LevelScene scene;

    private List<string> interactionLocks = new List<string>();

    /// <summary>
    /// Set while a swap, its cascade and the turn's end are played.
    /// </summary>
    private bool isBusy;

    private GemData selectedGem;

    /// <summary>
    /// The boost chosen on its button that waits for its target on the board (0: none).
    /// </summary>
    private int activeBoost;

    private Dictionary<int, GameObject> boostButtons = new Dictionary<int, GameObject>();

    private float idleTime;

    private int pendingAnimations;
    private Action onAnimationsDone;

    private bool turnMade;
    private bool sandHitThisTurn;
    private bool needGravity;
    private bool needShuffle;

    private List<GemData> pendingSecondaryBombs = new List<GemData>();
    private Dictionary<int, int> spawnCountByCol = new Dictionary<int, int>();

    private int turnsSinceBird;
    private int turnsSinceTimerBomb;
    private int turnNumber;
    private int whirlsGenerated;

    private bool levelHasGenerators;

    private HungryCatData hungryCat;
    private List<SnitchMechanics> snitchGenerators = new List<SnitchMechanics>();

    #endregion

    #region Life cycle

    private void Awake()
    {
        instance = this;
        if (pauseButton != null)
        {
            UIEventListener.Get(pauseButton).onClick += OnPauseClick;
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
        if (level != null)
        {
            UserData.instance.onBoostCountChange -= UpdateBoostButtons;
        }
    }

    /// <summary>
    /// Builds the board of the level: its data (the cells, then the gems), the cells' and the
    /// gems' views and the mechanics, and starts counting.
    /// </summary>
    public void Load(LevelData level, LevelScene scene)
    {
        this.level = level;
        this.scene = scene;

        level.onShellCountChange += OnGoalCountChange;
        level.onFeedCatCollectedCountChange += OnGoalCountChange;

        level.Load();

        foreach (CellData cell in level.cells.list)
        {
            if (cell.hasGenerator)
            {
                levelHasGenerators = true;
            }
            if (cell.hasHungryCatPosition && hungryCat == null)
            {
                hungryCat = new HungryCatData(cell, level.feedCatCondition != null ? level.feedCatCondition.value : 0);
                ContentHelper.instance.InitHungryCat(hungryCat.phaseCount);
            }
        }

        WrapBubbleStartGems();

        cellsLayer.Create(level);
        gemsLayer.Create(level, scene);

        snitchGenerators = new List<SnitchMechanics>(GetComponents<SnitchMechanics>());

        levelTimeStart = Time.realtimeSinceStartup;
        match3Self = 0;
        match3All = 0;
        canShowAvailableTurn = true;
        isFinished = false;
        isBusy = false;
        // A board that starts with no move is shuffled once the play begins.
        needShuffle = !level.gems.CheckHasMoves();
        CreateBoostButtons();
        UpdateHud();
    }

    /// <summary>
    /// The gems the level puts at its bubble start cells begin in a bubble; a bubble piece of the
    /// layout is a gem of a level colour in a bubble, as the generated ones are.
    /// </summary>
    private void WrapBubbleStartGems()
    {
        foreach (CellData cell in level.cells.list)
        {
            bool isBubblePiece = cell.gem != null && GemLibrary.instance.IsBubbleItem(cell.gem.libItem);
            if (isBubblePiece)
            {
                cell.gem.LoadSimple(level.GetRandomLevelColor());
            }
            if ((cell.hasBubbleStartPosition || isBubblePiece) && cell.gem != null && cell.gem.libItem.isColored)
            {
                cell.gem.bubble = new BubbleController(level.levelLib.bubbleLayerCount);
            }
        }
    }

    private void Update()
    {
        if (level == null)
        {
            return;
        }

        if (isPaused || isFinished)
        {
            return;
        }

        // A time level's seconds run while no window is open; when they are out and the board is
        // still, the level ends as one out of turns does.
        if (level.isTimeLevel && WindowsManager.instance.GetOpenWindowsCount() == 0)
        {
            level.timeLeft = Mathf.Max(0f, level.timeLeft - Time.deltaTime);
            UpdateHud();
            if (level.timeLeft <= 0 && !isBusy)
            {
                isBusy = true;
                EndTurn();
            }
        }

        if (needShuffle && !isBusy && interactionLocks.Count == 0)
        {
            needShuffle = false;
            isBusy = true;
            Shuffle();
        }

        if (needGravity && !isBusy)
        {
            needGravity = false;
            isBusy = true;
            RunGravity(() => ResolveStep(null));
        }

        UpdateHint();
    }

    #endregion

    #region Pause and locks

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    /// <summary>
    /// Plays the level again from its start.
    /// </summary>
    public void Replay()
    {
        isPaused = false;
        GlobalSceneManager.instance.ShowLevel(level.levelLib, new List<int>());
    }

    public void AddInteractionLock(string lockName)
    {
        interactionLocks.Add(lockName);
    }

    /// <summary>
    /// Removes one lock of that name; a name not locked is ignored.
    /// </summary>
    public void RemoveInteractionLock(string lockName)
    {
        interactionLocks.Remove(lockName);
    }

    private bool CanInteract()
    {
        return !isPaused && !isBusy && !isFinished && interactionLocks.Count == 0 && level != null;
    }

    private void OnPauseClick(GameObject button)
    {
        if (isFinished)
        {
            return;
        }
        Pause();
        WindowsManager.instance.ShowSettings();
    }

    #endregion

    #region Input

    /// <summary>
    /// A tap on a gem: the first selects it, a tap on a neighbour swaps the two, a tap on the same
    /// gem or on one farther away changes the selection.
    /// </summary>
    public void OnGemClick(GemData gem)
    {
        if (!CanInteract() || gem.cell == null)
        {
            return;
        }
        idleTime = 0f;

        if (activeBoost != 0)
        {
            OnBoostTarget(gem.cell);
            return;
        }

        if (GemLibrary.instance.IsSnitchItem(gem.libItem) && GemsLayer.gemViews.ContainsKey(gem))
        {
            gemsLayer.AnimateSnitchClick(gem);
        }

        if (selectedGem == null)
        {
            Select(gem);
        }
        else if (selectedGem == gem)
        {
            Deselect();
        }
        else if (selectedGem.cell != null && selectedGem.cell.IsNeighbor(gem.cell))
        {
            GemData first = selectedGem;
            Deselect();
            TrySwap(first, gem);
        }
        else
        {
            Deselect();
            Select(gem);
        }
    }

    /// <summary>
    /// A drag of a gem toward a neighbour swaps the two.
    /// </summary>
    public void OnGemDrag(GemData gem, int dRow, int dCol)
    {
        if (!CanInteract() || gem.cell == null)
        {
            return;
        }
        idleTime = 0f;
        Deselect();
        CellData target = GetCell(gem.cell.row + dRow, gem.cell.col + dCol);
        if (target != null && target.gem != null)
        {
            TrySwap(gem, target.gem);
        }
    }

    public void OnCellClick(CellData cell)
    {
        if (activeBoost != 0 && activeBoost != BOOST_PAW && CanInteract())
        {
            OnBoostTarget(cell);
        }
        else if (cell.gem != null)
        {
            OnGemClick(cell.gem);
        }
    }

    private void Select(GemData gem)
    {
        if (!gem.cell.TestAllowsSwapOutGem() || !GemsLayer.gemViews.ContainsKey(gem))
        {
            return;
        }
        selectedGem = gem;
        gemsLayer.VisibleSelection(gem, true);
    }

    private void Deselect()
    {
        if (selectedGem != null && GemsLayer.gemViews.ContainsKey(selectedGem))
        {
            gemsLayer.VisibleSelection(selectedGem, false);
        }
        selectedGem = null;
    }

    private CellData GetCell(int row, int col)
    {
        if (row < 0 || col < 0 || row >= level.cells.rowCount || col >= level.cells.colCount)
        {
            return null;
        }
        return level.cells.matrix[row][col];
    }

    #endregion

    #region Swap

    /// <summary>
    /// Two special gems that combine swap and blast together; otherwise the swap stays only when
    /// it makes a match, and a swap that makes none goes back and costs no turn.
    /// </summary>
    private void TrySwap(GemData first, GemData second)
    {
        if (!first.cell.TestAllowsSwapOutGem() || !second.cell.TestAllowsSwapOutGem()
            || !GemsLayer.gemViews.ContainsKey(first) || !GemsLayer.gemViews.ContainsKey(second))
        {
            return;
        }

        isBusy = true;

        if (GemLibrary.instance.TestItemsCanMakeComboSwap(first.libItem, second.libItem))
        {
            CellData firstCell = first.cell;
            CellData secondCell = second.cell;
            gemsLayer.AnimateSwap(first, second, () =>
            {
                level.gems.Swap(first, second);
                UseTurn();
                RunCombo(first, second, firstCell, secondCell);
            });
            return;
        }

        // Only a line through one of the two swapped gems keeps the swap: the board may start with a line of its own.
        level.gems.Swap(first, second);
        bool hasMatch = FindMatches().Any(group => group.cells.Contains(first.cell) || group.cells.Contains(second.cell));
        level.gems.Swap(first, second);

        if (!hasMatch)
        {
            gemsLayer.AnimateSwap(first, second, () =>
            {
                isBusy = false;
            }, true);
            return;
        }

        gemsLayer.AnimateSwap(first, second, () =>
        {
            level.gems.Swap(first, second);
            UseTurn();
            match3Self++;
            ResolveStep(new List<CellData>() { first.cell, second.cell });
        });
    }

    private void UseTurn()
    {
        level.useTurns++;
        turnMade = true;
        sandHitThisTurn = false;
        UpdateHud();
    }

    #endregion

    #region Boosts

    /// <summary>
    /// A button for each boost of the level the player may use (a locked one has none), with the
    /// count the player has ("+" with none: the tap offers to buy one).
    /// </summary>
    private void CreateBoostButtons()
    {
        if (boostsGrid == null || boostButtonPrefab == null || level.levelLib.boostAfterStarts == null)
        {
            return;
        }
        foreach (int id in level.levelLib.boostAfterStarts)
        {
            BoostLibItem boost = BoostLibrary.instance.GetItem(id);
            if (boost == null || !boost.needs.TestIsPlayerMeets(UserData.instance))
            {
                continue;
            }
            GameObject button = NGUITools.AddChild(boostsGrid.gameObject, boostButtonPrefab);
            button.name = "boost_" + id;
            button.SetActive(true);
            button.transform.Find("icon").GetComponent<UISprite>().spriteName = boost.GetSpriteName();
            int boostId = id;
            UIEventListener.Get(button).onClick += b => OnBoostClick(boostId);
            boostButtons[id] = button;
        }
        boostsGrid.Reposition();
        UserData.instance.onBoostCountChange += UpdateBoostButtons;
        UpdateBoostButtons();
    }

    private void UpdateBoostButtons()
    {
        foreach (KeyValuePair<int, GameObject> button in boostButtons)
        {
            int count = GetBoostCount(button.Key);
            button.Value.transform.Find("countLabel").GetComponent<UILabel>().text = count > 0 ? count.ToString() : "+";
            button.Value.transform.Find("selection").gameObject.SetActive(button.Key == activeBoost);
        }
    }

    private int GetBoostCount(int id)
    {
        int count;
        UserData.instance.boosts.TryGetValue(id, out count);
        return count;
    }

    /// <summary>
    /// A boost the player has is chosen (a second tap puts it back); the shuffle acts at once, the
    /// others on the cell tapped next. With none the buy window opens.
    /// </summary>
    private void OnBoostClick(int id)
    {
        if (!CanInteract())
        {
            return;
        }
        idleTime = 0f;
        Deselect();

        if (activeBoost == id || GetBoostCount(id) <= 0)
        {
            activeBoost = 0;
            UpdateBoostButtons();
            if (GetBoostCount(id) <= 0)
            {
                WindowsManager.instance.ShowBoostBuy(level.levelLib, id, UpdateBoostButtons);
            }
            return;
        }

        activeBoost = id;
        if (id == BOOST_SHUFFLE)
        {
            UseBoost(id);
            isBusy = true;
            Shuffle();
            return;
        }
        UpdateBoostButtons();
    }

    /// <summary>
    /// The chosen boost acts on the tapped cell: the hammer smashes its gem, the cat bomb blasts
    /// around it, the whip clears its row, and the paw swaps the gem tapped first with a neighbour
    /// tapped next. The boost costs one and no turn; the cascade plays as after a swap.
    /// </summary>
    private void OnBoostTarget(CellData cell)
    {
        int id = activeBoost;
        if (id == BOOST_PAW)
        {
            GemData gem = cell.gem;
            if (selectedGem == null || selectedGem == gem || !selectedGem.cell.IsNeighbor(cell))
            {
                Deselect();
                Select(gem);
                return;
            }
            GemData first = selectedGem;
            Deselect();
            if (!cell.TestAllowsSwapOutGem() || !GemsLayer.gemViews.ContainsKey(gem))
            {
                return;
            }
            UseBoost(id);
            isBusy = true;
            gemsLayer.AnimatePawSwap(first, gem, () =>
            {
                level.gems.Swap(first, gem);
                ResolveStep(new List<CellData>() { first.cell, gem.cell });
            });
            return;
        }

        UseBoost(id);
        isBusy = true;
        HitQueue hits = new HitQueue();
        if (id == BOOST_WHIP)
        {
            gemsLayer.AnimateWhipHit(cell, () =>
            {
                AddLine(hits, cell, false);
                RunHits(hits);
                AfterHits();
            });
            return;
        }
        if (id == BOOST_CAT_BOMB)
        {
            gemsLayer.BlowBomb(cell);
            AddArea(hits, cell, 1, HitKind.Blast);
        }
        else if (id == BOOST_HAMMER)
        {
            hits.Add(cell, HitKind.Blast);
        }
        RunHits(hits);
        AfterHits();
    }

    private void UseBoost(int id)
    {
        UserData.instance.boosts[id] = GetBoostCount(id) - 1;
        level.useBoost++;
        activeBoost = 0;
        UserData.instance.Save();
        UpdateBoostButtons();
    }

    #endregion

    #region Matches

    /// <summary>
    /// One line of three or more gems of a colour, across or down.
    /// </summary>
    public class MatchRun
    {
        public List<CellData> cells = new List<CellData>();
        public bool horizontal;
    }

    /// <summary>
    /// The runs that share gems, matched together.
    /// </summary>
    public class MatchGroup
    {
        public List<MatchRun> runs = new List<MatchRun>();
        public HashSet<CellData> cells = new HashSet<CellData>();
        public ColorLibItem color;
    }

    /// <summary>
    /// A gem takes part in matches when it has a colour and nothing hides or holds it (whirl,
    /// dirt, bubble, a mechanic's body).
    /// </summary>
    public static bool IsMatchable(CellData cell)
    {
        if (cell == null || !cell.enabled || cell.gem == null)
        {
            return false;
        }
        GemData gem = cell.gem;
        return gem.libItem.isColored && gem.color != null && !cell.hasWhirl && !cell.HasDirt
            && gem.bubble == null && !cell.isMechanicsBody;
    }

    /// <summary>
    /// All lines of three or more on the board, grouped by the gems they share (an L, a T or a
    /// cross is one group).
    /// </summary>
    public List<MatchGroup> FindMatches()
    {
        return FindMatches(level.cells);
    }

    /// <summary>
    /// The cell at index i of a row (horizontal) or a column.
    /// </summary>
    private static CellData CellInLine(CellListData cells, bool horizontal, int line, int i)
    {
        return horizontal ? cells.matrix[line][i] : cells.matrix[i][line];
    }

    public static List<MatchGroup> FindMatches(CellListData cells)
    {
        List<MatchRun> runs = new List<MatchRun>();

        // The rows first, then the columns: a run is three or more matchable gems of one colour in a line.
        foreach (bool horizontal in new[] { true, false })
        {
            int lineCount = horizontal ? cells.rowCount : cells.colCount, length = horizontal ? cells.colCount : cells.rowCount;
            for (int line = 0; line < lineCount; line++)
            {
                int i = 0;
                while (i < length)
                {
                    CellData start = CellInLine(cells, horizontal, line, i);
                    int end = i + 1;
                    if (IsMatchable(start))
                    {
                        while (end < length && IsMatchable(CellInLine(cells, horizontal, line, end)) && CellInLine(cells, horizontal, line, end).gem.color == start.gem.color)
                        {
                            end++;
                        }
                        if (end - i >= 3)
                        {
                            MatchRun run = new MatchRun() { horizontal = horizontal };
                            for (int k = i; k < end; k++)
                            {
                                run.cells.Add(CellInLine(cells, horizontal, line, k));
                            }
                            runs.Add(run);
                        }
                    }
                    i = end;
                }
            }
        }

        List<MatchGroup> groups = new List<MatchGroup>();
        foreach (MatchRun run in runs)
        {
            List<MatchGroup> touching = groups.Where(g => run.cells.Any(c => g.cells.Contains(c))).ToList();
            MatchGroup group = new MatchGroup() { color = run.cells[0].gem.color };
            foreach (MatchGroup other in touching)
            {
                group.runs.AddRange(other.runs);
                group.cells.UnionWith(other.cells);
                groups.Remove(other);
            }
            group.runs.Add(run);
            group.cells.UnionWith(run.cells);
            groups.Add(group);
        }
        return groups;
    }

    /// <summary>
    /// The special gem a group makes and its figure for the combo goals: five in a line makes a
    /// colour bomb, an L or a T a bomb, four in a line a line gem across the line. Three makes
    /// nothing (null).
    /// </summary>
    public static GemLibItem GetGroupSpecial(MatchGroup group, out bool isVertical, out int comboType)
    {
        isVertical = false;
        comboType = 0;
        int longest = group.runs.Max(r => r.cells.Count);
        bool hasHorizontal = group.runs.Any(r => r.horizontal);
        bool hasVertical = group.runs.Any(r => !r.horizontal);

        if (longest >= 5)
        {
            comboType = (int)ComboTypes.COMBO_TYPE_LINE_FIVE;
            return GemLibrary.instance.colorBombItem;
        }
        if (hasHorizontal && hasVertical)
        {
            comboType = (int)ComboTypes.COMBO_TYPE_FIVE;
            return GemLibrary.instance.bombItem;
        }
        if (longest == 4)
        {
            bool horizontal = group.runs.First(r => r.cells.Count == 4).horizontal;
            comboType = horizontal ? (int)ComboTypes.COMBO_TYPE_FOUR_HOR : (int)ComboTypes.COMBO_TYPE_FOUR_VER;
            isVertical = horizontal;
            return GemLibrary.instance.lineItem;
        }
        return null;
    }

    /// <summary>
    /// Where a group's special gem appears: at the swapped gem when it is in the group, else where
    /// the lines cross, else in the middle of the longest line.
    /// </summary>
    public static CellData GetGroupSpecialCell(MatchGroup group, List<CellData> swapCells)
    {
        if (swapCells != null)
        {
            foreach (CellData cell in swapCells)
            {
                if (group.cells.Contains(cell))
                {
                    return cell;
                }
            }
        }
        foreach (MatchRun run in group.runs)
        {
            foreach (MatchRun other in group.runs)
            {
                if (run != other && run.horizontal != other.horizontal)
                {
                    CellData cross = run.cells.FirstOrDefault(c => other.cells.Contains(c));
                    if (cross != null)
                    {
                        return cross;
                    }
                }
            }
        }
        MatchRun longest = group.runs.OrderByDescending(r => r.cells.Count).First();
        return longest.cells[longest.cells.Count / 2];
    }

    /// <summary>
    /// One step of the cascade: the matches on the board are taken off (the specials they make
    /// left in place), what they hit is hit, then the gems fall and the next step runs. With no
    /// match the turn ends.
    /// </summary>
    private void ResolveStep(List<CellData> swapCells)
    {
        if (isFinished)
        {
            return;
        }

        List<MatchGroup> groups = FindMatches();

        if (groups.Count == 0)
        {
            if (pendingSecondaryBombs.Count > 0)
            {
                BlowSecondaryBombs();
                return;
            }
            if (CollectRunes())
            {
                AfterHits();
                return;
            }
            EndTurn();
            return;
        }

        match3All += groups.Count;

        HitQueue hits = new HitQueue();
        List<KeyValuePair<CellData, GemData>> specials = new List<KeyValuePair<CellData, GemData>>();

        foreach (MatchGroup group in groups)
        {
            bool isVertical;
            int comboType;
            GemLibItem special = GetGroupSpecial(group, out isVertical, out comboType);
            CellData specialCell = special != null ? GetGroupSpecialCell(group, swapCells) : null;
            if (specialCell != null && !GemLibrary.instance.IsSimpleItem(specialCell.gem.libItem))
            {
                // A special gem in the group blasts; the new one takes a simple gem's place.
                specialCell = group.cells.FirstOrDefault(c => GemLibrary.instance.IsSimpleItem(c.gem.libItem) && !c.hasFetter && !(c.mechanics is IvyMechanics));
            }

            if (comboType != 0)
            {
                level.AddCombo(comboType, group.color);
            }

            foreach (CellData cell in group.cells)
            {
                if (cell == specialCell && !cell.hasFetter && !(cell.mechanics is IvyMechanics))
                {
                    continue;
                }
                hits.Add(cell, HitKind.Match);
            }
            foreach (CellData cell in group.cells)
            {
                foreach (CellData neighbor in cell.GetNeighborsList(false))
                {
                    if (!group.cells.Contains(neighbor))
                    {
                        hits.Add(neighbor, HitKind.Adjacent);
                    }
                }
            }

            if (specialCell != null && specialCell.gem != null && !specialCell.hasFetter && !(specialCell.mechanics is IvyMechanics))
            {
                GemData gem = specialCell.gem;
                specials.Add(new KeyValuePair<CellData, GemData>(specialCell, gem));
                AddGemScore(gem, 1);
                level.AddCollectedColor(gem.color);
                if (specialCell.shell != null && specialCell.HitShell(gem.color))
                {
                    AddScore(Controls.instance.shellHitScore);
                }
                level.gems.TransformGem(gem, special, isVertical);
            }
        }

        RunHits(hits);

        foreach (KeyValuePair<CellData, GemData> special in specials)
        {
            if (GemsLayer.gemViews.ContainsKey(special.Value))
            {
                gemsLayer.ShowTransformation(special.Value);
            }
        }

        AfterHits();
    }

    /// <summary>
    /// After the hits: the blown gems go, then the rest fall and the cascade goes on.
    /// </summary>
    private void AfterHits()
    {
        UpdateHud();
        this.Invoke(BLOW_DELAY, () =>
        {
            RunGravity(() => ResolveStep(null));
        });
    }

    #endregion

    #region Hits

    /// <summary>
    /// The cells to hit in this step, each once, in the order they come (a blast adds its cells
    /// while the queue runs).
    /// </summary>
    private class HitQueue
    {
        public Queue<KeyValuePair<CellData, HitKind>> queue = new Queue<KeyValuePair<CellData, HitKind>>();
        public HashSet<CellData> hit = new HashSet<CellData>();
        public HashSet<CellData> adjacent = new HashSet<CellData>();

        public void Add(CellData cell, HitKind kind)
        {
            if (cell == null)
            {
                return;
            }
            if (kind == HitKind.Adjacent)
            {
                if (hit.Contains(cell) || adjacent.Contains(cell))
                {
                    return;
                }
                adjacent.Add(cell);
            }
            else
            {
                if (hit.Contains(cell))
                {
                    return;
                }
                hit.Add(cell);
            }
            queue.Enqueue(new KeyValuePair<CellData, HitKind>(cell, kind));
        }
    }

    private void RunHits(HitQueue hits)
    {
        while (hits.queue.Count > 0)
        {
            KeyValuePair<CellData, HitKind> item = hits.queue.Dequeue();
            if (item.Value == HitKind.Adjacent)
            {
                // A cell blasted or matched in this step takes no second, weaker hit.
                if (!hits.hit.Contains(item.Key))
                {
                    HitAdjacent(item.Key);
                }
            }
            else
            {
                HitCell(item.Key, item.Value, hits);
            }
        }
    }

    /// <summary>
    /// A match or a blast on a cell: a leg of the ivy is cleaned, a fetter or a whirl goes and
    /// frees its gem, a cover (block, chest, dirt) or sand takes the hit, a bubble loses a layer,
    /// and else the gem is taken off (its shell hit).
    /// </summary>
    private void HitCell(CellData cell, HitKind kind, HitQueue hits)
    {
        if (!cell.enabled && !cell.isMechanicsBody)
        {
            return;
        }

        IvyMechanics ivy = cell.mechanics as IvyMechanics;
        if (ivy != null)
        {
            if (!cell.isMechanicsBody)
            {
                ivy.CleanCell(cell);
                AddScore(Controls.instance.fetterHitScore);
            }
            return;
        }

        if (cell.isUntouchable)
        {
            return;
        }

        if (HitLayer(cell, true))
        {
            return;
        }

        GemData gem = cell.gem;
        if (gem == null)
        {
            return;
        }

        if (gem.bubble != null)
        {
            HitBubble(gem);
            return;
        }

        GemLibrary library = GemLibrary.instance;

        if (gem.libItem.isGuidable)
        {
            // A rune leaves only through a receiver.
            return;
        }

        if (kind == HitKind.LineBlast && library.IsAntilineGarbageItem(gem.libItem))
        {
            return;
        }

        int coef = 1;
        if (kind == HitKind.LineBlast)
        {
            coef = Controls.instance.lineHitScoreCoef;
        }
        else if (kind == HitKind.Blast)
        {
            coef = Controls.instance.bombHitScoreCoef;
        }

        if (library.IsBombItem(gem.libItem) || library.IsCatBombItem(gem.libItem))
        {
            // A bomb blasts around it, stays as a secondary bomb and blasts once more after the
            // fall.
            AddGemScore(gem, coef);
            level.AddCollectedColor(gem.color);
            HitShell(cell, gem);
            gemsLayer.BlowBomb(cell);
            level.gems.TransformGem(gem, library.secondaryBombItem);
            if (GemsLayer.gemViews.ContainsKey(gem))
            {
                gemsLayer.ShowTransformation(gem);
            }
            pendingSecondaryBombs.Add(gem);
            AddArea(hits, cell, 1, HitKind.Blast);
            return;
        }

        AddGemScore(gem, coef);
        level.AddCollectedColor(gem.color);
        HitShell(cell, gem);
        RemoveGem(gem);

        if (library.IsLineItem(gem.libItem))
        {
            gemsLayer.BlowLine(cell, gem.isVertical);
            AddLine(hits, cell, gem.isVertical);
        }
        else if (library.IsSecondaryBombItem(gem.libItem))
        {
            pendingSecondaryBombs.Remove(gem);
            gemsLayer.BlowBomb(cell);
            AddArea(hits, cell, 1, HitKind.Blast);
        }
        else if (library.IsColorBombItem(gem.libItem))
        {
            ColorLibItem color = GetMostCommonColor();
            if (color != null)
            {
                BlastColor(hits, cell, color);
            }
        }
        else if (library.IsClewItem(gem.libItem))
        {
            BlastClew(hits, cell, gem.color);
        }
    }

    /// <summary>
    /// Takes the top layer off the cell (a cover, quicksand, a fetter when fetters count, a
    /// whirl); false when the cell has none of them, so the hit goes on to its gem.
    /// </summary>
    private bool HitLayer(CellData cell, bool fetters)
    {
        if (cell.block != null || cell.chest != null || cell.HasDirt)
        {
            HitCover(cell);
            return true;
        }
        if (cell.hasQuicksand)
        {
            cell.hasQuicksand = false;
            sandHitThisTurn = true;
            AddScore(Controls.instance.quicksandHitScore);
            return true;
        }
        if (fetters && cell.hasFetter)
        {
            cell.hasFetter = false;
            AddScore(Controls.instance.fetterHitScore);
            return true;
        }
        if (cell.hasWhirl)
        {
            cell.hasWhirl = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Next to a match: covers, sand, whirls and bubbles take a hit, and the pieces that go only
    /// this way (garbage, snitches, mice) go.
    /// </summary>
    private void HitAdjacent(CellData cell)
    {
        if (!cell.enabled || cell.isUntouchable)
        {
            return;
        }
        if (HitLayer(cell, false))
        {
            return;
        }
        GemData gem = cell.gem;
        if (gem == null)
        {
            return;
        }
        if (gem.bubble != null)
        {
            HitBubble(gem);
            return;
        }
        GemLibrary library = GemLibrary.instance;
        if (library.IsMovableGarbageItem(gem.libItem) || library.IsAntilineGarbageItem(gem.libItem)
            || library.IsSnitchItem(gem.libItem) || library.IsMouseItem(gem.libItem))
        {
            RemoveGem(gem);
        }
    }

    private void HitCover(CellData cell)
    {
        bool isBlock = cell.block != null;
        bool isChest = !isBlock && cell.chest != null;
        cell.HitCover();
        if (isBlock)
        {
            AddScore(Controls.instance.blockHitScore);
        }
        if (isChest && cell.chest == null)
        {
            level.currentChestTreasureCount++;
            level.cells.currentChestCount--;
        }
    }

    private void HitShell(CellData cell, GemData gem)
    {
        if (cell.shell != null && cell.HitShell(gem.color))
        {
            AddScore(Controls.instance.shellHitScore);
        }
    }

    /// <summary>
    /// A bubble loses a layer; when it bursts the gem in it is free again.
    /// </summary>
    private void HitBubble(GemData gem)
    {
        if (gem.bubble.Hit())
        {
            gem.bubble = null;
            level.currentBurstBubbleCount++;
            if (GemsLayer.gemViews.ContainsKey(gem))
            {
                gemsLayer.TransformColor(gem, gem, null);
            }
        }
    }

    /// <summary>
    /// Takes a gem off the board, with what its kind does when it goes: a bird flies away, a
    /// timer bomb is defused, a fish goes to the cat, a snitch or a mouse is caught, an
    /// extra-time gem adds seconds to a time level.
    /// </summary>
    private void RemoveGem(GemData gem)
    {
        GemLibrary library = GemLibrary.instance;
        bool hasView = GemsLayer.gemViews.ContainsKey(gem);

        if (library.IsBirdItem(gem.libItem))
        {
            level.AddBirdCollected(gem.color);
            if (hasView)
            {
                gemsLayer.BirdFly(gem);
                hasView = false;
            }
        }
        else if (library.IsTimerBombItem(gem.libItem))
        {
            level.AddTimerBombDefused(gem);
        }
        else if (library.IsFishItem(gem.libItem))
        {
            level.fishCountToCollect = Math.Max(0, level.fishCountToCollect - 1);
            if (hungryCat != null)
            {
                hungryCat.Feed();
                if (hasView)
                {
                    gemsLayer.FeedCatByFish(gem, hungryCat);
                    hasView = false;
                }
            }
        }
        else if (library.IsSnitchItem(gem.libItem))
        {
            level.snitchManager.OnSnitchDestroyed();
        }
        else if (library.IsMouseItem(gem.libItem))
        {
            level.IncreaseMousesCollectedCount();
        }
        else if (library.IsMovableGarbageItem(gem.libItem))
        {
            AddScore(Controls.instance.movableGarbageHitScore);
        }
        else if (library.IsAntilineGarbageItem(gem.libItem))
        {
            AddScore(Controls.instance.antilineGarbageHitScore);
        }
        else if (gem.libItem.id == GEM_EXTRA_TIME && level.isTimeLevel)
        {
            level.timeLeft += Controls.instance.extraTimeBonus;
        }

        if (hasView)
        {
            gemsLayer.BlowGem(gem);
        }
        level.gems.RemoveGem(gem);
        gem.Cleanup();
        UpdateHud();
    }

    private void AddLine(HitQueue hits, CellData cell, bool isVertical)
    {
        if (isVertical)
        {
            for (int row = 0; row < level.cells.rowCount; row++)
            {
                hits.Add(level.cells.matrix[row][cell.col], HitKind.LineBlast);
            }
        }
        else
        {
            for (int col = 0; col < level.cells.colCount; col++)
            {
                hits.Add(level.cells.matrix[cell.row][col], HitKind.LineBlast);
            }
        }
    }

    private void AddArea(HitQueue hits, CellData cell, int radius, HitKind kind)
    {
        for (int row = cell.row - radius; row <= cell.row + radius; row++)
        {
            for (int col = cell.col - radius; col <= cell.col + radius; col++)
            {
                hits.Add(GetCell(row, col), kind);
            }
        }
    }

    /// <summary>
    /// Every gem of the colour is hit, each reached by its own blast from the bomb's cell.
    /// </summary>
    private void BlastColor(HitQueue hits, CellData bombCell, ColorLibItem color)
    {
        foreach (CellData cell in level.cells.list)
        {
            if (cell.gem != null && cell.gem.color == color && cell != bombCell)
            {
                gemsLayer.ShowColorBombBlast(bombCell, cell, c => { });
                hits.Add(cell, HitKind.Blast);
            }
        }
    }

    /// <summary>
    /// A clew throws its thread at Controls.blowClewCount gems of its colour.
    /// </summary>
    private void BlastClew(HitQueue hits, CellData clewCell, ColorLibItem color)
    {
        List<CellData> targets = level.cells.list.Where(c => c != clewCell && c.gem != null && c.gem.color == color && !hits.hit.Contains(c)).ToList();
        for (int i = 0; i < Controls.instance.blowClewCount && targets.Count > 0; i++)
        {
            CellData target = targets.GetRandomElement();
            targets.Remove(target);
            gemsLayer.ShowClewBlast(clewCell, color, target, c => { });
            AddScore(Controls.instance.clewHitScoreCoef);
            hits.Add(target, HitKind.Blast);
        }
    }

    private ColorLibItem GetMostCommonColor()
    {
        return level.cells.list.Where(c => c.gem != null && c.gem.color != null && c.gem.libItem.isColored)
            .GroupBy(c => c.gem.color)
            .OrderByDescending(g => g.Count())
            .Select(g => g.Key)
            .FirstOrDefault();
    }

    private void BlowSecondaryBombs()
    {
        HitQueue hits = new HitQueue();
        foreach (GemData gem in pendingSecondaryBombs.ToList())
        {
            if (gem.cell != null)
            {
                hits.Add(gem.cell, HitKind.Blast);
            }
        }
        pendingSecondaryBombs.Clear();
        RunHits(hits);
        AfterHits();
    }

    /// <summary>
    /// Runes that reached a receiver (or, on a level without receivers, the bottom of their
    /// column) are carried out for the guide goal.
    /// </summary>
    private bool CollectRunes()
    {
        bool hasReceivers = level.cells.list.Any(c => c.hasRuneReceiver);
        bool collected = false;
        foreach (CellData cell in level.cells.list)
        {
            GemData gem = cell.gem;
            if (gem == null || !gem.libItem.isGuidable)
            {
                continue;
            }
            bool atExit = hasReceivers ? cell.hasRuneReceiver : (cell.bottomCell == null || !cell.bottomCell.IsAllowsFallIn());
            if (!atExit)
            {
                continue;
            }
            level.AddRuneCollected(gem.libItem);
            AddScore(Controls.instance.runeGoalScore);
            if (GemsLayer.gemViews.ContainsKey(gem))
            {
                gemsLayer.CarryOutRune(gem);
            }
            level.gems.RemoveGem(gem);
            gem.Cleanup();
            collected = true;
        }
        return collected;
    }

    #endregion

    #region Combos

    /// <summary>
    /// Two swapped gems that combine (GemLibrary.TestItemsCanMakeComboSwap) blast together at the
    /// cell the first one came to.
    /// </summary>
    private void RunCombo(GemData first, GemData second, CellData firstFrom, CellData secondFrom)
    {
        GemLibrary library = GemLibrary.instance;
        HitQueue hits = new HitQueue();
        CellData center = first.cell;

        GemData colorBomb = library.IsColorBombItem(first.libItem) ? first : library.IsColorBombItem(second.libItem) ? second : null;
        GemData coin = library.IsCoinItem(first.libItem) ? first : library.IsCoinItem(second.libItem) ? second : null;

        if (coin != null)
        {
            // The coin flies on the way it was swapped, to the board's edge.
            GemData other = coin == first ? second : first;
            int dRow = coin.cell.row - other.cell.row;
            int dCol = coin.cell.col - other.cell.col;
            CellData coinCell = coin.cell;
            RemoveGem(coin);
            int row = coinCell.row;
            int col = coinCell.col;
            CellData last = coinCell;
            while (GetCell(row + dRow, col + dCol) != null)
            {
                row += dRow;
                col += dCol;
                last = GetCell(row, col);
                hits.Add(last, HitKind.Blast);
            }
            hits.Add(other.cell, HitKind.Blast);
            gemsLayer.BlowCoin(coinCell, dRow, dCol, last.row, last.col);
        }
        else if (colorBomb != null)
        {
            GemData other = colorBomb == first ? second : first;
            CellData bombCell = colorBomb.cell;
            RemoveGem(colorBomb);
            if (library.IsColorBombItem(other.libItem))
            {
                // Two colour bombs clear the whole board.
                gemsLayer.BlowBigBomb(bombCell);
                foreach (CellData cell in level.cells.list)
                {
                    hits.Add(cell, HitKind.Blast);
                }
            }
            else if (library.IsLineItem(other.libItem) || library.IsBombItem(other.libItem))
            {
                // Every gem of the other's colour turns into its kind, and all of them blast.
                ColorLibItem color = other.color;
                foreach (CellData cell in level.cells.list.ToList())
                {
                    GemData gem = cell.gem;
                    if (gem == null || gem.color != color || !library.IsSimpleItem(gem.libItem) || !IsMatchable(cell))
                    {
                        continue;
                    }
                    level.gems.TransformGem(gem, other.libItem, UnityEngine.Random.Range(0, 2) == 0);
                    if (GemsLayer.gemViews.ContainsKey(gem))
                    {
                        gemsLayer.ShowTransformation(gem);
                    }
                    gemsLayer.ShowColorBombBlast(bombCell, cell, c => { });
                    hits.Add(cell, HitKind.Blast);
                }
                hits.Add(other.cell, HitKind.Blast);
            }
            else
            {
                BlastColor(hits, bombCell, other.color);
                hits.Add(other.cell, HitKind.Blast);
            }
        }
        else if (library.IsLineItem(first.libItem) && library.IsLineItem(second.libItem))
        {
            // Two lines blast the row and the column through the cell.
            gemsLayer.BlowCross(center);
            RemoveGem(first);
            RemoveGem(second);
            AddLine(hits, center, true);
            AddLine(hits, center, false);
        }
        else if (library.IsBombItem(first.libItem) && library.IsBombItem(second.libItem))
        {
            // Two bombs make a big blast, two cells around.
            gemsLayer.BlowBigBomb(center);
            RemoveGem(first);
            RemoveGem(second);
            AddArea(hits, center, 2, HitKind.Blast);
        }
        else
        {
            // A bomb and a line blast three rows and three columns.
            gemsLayer.BlowTripleCross(center);
            RemoveGem(first);
            RemoveGem(second);
            for (int i = -1; i <= 1; i++)
            {
                CellData rowCell = GetCell(center.row + i, center.col);
                CellData colCell = GetCell(center.row, center.col + i);
                if (rowCell != null)
                {
                    AddLine(hits, rowCell, false);
                }
                if (colCell != null)
                {
                    AddLine(hits, colCell, true);
                }
            }
        }

        RunHits(hits);
        AfterHits();
    }

    #endregion

    #region Gravity

    private class FallMove
    {
        public GemData gem;
        public bool isNew;
        public int spawnRow;
        public bool throughPortal;
        public CellData portalSource;
    }

    /// <summary>
    /// Lets every gem fall as far as it can, straight down, through portals and, where nothing
    /// comes from above, slanted; generator cells put in new gems. Then plays the falls and calls
    /// back when the last gem lands.
    /// </summary>
    private void RunGravity(Action callback)
    {
        Dictionary<GemData, FallMove> moves = new Dictionary<GemData, FallMove>();
        spawnCountByCol.Clear();
        CellListData cells = level.cells;

        bool changed = true;
        int guard = 0;
        while (changed && guard < 1000)
        {
            changed = false;
            guard++;
            for (int row = cells.rowCount - 1; row >= 0; row--)
            {
                for (int col = 0; col < cells.colCount; col++)
                {
                    CellData cell = cells.matrix[row][col];
                    if (cell.gem != null || !cell.IsAllowsFallIn())
                    {
                        continue;
                    }
                    if (FillCell(cell, moves))
                    {
                        changed = true;
                    }
                }
            }
        }

        PlayFalls(moves.Values.ToList(), callback);
    }

    private bool FillCell(CellData cell, Dictionary<GemData, FallMove> moves)
    {
        CellData source = null;
        bool throughPortal = false;

        if (cell.hasPortal && !cell.hasPortalInput && cell.topPortalCell != null)
        {
            CellData entry = cell.topPortalCell;
            if (entry.gem != null && entry.IsAllowsVerticalFallOut())
            {
                source = entry;
                throughPortal = true;
            }
        }
        if (source == null && cell.topCell != null && !cell.topCell.hasPortalInput
            && cell.topCell.gem != null && cell.topCell.IsAllowsVerticalFallOut())
        {
            source = cell.topCell;
        }

        if (source != null)
        {
            MoveGem(source.gem, cell, moves, throughPortal ? source : null);
            return true;
        }

        if (cell.hasGenerator || (!levelHasGenerators && cell.isHighestCell))
        {
            GemData gem = CreateNewGem(cell);
            int count;
            spawnCountByCol.TryGetValue(cell.col, out count);
            count++;
            spawnCountByCol[cell.col] = count;
            gem.cell = cell;
            cell.gem = gem;
            level.gems.AddGem(gem);
            moves[gem] = new FallMove() { gem = gem, isNew = true, spawnRow = cell.row - count };
            return true;
        }

        if (level.cells.IsAllowsFallInDiagonal(cell))
        {
            CellData[] sides = { cell.topLeftCell, cell.topRightCell };
            foreach (CellData side in sides)
            {
                if (side != null && side.gem != null && side.enabled && side.IsAllowsDiagonalFallOut())
                {
                    MoveGem(side.gem, cell, moves, null);
                    return true;
                }
            }
        }
        return false;
    }

    private void MoveGem(GemData gem, CellData target, Dictionary<GemData, FallMove> moves, CellData portalEntry)
    {
        FallMove move;
        if (!moves.TryGetValue(gem, out move))
        {
            move = new FallMove() { gem = gem };
            moves[gem] = move;
        }
        if (portalEntry != null)
        {
            move.throughPortal = true;
            move.portalSource = portalEntry;
            if (portalEntry.hasPortalColorConverter || target.hasPortalColorConverter)
            {
                ConvertColor(gem);
            }
        }
        gem.cell.gem = null;
        gem.cell = target;
        target.gem = gem;
    }

    /// <summary>
    /// A portal's colour converter gives a coloured gem the next colour of the level.
    /// </summary>
    private void ConvertColor(GemData gem)
    {
        if (gem.color == null || !gem.libItem.isColored)
        {
            return;
        }
        List<int> colors = level.levelLib.colors;
        int index = colors.IndexOf(gem.color.id);
        gem.SetColor(ColorLibrary.instance.GetItem(colors[(index + 1) % colors.Count]));
    }

    /// <summary>
    /// The piece a generator cell puts in: the level's special pieces when it is their time
    /// (a rune while none is on the board, a fish for the cat, a bird, a timer bomb, a bubble,
    /// garbage), else a simple gem of one of the level's colours.
    /// </summary>
    private GemData CreateNewGem(CellData cell)
    {
        LevelLibItem lib = level.levelLib;
        GemListData gems = level.gems;

        if (cell.hasGenerator)
        {
            if (level.hasRunesForGeneration && gems.runeCount == 0)
            {
                return level.PopRuneForGeneration();
            }
            if (level.HasFishForGeneration && Controls.instance.GenerateFishGenerationDecision())
            {
                return level.PopFishForGeneration();
            }
            if (level.hasBirdForGeneration && gems.birdCount == 0 && turnsSinceBird >= Controls.instance.birdAppearTurnsMaxInterval)
            {
                turnsSinceBird = 0;
                return level.PopBirdForGeneration();
            }
            if (lib.generateTimerBombs && turnsSinceTimerBomb >= lib.timerBombMaxInterval)
            {
                turnsSinceTimerBomb = 0;
                GemData bomb = level.PopTimerBombForGeneration();
                level.TimerBombs.Add(bomb);
                return bomb;
            }
            if (HasGenerator(LevelLibItem.ID_BUBBLE_GENERATOR) && UnityEngine.Random.value < lib.bubbleProbability)
            {
                GemData bubbled = new GemData();
                bubbled.LoadSimple(level.GetRandomLevelColor());
                bubbled.bubble = new BubbleController(lib.bubbleLayerCount);
                return bubbled;
            }
            if ((lib.isGenerateMovableGarbage || HasGenerator(LevelLibItem.ID_MOVABLE_GARBAGE_GENERATOR))
                && UnityEngine.Random.value < Controls.instance.movableGarbageGenerationProbability)
            {
                GemData garbage = new GemData();
                garbage.LoadMovableGarbage();
                return garbage;
            }
            if (HasGenerator(LevelLibItem.ID_ANTILINE_GARBAGE_GENERATOR)
                && UnityEngine.Random.value < Controls.instance.antilineGarbageGenerationProbability)
            {
                GemData garbage = new GemData();
                garbage.LoadAntilineGarbage();
                return garbage;
            }
        }

        GemData gem = new GemData();
        gem.LoadSimple(level.GetRandomLevelColor());
        // On a time level a gem at times adds seconds.
        if (level.isTimeLevel && Controls.instance.GenerateExtraTimeGenerationDecision())
        {
            gem.Transform(GemLibrary.instance.GetItem(GEM_EXTRA_TIME));
        }
        return gem;
    }

    private bool HasGenerator(int id)
    {
        return level.levelLib.specialGeneratorIDs != null && level.levelLib.HasGeneratorID(id);
    }

    private void PlayFalls(List<FallMove> moves, Action callback)
    {
        BeginAnimations(callback);
        foreach (FallMove move in moves)
        {
            GemData gem = move.gem;
            if (gem.cell == null)
            {
                continue;
            }
            if (move.isNew)
            {
                if (GemLibrary.instance.IsMouseItem(gem.libItem))
                {
                    continue;
                }
                gemsLayer.AddGem(gem, move.spawnRow, gem.cell.col);
            }
            if (!GemsLayer.gemViews.ContainsKey(gem))
            {
                continue;
            }
            pendingAnimations++;
            Action<CellData> landed = c =>
            {
                if (GemsLayer.gemViews.ContainsKey(gem))
                {
                    gemsLayer.BounceGem(gem, gem.fallSpeed);
                }
                gem.fallSpeed = 0f;
                EndAnimation();
            };
            if (move.throughPortal)
            {
                gemsLayer.DropPortalGem(move.portalSource, gem.cell, null, landed, gem.cell);
            }
            else
            {
                gemsLayer.DropDownGem(gem.cell, landed, gem.cell);
            }
        }
        EndAnimation();
    }

    /// <summary>
    /// Counts the animations started after this, and calls back once all have ended (the count
    /// starts at one, ended by the starter's own EndAnimation).
    /// </summary>
    private void BeginAnimations(Action callback)
    {
        pendingAnimations = 1;
        onAnimationsDone = callback;
    }

    private void EndAnimation()
    {
        pendingAnimations--;
        if (pendingAnimations == 0 && onAnimationsDone != null)
        {
            Action callback = onAnimationsDone;
            onAnimationsDone = null;
            callback();
        }
    }

    /// <summary>
    /// The ivy's body went: its cells take gems again.
    /// </summary>
    public void BlowIvyBody(CellData cell)
    {
        cell.hasIvy = false;
        needGravity = true;
    }

    #endregion

    #region Turn end

    /// <summary>
    /// The cascade is over. After a turn the board's own moves play (timer bombs count down, sand
    /// grows, tornados move, chameleons change colour, snitches jump and come); then the level's
    /// end is checked, and a board with no move left is shuffled.
    /// </summary>
    private void EndTurn()
    {
        if (turnMade && level.TestAllGoalsDone())
        {
            turnMade = false;
        }

        if (turnMade)
        {
            turnMade = false;
            turnNumber++;
            turnsSinceBird++;
            turnsSinceTimerBomb++;

            if (CountDownTimerBombs())
            {
                return;
            }

            bool boardChanged = false;
            boardChanged |= GrowQuicksand();
            boardChanged |= MoveTornados();
            ChangeChameleons();
            GenerateWhirl();
            MoveSnitches();
            foreach (SnitchMechanics generator in snitchGenerators)
            {
                generator.OnTurnEnd(level);
            }

            if (boardChanged)
            {
                RunGravity(() => ResolveStep(null));
                return;
            }
        }

        UpdateHud();

        if (level.TestAllGoalsDone())
        {
            Win();
            return;
        }

        if (level.isRestrictionUsedUp)
        {
            OutOfMoves();
            return;
        }

        if (!level.gems.CheckHasMoves())
        {
            Shuffle();
            return;
        }

        isBusy = false;
        idleTime = 0f;
    }

    /// <summary>
    /// Each timer bomb loses a turn; one at zero blows and the level is lost.
    /// </summary>
    private bool CountDownTimerBombs()
    {
        bool blown = false;
        foreach (GemData bomb in level.TimerBombs.ToList())
        {
            if (bomb.cell == null)
            {
                level.TimerBombs.Remove(bomb);
                continue;
            }
            bomb.timerCount--;
            if (bomb.timerCount <= 0)
            {
                blown = true;
            }
        }
        if (blown)
        {
            isFinished = true;
            gemsLayer.BlowTimerBomb(() =>
            {
                Resume();
                WindowsManager.instance.ShowLevelFail(level);
            });
        }
        return blown;
    }

    /// <summary>
    /// Sand not hit during the turn spreads into one more cell, taking its gem.
    /// </summary>
    private bool GrowQuicksand()
    {
        if (!level.cells.quicksandModeLevel)
        {
            return false;
        }
        if (sandHitThisTurn)
        {
            sandHitThisTurn = false;
            return false;
        }
        level.cells.needCreateNewQuicksand = true;
        CellData cell = level.cells.GetQuicksandGrowth();
        if (cell == null)
        {
            return false;
        }
        GemData gem = cell.gem;
        if (GemsLayer.gemViews.ContainsKey(gem))
        {
            gemsLayer.SilentRemoveGem(gem);
        }
        else
        {
            level.gems.list.Remove(gem);
        }
        gem.Cleanup();
        cell.hasQuicksand = true;
        return false;
    }

    /// <summary>
    /// After tornadoDelay turns, every tornadoPeriod turns each tornado moves to a neighbour cell
    /// and blows what it finds there.
    /// </summary>
    private bool MoveTornados()
    {
        LevelLibItem lib = level.levelLib;
        if (!level.cells.tornadoModeLevel || turnNumber < lib.tornadoDelay
            || (turnNumber - lib.tornadoDelay) % Math.Max(1, lib.tornadoPeriod) != 0)
        {
            return false;
        }
        bool moved = false;
        HitQueue hits = new HitQueue();
        List<CellData> tornados = level.cells.tornadoCellList.ToList();
        level.cells.tornadoCellList.Clear();
        foreach (CellData cell in tornados)
        {
            List<CellData> targets = cell.GetNeighborsList(false).Where(c => c.enabled && !c.hasTornado && c.block == null
                && c.chest == null && !c.isMechanicsBody && !c.hasHungryCatPosition).ToList();
            if (targets.Count == 0)
            {
                level.cells.tornadoCellList.Add(cell);
                continue;
            }
            CellData target = targets.GetRandomElement();
            cell.hasTornado = false;
            hits.Add(target, HitKind.Blast);
            RunHits(hits);
            if (target.gem != null)
            {
                // What the blast left (a rune, a bomb) is swept away as well.
                RemoveGem(target.gem);
            }
            target.hasTornado = true;
            level.cells.tornadoCellList.Add(target);
            moved = true;
        }
        return moved;
    }

    /// <summary>
    /// A simple gem on a chameleon cell takes the level's next colour.
    /// </summary>
    private void ChangeChameleons()
    {
        foreach (CellData cell in level.cells.chameleonCellList)
        {
            GemData gem = cell.gem;
            if (gem == null || !GemLibrary.instance.IsSimpleItem(gem.libItem))
            {
                continue;
            }
            ConvertColor(gem);
            if (GemsLayer.gemViews.ContainsKey(gem))
            {
                gemsLayer.ShowTransformation(gem);
            }
        }
    }

    /// <summary>
    /// On a level with the whirl generator, with whirlProbability a turn puts a whirl over a simple
    /// gem, while fewer than whirlOnFieldCount are on the board and fewer than whirlMaxCount came.
    /// </summary>
    private void GenerateWhirl()
    {
        LevelLibItem lib = level.levelLib;
        if (!HasGenerator(LevelLibItem.ID_WHIRL_GENERATOR) || whirlsGenerated >= lib.whirlMaxCount
            || level.cells.list.Count(c => c.hasWhirl) >= lib.whirlOnFieldCount || UnityEngine.Random.value >= lib.whirlProbability)
        {
            return;
        }
        List<CellData> targets = level.cells.list.Where(c => c.gem != null && GemLibrary.instance.IsSimpleItem(c.gem.libItem)
            && c.TestAllowsSwapOutGem()).ToList();
        if (targets.Count > 0)
        {
            targets.GetRandomElement().hasWhirl = true;
            whirlsGenerated++;
        }
    }

    /// <summary>
    /// Each snitch jumps to a neighbour, swapping places with the simple gem there.
    /// </summary>
    private void MoveSnitches()
    {
        foreach (GemData snitch in level.gems.list.Where(g => g.cell != null && GemLibrary.instance.IsSnitchItem(g.libItem)).ToList())
        {
            List<CellData> targets = snitch.cell.GetNeighborsList(false).Where(c => c.gem != null && c.TestAllowsSwapOutGem()
                && GemLibrary.instance.IsSimpleItem(c.gem.libItem)).ToList();
            if (targets.Count == 0 || !snitch.cell.TestAllowsSwapOutGem())
            {
                continue;
            }
            GemData other = targets.GetRandomElement().gem;
            if (!GemsLayer.gemViews.ContainsKey(snitch) || !GemsLayer.gemViews.ContainsKey(other))
            {
                continue;
            }
            gemsLayer.AnimateSnitchSwap(snitch);
            GemData moved = snitch;
            gemsLayer.AnimateSwap(snitch, other, () =>
            {
                if (GemsLayer.gemViews.ContainsKey(moved))
                {
                    gemsLayer.AnimateSnitchRestore(moved);
                }
            });
            level.gems.Swap(snitch, other);
        }
    }

    #endregion

    #region Shuffle

    /// <summary>
    /// No move is left: the gems are shuffled into a board that has one, whirled into the middle
    /// and out to their new cells.
    /// </summary>
    private void Shuffle()
    {
        int centerX = level.cells.colCount * CELL_WIDTH / 2;
        int centerY = level.cells.rowCount * CELL_HEIGHT / 2;
        level.gems.StuporShuffle(hasMoves =>
        {
            gemsLayer.WhirlInShuffleGems(centerX, centerY, () =>
            {
                gemsLayer.WhirlOutShuffleGems(centerX, centerY, () =>
                {
                    foreach (GemData gem in GemsLayer.gemViews.Keys.ToList())
                    {
                        if (gem.cell != null)
                        {
                            gemsLayer.LandGem(gem);
                        }
                    }
                    ResolveStep(null);
                });
            });
        });
    }

    #endregion

    #region Hint

    /// <summary>
    /// After Controls.gemHintDelayTime seconds without a move, the gems of a possible move wobble.
    /// </summary>
    private void UpdateHint()
    {
        if (!CanInteract() || !canShowAvailableTurn)
        {
            return;
        }
        idleTime += Time.deltaTime;
        if (idleTime < Controls.instance.gemHintDelayTime)
        {
            return;
        }
        idleTime = 0f;
        if (!level.gems.CheckHasMoves())
        {
            return;
        }
        foreach (GemData gem in level.gems.GetRandomTurnVariant())
        {
            gemsLayer.ShowHint(gem);
        }
    }

    #endregion

    #region Score and end

    private void AddGemScore(GemData gem, int coef)
    {
        AddScore(gem.libItem.points * Math.Max(1, coef));
    }

    private void AddScore(int points)
    {
        level.score += points;
    }

    private void OnGoalCountChange(int count)
    {
        UpdateHud();
    }

    /// <summary>
    /// All goals met: the turns (or seconds) left turn into points, the result is saved and its
    /// statistics go to the game server, and the win window comes.
    /// </summary>
    private void Win()
    {
        isFinished = true;
        isBusy = false;
        if (level.levelLib.restriction != null && level.levelLib.restriction.isTurnType && level.turnsLeft > 0)
        {
            AddScore(level.turnsLeft * Controls.instance.convertingTurnsToScore);
        }
        else if (level.isTimeLevel)
        {
            AddScore((int)level.timeLeft * Controls.instance.convertingTimeToScore);
        }
        UpdateHud();

        LevelScene.IsItFirstWinForCurrentLevel = UserData.instance.levelStatistics.GetStatistics(level.levelLib.id) == null;
        UserData.instance.levelStatistics.AddCompletionResult(level.levelLib, level.score);
        UserData.instance.Save(false);
        TALTETRA.RequestSync.Levels(SettingsManager.GetPlatform(), SettingsManager.GetId(), callback: UserData.instance.levelStatistics.ClearLevelsForSync);

        this.Invoke(WIN_WINDOW_DELAY, () =>
        {
            WindowsManager.instance.ShowLevelWin(level, LevelLibrary.instance.GetNextAvailableLevel(level.levelLib));
        });
    }

    /// <summary>
    /// The turns (or seconds) are used up with goals left: once a level the additional turns (or
    /// seconds) are offered, and else the level is lost. The board stays busy while the offer is
    /// open: its window goes on with the level when they are bought, or fails it once closed.
    /// </summary>
    private void OutOfMoves()
    {
        List<int> afterLosing = level.levelLib.boostAfterLosing;
        if (!LevelScene.additionalMovesShowed && afterLosing != null && afterLosing.Count > 0)
        {
            LevelScene.additionalMovesShowed = true;
            WindowsManager.instance.ShowAdditionalMoves(level, BoostLibrary.instance.GetItem(afterLosing[0]), OnAdditionalMoves);
            return;
        }
        Fail();
    }

    private void OnAdditionalMoves()
    {
        if (level.isTimeLevel)
        {
            level.timeLeft += Controls.instance.addTimes;
        }
        else
        {
            level.turnsCount += ADDITIONAL_TURNS;
        }
        level.useBoost++;
        isBusy = false;
        Resume();
        UpdateHud();
    }

    /// <summary>
    /// The level is lost: the fail window comes (it confirms the loss to the level scene).
    /// </summary>
    public void Fail()
    {
        isFinished = true;
        isBusy = false;
        WindowsManager.instance.ShowLevelFail(level);
    }

    #endregion

    #region Goals shown

    private void UpdateHud()
    {
        if (level == null)
        {
            return;
        }
        if (scoreLabel != null)
        {
            scoreLabel.text = level.score.ToString();
        }
        if (starsLabel != null)
        {
            starsLabel.text = level.levelLib.GetCompleteStarsCount(level.score).ToString();
        }
        if (turnsLabel != null)
        {
            turnsLabel.text = level.isTimeLevel ? Mathf.CeilToInt(level.timeLeft).ToString()
                : level.levelLib.restriction != null && level.levelLib.restriction.isTurnType ? level.turnsLeft.ToString() : string.Empty;
        }
        if (goalsLabel != null)
        {
            goalsLabel.text = GetGoalsText();
        }
    }

    /// <summary>
    /// Each goal with what is left of it: "score 1000" for the first star, then "shells 3",
    /// "gems_2 10", ...
    /// </summary>
    private string GetGoalsText()
    {
        List<string> parts = new List<string>();
        parts.Add("score " + Math.Max(0, level.levelLib.gradingPoints[0] - level.score));
        foreach (BaseLevelCondition condition in level.levelLib.conditions.allConditions)
        {
            ColorComboLevelCondition colorCombo = condition as ColorComboLevelCondition;
            if (colorCombo != null)
            {
                foreach (ColorComboStruct key in colorCombo.comboCount.Keys)
                {
                    parts.Add(ColorComboConditionItem.iconName(key) + " " + level.getColorComboCountToCollect(key));
                }
                continue;
            }
            parts.Add(condition.SpriteName.Replace("goal_", string.Empty) + " " + GetRemainingCount(condition));
        }
        return string.Join(" | ", parts.ToArray());
    }

    private int GetRemainingCount(BaseLevelCondition condition)
    {
        if (condition is ShellLevelCondition) return level.GetShellRemainingCount();
        if (condition is GuideLevelCondition) return level.CalculateGuideRemainingCount(condition);
        if (condition is ColorLevelCondition) return level.CalculateColorRemainingCount(condition);
        if (condition is ColorBirdLevelCondition) return level.CalculateColorBirdRemainingCount(condition);
        if (condition is BirdLevelCondition) return level.GetBirdRemainingCount();
        if (condition is TimerBombLevelCondition) return level.CalculateTimerBombRemainingCount();
        if (condition is ComboLevelCondition)
        {
            ComboLevelCondition combo = (ComboLevelCondition)condition;
            return Math.Max(0, combo.comboCount - level.GetComboCount(combo.comboType));
        }
        if (condition is ChestLevelCondition) return Math.Max(0, condition.GetTotalCount() - level.currentChestTreasureCount);
        if (condition is BubbleLevelCondition) return Math.Max(0, condition.GetTotalCount() - level.currentBurstBubbleCount);
        if (condition is IvyMechanicsLevelCondition) return Math.Max(0, level.IvyGoalCount - level.IvyCollectedCount);
        if (condition is SnitchesLevelCondition) return Math.Max(0, condition.GetTotalCount() - level.snitchManager.destroyed);
        if (condition is FeedCatLevelCondition) return level.fishCountToCollect;
        if (condition is MouseMechanicsLevelCondition) return Math.Max(0, condition.GetTotalCount() - level.MousesCollectedCount);
        return condition.GetTotalCount();
    }

    #endregion

    #region Effects

    /// <summary>
    /// Shows the parts of a blown gem flying off, each a short particle burst.
    /// </summary>
    public void ShowParts(GemView view)
    {
        if (scene == null || view == null)
        {
            return;
        }
        Transform parent = view.transform.parent;
        Vector3 position = view.transform.localPosition;
        for (int i = 0; i < 3; i++)
        {
            GameObject part = new GameObject("part");
            part.transform.parent = parent;
            part.transform.localPosition = position;
            tk2dSprite sprite = part.AddComponent<tk2dSprite>();
            sprite.SetSprite("gem_part");
            GemParticleData particle = new GemParticleData();
            particle.Load(sprite, (sp, x, y, data) => Destroy(sp.gameObject));
            scene.AddGemProcess(particle.Process);
        }
    }

    #endregion
}
