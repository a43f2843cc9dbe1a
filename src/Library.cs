using System;
using System.Collections.Generic;

/// <summary>
/// One symbol of an animation atlas exported from Flash: a clip, a timeline of layers that place other symbols of the
/// same atlas, or a sprite, one image of a tk2d sprite collection.
/// </summary>
[Serializable]
public class Library
{
    public const string TYPE_CLIP = "clip";
    public const string TYPE_SPRITE = "sprite";

    public string name;

    public string type;

    /// <summary>
    /// A sprite's collection (its name) and its sprite in it.
    /// </summary>
    public string collection;
    public string sprite;

    /// <summary>
    /// A clip's length in frames, and its layers, the first one at the back.
    /// </summary>
    public int frameCount = 1;
    public List<LibraryLayer> layers = new List<LibraryLayer>();
}

/// <summary>
/// One layer of a clip: the symbols it places, each over a range of frames.
/// </summary>
[Serializable]
public class LibraryLayer
{
    public List<LibraryPlacement> placements = new List<LibraryPlacement>();
}

/// <summary>
/// A symbol placed on a layer from startFrame to endFrame (counted from 0, both included), in Flash units (y down).
/// </summary>
[Serializable]
public class LibraryPlacement
{
    public string symbol;
    public int startFrame;
    public int endFrame;
    public float x;
    public float y;
    public float scaleX = 1f;
    public float scaleY = 1f;
    public float rotation;
}
