/*
 * Lays out three child labels (left, delimiter, right) in a row, finding each by its child name
 * every time. Any change to the text or margin recomputes positions. The delimiter goes at the
 * left label's x plus its printed width plus the margin, then the right label is placed after the
 * delimiter the same way. Awake sets both values to "0" and the margin to 5.
 */
using UnityEngine;

public class DelimitedLabelsController : MonoBehaviour
{
	protected float delimiterMargin;

	public static string labelLeftName = "LabelLeft";
	public static string labelDelimiterName = "LabelDelimiter";
	public static string labelRightName = "LabelRight";

	public void SetLeftValue(string value)
	{
		SetLabelValue(labelLeftName, value);
	}

	public void SetRightValue(string value)
	{
		SetLabelValue(labelRightName, value);
	}

	public void SetDelimiterMargin(float margin)
	{
		delimiterMargin = margin;
		UpdateLabelsPositions();
	}

	public void SetLabelActive(string labelName, bool active)
	{
		GetLabelByName(labelName).gameObject.SetActive(active);
	}

	protected void SetLabelValue(string labelName, string labelValue)
	{
		GetLabelByName(labelName).text = labelValue;

		UpdateLabelsPositions();
	}

	protected UILabel GetLabelByName(string labelName)
	{
		// Transform.Find looks up a direct child by name, so the prefab must keep these three
		// child names or the lookup chain fails.
		return gameObject.transform.Find(labelName).GetComponent<UILabel>();
	}
	
	protected void UpdateLabelsPositions()
	{
		// Order matters here: the right label's position is computed from the delimiter's, so the
		// delimiter must move first.
		UpdateDelimiterLabelPosition();
		UpdateRightLabelPosition();
	}

	protected void UpdateDelimiterLabelPosition()
	{
		float leftLabelPositionX = GetLabelPositionX(labelLeftName);
		float leftLabelWidth = GetLabelWidth(labelLeftName);

		// Example: with the left label at x=10, printing 30 wide, and a margin of 5, the delimiter
		// goes to 45. If the delimiter prints 8 wide, the right label then goes to 58.
		float delimiterLabelPositionX = leftLabelPositionX + leftLabelWidth + delimiterMargin;
		SetLabelPositionX(labelDelimiterName, delimiterLabelPositionX);
	}

	protected void UpdateRightLabelPosition()
	{
		float delimiterLabelPositionX = GetLabelPositionX(labelDelimiterName);
		float delimiterLabelWidth = GetLabelWidth(labelDelimiterName);

		float rightLabelPositionX = delimiterLabelPositionX + delimiterLabelWidth + delimiterMargin;
		SetLabelPositionX(labelRightName, rightLabelPositionX);
	}

	protected float GetLabelPositionX(string labelName)
	{
		UILabel label = GetLabelByName(labelName);
		Vector3 labelPosition = label.transform.localPosition;
		float positionX = labelPosition.x;
		return positionX;
	}

	protected float GetLabelWidth(string labelName)
	{
		UILabel label = GetLabelByName(labelName);
		// UpdateNGUIText loads this label's font settings into NGUIText, so CalculatePrintedSize
		// measures with this label's font.
		label.UpdateNGUIText();
		float labelWidth = NGUIText.CalculatePrintedSize(label.text).x;
		return labelWidth;
	}

	protected void SetLabelPositionX(string labelName, float labelPositionX)
	{
		UILabel label = GetLabelByName(labelName);
		Vector3 labelPosition = label.transform.localPosition;
		labelPosition.x = labelPositionX;
		label.transform.localPosition = labelPosition;
	}

	/// <summary>
	/// During Awake the first two setters lay out with the margin's default of 0;
	/// SetDelimiterMargin then re-lays everything out with 5.
	/// </summary>
	protected void Awake()
	{
		SetLeftValue("0");
		SetRightValue("0");
		SetDelimiterMargin(5f);
	}
}
