// Stand-in for NGUI's rectangles and widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot,
// NGUIText): no renderer; each keeps its values (text, sprite, size, depth, colour, alpha, clip region) as plain state.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>Base of widgets and panels: an alpha and four edges that can be anchored to other objects.</summary>
public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
        public void Set(float relative, float absolute) { this.relative = relative; this.absolute = Mathf.FloorToInt(absolute + 0.5f); }
        public void Set(Transform target, float relative, float absolute) { this.target = target; Set(relative, absolute); }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }
    public bool isAnchored => leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null;

    /// <summary>The rectangle in the object's own local space (x, y = min corner).</summary>
    internal abstract Rect LocalRect { get; }
    /// <summary>Makes the rectangle cover these edges, given in the parent's space.</summary>
    protected abstract void SetEdges(float left, float bottom, float right, float top);

    /// <summary>Forgets the anchored state so the next UpdateAnchors applies the anchors afresh.</summary>
    public void ResetAnchors() { anchorsApplied = false; }
    bool anchorsApplied;

    /// <summary>Moves the anchored edges to their targets' edges (relative along the target, plus absolute units).</summary>
    public void UpdateAnchors()
    {
        if (!isAnchored) return;
        Transform parent = transform.parent;
        Rect own = NGUIMath.RectIn(parent, transform, LocalRect);
        float l = Edge(leftAnchor, parent, true, own.xMin), r = Edge(rightAnchor, parent, true, own.xMax);
        float b = Edge(bottomAnchor, parent, false, own.yMin), t = Edge(topAnchor, parent, false, own.yMax);
        SetEdges(l, b, r, t);
        anchorsApplied = true;
    }

    static float Edge(AnchorPoint a, Transform parent, bool horizontal, float current)
    {
        if (a.target == null) return current;
        UIRect rect = a.target.GetComponent<UIRect>();
        Rect r = rect != null ? NGUIMath.RectIn(parent, a.target, rect.LocalRect) : NGUIMath.RectIn(parent, a.target, new Rect(0, 0, 0, 0));
        float lo = horizontal ? r.xMin : r.yMin, hi = horizontal ? r.xMax : r.yMax;
        return Mathf.LerpUnclamped(lo, hi, a.relative) + a.absolute;
    }

    protected virtual void Start() { if (!anchorsApplied) UpdateAnchors(); }
}

