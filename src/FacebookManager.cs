/*
 * Registers with the system loader as a loadable that depends on Spitfire and counts as loaded
 * once the Facebook helper reports it is initialized. After a successful init, a Facebook session
 * that is logged in while the player has no stored token for business is logged out.
 */
using DavinciConnector;
using Fenlera;
using UnityEngine;

public class FacebookManager : Singleton<FacebookManager>, ILoadableSystem
{
    private void Awake()
    {
        Singleton<SystemLoader>.Instance.RegisterLoadable(this, "FacebookManager");
    }

    public bool IsLoaded()
    {
        return FacebookHelper.IsInitialized;
    }

    public void StartLoad()
    {
        FacebookHelper.Init((bool success) => {
            if (success && FacebookHelper.IsLoggedIn && string.IsNullOrEmpty(Spitfire.UserMethods.Player.facebookTokenForBusiness))
            {
                FacebookHelper.LogOut();
            }
        });
    }

    public ILoadableSystem[] GetDependencies()
    {
        return new ILoadableSystem[]{ Singleton<Spitfire>.Instance };
    }
}
