/*
 * Swaps a UILabel's text for a localized fallback when the current text draws almost no width.
 * Afterwards it restores the label's original size and sets ShrinkContent overflow. Two wrappers
 * choose the fallback for a friend's name or for the player's own.
 */
using UnityEngine;
using Garmerel.Native.Crossplatform;

public static class LabelExtentions
{
    private const int MAX_EMPTY_LABEL_Z_SIZE = 8;

    static public void CheckFriendsNameHasNotSupportedSymbols(this UILabel nameLabel)
    {
        CheckTextHasNotSupportedSymbols(nameLabel, LocaleManager.instance.GetItem("label-your-friend"));
    }

    static public void CheckYourNameHasNotSupportedSymbols(this UILabel nameLabel)
    {
        CheckTextHasNotSupportedSymbols(nameLabel, LocaleManager.instance.GetItem("label-you"));
    }

    static public void CheckTextHasNotSupportedSymbols(this UILabel label, string replacementText)
    {
        var startSize = new Vector2(label.width, label.height);
        // With ResizeFreely, drawingDimensions follow the text itself. A z value of 8 or less is
        // treated as empty, so the replacement text is used.
        label.overflowMethod = UILabel.Overflow.ResizeFreely;
        if (label.drawingDimensions.z <= MAX_EMPTY_LABEL_Z_SIZE)
            label.text = replacementText;

        label.overflowMethod = UILabel.Overflow.ShrinkContent;
        label.width  = (int)startSize.x;
        label.height = (int)startSize.y;
    }
}
