namespace Garmerel.Native.Crossplatform.Cloud
{
	/// <summary>
	/// A store's cloud save service. The loaded save comes back through the named delegate object,
	/// which hands it to HandleReceivedSave; SaveToCloud stores the player's progress under the name.
	/// </summary>
	public interface ICloud
	{
		void LoadFromCloud(string gameName, string goDelegate);
		void SaveToCloud(string gameName);

		void HandleReceivedSave(string byteString);
		void SetLocalData();
	}
}
