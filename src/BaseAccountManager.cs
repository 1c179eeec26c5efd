/*
 * Runs the account sign-in lifecycle for a game: device-id login and social-token login against a
 * backend, with the resulting record kept in accountData, saved through local storage and reported
 * through events. Init loads the stored record and initialises the backend handler, then the
 * social helper. When the social helper finishes, InitialisationPath picks a first login route
 * from connectivity and the subclass's HasAccount, IsSocialLogin and IsDeviceLogin checks. Each
 * successful backend login replaces accountData with the subclass's ConvertToAccountData result,
 * saves it and sets LogStatus, whose setter raises LogTypeChanged. Login, Relogin and Logout reuse
 * the same private login steps, which chain through completion and failure callbacks rather than
 * return values.
 */
using System;
using UnityEngine;
using NorneRel;
using NorneRel.Account;

public abstract class BaseAccountManager<T> : NorneRel.Account.IAccountManager where T : IUserData, new()
{
	#region Members

    ILocalStorage localStorage;
    /// <summary>
    /// Set only by Init; when true, InitialisationPath tries social login first, ahead of the
    /// device and stored-account checks.
    /// </summary>
    bool isStraightToSocial = false;
    /// <summary>
    /// Set true by Init before the social helper starts; MakeSureSocialIsInitialised uses it to
    /// choose between checking IsInitialised and calling the helper's Init directly.
    /// </summary>
    bool isInitialising = false;
    MonoBehaviour engine;
    /// <summary>
    /// Passed unchanged to every socialHelper.Login call.
    /// </summary>
    string[] extraPermissions = null;

    protected T accountData;
	protected ISocialHelper socialHelper;
	protected IBackendHandler backendHandler;

    private LoginType logStatus = LoginType.Offline;
    /// <summary>
    /// When the platform's device identifier matches this value, GetDeviceId falls back to a cached
    /// identifier and LoginByDevice fails without sending a request.
    /// </summary>
    private static string INVALID_DEVICE_ID = "cd9e459ea708a948d5c2f5a6ca8838cf";

	#endregion

	#region Events

	public event Action<LoginType> LogTypeChanged;
	public event Action InitComplete;
	public event Action LoginComplete;
	public event Action LoginFailed;
    public event Action LogoutComplete;
    public event Action LogoutFailed;

	#endregion

	#region Properties

    public LoginType LogStatus {
        get {
			return logStatus;
        }
        // Only SetDefaults and a successful login assign this, and each assignment raises
        // LogTypeChanged even when the value does not change.
        private set {
            logStatus = value;
            if (LogTypeChanged != null) {
				LogTypeChanged(logStatus);
            }
        }
    }

	#endregion

	#region Protected Abstract

    public abstract string AccountId { get; }
    public abstract string SocialId { get; }
    public abstract string AccessToken { get; }        
    public abstract string UserItemId { get; }
    
	public abstract string SocialUserName { get; }

	#endregion

	#region Protected Virtuals

    protected abstract bool HasAccount();
    protected abstract bool IsSocialLogin();
    protected abstract bool IsDeviceLogin();
    protected abstract T ConvertToAccountData(string jsonResult);

    protected abstract IJsonSerializable GetDeviceRequestBody();
    protected abstract IJsonSerializable GetSocialRequestBody();

    protected abstract string GetDeviceLoginURL();
    protected abstract string GetSocialLoginURL();

	#endregion

	#region Constructor

    public BaseAccountManager(MonoBehaviour engine, ISocialHelper socialHelper, ILocalStorage localStorage, IBackendHandler backendHandler, string[] extraPermissions)
	{
		this.socialHelper = socialHelper;
		this.backendHandler = backendHandler;
		this.engine = engine;
		this.localStorage = localStorage;
        this.extraPermissions = extraPermissions;
        SetDefaults();
	}

	#endregion

	/// <summary>
	/// Resets to Offline and a fresh default record; called by the constructor, by Init before
	/// stored data is loaded, and by Logout before the defaults are saved.
	/// </summary>
	void SetDefaults() {
        LogStatus = LoginType.Offline;
        accountData = new T();
        accountData.GenerateDefaultData();
    }

    #region Account Verifications

