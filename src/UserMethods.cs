/*
 * Holds the player record in persistence and merges server user state into local progress. Init
 * subscribes to StateRequest and SyncUserStateRequest responses, so each state the server returns
 * is passed to UpdateUserState. That method soft-updates brain size, per-pack progress and used
 * hints on the shared PlayerProgress and then saves UserProperties. Subclasses extend Init with
 * their own login flow.
 */
using System;
using DavinciConnector;
using Fenlera;
using UnityEngine;
using UniRx;

public class UserMethods {

    private static readonly string PersistencePlayer = "player";

    /// <summary>
    /// Reads and writes straight through persistence: each get returns the stored record, or null
    /// when none exists, and only subclasses can set it.
    /// </summary>
    public SessionUser Player {
        get {
            return Spitfire.Persistence.Get<SessionUser>(PersistencePlayer,null);
        } protected set {
            Spitfire.Persistence.Put(PersistencePlayer, value);
        }
    }

    public bool IsLoggedIn {
        // Logged in means the executor exists and holds both a non-zero user id and a session.
        get { return Spitfire.QueueExecutor != null && Spitfire.QueueExecutor.UserId != 0 && Spitfire.QueueExecutor.Session != null;}
    }

	public virtual void Init() {
        Spitfire.QueueExecutor.ListenToRequests((type, response) => {
            StateResponse stateResponse = response as StateResponse;
            if (stateResponse != null)
            {
                UpdateUserState(stateResponse.State);
            }
        }, typeof(StateRequest), typeof(SyncUserStateRequest));
    }

    public void UpdateUserState(ServerUserStateModel state)
    {
        if (state == null)
        {
            return;
        }

        PlayerProgress playerProgress = Singleton<UserProperties>.Instance.playerProgress;
        Debug.Log("log playerProgress currentpack: " + playerProgress.GetCurrentPack() + " currentLevelInPack: " + playerProgress.GetCurrentLevelInPack());
        
        // The Soft* calls leave the merge decision to PlayerProgress instead of assigning server
        // values directly.
        playerProgress.SoftUpdateBrainSize(state.BrainSize);

        if (state.Progress != null)
        {
            foreach (ServerProgressModel sProgress in state.Progress)
            {
                Progress loadedProgress = new Progress(sProgress);
                playerProgress.SoftUpdateProgress(loadedProgress);
                Debug.Log("log p currentpack: " + sProgress.CurrentPack + " currentLevelInPack: " + sProgress.CurrentLevelInPack);
            }
        }

        if (state.UsedHints != null)
        {
            foreach (ServerUsedHintsModel usedHint in state.UsedHints)
            {
                UsedHint hint = new UsedHint(usedHint.Language, usedHint.Pack, usedHint.LevelInPack, usedHint.UsedHints);
                hint.language = usedHint.Language;
                hint.pack = usedHint.Pack;
                hint.level = usedHint.LevelInPack;
                hint.usedHints = usedHint.UsedHints;
                playerProgress.SoftUpdateUsedHints(hint);
            }
        }

        // update all of the user properties that didn't get updated
        Singleton<UserProperties>.Instance.Save();
    }

    /// <summary>
    /// Sets the tokens on the stored player and sends them. Player must already be stored, since a
    /// null record would throw on the first assignment.
    /// </summary>
    public void RequestRegisterPushNotificationToken(string deviceToken, string firebaseToken)
    {
        SessionUser user = Player;
        user.deviceToken = deviceToken;
        user.firebaseToken = firebaseToken;
        Spitfire.QueueExecutor.QueueRequest<SessionUser>(new RequestRegisterPushId { user = user });
    }
}
