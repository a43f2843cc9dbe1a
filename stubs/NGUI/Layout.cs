// Stand-in for NGUI's layout and scrolling (UIGrid, UITable, UIScrollView, UIDragScrollView, UICenterOnChild,
// SpringPanel, UIAnchor): plain arithmetic on the children's local positions, the widgets' sizes and the panel's
// clip region.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Lays its children out in cells of cellWidth x cellHeight, maxPerLine to a line (0: one line), from
/// the top-left, on Start, when repositionNow is set, and on Reposition().</summary>
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool repositionNow;
    public Comparison<Transform> onCustomSort;

    void Start() => Reposition();
    void Update() { if (repositionNow) Reposition(); }

    /// <summary>The children that take a cell, in layout order.</summary>
    public List<Transform> GetChildList() => ChildList(transform, hideInactive, sorting, onCustomSort);

    internal static List<Transform> ChildList(Transform parent, bool hideInactive, Sorting sorting, Comparison<Transform> onCustomSort)
    {
        var list = new List<Transform>();
        foreach (Transform t in parent)
            if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
        switch (sorting)
        {
            case Sorting.Alphabetic: Stable(list, (a, b) => string.CompareOrdinal(a.name, b.name)); break;
            case Sorting.Horizontal: Stable(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
            case Sorting.Vertical: Stable(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
            case Sorting.Custom: if (onCustomSort != null) Stable(list, onCustomSort); break;
        }
        return list;
    }

    internal static void Stable(List<Transform> list, Comparison<Transform> cmp)
    {
        List<Transform> sorted = list.Select((t, i) => (t, i)).OrderBy(p => p.t, Comparer<Transform>.Create(cmp)).ThenBy(p => p.i).Select(p => p.t).ToList();
        list.Clear(); list.AddRange(sorted);
    }

    /// <summary>Puts t under the grid and lays the grid out again.</summary>
    public void AddChild(Transform t)
    {
        if (t == null) return;
        t.parent = transform;
        Reposition();
    }

    public void Reposition()
    {
        repositionNow = false;
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i, across = maxPerLine > 0 ? i / maxPerLine : 0;
            int col = arrangement == Arrangement.Horizontal ? along : across;
            int row = arrangement == Arrangement.Horizontal ? across : along;
            Vector3 p = list[i].localPosition;
            list[i].localPosition = new Vector3(cellWidth * col, 0f - cellHeight * row, p.z);
        }
    }
}

/// <summary>Lays its children out in rows of `columns` (0: one row) sized by their widgets' bounds plus padding.</summary>
public class UITable : UIWidgetContainer
{
    public enum Direction { Down, Up }

    public int columns;
    public Direction direction = Direction.Down;
    public UIGrid.Sorting sorting = UIGrid.Sorting.None;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    public bool repositionNow;
    public Comparison<Transform> onCustomSort;

    void Start() => Reposition();
    void Update() { if (repositionNow) Reposition(); }

    public List<Transform> GetChildList() => UIGrid.ChildList(transform, hideInactive, sorting, onCustomSort);

    public void Reposition()
    {
        repositionNow = false;
        List<Transform> list = GetChildList();
        int cols = columns > 0 ? columns : Math.Max(1, list.Count);
        int rows = (list.Count + cols - 1) / cols;
        var bounds = list.Select(t => NGUIMath.CalculateRelativeWidgetBounds(t)).ToList();
        var colWidth = new float[cols];
        var rowHeight = new float[Math.Max(1, rows)];
        for (int i = 0; i < list.Count; i++)
        {
            colWidth[i % cols] = Math.Max(colWidth[i % cols], bounds[i].size.x + padding.x * 2);
            rowHeight[i / cols] = Math.Max(rowHeight[i / cols], bounds[i].size.y + padding.y * 2);
        }
        for (int i = 0; i < list.Count; i++)
        {
            int c = i % cols, r = i / cols;
            float x = padding.x - bounds[i].min.x, y = padding.y;
            for (int k = 0; k < c; k++) x += colWidth[k];
            for (int k = 0; k < r; k++) y += rowHeight[k];
            y = direction == Direction.Down ? -y - bounds[i].max.y : y - bounds[i].min.y;
            Vector3 p = list[i].localPosition;
            list[i].localPosition = new Vector3(x, y, p.z);
        }
    }
}

