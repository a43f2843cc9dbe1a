/*
 * Builds and sends mobile_virality requests to the social server: asking and giving lives, getting
 * offers, accepting or cancelling them by id list, and setting or reading friend filters. Each
 * public method switches the server to the social type. It then builds a Query through its
 * protected builder, which sets the method and action and appends Request.AddRequiredFieids, and
 * sends it with the caller's callback. The user id always comes from UserData's socialID.
 * GetFilter alone delays its request until the Facebook SDK is initialized.
 */
using UnityEngine;
using System;
using Facebook.Unity;

namespace TALTETRA
{
	/**************************************************************************
	 * /virality
	 * Общая структура методов
	 *  uid - опциональный параметр, если не указан, используется текущий uid
	 *  virality_id - опциональный параметр, если не указан, сработают все вирусные акции
	 * 
	 * метод
	 *  get - Получить предложения
	 *  Формат запроса:
	 *      methods=mobile_virality
	 *      &action=get
	 ********************************************************
	 * 
	 * метод
	 *  accept - Принять предложения
	 *  Формат запроса:
     *      methods=mobile_virality
     *      &action=accept
     *      &ids=1,2
	 ********************************************************
	 * 
	 * метод
	 *  cancel - Отменить предложения
	 *  Формат запроса:
     *      methods=mobile_virality
     *      &action=cancel
     *      &ids=1,2
	 *******************************************************/

	public struct FilterType
	{
		/// <summary>
		/// These values are passed as the type argument of SetFilter and GetFilter.
		/// </summary>
		public static string INVITE 	= "invite";		// Фильтр для приглашения друзей
		public static string RETANTION 	= "retantion";	// Фильтр для возвращения старых пользователей
	}

	public class RequestVirality : Request
	{
		private const string ACTION_GET = "get";
		private const string ACTION_ACCEPT = "accept";
		private const string ACTION_CANCEL = "cancel";
		private const string ACTION_ASK_LIFE = "ask_life";
		private const string ACTION_GIVE_LIFE = "give_life";
		private const string ACTION_SET_FILTER = "set_filter";
		private const string ACTION_GET_FILTER = "get_filter";
		
		protected static string method = "mobile_virality";
		
		public RequestVirality() {}

		public static void AskLife(string pids, Action<ResponseStatus, string> callback)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetAskLifeQuery(GetID(), pids);
			Main.instance.server.SendRequest(q, callback);
		}
		
		protected static Query GetAskLifeQuery(string userID, string pids)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", ACTION_ASK_LIFE);
			// Ask and give use different fixed virality ids; each is sent as given.
			q.Add("virality_id", "1");
			q.Add("uid", userID);
			q.Add("pids", pids);
			
			Request.AddRequiredFieids(ref q);
			
			return q;
		}

		/// <summary>
		/// callback is optional; the presents row calls this with a friend's id and no callback.
		/// </summary>
		public static void GiveLife(string pids, Action<ResponseStatus, string> callback = null)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetGiveLifeQuery(GetID(), pids);
			Main.instance.server.SendRequest(q, callback);
		}
		
		protected static Query GetGiveLifeQuery(string userId, string pids)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", ACTION_GIVE_LIFE);
			q.Add("virality_id", "20");
			q.Add("uid", userId);
			q.Add("pids", pids);
			
			Request.AddRequiredFieids(ref q);
			
			return q;
		}

		public static void Get(Action<ResponseStatus, string> callback)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetQuery(GetID());
			Main.instance.server.SendRequest(q, callback);
		}
		
		protected static Query GetQuery(string uid)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", ACTION_GET);
			q.Add("uid", uid);
			
			Request.AddRequiredFieids(ref q);
			
			return q;
		}
		
		/// <summary>
		/// Returns socialID as stored, with no fallback to the Facebook user id as
		/// RequestFriends.GetSocialID has.
		/// </summary>
		protected static string GetID()
		{
			return UserData.instance.socialID;
		}
		
		public static void Accept(string ids, Action<ResponseStatus, string> callback)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = PostQuery(GetID(), ACTION_ACCEPT, ids);
			Main.instance.server.SendRequest(q, callback);
		}
		
		public static void Cancel(string ids, Action<ResponseStatus, string> callback)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = PostQuery(GetID(), ACTION_CANCEL, ids);
			Main.instance.server.SendRequest(q, callback);
		}
		
		/// <summary>
		/// Shared by Accept and Cancel, which differ only in the action; ids go under "ids",
		/// whereas filter queries use "pids".
		/// </summary>
		protected static Query PostQuery(string uid, string action, string ids)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", action);
			q.Add("uid", uid);
			q.Add("ids", ids);
			
			Request.AddRequiredFieids(ref q);
			
			return q;
		}

		public static void SetFilter(string type, string ids, Action<ResponseStatus, string> callback)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = SetFilterQuery(GetID(), ACTION_SET_FILTER, type, ids);
			Main.instance.server.SendRequest(q, callback);
		}

		protected static Query SetFilterQuery(string uid, string action, string type, string ids)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", action);
			q.Add("uid", uid);
			q.Add("type", type);
			// The ids argument is sent under the "pids" key.
			q.Add("pids", ids);

			Request.AddRequiredFieids(ref q);
			
			return q;
		}

		public static void GetFilter(string type, int count, Action<ResponseStatus, string> callback)
		{
			Action GetFriends = () =>
			{
				Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);

				string friends = string.Empty;
				// Appends each friend's SocialId and a comma, then TrimEnd drops the trailing
				// comma: friends A and B give "A,B", and an empty list gives "".
				foreach(var friend in FriendsManager.friendsList)
				{
					friends += friend.SocialId + ",";
				}

				friends = friends.TrimEnd(new char[] {','});

				Query q = GetFilterQuery(GetID(), ACTION_GET_FILTER, type, friends, count);
				Main.instance.server.SendRequest(q, callback);
			};

			// Sends at once when Facebook is initialized. Otherwise it waits for
			// UserData.IsOnVirality's callback, runs FB.Init and sets PlatformFB.isInit so later
			// calls skip initialization, then sends.
			if(PlatformFB.isInit == true)
			{
				GetFriends();

			} else
			{
				UserData.IsOnVirality(() => 
			    {
					FB.Init(()=> {
						PlatformFB.isInit = true;
						GetFriends();
					});
				});
			}
		}

		protected static Query GetFilterQuery(string uid, string action, string type, string ids, int count)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", action);
			q.Add("uid", uid);
			q.Add("pids", ids);
			q.Add("type", type);
			q.Add("count", count.ToString());
			
			Request.AddRequiredFieids(ref q);
			
			return q;
		}
	}
}
