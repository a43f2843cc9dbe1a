/*
 * Fills the UILabel on this GameObject with localized text and, for four language codes, switches
 * it to a shared fallback font at a smaller size. Start joins the texts of all textIds in order
 * through LocaleManager, picks the default text when the result is undefined, and then calls
 * FontChange.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class LabelTranslator : MonoBehaviour
{
    [SerializeField] protected string defaultText;
    [SerializeField] protected List<string> textIds;

    /// <summary>
    /// Keeps the 15-point size cut and the spacing reset to once per label, even if FontChange runs
    /// again.
    /// </summary>
    private bool isSmall;
    /// <summary>
    /// Static, so once loaded the font is reused by every LabelTranslator.
    /// </summary>
    static Font _cachedFont;

    protected void Start()
    {
        // With no ids the label text is left as it is, though the font can still change.
        if (textIds.Count > 0)
        {
            UILabel label = this.GetLabel();

            string text = string.Empty;

            foreach (string textId in textIds)
            {
                string t = LocaleManager.instance.GetItem(textId);
                text += t;
            }
            // LocaleManager.GetItem gives "Undefined" when no text is found, which this
            // case-insensitive compare matches; the default is used only when it is not empty.
            if (string.Compare(text, "undefined", true) == 0 && !string.IsNullOrEmpty(defaultText)) 
            {
                label.text = defaultText;
            }
            else
            {
                label.text = text;
            }

        }

        this.FontChange();
    }

    public void FontChange()
    {
        string language = Main.GetApplicationSystemLanguage();
        UILabel label = this.gameObject.GetComponent<UILabel>();

        switch (language)
        {
            case "jp":
            case "zh_s":
            case "zh_tr":
            case "ko":
                {
                    if (_cachedFont == null)
                    {
                        Debug.Log("Load font from resources");
                        _cachedFont = Resources.Load("Fonts/arialuni") as Font;
                    }
                    label.trueTypeFont = _cachedFont;
                    if (!isSmall)
                    {
                        label.spacingY = 0;
                        label.fontSize -= 15;
                        isSmall = true;
                    }
                    break;
                }
            default:
                break;
        }
    }

    protected UILabel GetLabel()
    {
        UILabel label = this.GetComponent<UILabel>();
        if (label == null)
        {
            throw new System.NullReferenceException("Game object does not have an UILable component");
        }
        return label;
    }

    /// <summary>
    /// A null or empty id counts as contained.
    /// </summary>
    public bool IsContainId(string textId)
    {
        if (string.IsNullOrEmpty(textId))
        {
            return true;
        }

        return textIds.Contains(textId);
    }
}
