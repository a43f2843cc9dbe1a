using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Garmerel.Native.Crossplatform;
using UnityEngine;

namespace TALTETRA
{
	/**************************************************************************
	 * /MOBILE_SYNC
	 * 
	 * метод
	 *  default - Получить действия пользователя
	 *  Формат запроса:
	 *  	methods=mobile_sync
	 *  	&action=default
	 *  
	 * добавлены параметры:
	 * 		&device_os=ios8.1
	      		&app_version=asdasdasdasd
	      		&device_name=123123123213
	      		&device_id=123123123213
	      		&device_type=pda/ewre/pc
	      		&prompt_referal_level=\d
	      		&no_response=0/1
	*
	* 	биллинг параметры
			&receipt=<QUERY_STRING_PUSH>
			&inapp_id=1

	*	параметры для регистрации установки приложения
			&local = 0
			&local_uuid = 123
		
	* метод
	*  level_complete - Сообщить об окончании уровня
	*  Формат запроса:
	*  	methods=mobile_sync
	*  	&action=level_complete
	*  	&social_id=992222222
	*  	&level=42
	 * 
	 * 
	 * Идентификация приложений в методах login и logout
	 * 		GET params:
	 * 
	 * 		local = 0
	 * 		local_uuid = 12345 (random value, updated on player removing)
	 **************************************************************************/
	
	public class RequestSync : Request
	{
		/// <summary>
		/// Shared method name for default, level statistics and level_complete actions.
		/// </summary>
		protected static string method = "mobile_sync";
		
		public RequestSync() {}
		
		/// <summary>
		/// name | description | is required
        /// app_id | идентификатор приложения, например mbwu | обязательно
        /// app_type | тип приложения: ios|android|ios_mini|android_mini | обязательно. Библиотека для каждого отдельного app_type будет своя (одна и таже игра, одни и тей же зоны).
        ///   Если app_type неверный, то библиотека будет браться та, что для app_type = android.
        /// app_version | версия приложения | обязательно
        /// language | Выбор языка, доступные языки: RU, EN, AR, VN. Если передали неизвестный язык, то будет выбран язык EN. Если в профиле пользователя уже указан язык, то при перелогине, заданный вами язык игнорируется.
        /// uid | user id
        /// accept | facebook login flow
        /// zone_timestamp | идентификатор библиотеки контента
        /// no_response | при no_response=1 не отдавать json ответ
		/// </summary>
		public static void Default(string platformId, string socialId, Action<ResponseStatus, string> callback = null, bool noResponse=false, bool shortSync=false)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetDefaultQuery(platformId, socialId, noResponse, shortSync);
			Action<ResponseStatus, string> syncCallback = (ResponseStatus responseStatus, string result) =>
			{
				if (callback != null) callback(responseStatus, result);
				
				// Before the bank has synced, ads are always fully refreshed; after that a short
				// sync asks for a partial refresh.
				if (AdvertisementManager.Instance.IsBankSynchronised)
				{
					AdvertisementManager.Instance.UpdateAds(result, shortSync?false:true);
				}
				else
				{
					AdvertisementManager.Instance.UpdateAds(result, true);
				}
			};
			
			// While another sync is in flight, the request is queued and its query rebuilt when it
			// runs, so it carries the account and currency state at send time rather than now.
			if (SharedPrefs.isInvoked)
			{
				Debug.Log("---------- mobile sync already in progress: " + SharedPrefs.isInvoked);
				SharedPrefs.AddCallback(()=>{
					q = GetDefaultQuery(platformId, socialId, noResponse, shortSync);
					Main.instance.server.SendRequest(q, syncCallback);
					
				});
			}
			else Main.instance.server.SendRequest(q, syncCallback);
		}
		
		/// <summary>
		/// Sends level statistics; the callback ignores the status and result and fires on any
		/// completion.
		/// </summary>
		public static void Levels(
			string platformId,
			string socialId,
			bool noResponse=true,
			Action callback=null)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetLevelStatisticQuery(platformId, socialId, noResponse);
			// The status is dropped, so callers cannot tell success from failure.
			Action<ResponseStatus, string> syncCallback = (ResponseStatus responseStatus, string result) =>
			{
				if (callback != null) callback();
			};
			
