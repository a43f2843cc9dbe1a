/*
 * Runs one ivy obstacle as a component added to the play panel. The ivy has a two-cell body (the
 * main cell and the cell below it) and eight surrounding leg cells. Create registers the obstacle
 * and counts it as a goal, then schedules the visuals after a 2 s window and removes the
 * interaction lock 1 s later. Each CleanCell removes one leg; when none are left, the body is
 * removed and the ivy counts as collected. involvedCellViewsForRestore records which parts still
 * exist, so Reload rebuilds only those. The static helpers give the 4x3 footprint that gem
 * generation uses to avoid ivy areas.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using PFExtensions;

public class IvyMechanics : MonoBehaviour
{
	private const string GEM_OBJECT_NAME = "gem";
	private const string IVY_OBJECT_NAME = "Ivy";

	private const float REMOVE_LEG_ANIMATION_TIME = 0.5f;
	private const float OPEN_ANIMATION_TIME = 1f;
	private const float PRESTART_WINDOW_TIME = 2f;

	private const int GEM_VIEWS_IN_BODY_COUNT = 2;

	/// <summary>
	/// The numeric values double as child indices in the "Ivy" prefab, so reordering them changes
	/// which child is shown for each part.
	/// </summary>
	public enum LinkType : int
	{
		topLeft = 0,
		left,
		bottomLeft,
		underBottomLeft,
		bottomRight,
		underBottomRight,
		topRight,
		right,
		center,
		bottom
	}

	/// <summary>
	/// The number of legs still attached; when it reaches zero, the body is removed.
	/// </summary>
	private int leftedCellsCount = 8;

	private CellData mainCell;

	private Dictionary<LinkType, CellView> involvedCellViews = new Dictionary<LinkType, CellView>();
	/// <summary>
	/// Create fills this with all ten link types (eight legs plus the two body parts); each removed
	/// leg is taken out of it.
	/// </summary>
	public List <LinkType> involvedCellViewsForRestore = new List<LinkType>();

	private GameObject mainViewObject;

	/// <summary>
	/// Adds the "IvyMechanics" lock that Create's delayed call later removes.
	/// </summary>
	private void Start()
	{
		PlayPanel.instance.AddInteractionLock("IvyMechanics");
		SetupCellForNotIncludedThemToHintArray ();
	}

	/// <summary>
	/// Keeps the board locked from the moment the component starts until 3 s after creation. This
	/// lock covers the 2 s before Load and the 1 s opening animation after it.
	/// </summary>
	public static void Create(CellData cell)
	{
		IvyMechanics mechanics = PlayPanel.instance.gameObject.AddComponent<IvyMechanics>();
		PlayPanel.instance.ivyMechanicsList.Add (mechanics);
		LevelScene.levelData.IncreaseIvyGoalCounts ();

		mechanics.mainCell = cell;
		// Marks the cell below the main cell as ivy as well.
		mechanics.mainCell.bottomCell.hasIvy = true;

		for (int i = 0; i < mechanics.leftedCellsCount + GEM_VIEWS_IN_BODY_COUNT; i++) 
		{
			mechanics.involvedCellViewsForRestore.Add ((LinkType)i);
		}

		// The views are built only after the prestart window, through Load.
		mechanics.Invoke (PRESTART_WINDOW_TIME, () => 
			{
				mechanics.Load(cell);
			}
		);

		mechanics.Invoke ((PRESTART_WINDOW_TIME + OPEN_ANIMATION_TIME), () => 
			{
				PlayPanel.instance.RemoveInteractionLock("IvyMechanics");
			}
		);
	}

	public void SetCellsFetter()
	{
		mainCell.hasFetter = true;
		mainCell.bottomCell.hasFetter = true;
		mainCell.topLeftCell.hasFetter = true;
		mainCell.topRightCell.hasFetter = true;
		mainCell.leftCell.hasFetter = true;
		mainCell.rightCell.hasFetter = true;
		mainCell.bottomLeftCell.hasFetter = true;
		mainCell.bottomCell.hasFetter = true;
		mainCell.bottomRightCell.hasFetter = true;
		mainCell.bottomCell.bottomLeftCell.hasFetter = true;
		mainCell.bottomCell.bottomRightCell.hasFetter = true;
	}

	/// <summary>
	/// Removes one leg's view and its cell state. Because ResetLegView drops the leg from the
	/// restore list, a later Reload will not bring it back.
	/// </summary>
	public void CleanCell(CellData cell)
	{
		ResetLegView (cell);
		ResetCell (cell);

		leftedCellsCount--;
		if (leftedCellsCount <= 0)
		{
			LevelScene.levelData.IncreaseIvyCollectedCounts ();
			RemoveBody ();
		}
	}

	/// <summary>
	/// Rebuilds the views of the remaining parts without animation and recomputes the leg count
	/// from the restore list.
	/// </summary>
	public void Reload()
	{
		leftedCellsCount = involvedCellViewsForRestore.Count - GEM_VIEWS_IN_BODY_COUNT;
		
		involvedCellViews.Clear();
		FindViews ();
		SetupGemViews (false);
	}

	private void Load(CellData cell)
	{
		FindViews ();
		SetupGemViews (true);
	}

	/// <summary>
	/// Clears the restore list so that Reload rebuilds nothing. The cell state is reset
	/// immediately, while the view hiding and BlowIvyBody wait for the leg animation time.
	/// </summary>
	private void RemoveBody()
	{
		involvedCellViewsForRestore.Clear ();
		ResetBodyView (mainCell);
		ResetCell (mainCell);
		ResetCell (mainCell.bottomCell);
		this.Invoke (REMOVE_LEG_ANIMATION_TIME, () =>
		{
			PlayPanel.instance.BlowIvyBody(mainCell);
			PlayPanel.instance.BlowIvyBody(mainCell.bottomCell);
		});
	}

	private void ResetBodyView(CellData cell)
	{
		if (mainViewObject == null)
		{
			return;
		}

		this.Invoke (REMOVE_LEG_ANIMATION_TIME, () =>
		{
			mainViewObject.SetActive (false);
			mainViewObject.transform.parent.gameObject.SetActive (false);
			mainViewObject.transform.parent.localPosition = Vector3.zero;
		});
	}

	/// <summary>
	/// Looks up the link type of the view whose cell matches, plays "Run" on that part's child, and
	/// after 0.5 s resets the animator, hides the child and restores its transform.
	/// </summary>
	private void ResetLegView(CellData cell)
	{
		KeyValuePair<LinkType, CellView> objectToDestroy = involvedCellViews.Where (x => x.Value.cell == cell).FirstOrDefault ();
		LinkType linkType = objectToDestroy.Key;
		CellView view = objectToDestroy.Value;

		Transform cellChild = view.transform.Find(IVY_OBJECT_NAME);
		GameObject baseIvyView = cellChild.gameObject;
		
		// The child index is the link type of the matched view.
		GameObject ivyViewObject = baseIvyView.transform.GetChild ((int)involvedCellViews.Where (x => x.Value == view).FirstOrDefault ().Key).gameObject;

		Quaternion ivyViewObjectOldRotation = ivyViewObject.transform.localRotation;
		Animator animator = ivyViewObject.GetComponent<Animator> ();
		
		animator.SetTrigger ("Run");
		this.Invoke(REMOVE_LEG_ANIMATION_TIME, () => {
			ivyViewObject.GetComponent<Animator> ().SetTrigger ("Reset");
			
			ivyViewObject.SetActive (false);
			ivyViewObject.transform.localPosition = Vector3.zero;
			ivyViewObject.transform.localRotation = ivyViewObjectOldRotation;
		});
		
		involvedCellViewsForRestore.Remove (linkType);
	}

	/// <summary>
	/// Returns a cell to normal play: enabled, touchable and free of the mechanic.
	/// </summary>
	private void ResetCell(CellData cell)
	{
		cell.isUntouchable = false;
		
		// A fetter that the cell had in its own elements survives; only a fetter added by the ivy
		// is cleared.
		if (!cell.elements.Contains (CellElementLibrary.instance.fetterItem))
		{
			cell.hasFetter = false;
		}
		
		cell.mechanics = null;
		cell.enabled = true;
		cell.isMechanicsBody = false;
		
		if (cell.hasIvy)
		{
			cell.hasIvy = false;
		}
	}

	public void FindViews()
	{
		involvedCellViews.Add(LinkType.topLeft, PlayPanel.instance.cellsLayer.cellViews[mainCell.topLeftCell]);
		involvedCellViews.Add(LinkType.topRight, PlayPanel.instance.cellsLayer.cellViews[mainCell.topRightCell]);
		involvedCellViews.Add(LinkType.left, PlayPanel.instance.cellsLayer.cellViews[mainCell.leftCell]);
		involvedCellViews.Add(LinkType.center, PlayPanel.instance.cellsLayer.cellViews[mainCell]);
		involvedCellViews.Add(LinkType.right, PlayPanel.instance.cellsLayer.cellViews[mainCell.rightCell]);
		involvedCellViews.Add(LinkType.bottomLeft, PlayPanel.instance.cellsLayer.cellViews[mainCell.bottomLeftCell]);
		involvedCellViews.Add(LinkType.bottom, PlayPanel.instance.cellsLayer.cellViews[mainCell.bottomCell]);
		involvedCellViews.Add(LinkType.bottomRight, PlayPanel.instance.cellsLayer.cellViews[mainCell.bottomRightCell]);
		involvedCellViews.Add(LinkType.underBottomLeft, PlayPanel.instance.cellsLayer.cellViews[mainCell.bottomCell.bottomLeftCell]);
		involvedCellViews.Add(LinkType.underBottomRight, PlayPanel.instance.cellsLayer.cellViews[mainCell.bottomCell.bottomRightCell]);
	}

	/// <summary>
	/// Only the center part gets a visual here; the bottom body cell is only marked as body.
	/// </summary>
	public void SetupGemViews(bool needAnimation)
	{
		//центральный гем
		SetupMainGemView (involvedCellViews [LinkType.center], LinkType.center);
		// Stored so that ResetBodyView can hide it and its parent later.
		mainViewObject = ShowView (involvedCellViews [LinkType.center], LinkType.center, needAnimation);

		//нижний гем
		SetupMainGemView (involvedCellViews [LinkType.bottom], LinkType.bottom);

		//ноги
		SetupLegGemView (involvedCellViews [LinkType.topLeft], LinkType.topLeft, needAnimation);
		// Legs already removed are skipped inside SetupLegGemView via the restore list.
		SetupLegGemView (involvedCellViews [LinkType.topRight], LinkType.topRight, needAnimation);
		SetupLegGemView (involvedCellViews [LinkType.left], LinkType.left, needAnimation);
		SetupLegGemView (involvedCellViews [LinkType.right], LinkType.right, needAnimation);
		SetupLegGemView (involvedCellViews [LinkType.bottomLeft], LinkType.bottomLeft, needAnimation);
		SetupLegGemView (involvedCellViews [LinkType.bottomRight], LinkType.bottomRight, needAnimation);
		SetupLegGemView (involvedCellViews [LinkType.underBottomLeft], LinkType.underBottomLeft, needAnimation);
		SetupLegGemView (involvedCellViews [LinkType.underBottomRight], LinkType.underBottomRight, needAnimation);
	}

	/// <summary>
	/// Legs stay enabled but become untouchable and fettered.
	/// </summary>
	public void SetupLegGemView(CellView view, LinkType linkType, bool needAnimation)
	{
		if (!involvedCellViewsForRestore.Contains (linkType))
		{
			return;
		}

		ShowView (view, linkType, needAnimation);
		SetupLegCell (view.cell);
	}

	public void SetupMainGemView(CellView view, LinkType linkType)
	{
		if (!involvedCellViewsForRestore.Contains (linkType))
		{
			return;
		}
		
		SetupMainCell (view.cell);
	}

	/// <summary>
	/// Instantiates a new "Ivy" prefab under the cell view and activates only the child for this
	/// link type; it returns null for parts already removed.
	/// </summary>
	private GameObject ShowView(CellView view, LinkType linkType, bool needAnimation)
	{
		if (!involvedCellViewsForRestore.Contains (linkType))
		{
			return null;
		}

		GameObject ivyViewObject = Instantiate (Resources.Load (IVY_OBJECT_NAME)) as GameObject;
		ivyViewObject.transform.parent = view.transform;
		ivyViewObject.transform.localPosition = Vector3.zero;
		ivyViewObject.name = IVY_OBJECT_NAME;
		ivyViewObject.SetActive (true);

		GameObject baseIvyView = ivyViewObject.transform.GetChild ((int)linkType).gameObject;
		baseIvyView.SetActive (true);

		// Without animation, the animators jump to their end state and the rope is hidden, showing
		// the ivy as already settled.
		if (!needAnimation)
		{
			foreach (var iterator in view.GetComponentInChildren<IvyView> ().ivyMechanicsPositionAnimators)
			{
				iterator.RewindToEnd ();
			}
			view.GetComponentInChildren<IvyView> ().ivyMechanicsRopeScaleAnimator.gameObject.SetActive (false);
		}

		return baseIvyView;
	}

	/// <summary>
	/// Fetters the left and right columns over four rows, plus the body cells: ten cells in all.
	/// The top and under-bottom center cells of the footprint are not fettered.
	/// </summary>
	private void SetupCellForNotIncludedThemToHintArray ()
	{
		mainCell.leftCell.topCell.hasFetter
				= mainCell.leftCell.hasFetter 
				= mainCell.leftCell.bottomCell.hasFetter 
				= mainCell.leftCell.bottomCell.bottomCell.hasFetter = true;

		mainCell.hasFetter = mainCell.bottomCell.hasFetter = true;

		mainCell.rightCell.topCell.hasFetter 
				= mainCell.rightCell.hasFetter 
				= mainCell.rightCell.bottomCell.hasFetter 
				= mainCell.rightCell.bottomCell.bottomCell.hasFetter = true;

		PlayPanel.instance.RemoveInteractionLock("unknown");
	}

	/// <summary>
	/// Body cells are disabled and lose their gem, so no gem occupies the body.
	/// </summary>
	private void SetupMainCell(CellData cell)
	{
		cell.isUntouchable = true;
		cell.mechanics = this;
		cell.enabled = false;
		cell.isMechanicsBody = true;
		cell.gem = null;
	}

	private void SetupLegCell(CellData cell)
	{
		cell.isUntouchable = true;
		cell.mechanics = this;
		cell.hasFetter = true;
		PlayPanel.instance.RemoveInteractionLock("unknown");
	}

	/// <summary>
	/// Returns all twelve cells of the 4x3 rectangle spanning rows row-1..row+2 and columns
	/// col-1..col+1.
	/// </summary>
	public static List<int[]> GetOccupiedCellsCoordinates(int row, int col)
	{
		List<int[]> allCoordinatesList = new List<int[]> ()
			{
				new int[] { row - 1, col - 1 },
				new int[] { row - 1, col + 1 },
				new int[] { row, col - 1 },
				new int[] { row, col },
				new int[] { row, col + 1 },
				new int[] { row + 1, col - 1 },
				new int[] { row + 1, col },
				new int[] { row + 1, col + 1 },
				new int[] { row + 2, col - 1 },
				new int[] { row + 2, col + 1 },
				new int[] { row + 2, col },
				new int[] { row - 1, col }
			};

		return allCoordinatesList;
	}

	/// <summary>
	/// True if the cell lies in any ivy's footprint. For example, an ivy at (2,3) covers rows 1..4
	/// and columns 2..4, so (4,3) is inside and (5,3) is not.
	/// </summary>
	public static bool IsCellInMechanicArea (List<CellData> ivyData, int cellRow, int cellCol)
	{
		foreach (var ivyCell in ivyData) 
		{
			var occupieCoord = GetOccupiedCellsCoordinates (ivyCell.row, ivyCell.col);
			foreach (var coord in occupieCoord) 
			{
				if (coord [0] == cellRow && coord [1] == cellCol)
				{
					return true;
				}
			}
		}
		return false;
	}
}
