/*
 * Sets a boost icon's sprite and count label. A null sprite name keeps the current sprite, and
 * counts below 1 leave the label empty.
 */
using UnityEngine;

public class BoostIconController : MonoBehaviour
{
    #region Fields
    [SerializeField] UISprite _iconSprite;
    [SerializeField] UILabel _label;
    #endregion

    #region Methods
    public void Initialize(int count, string spriteName = null)
    {
        if (spriteName != null)
            _iconSprite.spriteName = spriteName;

        _label.text = string.Empty;
        if (count >= 1)
            _label.text = "+" + count;
    }
    #endregion
}
