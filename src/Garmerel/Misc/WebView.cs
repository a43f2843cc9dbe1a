/*
 * Lazily created singleton that loads one Android Java class and forwards URLs to its static
 * OpenUrl, so Instance must be read before OpenUrl.
 */
using UnityEngine;


namespace Garmerel.Misc
{
	public class WebView
	{
		private static WebView instance;

		private static AndroidJavaClass javaClass;

		private WebView()
		{
			Init();
		}
		
		public static WebView Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new WebView();
				}
				
				return instance;
			}
		}

		private static void Init()
		{
			// javaClass is static, so it is loaded only once.
			if (javaClass != null) { return; }

			javaClass = new AndroidJavaClass("unity.pfplugins.com.webview.WebViewDelegate");
		}

		public void OpenUrl(string url)
		{

			javaClass.CallStatic("OpenUrl", url);
		}
	}
}
