/*
 * Shortens a URL through the Google URL Shortener web API without blocking. Shorten checks the
 * callback and GameCore.Instance, then starts a coroutine that POSTs a JSON body holding the long
 * URL, waits for the WWW request, and reads "id" from the JSON reply. The callback gets (true,
 * short URL) on success, and (false, original URL) on a request error, a reply without an id or a
 * missing GameCore instance. A null callback is only logged, and no request is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using LitJson;

namespace Common
{
    public static class GoogleUrlShortener
    {
        private static readonly string API_URL = "https://www.googleapis.com/urlshortener/v1/url";

        private static IEnumerator Shorten_Routine(string url, Action<bool, string> callback) 
        {
            // The URL is inserted into the JSON text as it is and the body is encoded as ASCII.
            byte[] requestPayload = Encoding.ASCII.GetBytes("{ \"longUrl\": \"" + url + "\" }");
            Dictionary<string, string> requestHeaders = new Dictionary<string, string>() { { "Content-Type", "application/json" } };
            
            UnityEngine.WWW request = new UnityEngine.WWW(API_URL, requestPayload, requestHeaders);
            
            // Yielding the WWW object resumes the coroutine once the request has finished.
            yield return request;
            
            bool success = false;
            // Defaults to the input so every failure path hands back the original URL.
            string result = url;
            
            if (false == string.IsNullOrEmpty(request.error))
            {
                Log.e("Failed to shorten URL: " + request.error);
            }
            else
            {
                JsonData json = JsonMapper.ToObject(request.text);
                string json_id = json.getObject<string>("id");
                
                if (string.IsNullOrEmpty(json_id))
                {
                    // A reply without "id" is treated as a failure and its "error" field is
                    // logged.
                    string json_error = json.getObject<string>("error");
                    Log.e("Failed to shorten URL: {0}", json_error);
                }
                else
                {
                    success = true;
                    result = json_id;
                }
            }
            
            callback.Invoke(success, result);
        }

	    public static void Shorten(string url, Action<bool, string> callback)
	    {
            if (null == callback)
            {
                Log.e("Failed to shorten URL: Callback is null!");
                return;
            }
                
            if (null == GameCore.Instance)
            {
                Log.e("Failed to shorten URL: GameCore instance is null!");
                callback.Invoke(false, url);
                return;
            }
            
            GameCore.Instance.StartCoroutine(Shorten_Routine(url, callback));
	    }
    }
}
