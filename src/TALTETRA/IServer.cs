using System;

namespace TALTETRA
{
	/// <summary>
	/// The game's connection to its server (Main.instance.server).
	/// </summary>
	public interface IServer
	{
		void SetServerType(ServerType type);
		
		void SendRequest(Query q, Action<Request.ResponseStatus, string> callback);
	}
}
