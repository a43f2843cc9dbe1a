using UnityEngine;

public static class NguiHelper
{
    /// <summary>
    /// Enables or disables the button together with its collider, so a disabled button also stops
    /// taking touches.
    /// </summary>
    public static void setButtonEnabled(UIButton button, bool isEnabled)
    {
        if (button == null)
        {
            return;
        }
        button.isEnabled = isEnabled;
    }
}
