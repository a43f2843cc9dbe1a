/*
 * Gives the first child a press bounce using two TweenScale components created once in Start and
 * then replayed. OnPress resets and enables either the press tween (to 0.9) or the release tween
 * (to 1). The object needs at least one child before Start runs.
 */
using UnityEngine;

public class ButtonScaleAnimation : MonoBehaviour
{
    TweenScale tweenPress;
    TweenScale tweenUnpress;
    
    void Start()
    {
        tweenPress = Create(new Vector3(0.9f, 0.9f, 1f));
        tweenUnpress = Create(Vector3.one);
        // Both tweens start disabled, so neither plays before the first press.
        tweenPress.enabled = false;
        tweenUnpress.enabled = false;
    }

    private TweenScale Create(Vector3 finalScale)
    {
        var tween = transform.GetChild(0).gameObject.AddComponent<TweenScale>();
        
        tween.animationCurve.AddKey(new Keyframe(0f, 0f));
        tween.animationCurve.AddKey(new Keyframe(0.333f, 1.2f));
        tween.animationCurve.AddKey(new Keyframe(0.666f, 0.8f));
        tween.animationCurve.AddKey(new Keyframe(1f, 1f));
        
        // From is the child's own scale, which the tween drives.
        tween.from = tween.transform.localScale;
        tween.to = finalScale;
        
        tween.duration = 0.15f;

        return tween;
    }
    
    void OnPress(bool IsPressed)
    {
        if (IsPressed)
        {
            // Each tween's from was captured in Create, so a replay starts from the child's scale
            // at Start time, whatever its current scale is.
            tweenPress.ResetToBeginning();
            tweenPress.enabled = true;
        }
        else
        {
            tweenUnpress.ResetToBeginning();
            tweenUnpress.enabled = true;
        }
    }
}
