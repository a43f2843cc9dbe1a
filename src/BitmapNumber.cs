using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws value with one digit sprite per figure, centred on this object; spacing is added between
/// neighbouring digits (negative draws them closer).
/// </summary>
public class BitmapNumber : MonoBehaviour
{
	[SerializeField]
	private string spritePrefix = "digit_";

	[SerializeField]
	private int digitWidth = 40;

	public int value;

	public int spacing;

	private List<UISprite> digits = new List<UISprite>();

	/// <summary>
	/// Digits of an earlier Render are removed first.
	/// </summary>
	public void Render()
	{
		foreach (UISprite digit in digits)
		{
			Destroy(digit.gameObject);
		}
		digits.Clear();

		string text = value.ToString();
		float step = digitWidth + spacing;
		float start = -step * (text.Length - 1) / 2f;

		for (int i = 0; i < text.Length; i++)
		{
			UISprite digit = NGUITools.AddChild<UISprite>(gameObject);
			digit.spriteName = spritePrefix + text[i];
			digit.transform.localPosition = new Vector3(start + i * step, 0, 0);
			digits.Add(digit);
		}
	}
}
