using UnityEngine;
using System;
using Facebook.Unity;

namespace TALTETRA
{
	/******************************************************************************
	 * /FRIENDS
	 * 
	 * метод
	 *  get - Получить данные пользователя
	 *  Формат запроса:
	 *  	action=get
	 *  	&pid=992222222
	 * 
	 * метод
	 *  top - Получить статистику друзей по уровню
	 *  Формат запроса:
	 *  	action=top
	 *  	&pid=992222222
	 *  	&level=10
	 *  
	 * метод
	 *  outrun - Получить рекокомендации по достижениям друзей выше чем игрок на уровне level, при этом result пользователя находится между рекомендациями.
	 *  На всех уровнях до level результат игрока выше.
	 *  Формат запроса:
	 *  	action=outrun
	 *  	&pid=992222222
	 *  	&level=10
	 *  	&result=20
	 * 
	 ******************************************************************************/
	
	public class RequestFriends : Request
	{
		/// <summary>
		/// Every friends query sends this as "method"; the action field picks the operation.
		/// </summary>
		protected static string method = "mobile_contacts";
		
		public RequestFriends() {}
		
		/// <summary>
		/// Fetches the current player's own record from the social server.
		/// </summary>
		public static void Get(Action<ResponseStatus, string> callback)
		{
			// The server type is switched before every send, so each request picks its target
			// itself rather than relying on the last caller.
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetGetQuery(GetSocialID());
			Main.instance.server.SendRequest(q, callback);
		}
		
		/// <summary>
		/// Level arrives as a string and is passed unchanged, unlike GetOutrun, which formats an
		/// int.
		/// </summary>
		public static void GetTop(string level, Action<ResponseStatus, string> callback)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetTopQuery(GetSocialID(), level);
			Main.instance.server.SendRequest(q, callback);
		}
		
		public static void GetOutrun(int level, int score, Action<ResponseStatus, string> callback)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetOutrunQuery(GetSocialID(), level, score);
			Main.instance.server.SendRequest(q, callback);
		}
		
		protected static Query GetGetQuery(string pid)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", "get");
			q.Add("pid", pid);
			
			Request.AddRequiredFieids(ref q);
			
			return q;
		}
		
		protected static Query GetTopQuery(string uid, string level)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", "top");
			q.Add("pid", uid);
			q.Add("level", level);
			q.Add("pids",FriendsManager.pids);
			
			Request.AddRequiredFieids(ref q);
			
			return q;
		}
		
		/// <summary>
		/// The action sent is "previous_score" and the score goes as "point", whatever the header's
		/// outrun names say.
		/// </summary>
		protected static Query GetOutrunQuery(string uid, int level, int score)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", "previous_score");
			q.Add("pid", uid);
			q.Add("level", level.ToString());
			q.Add("point", score.ToString());
			// The friend id list is read from FriendsManager at build time, so a query built
			// before friends load carries whatever the list held then.
			q.Add("pids",FriendsManager.pids);
			
			Request.AddRequiredFieids(ref q);
			
			return q;
		}
		
		/// <summary>
		/// A socialID of "0" means no stored social account, so the Facebook user id is used
		/// instead.
		/// </summary>
		protected static string GetSocialID()
		{
			return UserData.instance.socialID != "0" ? UserData.instance.socialID : PlatformFB.Instance.GetUserId();
		}
	}
}
