/*
 * Shared base for friend list items. It fills the avatar, name and ID from loaded data and keeps a
 * tick state that subclasses mirror into the window controller's ID collections. A tick changes
 * through the item's own check button or through the check-all event from the buttons controller.
 * Unticking any item clears the check-all tick.
 */
using UnityEngine;


public abstract class TabFriendsItemBaseController : MonoBehaviour
{
    [SerializeField] private UITexture avatarIcon;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] protected GameObject checkFieldBtn;
    [SerializeField] protected UISprite tickSprite;
    /// <summary>
    /// Social ID of the friend now shown; subclasses use it as the key in the shared ID
    /// collections.
    /// </summary>
    [SerializeField] protected string fbID;
    [SerializeField] protected bool InGame;
    [SerializeField] protected InfiniteItemBehavior itemBehavior;
    protected TabFriendsWindowController windowController;
    private bool isCheck;

    protected abstract void Load(object data);

    protected bool IsCheck { get { return isCheck; } set { isCheck = value; } }

    private void Awake()
    {
        avatarIcon.gameObject.SetActive(false);
        // Items start checked, in line with the buttons controller's isAllCheck starting true.
        IsCheck = true;
      
        windowController = FindObjectOfType<TabFriendsWindowController>();
        // Load runs each time the infinite list assigns data to this pooled item.
        GetComponent<InfiniteItemBehavior>().loadProcess += Load;
        
        //підписка на кліки кнопок контроллера
        windowController.ButtonsController.onCheckAllStateChange += SetCheckState;
    }

    protected void Start()
    {
        UIEventListener.Get(checkFieldBtn).onClick += OnCheckFieldClick;
    }

    protected void SetAvatar(string avatarUrl)
    {
        // The avatar stays hidden while its url changes and is shown again afterwards.
        avatarIcon.gameObject.SetActive(false);
        avatarIcon.gameObject.GetComponent<DownloadTexTop>().url = avatarUrl;
        avatarIcon.gameObject.SetActive(true);
    }

    protected void SetName(string name)
    {
        nameLabel.text = name;
        var labTransl = nameLabel.gameObject.GetComponent<LabelTranslator>();
        if (labTransl != null)
        {
            labTransl.FontChange();
        }
        nameLabel.CheckFriendsNameHasNotSupportedSymbols();
    }

    protected void SetSocialID(string uid)
    {
        fbID = uid;
    }

    private void OnCheckFieldClick(GameObject btn)
    {
        // Flips the tick and goes through the virtual handlers, so subclasses update their shared
        // collections.
        IsCheck = !IsCheck;
        if (IsCheck)
            TurnOnTick();
        else
            TurnOffTick();
    }

    /// <summary>
    /// Handler for the check-all event; it ticks or unticks this item to match the state it is
    /// given.
    /// </summary>
    private void SetCheckState(bool state)
    {
        if (state)
            TurnOnTick();
        else
            TurnOffTick();
    }

    protected virtual void TurnOnTick()
    {
        tickSprite.enabled = true;
        IsCheck = true;
    }
    protected virtual void TurnOffTick()
    {
        tickSprite.enabled = false;
        IsCheck = false;
        //скидаємо стан "обрати всіх" якщо хоча б один друг знімається з обраних
        windowController.ButtonsController.ResetCheckState();
    }
}
