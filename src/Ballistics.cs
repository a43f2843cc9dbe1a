using System;
using UnityEngine;

/// <summary>
/// Throws its object along an arc to a point (in its parent's space) and reports the landing.
/// </summary>
public class Ballistics : MonoBehaviour
{
    /// <summary>
    /// How far the middle of the arc rises above the straight line.
    /// </summary>
    [SerializeField]
    private float height = 80f;

    /// <summary>
    /// Seconds of the flight.
    /// </summary>
    [SerializeField]
    private float duration = 0.6f;

    private Vector3 from;
    private Vector3 to;
    private float time;
    private bool isFlying;
    private Action onLanded;

    public void Throw(Vector3 target, Action onLanded)
    {
        this.from = transform.localPosition;
        this.to = target;
        this.time = 0f;
        this.onLanded = onLanded;
        this.isFlying = true;
    }

    private void Update()
    {
        if (!isFlying)
        {
            return;
        }

        time += Time.deltaTime;
        float phase = Mathf.Clamp01(time / duration);

        // A parabola over the straight line: 0 at both ends, height in the middle.
        Vector3 position = Vector3.Lerp(from, to, phase);
        position.y += height * 4f * phase * (1f - phase);
        transform.localPosition = position;

        if (phase >= 1f)
        {
            isFlying = false;
            Action callback = onLanded;
            onLanded = null;
            if (callback != null)
            {
                callback();
            }
        }
    }
}
