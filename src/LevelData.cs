using System;
using System.Collections.Generic;
using PFExtensions;
using UnityEngine;

/// <summary>
/// The state of the level being played: the board (cells and gems), the pools the special pieces
/// are generated from, the score and the turns, what has been collected for each goal and the
/// tests of the goals, and the friends offered for help on this level.
/// </summary>
public class LevelData
{
    #region Boost ids

    /// <summary>
    /// Boosts taken before the start that put pieces on the board.
    /// </summary>
    private const int BOOST_COLOR_BOMB = 7;
    private const int BOOST_COINS = 12;
    private const int BOOST_CLEWS = 3;

    #endregion

    #region Fields

    public LevelLibItem levelLib { get; private set; }

    public CellListData cells { get; private set; }

    public GemListData gems { get; private set; }

    /// <summary>
    /// The timer bombs on the board, counted down each turn.
    /// </summary>
    public List<GemData> TimerBombs = new List<GemData>();

    /// <summary>
    /// The ids of the boosts taken before the start.
    /// </summary>
    public List<int> boosts;

    public int score;

    /// <summary>
    /// The turns the level gives (with the ones bought), and the turns used so far.
    /// </summary>
    public int turnsCount;
    public int useTurns;

    /// <summary>
    /// On a level restricted by time: the seconds left, with those the extra-time gems and the
    /// offer added.
    /// </summary>
    public float timeLeft;

    /// <summary>
    /// How many boosts were used on this level.
    /// </summary>
    public int useBoost;

    public bool helpAsked;
    public bool boostAsked;

    public bool hasIvy;
    public bool HasSnitch;
    public bool HasSnitchGenerator;

    public Action<int> onShellCountChange;
    public Action<int> onFeedCatCollectedCountChange;

    public BaseFriendData friendForAskBoost;
    public BaseFriendData friendForInvite;
    public List<BaseFriendData> friendsForInvite = new List<BaseFriendData>();
    public List<BaseFriendData> notAppFriendsForInvite = new List<BaseFriendData>();

    public FeedCatLevelCondition feedCatCondition { get; private set; }

    /// <summary>
    /// Fish still to feed to the hungry cat.
    /// </summary>
    public int fishCountToCollect;

    public int currentChestTreasureCount;
    public int currentBurstBubbleCount;

    public int MousesCollectedCount { get; private set; }

    public SnitchManager snitchManager { get; private set; }

    private MechanicsConditionData ivyCondition = new MechanicsConditionData();

    private List<GemData> runePool = new List<GemData>();
    private List<GemData> birdPool = new List<GemData>();
    private List<GemData> timerBombPool = new List<GemData>();
    private List<GemData> colorBombPool = new List<GemData>();
    private List<GemData> coinPool = new List<GemData>();
    private List<GemData> clewPool = new List<GemData>();
    private List<GemData> fishPool = new List<GemData>();
    private List<GemData> snitchPool = new List<GemData>();

    private Dictionary<int, int> runesCollected = new Dictionary<int, int>();
    private int birdsCollected;
    private int timerBombsDefused;
    private Dictionary<int, int> colorCollected = new Dictionary<int, int>();
    private Dictionary<int, int> colorBirdsCollected = new Dictionary<int, int>();
    private Dictionary<int, int> combosMade = new Dictionary<int, int>();
    private Dictionary<string, int> colorCombosMade = new Dictionary<string, int>();

    #endregion

    public LevelData(LevelLibItem levelLib, List<int> boosts)
    {
        this.levelLib = levelLib;
        this.boosts = boosts != null ? boosts : new List<int>();
        this.cells = new CellListData();
        this.gems = new GemListData();
        this.snitchManager = new SnitchManager(levelLib);
    }

    #region Load

