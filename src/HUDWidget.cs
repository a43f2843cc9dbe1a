using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Debug overlay; its mail part stands in for the server's inbox answer when PresentsUI.testMail is
/// set.
/// </summary>
public class HUDWidget : MonoBehaviour
{
	public static HUDMail mail = new HUDMail();
}

/// <summary>
/// The inbox answer used for testing the presents screen: the server's answer form with no entries.
/// </summary>
public class HUDMail
{
	public JToken ResponseMail()
	{
		return JToken.Parse("{\"response\":{\"data\":[]}}");
	}
}
