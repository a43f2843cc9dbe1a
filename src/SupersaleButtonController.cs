/*
 * Shows a button labelled with the SuperSale reward amount. A click opens the SuperSale offer
 * window, and when that window calls TryHideButton, the button hides itself if the offer is no
 * longer available.
 */
using UnityEngine;

public class SupersaleButtonController : MonoBehaviour
{
    [SerializeField] private GameObject _button = null;
    [SerializeField] private UILabel _countLabel = null;

    void Start()
    {
        _countLabel.text = SupersaleManager.Instance.RewardValue.ToString();
        
        if (_button != null)
        {
            UIEventListener.Get(_button).onClick += OnButtonClick;
        }
    }

    private void OnButtonClick(GameObject btn)
    {
        WindowsManager.instance.ShowSupersaleOffer(TryHideButton);
    }

    /// <summary>
    /// Try to hide button
    /// </summary>
    private void TryHideButton()
    {
        SupersaleManager.Instance.CheckSupersaleAvailability((bool isAvailable) =>
        {
            // Unity's equality makes this true once the component is destroyed, so the callback
            // skips the destroyed object.
            if (this == null) return;

            if (!isAvailable)
            {
                gameObject.SetActive(false);
            }
        });
    }
}