/// <summary>A rectangle of width x height around its pivot, with depth, colour and alpha.</summary>
public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] AspectRatioSource mKeep = AspectRatioSource.Free;
    public float aspectRatio = 1f;

    public virtual int width
    {
        get => mWidth;
        set
        {
            mWidth = Math.Max(2, value);
            if (mKeep == AspectRatioSource.BasedOnWidth) mHeight = Math.Max(2, Mathf.RoundToInt(mWidth / aspectRatio));
            else if (mKeep == AspectRatioSource.Free) aspectRatio = (float)mWidth / mHeight;
        }
    }
    public virtual int height
    {
        get => mHeight;
        set
        {
            mHeight = Math.Max(2, value);
            if (mKeep == AspectRatioSource.BasedOnHeight) mWidth = Math.Max(2, Mathf.RoundToInt(mHeight * aspectRatio));
            else if (mKeep == AspectRatioSource.Free) aspectRatio = (float)mWidth / mHeight;
        }
    }
    public void SetDimensions(int w, int h) { width = w; height = h; }
    public Vector2 localSize => new Vector2(width, height);
    public int depth { get => mDepth; set => mDepth = value; }
    public Color color { get => mColor; set => mColor = value; }
    public override float alpha { get => mColor.a; set => mColor.a = Mathf.Clamp01(value); }
    public Pivot pivot { get => mPivot; set => mPivot = value; }

    /// <summary>Free keeps width and height apart; BasedOnWidth/Height derives the other side from aspectRatio
    /// (taken from the current size when the rule is switched on).</summary>
    public AspectRatioSource keepAspectRatio
    {
        get => mKeep;
        set
        {
            if (mKeep == value) return;
            if (mKeep == AspectRatioSource.Free && mHeight > 0) aspectRatio = (float)mWidth / mHeight;
            mKeep = value;
            if (value == AspectRatioSource.BasedOnWidth) mHeight = Math.Max(2, Mathf.RoundToInt(mWidth / aspectRatio));
            else if (value == AspectRatioSource.BasedOnHeight) mWidth = Math.Max(2, Mathf.RoundToInt(mHeight * aspectRatio));
        }
    }

    /// <summary>Where the pivot sits inside the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)mPivot;
            return new Vector2(p % 3 * 0.5f, 1f - p / 3 * 0.5f);
        }
    }

    /// <summary>The drawn rectangle in local space: (left, bottom, right, top).</summary>
    public virtual Vector4 drawingDimensions
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * width, y0 = -po.y * height;
            return new Vector4(x0, y0, x0 + width, y0 + height);
        }
    }

    internal override Rect LocalRect { get { Vector4 d = drawingDimensions; return new Rect(d.x, d.y, d.z - d.x, d.w - d.y); } }

    protected override void SetEdges(float left, float bottom, float right, float top)
    {
        Vector2 po = pivotOffset;
        mWidth = Math.Max(2, Mathf.RoundToInt(right - left));
        mHeight = Math.Max(2, Mathf.RoundToInt(top - bottom));
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(left + po.x * (right - left), bottom + po.y * (top - bottom), p.z);
    }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] int mSpacingX, mSpacingY;
    [SerializeField] Font mTrueTypeFont;

    public string text { get => mText; set { mText = value ?? ""; Fit(); } }
    public int fontSize { get => mFontSize; set { mFontSize = Mathf.Clamp(value, 0, 256); Fit(); } }
    public int spacingX { get => mSpacingX; set { mSpacingX = value; Fit(); } }
    public int spacingY { get => mSpacingY; set { mSpacingY = value; Fit(); } }
    public Font trueTypeFont { get => mTrueTypeFont; set => mTrueTypeFont = value; }
    public Overflow overflowMethod { get => mOverflow; set { mOverflow = value; Fit(); } }

    /// <summary>The size the text takes (no font metrics here: each character is half the font size wide).</summary>
    public Vector2 printedSize { get { UpdateNGUIText(); return NGUIText.CalculatePrintedSize(mText); } }

    /// <summary>Loads this label's settings into NGUIText, for its measuring functions.</summary>
    public void UpdateNGUIText()
    {
        NGUIText.fontSize = mFontSize;
        NGUIText.spacingX = mSpacingX;
        NGUIText.spacingY = mSpacingY;
        NGUIText.regionWidth = mOverflow == Overflow.ResizeFreely ? 1000000 : width;
    }

    /// <summary>ResizeFreely makes the label as big as its text; ResizeHeight as tall as its wrapped text.</summary>
    void Fit()
    {
        if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
        UpdateNGUIText();
        Vector2 size = NGUIText.CalculatePrintedSize(mText);
        if (mOverflow == Overflow.ResizeFreely) mWidth = Mathf.CeilToInt(size.x);
        mHeight = Mathf.CeilToInt(size.y);
    }

    /// <summary>A label set to resize itself may be as small as its text (0 when empty).</summary>
    public override int width { get => mWidth; set { if (mOverflow != Overflow.ResizeFreely) base.width = value; } }
    public override int height { get => mHeight; set { if (mOverflow == Overflow.ShrinkContent || mOverflow == Overflow.ClampContent) base.height = value; } }

    internal override string Shown() => enabled ? "\"" + NGUIText.StripSymbols(mText).Replace("\n", "\\n") + "\"" : null;
}

public class UISprite : UIWidget
{
    [SerializeField] string mSpriteName = "";
    public string spriteName { get => mSpriteName; set => mSpriteName = value ?? ""; }
    internal override string Shown() => enabled && mSpriteName.Length > 0 ? "sprite " + mSpriteName : null;
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;
    public Texture mainTexture { get => mTexture; set => mTexture = value; }
    internal override string Shown() => enabled && mTexture != null ? "texture " + mTexture.name : null;
}

/// <summary>Only its Clipping enum: how a panel clips (kept as a value; nothing is drawn).</summary>
public class UIDrawCall
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

