/*
 * Asks the social server whether the current user has already left feedback: Check switches the
 * shared server to the social type, builds a mobile_feedback check query for the user's uid and
 * sends it, and the caller's callback receives the response.
 */
using System;
using TALTETRA;
using UnityEngine;

/**************************************************************************
 * /MOBILE_FEEDBACK
 * 
 * метод
 *  check - Узнать, оставлял ли пользователь отзыв
 *  Формат запроса:
 *  	method=mobile_feedback
 *  	&action=check
 *  	&uid=mob_12345
 *  Ответ: data.used = yes/no
 **************************************************************************/

public class RequestFeedback : TALTETRA.Request
{
	protected static string method = "mobile_feedback";
	
	public RequestFeedback() {}
	
	public static void Check(Action<ResponseStatus, string> callback)
	{
		// The server type is set on the shared server object before sending, so this request goes
		// to the social server.
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		
		Query q = GetCheckQuery(UserData.instance.uid);
		Main.instance.server.SendRequest(q, callback);
	}
	
	protected static Query GetCheckQuery(string uid)
	{
		Query q = new Query();
		q.Add("method", method);
		q.Add("action", "check");
		q.Add("uid", uid);
		
		// Passed by ref, so the common fields are added to this same query after the check
		// parameters.
		Request.AddRequiredFieids(ref q);
		
		return q;
	}
}
