using System;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Signs the player in to Google Play Games: quietly when the game starts, and on request from the
/// settings window. Made once by Main.
/// </summary>
public class PFGooglePlayAuthenticator
{
	public static PFGooglePlayAuthenticator Instance { get; private set; }

	/// <summary>
	/// Raised with the new state when the player signs in or out.
	/// </summary>
	public event Action<bool> AuthChanged;

	/// <summary>
	/// Raised after every sign-in attempt, with whether the player is signed in.
	/// </summary>
	public event Action<bool> AuthAttemptDone;

	public PFGooglePlayAuthenticator()
	{
		Instance = this;
	}

	public void TryAuthenticateOnGameStart()
	{
		Authenticate();
	}

	public void TryAuthenticateExplicitly()
	{
		Authenticate();
	}

	public void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();

		if (AuthChanged != null)
		{
			AuthChanged(false);
		}
	}

	private void Authenticate()
	{
		bool wasAuthenticated = Social.localUser.authenticated;

		Social.localUser.Authenticate((bool success) =>
		{
			if (success != wasAuthenticated && AuthChanged != null)
			{
				AuthChanged(success);
			}

			if (AuthAttemptDone != null)
			{
				AuthAttemptDone(success);
			}
		});
	}
}