/// <summary>A panel: alpha and depth for the widgets under it, and an optional clip region (center and size in
/// its own space, moved by clipOffset as a scroll view scrolls).</summary>
public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 baseClipRegion = new Vector4(0, 0, 300, 200);
    public Vector2 clipOffset;
    public Vector2 clipSoftness = new Vector2(4, 4);

    public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
    public int depth { get => mDepth; set => mDepth = value; }
    public bool hasClipping => clipping != UIDrawCall.Clipping.None;

    /// <summary>The clip region after the offset: (center x, center y, width, height); without clipping, the screen.</summary>
    public Vector4 finalClipRegion =>
        hasClipping ? new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w)
                    : new Vector4(clipOffset.x, clipOffset.y, UIRoot.ScreenUnits(gameObject).x, UIRoot.ScreenUnits(gameObject).y);
    public float width => finalClipRegion.z;
    public float height => finalClipRegion.w;

    internal override Rect LocalRect { get { Vector4 c = finalClipRegion; return new Rect(c.x - c.z / 2, c.y - c.w / 2, c.z, c.w); } }

    protected override void SetEdges(float left, float bottom, float right, float top)
    {
        if (!hasClipping) return;
        Vector3 p = transform.localPosition;
        baseClipRegion = new Vector4((left + right) / 2 - p.x - clipOffset.x, (bottom + top) / 2 - p.y - clipOffset.y, right - left, top - bottom);
    }
}

/// <summary>The root of the UI: its height in virtual units decides the scale that maps them to the screen.</summary>
public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    /// <summary>Flexible: the screen height kept within minimum..maximum; otherwise manualHeight.</summary>
    public int activeHeight => scalingStyle == Scaling.Flexible ? Mathf.Clamp(Screen.height, minimumHeight, maximumHeight) : manualHeight;
    /// <summary>Virtual units per screen pixel.</summary>
    public float pixelSizeAdjustment => (float)activeHeight / Math.Max(1, Screen.height);

    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = go != null ? NGUITools.FindInParents<UIRoot>(go) : null;
        return root != null ? root.pixelSizeAdjustment : 1f;
    }

    /// <summary>The screen's size in the virtual units of the root above go.</summary>
    internal static Vector2 ScreenUnits(GameObject go)
    {
        float k = GetPixelSizeAdjustment(go);
        return new Vector2(Screen.width * k, Screen.height * k);
    }

    void Awake() => UpdateScale();
    void Update() => UpdateScale();

    /// <summary>The root's scale maps activeHeight units onto the 2 world units an orthographic camera of size 1 sees.</summary>
    void UpdateScale()
    {
        float s = 2f / Math.Max(1, activeHeight);
        if (transform.localScale != new Vector3(s, s, s)) transform.localScale = new Vector3(s, s, s);
    }
}

/// <summary>Text measurement with the settings loaded by UILabel.UpdateNGUIText. With no font metrics, a
/// character is half the font size wide and a line is the font size tall; NGUI markup takes no room.</summary>
public static class NGUIText
{
    public static int fontSize = 16;
    public static float spacingX, spacingY;
    public static int regionWidth = 1000000;

    static readonly Regex symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisuc]|/?sub|/?sup|url=[^\]]*|/url)\]", RegexOptions.IgnoreCase);

    public static string StripSymbols(string text) => string.IsNullOrEmpty(text) ? "" : symbols.Replace(text, "");

    public static Vector2 CalculatePrintedSize(string text)
    {
        string plain = StripSymbols(text);
        if (plain.Length == 0) return Vector2.zero;
        float charWidth = fontSize * 0.5f + spacingX;
        int perLine = charWidth > 0 ? Math.Max(1, (int)((regionWidth + spacingX) / charWidth)) : int.MaxValue;
        int lines = 0, longest = 0;
        foreach (string line in plain.Split('\n'))
        {
            int n = line.Length;
            int wrapped = n == 0 ? 1 : (n + perLine - 1) / perLine;
            lines += wrapped;
            longest = Math.Max(longest, Math.Min(n, perLine));
        }
        float w = longest > 0 ? longest * charWidth - spacingX : 0;
        return new Vector2(w, lines * fontSize + (lines - 1) * spacingY);
    }
}
