/*
 * Base for list windows built on an NGUI grid inside a scroll view. On each orientation change it
 * switches the background's aspect source and the grid's column count and cell size. It then
 * starts the subclass's ChangeOrientationCoroutine for the rest of the relayout. RebuildGrid fades
 * the scroll panel out, repositions, calls the RebuildGridChangeablePart hook and fades back in.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Класс отвечает за отображение скроллируемого UI с использованием UI Grid и Scroll View.
/// </summary>
public abstract class ScrollableUI: BaseUI
{
	#region Inspector

	/// <summary>
	/// ChangeGridProperties applies these per orientation: x becomes cellWidth, y becomes
	/// cellHeight, and the column count becomes maxPerLine.
	/// </summary>
	[SerializeField] private Vector2 cellSizesLandscape;
	[SerializeField] private Vector2 cellSizesPortrait;
	[SerializeField] private int columnCountLandscape;
	[SerializeField] private int columnCountPortrait;
	[SerializeField] private UITexture background;

	[SerializeField] private UIPanel scrollViewPanel;
	[SerializeField] protected UIScrollView scrollView;
	[SerializeField] protected TweenPosition scrollViewAnimator;
	[SerializeField] protected UIGrid itemsGrid;

	[SerializeField] protected TweenPosition[] animatorsList;
	[SerializeField] private UIPanel animatorsPanel;

	#endregion

	#region Virtuals

	/// <summary>Перерасчет экрана при смене ориентации.</summary>
	protected abstract IEnumerator ChangeOrientationCoroutine();

	#endregion

	#region Class Functions

	protected override void OnChangeOrientationToLandscape(object sender, EventArgs e)
	{
		base.OnChangeOrientationToLandscape(sender, e);

		SetBackgroundForLandscape();
		ChangeGridProperties(columnCountLandscape, cellSizesLandscape);
		StartCoroutine(ChangeOrientationCoroutine());
	}

	protected override void OnChangeOrientationToPortrait(object sender, EventArgs e)
	{
		base.OnChangeOrientationToPortrait(sender, e);

		SetBackgroundForPortrait();
		ChangeGridProperties(columnCountPortrait, cellSizesPortrait);
		StartCoroutine(ChangeOrientationCoroutine());
	}

	public void ResetScrollView()
	{
		itemsGrid.Reposition();
		scrollView.ResetPosition();
	}

	#endregion

	#region Private Methods

	private void SetBackgroundForLandscape()
	{
		background.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
	}

	private void SetBackgroundForPortrait()
	{
		background.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
	}

	protected void HideAnimatedElements()
	{
		scrollViewPanel.alpha = 0;
		animatorsPanel.alpha = 0;
	}

	protected void ShowAnimatedElements()
	{
		scrollViewPanel.alpha = 1;
		animatorsPanel.alpha = 1;
	}

	private void ChangeGridProperties(int columnCount, Vector2 cellsSize)
	{
		itemsGrid.maxPerLine = columnCount;
		itemsGrid.cellWidth = cellsSize.x;
		itemsGrid.cellHeight = cellsSize.y;
		itemsGrid.Reposition();
	}

	#endregion

	#region Public Methods

	public void AnimateForExit()
	{
		// Only the first animator gets the finish callback, so the map opens when that tween ends,
		// whatever the others do.
		animatorsList[0].SetOnFinished(delegate { GlobalSceneManager.instance.ShowMap(); });
		Array.ForEach(animatorsList, delegate(TweenPosition f) { f.PlayReverse(); });

		scrollViewAnimator.AnimateFromCurrentPosition(new Vector2(0, -Screen.height * Ratio));
	}

	#endregion

	#region Rebuild Grid

	public void RebuildGrid()
	{
		// StartCoroutine cannot run on an inactive object, so an inactive window skips the
		// rebuild.
		if(this.gameObject.activeInHierarchy)
		{
			StartCoroutine(RebuildGridCrtn());
		}
	}

	protected IEnumerator RebuildGridCrtn()
	{
		float fadeSpeed = 2;

		// At fadeSpeed 2 each fade takes about 0.5 s, e.g. 30 frames at 60 fps each changing alpha
		// by about 0.033; alpha is then set to exactly 0 or 1.
		while(scrollView.panel.alpha > 0)
		{
			scrollView.panel.alpha -= Time.deltaTime * fadeSpeed;
			yield return new WaitForEndOfFrame();
		}
		scrollView.panel.alpha = 0;

		ResetScrollView();
		RebuildGridChangeablePart();

		// Gives one frame after the reposition and hook before the fade back in starts.
		yield return new WaitForEndOfFrame();

		while(scrollView.panel.alpha < 1)
		{
			scrollView.panel.alpha += Time.deltaTime * fadeSpeed;
			yield return new WaitForEndOfFrame();
		}
		scrollView.panel.alpha = 1;
	}

	protected virtual void RebuildGridChangeablePart()
	{
	}

	#endregion
}
