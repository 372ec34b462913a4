/*
 * Runs the mobile login flow and Facebook account linking on top of UserMethods. Init makes sure a
 * player record exists, then logs in with the stored user id, or, when the id is 0, gets one
 * through device login, with auto-registration as the fallback. Facebook login first refuses a
 * device already tied to a different Facebook account, then logs in through Facebook. On success
 * it switches the executor's user id and session to sync the wallet and user state from the device
 * account, and restores them if the sync fails. Every outcome of the Facebook flow is published as
 * a SpitfireFacebookLoginCompletedMessage.
 */
using System;
using DavinciConnector;
using Fenlera;
using UnityEngine;
using UniRx;

public class UserMethodsMobile : UserMethods {

    public override void Init() {
        base.Init();
        ExecuteLoginSteps();
    }

    /// <summary>
    /// A missing record is replaced by an empty SessionUser first, so later steps can read Player
    /// without a null check; a user id of 0 takes the device-login path.
    /// </summary>
    private void ExecuteLoginSteps()
    {
        SessionUser user = Player;
        if (user == null)
        {
            user = new SessionUser();
            Player = user;
        }

        if (user.userId == 0)
        {
            CleanPlayerLogin();
        }
        else
        {
            Login();
        }
    }

    /// <summary>
    /// Tries device-id login first and auto-registers a new account with the same device user only
    /// if that fails. Either success stores the returned user and continues to Login; a failed
    /// auto-registration ends the flow without notice.
    /// </summary>
    private void CleanPlayerLogin() {
        SessionUser deviceIdUser = AddPlayerDeviceId(new SessionUser());

        Spitfire.QueueExecutor.QueueRequest<SessionUser>(new RequestDeviceLogin
        {
            user = deviceIdUser,
            advertisingId = IsAmazon() ? string.Empty : AppUtils.GetAdvertisingIdentifier()
        },
            (fetchedDeviceUser, error) =>
            {
                if (error == null)
                {
                    Player = fetchedDeviceUser;
                    Login();
                }
                else
                {
                    Spitfire.QueueExecutor.QueueRequest<SessionUser>(new RequestAutoRegister {
                            applicationSpecific = false,
                            user = deviceIdUser
                        },(autoUser, autoRegisterError) => {
                            if(autoRegisterError == null) {
                                Player = autoUser;
                                Login();
                            }
                        });
                }
            });
    }

    private bool IsAmazon()
    {
        return Syreza.Environment.Instance.AndroidInstalledFrom == Syreza.AndroidStore.Amazon;
    }

    private void Login() {

        Debug.Log("Login - FB IsLoggedIn: " + FacebookHelper.IsLoggedIn);

        AddPlayerDeviceId(Player);
        Spitfire.QueueExecutor.QueueRequest<SessionUser>(new RequestLogin
        {
            user = Player,
            advertisingId = IsAmazon() ? string.Empty : AppUtils.GetAdvertisingIdentifier()
        },
            (loggedInUser, error) =>
            {
                if (error != null)
                {
                    Debug.Log("Login Error: " + error.Message);
                }
                else
                {
                    Debug.Log("Login Success");
                    SavePlayerData(loggedInUser);
                }

                // An "unknown username" server error means the stored account is not recognised,
                // so the record is reset to an empty user and the steps run again, taking the
                // CleanPlayerLogin path when the fresh record's user id is 0.
                if (error != null && Utils.IsServerError(error, "unknown username"))
                {
                    Player = new SessionUser();
                    ExecuteLoginSteps();
                }
            });
    }

