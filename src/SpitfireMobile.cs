/*
 * Mobile provider for iPhone and Android. Initialise builds its parts in dependency order. File
 * persistence comes first, then the queue executor that takes it, then the login listeners that
 * register on that executor, then the request method objects. Last, it runs the completion
 * callback synchronously. The same shared key is passed to both persistence and the executor.
 */
using Syreza;
using DavinciConnector;
using System;
using UnityEngine;

public class SpitfireMobile : SpitfireProvider
{
    private static readonly byte[] s_sharedKey = Encryption.StringToByteArray("0000000000000000000000000000000000000000000000000000000000000000");

    private int m_applicationId;
    private string m_apiUrl;

    public override bool IsSupportedOnPlatform()
    {
        return AppUtils.Platform == RuntimePlatform.IPhonePlayer || AppUtils.Platform == RuntimePlatform.Android;
    }

    public override void Initialise(int applicationId, string apiUrl, Action onCompleted)
    {
        m_applicationId = applicationId;
        m_apiUrl = apiUrl;

        CreatePersistence();
        CreateQueueExecutor();
        SetupListeners();
        CreateRequestMethodClasses();

        if (onCompleted != null)
        { onCompleted(); }
    }

    private void CreatePersistence()
    {
        // Persisted data goes in a spitfire folder under the app's persistent data path.
        Persistence = new FilePersistence(Application.persistentDataPath + "/spitfire/", s_sharedKey);
    }

    private void CreateQueueExecutor()
    {
        QueueExecutor = new QueueExecutor(m_apiUrl, m_applicationId, Persistence, new UnityHttpExecutor(), s_sharedKey);
        QueueExecutor.Version = AppUtils.GetVersion();
        QueueExecutor.Locale = AppUtils.GetPhoneLocale();
        QueueExecutor.DeviceModel = SystemInfo.deviceModel;
        QueueExecutor.OSVersion = SystemInfo.operatingSystem;

        Debug.Log(QueueExecutor.Version);

        // Platform is one of two fixed strings, chosen by the store the Android app was installed
        // from. The user agent pairs a matching fixed prefix with the version.
        if (Syreza.Environment.Instance.AndroidInstalledFrom == AndroidStore.Amazon)
        {
            QueueExecutor.Platform = "amazon";
            QueueExecutor.UserAgent = "Amazon/WordGenius/" + QueueExecutor.Version;
        }
        else
        {
            QueueExecutor.Platform = "android";
            QueueExecutor.UserAgent = "Android/WordGenius/" + QueueExecutor.Version;
        }
    }

    private void CreateRequestMethodClasses()
    {
        Common = new CommonMethods();
        Commerce = new CommerceMethods();
        WordBrainMethods = new WordBrainMethods();
        DavinciEvents = new DavinciEvents();

        UserMethods = new UserMethodsMobile();
        UserMethods.Init();
    }
}
