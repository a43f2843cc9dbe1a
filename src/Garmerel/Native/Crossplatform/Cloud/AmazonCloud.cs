/*
 * Saves game progress to cloud storage and restores it. SaveToCloud sends either the local
 * platform's PlayerPrefs string or, on other platforms, an "auth_save"-prefixed, '@'-separated
 * list of UserData fields under the given tag. HandleReceivedSave keeps the received string,
 * compares its level and currency2 with local values, and then shows a compare window or reports
 * Same or Error through CloudDelegate. SetLocalData then applies the kept string, either back into
 * PlayerPrefs or by parsing the fields in order. LoadFromCloud only records the tag.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

namespace Garmerel.Native.Crossplatform.Cloud
{
	public class AmazonCloud : ICloud
	{
		private bool _isInitialized;
		/// <summary>
		/// Set by HandleReceivedSave and read by SetLocalData, so SetLocalData needs a non-empty
		/// save received first.
		/// </summary>
		private string _tempGameData = string.Empty;
		private string _gameSaveTag = string.Empty;

		public void SaveToCloud(string gameName)
		{
			_gameSaveTag = gameName;
			if (!_isInitialized) Initialize();
			string dataString = string.Empty;
			if (SettingsManager.IsPlatform(PlatformLocal.name))
			{
				dataString = PlayerPrefs.GetString(UserDataManager.CurrentPlatform);
			}
			else
			{
				// Field order must match the indices in SetLocalData. After ClearAuthData strips
				// "auth_save@", index 0 is money, 1 boosts, 2 buffs, and so on up to 9 for
				// ViralityLastSend.
				dataString += "auth_save" + "@";
				dataString += UserData.instance.SerializeMoney() + "@";
				dataString += UserData.instance.SerializeBoosts() + "@";
				dataString += UserData.instance.SerializeBuffs() + "@";
				// Booleans are written as "True" or "False", which Boolean.TryParse reads back in
				// SetLocalData.
				dataString += UserData.instance.bulbulyatorActive + "@";
				dataString += UserData.instance.isBulbulyatorForceShowed + "@";
				dataString += UserData.instance.dailyBonusDelta + "@";
				dataString += UserData.instance.dailyBonusGrade + "@";
				dataString += UserData.instance.dailyBonusLastTaken + "@";
				dataString += UserData.instance.feedbackSended + "@";
				dataString += UserData.instance.ViralityLastSend;
			}
			Garmerel.Native.Plugins.CloudStorage.Save(_gameSaveTag, dataString);
		}
		
		public void LoadFromCloud(string gameName, string goDelegate)
		{
			_gameSaveTag = gameName;
			if (!_isInitialized) Initialize();
		}

		public void DeleteSaveFromCloud(string gameName)
		{
			Debug.Log("=== Trying to save an empty data to cloud");
		}
		
		public void DisplaySavedGames()
		{
			Debug.Log("Not implemented on Amazon platform");
		}

		public void HandleReceivedSave(string byteString)
		{
			// A null or empty string ends with CloudDelegate Error and leaves _tempGameData
			// unchanged.
			if (!string.IsNullOrEmpty(byteString))
			{
				Debug.Log("=== Handle Save : " + byteString);
				_tempGameData = byteString;
				var localLevel = UserData.instance.levelStatistics.currentLevel;
				var localDotId = LevelLibrary.instance.GetItem(localLevel).dotID;
				var localMoney = UserData.instance.money.GetCount("currency2");

				// Cloud values start equal to local ones, so a local-platform save that is not
				// parsed compares as Same.
				var cloudDotId = localDotId;
				var cloudMoney = localMoney;

				if (SettingsManager.IsPlatform(PlatformLocal.name))
				{
					try
					{
						// On the local platform, a save with the auth prefix is not parsed. Parse
						// errors, including a save shorter than the prefix, are logged by the
						// catch below.
						if (!IsSaveForAuthorizedUser(byteString))
						{
							JToken json = JToken.Parse(byteString);
							// Reads levelStatistics.currentLevel, maps it through LevelLibrary to
							// a dotID, and reads money.currency2.
							cloudDotId = LevelLibrary.instance.GetItem(Convert.ToInt32(json["levelStatistics"]["currentLevel"])).dotID;
							cloudMoney = Convert.ToInt32(json["money"]["currency2"]);
						}
					}
					catch (Exception e)
					{
						Debug.LogError("Caught exception! Can't parse cloud data for local user. Error text: " + e);
					}

				}
				else
				{
					// The auth format holds no level, so only money is compared, and the window
					// below shows the local dotID on both sides.
					string data = ClearAuthData(_tempGameData);
					Debug.Log("=== tempGameData: " + data);
					string[] Split = data.Split('@');

					JObject moneyJson = JObject.Parse(Split[0]);
					Debug.Log("=== Money json : " + moneyJson);
					cloudMoney = Convert.ToInt32(moneyJson["currency2"]);
				}
				Debug.Log("=== Cloud level : " + cloudDotId);
				Debug.Log("=== Cloud money : " + cloudMoney);
				Debug.Log("=== Local level : " + localDotId);
				Debug.Log("=== Local money : " + localMoney);

				if (SettingsManager.IsPlatform(PlatformLocal.name))
				{
					if (cloudDotId != localDotId || cloudMoney != localMoney)
					{
						Debug.Log("=== Show Cloud Compare Window for local");
						WindowsManager.instance.HideLoading();
						WindowsManager.instance.ShowCloudProgress(new string[] {localDotId.ToString(), localMoney.ToString ()}, new string[] {cloudDotId.ToString (), cloudMoney.ToString ()});
					}else
					{
						Debug.Log("=== Cloud and local data are same");
						CloudDelegate.InvokeOnFinish (CloudDelegate.ECloudStatusCode.Same);
					}
				}
				else
				{
					// Auth users always see the compare window, even when the values match.
					Debug.Log("=== Show Cloud Compare Window for auth user");
					WindowsManager.instance.HideLoading();
					WindowsManager.instance.ShowCloudProgress(new string[] {localDotId.ToString(), localMoney.ToString ()}, new string[] {localDotId.ToString(), cloudMoney.ToString ()});
				}
				 
				
			}else
			{
				Debug.Log("=== Handle received save is EMPTY");
				CloudDelegate.InvokeOnFinish(CloudDelegate.ECloudStatusCode.Error);
			}
		}

		public void SetLocalData()
		{
			if (SettingsManager.IsPlatform(PlatformLocal.name))
			{
				// The local platform replaces its whole save and reloads UserData from it.
				PlayerPrefs.SetString(UserDataManager.CurrentPlatform, _tempGameData);
				UserData.instance.LoadFromSave();
			}else
			{
				string data = ClearAuthData(_tempGameData);
				Debug.Log("=== tempGameData: " + data);
				string[] Split = data.Split('@');
				string moneyString = string.Empty;
				string boosterString = string.Empty;
				string buffString = string.Empty;
				string bulbulyatorActiveString = string.Empty;
				string bulbulyatorIsForceString = string.Empty;
				string dailyBonusDeltaString = string.Empty;
				string dailyBonusGadeString = string.Empty;
				string lastTakenString = string.Empty;
				string lastViralitySendString = string.Empty;
				string feedbackSendedString = string.Empty;

				// Missing trailing fields stay empty, and the flag and number fields then fall
				// back to false or 0 through TryParse.
				if (Split.Length > 0)
				{
					moneyString = Split[0];
				}
				if (Split.Length > 1)
				{
					boosterString = Split[1];
				}
				if (Split.Length > 2)
				{
					buffString = Split[2];
				}
				if (Split.Length > 3)
				{
					bulbulyatorActiveString = Split[3];
				}
				if (Split.Length > 4)
				{
					bulbulyatorIsForceString = Split[4];
				}
				if (Split.Length > 5)
				{
					dailyBonusDeltaString = Split[5];
				}
				if (Split.Length > 6)
				{
					dailyBonusGadeString = Split[6];
				}
				if (Split.Length > 7)
				{
					lastTakenString = Split[7];
				}
				if (Split.Length > 8)
				{
					feedbackSendedString = Split[8];
				}
				if (Split.Length > 9)
				{
					lastViralitySendString = Split[9];
				}

				Debug.Log("Money data : " + moneyString);
				Debug.Log("Boost data : " + boosterString);
				Debug.Log("Buff data : " + buffString);
				Debug.Log("Bulbulyator Active : " + bulbulyatorActiveString);
				Debug.Log("Is Bulbulyator Force Showed : " + bulbulyatorIsForceString);
				Debug.Log("Daily bonus delta : " + dailyBonusDeltaString);
				Debug.Log("Daily bonus grade : " + dailyBonusGadeString);
				Debug.Log("Daily bonus last taken : " + lastTakenString);
				Debug.Log("lastViralitySend : " + lastViralitySendString);
			
				UserData.instance.ParseMoney(JObject.Parse(moneyString), true);
				UserData.instance.ParseBoosts(JObject.Parse(boosterString), true);
				UserData.instance.ParseBuff(JObject.Parse(buffString), true);
				UserData.instance.tutorial.PassScenario(0);

				bool bulbulyatorActive = false;
				Boolean.TryParse(bulbulyatorActiveString, out bulbulyatorActive);
				UserData.instance.bulbulyatorActive = bulbulyatorActive;

				bool feedbackSended = false;
				Boolean.TryParse(feedbackSendedString, out feedbackSended);
				UserData.instance.feedbackSended = feedbackSended;

				bool bulbulyatorForceShow = false;
				Boolean.TryParse(bulbulyatorIsForceString, out bulbulyatorForceShow);
				UserData.instance.isBulbulyatorForceShowed = bulbulyatorForceShow;

				long dbTimestamp = 0;
				long.TryParse(dailyBonusDeltaString, out dbTimestamp);
				UserData.instance.dailyBonusDelta = dbTimestamp;

				int dailyBonusDay = 0;
				Int32.TryParse(dailyBonusGadeString, out dailyBonusDay);
				UserData.instance.dailyBonusGrade = dailyBonusDay;
				Debug.Log("-== db day set to " + dailyBonusGadeString);

				int lastClaimDay = 0;
				Int32.TryParse(lastTakenString, out lastClaimDay);
				UserData.instance.dailyBonusLastTaken = lastClaimDay;

				int lastViralitySend = 0;
				Int32.TryParse(lastViralitySendString, out lastViralitySend);
				UserData.instance.ViralityLastSend = lastViralitySend;
				UserData.instance.Save(false);
			}
		}

		private void Initialize()
		{
        }
		
		private void OnNewCloudData ()
		{
			Debug.Log ("On new cloud data");
		}

		private void OnDataUploadedToCloud()
		{
			Debug.Log("On data uploaded to cloud");
		}

		private void HandlePotentialConflicts()
		{
        }

		/// <summary>
		/// Compares the first "auth_save".Length characters with the prefix, which assumes the save
		/// is at least that long.
		/// </summary>
		private bool IsSaveForAuthorizedUser(string save)
		{
			string prefix = save.Substring(0, ("auth_save").Length);
			Debug.Log ("=== prefix = " + prefix);
			return prefix == "auth_save";
		}

		private string ClearAuthData(string data)
		{
			if(IsSaveForAuthorizedUser(data))
			{
				Debug.Log("=== lishnee");
				// The +1 also drops the '@' after the prefix; "auth_save@{money}@..." becomes
				// "{money}@...".
				data = data.Substring(("auth_save").Length + 1);
			}
			return data;
		}
	}
}
