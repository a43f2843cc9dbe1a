using System;
using UnityEngine;

/// <summary>
/// Drops a gem's view to its cell, speeding up each frame (Controls.gemFallAcceleration) up to a
/// top speed (gemFallMaxSpeed, or gemFallMaxDiagonalSpeed for a slanted fall). It runs as a gem
/// process of the level scene, after an optional delay, and calls back when it lands.
/// </summary>
public class GemFallProcessor
{
    private GemData gem;
    private GemView view;

    private Vector3 target;
    private float delay;
    private float speed;

    private Action callback;

    private LevelScene scene;

    /// <summary>
    /// xTarget and yTarget are the cell's place in pixels, with y counted down the rows.
    /// </summary>
    public GemFallProcessor(GemData gem, GemView view, int xTarget, int yTarget, float delay, Action callback, LevelScene scene)
    {
        this.gem = gem;
        this.view = view;
        this.target = new Vector3(xTarget, -yTarget);
        this.delay = delay;
        this.callback = callback;
        this.scene = scene;
        // The fall goes on from the speed of the gem's last fall.
        this.speed = gem.fallSpeed;
    }

    public void Start()
    {
        scene.AddGemProcess(Update);
    }

    public bool Update()
    {
        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return false;
        }

        Vector3 position = view.transform.localPosition;
        Vector3 way = target - position;
        way.z = 0f;
        bool diagonal = Mathf.Abs(way.x) > 0.5f;
        float maxSpeed = diagonal ? Controls.instance.gemFallMaxDiagonalSpeed : Controls.instance.gemFallMaxSpeed;
        speed = Mathf.Min(speed + Controls.instance.gemFallAcceleration, maxSpeed);

        float distance = way.magnitude;
        if (distance <= speed)
        {
            view.transform.localPosition = new Vector3(target.x, target.y, position.z);
            gem.fallSpeed = speed;
            if (callback != null)
            {
                callback();
            }
            return true;
        }

        Vector3 step = way / distance * speed;
        view.transform.localPosition = position + step;
        return false;
    }
}
