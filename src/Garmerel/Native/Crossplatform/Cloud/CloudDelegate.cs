using System;
using Garmerel.Native.Plugins;
using UnityEngine;

namespace Garmerel.Native.Crossplatform.Cloud
{
	/// <summary>
	/// The scene object the cloud save service answers to. A load ends with OnFinish, raised by the
	/// cloud once the save is compared with the local progress.
	/// </summary>
	public class CloudDelegate : MonoBehaviour
	{
		public enum ECloudStatusCode
		{
			None,
			Same,
			Error
		}

		/// <summary>
		/// Callers subscribe before each load and never unsubscribe, so the handlers are dropped once
		/// they have been called.
		/// </summary>
		public static event Action<ECloudStatusCode> OnFinish;

		private ICloud cloud;

		private void Awake()
		{
			cloud = new AmazonCloud();
			DontDestroyOnLoad(gameObject);
		}

		public void LoadFromCloud(string gameName)
		{
			cloud.LoadFromCloud(gameName, gameObject.name);
			HandleReceivedSave(CloudStorage.Load(gameName));
		}

		/// <summary>
		/// Stores the player's progress in the cloud under the name the loads read: the signed-in account's, or the
		/// local player's.
		/// </summary>
		public void SaveToCloud()
		{
			cloud.SaveToCloud(SettingsManager.IsPlatform(PlatformLocal.name) ? "indikot_fb" : "indikot_fb" + SettingsManager.GetId());
		}

		/// <summary>
		/// The save the cloud service found; empty when there is none.
		/// </summary>
		public void HandleReceivedSave(string save)
		{
			cloud.HandleReceivedSave(save);
		}

		/// <summary>
		/// Applies the cloud save that the last load received.
		/// </summary>
		public void SetLocalData()
		{
			cloud.SetLocalData();
		}

		public static void InvokeOnFinish(ECloudStatusCode statusCode)
		{
			Action<ECloudStatusCode> handlers = OnFinish;
			OnFinish = null;
			if (handlers != null)
			{
				handlers(statusCode);
			}
		}
	}
}
