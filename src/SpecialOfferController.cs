using PFExtensions;

/// <summary>
/// controller for NextSpecialOffer
/// controller keep NextSpecialOffer info and calculate time left etc
/// </summary>
public class SpecialOfferController
{
    public SpecialOfferInfo Info { get; private set; }
    /// <summary>
    /// Return passed time
    /// </summary>
    public int ProgressTime
    {
        get
        {
            // Elapsed time in PFExtension.GetTimestamp units since the last WriteToUserData.
            int progressTime = PFExtension.GetTimestamp() - UserData.instance.lastSpecialOfferTimestamp;

            return progressTime;
        }
    }
    
    public SpecialOfferController(SpecialOfferInfo info)
    {
        Info = info;
    }

    /// <summary>
    /// return flag for offer status
    /// true if passed time > duration
    /// </summary>
    public bool HasStateEnded()
    {
        // Zero counts as ended, so a state with Duration 0 ends on the first tick.
        bool passed = CalculateTimeLeft() <= 0;

        return passed;
    }

    /// <summary>
    /// Calculate time left
    /// </summary>
    public int CalculateTimeLeft()
    {
        // Example: Duration 3600, stored timestamp 1000, now 4000 gives 3600 - 3000 = 600. The
        // value goes negative once overdue.
        int timeLeft = Info.Duration - ProgressTime;

        return timeLeft;
    }

    public void WriteToUserData()
    {
        // Writing the timestamp restarts the countdown for the new state.
        UserData.instance.lastSpecialOfferTimestamp = PFExtension.GetTimestamp();
        UserData.instance.lastSpecialOfferState = Info.State;
    }
}
