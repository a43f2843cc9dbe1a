// Stand-in for NGUI's helpers (NGUITools, NGUIMath): adding children, activity, parents, and the bounds of the
// widgets under an object (from their sizes, pivots and positions).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child of parent, at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject("GameObject");
        Place(go, parent);
        return go;
    }

    /// <summary>A copy of prefab under parent, at its origin with no rotation and unit scale, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = parent != null ? Object.Instantiate(prefab, parent.transform) : Object.Instantiate(prefab);
        Place(go, parent);
        return go;
    }

    static void Place(GameObject go, GameObject parent)
    {
        if (parent == null) return;
        Transform t = go.transform;
        if (t.parent != parent.transform) t.SetParent(parent.transform, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
    public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;

    /// <summary>Destroys the object at the end of the frame; a game object leaves its parent at once, so layouts skip it.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is GameObject go) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static GameObject GetRoot(GameObject go) => go != null ? go.transform.root.gameObject : null;

    /// <summary>The first T on go or above it.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }
}

public static class NGUIMath
{
    /// <summary>The bounds of the active widgets under t (t included), in t's own space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform t) => CalculateRelativeWidgetBounds(t, t);

    /// <summary>The bounds of the active widgets under content (content included), in relativeTo's space; zero when none.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        if (content == null) return new Bounds(Vector3.zero, Vector3.zero);
        bool any = false;
        Vector3 lo = Vector3.zero, hi = Vector3.zero;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(false))
        {
            if (!w.enabled) continue;
            foreach (Vector3 p in Corners(relativeTo, w.transform, w.LocalRect))
            {
                if (!any) { lo = hi = p; any = true; }
                else { lo = Vector3.Min(lo, p); hi = Vector3.Max(hi, p); }
            }
        }
        if (!any) return new Bounds(Vector3.zero, Vector3.zero);
        return new Bounds((lo + hi) / 2, hi - lo);
    }

    /// <summary>The four corners of a local rectangle of `of`, in the space of `into` (world space when null).</summary>
    static IEnumerable<Vector3> Corners(Transform into, Transform of, Rect r)
    {
        foreach (Vector3 c in new[] { new Vector3(r.xMin, r.yMin), new Vector3(r.xMin, r.yMax), new Vector3(r.xMax, r.yMax), new Vector3(r.xMax, r.yMin) })
        {
            Vector3 world = of.TransformPoint(c);
            yield return into != null ? into.InverseTransformPoint(world) : world;
        }
    }

    /// <summary>A local rectangle of `of` as the rectangle it covers in the space of `into`.</summary>
    internal static Rect RectIn(Transform into, Transform of, Rect r)
    {
        bool first = true;
        Vector3 lo = Vector3.zero, hi = Vector3.zero;
        foreach (Vector3 p in Corners(into, of, r))
        {
            if (first) { lo = hi = p; first = false; }
            else { lo = Vector3.Min(lo, p); hi = Vector3.Max(hi, p); }
        }
        return new Rect(lo.x, lo.y, hi.x - lo.x, hi.y - lo.y);
    }
}