    /// <summary>
    /// When failEvent is null, completeEvent also runs on failure (a matching invalid device id or
    /// a failed request), so a caller passing one callback gets it whatever the outcome.
    /// </summary>
    void LoginByDevice(Action completeEvent, Action failEvent = null) {
		// MAKE SURE we actually have a deviceId. Since this client does not call BadgeAPI, the unique deviceId
		// was never created which causes the login to always return a {"error":"DEVICE_ID_INVALID_OR_EXPIRED"}.
		if (GetDeviceId().Contains ( INVALID_DEVICE_ID )) {
			if (failEvent != null) {
				failEvent ();
			} else {
				if (completeEvent != null) {
					completeEvent ();
				}
			}
			return;
		}

        backendHandler.MakeBackendRequest(
            GetDeviceLoginURL(),
            new BackendCallback(delegate (BackendResult result) {
                if (result.Success) {
                    // The new record is saved before LogStatus changes, so LogTypeChanged handlers
                    // already see the persisted data in accountData.
                    accountData = ConvertToAccountData(result.Body);
                    localStorage.SaveUserData(accountData);
                    LogStatus = LoginType.OnlineDevice;
                    if (completeEvent != null) {
                        completeEvent();
                    }
                } else {
                    if (failEvent != null) {
                        failEvent();
                    } else 
                        if (completeEvent != null) {
                            completeEvent();
                        }
                }
            }), GetDeviceRequestBody(), IWWW2_HttpMethod.POST
        );
    }

    /// <summary>
    /// A session that is already valid skips socialHelper.Login and reports success at once; the
    /// failure message is not passed on, and with a null loginFailed a failure calls nothing.
    /// </summary>
    void LoginSocialNetwork(Action loginComplete, Action loginFailed = null) {
        if (!socialHelper.IsSessionValid) {
            socialHelper.Login(
                delegate (bool success, string message) {
                    if (success) {
                        if (loginComplete != null) {
                            loginComplete();
                        }
                    } else {
                        if (loginFailed != null) {
                            loginFailed();
                        }
                    }
                },
                extraPermissions
            );
        } else {
            if (loginComplete != null) {
                loginComplete();
            }
        }
    }

	/// <summary>
	/// Same shape as LoginByDevice, but posts the social request body to the social URL and sets
	/// OnlineSocial on success.
	/// </summary>
	void LoginByToken(Action completeEvent, Action failEvent=null)
	{			
        backendHandler.MakeBackendRequest(
            GetSocialLoginURL(),            
            new BackendCallback(delegate(BackendResult result) {
                if (result.Success) {
                    accountData = ConvertToAccountData(result.Body);
                    localStorage.SaveUserData(accountData);
                    LogStatus = LoginType.OnlineSocial;
                    if (completeEvent != null) {
                        completeEvent();
                    }
                } else {
                    if (failEvent != null) {
                        failEvent();
                    } else if (completeEvent != null) {
						completeEvent();
					}
                }
            }), GetSocialRequestBody(), IWWW2_HttpMethod.POST
        );
    }

	/// <summary>
	/// Counts trialCount down to zero before giving up, so trialCount 3 makes up to four attempts:
	/// the calls for 3, 2, 1 and 0 each send a request, and only a failure at 0 logs, logs out of
	/// the social helper and raises eventFailed. A failure callback is always supplied here, so a
	/// failed attempt never falls through to eventComplete.
	/// </summary>
	void LoginTriesByToken(int trialCount, Action eventComplete, Action eventFailed=null)
	{
	    LoginByToken(eventComplete, () =>
		{
			if (trialCount <= 0)
			{
				Debug.LogError("Login Error, failed retrieving data!");
                socialHelper.Logout();

			    if (eventFailed != null)
                    eventFailed();

			    return;
			}

            LoginTriesByToken(trialCount - 1, eventComplete, eventFailed);
		});
	}

    #endregion

	#region Initialisation

    /// <summary>
    /// Passing InitComplete hands over only the handlers subscribed at this moment; handlers added
    /// later are not called, and with none subscribed the callbacks passed along are null.
    /// </summary>
    void InitialisationPath() {
        if (!backendHandler.HasInternetConnectivity()) {
            if (InitComplete != null) {
                InitComplete();
            }
        } else if (isStraightToSocial) {
            LoginSocialNetwork(() => { LoginByToken(InitComplete); }, InitComplete);
        } else if (IsDeviceLogin()) {
            LoginByDevice(InitComplete);
        } else if (IsSocialLogin() || HasAccount()) {
            LoginByToken(InitComplete, delegate {
                LoginSocialNetwork(() => { LoginByToken(InitComplete); },
                () => { LoginByDevice(InitComplete); });
            });
        } else {
            // No stored account: initialisation is reported before the device login starts, and
            // that login's outcome goes to LoginComplete or LoginFailed instead.
            if (InitComplete != null) {
                InitComplete();
            }
            LoginByDevice(LoginComplete, LoginFailed);
        }
    }

