using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level's button on the map ("pillow"): it shows the level's number, the stars of the player's best result and a
/// lock while the level is not open. A tap on an open level opens its start window, or the no-lives window when the
/// player has no lives; a tap on a locked level does nothing.
/// </summary>
public class Pillow : MonoBehaviour
{
    [SerializeField]
    private UILabel numberLabel;

    [SerializeField]
    private GameObject star1;

    [SerializeField]
    private GameObject star2;

    [SerializeField]
    private GameObject star3;

    [SerializeField]
    private GameObject lockIcon;

    /// <summary>
    /// The friends' labels standing on this pillow; they show and hide with it.
    /// </summary>
    private readonly List<Animator> mapFriendLabelAnimators = new List<Animator>();

    public LevelLibItem level { get; private set; }

    /// <summary>
    /// Shows the level: its number, its stars and its lock. A bonus pillow also gets the bundle of the map it stands
    /// on.
    /// </summary>
    public void Load(LevelLibItem level, BundleLibItem bundle = null)
    {
        this.level = level;

        numberLabel.text = level.dotID.ToString();

        CompletedLevelStatisticsStruct statistics = UserData.instance.levelStatistics.GetStatistics(level.id);
        int stars = statistics != null ? statistics.bestStarCount : 0;

        star1.SetActive(stars >= 1);
        star2.SetActive(stars >= 2);
        star3.SetActive(stars >= 3);

        lockIcon.SetActive(!IsOpen());
    }

    public void AddMapFriendLabelAnimator(Animator animator)
    {
        mapFriendLabelAnimators.Add(animator);
    }

    public void OnClick()
    {
        if (level == null || !IsOpen())
        {
            return;
        }

        if (UserData.instance.life.count > 0)
        {
            WindowsManager.instance.ShowStartLevel(level);
        }
        else
        {
            WindowsManager.instance.ShowNoLives();
            AudioManager.instance.Play("end_energy", false, gameObject, 1f);
        }
    }

    /// <summary>
    /// A played level is open. Otherwise a usual level is open up to the current one (no further than the last
    /// available level), a bonus level when the player meets its needs, and an advertising level when it is the
    /// current level of its zone.
    /// </summary>
    private bool IsOpen()
    {
        if (UserData.instance.levelStatistics.GetStatistics(level.id) != null)
        {
            return true;
        }

        if (level.isBonusType)
        {
            return level.needs.TestIsPlayerMeets(UserData.instance);
        }

        if (level.isAdvType)
        {
            ZoneLibItem zone = ZoneLibrary.instance.GetByLevel(level.id);
            LevelLibItem currentLevelForZone = zone != null ? UserData.instance.levelStatistics.GetCurrentLevelForZone(zone) : null;
            return currentLevelForZone != null && currentLevelForZone.id == level.id;
        }

        // The current level of the usual ones: the unlocked level, or the one after the last passed while a bonus
        // level is the unlocked one.
        LevelLibItem currentLevel = UserData.instance.CurrentUnlockedLevel;
        if (!currentLevel.isUsualType)
        {
            currentLevel = LevelLibrary.instance.GetItem(UserData.instance.levelStatistics.currentLevel);
        }
        LevelLibItem lastAvailableLevel = LevelLibrary.instance.GetItem(LevelLibrary.instance.CheckLevelAvailability(currentLevel.id));
        return level.dotID <= currentLevel.dotID && level.dotID <= lastAvailableLevel.dotID;
    }

    private void OnEnable()
    {
        foreach (Animator animator in mapFriendLabelAnimators)
        {
            if (animator != null)
            {
                animator.SetTrigger("Show");
            }
        }
    }

    private void OnDisable()
    {
        foreach (Animator animator in mapFriendLabelAnimators)
        {
            if (animator != null)
            {
                animator.SetTrigger("Hide");
            }
        }
    }
}