			if (SharedPrefs.isInvoked)
			{
				Debug.Log("---------- mobile sync already in progress: " + SharedPrefs.isInvoked);
				SharedPrefs.AddCallback(()=>{
					q = GetLevelStatisticQuery(platformId, socialId, noResponse);
					Main.instance.server.SendRequest(q, syncCallback);
					
				});
			}
			else Main.instance.server.SendRequest(q, syncCallback);
		}
		
		public static void LevelComplete(string socialId, int level, Action<ResponseStatus, string> callback)
		{
			Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
			
			Query q = GetLevelCompleteQuery(socialId, level);
			
			Main.instance.server.SendRequest(q, callback);
		}
		
		protected static Query GetDefaultQuery(string platformId, string socialId, bool noResponse, bool shortSync=false)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", "default");
			
			// With no_response=1 the server sends no JSON body, so callbacks get no usable result.
			q.Add("no_response", noResponse ? "1" : "0");
			
			q.Add("language", Main.GetApplicationSystemLanguage());
			
			q.Add("device_language", Application.systemLanguage.ToString());
			
			q.Add("device_os", SystemInfo.operatingSystem);
			
			q.Add("app_version", DeviceInfo.BundleVersion);
			
			q.Add("device_name", SystemInfo.deviceModel);
			
			q.Add("device_id", SharedPrefs.UniqueId);
			
			q.Add("old_device_id", SystemInfo.deviceUniqueIdentifier);
			
			q.Add("device_type", SystemInfo.deviceType.ToString());
			
			// The flag is inverted: an active bulbulyator sends 0.
			q.Add("prompt_referal_level", UserData.instance.bulbulyatorActive ? "0" : "1");
			
			string userPlatform;
			string userId;
			// The stored account has the form "platform_id"; an empty value or one without an
			// underscore counts as a local account with id "0". Only the first two parts are used,
			// so "fb_12_3" gives platform "fb" and id "12".
			string account = SettingsManager.GetSynchronizedAccount();
			if (account == null || account.Length == 0 || !account.Contains("_"))
			{
				userPlatform = "local";
				userId = "0";
			}
			else
			{
				string[] split = account.Split('_');
				userPlatform = split[0];
				userId = split[1];
			}
			
			if (userPlatform != "local")
			{
				// If the stored account differs from the caller's, the caller's identity wins for
				// reading currency and levels, but the stored value is left as it was.
				if (userPlatform != platformId || userId != socialId)
				{
					userPlatform = platformId;
					userId = socialId;
				}
			}
			else
			{
				// A local account is upgraded on the first sync by storing the caller's platform
				// and id, for example "fb_12345".
				SettingsManager.SetSynchronizedAccount(platformId + "_" + socialId);
			}
			
			// Currency is read for the resolved account, which may differ from the one named by
			// the pid.
			q.Add("currency", UserDataManager.GetMoneyToAuthorizeFromJson(userPlatform, userId).ToString());
			Debug.Log("### SHORT SYNC? : " + shortSync);
			// A short sync sends full level statistics; otherwise only a local account sends its
			// current level.
			if (shortSync)
			{
				q.Add("level_statistics", UserDataManager.GetLevelStatisticToAuthorizeFromJson(userPlatform, userId));
			}
			else if (userPlatform.Equals("local"))
			{
				q.Add("level", UserDataManager.GetCurrentLevel(userPlatform, userId));
			}
			
			q.Add("local", platformId == "local" ? "1" : "0");
			
			q.Add("pid", socialId);

			q.Add("platform", "and");
			
			q.Add("first_name", UserData.instance.firstName);
			
			q.Add("last_name", UserData.instance.lastName);
			
			// The avatar goes as a JSON array holding a single 50px square entry.
			if (UserData.instance.avatar != null)
			{
				JArray photoArray = new JArray ();
				JObject photo = new JObject();
				photo.Add("link", UserData.instance.avatar);
				photo.Add("size", "50");
				photo.Add("square", "1");
				photoArray.Add(photo);
				q.Add("avatar_info", photoArray.ToString());
			}
			
			q.Add("birthdate", UserData.instance.bdate);
			
			q.Add("sex", UserData.instance.sex);
			
			string peopleFriends = String.Join(",", FriendsManager.GetAppFriendsSyncArray());
			q.Add("app_friends", peopleFriends);
			q.Add("gcm_id", OneSignalController.PushToken);
			Request.AddRequiredFieids(ref q);
			return q;
		}
		
		protected static Query GetLevelStatisticQuery(string platformId, string socialId, bool noResponse)
		{
			string userPlatform;
			string userId;
			string account = SettingsManager.GetSynchronizedAccount();
			if (account == null || account.Length == 0 || !account.Contains("_"))
			{
				userPlatform = "local";
				userId = "0";
			}
			else
			{
				string[] split = account.Split('_');
				userPlatform = split[0];
				userId = split[1];
			}
			
			if (userPlatform != "local")
			{
				if (userPlatform != platformId || userId != socialId)
				{
					userPlatform = platformId;
					userId = socialId;
				}
			}
			else
			{
				SettingsManager.SetSynchronizedAccount(platformId + "_" + socialId);
			}
			
			// The base query is built from SettingsManager's stored platform and id, not from the
			// arguments, and this runs after the account may have been stored above. Because it is
			// a full default query, it may also write the synchronized account again.
			Query q = GetDefaultQuery(SettingsManager.GetPlatform(), SettingsManager.GetId(), noResponse, false);
			
			// Statistics use the account resolved from the arguments, which can differ from the
			// pid in the base query.
			q.Add("level_statistics", UserDataManager.GetLevelStatisticToAuthorizeFromJson(userPlatform, userId));
			
			
			return q;
		}
		
		protected static Query GetLevelCompleteQuery(string socialId, int level)
		{
			Query q = new Query();
			q.Add("method", method);
			q.Add("action", "level_complete");
			
			q.Add("social_id", socialId);
			q.Add("level", level.ToString());
			
			Request.AddRequiredFieids(ref q);
			return q;
		}
	}
}
