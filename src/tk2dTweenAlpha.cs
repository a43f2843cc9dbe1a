/*
 * Fades the alpha of the first tk2dBaseSprite found on the object or its children, as an NGUI
 * tween, with warning 0618 for obsolete members silenced. Begin starts the fade from the sprite's
 * current alpha.
 */
#pragma warning disable 0618

public class tk2dTweenAlpha : UITweener

{
    public float from;

    public float to = 1f;

    private tk2dBaseSprite _sprite;

    private tk2dBaseSprite Sprite
    {
        get
        {
            if (this._sprite == null)
            {
                this._sprite = base.GetComponentInChildren<tk2dBaseSprite>();
            }
            return this._sprite;
        }
    }

    private float alpha
    {
        get
        {
            // With no sprite found, reads give 1 and writes do nothing, so the tween has no
            // visible effect.
            return (this.Sprite == null) ? 1f : this.Sprite.color.a;
        }
        set
        {
            if (this.Sprite != null)
            {
                // Only the alpha changes; the red, green and blue channels are copied from the
                // current color.
                this.Sprite.color = new UnityEngine.Color(this.Sprite.color.r, this.Sprite.color.g, this.Sprite.color.b, value);
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        this.alpha = UnityEngine.Mathf.Lerp(this.from, this.to, factor);
    }

    public static tk2dTweenAlpha Begin(UnityEngine.GameObject go, float duration, float alpha)
    {
        tk2dTweenAlpha tween = UITweener.Begin<tk2dTweenAlpha>(go, duration);
        tween.from = tween.alpha;
        tween.to = alpha;
        return tween;
    }
}
