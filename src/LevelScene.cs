using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level scene. It builds the level chosen on the map (GlobalSceneManager.ShowLevel sets the
/// level and the boosts taken before the start), shows its goals before play, runs the gem
/// processes (falls, bounces, particles) each frame, and takes the player's loss.
/// </summary>
public class LevelScene : BaseScene
{
    #region Statics

    public static LevelScene instance { get; private set; }

    public static LevelData levelData { get; private set; }

    /// <summary>
    /// The level to play and the ids of the boosts taken before it, set before the scene loads.
    /// </summary>
    public static LevelLibItem toLevelLib;
    public static List<int> toStartBoosts;

    /// <summary>
    /// Set when the level is won: whether the player had never won it before.
    /// </summary>
    public static bool IsItFirstWinForCurrentLevel;

    /// <summary>
    /// Whether the additional turns were offered on this attempt (once an attempt).
    /// </summary>
    public static bool additionalMovesShowed;

    public static bool shownQuitConfirm;

    #endregion

    #region Fields

    [SerializeField]
    private PlayPanel playPanel;

    /// <summary>
    /// Each process runs once a frame until it returns true.
    /// </summary>
    private List<Func<bool>> gemProcesses = new List<Func<bool>>();

    private bool failConfirmed;

    #endregion

    #region Life cycle

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        base.Start();

        ContentHelper.instance.Init();

        List<int> startBoosts = toStartBoosts != null ? toStartBoosts : new List<int>();
        levelData = new LevelData(toLevelLib, startBoosts);
        UseStartBoosts(startBoosts);

        playPanel.Load(levelData, this);

        additionalMovesShowed = false;
        shownQuitConfirm = false;

        AudioManager.instance.RemoveMusic("map");
        if (!AudioManager.instance.HasMusic("level"))
        {
            GameObject music = AudioManager.instance.PlayLooped("level_theme_1_1", true, AudioManager.instance.gameObject);
            AudioManager.instance.AddMusic("level", music);
        }

        Main.instance.onEscapeClick += OnEscapeClick;

        GoogleAnalyticsHelper.LogFirstLevelScreens(levelData);

        // The goals are shown first; the window resumes the play when it closes.
        playPanel.Pause();
        WindowsManager.instance.ShowPrestartLevel(levelData);
    }

    /// <summary>
    /// The boosts taken before the start are spent.
    /// </summary>
    private void UseStartBoosts(List<int> startBoosts)
    {
        foreach (int id in startBoosts)
        {
            int count;
            if (UserData.instance.boosts.TryGetValue(id, out count) && count > 0)
            {
                UserData.instance.boosts[id] = count - 1;
            }
            levelData.useBoost++;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (PlayPanel.instance == null || PlayPanel.instance.isPaused)
        {
            return;
        }
        foreach (Func<bool> process in gemProcesses.ToArray())
        {
            if (process())
            {
                gemProcesses.Remove(process);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Main.instance != null)
        {
            Main.instance.onEscapeClick -= OnEscapeClick;
        }
        // The pooled clips go back to the content helper, which outlives the scene.
        if (ContentHelper.instance != null)
        {
            ContentHelper.instance.Clear();
        }
        if (instance == this)
        {
            instance = null;
        }
    }

    #endregion

    public void AddGemProcess(Func<bool> process)
    {
        gemProcesses.Add(process);
    }

    /// <summary>
    /// The player gives the level up (the exit in the settings) or has lost it (the fail window):
    /// a level still in play is ended with the fail window, and the loss costs one life, once.
    /// </summary>
    public void onFailConfirm()
    {
        if (!PlayPanel.instance.isFinished)
        {
            PlayPanel.instance.Fail();
            return;
        }
        if (failConfirmed)
        {
            return;
        }
        failConfirmed = true;
        UserData.instance.life.ChangeCount(-1);
    }

    /// <summary>
    /// Whether a window was open as the frame began: the window manager's back handler runs before
    /// OnEscapeClick and has closed the top window by then.
    /// </summary>
    private bool windowWasOpen;

    private void LateUpdate()
    {
        windowWasOpen = WindowsManager.instance.HasOpenWindows();
    }

    /// <summary>
    /// The back key with a window open only closes that window (the manager does), and the level goes
    /// on once none is left; with no window open it asks whether to leave the level.
    /// </summary>
    private void OnEscapeClick()
    {
        if (windowWasOpen)
        {
            if (WindowsManager.instance.HasNoOpenWindows())
            {
                PlayPanel.instance.Resume();
            }
            return;
        }
        if (shownQuitConfirm || PlayPanel.instance.isFinished || WindowsManager.instance.GetOpenWindowsCount() > 0)
        {
            return;
        }
        shownQuitConfirm = true;
        PlayPanel.instance.Pause();
        WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("window-quit-to-menu-title"), LocaleManager.instance.GetItem("exit-confirm"), isOK =>
        {
            if (isOK)
            {
                onFailConfirm();
            }
            else
            {
                PlayPanel.instance.Resume();
            }
        });
    }
}
