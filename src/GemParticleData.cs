/*
 * Flings a sprite in a short particle burst. Load gives it a random speed, gravity on Y,
 * horizontal drag, and a 15-frame lifetime. Process is then called once per frame until it returns
 * true; on that call it reports the sprite's original position through onDone.
 */
using System;

using UnityEngine;

public class GemParticleData
{
	private Action<tk2dSprite, int, int, GemParticleData> onDone;

	private int origX;
	private int origY;
	private int timeout;

    public tk2dSprite sp {get; private set;}

    public float speedX {get; private set;}
    public float speedY {get; private set;}

    public float accX {get; private set;}
    public float accY {get; private set;}

    public float startX {get; private set;}
    public float startY {get; private set;}

    public float dx {get; private set;}
    public float dy {get; private set;}

    public GemParticleData()
    {

    }

	public void Load(tk2dSprite sp, Action<tk2dSprite, int, int, GemParticleData> onDone)
	{
		this.sp = sp;
		this.onDone = onDone;

		origX = (int)sp.transform.localPosition.x;
		origY = (int)sp.transform.localPosition.y;

		// Integer Range excludes the maximum, so speedX lies in -30..29 and speedY in -20..-1.
		speedX = UnityEngine.Random.Range(-30, 30);
		speedY = UnityEngine.Random.Range(-20, 0);

		accY = 3;
		// The drag opposes the initial direction; a zero speedX stays zero, because of the check
		// below.
		accX = speedX > 0 ? -2 : 2;

		startX = origX;
		startY = origY;

		dx = 0;
		dy = 0;

		timeout = 15;
	}

	public bool Process()
	{
		if (sp == null) return false;

		if (speedX != 0)
		{
			speedX += accX;
		}

		// Stops the drag from reversing the direction. For example, speedX 3 with accX -2 becomes
		// 1, then -1, which is clamped to 0.
		if ((accX < 0 && speedX < 0) || (accX > 0 && speedX > 0))
		{
			speedX = 0;
		}

		speedY += accY;

		dx += speedX;
		dy += speedY;

		// dy is subtracted from startY, so the initially negative speedY moves the sprite up until
		// gravity turns it back down.
		sp.transform.localPosition = new Vector3(startX + dx, startY - dy, -5);

		// 15 frames at 0.05 each lower the alpha by 0.75; onDone fires on the 16th call.
		if (timeout > 0)
		{
			timeout--;
            sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, sp.color.a - 0.05f);
		}
		else
		{
			onDone(sp, origX, origY, this);
            sp = null;
			return true;
		}
		return false;
	}
}