/// <summary>A panel whose content is moved by drags: the panel moves and its clip offset moves the other way, so
/// the clip region stays on screen while the content slides under it.</summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public bool restrictWithinPanel = true;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    [SerializeField] bool mDragging;

    public UIPanel panel => GetComponent<UIPanel>();
    public bool isDragging => mDragging;
    public bool canMoveHorizontally => movement != Movement.Vertical;
    public bool canMoveVertically => movement != Movement.Horizontal;

    /// <summary>The content's bounds in the panel's space.</summary>
    public Bounds bounds => NGUIMath.CalculateRelativeWidgetBounds(transform, transform);

    /// <summary>Moves the content by a relative amount in the panel's space.</summary>
    public void MoveRelative(Vector3 relative)
    {
        if (!canMoveHorizontally) relative.x = 0;
        if (!canMoveVertically) relative.y = 0;
        relative.z = 0;
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
    }

    /// <summary>Shows the content at a scroll position: x 0 = its left edge, 1 = its right; y 0 = its top, 1 = its bottom.</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = bounds;
        Vector4 clip = p.finalClipRegion;
        float hw = clip.z / 2, hh = clip.w / 2;
        float cx = b.size.x <= clip.z ? b.min.x + hw : Mathf.Lerp(b.min.x + hw, b.max.x - hw, x);
        float cy = b.size.y <= clip.w ? b.max.y - hh : Mathf.Lerp(b.max.y - hh, b.min.y + hh, y);
        if (b.size == Vector3.zero) { cx = clip.x; cy = clip.y; }
        MoveRelative(new Vector3(clip.x - cx, clip.y - cy, 0));
    }

    /// <summary>Back to the start: the content's top-left at the clip region's top-left.</summary>
    public void ResetPosition() => SetDragAmount(0f, 0f, false);

    /// <summary>Springs the content back inside the clip region if a drag took it out.</summary>
    public bool RestrictWithinBounds(bool instant)
    {
        UIPanel p = panel;
        if (p == null) return false;
        Bounds b = bounds;
        if (b.size == Vector3.zero) return false;
        Vector4 clip = p.finalClipRegion;
        Vector2 move = Vector2.zero;
        if (canMoveHorizontally) move.x = Offset(b.min.x, b.max.x, clip.x - clip.z / 2, clip.x + clip.z / 2, true);
        if (canMoveVertically) move.y = Offset(b.min.y, b.max.y, clip.y - clip.w / 2, clip.y + clip.w / 2, false);
        if (move.sqrMagnitude < 0.001f) return false;
        if (instant) MoveRelative(move);
        else SpringPanel.Begin(gameObject, transform.localPosition + (Vector3)move, 13f);
        return true;
    }

    /// <summary>How far the content [lo, hi] must move to sit inside [clipLo, clipHi] (a smaller content keeps its start edge).</summary>
    static float Offset(float lo, float hi, float clipLo, float clipHi, bool startLow)
    {
        if (hi - lo <= clipHi - clipLo) return startLow ? clipLo - lo : clipHi - hi;
        if (lo > clipLo) return clipLo - lo;
        if (hi < clipHi) return clipHi - hi;
        return 0;
    }

    internal void Press(bool pressed)
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (pressed && sp != null) sp.enabled = false;
    }

    internal void DragStart() { mDragging = true; onDragStarted?.Invoke(); }

    /// <summary>A drag of delta screen pixels moves the content by as many virtual units.</summary>
    internal void Drag(Vector2 delta)
    {
        if (!mDragging) DragStart();
        MoveRelative(delta * UIRoot.GetPixelSizeAdjustment(gameObject));
    }

    internal void DragEnd()
    {
        mDragging = false;
        if (restrictWithinPanel) RestrictWithinBounds(false);
        onDragFinished?.Invoke();
    }
}