    /// <summary>
    /// Builds the board: the cells first, since the gems are placed on them, after the pools the
    /// generation takes its special pieces from.
    /// </summary>
    public void Load()
    {
        foreach (BaseLevelCondition condition in levelLib.conditions.allConditions)
        {
            condition.loadLibDependentParams(levelLib);
        }

        turnsCount = levelLib.restriction != null && levelLib.restriction.isTurnType ? levelLib.restriction.value : 0;
        timeLeft = isTimeLevel ? levelLib.restriction.value : 0;

        feedCatCondition = levelLib.conditions.feedCats.Count > 0 ? levelLib.conditions.feedCats[0] : null;
        fishCountToCollect = feedCatCondition != null ? feedCatCondition.value : 0;

        cells.Load(levelLib);

        hasIvy = cells.hasIvy;
        HasSnitch = cells.hasSnitch;
        HasSnitchGenerator = cells.hasSnitchGenerator;

        FillPools();

        gems.Load(this);

        TimerBombs = new List<GemData>();
        foreach (GemData gem in gems.list)
        {
            if (GemLibrary.instance.IsTimerBombItem(gem.libItem))
            {
                TimerBombs.Add(gem);
            }
        }
    }

    private void FillPools()
    {
        foreach (GuideLevelCondition condition in levelLib.conditions.guide)
        {
            for (int i = 0; i < condition.value; i++)
            {
                runePool.Add(CreateGem(GemLibrary.instance.GetItem(condition.id), null));
            }
        }

        foreach (ColorBirdLevelCondition condition in levelLib.conditions.colorBird)
        {
            for (int i = 0; i < condition.value; i++)
            {
                birdPool.Add(CreateGem(GemLibrary.instance.birdItem, ColorLibrary.instance.GetItem(condition.id)));
            }
        }
        foreach (BirdLevelCondition condition in levelLib.conditions.bird)
        {
            for (int i = 0; i < condition.value; i++)
            {
                birdPool.Add(CreateGem(GemLibrary.instance.birdItem, GetRandomLevelColor()));
            }
        }

        foreach (TimerBombLevelCondition condition in levelLib.conditions.timerBomb)
        {
            for (int i = 0; i < condition.value; i++)
            {
                timerBombPool.Add(CreateTimerBomb(GetRandomLevelColor()));
            }
        }

        for (int i = 0; i < fishCountToCollect; i++)
        {
            fishPool.Add(CreateGem(GemLibrary.instance.fishItem, GetRandomLevelColor()));
        }

        if (boosts.Contains(BOOST_COLOR_BOMB))
        {
            colorBombPool.Add(CreateGem(GemLibrary.instance.colorBombItem, null));
        }
        if (boosts.Contains(BOOST_COINS))
        {
            for (int i = 0; i < Controls.instance.coinGenerationCount; i++)
            {
                coinPool.Add(CreateGem(GemLibrary.instance.coinItem, null));
            }
        }
        if (boosts.Contains(BOOST_CLEWS))
        {
            for (int i = 0; i < Controls.instance.clewGenerationCount; i++)
            {
                clewPool.Add(CreateGem(GemLibrary.instance.clewItem, GetRandomLevelColor()));
            }
        }
    }

    private GemData CreateGem(GemLibItem libItem, ColorLibItem color)
    {
        GemData gem = new GemData();
        gem.Load(libItem, libItem != null && libItem.isColored ? color : null);
        return gem;
    }

    private GemData CreateTimerBomb(ColorLibItem color)
    {
        GemData gem = CreateGem(GemLibrary.instance.timerBombItem, color);
        gem.timerCount = levelLib.timerBombTurnsCount;
        return gem;
    }

    public ColorLibItem GetRandomLevelColor()
    {
        return ColorLibrary.instance.GetItem(levelLib.colors.GetRandomElement());
    }

    #endregion

    #region Generation pools

