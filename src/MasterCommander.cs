/*
 * Extends the base commander to show the server sync indicator when a login request passes through
 * the queue executor and hide it when a state request is answered, then runs the base startup.
 * Both listeners are registered before the base Start begins.
 */
using UnityEngine;
using System.Collections;
using Syreza;
using Fenlera;

public class MasterCommander : MasterCommanderBase {
    [SerializeField]
    private ServerSyncIndicator m_serverSyncIndicator;
    public ServerSyncIndicator SyncIndicator { get { return m_serverSyncIndicator; } }

    public new static MasterCommander Instance { get { return (MasterCommander)Singleton<MasterCommanderBase>.Instance; } }

    protected override void Awake() {
        base.Awake();
    }

    protected override IEnumerator Start() {
        // Any of the three login request types shows the indicator.
        Spitfire.QueueExecutor.ListenToRequests((request, response) => {
            Debug.Log("# Server sync started with: " + request.ToString());
            m_serverSyncIndicator.Show();
        }, typeof(DavinciConnector.RequestLogin), typeof(DavinciConnector.RequestFacebookLogin), typeof(DavinciConnector.RequestDeviceLogin));

        // This will hide server sync indicator whenever a StateRequest or SyncUserStateRequest is answered (read for new state or sync return state call)
        Spitfire.QueueExecutor.ListenToRequests((request, response) => {
            Debug.Log("# Server sync complete with: " + request.ToString());
            m_serverSyncIndicator.Hide();
        }, typeof(StateRequest), typeof(SyncUserStateRequest));

		// Runs base.Start as its own coroutine so its yields don't hold up this one, then waits
		// one frame.
		StartCoroutine(base.Start());
		yield return null;
	}
}
