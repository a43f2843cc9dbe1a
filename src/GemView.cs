using System;
using UnityEngine;

/// <summary>
/// Shows one gem on the play panel, named after the cell it stands in ("gem_ROW_COL"). It plays
/// the gem's moves (swap, fall bounce, blow, shuffle spiral, hint) frame by frame, and passes the
/// player's touches on it to the play panel.
/// </summary>
public class GemView : MonoBehaviour
{
    #region Constants

    public static Vector3 SCALE_VECTOR = new Vector3(1f, 1f, 1f);

    /// <summary>
    /// The spiral's step a frame, in radians of its 4π turn. The in-spiral runs it positive, and
    /// the out-spiral negative.
    /// </summary>
    public static float stepFor = 0.4f;

    private const float SWAP_TIME = 0.2f;
    private const float BLOW_TIME = 0.2f;
    private const float HINT_TIME = 1.2f;
    private const float TRANSFORMATION_TIME = 0.3f;
    private const float DRAG_DISTANCE = 20f;

    #endregion

    #region Fields

    [SerializeField]
    private GameObject selection;

    public GemData gem { get; private set; }

    public BubbleController bubble { get; private set; }

    /// <summary>
    /// The state of a gem with its own animations: a SnitchViewState for a snitch.
    /// </summary>
    public object State { get; private set; }

    public int SortingOrder { get; set; }

    public bool spiralPlay;
    public Vector2 centr;
    public float angle;
    public double time;
    public float Step;
    public Vector3 tempToPos;

    private Action spiralCallback;

    private Vector3 moveFrom;
    private Vector3 moveTo;
    private float moveTime;
    private float moveDuration;
    private bool moveBack;
    private bool moveActive;
    private Action moveCallback;

    private GemBounceProcessor bounceProcessor;

    private float blowTime;
    private bool blowActive;
    private Action<GemView> blowCallback;

    private float hintTime;
    private float transformationTime;

    private Vector2 dragDelta;
    private bool dragDone;

    private tk2dSprite icon;

    #endregion

    #region Load

    /// <summary>
    /// Shows the gem (and the bubble around it). A reused view is loaded again with new data.
    /// </summary>
    public void Load(GemData gem, BubbleController bC = null)
    {
        this.gem = gem;
        this.bubble = bC != null ? bC : gem.bubble;
        gem.sprite = this;
        this.State = GemLibrary.instance.IsSnitchItem(gem.libItem) ? new SnitchViewState(this) : null;

        this.moveActive = false;
        this.blowActive = false;
        this.spiralPlay = false;
        this.bounceProcessor = null;
        this.hintTime = 0f;
        this.transformationTime = 0f;
        this.transform.localScale = Vector3.one * PlayPanel.PlayPanelScale;
        ShowSelection(false);
        UpdateName();
        UpdateSprite();
        this.gameObject.SetActive(true);
    }

    public void Cleanup()
    {
        if (gem != null && gem.sprite == this)
        {
            gem.sprite = null;
        }
        gem = null;
        bubble = null;
        State = null;
        moveActive = false;
        blowActive = false;
        spiralPlay = false;
        bounceProcessor = null;
        moveCallback = null;
        spiralCallback = null;
    }

    private tk2dSprite Icon
    {
        get
        {
            if (icon == null)
            {
                icon = GetComponent<tk2dSprite>();
            }
            return icon;
        }
    }

    /// <summary>
    /// The sprite of the gem's kind and colour: "gem_2", "line_v_2", "bomb_2", "color_bomb",
    /// "timerbomb_2_5" (its turns left), "bubble_2_1" (its layers), ...
    /// </summary>
    public void UpdateSprite()
    {
        if (gem == null || Icon == null)
        {
            return;
        }
        Icon.SetSprite(GetSpriteName());
    }

