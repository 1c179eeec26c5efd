using System;
using NorneRel;
using NorneRel.Account;

/// <summary>
/// Social (Facebook) login and logout from the game's screens. After a login the friends' progress
/// is fetched.
/// </summary>
public class LoginHelper
{
	private static LoginHelper instance;

	/// <summary>
	/// Raised after a login once the account's data is loaded.
	/// </summary>
	public static event Action OnLoginSucessEvent;

	private Action<bool> loginCallback;

	public static LoginHelper GetInstance()
	{
		if (instance == null)
		{
			instance = new LoginHelper();
		}
		return instance;
	}

	/// <summary>
	/// The callback gets false when the login fails. CYROTO sets the data center up again for the
	/// logged-in account and reloads the modules before it reports the login.
	/// </summary>
	public void Login(Action<bool> callback)
	{
		loginCallback = callback;
		CYROTO.OnLoginComplete += handleLoginComplete;
		Services.GetService<IAccountManager>().Login();
	}

	public void Logout()
	{
		Services.GetService<IAccountManager>().Logout();
	}

	private void handleLoginComplete(bool success)
	{
		CYROTO.OnLoginComplete -= handleLoginComplete;
		if (success)
		{
			FriendProgressHandler.GetInstance().Initialize();
			if (OnLoginSucessEvent != null)
			{
				OnLoginSucessEvent();
			}
		}
		Action<bool> callback = loginCallback;
		loginCallback = null;
		if (callback != null)
		{
			callback(success);
		}
	}
}
