/// <summary>
/// A panel of the friends part of a window (the champions top or the sign-in offer) that the window
/// shows, hides and animates.
/// </summary>
public interface IAnimatedSocialPanel
{
    void Animate();

    void TurnGameObjectOn();

    void TurnGameObjectOff();
}