    /// <summary>
    /// Takes the first piece of the pool that passes the test; when none does, a new piece is made.
    /// </summary>
    private GemData PopFromPool(List<GemData> pool, Func<GemData, bool> test, Func<GemData> create)
    {
        foreach (GemData gem in pool)
        {
            if (test == null || test(gem))
            {
                pool.Remove(gem);
                return gem;
            }
        }
        return create();
    }

    public bool hasRunesForGeneration { get { return runePool.Count > 0; } }

    public GemData PopRuneForGeneration()
    {
        return PopFromPool(runePool, null, () => CreateGem(GemLibrary.instance.GetItem(GemLibrary.instance.guidableGemList[0]), null));
    }

    public GemData PopRuneForGenerationByID(int id)
    {
        return PopFromPool(runePool, g => g.libItem.id == id, () => CreateGem(GemLibrary.instance.GetItem(id), null));
    }

    public void PushRuneForGeneration(GemData gem)
    {
        runePool.Add(gem);
    }

    public bool hasBirdForGeneration { get { return birdPool.Count > 0; } }

    public GemData PopBirdForGeneration()
    {
        return PopFromPool(birdPool, null, () => CreateGem(GemLibrary.instance.birdItem, GetRandomLevelColor()));
    }

    public GemData PopBirdForGenerationByColor(ColorLibItem color)
    {
        return PopFromPool(birdPool, g => g.color == color, () => CreateGem(GemLibrary.instance.birdItem, color));
    }

    public void PushBirdForGeneration(GemData gem)
    {
        birdPool.Add(gem);
    }

    /// <summary>
    /// Timer bombs are placed when the level has some to defuse, or generates them.
    /// </summary>
    public bool hasTimerBombs
    {
        get { return timerBombPool.Count > 0 || levelLib.generateTimerBombs; }
    }

    public GemData PopTimerBombForGeneration()
    {
        return PopFromPool(timerBombPool, null, () => CreateTimerBomb(GetRandomLevelColor()));
    }

    public GemData PopTimerBombForGenerationByColor(ColorLibItem color)
    {
        return PopFromPool(timerBombPool, g => g.color == color, () => CreateTimerBomb(color));
    }

    public void PushTimerBombForGeneration(GemData gem)
    {
        timerBombPool.Add(gem);
    }

    public bool hasColorBombsForGeneration { get { return colorBombPool.Count > 0; } }

    public GemData PopColorBombForGeneration()
    {
        return PopFromPool(colorBombPool, null, () => CreateGem(GemLibrary.instance.colorBombItem, null));
    }

    public void PushColorBombForGeneration(GemData gem)
    {
        colorBombPool.Add(gem);
    }

    public bool hasCoinsForGeneration { get { return coinPool.Count > 0; } }

    public GemData PopCoinForGeneration()
    {
        return PopFromPool(coinPool, null, () => CreateGem(GemLibrary.instance.coinItem, null));
    }

    public void PushCoinForGeneration(GemData gem)
    {
        coinPool.Add(gem);
    }

    public bool hasClewForGeneration { get { return clewPool.Count > 0; } }

    public GemData PopClewForGeneration()
    {
        return PopFromPool(clewPool, null, () => CreateGem(GemLibrary.instance.clewItem, GetRandomLevelColor()));
    }

    public void PushClewForGeneration(GemData gem)
    {
        clewPool.Add(gem);
    }

    public bool HasFishForGeneration { get { return fishPool.Count > 0; } }

    public GemData PopFishForGeneration()
    {
        return PopFromPool(fishPool, null, () => CreateGem(GemLibrary.instance.fishItem, GetRandomLevelColor()));
    }

    public void PushFishForGeneration(GemData gem)
    {
        fishPool.Add(gem);
    }

    /// <summary>
    /// A snitch for a start cell, of a random colour of the level.
    /// </summary>
    public GemData PopSnitchStart()
    {
        return PopSnitchForGeneration(GetRandomLevelColor());
    }

