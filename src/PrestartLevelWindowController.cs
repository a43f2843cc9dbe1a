/*
 * Shows a level's goals before the level starts. Load takes the level and an optional callback and
 * builds one item per goal under goalsContent. It then opens the window only after two
 * end-of-frame waits. The first item shows the level's first grading score beside a star icon. The
 * others come from the level's conditions, with one item per color in a color combo condition. A
 * press anywhere on the window, or the delay set in Start, closes it, and OnClosed then resumes
 * PlayPanel and runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class PrestartLevelWindowController : WindowController
{
	[SerializeField]
  private GameObject goalsContent;
	[SerializeField]
  private GameObject conditionItemPrefab;

	[SerializeField]
	private LevelData level;
  /// <summary>
  /// Run from OnClosed and then cleared, so a later close does not call it a second time.
  /// </summary>
  private Action callback;

  /// <summary>
  /// Holds the Label of the last item CreateCondition made; UpdateOrientation changes the font size
  /// of this one label only.
  /// </summary>
  private UILabel conditionLabel;

	protected override void Start()
	{
		base.Start();

		UIEventListener.Get(gameObject).onPress += OnCloseClick;
		// Closes the window by itself after 2 seconds if no press has closed it first.
		this.Invoke(2f, () => Close());
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Load(LevelData level, Action callback = null)
	{
		this.level = level;
    this.callback = callback;

		LoadConditions();
		StartCoroutine(LoadCoroutine());
	}

  private void LoadConditions()
  {
    LoadScoreCondition();
    LoadMainCondition();
    RepositionConditions();
  }

  // Load score condition
  private void LoadScoreCondition()
  {
    // The first entry of gradingPoints is the score shown; an empty list throws here.
    string scoreLabelText = level.levelLib.gradingPoints[0].ToString();

    if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
      CreateCondition(true, "ico_star_full_74x74", scoreLabelText, 0);
    else
      CreateCondition(true, "ico_star_full_74x74", scoreLabelText, 0);
  }

  // Load main condition
  private void LoadMainCondition()
  {
    string spriteName = string.Empty;
    string labelText = string.Empty;
    // The score item sits at x 0, so goals start at 130 and step by 130: a move goal and then a
    // color combo with two colors land at 130, 260 and 390.
    float x = 130;

    foreach (BaseLevelCondition condition in level.levelLib.conditions.allConditions)
    {
      // For all but color combo conditions
      spriteName = condition.SpriteName;

      if (condition.type == ConditionType.COMBO)
        labelText = (condition as ComboLevelCondition).comboCount.ToString();
      else if (condition.type == ConditionType.HONEY)
        labelText = level.IvyGoalCount.ToString();
      else
        labelText = condition.GetTotalCount().ToString();

      // For color combo conditions
      if (condition as ColorComboLevelCondition != null)
      {
        foreach (ColorComboStruct key in (condition as ColorComboLevelCondition).comboCount.Keys)
        {
          CreateCondition(false, ColorComboConditionItem.iconName(key), (condition as ColorComboLevelCondition).comboCount[key].ToString(), x);
          x += 130;
        }
      }
      else
      {
        CreateCondition(false, spriteName, labelText, x);
        x += 130;
      }
    }
  }

  // Reposition condition labels
  private void RepositionConditions()
  {
    // Runs after every item exists, so the grid lays out all of goalsContent's children by its own
    // settings.
    goalsContent.GetComponent<UIGrid>().Reposition();
  }

  // Create condition
  private void CreateCondition(bool isScore, string spriteName, string labelText, float x)
  {
    // The prefab needs children named Sprite, Label and StarsLabel; if one is missing, Find
    // returns null and GetComponent throws.
    GameObject condition = NGUITools.AddChild(goalsContent, conditionItemPrefab);
    UISprite conditionSprite = condition.transform.Find("Sprite").GetComponent<UISprite>();
    UILabel conditionLabel = condition.transform.Find("Label").GetComponent<UILabel>();
    UILabel conditionStarsLabel = condition.transform.Find("StarsLabel").GetComponent<UILabel>();

    conditionSprite.spriteName = spriteName;

    // The score goes into StarsLabel and other goals into Label; SetLabel activates only the
    // chosen one and leaves the other as the prefab has it.
    SetLabel(isScore ? conditionStarsLabel : conditionLabel, labelText);

    condition.transform.localPosition = new Vector3(x, 0, 0);

    this.conditionLabel = conditionLabel;
  }

  // Set label
  private void SetLabel(UILabel label, string labelText)
  {
    label.gameObject.SetActive(true);
    label.text = labelText;
  }

	private IEnumerator LoadCoroutine()
	{
		yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
		
		Open(true);
	}

  private void UpdateOrientation(ScreenOrientation newOrientation)
  {
    if (newOrientation == ScreenOrientation.Portrait || newOrientation == ScreenOrientation.PortraitUpsideDown)
      conditionLabel.fontSize = 30;
    else
      conditionLabel.fontSize = 45;
  }

  private void ResizeBackground()
  {
    Vector3 rightSizeDelta = NGUIMath.CalculateRelativeWidgetBounds(GetBody().transform.Find("Right - Anchor")).size;
    int rightSizeY = (int)rightSizeDelta.y;
    // Height is the bounds height of Right - Anchor plus 50, divided by the y scale: bounds of 300
    // at scale 2 give 175.
    background.height = (int)((rightSizeY + 50) / background.transform.localScale.y);
  }

	protected void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			Close();
		}
	}

  protected override void OnClosed()
  {
    base.OnClosed();
    
    // Resume runs on every close, before the callback.
    PlayPanel.instance.Resume();

    if (callback != null)
    {
      callback();
      callback = null;
    }
  }
}
