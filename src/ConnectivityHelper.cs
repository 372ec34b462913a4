using UnityEngine;

public static class ConnectivityHelper
{
    public static bool HasInternetConnection
    {
        // Any connected network counts; no server is contacted, so a reachable network may still
        // have no working internet.
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }
}
