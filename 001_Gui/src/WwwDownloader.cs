/*
 * Fetches bytes in one of two ways. When forced or running in the web player, it uses Unity's WWW
 * in a coroutine. Otherwise it treats the url as a local file path and reads it synchronously.
 * Results reach the caller only through the optional callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

public class WwwDownloader : MonoBehaviour
{
    public WwwDownloader()
    {
    }

    public void download(string url, bool forceWWW)
    {
        download(url, forceWWW, null);
    }

    /// <param name="callback">byte[] downloadedData</param>
    public void download(string url, bool forceWWW, Action<byte[]> callback)
    {
        if (forceWWW || Application.isWebPlayer)
        {
            // Appends a nocache parameter with the current tick count; "a.txt" becomes
            // "a.txt?nocache=<ticks>", and a URL that already has a query gets "&" instead.
            url += string.Format("{0}nocache={1}", (url.Contains("?") ? "&" : "?"), DateTime.Now.Ticks);
            StartCoroutine(_downloadingCoroutine(url, callback));
        }
        else
        {
            string filePath = url;
            // When the file is missing only a warning is logged and the callback is never invoked.
            if (File.Exists(filePath))
            {
                Stream file = File.OpenRead(filePath);
                byte[] data = new byte[file.Length];
                file.Read(data, 0, data.Length);
                file.Close();
                if (callback != null)
                {
                    callback(data);
                }
            }
            else
            {
                Log.w("File not found: " + filePath);
            }
        }
    }

    private IEnumerator _downloadingCoroutine(string url, Action<byte[]> callback)
    {
        WWW www = new WWW(url);
        float timeStart = Time.realtimeSinceStartup;
        const float timeout = 10f;
        float progress = 0;
        // Polls every 0.5 s. The 10 s timeout restarts whenever progress changes, so only a
        // download that makes no progress for 10 s is abandoned.
        while (www != null && !www.isDone)
        {
            if (progress != www.progress)
            {
                timeStart = Time.realtimeSinceStartup;
                progress = www.progress;
            }
            if (Time.realtimeSinceStartup - timeStart < timeout)
            {
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                Log.e("Request timeout reached");
                www = null;
            }
        }

        // The callback gets null on timeout or error and must handle it.
        byte[] data = www != null && string.IsNullOrEmpty(www.error) ? www.bytes : null;
        if (callback != null)
        {
            callback(data);
        }
    }

}
