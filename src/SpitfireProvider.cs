using DavinciConnector;
using UnityEngine;

/// <summary>
/// Base for platform connectors. Spitfire uses the first provider in its list whose
/// IsSupportedOnPlatform returns true.
/// </summary>
public abstract class SpitfireProvider : MonoBehaviour
{
    public QueueExecutor QueueExecutor { get; protected set; }

    public IPersistence Persistence { get; protected set; }

    public UserMethods UserMethods { get; protected set; }

    public CommerceMethods Commerce { get; protected set; }

    public CommonMethods Common { get; protected set; }

    public WordBrainMethods WordBrainMethods { get; protected set; }

    public DavinciEvents DavinciEvents { get; protected set; }

    /// <summary>
    /// Defaults to false, so a subclass that does not override this is never selected.
    /// </summary>
    public virtual bool IsSupportedOnPlatform()
    {
        return false;
    }

    public virtual void Initialise(int applicationId, string apiUrl, System.Action onCompleted) { }

    protected void SetupListeners()
    {
        QueueExecutor.ListenToRequests(
            // Listen to responses to certain requests - we can handle them all in one go here if we like (as long as the user ID and session details are passed through in the JSON data
            OnLogin
            , typeof(RequestLogin)
            , typeof(RequestRegister)
            , typeof(RequestFacebookLogin));
    }

    protected void OnLogin(System.Type request, Response response)
    {
        // The cast assumes all three login-type requests answer with a SessionUser. Any other
        // response type would throw here.
        SessionUser session = (SessionUser)response;

        QueueExecutor.UserId = session.userId;
        QueueExecutor.Session = session.session;

        // Session details are set before replaying persisted requests so those requests go out
        // with the new user and session.
        QueueExecutor.QueuePersistedRequests();

        Commerce.InitOnLogin();
        Common.InitOnLogin();

        QueueExecutor.QueueRequest(new StateRequest());
        Commerce.RequestPurchaseHistory();
    }
}
