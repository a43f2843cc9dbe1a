/*
 * Top panel for a scene: back, settings, lives and bank buttons, plus money and lives labels kept
 * current by subscribing to UserData change events in Awake and filling both labels at once. The
 * lives area has two layouts, chosen by whether lives are full. OnDestroy removes every
 * subscription Awake made.
 */
using UnityEngine;

public class ScenePanelController : MonoBehaviour
{
    [SerializeField]
    private GameObject backButton;

    [SerializeField]
    private GameObject settingsButton;

    [SerializeField]
    private GameObject livesButton;

    [SerializeField]
    private GameObject bankButton;

    [SerializeField]
    private UILabel moneyCountLabel;

    [SerializeField]
    private UILabel lifesCountLabel;

    public ScenePanelController()
    {
    }

    private void Awake()
    {
        UIEventListener.Get(backButton).onClick += OnBackClick;
        UIEventListener.Get(bankButton).onClick += OnBankClick;
        UIEventListener.Get(livesButton).onClick += OnLivesClick;
        UIEventListener.Get(settingsButton).onClick += OnSettingsClick;
        UserData.instance.money.onMoneyChange += OnMoneyChange;
        OnMoneyChange();
        UserData.instance.life.onLifesChange += OnLifesChange;
        OnLifesChange();
    }

    private void UpdateLifeTime()
    {
        // While lives are not full this reschedules itself every second and shows the lives button
        // with a narrower label at x 100; once full it hides the button and widens the label to
        // 110 at x 117, ending the repeat.
        if (!UserData.instance.life.isFull)
        {
            this.Invoke(1f, UpdateLifeTime);
            this.livesButton.SetActive(true);
            this.lifesCountLabel.width = 70;
            this.lifesCountLabel.transform.localPosition = new Vector3(100f, 33f, 0f);
            return;
        }
        this.livesButton.SetActive(false);
        this.lifesCountLabel.width = 110;
        this.lifesCountLabel.transform.localPosition = new Vector3(117f, 33f, 0f);
    }

    private void OnLifesChange()
    {
        // Count, then the slash and maximum inside NGUI colour markup closed by [-]; e.g. 3 of 5
        // shows 3 followed by a coloured /5.
        this.lifesCountLabel.text = UserData.instance.life.count.ToString() + "[FEDE59]/" + UserData.instance.life.maxCount + "[-]";
        this.UpdateLifeTime();
    }

    private void OnMoneyChange()
    {
        this.moneyCountLabel.text = UserData.instance.money.GetCount(CurrencyLibrary.instance.GetItem(2)).ToString();
    }

    private void OnBackClick(GameObject btn)
    {
        // Needs a ScrollableUI on this same GameObject, whose exit animation handles leaving.
        gameObject.GetComponent<ScrollableUI>().AnimateForExit();
    }

    private void OnBankClick(GameObject btn)
    {
        // Without a network, an error window is shown instead of the bank.
        if (Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.ShowBank();
            return;
        }
        WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
    }

    private void OnLivesClick(GameObject btn)
    {
        WindowsManager.instance.ShowNoLives();
    }

    private void OnSettingsClick(GameObject btn)
    {
        WindowsManager.instance.ShowSettings();
    }

    private void OnDestroy()
    {
        UIEventListener.Get(backButton).onClick -= OnBackClick;
        UIEventListener.Get(bankButton).onClick -= OnBankClick;
        UIEventListener.Get(livesButton).onClick -= OnLivesClick;
        UIEventListener.Get(settingsButton).onClick -= OnSettingsClick;
        UserData.instance.money.onMoneyChange -= OnMoneyChange;
        UserData.instance.life.onLifesChange -= OnLifesChange;
    }
}
