/*
 * Keeps a static map from each GemData to the GemView that draws it, builds those views from a
 * reusable pool, and plays the board animations: swaps, falls, spiral shuffles, removals and
 * pooled special-effect clips for blasts. Create must run first, because it builds the map that
 * every other lookup uses; indexing a gem with no view throws KeyNotFoundException, and only
 * ShowHint checks first. A gem view sits at local position (col * CELL_WIDTH, -row * CELL_HEIGHT),
 * so rows grow downward on screen. Effect clips are popped from ContentHelper pools and pushed
 * back in their completion callbacks, so every Pop here is paired with a Push once the clip or
 * tween ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GemsLayer : MonoBehaviour
{
    /// <summary>
    /// Level passed to Create; BlowTimerBomb reads its grid size to centre the explosion.
    /// </summary>
    private LevelData level;
    /// <summary>
    /// Scene passed on to the fall processors in DropDownGem and DropPortalGem.
    /// </summary>
    private LevelScene scene;
    /// <summary>
    /// Prefab that GetGemView instantiates when no pooled view is free.
    /// </summary>
    [SerializeField]
    private GameObject gemView = null;

    /// <summary>
    /// Every view GetGemView has ever instantiated; entries are never removed, and a view whose
    /// GameObject is inactive counts as free for reuse.
    /// </summary>
    private List<GemView> gemViewList = new List<GemView>();

    /// <summary>
    /// Static, so it is shared by every GemsLayer and replaced on each Create; holds one view per
    /// gem, and CreateGemView uses Add, so mapping the same gem twice throws ArgumentException.
    /// </summary>
    public static Dictionary<GemData, GemView> gemViews;

    public void Create(LevelData level, LevelScene scene)
    {
        this.level = level;
        this.scene = scene;
        // A fresh map drops the old gem-to-view links, but it does not clean up or deactivate the
        // views those links held.
        gemViews = new Dictionary<GemData, GemView>();

        var gems = level.gems.list;
        foreach (var gem in gems)
        {
            // Ivy-covered cells and cells that cannot hold a gem get no view; isFirstLoad is true
            // here, so mouse items get their MouseMechanics attached.
            if (gem.cell.canHaveGem && !gem.cell.hasIvy)
            {
                CreateGemView(gem, gem.cell.col, gem.cell.row, true);
            }
        }
    }

    /// <summary>
    /// Scans the pool in order and reactivates the first inactive view. A new instance is made only
    /// when none is free, so the pool grows to the largest number of views that were active at one
    /// time.
    /// </summary>
    public GemView GetGemView()
    {
        foreach (var gView in gemViewList)
        {
            if (!gView.gameObject.activeSelf)
            {
                gView.gameObject.SetActive(true);
                return gView;
            }
        }

        GameObject view = GameObject.Instantiate(gemView);
        // Needs a child transform named GemLayer; Find returns null without it, and reading
        // .transform on null then throws.
        view.transform.parent = transform.Find("GemLayer").transform;

        var gemViewComponent = view.GetComponent<GemView>();
        
        gemViewList.Add(gemViewComponent);
        return gemViewComponent;
    }

    /// <summary>
    /// Returns null for mouse items and leaves them out of gemViews, so later lookups of such a gem
    /// throw. Example: col 2, row 3 puts the view at (2 * CELL_WIDTH, -3 * CELL_HEIGHT), scaled by
    /// PlayPanelScale.
    /// </summary>
    public GemView CreateGemView(GemData gem, int col, int row, bool isFirstLoad=false)
    {
        if (GemLibrary.instance.IsMouseItem(gem.libItem))
        {
            if (isFirstLoad)
            {
                // Only the first load attaches MouseMechanics, so reloading from a save or adding
                // gems later never adds a second component for the same cell.
                PlayPanel.instance.gameObject.AddComponent<MouseMechanics>().Load(gem.cell);
            }
            return null;
        }

        var itemView = GetGemView();
        itemView.transform.localPosition = new Vector3(col * PlayPanel.CELL_WIDTH, -row * PlayPanel.CELL_HEIGHT);
        itemView.transform.localScale = Vector3.one * PlayPanel.PlayPanelScale;
        // Load runs before the map entry is added, so if Add throws on a duplicate gem, the view
        // has already been activated and loaded.
        itemView.Load(gem);

        // Throws if the gem already has a view; callers must remove the old entry first.
        gemViews.Add(gem, itemView);
        return itemView;
    }

    /// <summary>
    /// Unlike Create, this does not skip ivy cells and passes isFirstLoad false, so mouse items get
    /// neither a view nor MouseMechanics. It also adds into the existing map rather than building a
    /// new one, so any gem already mapped makes CreateGemView throw.
    /// </summary>
    public void LoadFromSave(LevelData level)
    {
        List<GemData> gems = level.gems.list;
        // TimerBombs is rebuilt from scratch on every call, so repeated loads do not collect a
        // bomb twice.
        level.TimerBombs = new List<GemData>();
        foreach (GemData gem in gems)
        {
            // Timer bombs are collected even when their cell cannot hold a gem; only the view
            // creation depends on canHaveGem.
            if (GemLibrary.instance.IsTimerBombItem(gem.libItem)) {
                level.TimerBombs.Add(gem);
            }
            if (gem.cell.canHaveGem)
            {
                CreateGemView(gem, gem.cell.col, gem.cell.row);
            }
        }
    }

    /// <summary>
    /// Throws if target has no view.
    /// </summary>
    public void VisibleSelection(GemData target, bool visible)
    {
        gemViews[target].ShowSelection(visible);
    }

    /// <summary>
    /// Moves the two views toward each other by relative offsets in pixels, not to absolute cell
    /// positions. Example: primary at row 2 col 3 and secondary at row 2 col 4 give dRow 0 and dCol
    /// 1, so the primary moves by +CELL_WIDTH and the secondary by -CELL_WIDTH. Only the secondary
    /// move carries the callback, so the caller is notified when that animation reports completion.
    /// </summary>
    public void AnimateSwap(GemData primaryGem, GemData secondaryGem, Action callback,
        bool backMode = false, float timeAdjustment = 0f)
    {
        // Our game engine uses flexible grid, so we need to multiply target.cell.x by CELL_WIDTH
        Action<GemView, int, int, Action> animateMove = (GemView gemItem, int dRow, int dCol, Action cback) => {
            int targetX = dCol * PlayPanel.CELL_WIDTH;
            int targetY = dRow * PlayPanel.CELL_HEIGHT;
            gemItem.AnimatePosition(targetX, targetY, backMode, timeAdjustment, cback);
        };

        var primaryItem = gemViews[primaryGem];
        var secondaryItem = gemViews[secondaryGem];
        var dRow = secondaryGem.cell.row - primaryGem.cell.row;
        var dCol = secondaryGem.cell.col - primaryGem.cell.col;
        animateMove(primaryItem, dRow, dCol, null);
        // Negated deltas send the secondary view the opposite way, to where the primary started.
        animateMove(secondaryItem, -dRow, -dCol, callback);
    }

    /// <summary>
    /// The map entry goes before the blast plays, so lookups during the animation no longer find
    /// this gem; ShowParts is handed over as the handler for the debris.
    /// </summary>
    public void BlowGem(GemData gem)
    {
        var view = gemViews[gem];
        gemViews.Remove(gem);
        view.BlowAndSelfRemove(PlayPanel.instance.ShowParts);
    }

    /// <summary>
    /// Expects targetCell.gem to already be the gem that falls there, since its view is found
    /// through the cell. Target pixels are the cell origin; the processor starts with a delay of 0.
    /// </summary>
    public void DropDownGem(CellData targetCell, Action<CellData> callback = null, CellData callbackCellData = null) {
        // Wraps the one-argument callback so the processor gets a parameterless Action; a null
        // callback makes the completion a no-op, and callbackCellData is passed on unchanged, even
        // when null.
        Action myCallback = () => {
            if (callback != null)
            {
                callback(callbackCellData);
            }
        };
        var xTarget = targetCell.col * PlayPanel.CELL_WIDTH;
        var yTarget = targetCell.row * PlayPanel.CELL_HEIGHT;

        var gemView = gemViews[targetCell.gem];
        GemFallProcessor fallProcessor = new GemFallProcessor(targetCell.gem, gemView, xTarget, yTarget, 0f, myCallback, scene);
        fallProcessor.Start();

        var isSnitch = GemLibrary.instance.IsSnitchItem(targetCell.gem.libItem);
        // A snitch also plays its own fall animation in its view state, started in the same call
        // as the fall processor.
        if (isSnitch)
        {
            AnimateSnitchFall(targetCell.gem);
        }
    }

    /// <summary>
    /// Same completion wrapping as DropDownGem; the portal processor gets both cells and the colour
    /// transform function, and the view is found through the gem already assigned to targetCell.
    /// </summary>
    public void DropPortalGem(CellData sourceCell, CellData targetCell, Action<CellData> colorTransformFunc, Action<CellData> callback = null, CellData callbackCellData = null)
    {
        Action myCallback = () => {
            if (callback != null)
            {
                callback(callbackCellData);
            }
        };

        var gemView = gemViews[targetCell.gem];
        GemPortalFallProcessor fallProcessor = new GemPortalFallProcessor(sourceCell, targetCell, gemView, colorTransformFunc, myCallback, scene);
        fallProcessor.Start();
    }

    /// <summary>
    /// Unmaps the gem at once, but the view is only blown up when the feeding animation calls back,
    /// so it stays on screen until then.
    /// </summary>
    public void FeedCatByFish(GemData gem, HungryCatData catData)
    {
        var gemView = gemViews[gem];
        gemViews.Remove(gem);
        FeedCatAnimator.Create().Load(gemView, catData, () => {
            gemView.BlowAndSelfRemove(PlayPanel.instance.ShowParts);
        });
    }

    /// <summary>
    /// Returns true for any non-null cell; it checks nothing else.
    /// </summary>
    public bool IsEnablePortal(CellData cell)
    {
        if (cell == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Takes row before col, while CreateGemView takes col before row, so the arguments are swapped
    /// here on purpose; isFirstLoad stays false.
    /// </summary>
    public void AddGem(GemData gem, int row, int col)
    {
        CreateGemView(gem, col, row);
    }

    public void ShowTransformation(GemData gem) {
        var item = gemViews[gem];
        item.ShowTransformation();
    }

    /// <summary>
    /// Removes the gem without any effect: it takes the gem out of the list on the static
    /// LevelScene.levelData (not the level field), hides the view and unmaps it. The view is looked
    /// up first, because after the Remove the lookup would throw.
    /// </summary>
    public void SilentRemoveGem(GemData gem)
    {
        var item = gemViews[gem];
        LevelScene.levelData.gems.list.Remove(gem);
        // Deactivating the view marks it free, so GetGemView can hand it out again.
        item.gameObject.SetActive(false);
        gemViews.Remove(gem);
        item.Cleanup();
    }

    /// <summary>
    /// Reuses the same view object for a new gem instead of making a new one. Cleanup runs before
    /// Load so the old gem's state is cleared before the new one is loaded.
    /// </summary>
    public void TransformColor(GemData oldGem, GemData newGem, BubbleController bC = null) {
        GemView item = gemViews[oldGem];
        gemViews.Remove(oldGem);
        item.Cleanup();
        item.Load(newGem, bC);
        // Uses the indexer, not Add, so an existing entry for newGem is overwritten instead of
        // throwing.
        gemViews[newGem] = item;
    }

    /// <summary>
    /// Same removal path as BlowGem: unmap first, then blow with the debris handler.
    /// </summary>
    public void CarryOutRune(GemData gem) {
        var view = gemViews[gem];
        gemViews.Remove(gem);
        view.BlowAndSelfRemove(PlayPanel.instance.ShowParts);
    }

    /// <summary>
    /// Sets the sorting order on each mapped gem's own sprite, not on its view.
    /// </summary>
    public void TransferGemsToLayer(int layer)
    {
        // Gems in fettered or whirl cells and guidable gems keep their sorting order.
        foreach (var gemData in gemViews.Keys)
        {
            // A gem without a cell is logged and skipped; the next check skips it again along with
            // the excluded cells.
            if (gemData.cell == null)
            {
                Debug.LogWarning("Trying to ask for null cell");
            }
            
            if (gemData.cell == null || gemData.cell.hasFetter || gemData.cell.hasWhirl || gemData.libItem.isGuidable)
            {
                continue;
            }

            if (gemData.sprite != null)
            {
                gemData.sprite.SortingOrder = layer;
            }
        }
    }

    /// <summary>
    /// Same filter as the overload above, but with no null-cell check, so every gem passed in must
    /// have a cell.
    /// </summary>
    public void TransferGemsToLayer(List<GemData> gems, int layer)
    {
        foreach (var gem in gems)
        {
            if (gem.cell.hasFetter || gem.cell.hasWhirl || gem.libItem.isGuidable)
            {
                continue;
            }

            if (gem.sprite != null)
            {
                gem.sprite.SortingOrder = layer;
            }
        }
    }

    /// <summary>
    /// Pulls every eligible view into a spiral around the given centre. count works as a latch: it
    /// goes up once per animated view and down once per completion, and the caller's callback runs
    /// when it reaches zero. If no gem qualifies, count stays 0 and this method never calls
    /// callback.
    /// </summary>
    public void WhirlInShuffleGems(int centerX, int centerY, Action callback)
    {
        int count = 0;
        Action func = new Action(() => {
            count--;
            if (count == 0)
            {
                callback();
            }
        });

        // stepFor is static and shared by all views; whirl-in forces it positive, and whirl-out
        // flips its sign, so calling in and then out gives opposite directions.
        GemView.stepFor = Math.Abs(GemView.stepFor);

        // Reference direction for the angle, taken from centerX only; the y part is always zero.
        Vector3 centerVector = new Vector3(centerX, 0f);

        foreach (var gemData in gemViews.Keys)
        {
            if (gemData.cell == null)
            {
                Debug.LogWarning("Trying to ask for null cell");
            }
            
            // Gems in fettered, whirl, mechanics-body or dirt cells, guidable gems and gems
            // without a cell stay still.
            if (gemData.cell == null || gemData.cell.hasFetter || gemData.cell.hasWhirl || gemData.libItem.isGuidable || gemData.cell.isMechanicsBody || gemData.cell.HasDirt)
            {
                continue;
            }

            var gemView = gemViews[gemData];

            gemView.spiralPlay = true;
            // The centre is stored with y negated to match the views' local coordinates, where
            // rows go downward.
            gemView.centr = new Vector2(centerX, -centerY);
            // Offset of the view from the centre in local space; adding centerY cancels the
            // centre's negated y.
            Vector3 tempPos = new Vector3(gemView.transform.localPosition.x - centerX,
                                                gemView.transform.localPosition.y + centerY);
            // Vector3.Angle gives an unsigned 0 to 180 degrees, truncated to whole degrees before
            // conversion. Example: 45.7 degrees becomes 45, which is about 0.785 radians.
            gemView.angle = (int)Vector3.Angle(centerVector, tempPos) * Mathf.PI / 180;
            // Offsets below the axis are mirrored to 2π minus the angle, which turns the unsigned
            // angle into a full 0 to 2π turn.
            if (tempPos.y < 0f)
            {
                gemView.angle = (float)(2 * Math.PI - gemView.angle);
            }

            // Whirl-in starts at 4π, while whirl-out starts at 0.
            gemView.time = 2 * Math.PI * 2;
            // Step is half the distance from the centre to the view's current position.
            gemView.Step = Vector3.Distance(gemView.centr, gemView.transform.localPosition) / 2;

            count++;
            gemView.AnimateSpiral(func);
        }
    }

    /// <summary>
    /// Mirror of whirl-in: each eligible view spirals out toward the cell its gem now holds in the
    /// model, using the same completion latch. When the last one ends, ReAddGems runs and then the
    /// caller's callback.
    /// </summary>
    public void WhirlOutShuffleGems(int centerX, int centerY, Action callback)
    {
        int count = 0;
        Action func = new Action(() => {
            count--;
            if (count == 0)
            {
                ReAddGems();
                callback();
            }
        });

        // Negates rather than forcing negative, so the direction is only reversed if whirl-in (or
        // some other code) left stepFor positive.
        GemView.stepFor = -GemView.stepFor;

        Vector3 centerVector = new Vector3(centerX, 0f);

        foreach (var gemData in gemViews.Keys)
        {
            if (gemData.cell == null)
            {
                Debug.LogWarning("Trying to ask for null cell");
            }
            
            if (gemData.cell == null || gemData.cell.hasFetter || gemData.cell.hasWhirl || gemData.libItem.isGuidable || gemData.cell.isMechanicsBody || gemData.cell.HasDirt)
            {
                continue;
            }

            // Targets come from the gem's current model cell, so the model must already hold the
            // shuffled layout.
            var xTarget = gemData.cell.col * PlayPanel.CELL_WIDTH;
            var yTarget = gemData.cell.row * PlayPanel.CELL_HEIGHT;

            var gemView = gemViews[gemData];

            gemView.spiralPlay = true;
            gemView.centr = new Vector2(centerX, -centerY);
            var tempToPosX = xTarget;
            // The cast applies to the current y before doubling. Example: yTarget 300 and current
            // local y -100 give 300 + (-200) = 100.
            var tempToPosY = yTarget + (int) gemView.gameObject.transform.localPosition.y * 2;
            gemView.tempToPos = new Vector3(tempToPosX, tempToPosY);
            Vector3 tempPos = new Vector3(gemView.tempToPos.x - centerX, gemView.tempToPos.y + centerY);
            gemView.angle = (int)Vector3.Angle(centerVector, tempPos) * Mathf.PI / 180;
            if (tempPos.y < 0f)
            {
                gemView.angle = (float)(2 * Math.PI - gemView.angle);
            }

            // Starts from time 0, and Step is half the distance from the computed spiral target to
            // the current position.
            gemView.time = 0;
            gemView.Step = Vector3.Distance(gemView.tempToPos, gemView.transform.localPosition) / 2;

            count++;
            gemView.AnimateSpiral(func);
        }
    }

    public void ReAddGems()
    {
    }

    /// <summary>
    /// Plays the pooled whip-hit clip over the target cell, half-scale, at z -9 with sorting order
    /// 6. The clip is returned and the callback run on a fixed 0.3 s timer, not when the clip ends.
    /// </summary>
    public void AnimateWhipHit(CellData targetCell, Action callback)
    {
        MovieClip mc = ContentHelper.instance.specialEffect.boostWhipHit.Pop();
        mc.transform.parent = transform;
        mc.GotoAndStop(0);

        var xTarget = targetCell.col * PlayPanel.CELL_WIDTH;
        var yTarget = targetCell.row * PlayPanel.CELL_HEIGHT;

        mc.transform.localPosition = new Vector3(xTarget, -yTarget, -9);
        mc.sortingOrder = 6;
        mc.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
        mc.Play();

        Action action = new Action(() => {
            ContentHelper.instance.specialEffect.boostWhipHit.Push(mc);
            callback();
        });
        this.Invoke(0.3f, action);
    }

    /// <summary>
    /// Same relative moves as AnimateSwap, without backMode or time adjustment, and the secondary
    /// move is started first; the callback is still attached only to the secondary move.
    /// </summary>
    public void AnimatePawSwap(GemData primaryGem, GemData secondaryGem, Action callback) {
        // Our game engine uses flexible grid, so we need to multiply target.cell.x by CELL_WIDTH
        Action<GemView, int, int, Action> animateMove = (GemView gemItem, int dRow, int dCol, Action cback) => {
            int targetX = dCol * PlayPanel.CELL_WIDTH;
            int targetY = dRow * PlayPanel.CELL_HEIGHT;
            gemItem.AnimatePosition(targetX, targetY, false, 0, cback);
        };

        var primaryItem = gemViews[primaryGem];
        var secondaryItem = gemViews[secondaryGem];
        var dRow = secondaryGem.cell.row - primaryGem.cell.row;
        var dCol = secondaryGem.cell.col - primaryGem.cell.col;
        animateMove(secondaryItem, -dRow, -dCol, callback);
        animateMove(primaryItem, dRow, dCol, null);
    }

    /// <summary>
    /// Cleans up each view and empties the map; views are not deactivated here and stay in
    /// gemViewList.
    /// </summary>
    public void Clear()
    {
        foreach (var view in gemViews.Values)
        {
            view.Cleanup();
        }
        gemViews.Clear();
    }

    /// <summary>
    /// The only lookup that tolerates a gem without a view: it silently does nothing.
    /// </summary>
    public void ShowHint(GemData gem)
    {
        if (gemViews.ContainsKey(gem))
        {
            gemViews[gem].ShowHint();
        }
    }


    /// <summary>
    /// Plays a line blast on one cell, then, when the boom finishes, returns it to its pool and
    /// plays an overlay clip at z -10 that returns itself when done.
    /// </summary>
    public void BlowLine(CellData mainCell, bool isVertical)
    {
        AudioManager.instance.Play("destroy_1_lines");
        // x and y are the cell centre; subtracting half a cell below gives back the cell origin.
        // Example: col 2 gives x 2.5 * CELL_WIDTH and pos.x 2 * CELL_WIDTH.
        float x = (mainCell.col + 0.5f) * PlayPanel.CELL_WIDTH;
        float y = (mainCell.row + 0.5f) * PlayPanel.CELL_HEIGHT;

        MovieClip boom = ContentHelper.instance.specialEffect.lineBoom1.Pop();
        boom.transform.parent = transform;
        boom.transform.localScale = GemView.SCALE_VECTOR;
        Vector3 pos = new Vector3(x - PlayPanel.CELL_WIDTH * 0.5f, -y + PlayPanel.CELL_HEIGHT * 0.5f, -1);
        boom.transform.localPosition = pos;

        // Unrotated clips show the vertical line; 90 degrees shows the horizontal one, and the
        // overlay is given the same rotation.
        int rotation = isVertical ? 0 : 90;
        boom.transform.rotation = Quaternion.identity;
        boom.transform.Rotate(0, 0, rotation);

        Action action = new Action(() => {
            ContentHelper.instance.specialEffect.lineBoom1.Push(boom);

            MovieClip over = ContentHelper.instance.specialEffect.lineOver1.Pop();
            over.transform.parent = transform;
            over.transform.localScale = GemView.SCALE_VECTOR;
            over.transform.localPosition = new Vector3(pos.x, pos.y, -10f);
            over.transform.rotation = Quaternion.identity;
            over.transform.Rotate(0, 0, rotation);

            Action ac = new Action(() => {
                ContentHelper.instance.specialEffect.lineOver1.Push(over);
            });

            over.Play(ac);
        });

        boom.Play(action);
    }

    /// <summary>
    /// One bomb clip at the cell origin, z -1, returned to its pool when it finishes; no sound is
    /// played here.
    /// </summary>
    public void BlowBomb(CellData mainCell)
    {
        float x = (mainCell.col + 0.5f) * PlayPanel.CELL_WIDTH;
        float y = (mainCell.row + 0.5f) * PlayPanel.CELL_HEIGHT;

        MovieClip boom = ContentHelper.instance.specialEffect.bombBoom.Pop();
        boom.transform.parent = transform;
        boom.transform.localScale = GemView.SCALE_VECTOR;
        boom.transform.localPosition = new Vector3(x - PlayPanel.CELL_WIDTH * 0.5f, -y + PlayPanel.CELL_HEIGHT * 0.5f, -1);

        Action action = new Action(() => {
            ContentHelper.instance.specialEffect.bombBoom.Push(boom);
        });

        boom.Play(action);
    }

    /// <summary>
    /// Same as BlowBomb with the big-bomb clip pool.
    /// </summary>
    public void BlowBigBomb(CellData mainCell)
    {
        float x = (mainCell.col + 0.5f) * PlayPanel.CELL_WIDTH;
        float y = (mainCell.row + 0.5f) * PlayPanel.CELL_HEIGHT;

        MovieClip boom = ContentHelper.instance.specialEffect.bombBigBoom.Pop();
        boom.transform.parent = transform;
        boom.transform.localScale = GemView.SCALE_VECTOR;
        boom.transform.localPosition = new Vector3(x - PlayPanel.CELL_WIDTH * 0.5f, -y + PlayPanel.CELL_HEIGHT * 0.5f, -1);

        Action action = new Action(() => {
            ContentHelper.instance.specialEffect.bombBigBoom.Push(boom);
        });

        boom.Play(action);
    }

    /// <summary>
    /// Two line blasts on the same cell, one unrotated and one turned 90 degrees, each with its own
    /// overlay chain. Two booms and two overlays are popped from the same pools, and each is pushed
    /// back only by its own callback.
    /// </summary>
    public void BlowCross(CellData mainCell)
    {
        float x = (mainCell.col + 0.5f) * PlayPanel.CELL_WIDTH;
        float y = (mainCell.row + 0.5f) * PlayPanel.CELL_HEIGHT;

        Vector3 pos = new Vector3(x - PlayPanel.CELL_WIDTH * 0.5f, -y + PlayPanel.CELL_HEIGHT * 0.5f, -1);

        MovieClip boomVer = ContentHelper.instance.specialEffect.lineBoom1.Pop();
        boomVer.transform.parent = transform;
        boomVer.transform.localScale = GemView.SCALE_VECTOR;
        boomVer.transform.localPosition = pos;
        boomVer.transform.rotation = Quaternion.identity;

        Action action = new Action(() => {
            ContentHelper.instance.specialEffect.lineBoom1.Push(boomVer);

            MovieClip over = ContentHelper.instance.specialEffect.lineOver1.Pop();
            over.transform.parent = transform;
            over.transform.localScale = GemView.SCALE_VECTOR;
            over.transform.localPosition = new Vector3(pos.x, pos.y, -10f);
            over.transform.rotation = Quaternion.identity;

            Action ac = new Action(() => {
                ContentHelper.instance.specialEffect.lineOver1.Push(over);
            });

            over.Play(ac);
        });

        boomVer.Play(action);

        MovieClip boomHor = ContentHelper.instance.specialEffect.lineBoom1.Pop();
        boomHor.transform.parent = transform;
        boomHor.transform.localScale = GemView.SCALE_VECTOR;
        boomHor.transform.localPosition = pos;
        boomHor.transform.rotation = Quaternion.identity;
        boomHor.transform.Rotate(0, 0, 90);

        Action action1 = new Action(() => {
            ContentHelper.instance.specialEffect.lineBoom1.Push(boomHor);

            MovieClip over = ContentHelper.instance.specialEffect.lineOver1.Pop();
            over.transform.parent = transform;
            over.transform.localScale = GemView.SCALE_VECTOR;
            over.transform.localPosition = new Vector3(pos.x, pos.y, -10f);
            over.transform.rotation = Quaternion.identity;
            over.transform.Rotate(0, 0, 90);

            Action ac = new Action(() => {
                ContentHelper.instance.specialEffect.lineOver1.Push(over);
            });

            over.Play(ac);
        });

        boomHor.Play(action1);
    }

    /// <summary>
    /// Same structure as BlowCross, using the triple-line pools and playing a sound first.
    /// </summary>
    public void BlowTripleCross(CellData mainCell)
    {
        Debug.Log("-GemsLayerBlowTripleCross-");
        AudioManager.instance.Play("destroy_3_lines");
        float x = (mainCell.col + 0.5f) * PlayPanel.CELL_WIDTH;
        float y = (mainCell.row + 0.5f) * PlayPanel.CELL_HEIGHT;

        Vector3 pos = new Vector3(x - PlayPanel.CELL_WIDTH * 0.5f, -y + PlayPanel.CELL_HEIGHT * 0.5f, -1);

        MovieClip boomVer = ContentHelper.instance.specialEffect.lineBoom3.Pop();
        boomVer.transform.parent = transform;
        boomVer.transform.localScale = GemView.SCALE_VECTOR;
        boomVer.transform.localPosition = pos;
        boomVer.transform.rotation = Quaternion.identity;

        Action action = new Action(() => {
            ContentHelper.instance.specialEffect.lineBoom3.Push(boomVer);

            MovieClip over = ContentHelper.instance.specialEffect.lineOver3.Pop();
            over.transform.parent = transform;
            over.transform.localScale = GemView.SCALE_VECTOR;
            over.transform.localPosition = new Vector3(pos.x, pos.y, -10f);
            over.transform.rotation = Quaternion.identity;

            Action ac = new Action(() => {
                ContentHelper.instance.specialEffect.lineOver3.Push(over);
            });

            over.Play(ac);
        });

        boomVer.Play(action);

        MovieClip boomHor = ContentHelper.instance.specialEffect.lineBoom3.Pop();
        boomHor.transform.parent = transform;
        boomHor.transform.localScale = GemView.SCALE_VECTOR;
        boomHor.transform.localPosition = pos;
        boomHor.transform.rotation = Quaternion.identity;
        boomHor.transform.Rotate(0, 0, 90);

        Action action1 = new Action(() => {
            ContentHelper.instance.specialEffect.lineBoom3.Push(boomHor);

            MovieClip over = ContentHelper.instance.specialEffect.lineOver3.Pop();
            over.transform.parent = transform;
            over.transform.localScale = GemView.SCALE_VECTOR;
            over.transform.localPosition = new Vector3(pos.x, pos.y, -10f);
            over.transform.rotation = Quaternion.identity;
            over.transform.Rotate(0, 0, 90);

            Action ac = new Action(() => {
                ContentHelper.instance.specialEffect.lineOver3.Push(over);
            });

            over.Play(ac);
        });

        boomHor.Play(action1);
    }

    /// <summary>
    /// Sends a blast clip from startCell to targetCell, growing from zero to full scale while it
    /// moves, and calls callback with targetCell when the move ends. Duration is straight-line
    /// distance in cells times 0.15 divided by speedCoef. Example: 3 rows and 4 columns apart gives
    /// len 5, so 0.75 s at speedCoef 1 and 0.375 s at 2.
    /// </summary>
    public void ShowColorBombBlast(CellData startCell, CellData targetCell, Action<CellData> callback, float speedCoef = 1f)
    {
        float xPos = (startCell.col + 0.5f) * PlayPanel.CELL_WIDTH;
        float yPos = (startCell.row + 0.5f) * PlayPanel.CELL_HEIGHT;
        float xDest = (targetCell.col + 0.5f) * PlayPanel.CELL_WIDTH;
        float yDest = (targetCell.row + 0.5f) * PlayPanel.CELL_HEIGHT;

        float deltaPowC = (targetCell.col - startCell.col) * (targetCell.col - startCell.col);
        float deltaPowR = (targetCell.row - startCell.row) * (targetCell.row - startCell.row);
        double len = Math.Sqrt(deltaPowC + deltaPowR);

        float movementTime = (float)len * 0.15f / speedCoef;

        // The same cell gets the callback at once with no clip; the check runs after the duration
        // math, whose result is then unused.
        if (startCell == targetCell)
        {
            callback(targetCell);
            return;
        }

        MovieClip blast = ContentHelper.instance.specialEffect.colorBombBlast.Pop();
        blast.transform.parent = transform;
        blast.transform.localScale = Vector3.zero;
        blast.transform.localPosition = new Vector3(xPos - PlayPanel.CELL_WIDTH * 0.5f,
            -yPos + PlayPanel.CELL_HEIGHT * 0.5f,
            -5);

        // The angle is taken in board pixels, where y grows downward, and negated for the rotation
        // because local y grows upward. Example: a target straight below gives 90, so the clip
        // turns -90 degrees.
        double angleDegree = Math.Atan2(yDest - yPos, xDest - xPos) / Math.PI * 180;

        blast.transform.rotation = Quaternion.identity;
        blast.transform.Rotate(0, 0, -(float)angleDegree);

        blast.Play();
        
        Vector3 finalScale = Vector3.one;
        Vector3 targetLocalPosition = new Vector3(xDest - PlayPanel.CELL_WIDTH * 0.5f,
            -yDest + PlayPanel.CELL_HEIGHT * 0.5f,
            -5);

        TweenPosition tPosition = blast.gameObject.AddComponent<TweenPosition>();
        tPosition.ResetToBeginning();
        tPosition.eventReceiver = gameObject;
        tPosition.ignoreTimeScale = false;
        // The callback runs before the clip goes back to the pool.
        EventDelegate.Add(tPosition.onFinished, () => {
            callback(targetCell);
            ContentHelper.instance.specialEffect.colorBombBlast.Push(blast);
        });
        tPosition.animationCurve = AnimationCurve.Linear(0, 0f, 1, 1);
        tPosition.style = UITweener.Style.Once;
        tPosition.from = new Vector3(xPos - PlayPanel.CELL_WIDTH * 0.5f,
            -yPos + PlayPanel.CELL_HEIGHT * 0.5f,
            -5);
        tPosition.to = targetLocalPosition;
        tPosition.duration = movementTime;
        tPosition.PlayForward();

        TweenScale tScale = blast.gameObject.AddComponent<TweenScale>();
        tScale.ResetToBeginning();
        tScale.animationCurve = AnimationCurve.Linear(0, 0f, 1, 1);
        tScale.style = UITweener.Style.Once;
        tScale.from = Vector3.zero;
        tScale.to = finalScale;
        tScale.duration = movementTime;
        tScale.PlayForward();
    }

    /// <summary>
    /// Like ShowColorBombBlast, but with 0.2 s per cell, no speed factor, no same-cell shortcut,
    /// fixed SCALE_VECTOR scale, z -10, and a clip from the pool for clewColor.
    /// </summary>
    public void ShowClewBlast(CellData startCell, ColorLibItem clewColor, CellData targetCell, Action<CellData> callback)
    {
        float xPos = (startCell.col + 0.5f) * PlayPanel.CELL_WIDTH;
        float yPos = (startCell.row + 0.5f) * PlayPanel.CELL_HEIGHT;
        float xDest = (targetCell.col + 0.5f) * PlayPanel.CELL_WIDTH;
        float yDest = (targetCell.row + 0.5f) * PlayPanel.CELL_HEIGHT;

        float deltaPowC = (targetCell.col - startCell.col) * (targetCell.col - startCell.col);
        float deltaPowR = (targetCell.row - startCell.row) * (targetCell.row - startCell.row);
        double len = Math.Sqrt(deltaPowC + deltaPowR);

        float movementTime = (float)len * 0.2f;

        MovieClip blast = ContentHelper.instance.GetColor(clewColor).clew.blastHelper.Pop();
        blast.transform.parent = transform;
        blast.transform.localScale = GemView.SCALE_VECTOR;
        blast.transform.localPosition = new Vector3(xPos - PlayPanel.CELL_WIDTH * 0.5f,
            -yPos + PlayPanel.CELL_HEIGHT * 0.5f,
            -10);

        double angleDegree = Math.Atan2(yDest - yPos, xDest - xPos) / Math.PI * 180;

        blast.transform.rotation = Quaternion.identity;
        blast.transform.Rotate(0, 0, -(float)angleDegree);

        blast.Play();
        
        TweenPosition tPosition = blast.gameObject.AddComponent<TweenPosition>();
        tPosition.ResetToBeginning();
        tPosition.eventReceiver = gameObject;
        tPosition.ignoreTimeScale = false;
        EventDelegate.Add(tPosition.onFinished, () => {
            callback(targetCell);
            ContentHelper.instance.GetColor(clewColor).clew.blastHelper.Push(blast);
        });
        tPosition.animationCurve = AnimationCurve.Linear(0, 0f, 1, 1);
        tPosition.style = UITweener.Style.Once;
        tPosition.from = new Vector3(xPos - PlayPanel.CELL_WIDTH * 0.5f,
            -yPos + PlayPanel.CELL_HEIGHT * 0.5f,
            -10);
        tPosition.to = new Vector3(xDest - PlayPanel.CELL_WIDTH * 0.5f,
            -yDest + PlayPanel.CELL_HEIGHT * 0.5f,
            -10);
        tPosition.duration = movementTime;
        tPosition.PlayForward();
    }

    /// <summary>
    /// Sends a coin blast along a row or column. Duration uses the Manhattan distance: from row 2
    /// col 1 to row 2 col 5, len is 4, giving 0.72 s.
    /// </summary>
    public void BlowCoin(CellData coinCell, int deltaRow, int deltaCol, float destRow, float destCol)
    {
        float xPos = coinCell.col * PlayPanel.CELL_WIDTH;
        float yPos = coinCell.row * PlayPanel.CELL_HEIGHT;
        float xDest = destCol * PlayPanel.CELL_WIDTH;
        float yDest = destRow * PlayPanel.CELL_HEIGHT;

        double len = Math.Abs(destRow - coinCell.row) + Math.Abs(destCol - coinCell.col);

        float movementTime = (float)len * 0.18f;

        int angle = 0;
        Vector3 posVector;
        Vector3 destPosVector;
        // deltaRow decides first and deltaCol only when deltaRow is 0: negative rows use 90,
        // positive rows -90, positive columns 180, and everything else, including both deltas 0,
        // uses 0. Each case shifts start and end by a fixed amount away from the cell origin.
        if (deltaRow < 0)
        {
            angle = 90;
            posVector = new Vector3(xPos - 0.5f * PlayPanel.CELL_WIDTH, -yPos + PlayPanel.CELL_HEIGHT, -10);
            destPosVector = new Vector3(xDest - 0.5f * PlayPanel.CELL_WIDTH, -yDest + PlayPanel.CELL_HEIGHT, -10);
        }
        else if (deltaRow > 0)
        {
            angle = -90;
            posVector = new Vector3(xPos + 0.5f * PlayPanel.CELL_WIDTH, -yPos - PlayPanel.CELL_HEIGHT, -10);
            destPosVector = new Vector3(xDest + 0.5f * PlayPanel.CELL_WIDTH, -yDest, -10);
        }
        else if (deltaCol > 0)
        {
            angle = 180;
            posVector = new Vector3(xPos + PlayPanel.CELL_WIDTH, -yPos + 0.5f * PlayPanel.CELL_HEIGHT, -10);
            destPosVector = new Vector3(xDest, -yDest + 0.5f * PlayPanel.CELL_HEIGHT, -10);
        }
        else
        {
            angle = 0;
            posVector = new Vector3(xPos - PlayPanel.CELL_WIDTH, -yPos - 0.5f * PlayPanel.CELL_HEIGHT, -10);
            destPosVector = new Vector3(xDest - PlayPanel.CELL_WIDTH, -yDest - 0.5f * PlayPanel.CELL_HEIGHT, -10);
        }

        MovieClip boomMC = ContentHelper.instance.specialEffect.boostCoinBlast.Pop();
        boomMC.transform.parent = transform;
        boomMC.transform.localScale = GemView.SCALE_VECTOR;
        boomMC.transform.localPosition = posVector;
        boomMC.transform.rotation = Quaternion.identity;
        boomMC.transform.Rotate(0, 0, -angle);

        boomMC.Play();

        // The clip returns to the pool when this tween's onFinished fires; this method calls no
        // PlayForward on it.
        TweenPosition tPosition = boomMC.gameObject.AddComponent<TweenPosition>();
        tPosition.duration = movementTime;
        tPosition.ignoreTimeScale = false;
        tPosition.from = boomMC.transform.localPosition;
        tPosition.to = destPosVector;
        tPosition.eventReceiver = gameObject;
        EventDelegate.Add(tPosition.onFinished, () => {
            ContentHelper.instance.specialEffect.boostCoinBlast.Push(boomMC);
        });
    }

    /// <summary>
    /// Unmaps the gem and removes its view with a null handler, unlike BlowGem, which passes
    /// ShowParts.
    /// </summary>
    public void BirdFly(GemData gem)
    {
        var view = gemViews[gem];
        gemViews.Remove(gem);
        view.BlowAndSelfRemove(null);
    }

    /// <summary>
    /// Plays a triple-size explosion near the board centre and pauses PlayPanel first; callBack
    /// runs after the clip ends, and this method does not unpause. Example: 9 columns give
    /// floor(4.5) = 4, so x = 4 * CELL_WIDTH.
    /// </summary>
    public void BlowTimerBomb(Action callBack)
    {
        float x = Mathf.FloorToInt(level.cells.colCount * 0.5f) * PlayPanel.CELL_WIDTH;
        float y = Mathf.FloorToInt(level.cells.rowCount * 0.5f) * PlayPanel.CELL_HEIGHT;

        MovieClip boom = ContentHelper.instance.specialEffect.timerBombBoom.Pop();
        boom.transform.parent = transform;
        boom.transform.localScale = new Vector3(3f, 3f);
        boom.transform.localPosition = new Vector3(x, -y, -10);

        PlayPanel.instance.Pause();

        Action action = new Action(() => {
            ContentHelper.instance.specialEffect.timerBombBoom.Push(boom);
            callBack();
        });

        boom.Play(action);
    }

    /// <summary>
    /// Snaps the view to its cell origin with no animation.
    /// </summary>
    public void LandGem(GemData target)
    {
        var xTarget = target.cell.col * PlayPanel.CELL_WIDTH;
        var yTarget = target.cell.row * PlayPanel.CELL_HEIGHT;
        var view = gemViews[target];

        view.gameObject.transform.localPosition = new Vector3(xTarget, -yTarget);
    }

    /// <summary>
    /// The null check covers a null view stored in the map; a gem with no entry still throws.
    /// </summary>
    public void BounceGem(GemData target, float landSpeed)
    {
        var view = gemViews[target];
        if (view != null)
        {
            var bounceProcessor = new GemBounceProcessor(view, landSpeed);
            view.AnimateBounce(bounceProcessor);
        }
    }

    /// <summary>
    /// The as-cast gives null when the view's state is not a SnitchViewState, and the call then
    /// throws, so these snitch helpers may only be called for snitch gems that have a view.
    /// </summary>
    public void AnimateSnitchSwap(GemData snitchToMove)
    {
        (gemViews[snitchToMove].State as SnitchViewState).Jump();
    }

    /// <summary>
    /// Eat hands the callback to the snitch state to run when that animation ends.
    /// </summary>
    public void AnimateSnitchEat(GemData snitchToMove, Action callback)
    {
        (gemViews[snitchToMove].State as SnitchViewState).Eat(callback);
    }

    public void AnimateSnitchRestore(GemData snitchToMove)
    {
        (gemViews[snitchToMove].State as SnitchViewState).Restore();
    }

    /// <summary>
    /// DropDownGem calls this for snitches right after starting the fall processor.
    /// </summary>
    public void AnimateSnitchFall(GemData snitchToMove)
    {
        (gemViews[snitchToMove].State as SnitchViewState).Fall();
    }

    public void AnimateSnitchClick(GemData snitchToMove)
    {
        (gemViews[snitchToMove].State as SnitchViewState).Click();
    }
}