    private string GetSpriteName()
    {
        GemLibrary library = GemLibrary.instance;
        GemLibItem item = gem.libItem;
        string colorID = gem.color != null ? gem.color.id.ToString() : "0";
        string name;

        if (bubble != null)
        {
            return "bubble_" + colorID + "_" + bubble.layerCount;
        }

        if (library.IsSimpleItem(item)) name = "gem_" + colorID;
        else if (library.IsLineItem(item)) name = (gem.isVertical ? "line_v_" : "line_h_") + colorID;
        else if (library.IsBombItem(item)) name = "bomb_" + colorID;
        else if (library.IsSecondaryBombItem(item)) name = "bomb2_" + colorID;
        else if (library.IsColorBombItem(item)) name = "color_bomb";
        else if (library.IsCoinItem(item)) name = "coin";
        else if (library.IsClewItem(item)) name = "klubok_gem_" + colorID;
        else if (library.IsBirdItem(item)) name = "bird_" + colorID;
        else if (library.IsTimerBombItem(item)) name = "timerbomb_" + colorID + "_" + gem.timerCount;
        else if (library.IsFishItem(item)) name = "fish_" + colorID;
        else if (library.IsSnitchItem(item)) name = "snitch_" + colorID + (State != null ? ((SnitchViewState)State).suffix : string.Empty);
        else if (library.IsCatBombItem(item)) name = "cat_bomb_" + colorID;
        else if (library.IsMovableGarbageItem(item)) name = "garbage";
        else if (library.IsAntilineGarbageItem(item)) name = "antiline_garbage";
        else if (item.isGuidable) name = "rune_" + item.id;
        else name = "gem" + item.id + "_" + colorID;

        return name;
    }

    private void UpdateName()
    {
        if (gem != null && gem.cell != null)
        {
            string viewName = "gem_" + gem.cell.row + "_" + gem.cell.col;
            if (name != viewName)
            {
                name = viewName;
            }
        }
    }

    #endregion

    #region Animations

    public void ShowSelection(bool visible)
    {
        if (selection != null)
        {
            selection.SetActive(visible);
            tk2dSprite selectionSprite = selection.GetComponent<tk2dSprite>();
            if (visible && selectionSprite != null)
            {
                selectionSprite.SetSprite("gem_selection");
            }
        }
    }

    /// <summary>
    /// Moves the view by (dx, dy) pixels, dy counted down the rows. In back mode it comes back to
    /// where it was; the callback runs at the end.
    /// </summary>
    public void AnimatePosition(int dx, int dy, bool back, float timeAdjustment, Action callback)
    {
        moveFrom = transform.localPosition;
        moveTo = moveFrom + new Vector3(dx, -dy);
        moveTime = 0f;
        moveDuration = SWAP_TIME + timeAdjustment;
        moveBack = back;
        moveCallback = callback;
        moveActive = true;
    }

    /// <summary>
    /// Shrinks the view away, hands it to the callback (the play panel shows its parts) and puts it
    /// back in the pool.
    /// </summary>
    public void BlowAndSelfRemove(Action<GemView> callback)
    {
        blowCallback = callback;
        blowTime = 0f;
        blowActive = true;
        moveActive = false;
        bounceProcessor = null;
        if (gem != null && gem.sprite == this)
        {
            gem.sprite = null;
        }
    }

    public void ShowTransformation()
    {
        UpdateSprite();
        transformationTime = TRANSFORMATION_TIME;
    }

    public void ShowHint()
    {
        hintTime = HINT_TIME;
    }

    public void AnimateBounce(GemBounceProcessor processor)
    {
        bounceProcessor = processor;
    }

    /// <summary>
    /// Runs the shuffle spiral set up in the spiral fields (centre, angle, time, Step), then calls
    /// back.
    /// </summary>
    public void AnimateSpiral(Action callback)
    {
        spiralCallback = callback;
        spiralPlay = true;
    }

    #endregion

    #region Frames

