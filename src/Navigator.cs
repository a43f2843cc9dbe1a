using UnityEngine;

/// <summary>
/// The map's navigator panel, opened and closed by its HUD button.
/// </summary>
public class Navigator : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    /// <summary>
    /// Opens the panel when it is closed and closes it when it is open.
    /// </summary>
    public void ToggleState()
    {
        panel.SetActive(!panel.activeSelf);
    }
}
