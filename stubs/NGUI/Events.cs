// Stand-in for NGUI's event plumbing (EventDelegate, UIEventListener, UICamera): delegate lists that controls
// run, a listener that turns the console's touch messages into delegate calls, and UICamera's static state.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A call to make later: a C# callback, or a method named on a MonoBehaviour (which survives Instantiate).</summary>
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    public bool oneShot;
    Callback mCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public MonoBehaviour target { get => mTarget; set { mTarget = value; mCallback = null; } }
    public string methodName { get => mMethodName; set { mMethodName = value; mCallback = null; } }
    public bool isValid => Resolve() != null;

    public void Set(MonoBehaviour target, string methodName)
    {
        mTarget = target; mMethodName = methodName; mCallback = null;
    }

    /// <summary>A callback on a MonoBehaviour's own named method also keeps the target and name.</summary>
    public void Set(Callback call)
    {
        mCallback = call;
        mTarget = null; mMethodName = null;
        if (call != null && call.Target is MonoBehaviour mb && !call.Method.Name.StartsWith("<"))
        {
            mTarget = mb; mMethodName = call.Method.Name;
        }
    }

    public void Clear() { mTarget = null; mMethodName = null; mCallback = null; }

    Callback Resolve()
    {
        if (mCallback != null)
            return mCallback.Target is UnityEngine.Object o && o == null ? null : mCallback;
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null && m.ReturnType == typeof(void)) return mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
        }
        Debug.LogError($"EventDelegate: {mTarget.GetType()} has no method {mMethodName}()");
        return null;
    }

    /// <summary>Makes the call; false when there is nothing (left) to call.</summary>
    public bool Execute()
    {
        Callback call = Resolve();
        if (call == null) return false;
        call();
        return true;
    }

    bool Same(Callback call) =>
        mCallback != null ? mCallback.Equals(call) : call != null && call.Target == (object)mTarget && call.Method.Name == mMethodName;

    public override bool Equals(object obj)
    {
        if (obj is Callback c) return Same(c);
        if (obj is EventDelegate d)
        {
            if (ReferenceEquals(d, this)) return true;
            if (mCallback != null && d.mCallback != null) return mCallback.Equals(d.mCallback);
            return mTarget == d.mTarget && mMethodName == d.mMethodName && mMethodName != null;
        }
        return false;
    }
    public override int GetHashCode() => mMethodName?.GetHashCode() ?? 0;
    public override string ToString() => mTarget != null ? mTarget.GetType().Name + "/" + mMethodName : mCallback != null ? "[delegate]" : "[empty]";

    /// <summary>Runs every valid delegate of the list in order; a one-shot delegate leaves the list as it runs.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
        {
            if (d == null || !list.Contains(d)) continue;
            if (d.oneShot) list.Remove(d);
            d.Execute();
        }
    }

    public static bool IsValid(List<EventDelegate> list) => list != null && list.Exists(d => d != null && d.isValid);

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) => Add(list, callback, false);
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list) if (d != null && d.Same(callback)) return d;
        var ed = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(ed);
        return ed;
    }
    /// <summary>Adds the delegate itself (keeping its oneShot) unless an equal one is there.</summary>
    public static void Add(List<EventDelegate> list, EventDelegate ev) => Add(list, ev, ev != null && ev.oneShot);
    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return;
        foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
        ev.oneShot = oneShot;
        list.Add(ev);
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        list.Clear();
        return Add(list, callback);
    }
    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        Add(list, del);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        int i = list.FindIndex(d => d != null && d.Same(callback));
        if (i >= 0) list.RemoveAt(i);
        return i >= 0;
    }
    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null || ev == null) return false;
        int i = list.FindIndex(d => d != null && d.Equals(ev));
        if (i >= 0) list.RemoveAt(i);
        return i >= 0;
    }
}

/// <summary>Added to any object by Get(go): turns the touch messages the object receives into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    void OnClick() { if (onClick != null && UICamera.Accepts(gameObject)) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null && UICamera.Accepts(gameObject)) onPress(gameObject, isPressed); }
    void OnDragStart() { if (onDragStart != null && UICamera.Accepts(gameObject)) onDragStart(gameObject); }
    void OnDrag(Vector2 delta) { if (onDrag != null && UICamera.Accepts(gameObject)) onDrag(gameObject, delta); }
    void OnDragEnd() { if (onDragEnd != null && UICamera.Accepts(gameObject)) onDragEnd(gameObject); }
}

/// <summary>NGUI's event camera. Touches come from the console here, so this keeps only the state the game reads
/// and sets: the fall-through object, the layers that take events, and the touch under way (for the console to fill).</summary>
public class UICamera : MonoBehaviour
{
    /// <summary>One finger (or the mouse) and what it is doing.</summary>
    public class MouseOrTouch
    {
        public Vector2 pos, lastPos, delta, totalDelta;
        public GameObject pressed, current, dragged;
        public bool dragStarted;
    }

    public static GameObject fallThrough;
    public static UICamera current;
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -1;
    public static bool isDragging;
    public static Vector2 lastTouchPosition;
    public static GameObject hoveredObject;
    public static GameObject selectedObject;

    public LayerMask eventReceiverMask = -1;

    public Camera cachedCamera => GetComponent<Camera>();

    void Awake() { if (current == null) current = this; }
    void OnDestroy() { if (current == this) current = null; }

    /// <summary>Whether a touch reaches go: the fall-through object, or its layer is one that the event cameras take, its
    /// collider (if any) is on, and it is not a disabled button.</summary>
    internal static bool Accepts(GameObject go)
    {
        if (go == null) return false;
        if (go == fallThrough) return true;
        Collider c = go.GetComponent<Collider>();
        if (c != null && !c.enabled) return false;
        UIButton b = go.GetComponent<UIButton>();
        if (b != null && !b.isEnabled) return false;
        UICamera cam = current;
        return cam == null || (cam.eventReceiverMask.value & (1 << go.layer)) != 0;
    }
}
