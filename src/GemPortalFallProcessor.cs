/*
 * Animates a gem's view through a portal in two phases, driven by the scene's gem-process loop via
 * Update. In the first phase the view accelerates down out of the source cell. Then it jumps to
 * the target cell and, on the next update, finishes by storing its final speed on the gem and
 * invoking the callback. Pause freezes Update until Resume is called.
 */
using System;

using UnityEngine;
using PFExtensions;

public class GemPortalFallProcessor
{
	private GemData gem;
	private GemView view;

	private int targetY;
	private float speed;
	private float dy;

	private Action callback;
	private Action<CellData> colorTransformFunc;

	private static float acceleration = 2.5f;
	private static float maxSpeed = 20f;

	private int startTimeStamp;
	private int pauseTimeStamp;

	private bool isOut;
	private CellData targetCell;

	private LevelScene scene;

	public GemPortalFallProcessor (CellData sourceCell, CellData targetCell, GemView view, Action<CellData> colorTransformFunc, Action callback, LevelScene scene)
	{
		this.startTimeStamp = 0;
		this.targetCell = targetCell;
		this.gem = targetCell.gem;
		this.view = view;
		// The first phase ends when the view has fallen out through the bottom of the entry cell.
		this.targetY = -(sourceCell.row + 1) * PlayPanel.CELL_HEIGHT;
		this.colorTransformFunc = colorTransformFunc;
		this.callback = callback;
		// The gem is the one already assigned to the target cell, and its fall starts at its
		// current speed, capped at maxSpeed.
		this.speed = Mathf.Min (gem.fallSpeed, GemPortalFallProcessor.maxSpeed);
		this.dy = view.transform.localPosition.y;
		this.isOut = true;
		this.scene = scene;
	}

	public void Start()
	{
		scene.AddGemProcess (Update);
	}

	public bool Update()
	{
		// While paused, every update is a no-op that keeps the process registered.
		if (pauseTimeStamp > 0)
			return false;

		if (startTimeStamp > 0) 
		{
			if (PFExtension.GetTimestamp () >= startTimeStamp)
				startTimeStamp = 0;
			else
				return false;
		}

		// Speed grows by 2.5 per frame up to 20; for example, 12 becomes 14.5, 17, 19.5, 20.
		if (speed < GemPortalFallProcessor.maxSpeed)
		{
			speed = Mathf.Min (speed + GemPortalFallProcessor.acceleration, GemPortalFallProcessor.maxSpeed);
		}

		dy -= speed;
		Vector3 position = view.transform.localPosition;
		view.transform.localPosition = new Vector3 (position.x, Mathf.Max (dy, targetY), position.z);

		// On the first phase targetY is the bottom of the entry cell, so the exit is reached when
		// the view has fallen out of it.
		if (dy <= targetY)
		{
			if (isOut)
			{
				// In the second phase targetY is the target cell's own top edge, and dy is set to
				// it. The next update's subtraction therefore already satisfies dy <= targetY,
				// which ends the animation.
				targetY = -targetCell.row * PlayPanel.CELL_HEIGHT;
				view.transform.localPosition = new Vector3 (targetCell.col * PlayPanel.CELL_WIDTH, targetY);
				dy = targetY;

				if (colorTransformFunc != null)
					colorTransformFunc(targetCell);

				isOut = false;
			}
			else
			{
				// Storing the speed lets the gem's next motion continue at the portal exit speed.
				gem.fallSpeed = speed;
				if (callback != null) callback();
				return true;
			}
		}
		return false;
	}

	public void Pause()
	{
		pauseTimeStamp = PFExtension.GetTimestamp ();
	}

	/// <summary>
	/// Shifts any pending start time later by the length of the pause, so the delay is not
	/// shortened by it.
	/// </summary>
	public void Resume()
	{
		if (startTimeStamp > 0) startTimeStamp += PFExtension.GetTimestamp () - this.pauseTimeStamp;

		pauseTimeStamp = 0;
	}
}
