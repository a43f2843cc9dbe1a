/*
 * Moves a gem view in a straight line from where it stands to the cat's cell over FLY_TIME, one
 * frame at a time. Create hangs the host under the play panel, and Update waits until Load sets a
 * view.
 */
using System;
using UnityEngine;

/// <summary>
/// Carries a fish's view to the hungry cat, then calls back (the view is blown there).
/// </summary>
public class FeedCatAnimator : MonoBehaviour
{
    private const float FLY_TIME = 0.5f;

    private GemView view;
    private Vector3 from;
    private Vector3 to;
    private float time;
    private Action callback;

    public static FeedCatAnimator Create()
    {
        GameObject go = new GameObject("FeedCatAnimator");
        go.transform.parent = PlayPanel.instance.transform;
        return go.AddComponent<FeedCatAnimator>();
    }

    public FeedCatAnimator Load(GemView view, HungryCatData catData, Action callback)
    {
        this.view = view;
        this.callback = callback;
        this.from = view.transform.localPosition;
        this.to = new Vector3(catData.cell.col * PlayPanel.CELL_WIDTH, -catData.cell.row * PlayPanel.CELL_HEIGHT, from.z);
        this.time = 0f;
        return this;
    }

    private void Update()
    {
        if (view == null)
        {
            return;
        }
        time += Time.deltaTime;
        // Clamping stops t at 1, so the last frame lands exactly on the cat. The view is cleared
        // before the callback, so the callback runs once before the host is destroyed.
        float t = Mathf.Clamp01(time / FLY_TIME);
        view.transform.localPosition = Vector3.Lerp(from, to, t);
        if (t >= 1f)
        {
            view = null;
            if (callback != null)
            {
                callback();
            }
            Destroy(gameObject);
        }
    }
}
