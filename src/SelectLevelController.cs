/*
 * Lists up to 15 finished, non-bonus levels with a best result of 1 or 2 stars so the player can
 * replay them. Start shows the player's total stars and gathers the 1-star levels first and then
 * the 2-star ones. LoadPillow then clones one tile per level into the grid, with its stars and its
 * level number drawn from digit textures. Each tile's name carries the level's dotID, which
 * OnSelectLevel matches to pick the level. It then opens that level's start window or the no-lives
 * window and closes this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectLevelController : WindowController
{
	[SerializeField]
	protected GameObject closeBtn;
  [SerializeField]
  private GameObject pillowPrefab;

  [SerializeField]
  private UIGrid grid;
  [SerializeField]
  private UITexture digit;

  [SerializeField]
  private UITexture star_1;
  [SerializeField]
  private UITexture star_2;
  [SerializeField]
  private UITexture star_3;

  [SerializeField]
  public UILabel stars_enm;
  [SerializeField]
  public UILabel stars_full;

  private List<CompletedLevelStatisticsStruct> pillowsList;
  private List<int> levels = new List<int>();
   
  /// <summary>
  /// Ten textures, one per digit 0 to 9, loaded in LoadPillow and indexed by the digit's value.
  /// </summary>
  private Texture[] digitTexture = new Texture[10];

	protected override void Start()
	{
		base.Start();

		UIEventListener.Get(closeBtn).onPress += OnCloseClick;

    stars_enm.text = UserData.instance.levelStatistics.GetTotalStarCount().ToString();
    // Places stars_full just right of the total star count, so it moves as that number gets wider.
    stars_full.transform.localPosition = new Vector3(stars_enm.transform.localPosition.x + stars_enm.width, -108);

    pillowsList = new List<CompletedLevelStatisticsStruct>();
    List<CompletedLevelStatisticsStruct> pillowsListUnfiltered = new List<CompletedLevelStatisticsStruct>();

    int n = 1;

    foreach (CompletedLevelStatisticsStruct clss in UserData.instance.levelStatistics.dict.Values)
    {
      LevelLibItem lli = LevelLibrary.instance.GetItem(clss.level);

      // Levels with 0 or 3 stars and bonus levels never enter the list.
      if (clss.bestStarCount != 0 && clss.bestStarCount != 3 && !lli.isBonusType)
        pillowsListUnfiltered.Add(clss);
    }

    // Two passes, n 1 then 2, put 1-star levels before 2-star ones. The inner break and the check
    // below both stop at 15 entries: 10 one-star and 8 two-star levels give all 10 plus the first
    // 5 two-star.
    while (n != 3)
    {
      foreach (CompletedLevelStatisticsStruct clss in pillowsListUnfiltered)
      {
        if (clss.bestStarCount == n) 
          pillowsList.Add(clss);

        if (pillowsList.Count > 14)
          break;
      }

      n++;

      if (pillowsList.Count > 14 || n == 3)
        break;
    }

    LoadPillow();
		Open(true);
	}

  void LoadPillow()
  {
    // Init digits values
    for (int n = 0; n < 10; n++)
      digitTexture[n] = Resources.Load<Texture>("Digits/dgt_color_" + n.ToString());

    // star_3 starts with the filled star and star_1 with the empty one; both textures are kept
    // here before being overwritten below.
    Texture textureStar_3 = star_3.mainTexture;
    Texture textureStar_1 = star_1.mainTexture;

    star_3.mainTexture = textureStar_1; 

    // The template is active while cloning so each clone starts active; it is turned off again
    // after the loop.
    pillowPrefab.gameObject.SetActive(true);

    foreach (CompletedLevelStatisticsStruct clss in pillowsList)
    {
      // All three stars reset to empty for each tile, then star_1 and star_2 fill per
      // bestStarCount; only 1 or 2 reach here, so star_3 stays empty.
      star_1.mainTexture = textureStar_1; 
      star_2.mainTexture = textureStar_1;
      star_3.mainTexture = textureStar_1; 

      levels.Add(clss.level);
      if (clss.level != 0)
      {
        if (clss.bestStarCount >= 1)
          star_1.mainTexture = textureStar_3;

        if (clss.bestStarCount >= 2)
          star_2.mainTexture = textureStar_3;
      }

      LevelLibItem lli = LevelLibrary.instance.GetItem(clss.level);
      // Instantiate adds (Clone) to this name, which OnSelectLevel compares against.
      pillowPrefab.name = lli.dotID.ToString();
      string numberStr = lli.dotID.ToString();

      // First figure is number
      digit.name = numberStr.Substring(0,1);
      digit.mainTexture = digitTexture[Convert.ToInt32(digit.name)];
      // Shifts the first digit left by 6 per extra digit to centre the number: for dotID 123 it
      // sits at x -15 and the next two digits at 0 and 15.
      digit.transform.localPosition = new Vector3(-3 - (numberStr.Length-1)*6, 24, 0);  

      GameObject select = UnityEngine.Object.Instantiate<GameObject>(pillowPrefab);
      UIEventListener.Get(select).onPress += OnSelectLevel;
      select.transform.parent = transform.Find("Body");
      select.transform.localScale = transform.Find("Body").localScale;

      for (int n = 0; n < numberStr.Length-1; n++)
      {
        // digit.name holds the current character so Convert.ToInt32 can turn it into the texture
        // index.
        digit.name = numberStr.Substring(n+1,1);

        UITexture figure = UnityEngine.Object.Instantiate<UITexture>(digit);
        figure.mainTexture = digitTexture[Convert.ToInt32(digit.name)];
        figure.transform.parent = select.transform;
        figure.transform.localPosition = digit.transform.localPosition + new Vector3 ((n+1) * 15, 0, 0);
        figure.transform.localScale = select.transform.localScale;
      }

      grid.AddChild(select.transform);
    }

    pillowPrefab.gameObject.SetActive(false);
  }

  void Update()
  {

  }

	protected void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			Close(false, true);
		}
	}

  protected void OnSelectLevel(GameObject btn, bool isPressed)
  {
    if (isPressed)
    {
      // Finds the level whose dotID plus (Clone) equals the pressed tile's name; with no match
      // Find gives 0.
      int levelNumber = levels.Find(lli => LevelLibrary.instance.GetItem(lli).dotID + "(Clone)" == btn.name);

      if (UserData.instance.life.count > 0)
        WindowsManager.instance.ShowStartLevel(LevelLibrary.instance.GetItem(levelNumber));
      else
      {
        WindowsManager.instance.ShowNoLives();
        AudioManager.instance.Play("end_energy", false, gameObject, 1f);
      }

      // Closes in every case, after the next window has been requested.
      Close(false, true);
    }
  }
}
