/*
 * Singleton front end to the backend connector. On Awake it registers with SystemLoader and
 * declares Localization as its dependency. StartLoad then picks the first provider in m_providers
 * that supports the current platform and initialises it with the application ID and API URL. The
 * provider's completion callback sets m_loaded, and from then on Update pumps the queue executor
 * every frame. The static accessors all forward to the selected provider.
 */
using DavinciConnector;
using Fenlera;
using UnityEngine;

public class Spitfire : Singleton<Spitfire>, ILoadableSystem
{

    void Awake()
    {
        SystemLoader.Instance.RegisterLoadable(this, "Spitfire");
    }

    void Update()
    {
        // Until loading completes the queue is left alone; with no provider selected, the
        // QueueExecutor accessor would dereference null.
        if (m_loaded == false)
        { return; }

        QueueExecutor.Update();
    }

    [Tooltip("Davinci game ID. E.g. WordBrain is 7")]
    [SerializeField] private int m_applicationId = 7;

    [Tooltip("Do we want to use the production server? Otherwise use staging")]
    [SerializeField] private bool m_useProduction = false;

    [Tooltip("Do we want to disable connectivity to the server?")]
    [SerializeField] private bool m_disableServerConnection = false;

    public bool UseProduction
    {
        get { return m_useProduction; }
        set { m_useProduction = value; }
    }

    [SerializeField] private SpitfireProvider[] m_providers = null;
    private SpitfireProvider m_currentProvider;

    private bool m_loaded;

    public static QueueExecutor QueueExecutor { get { return Instance.m_currentProvider.QueueExecutor; } }

    public static IPersistence Persistence { get { return Instance.m_currentProvider.Persistence; } }

    public static UserMethods UserMethods { get { return Instance.m_currentProvider.UserMethods; } }

    public static CommerceMethods Commerce { get { return Instance.m_currentProvider.Commerce; } }

    public static CommonMethods Common { get { return Instance.m_currentProvider.Common; } }

    public static WordBrainMethods WordBrainMethods { get { return Instance.m_currentProvider.WordBrainMethods; } }

    public static DavinciEvents DavinciEvents { get { return Instance.m_currentProvider.DavinciEvents; } }

    private string GetAPIURL()
    {
        // Disabling the connection takes priority over the production flag and yields an empty
        // URL.
        if (m_disableServerConnection == true)
        {
            return string.Empty;
        }
        if (m_useProduction == true)
        {
            Debug.Log("----- DAVINCI PRODUCTION -----");
            return "https://prod.backend.example/api/";
        }
        else
        {
            Debug.Log("===== DAVINCI STAGING =====");
            return "https://test.backend.example/api/";
        }
    }

    public bool IsLoaded()
    {
        return m_loaded;
    }

    public void StartLoad()
    {
        // The order of m_providers decides priority, because the loop stops at the first supported
        // provider.
        foreach (SpitfireProvider provider in m_providers)
        {
            if (provider.IsSupportedOnPlatform() == true)
            {
                m_currentProvider = provider;
                m_currentProvider.Initialise(m_applicationId, GetAPIURL(), () =>
                {
                    m_loaded = true;
                });
                break;
            }
        }
        // With no supported provider, m_loaded stays false, so Update never runs the queue and the
        // static accessors throw.
        if (m_currentProvider != null)
        {
            Debug.Log("Spitfire provider selected: " + m_currentProvider);
        }
        else
        {
            Debug.Log("NO SPITFIRE PROVIDER FOUND!");
        }
    }

    public ILoadableSystem[] GetDependencies()
    {
        return new ILoadableSystem[]
        {
            Localization.Instance
        };
    }
}
