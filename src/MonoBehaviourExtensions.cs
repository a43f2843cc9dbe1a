using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Delayed calls of an Action on a behaviour's coroutines, so they are dropped if the behaviour
/// is destroyed first.
/// </summary>
public static class MonoBehaviourExtensions
{
    /// <summary>
    /// Runs the callback after delay seconds of game time.
    /// </summary>
    public static void Invoke(this MonoBehaviour behaviour, float delay, Action callback)
    {
        behaviour.StartCoroutine(InvokeCoroutine(delay, callback));
    }

    /// <summary>
    /// Runs the callback on the next frame.
    /// </summary>
    public static void InvokeAfterWaitFrame(this MonoBehaviour behaviour, Action callback)
    {
        behaviour.StartCoroutine(InvokeAfterWaitFrameCoroutine(callback));
    }

    private static IEnumerator InvokeCoroutine(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        if (callback != null)
        {
            callback();
        }
    }

    private static IEnumerator InvokeAfterWaitFrameCoroutine(Action callback)
    {
        yield return null;
        if (callback != null)
        {
            callback();
        }
    }
}
