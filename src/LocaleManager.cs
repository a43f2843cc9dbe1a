/*
 * Looks up localized strings and fills in placeholder tokens. GetItem reads text by id from
 * LocalizationLibrary, falling back to "Undefined". It then passes the text to ReplaceMacrosItem,
 * which swaps user name, full name and gender tokens plus any token/value pairs from the caller.
 * The count overload also substitutes a number and picks a noun form from a bracketed list by that
 * number's last digit. The single instance is created on first access.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class LocaleManager
{
    private static LocaleManager _instance;

    /// <summary>
    /// Returned by GetItem whenever the lookup is skipped or throws.
    /// </summary>
    private const string UNDEFINE = "Undefined";

    //load file
    protected JToken data = null;

    public static LocaleManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocaleManager();
            }
            return _instance;
        }
    }

    public void Initialize(JToken data)
    {
        this.data = data;
    }

    /// <summary>
    /// After the first "sex}", skips those four characters and one more (the opening bracket),
    /// reads up to the first "]", splits on '|', and replaces every bracketed group with the chosen
    /// form. Example: "{user.sex:sex}[she|he]" with gender "female" becomes "{user.sex:sex}she",
    /// and the caller then removes the token.
    /// </summary>
    private string GetItemByGender(string input, string gender)
    {
        string itemToSearch = input;
        if (itemToSearch.Contains("sex}"))
        {
            int start = itemToSearch.IndexOf("sex}", StringComparison.Ordinal);
            start += 5;
            int end = itemToSearch.IndexOf("]", StringComparison.Ordinal);
            string nouns = itemToSearch.Substring(start, end - start);
            string[] result = nouns.Split('|');
            itemToSearch = Regex.Replace(itemToSearch, @"\[([^]]*)\]", GetSuffixByGender(gender, result));
        }
        return itemToSearch;
    }

    /// <summary>
    /// "male", "2" and any unknown value take the second form, or empty if there is only one;
    /// "female" and "1" take the first.
    /// </summary>
    private string GetSuffixByGender(string gender, string[] options)
    {
        string result = string.Empty;
        if (options == null || options.Length == 0)
        {
            return string.Empty;
        }
        switch (gender)
        {
            case "male":
            case "2":
                {
                    if (options.Length > 1)
                    {
                        result = options[ 1 ];
                    }
                    break;
                }
            case "female":
            case "1":
            {

                result = options[ 0 ];
                break;
                }
            default:
                {
                    if (options.Length > 1)
                    {
                        result = options[ 1 ];
                    }
                    break;
                }
        }
        return result;
    }

    /// <summary>
    /// macrosList holds token/value pairs read two at a time, with the caller's pairs appended
    /// after the user's name, full name and sex; only tokens named in the switch are acted on.
    /// Example: the pair "{level.num}", "5" turns "Level {level.num}" into "Level 5".
    /// </summary>
    public string ReplaceMacrosItem(string input, IList<string> macros = null)
    {
        // A null text comes back as an empty string with a warning.
        if (input == null)
        {
            Debug.LogWarning("Input text is null");
            return string.Empty;
        }
        string itemToSearch = input;

        List<string> macrosList = new List<string>()
        {
            Macros.USER_NAME,
            UserData.instance.firstName,
            Macros.USER_FULLNAME,
            UserData.instance.fullName,
            Macros.USER_SEX_SEX,
            UserData.instance.sex
        };

        if (macros != null)
        {
            macrosList.AddRange(macros.ToList());
        }
        for (int i = 0; i < macrosList.Count; i += 2)
        {
            if (itemToSearch.Contains(macrosList[i]))
            {
                switch(macrosList[i])
                {
                    case Macros.USER_SEX_SEX:
                    case Macros.FRIEND_SEX_SEX:
                        {
                            itemToSearch = GetItemByGender(itemToSearch, macrosList[i + 1]).Replace(macrosList[i], string.Empty);
                            break;
                        }
                    case Macros.USER_FULLNAME:
                    case Macros.USER_NAME:
                    case Macros.USER_LEVEL_NUM:
                    case Macros.USER_LEVEL:
                    case Macros.USER_SCORE:
                    case Macros.FRIEND_FULLNAME:
                    case Macros.FRIEND_LEVEL:
                    case Macros.FRIEND_NAME:
                    case Macros.FRIEND_LEVEL_NUM:
                    case Macros.FRIEND_SCORE:

                    case Macros.LEVEL_TITLE:
                    case Macros.LEVEL_NUM:
                    case Macros.ZONE_TITLE:
                        {
                            itemToSearch = itemToSearch.Replace(macrosList[i], macrosList[i + 1]); 
                            break;
                        }

                }
            }
        }
        return itemToSearch;
    }

    public string GetItem(string itemId, string[] macros = null)
    {
        string itemVal = UNDEFINE;
        try
        {
            // Without a library or dictionary the text stays "Undefined", and macros are still
            // applied to it.
            if(LocalizationLibrary.instance != null && LocalizationLibrary.instance.dict != null)
            {
                itemVal = LocalizationLibrary.instance.dict.GetValue(itemId);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Caught exception. Can't find text by id: " + itemId + "\n" + ex);
        }

        // If the lookup gave null, this turns it into an empty string.
        itemVal = ReplaceMacrosItem(itemVal, macros);

        return itemVal;
    }

    /// <summary>
    /// Example with pattern "N" and count 22: "You got {N}[coin|coins|coins]" becomes "You got
    /// {22}[coin|coins|coins]". The list starts two characters after the first "}" and ends at the
    /// first "]". 22 ends in 2, so "coins" is chosen, and removing braces and colons gives "You got
    /// 22coins".
    /// </summary>
    public string GetItem(string itemId, string pattern, int replacementCount)
    {

        var itemToSearch = GetItem(itemId);
        itemToSearch = Regex.Replace(itemToSearch, pattern, replacementCount.ToString());
        int start = 0;
        if (itemToSearch.Contains("}"))
        {
            try
            {
                start = itemToSearch.IndexOf("}") + 2;
            }
            catch (Exception ex)
            {
                Debug.LogError("Item exception " + ex);
            }
            int end = itemToSearch.IndexOf("]");
            var nouns = itemToSearch.Substring(start, end - start);
            string[] result = nouns.Split('|');
            itemToSearch = Regex.Replace(itemToSearch, @"\[([^]]*)\]", GetNouns(replacementCount, result));
            // Every "{", ":" and "}" left in the text is removed, not just those of the count
            // token.
            itemToSearch = itemToSearch.Replace("{", string.Empty);
            itemToSearch = itemToSearch.Replace(":", string.Empty);
            itemToSearch = itemToSearch.Replace("}", string.Empty);
        }

        return itemToSearch;
    }

    /// <summary>
    /// Chooses by last digit: 1 gives the first form, 2–4 the second, and 0 or 5–9 the third, or
    /// empty when fewer than three forms exist. So 11 takes the first form, and a negative count
    /// matches no case and gives empty.
    /// </summary>
    private string GetNouns(int count, string[] nouns)
    {
        int length = nouns.Length;
        int res = count % 10;
        string itemToSearch = string.Empty;

        switch (res)
        {
            case 1:
                itemToSearch = nouns[ 0 ];
                break;
            case 2:
            case 3:
            case 4:
                itemToSearch = nouns[ 1 ];
                break;
            case 0:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
                itemToSearch = length > 2 ? nouns[ 2 ] : string.Empty;
                break;
        }
        return itemToSearch;
    }

    /// <summary>
    /// Upper-cases only the first character with the current culture; null or empty input gives an
    /// empty string and a warning.
    /// </summary>
    public static string FirstCharToUpper(string str)
    {
        if (String.IsNullOrEmpty(str))
        {
            Debug.LogWarning("String is null or empty");
            return String.Empty;
        }
        char firstLetterOfString = str.First();
        return firstLetterOfString.ToString().ToUpper() + str.Substring(1);
    }
}
