using Garmerel.Native.Crossplatform;

namespace TALTETRA
{
	/// <summary>
	/// Base of the request builders (RequestSync, RequestFriends, ...): the answer's status and the
	/// fields every query carries.
	/// </summary>
	public class Request
	{
		/// <summary>
		/// SUCCESS when the server answered; ERROR when the request did not get through. An answer
		/// can still hold "error" in its body.
		/// </summary>
		public enum ResponseStatus
		{
			SUCCESS,
			ERROR
		}
		
		/// <summary>
		/// Application id sent as app_id.
		/// </summary>
		public const string APP_ID = "indikot";
		
		/// <summary>
		/// Library type sent as app_type.
		/// </summary>
		public const string APP_TYPE = "android";
		
		public Request() {}
		
		/// <summary>
		/// Adds app_id, app_type and app_version, which the server needs in every query.
		/// </summary>
		public static void AddRequiredFieids(ref Query q)
		{
			q.Add("app_id", APP_ID);
			q.Add("app_type", APP_TYPE);
			q.Add("app_version", DeviceInfo.BundleVersion);
		}
	}
}
