using UnityEngine;

/// <summary>
/// The ivy's view on a cell (the "Ivy" prefab): the animators that move its parts in, and the one
/// that grows its rope. Shown without its opening animation, the parts are set to their end and
/// the rope is hidden.
/// </summary>
public class IvyView : MonoBehaviour
{
    [SerializeField]
    public TweenPosition[] ivyMechanicsPositionAnimators;

    [SerializeField]
    public TweenScale ivyMechanicsRopeScaleAnimator;
}
