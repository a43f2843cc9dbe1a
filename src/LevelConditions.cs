/*
 * Parses a level's JSON condition list into typed condition objects, keeping one list per kind,
 * and can flatten them back into a single list. The constructor reads each entry's integer "type"
 * and appends a condition built from that entry to the matching list. Entries whose type matches
 * no case are skipped. A source without "condition_list" leaves every list empty. allConditions
 * joins all the lists in a fixed order, and that order decides which condition a first-match
 * search over the result finds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

[Serializable]
public class LevelConditions
{
    [SerializeField]
    public List<GuideLevelCondition> guide = new List<GuideLevelCondition>();

    [SerializeField]
    public List<ShellLevelCondition> shell = new List<ShellLevelCondition>();

    [SerializeField]
    public List<ColorLevelCondition> color = new List<ColorLevelCondition>();

    [SerializeField]
    public List<ColorBirdLevelCondition> colorBird = new List<ColorBirdLevelCondition>();

    [SerializeField]
    public List<BirdLevelCondition> bird = new List<BirdLevelCondition>();

    [SerializeField]
    public List<TimerBombLevelCondition> timerBomb = new List<TimerBombLevelCondition>();

    [SerializeField]
    public List<ComboLevelCondition> combo = new List<ComboLevelCondition>();

    [SerializeField]
    public List<ChestLevelCondition> chest = new List<ChestLevelCondition>();

    [SerializeField]
    public List<BubbleLevelCondition> bubble = new List<BubbleLevelCondition>();

    [SerializeField]
    public List<IvyMechanicsLevelCondition> ivies = new List<IvyMechanicsLevelCondition>();

    [SerializeField]
    public List<SnitchesLevelCondition> snitches = new List<SnitchesLevelCondition>();

    [SerializeField]
    public List<FeedCatLevelCondition> feedCats = new List<FeedCatLevelCondition>();

    [SerializeField]
    public List<MouseMechanicsLevelCondition> mouses = new List<MouseMechanicsLevelCondition>();

    [SerializeField]
    public List<DestroyAllShellLevelCondition> destroyAllShell = new List<DestroyAllShellLevelCondition>();

    [SerializeField]
    public List<ColorComboLevelCondition> colorCombo = new List<ColorComboLevelCondition>();

    /// <summary>
    /// Entries are added in the order they appear in the JSON, so several entries of one type
    /// become several objects in that type's list.
    /// </summary>
    public LevelConditions(JToken source)
    {
        if(source["condition_list"] != null)
        {
            foreach(JToken item in source["condition_list"])
            {
                switch((int)item["type"])
                {
                    case ConditionType.GUIDE:
                        guide.Add(new GuideLevelCondition(item));
                        break;
                    case ConditionType.DISSOLVE:
                        shell.Add(new ShellLevelCondition(item));
                        break;
                    // SWITCHER entries are stored in destroyAllShell.
                    case ConditionType.SWITCHER:
                        destroyAllShell.Add(new DestroyAllShellLevelCondition(item));
                        break;
                    case ConditionType.COLOR:
                        color.Add(new ColorLevelCondition(item));
                        break;
                    case ConditionType.COLOR_BIRD:
                        colorBird.Add(new ColorBirdLevelCondition(item));
                        break;
                    case ConditionType.BIRD:
                        bird.Add(new BirdLevelCondition(item));
                        break;
                    case ConditionType.TIMER_BOMB:
                        timerBomb.Add(new TimerBombLevelCondition(item));
                        break;
                    case ConditionType.COMBO:
                        // A COMBO entry expands into one ComboLevelCondition per element of its
                        // "combo" array, and each one is also given the parent entry. A "combo"
                        // array with three elements yields three conditions.
                        foreach(JToken combo_item in item["combo"])
                        {
                            combo.Add(new ComboLevelCondition(combo_item, item));
                        }
                        break;
                    case ConditionType.CHEST_TREASURE:
                        chest.Add(new ChestLevelCondition(item));
                        break;
                    case ConditionType.BURST_BUBBLES:
                        bubble.Add(new BubbleLevelCondition(item));
                        break;
                    case ConditionType.HONEY:
                        ivies.Add(new IvyMechanicsLevelCondition(item));
                        break;
                    case ConditionType.SNITCH:
                        snitches.Add(new SnitchesLevelCondition(item));
                        break;
                    case ConditionType.CAT:
                        feedCats.Add(new FeedCatLevelCondition(item));
                        break;
                    case ConditionType.MOUSE:
                        mouses.Add(new MouseMechanicsLevelCondition(item));
                        break;
                    // This case uses a literal type value rather than a ConditionType constant;
                    // entries with that value become color-combo conditions.
                    case 9:
                        colorCombo.Add(new ColorComboLevelCondition(item));
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Builds a new list on every access, so changing the result never changes the per-type fields,
    /// and every call pays for a full copy.
    /// </summary>
    public List<BaseLevelCondition> allConditions 
    {
        get 
        {
            List<BaseLevelCondition> list = new List<BaseLevelCondition>();
            // Lists are appended in the order written here, which differs from the switch above;
            // within each list, items keep their JSON order.
            list.AddRange(guide.ToArray());
            list.AddRange(shell.ToArray());
            list.AddRange(color.ToArray());
            list.AddRange(colorBird.ToArray());
            list.AddRange(bird.ToArray());
            list.AddRange(timerBomb.ToArray());
            list.AddRange(combo.ToArray());
            list.AddRange(chest.ToArray());
            list.AddRange(bubble.ToArray());
            list.AddRange(ivies.ToArray());
            list.AddRange(snitches.ToArray());
            list.AddRange(feedCats.ToArray());
            list.AddRange(mouses.ToArray());
            list.AddRange(destroyAllShell.ToArray());
            list.AddRange(colorCombo.ToArray());
            return list;
        }
    }
}
