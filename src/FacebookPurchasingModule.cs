/*
 * Registers a store named "Facebook" with the purchasing configuration, using a FacebookStore on
 * WebGL and null on every other platform.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class FacebookPurchasingModule : AbstractPurchasingModule 
{
    public override void Configure () 
    {
        this.RegisterStore("Facebook", InstantiateMyStore());
    }

    private IStore InstantiateMyStore() {
        if (AppUtils.Platform == RuntimePlatform.WebGLPlayer) {
            return new FacebookStore();
        }
        return null;
    }
}