    public GemData PopSnitchForGeneration(ColorLibItem color)
    {
        snitchManager.OnSnitchCreated();
        return PopFromPool(snitchPool, g => g.color == color, () => CreateGem(GemLibrary.instance.snitchItem, color));
    }

    public void PushSnitchForGeneration(GemData gem)
    {
        snitchManager.OnSnitchReturned();
        snitchPool.Add(gem);
    }

    #endregion

    #region Collecting

    public void onTimerBombTransformedOut(GemData gem)
    {
        TimerBombs.Remove(gem);
    }

    /// <summary>
    /// A coloured gem taken off the board counts for the colour goals.
    /// </summary>
    public void AddCollectedColor(ColorLibItem color)
    {
        if (color != null)
        {
            AddCount(colorCollected, color.id);
        }
    }

    /// <summary>
    /// A rune brought down counts for the goal of its kind.
    /// </summary>
    public void AddRuneCollected(GemLibItem rune)
    {
        AddCount(runesCollected, rune.id);
    }

    private static void AddCount(Dictionary<int, int> counts, int id)
    {
        int count;
        counts.TryGetValue(id, out count);
        counts[id] = count + 1;
    }

    public void AddBirdCollected(ColorLibItem color)
    {
        birdsCollected++;
        if (color != null)
        {
            AddCount(colorBirdsCollected, color.id);
        }
    }

    public void AddTimerBombDefused(GemData gem)
    {
        timerBombsDefused++;
        TimerBombs.Remove(gem);
    }

    /// <summary>
    /// A figure made by a match (ComboTypes), in the colour of its gems.
    /// </summary>
    public void AddCombo(int comboType, ColorLibItem color)
    {
        int count;
        combosMade.TryGetValue(comboType, out count);
        combosMade[comboType] = count + 1;
        if (color != null)
        {
            string key = comboType + "#" + color.id;
            colorCombosMade.TryGetValue(key, out count);
            colorCombosMade[key] = count + 1;
        }
    }

    public void IncreaseMousesCollectedCount()
    {
        MousesCollectedCount++;
    }

    public void IncreaseIvyGoalCounts()
    {
        ivyCondition.IncreaseGoalCounts();
    }

    public void IncreaseIvyCollectedCounts()
    {
        ivyCondition.IncreaseCollectedCounts();
    }

    public int IvyGoalCount
    {
        get { return ivyCondition.GoalCount; }
    }

    public int IvyCollectedCount
    {
        get { return ivyCondition.CollectedCount; }
    }

    #endregion

    #region Goals

    public bool TestScoreGoalDone()
    {
        return score >= levelLib.gradingPoints[0];
    }

    /// <summary>
    /// Shells broken so far against the target of each shell goal.
    /// </summary>
    public int GetShellRemainingCount()
    {
        int removed = cells.totalShell - cells.shellCount;
        int remaining = 0;
        foreach (ShellLevelCondition condition in levelLib.conditions.shell)
        {
            remaining += Math.Max(0, condition.GetTotalCount() - removed);
        }
        foreach (DestroyAllShellLevelCondition condition in levelLib.conditions.destroyAllShell)
        {
            remaining += Math.Max(0, condition.GetTotalCount() - removed);
        }
        return remaining;
    }

    public bool TestShellGoalDone()
    {
        return GetShellRemainingCount() == 0;
    }

    /// <summary>
    /// The runes still to bring down, of the one goal given or of all the rune goals.
    /// </summary>
    public int CalculateGuideRemainingCount(BaseLevelCondition only = null)
    {
        return CalculateRemainingById(levelLib.conditions.guide, runesCollected, only);
    }

    public bool TestGuideGoalDone()
    {
        return CalculateGuideRemainingCount() == 0;
    }

    public int CalculateColorRemainingCount(BaseLevelCondition only = null)
    {
        return CalculateRemainingById(levelLib.conditions.color, colorCollected, only);
    }

    public bool TestColorConditionComplete()
    {
        return CalculateColorRemainingCount() == 0;
    }

