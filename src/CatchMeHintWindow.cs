/*
 * Shows the catch-me hint title and a countdown of the catch-me time left, and schedules itself
 * again through Invoke with 1f while time remains. When the time runs out, it records the chase
 * end, turns on cooldown, and destroys both this window and the kitten given to Init.
 */
using UnityEngine;

public class CatchMeHintWindow : MonoBehaviour
{
    [SerializeField] private UILabel _hintTitle;
    [SerializeField] private UILabel _timer;

    private KittenAnimator _kitten;

    public void Init(KittenAnimator kitten)
    {
        _kitten = kitten;
        _hintTitle.text = LocaleManager.instance.GetItem("catchMe_hint_title");
        UpdateTimer();
    }

    private void UpdateTimer()
    {
        if (UserData.instance.catchMe.GetTimeLeft() > 0)
        {
            _timer.text = PFExtensions.PFExtension.SecondsToTime(UserData.instance.catchMe.GetTimeLeft(), true, true, true);
            this.Invoke(1f, UpdateTimer);
        }
        else
        {
            UserData.instance.catchMe.ChaseEndTime = PFExtensions.PFExtension.GetTimestamp();
            UserData.instance.catchMe.IsCooldown = true;
            Destroy(gameObject);
            Destroy(_kitten.gameObject);
        }
    }
}
