// Stand-in for NGUI's controls (UIWidgetContainer, UIButtonColor, UIButton, UIToggle, UISlider): they react to
// the touch messages (OnPress, OnClick) that the console sends, keep their state and run their EventDelegate lists.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The common base of NGUI's containers and controls.</summary>
public class UIWidgetContainer : MonoBehaviour { }

/// <summary>A control's visual state: normal, hovered, pressed or disabled.</summary>
public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    [SerializeField] protected State mState = State.Normal;
    public State state { get => mState; set => SetState(value, false); }

    /// <summary>Sets the look (immediate or not makes no difference here); it does not enable or disable clicks.</summary>
    public virtual void SetState(State state, bool instant) { mState = state; }

    protected virtual void OnPress(bool isPressed)
    {
        if (mState == State.Disabled || !UICamera.Accepts(gameObject)) return;
        mState = isPressed ? State.Pressed : State.Normal;
    }
}

/// <summary>A button: OnClick runs its onClick list (with UIButton.current set) unless it is disabled.</summary>
public class UIButton : UIButtonColor
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] bool mEnabled = true;

    /// <summary>A disabled button ignores touches; the flag also switches its collider, as NGUI does.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled || !mEnabled) return false;
            Collider c = GetComponent<Collider>();
            return c == null || c.enabled;
        }
        set
        {
            mEnabled = value;
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected override void OnPress(bool isPressed) { if (isEnabled) base.OnPress(isPressed); }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled || !UICamera.Accepts(gameObject)) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }

    internal override string Shown() => isEnabled ? "button enabled" : "button disabled";
}

/// <summary>A check box or, with a group number, a radio button: a click flips it, onChange runs with
/// UIToggle.current set. Before Start the value is startsActive.</summary>
public class UIToggle : UIWidgetContainer
{
    public static UIToggle current;
    static readonly List<UIToggle> active = new List<UIToggle>();

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public UIWidget activeSprite;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mValue;
    [SerializeField] bool mStarted;

    public bool value
    {
        get => mStarted ? mValue : startsActive;
        set
        {
            if (!mStarted) { startsActive = value; return; }
            if (group == 0 || value || optionCanBeNone || !mValue) Set(value);
        }
    }

    void OnEnable() { if (!active.Contains(this)) active.Add(this); }
    void OnDisable() => active.Remove(this);

    void Start()
    {
        if (mStarted) return;
        mStarted = true;
        mValue = startsActive;
        if (mValue && group != 0) ClearGroup();
        if (activeSprite != null) activeSprite.alpha = mValue ? 1f : 0f;
    }

    void OnClick()
    {
        if (!enabled || !UICamera.Accepts(gameObject)) return;
        Start();
        value = !value;
    }

    void ClearGroup()
    {
        foreach (UIToggle t in active.ToArray())
            if (t != this && t.group == group && t != null && t.value) t.Set(false);
    }

    void Set(bool state)
    {
        if (!mStarted) { startsActive = state; return; }
        if (mValue == state) return;
        if (state && group != 0) ClearGroup();
        mValue = state;
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        UIToggle previous = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = previous; }
    }

    internal override string Shown() => value ? "toggle on" : "toggle off";
}

/// <summary>A slider (or progress bar) with a value from 0 to 1; a change runs onChange with UISlider.current set.</summary>
public class UISlider : UIWidgetContainer
{
    public static UISlider current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] float mValue = 1f;

    public float value
    {
        get => mValue;
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            UISlider previous = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = previous; }
        }
    }

    internal override string Shown() => "slider " + mValue.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
}
