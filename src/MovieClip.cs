using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A clip of an exported animation atlas, played on tk2d sprites: each frame places the symbols of the clip's layers
/// as child objects, sprites or nested clips, which are made once and then moved, shown and hidden. A clip plays,
/// looping, from the moment it is made; Play with a callback plays it on to its last frame, stops it there and
/// calls back.
/// </summary>
public class MovieClip : MonoBehaviour
{
    /// <summary>
    /// Frames a second.
    /// </summary>
    public const float FRAME_RATE = 30f;

    /// <summary>
    /// The clip's symbol in the atlas.
    /// </summary>
    public Library data;

    /// <summary>
    /// The clip made by the controller that this clip is part of (itself for that clip); it holds the atlas and the
    /// sprite collections.
    /// </summary>
    public MovieClipRoot root;

    public int sortingOrder;

    /// <summary>
    /// The sorting layer of the clip's sprites.
    /// </summary>
    public string layerName = "Default";

    /// <summary>
    /// The placed objects of each layer, by the layer's index.
    /// </summary>
    public Dictionary<int, MovieClipLayer> layers = new Dictionary<int, MovieClipLayer>();

    private int currentFrame;
    private bool isPlaying = true;
    private bool isBuilt;
    private float frameTime;
    private Action onComplete;

    private int totalFrames
    {
        get { return data != null ? Mathf.Max(1, data.frameCount) : 1; }
    }

    /// <summary>
    /// Plays on from the current frame, looping.
    /// </summary>
    public void Play()
    {
        onComplete = null;
        isPlaying = true;
    }

    /// <summary>
    /// Plays on from the current frame until the last frame, stops there and calls back.
    /// </summary>
    public void Play(Action callback)
    {
        onComplete = callback;
        isPlaying = true;
    }

    public void GotoAndStop(int frame)
    {
        onComplete = null;
        isPlaying = false;
        GotoFrame(frame);
    }

    protected virtual void Start()
    {
        if (!isBuilt)
        {
            GotoFrame(currentFrame);
        }
    }

    private void Update()
    {
        if (!isPlaying)
        {
            return;
        }

        frameTime += Time.deltaTime;
        float frameDuration = 1f / FRAME_RATE;

        while (isPlaying && frameTime >= frameDuration)
        {
            frameTime -= frameDuration;
            GotoFrame((currentFrame + 1) % totalFrames);

            if (currentFrame == totalFrames - 1 && onComplete != null)
            {
                isPlaying = false;
                Action callback = onComplete;
                onComplete = null;
                callback();
            }
        }
    }

    /// <summary>
    /// Shows the frame (counted from 0): every placement of the frame is put in place, the rest are hidden.
    /// </summary>
    protected virtual void GotoFrame(int frameIndex)
    {
        isBuilt = true;
        currentFrame = Mathf.Clamp(frameIndex, 0, totalFrames - 1);

        if (data == null)
        {
            return;
        }

        for (int i = 0; i < data.layers.Count; i++)
        {
            MovieClipLayer layer;
            if (!layers.TryGetValue(i, out layer))
            {
                layer = new MovieClipLayer();
                layers[i] = layer;
            }

            foreach (LibraryPlacement placement in data.layers[i].placements)
            {
                LayerObject obj = layer.objects.Find(o => o.placement == placement);
                bool onFrame = currentFrame >= placement.startFrame && currentFrame <= placement.endFrame;

                if (!onFrame)
                {
                    if (obj != null)
                    {
                        obj.go.SetActive(false);
                    }
                    continue;
                }

                if (obj == null)
                {
                    obj = CreateObject(placement);
                    if (obj == null)
                    {
                        continue;
                    }
                    layer.objects.Add(obj);
                }

                Place(obj, placement);
            }
        }
    }

    private LayerObject CreateObject(LibraryPlacement placement)
    {
        Library symbol;
        if (!root.libraryDict.TryGetValue(placement.symbol, out symbol))
        {
            Debug.Log("Symbol '" + placement.symbol + "' of movie clip '" + name + "' not found!");
            return null;
        }

        LayerObject obj = new LayerObject();
        obj.placement = placement;
        obj.go = new GameObject(symbol.name);
        obj.go.transform.parent = transform;
        obj.go.transform.localScale = Vector3.one;

        if (symbol.type == Library.TYPE_CLIP)
        {
            obj.mc = obj.go.AddComponent<MovieClip>();
            obj.mc.data = symbol;
            obj.mc.root = root;
            obj.mc.sortingOrder = sortingOrder;
            obj.mc.layerName = layerName;
        }
        else
        {
            tk2dSprite sprite = obj.go.AddComponent<tk2dSprite>();
            tk2dSpriteCollectionData collection;
            if (symbol.collection != null && root.scdDict.TryGetValue(symbol.collection, out collection))
            {
                sprite.Collection = collection;
            }
            sprite.SetSprite(symbol.sprite);
        }

        return obj;
    }

    private void Place(LayerObject obj, LibraryPlacement placement)
    {
        Transform t = obj.go.transform;
        // Flash y grows downward.
        t.localPosition = new Vector3(placement.x, -placement.y, t.localPosition.z);
        t.localScale = new Vector3(placement.scaleX, placement.scaleY, 1f);
        t.localRotation = Quaternion.Euler(0f, 0f, -placement.rotation);

        if (obj.mc != null)
        {
            obj.mc.sortingOrder = sortingOrder;
            obj.mc.layerName = layerName;
        }
        else
        {
            Renderer renderer = obj.go.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.sortingOrder = sortingOrder;
                renderer.sortingLayerName = layerName;
            }
        }

        obj.go.SetActive(true);
    }
}