    public void LoginWithFacebook(Action<bool> facebookSDKCallback = null)
    {
        FacebookHelper.Login(facebookSDKLoginResult =>
        {
            if (facebookSDKLoginResult.Success)
            {
                // Refuses the link when the stored player already has a Facebook id that is
                // neither the returned user id nor among its business-scoped ids; the SDK session
                // is logged out and a failure is published. Example: stored id A, login returns B,
                // and A is not among B's scoped ids, so linking is refused.
                if (!Player.facebookId.IsNullOrEmpty() &&
                    Player.facebookId != facebookSDKLoginResult.UserId &&
                    !facebookSDKLoginResult.IdsForBusiness.HasScopedId(Player.facebookId))
                {
                    facebookSDKLoginResult.Success = false;
                    FacebookHelper.LogOut();
                    NotifySpitfireFacebookLoginComplete(Player, new Error("device already linked"));
                }
                else
                {
                    SpitfireFacebookLogin(facebookSDKLoginResult);
                }
            }
            // Success was set to false for a refused link, so this result reflects the link check
            // but not the later server login, whose result arrives through the published message.
            if (facebookSDKCallback != null) facebookSDKCallback(facebookSDKLoginResult.Success);
        });
    }

    private void SpitfireFacebookLogin(FacebookLoginModel loginModel)
    {
        AddPlayerDeviceId(Player);
        SessionUser sessionTempUser = Player;
        sessionTempUser.facebookName = loginModel.Name;
        sessionTempUser.facebookId = loginModel.UserId;
        sessionTempUser.facebookAccessToken = loginModel.AccessToken;
        sessionTempUser.facebookTokenForBusiness = loginModel.TokenForBusiness;
        sessionTempUser.facebookIdsForBusiness = loginModel.IdsForBusiness.GetList();
        
        // After a successful Facebook login the executor is pointed at the returned account, so
        // the syncs run as that account. Their source is Player.userId, which still holds the
        // device account's id at this point. The original id and session are kept for rollback.
        FacebookLoginRequest(sessionTempUser).Do(user =>
        {
            long originalUserId = Spitfire.QueueExecutor.UserId;
            string originalSession = Spitfire.QueueExecutor.Session;
            Spitfire.QueueExecutor.UserId = user.userId;
            Spitfire.QueueExecutor.Session = user.session;
            // Each helper queues its request when called, so both syncs are sent while this chain
            // is built. The Facebook user becomes the stored Player only on completion, and any
            // error restores the saved id and session.
            SyncWalletRequest().SelectMany(this.SyncUserStateRequest())
                .DoOnCompleted(() => {
                    Player = user;
                    SavePlayerData(Player);
                    NotifySpitfireFacebookLoginComplete(user, null);
                }).DoOnError(err => {
                    Spitfire.QueueExecutor.UserId = originalUserId;
                    Spitfire.QueueExecutor.Session = originalSession;
                    NotifySpitfireFacebookLoginComplete(null, new Error(err.Message));
                }).Subscribe();
        }).DoOnError(err => {
            // "unknown username" means no account is tied to this Facebook id yet, so the current
            // account is updated with the Facebook fields and kept as Player.
            if (err.Message.Equals("unknown username"))
            {
                UpdateUserRequest(sessionTempUser).DoOnCompleted(() => {
                    Player = sessionTempUser;
                    SavePlayerData(Player);
                    NotifySpitfireFacebookLoginComplete(Player, null);
                }).DoOnError(HandleFacebookLoginError).Subscribe();
            }
            else
            {
                HandleFacebookLoginError(err);
            }
        }).Subscribe();
    }

    private void HandleFacebookLoginError(Exception err)
    {
        FacebookHelper.LogOut();
        NotifySpitfireFacebookLoginComplete(null, new Error(err.Message));
    }

    private void NotifySpitfireFacebookLoginComplete(SessionUser user, Error error)
    {
        // A result counts as logged in only with no error and a non-null user.
        bool isLoggedIn = error == null && user != null;
        MessageBroker.Default.Publish(new SpitfireFacebookLoginCompletedMessage{isLoggedIn = isLoggedIn, Error = error, User = user});
    }

    /// <summary>
    /// Only the payer flag is copied into UserProperties.
    /// </summary>
    void SavePlayerData(SessionUser player)
    {
        Singleton<UserProperties>.Instance.IsPayer = player.payer;
        Debug.Log("Is payer ? " + player.payer);
    }

    private SessionUser AddPlayerDeviceId(SessionUser user) {
        user.deviceId = AppUtils.GetDeviceId();
        return user;
    }

