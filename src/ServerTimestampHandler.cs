using System;
using Newtonsoft.Json.Linq;
using PFExtensions;
using TALTETRA;
using UnityEngine;

/// <summary>
/// The server's clock: every answer of the server carries its time as "timestamp" in
/// "response"; the last one read is kept here.
/// </summary>
public class ServerTimestampHandler : TALTETRA.Request
{
	protected static string method = "mobile_time";
	
	/// <summary>
	/// The server time in seconds since 1970, as of the last answer read; 0 before any.
	/// </summary>
	public static int Timestamp;
	
	public ServerTimestampHandler() {}
	
	public static DateTime ServerTime
	{
		get { return PFExtension.TimestampToDateTime(Timestamp); }
	}
	
	/// <summary>
	/// Asks the server for its time; the callback runs once Timestamp holds it, or with ERROR.
	/// </summary>
	public static void Get(Action<ResponseStatus> callback)
	{
		Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
		
		Query q = new Query();
		q.Add("method", method);
		q.Add("action", "get");
		
		Request.AddRequiredFieids(ref q);
		
		Main.instance.server.SendRequest(q, (ResponseStatus status, string response) =>
		{
			status = ProcessResponse(status, response);
			if (callback != null)
			{
				callback(status);
			}
		});
	}
	
	/// <summary>
	/// Reads the time from an answer; an answer without it counts as ERROR and leaves Timestamp
	/// as it was.
	/// </summary>
	public static ResponseStatus ProcessResponse(ResponseStatus status, string response)
	{
		if (status == ResponseStatus.ERROR)
		{
			return status;
		}
		
		try
		{
			JToken timestamp = JToken.Parse(response)["response"]["timestamp"];
			if (timestamp == null)
			{
				return ResponseStatus.ERROR;
			}
			Timestamp = (int)timestamp;
		}
		catch (Exception e)
		{
			Debug.Log("ServerTimestampHandler: no timestamp in " + response + ": " + e.Message);
			return ResponseStatus.ERROR;
		}
		
		return ResponseStatus.SUCCESS;
	}
}