/// <summary>Passes the drags its object receives to the scroll view above it.</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    UIScrollView View => scrollView != null ? scrollView : scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

    void OnPress(bool pressed) { if (enabled && View != null) View.Press(pressed); }
    void OnDragStart() { if (enabled && View != null) View.DragStart(); }
    void OnDrag(Vector2 delta) { if (enabled && View != null) View.Drag(delta); }
    void OnDragEnd() { if (enabled && View != null) View.DragEnd(); }
}

/// <summary>Springs the scroll view so that the child of this object nearest the clip region's center is centered,
/// when enabled and after each drag.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    [SerializeField] GameObject mCenteredObject;
    UIScrollView mScrollView;

    public GameObject centeredObject => mCenteredObject;

    void OnEnable()
    {
        mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (mScrollView != null) { mScrollView.onDragFinished -= Recenter; mScrollView.onDragFinished += Recenter; }
        Recenter();
    }

    void OnDisable() { if (mScrollView != null) mScrollView.onDragFinished -= Recenter; }

    public void Recenter()
    {
        UIScrollView view = mScrollView != null ? mScrollView : NGUITools.FindInParents<UIScrollView>(gameObject);
        UIPanel panel = view != null ? view.panel : null;
        if (panel == null) return;
        Vector4 clip = panel.finalClipRegion;
        Transform best = null;
        float bestDistance = float.MaxValue;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            Vector3 p = panel.transform.InverseTransformPoint(t.position);
            float d = (new Vector2(p.x, p.y) - new Vector2(clip.x, clip.y)).sqrMagnitude;
            if (d < bestDistance) { bestDistance = d; best = t; }
        }
        if (best == null) return;
        mCenteredObject = best.gameObject;
        Vector3 local = panel.transform.InverseTransformPoint(best.position);
        Vector3 offset = new Vector3(view.canMoveHorizontally ? local.x - clip.x : 0, view.canMoveVertically ? local.y - clip.y : 0, 0);
        SpringPanel sp = SpringPanel.Begin(panel.gameObject, panel.transform.localPosition - offset, springStrength);
        sp.onFinished = onFinished;
    }
}

/// <summary>Moves a panel's local position to a target, a share of the way each frame (more with more strength),
/// shifting the clip offset with it; it disables itself and calls onFinished on arrival.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        float share = 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime);
        Vector3 after = Vector3.LerpUnclamped(before, target, share);
        bool arrived = (after - target).sqrMagnitude < 0.01f;
        if (arrived) after = target;
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        if (!arrived) return;
        enabled = false;
        onFinished?.Invoke();
    }
}

/// <summary>Keeps its object at a side of the screen (in the UI root's units), offset by a share of the screen and
/// by pixels.</summary>
public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;
    public bool runOnlyOnce = true;

    void Update()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        Vector2 screen = UIRoot.ScreenUnits(gameObject);
        float x = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? -0.5f
                : side == Side.TopRight || side == Side.Right || side == Side.BottomRight ? 0.5f : 0f;
        float y = side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 0.5f
                : side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? -0.5f : 0f;
        float k = UIRoot.GetPixelSizeAdjustment(gameObject);
        var local = new Vector3((x + relativeOffset.x) * screen.x + pixelOffset.x * k, (y + relativeOffset.y) * screen.y + pixelOffset.y * k, 0);
        Vector3 world = root != null ? root.transform.TransformPoint(local) : local;
        transform.position = new Vector3(world.x, world.y, transform.position.z);
        if (runOnlyOnce) enabled = false;
    }
}
