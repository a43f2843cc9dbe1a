/*
 * Replaces UnityEngine.Debug for code in the global namespace, since a type there is found before
 * the one imported by using UnityEngine. Log, LogError, LogWarning and DrawLine forward to Unity
 * only in debug builds; in release builds they do nothing, errors included.
 * developerConsoleVisible passes through in both directions, and Break is forwarded in every
 * build.
 */
using UnityEngine;

public static class Debug
{
    static bool _isDebugBuild = false;
    /// <summary>
    /// The getter always reads Unity's flag, and the setter discards the value it is given.
    /// </summary>
    static public bool isDebugBuild
    {
        get
        {
            return UnityEngine.Debug.isDebugBuild;
        }
        set
        {
        }
    }

    static public bool developerConsoleVisible
    {
        get
        {
            return UnityEngine.Debug.developerConsoleVisible;
        }
        set
        {
            UnityEngine.Debug.developerConsoleVisible = value;
        }
    }

    static public void Log(object message)
    {
        // The flag is checked on each call, so every message written by the other files through
        // Debug is dropped in non-debug builds.
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    static public void Log(object message, Object context)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.Log(message , context);
        }
    }

    static public void LogError(object message)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogError(message);
        }
    }

    static public void LogError(object message, Object context)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogError(message, context);
        }
    }

    static public void LogWarning(object message)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }

    static public void LogWarning(object message, Object context)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.LogWarning(message, context);
        }
    }

    /// <summary>
    /// Without a color the line is white, as in Unity.
    /// </summary>
    static public void DrawLine(Vector3 start, Vector3 end, Color? color = null, float duration = 0.0f, bool depthTest = true)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            UnityEngine.Debug.DrawLine(start, end, color ?? Color.white, duration, depthTest);
        }
    }

    static public void Break()
    {
        UnityEngine.Debug.Break();
    }
}