    public void RegisterPushId(string token) {
        SessionUser user = Player;
        user.deviceToken = token;

        Spitfire.QueueExecutor.QueueRequest<SessionUser>(new RequestRegisterPushId {
                user = user
            });
    }

    /// <summary>
    /// Turns the callback-based request into an observable through a Subject: OnNext then
    /// OnCompleted on success, or OnError on failure, after which the Subject is disposed. The
    /// request is queued when this method is called, not on subscribe.
    /// </summary>
    private IObservable<SessionUser> UpdateUserRequest(SessionUser sessionTempUser)
    {
        Subject<SessionUser> updateUserSubject = new Subject<SessionUser>();
        Spitfire.QueueExecutor.QueueRequest<SessionUser>(new RequestUpdateUser { user = sessionTempUser },
        (updatedUser, updateError) => {
            if (updateError != null)
            {
                updateUserSubject.OnError(new Exception(updateError.Message));
            }
            else
            {
                updateUserSubject.OnNext(updatedUser);
                updateUserSubject.OnCompleted();
            }
            updateUserSubject.Dispose();
        });
        return updateUserSubject.AsObservable();
    }

    /// <summary>
    /// Only a ServerError whose message is "unknown username" becomes an exception with that exact
    /// text, which SpitfireFacebookLogin checks for. Other failures, and a null user without an
    /// error, become a generic "Error".
    /// </summary>
    private IObservable<SessionUser> FacebookLoginRequest(SessionUser sessionTempUser)
    {
        var facebookLoginSubject = new Subject<SessionUser>();
        Spitfire.QueueExecutor.QueueRequest<SessionUser>(new RequestFacebookLogin
        {
            user = sessionTempUser,
            advertisingId = IsAmazon() ? string.Empty : AppUtils.GetAdvertisingIdentifier()
        },
        (user, error) => {
            var isSuccess = error == null && user != null;
            if (isSuccess)
            {
                facebookLoginSubject.OnNext(user);
                facebookLoginSubject.OnCompleted();
            }
            else
            {
                var isUnknownUserAccount = error is ServerError && ((ServerError)error).ServerMessage.Equals("unknown username");
                if (isUnknownUserAccount)
                {
                    facebookLoginSubject.OnError(new Exception("unknown username"));
                }
                else
                {
                    facebookLoginSubject.OnError(new Exception("Error"));
                }
            }
            facebookLoginSubject.Dispose();
        });
        return facebookLoginSubject.AsObservable();
    }

    /// <summary>
    /// Names Player.userId as the sync source; the executor's current identity is whatever the
    /// caller set before calling.
    /// </summary>
    private IObservable<CommerceWallet> SyncWalletRequest()
    {
        Subject<CommerceWallet> walletSubject = new Subject<CommerceWallet>();
        Spitfire.QueueExecutor.QueueRequest<CommerceWallet>(new SyncWalletsRequest
        {
            SyncSourceUserId = Player.userId
        },
        (wallet, err) => {
            if (err == null)
            {
                walletSubject.OnNext(wallet);
                walletSubject.OnCompleted();
            }
            else
            {
                walletSubject.OnError(new Exception(err.Message));
            }

            walletSubject.Dispose();
        });
        return walletSubject.AsObservable();
    }

    /// <summary>
    /// Same Subject pattern for user state. SyncUserStateRequest is also one of the request types
    /// UserMethods.Init listens to for merging state into local progress.
    /// </summary>
    private IObservable<StateResponse> SyncUserStateRequest()
    {
        Subject<StateResponse> userStateSubject = new Subject<StateResponse>();
        Spitfire.QueueExecutor.QueueRequest<StateResponse>(new SyncUserStateRequest
        {
            SyncSourceUserId = Player.userId
        }, 
        (stateResponse, err) =>
        {
            if (err == null)
            {
                userStateSubject.OnNext(stateResponse);
                userStateSubject.OnCompleted();
            }
            else
            {
                userStateSubject.OnError(new Exception(err.Message));
            }
            userStateSubject.Dispose();
        });
        return userStateSubject.AsObservable();
    }
}
