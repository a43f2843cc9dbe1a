using System;
using UnityEngine;

namespace TALTETRA
{
	/**************************************************************************
	 * /MOBILE_LOG
	 * 
	 * метод
	 *  advertising - Сообщить о переходе по рекламе интеграции
	 *  Формат запроса:
	 *  	method=mobile_log
	 *  	&action=advertising
	 *  	&uid=mob_12345
	 *  	&integration_id=3
	 **************************************************************************/
	
	public class RequestLog : Request
	{
		protected static string method = "mobile_log";
		
		public RequestLog() {}
		
		/// <summary>
		/// Reports that the player followed the advertising of an integration.
		/// </summary>
		public static void Advertising(int integrationId, Action<ResponseStatus, string> callback)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetAdvertisingQuery(UserData.instance.uid, integrationId);
			Main.instance.server.SendRequest(q, callback);
		}
		
		protected static Query GetAdvertisingQuery(string uid, int integrationId)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", "advertising");
			q.Add("uid", uid);
			q.Add("integration_id", integrationId.ToString());
			
			Request.AddRequiredFieids(ref q);
			
			return q;
		}
	}
}
