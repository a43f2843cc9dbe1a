/*
 * Controls the map's special-offer button and its countdown label. Awake stores the singleton and
 * deactivates the whole object when no sale targeting exists. Start finds the targeted bank item
 * and shows the button only if in-app purchasing is initialized and the store knows that product;
 * it also subscribes the click handler and draws the timer. While enabled, the object follows
 * SaleManager events to refresh the timer and to show or hide the button. OpenOfferWithoutClick
 * lets other code open the offer window while the button is visible.
 */
using System;
using System.Linq;
using PFExtensions;
using UnityEngine;
using UnityEngine.Purchasing;

public class MapSpecialOffer : MonoBehaviour
{
    public static MapSpecialOffer instance { get; private set; }

    [SerializeField] private GameObject _offerBtn;

    [SerializeField] private UILabel _timer;

    private bool loadSuccess;

    private SuccessLoadDelegate successLoadDelegate;

    private BankLibItem SpecialOffer { get; set; }

    private string[] Identifiers { get; set; } 


    private void Awake()
    {
        instance = this;
        // An inactive object runs neither OnEnable nor Start, so without targeting none of the
        // setup below happens.
        gameObject.SetActive(TargetLibrary.instance.IsAnySaleAvailable());
        Debug.Log("SpecialOffer: any targeting exists: " + TargetLibrary.instance.IsAnySaleAvailable());

        successLoadDelegate = ActivateButton;
    }

    private void Start()
    {
        SetProducts();

        Debug.Log("SpecialOffer: need show: " + SaleManager.Instance.NeedShow());
        UIEventListener.Get(_offerBtn).onClick += OnOfferClick;
        OnOfferUpdate();
    }

    private void SetProducts()
    {
        var targetId = TargetLibrary.instance.FindTargetId();
        // A target id of 0 means no target, so loadSuccess stays false and OpenOfferWithoutClick
        // returns false.
        if (targetId == 0)
            return;

        SpecialOffer = BankLibrary.instance.items.Find(i => i.targetId == targetId);
        Identifiers = BankLibrary.instance.identifiers.ToArray();

        loadSuccess = IAPManager.Instance.IsInitialized();

        if (loadSuccess)
        {

            // WithStoreSpecificID looks the product up by the offer's store identifier; a null
            // result means the store has no such product.
            var product = IAPManager.Instance.storeController.products.WithStoreSpecificID(SpecialOffer.identifier);
            if (product != null)
            {

                // This calls ActivateButton through the delegate assigned in Awake.
                successLoadDelegate();
            }
            else
            {
                Debug.LogWarning("Product not found and that why not showing offer button");
            }
        }
    }


    private delegate void SuccessLoadDelegate();
    private void OnOfferClick(GameObject btn)
    {
        _offerBtn.SetActive(false);
        // The button is hidden while the offer window is open, and the window's callback decides
        // whether it reappears.
        WindowsManager.instance.ShowOffer(isShow => _offerBtn.SetActive(isShow));
    }

    private void OnOfferStateChange()
    {
        _offerBtn.SetActive(SaleManager.Instance.NeedShow());
    }

    private void OnOfferUpdate()
    {
        // Example: 7200 seconds left makes forceTimer true and 1800 makes it false; the flag is
        // passed on to SecondsToTime.
        bool forceTimer = SaleManager.Instance.OfferController.CalculateTimeLeft() >= 3600;

        _timer.text = SaleManager.Instance.OfferController.CalculateTimeLeft().SecondsToTime(forceTimer, true, true);
    }

    private void ActivateButton()
    {
        // This only ever turns the button on: an already active button is left alone, and the
        // final state still depends on NeedShow.
        if (loadSuccess && !_offerBtn.activeSelf)
        {
            _offerBtn.SetActive(SaleManager.Instance.NeedShow());
        }
    }

    public bool OpenOfferWithoutClick(Action callback)
    {
        // Returns true only when the store check succeeded and the button is currently shown. On
        // that path it also removes the input restrictions held by the highlighted-area hider.
        if (loadSuccess && _offerBtn.activeSelf)
        {
            _offerBtn.SetActive(false);
            WindowsManager.instance.ShowOffer((isShow) => _offerBtn.SetActive(isShow),callback);
            HiderWithHighlightedAreaManager.Instance.RemoveInputRestrictions();
            return true;
        }
        else
        {
            Debug.Log("Что-то пошло не так: loadSuccess " + loadSuccess + "!_offerBtn.activeSelf " + !_offerBtn.activeSelf);
        }

        return false;
    }    
    private void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable means SaleManager only calls
        // these handlers while the object is enabled.
        SaleManager.Instance.onOfferTimeUpdate += OnOfferUpdate;
        SaleManager.Instance.onOfferStateChange += OnOfferStateChange;
    }

    private void OnDisable()
    {
        SaleManager.Instance.onOfferTimeUpdate -= OnOfferUpdate;
        SaleManager.Instance.onOfferStateChange -= OnOfferStateChange;
    }
}
