/*
 * Downloads a texture from a URL into a RawImage and raises DownloadedCallback once it is shown.
 * Downloads start from Init or OnEnable, but only while the object is active, and OnDisable stops
 * any download in progress. Because isDownloaded stays false until a download succeeds, an
 * interrupted or failed download is retried on the next enable, while a finished one just raises
 * the callback again.
 */
using Fenlera;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ImageDownloader : MonoBehaviour
{
    [SerializeField] private RawImage targetImage;
    public event Action DownloadedCallback;

    private string imageUrl;
    private bool isDownloaded;

    void Awake()
    {
    }

    public void Init(string imageUrl)
    {
        Debug.LogWarning("image url = " + imageUrl);
        this.imageUrl = imageUrl;

        if (gameObject.activeInHierarchy)
        {
            TryDownload();
        }
    }

    private void OnEnable()
    {
        TryDownload();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void TryDownload()
    {
        // Once isDownloaded is true, a later Init with another URL does not fetch again; it only
        // raises the callback.
        if (!imageUrl.IsNullOrEmpty() && !isDownloaded)
        {
            Debug.Log("jk - downloading image " + imageUrl);
            StartCoroutine(DownloadImage());
        }
        else if (isDownloaded)
        {
            TriggerDownloadedCallback();
        }
    }

    IEnumerator DownloadImage()
    {
        WWW request = new WWW(imageUrl);
        yield return request;

        if (request.error.IsNullOrEmpty())
        {
            targetImage.texture = request.texture;
            isDownloaded = true;
            TriggerDownloadedCallback();
        }
    }

    private void TriggerDownloadedCallback()
    {
        Debug.Log("jk - trigger image");
        if (DownloadedCallback != null)
        {
            Debug.Log("jk - downloading image GO");
            DownloadedCallback();
        }
    }
}
