/*
 * Keeps a Text showing the player's hint count. It refreshes the count when the component is
 * enabled and after any balance, hint deposit, hint use or wallet sync request completes.
 */
using Fenlera;
using UnityEngine;
using DavinciConnector;

public class HintAmountController : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake and protected so subclasses can format the same Text differently.
    /// </summary>
    protected UnityEngine.UI.Text m_hintText;

    private void Awake()
    {
        m_hintText = GetComponent<UnityEngine.UI.Text>();
    }

    private void Start()
    {
        Spitfire.QueueExecutor.ListenToRequests((System.Type request, Response response) =>
        {
            UpdateHintText();
        },
        typeof(RequestGetBalance),
        typeof(DepositHintsRequest),
        typeof(UseHintRequest),
        typeof(SyncWalletsRequest));
    }

    private void OnEnable()
    {
        UpdateHintText();
    }

    public virtual void UpdateHintText()
    {
        m_hintText.text = Singleton<UserProperties>.Instance.playerProgress.hints.ToString();
    }
}