    public int CalculateColorBirdRemainingCount(BaseLevelCondition only = null)
    {
        return CalculateRemainingById(levelLib.conditions.colorBird, colorBirdsCollected, only);
    }

    /// <summary>
    /// What is left of each goal on an item (a colour, a rune) against what was collected of that
    /// item; only the one goal given, when there is one.
    /// </summary>
    private static int CalculateRemainingById<T>(List<T> conditions, Dictionary<int, int> collected, BaseLevelCondition only) where T : BaseLevelCondition
    {
        int remaining = 0;
        foreach (T condition in conditions)
        {
            if (only == null || condition == only)
            {
                int count;
                collected.TryGetValue(condition.id, out count);
                remaining += Math.Max(0, condition.GetTotalCount() - count);
            }
        }
        return remaining;
    }

    public bool TestColorBirdGoalDone()
    {
        return CalculateColorBirdRemainingCount() == 0;
    }

    public int GetBirdRemainingCount()
    {
        int total = 0;
        foreach (BirdLevelCondition condition in levelLib.conditions.bird)
        {
            total += condition.GetTotalCount();
        }
        return Math.Max(0, total - birdsCollected);
    }

    public bool TestBirdGoalDone()
    {
        return GetBirdRemainingCount() == 0;
    }

    public int CalculateTimerBombRemainingCount()
    {
        int total = 0;
        foreach (TimerBombLevelCondition condition in levelLib.conditions.timerBomb)
        {
            total += condition.GetTotalCount();
        }
        return Math.Max(0, total - timerBombsDefused);
    }

    public bool TestTimerBombGoalDone()
    {
        return CalculateTimerBombRemainingCount() == 0;
    }

    public int GetComboCount(int comboType)
    {
        int count;
        combosMade.TryGetValue(comboType, out count);
        return count;
    }

