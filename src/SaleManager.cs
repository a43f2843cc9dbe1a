using System.Collections;
using UnityEngine;

/// <summary>
/// Manager fro special offers and sales
/// </summary>
public class SaleManager
{
	public const int UPDATE_INTERVAL = 1;

    private static SaleManager _instance;
    
    public SaleManager() { }
    /// <summary>
    /// Created and started on first access. If Main.instance is missing then, Start returns early
    /// and can be called again later.
    /// </summary>
    public static SaleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SaleManager();
                _instance.Start();
            }
            return _instance;
        }
    }

    public SpecialOfferController OfferController { get; private set; }
    
    /// <summary>
    /// events for update or destroy specialOfferModule
    /// </summary>
    public event EventTemplates.VoidDelegate onOfferStateChange;
    public event EventTemplates.VoidDelegate onOfferTimeUpdate;

    /// <summary>
    /// Create controller and start offer progress update
    /// </summary>
    public void Start()
    {
        if (!CanStart()) return;

        // Must run before the coroutine starts, because every tick dereferences OfferController.
        SetupLastOffer();
		Main.instance.StartCoroutine(UpdateOfferProgress());
    }

    private bool CanStart()
    {
        // A non-null OfferController means Start already ran; this prevents a second update loop.
        if (OfferController != null) return false;

        if (Main.instance == null)
        {
            Debug.LogError("Main object doesn't exist!");
            return false;
        }

        return true;
    }

    private void SetupLastOffer()
    {
        SpecialOfferState state = UserData.instance.lastSpecialOfferState;
        // restore keeps the saved timestamp, so time that passed while the game was closed still
        // counts.
        ChangeOfferState(state, true);
    }

	/// <summary>
	/// Checks the offer time progress.
	/// </summary>
	private IEnumerator UpdateOfferProgress()
	{
		while (true)
		{
			// Ticks every UPDATE_INTERVAL seconds (1).
			yield return new WaitForSeconds(UPDATE_INTERVAL);
			if (OfferController.HasStateEnded())
			{
				OnOfferStateTimeLeft();
			}
			//Invoke calls only if delegate isn't null
			if (onOfferTimeUpdate != null)
			{
				onOfferTimeUpdate();
			}
		}
	}
    
    public void ChangeOfferState(SpecialOfferState state, bool restore=false)
    {
        SpecialOfferInfo info = SpecialOfferInfo.Create(state);
        OfferController = new SpecialOfferController(info);

        if (!restore) {
            OfferController.WriteToUserData();
        }

        //Invoke calls only if delegate isn't null
        if (onOfferStateChange != null)
        {
            onOfferStateChange();
        }
    }

    private void OnOfferStateTimeLeft()
    {
        // Cycle: hideAfterAccept goes to hideAfterCancel, and every other state goes to show. Each
        // change writes a fresh timestamp, which restarts the countdown.
        if (OfferController.Info.State == SpecialOfferState.hideAfterAccept)
        {
            ChangeOfferState(SpecialOfferState.hideAfterCancel);             
        } else {
            ChangeOfferState(SpecialOfferState.show);
        }
    }

    /// <summary>
    /// return flag for show the offer button
    /// button will show if state == show
    /// </summary>
    public bool NeedShow()
    {
        bool needShow = OfferController.Info.State == SpecialOfferState.show;
        
        // Disable offer for vk android
        if (Main.instance.pfevents.BuildName() == PFEvents.VK_AND)
        {
            return false;
        }

        return needShow;
    }
}
