/*
 * Builds and sends the mobile_bank "get" request to the social server for an outer user id.
 * Default switches the server type, builds the query and wraps the caller's callback so that a
 * null callback is skipped. Its platformId and socialId arguments do not reach the query.
 */
using UnityEngine;
using System;
using Facebook.Unity;

namespace TALTETRA
{
	/**************************************************************************
	 * /MOBILE_BANK
	 * 
	 * метод
	 *  get
	 *  Формат запроса:
	 *  	methods=mobile_bank
	 *  	&action=get
	 *              &platform=and
	 *              &mobile=1
	 *              &user_id=mob_12345
	 **************************************************************************/
	
	public class RequestMobileBank : Request
	{
		protected static string method = "mobile_bank";
		
		public RequestMobileBank() {}
		
		public static void Default(string platformId, string socialId, Action<ResponseStatus, string> callback, string outerId)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetDefaultQuery(outerId);
			Action<ResponseStatus, string> syncCallback = (ResponseStatus responseStatus, string result) =>
			{
				if (callback != null) callback(responseStatus, result);
			};
			
			Main.instance.server.SendRequest(q, syncCallback);
		}
		
		protected static Query GetDefaultQuery(string outerId)
		{
			Query q = new Query();
			// The platform field is the fixed string "and" regardless of device.
			string platform = "and";
			q.Add("method", method);
			q.Add("platform", platform);
			q.Add("action", "get");
			
			// outerId is the only user-specific value in the query.
			q.Add("user_id", outerId);
			q.Add("mobile", "1");
			
			return q;
		}
	}
}
