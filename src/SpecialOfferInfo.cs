using UnityEngine;

/// <summary>
/// contain info for SpecialOfferController
/// </summary>
public class SpecialOfferInfo
{
	public SpecialOfferState State { get; private set; }

	/// <summary>
	/// Property get 0 if no state was set
	/// </summary>
	public int Duration { get; private set; }

	public SpecialOfferInfo(SpecialOfferState state, int duration)
	{
		this.State = state;
		this.Duration = duration;
		Debug.Log("offer: " + ToString());
	}

	/// <summary>
	/// Create SpecialOfferInfon depending on state
	/// </summary>
	public static SpecialOfferInfo Create(SpecialOfferState state)
	{
		// Only the two hide states have their own durations; show and any other state use
		// deltaShowSpecialOffer. Controls.instance must exist.
		switch (state)
		{
			case SpecialOfferState.hideAfterAccept:
				return new SpecialOfferInfo(state, Controls.instance.deltaHideSpecialOffer);

			case SpecialOfferState.hideAfterCancel:
				return new SpecialOfferInfo(state, Controls.instance.deltaHideAfterCancelSpecialOffer);
			default:
				return new SpecialOfferInfo(state, Controls.instance.deltaShowSpecialOffer);
		}
	}

	public override string ToString()
	{
		string resultString = string.Format("state = {0}, duration = {1}", State, Duration);
		return resultString;
	}
}
