using UnityEngine;

/// <summary>
/// The build's constants and the events the game reports; added on Main.
/// </summary>
public class PFEvents : MonoBehaviour
{
    /// <summary>
    /// The integration shown only to adult players in Russia.
    /// </summary>
    public const string GALVEZA_INTEGRATION = "galveza";
}
