namespace TALTETRA
{
	/// <summary>
	/// The servers a request can go to; every request of the game goes to the social server.
	/// </summary>
	public enum ServerType
	{
		SERVER_TYPE_SOCIAL
	}
}
