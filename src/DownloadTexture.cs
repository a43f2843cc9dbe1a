using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the picture at url into the UITexture on this object each time the object is enabled, so
/// callers set url and switch the object off and on to load another picture.
/// </summary>
public class DownloadTexture : MonoBehaviour
{
	public string url;

	private Texture2D texture;

	private void OnEnable()
	{
		if (!string.IsNullOrEmpty(url))
		{
			StartCoroutine(Load(url));
		}
	}

	private IEnumerator Load(string loadUrl)
	{
		WWW www = new WWW(loadUrl);
		yield return www;

		// A picture that comes after url was changed again is dropped.
		if (string.IsNullOrEmpty(www.error) && loadUrl == url)
		{
			if (texture != null)
			{
				Destroy(texture);
			}
			texture = www.texture;
			GetComponent<UITexture>().mainTexture = texture;
		}
		www.Dispose();
	}

	private void OnDestroy()
	{
		if (texture != null)
		{
			Destroy(texture);
		}
	}
}