    private void Update()
    {
        if (PlayPanel.instance != null && PlayPanel.instance.isPaused)
        {
            return;
        }

        if (moveActive)
        {
            UpdateMove();
        }
        if (bounceProcessor != null)
        {
            bounceProcessor.Update();
            if (!bounceProcessor.isActive)
            {
                bounceProcessor = null;
            }
        }
        if (spiralPlay)
        {
            UpdateSpiral();
        }
        if (blowActive)
        {
            UpdateBlow();
            return;
        }

        float scale = 1f;
        if (hintTime > 0f)
        {
            hintTime -= Time.deltaTime;
            scale = 1f + 0.1f * Mathf.Sin(hintTime * 10f);
        }
        if (transformationTime > 0f)
        {
            transformationTime -= Time.deltaTime;
            scale = 1f + transformationTime;
        }
        transform.localScale = Vector3.one * (PlayPanel.PlayPanelScale * scale);
    }

    private void LateUpdate()
    {
        if (!blowActive)
        {
            UpdateName();
            if (gem != null && gem.libItem != null)
            {
                UpdateSprite();
            }
        }
    }

    private void UpdateMove()
    {
        moveTime += Time.deltaTime;
        float half = moveBack ? moveDuration * 0.5f : moveDuration;
        float t = Mathf.Clamp01(moveTime / half);
        if (moveBack && moveTime > half)
        {
            t = 1f - Mathf.Clamp01((moveTime - half) / half);
        }
        transform.localPosition = Vector3.Lerp(moveFrom, moveTo, t);

        if (moveTime >= moveDuration)
        {
            transform.localPosition = moveBack ? moveFrom : moveTo;
            moveActive = false;
            Action callback = moveCallback;
            moveCallback = null;
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// The spiral's radius is Step at each 2π of time: the in-spiral winds from twice Step down to
    /// the centre, the out-spiral back out.
    /// </summary>
    private void UpdateSpiral()
    {
        time -= stepFor;
        bool done = stepFor > 0 ? time <= 0 : time >= 4 * Math.PI;
        if (done)
        {
            time = stepFor > 0 ? 0 : 4 * Math.PI;
        }

        float radius = (float)(Step * time / (2 * Math.PI));
        float phase = (float)(angle + (4 * Math.PI - time));
        transform.localPosition = new Vector3(centr.x + radius * Mathf.Cos(phase), centr.y + radius * Mathf.Sin(phase));

        if (done)
        {
            spiralPlay = false;
            Action callback = spiralCallback;
            spiralCallback = null;
            if (callback != null)
            {
                callback();
            }
        }
    }

    private void UpdateBlow()
    {
        blowTime += Time.deltaTime;
        transform.localScale = Vector3.one * (PlayPanel.PlayPanelScale * Mathf.Max(0f, 1f - blowTime / BLOW_TIME));
        if (blowTime >= BLOW_TIME)
        {
            blowActive = false;
            Action<GemView> callback = blowCallback;
            blowCallback = null;
            if (callback != null)
            {
                callback(this);
            }
            gameObject.SetActive(false);
            Cleanup();
        }
    }

    #endregion

    #region Touches

    private void OnClick()
    {
        if (gem != null && PlayPanel.instance != null)
        {
            PlayPanel.instance.OnGemClick(gem);
        }
    }

    private void OnDragStart()
    {
        dragDelta = Vector2.zero;
        dragDone = false;
    }

    /// <summary>
    /// A drag far enough in one direction swaps the gem with the neighbour that way (screen y is
    /// up, rows go down).
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        if (dragDone || gem == null || PlayPanel.instance == null)
        {
            return;
        }
        dragDelta += delta;
        if (Mathf.Abs(dragDelta.x) < DRAG_DISTANCE && Mathf.Abs(dragDelta.y) < DRAG_DISTANCE)
        {
            return;
        }
        dragDone = true;
        int dCol = 0;
        int dRow = 0;
        if (Mathf.Abs(dragDelta.x) >= Mathf.Abs(dragDelta.y))
        {
            dCol = dragDelta.x > 0 ? 1 : -1;
        }
        else
        {
            dRow = dragDelta.y > 0 ? -1 : 1;
        }
        PlayPanel.instance.OnGemDrag(gem, dRow, dCol);
    }

    private void OnDragEnd()
    {
        dragDelta = Vector2.zero;
    }

    #endregion
}