    /// <summary>
    /// Before Init has run, this always asks the helper to initialise; after Init, the callback
    /// runs directly once the helper reports itself initialised.
    /// </summary>
    void MakeSureSocialIsInitialised(Action afterSocialInitCallback) {
        if (isInitialising) {
            if (socialHelper.IsInitialised == false) {
                // Not initialised yet: the callback waits for the social SDK's init to complete.
                socialHelper.Init(afterSocialInitCallback);
                return;
            }
            if (afterSocialInitCallback != null) {
                afterSocialInitCallback();
            }
        } else {
            socialHelper.Init(afterSocialInitCallback);
        }
    }

    #endregion
    
    #region Public Functions

    protected string GetDeviceId() {
		// Returns a string unique to each device. i.e. Sony Xperia returns the serial number. Kindle Fire, is unique to user and app.
		string deviceId = SystemInfo.deviceUniqueIdentifier;
		
		// The cache is written only when no key exists yet, and it is read only when the live
		// identifier equals INVALID_DEVICE_ID; otherwise the live identifier is returned even if a
		// different one was cached earlier.
		if ( deviceId == INVALID_DEVICE_ID ) {
			// May have been created previously and stored off
			deviceId = PlayerPrefs.GetString("UniqueDeviceId", deviceId);
		} else if( ! PlayerPrefs.HasKey("UniqueDeviceId")) {
			// Device ID was created successfully. Cache it off
			PlayerPrefs.SetString("UniqueDeviceId", deviceId);
			PlayerPrefs.Save();
		}
		
		return deviceId;
	}

    public void Init(string gameId, string gameToken, string gameVersion, bool isStraightToSocial=false) {
        this.isStraightToSocial = isStraightToSocial;
        // Only game id, token and version are given, so the handler's optional user id, item id
        // and access token stay at their defaults.
        backendHandler.Init(engine, gameId, gameToken, gameVersion);
        // Resets LogStatus to Offline; the default record made here is then replaced by the stored
        // one.
        SetDefaults();
        accountData = localStorage.LoadUserData<T>(string.Empty);
        isInitialising = true;
        socialHelper.Init(InitialisationPath);
    }

    /// <summary>
    /// Fails at once without connectivity; otherwise the social helper is initialised if needed,
    /// followed by social login and then token login with retries. Every failure on that chain ends
    /// in LoginFailed, never LoginComplete.
    /// </summary>
    public void Login() {
        if (backendHandler.HasInternetConnectivity()) {
            if (socialHelper.IsInitialised) {
                LoginSocialNetwork(() => {
                    LoginTriesByToken(3, LoginComplete, LoginFailed);
                    }, LoginFailed);
            } else {
                socialHelper.Init(() => {
                    LoginSocialNetwork(() => {
                        LoginTriesByToken(3, LoginComplete, LoginFailed);
                        }, LoginFailed);
                    });
            }
        } else {
            if (LoginFailed != null) {
                LoginFailed();
            }
        }
    }

    /// <summary>
    /// Without a valid social session nothing is reset, and only LogoutFailed is raised.
    /// </summary>
    public void Logout() {
        if (!socialHelper.IsSessionValid) {
            if (LogoutFailed != null) {
                LogoutFailed();
            }
            return;
        }
        
        socialHelper.Logout();
        SetDefaults();
        localStorage.SaveUserData(accountData);

        if (LogoutComplete != null) {
            LogoutComplete();
        }

		// LogoutComplete is the only callback here, so its handlers run once above and again when
		// this device login ends, whether it succeeds or fails.
		LoginByDevice(LogoutComplete, null);
	}

	/// <summary>
	/// Repeats the route of the last successful login; with LogStatus Offline nothing happens. For
	/// a social status, social login is redone only when the session is invalid or has no access
	/// token; otherwise the retried token login starts directly.
	/// </summary>
	public void Relogin()
	{
		if (LogStatus == LoginType.OnlineDevice)
		{
			LoginByDevice(LoginComplete);
		}
		else if (LogStatus == LoginType.OnlineSocial)
		{
		    MakeSureSocialIsInitialised(() => {
                if (!socialHelper.IsSessionValid || string.IsNullOrEmpty(socialHelper.AccessToken)) {
                    LoginSocialNetwork(() => {
                        LoginTriesByToken(3, LoginComplete, LoginFailed);
                    }, LoginFailed);
                } else {
                    LoginTriesByToken(3, LoginComplete, LoginFailed);
                }   
            });
		}
	}

	#endregion
}
