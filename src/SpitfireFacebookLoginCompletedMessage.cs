/*
 * Carries the result of a Facebook login: whether it succeeded, any error and the session user.
 */
using Facebook.Unity;
using Fenlera;
using UnityEngine;
using DavinciConnector;

public class SpitfireFacebookLoginCompletedMessage
{
    public bool isLoggedIn;
    public Error Error;
    public SessionUser User;
}
