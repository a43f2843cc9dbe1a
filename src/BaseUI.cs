/*
 * Base for orientation-aware UI screens: Awake subscribes the empty, overridable handlers to the
 * assigned OrientationController and OnDestroy unsubscribes them, so overrides must call base in
 * both.
 */
using System;
using UnityEngine;

public class BaseUI : MonoBehaviour
{
	[SerializeField]
	protected UIRoot uiRoot;

	[SerializeField]
	protected OrientationController orientationController;

	public static Transform panelRune;

	public BaseUI()
	{
	}

	public float Ratio
	{
		get
		{
			// Scale from screen pixels to UI units; e.g. activeHeight 1280 on a 1920-pixel screen
			// gives about 0.667.
			return (float)this.uiRoot.activeHeight / Screen.height;
		}
	}

	protected virtual void Awake()
	{
		this.orientationController.ToLandscapeEvent += this.OnChangeOrientationToLandscape;
		this.orientationController.ToPortraitEvent += this.OnChangeOrientationToPortrait;
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
		base.StopAllCoroutines();
		this.orientationController.ToLandscapeEvent -= this.OnChangeOrientationToLandscape;
		this.orientationController.ToPortraitEvent -= this.OnChangeOrientationToPortrait;
	}

	protected virtual void OnChangeOrientationToLandscape(object sender, EventArgs e)
	{
	}

	protected virtual void OnChangeOrientationToPortrait(object sender, EventArgs e)
	{
	}
}