    public bool TestComboGoalDone(int comboType)
    {
        foreach (ComboLevelCondition condition in levelLib.conditions.combo)
        {
            if (condition.comboType == comboType && GetComboCount(comboType) < condition.comboCount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// What is left to make of one figure in one colour.
    /// </summary>
    public int getColorComboCountToCollect(ColorComboStruct str)
    {
        int total = 0;
        foreach (ColorComboLevelCondition condition in levelLib.conditions.colorCombo)
        {
            foreach (KeyValuePair<ColorComboStruct, int> kvp in condition.comboCount)
            {
                if (kvp.Key.ComboType == str.ComboType && kvp.Key.Color == str.Color)
                {
                    total += kvp.Value;
                }
            }
        }
        int made;
        colorCombosMade.TryGetValue(str.ComboType + "#" + str.Color, out made);
        return Math.Max(0, total - made);
    }

    public bool TestColorComboGoalDone()
    {
        foreach (ColorComboLevelCondition condition in levelLib.conditions.colorCombo)
        {
            foreach (ColorComboStruct key in condition.comboCount.Keys)
            {
                if (getColorComboCountToCollect(key) > 0)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public bool TestChestTreasureGoalDone()
    {
        foreach (ChestLevelCondition condition in levelLib.conditions.chest)
        {
            if (currentChestTreasureCount < condition.GetTotalCount())
            {
                return false;
            }
        }
        return true;
    }

    public bool TestBurstBubblesGoalDone()
    {
        foreach (BubbleLevelCondition condition in levelLib.conditions.bubble)
        {
            if (currentBurstBubbleCount < condition.GetTotalCount())
            {
                return false;
            }
        }
        return true;
    }

    public bool TestFeedCatGoalDone()
    {
        return fishCountToCollect <= 0;
    }

    public bool TestIvyGoalDone()
    {
        return ivyCondition.TestGoalDone();
    }

    public bool TestMousesGoalDone()
    {
        foreach (MouseMechanicsLevelCondition condition in levelLib.conditions.mouses)
        {
            if (MousesCollectedCount < condition.GetTotalCount())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The level is won when the score reaches the first star and every goal is met.
    /// </summary>
    public bool TestAllGoalsDone()
    {
        return TestScoreGoalDone()
            && TestShellGoalDone()
            && TestGuideGoalDone()
            && TestColorConditionComplete()
            && TestColorBirdGoalDone()
            && TestBirdGoalDone()
            && TestTimerBombGoalDone()
            && TestAllCombosDone()
            && TestColorComboGoalDone()
            && TestChestTreasureGoalDone()
            && TestBurstBubblesGoalDone()
            && (levelLib.conditions.snitches.Count == 0 || snitchManager.TestSnitchGoalDone())
            && (feedCatCondition == null || TestFeedCatGoalDone())
            && (levelLib.conditions.ivies.Count == 0 || TestIvyGoalDone())
            && TestMousesGoalDone();
    }

    private bool TestAllCombosDone()
    {
        foreach (ComboLevelCondition condition in levelLib.conditions.combo)
        {
            if (!TestComboGoalDone(condition.comboType))
            {
                return false;
            }
        }
        return true;
    }

    public int turnsLeft
    {
        get { return turnsCount - useTurns; }
    }

    /// <summary>
    /// A level restricted by time (its restriction is of another type than turns).
    /// </summary>
    public bool isTimeLevel
    {
        get { return levelLib.restriction != null && levelLib.restriction.type != null && !levelLib.restriction.isTurnType; }
    }

    /// <summary>
    /// The turns, or on a time level the seconds, are used up.
    /// </summary>
    public bool isRestrictionUsedUp
    {
        get { return isTimeLevel ? timeLeft <= 0 : levelLib.restriction != null && levelLib.restriction.isTurnType && turnsLeft <= 0; }
    }

    #endregion

    #region Friends

    /// <summary>
    /// The friends the player may invite from this level: those in the game and those not yet.
    /// </summary>
    public void LoadFrendsForInvite()
    {
        friendsForInvite = new List<BaseFriendData>(FriendsManager.appFriendsList);
        notAppFriendsForInvite = new List<BaseFriendData>(FriendsManager.nonAppFriendsList);
    }

    /// <summary>
    /// Picks a friend not yet in the game, else one in it; none when both lists are empty.
    /// </summary>
    public void TryLoadRandomFriendForInvite()
    {
        if (notAppFriendsForInvite.Count > 0)
        {
            friendForInvite = notAppFriendsForInvite.GetRandomElement();
        }
        else if (friendsForInvite.Count > 0)
        {
            friendForInvite = friendsForInvite.GetRandomElement();
        }
    }

    #endregion
}

/// <summary>
/// Counts the snitches of the level: how many came on the board, how many are on it and how many
/// were destroyed, against the level's limits and the snitch goal.
/// </summary>
public class SnitchManager
{
    private LevelLibItem levelLib;

    public int created { get; private set; }
    public int destroyed { get; private set; }

    public SnitchManager(LevelLibItem levelLib)
    {
        this.levelLib = levelLib;
    }

    public int alive
    {
        get { return created - destroyed; }
    }

    public void OnSnitchCreated()
    {
        created++;
    }

    public void OnSnitchReturned()
    {
        created--;
    }

    public void OnSnitchDestroyed()
    {
        destroyed++;
    }

    /// <summary>
    /// A generator may put a new snitch on the board while fewer than aliveSnitches are on it and
    /// fewer than totalSnitches came.
    /// </summary>
    public bool CanCreateSnitch()
    {
        return alive < levelLib.aliveSnitches && created < levelLib.totalSnitches;
    }

    public bool TestSnitchGoalDone()
    {
        foreach (SnitchesLevelCondition condition in levelLib.conditions.snitches)
        {
            if (destroyed < condition.GetTotalCount())
            {
                return false;
            }
        }
        return true;
    }
}
