/*
 * Writes the level's restriction text, for turns or for time depending on the restriction type,
 * into the description label, with the restriction count in bold green BBCode. The label moves up
 * 10 units for each entry in languagesForReposition that matches the system language.
 */
using System;
using UnityEngine;

public class StartLevelDescriptionController : MonoBehaviour
{
	[SerializeField]
	StartLevelWindowController windowController;
	[SerializeField]
	UILabel descriptionLabel;
	[SerializeField]
	string[] languagesForReposition;

	void Start ()
	{
		string text;
		ConcatTextForDescription(out text);
		AddBBCodeToCount(ref text);
		descriptionLabel.text = text;

		TryRepositionLabel();
	}

	private void ConcatTextForDescription(out string text)
	{		
		text = windowController.levelLib.restriction.isTurnType ? 
			LocaleManager.instance.GetItem("window-start-level-description-turns", "{restriction_count}", windowController.levelLib.restriction.value) : LocaleManager.instance.GetItem("window-start-level-description-time", "{restriction_count}", windowController.levelLib.restriction.value);
	}

	private void AddBBCodeToCount(ref string text)
	{
		// Splitting on the number's text isolates it in the localized string, and only the first
		// two pieces are rejoined. Example: value 25 in "You have 25 moves" gives "You have
		// [00FF00][b]25[/b][-] moves".
		string[] split = text.Split( new string[] { windowController.levelLib.restriction.value.ToString() },
			StringSplitOptions.None);

		string bbcode = "[00FF00][b]" + windowController.levelLib.restriction.value + "[/b][-]";

		text = split[0] + bbcode + split[1];
	}

	private void TryRepositionLabel ()
	{
		Array.ForEach(languagesForReposition, language =>
			{
				// Each matching entry adds 10, so a language listed twice moves the label up 20.
				if(language == Main.GetApplicationSystemLanguage())
				{
					descriptionLabel.transform.localPosition = new Vector2( descriptionLabel.transform.localPosition.x, descriptionLabel.transform.localPosition.y + 10 );
				}
			});
	}
}
