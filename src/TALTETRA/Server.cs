using System;
using System.Collections;
using UnityEngine;

namespace TALTETRA
{
	/// <summary>
	/// Sends queries to the game server over HTTP: the fields go as a form POST to the address of
	/// the current server type, and the answer's text comes back to the callback.
	/// </summary>
	public class Server : IServer
	{
		private const string URL_SOCIAL = "http://api.gamehost.example/mobile.php";
		private const string URL_SOCIAL_TRY = "http://try-api.gamehost.example/mobile.php";
		
		private ServerType serverType = ServerType.SERVER_TYPE_SOCIAL;
		
		public Server() {}
		
		public void SetServerType(ServerType type)
		{
			this.serverType = type;
		}
		
		/// <summary>
		/// The test server is used while PFEvents.MakeTryRequests is set.
		/// </summary>
		private string GetUrl()
		{
			switch (this.serverType)
			{
				case ServerType.SERVER_TYPE_SOCIAL:
				default:
					return PFEvents.MakeTryRequests ? URL_SOCIAL_TRY : URL_SOCIAL;
			}
		}
		
		/// <summary>
		/// The callback may be null. It gets SUCCESS and the answer's text, or ERROR and the error
		/// when the request failed.
		/// </summary>
		public void SendRequest(Query q, Action<Request.ResponseStatus, string> callback)
		{
			WWWForm form = new WWWForm();
			foreach (var field in q.Fields)
			{
				form.AddField(field.Key, field.Value ?? string.Empty);
			}
			
			Main.instance.StartCoroutine(this.Send(this.GetUrl(), form, callback));
		}
		
		private IEnumerator Send(string url, WWWForm form, Action<Request.ResponseStatus, string> callback)
		{
			WWW www = new WWW(url, form);
			yield return www;
			
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("Server request failed: " + www.error);
				if (callback != null)
				{
					callback(Request.ResponseStatus.ERROR, www.error);
				}
			}
			else if (callback != null)
			{
				callback(Request.ResponseStatus.SUCCESS, www.text);
			}
		}
	}
}
