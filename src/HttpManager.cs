/*
 * Uploads the whole UserDataManager instance as JSON in a GET query string. The address is the
 * config resource "server" url followed by the HTTPTYPE name. Only a success status whose body is
 * exactly "OK" counts as an answer that triggers EventType.UpdateData; any other outcome becomes a
 * log line.
 */
using UnityEngine;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using Newtonsoft.Json;

/// <summary>
/// Sends the player's data to the game server. Answers arrive on a pool thread and are handed to
/// the main thread in Update.
/// </summary>
public class HttpManager : MonoBehaviour
{
    [Serializable]
    class ServerSetting
    {
        public string url;
    }

    static HttpManager mInstance;
    /// <summary>
    /// One HttpClient is shared by every request.
    /// </summary>
    static readonly HttpClient mClient = new HttpClient();

    // null for an OK answer, otherwise the failure to log.
    readonly ConcurrentQueue<string> mAnswers = new ConcurrentQueue<string>();

    public static HttpManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameObject("HttpManager").AddComponent<HttpManager>();
                DontDestroyOnLoad(mInstance.gameObject);
            }
            return mInstance;
        }
    }

    public async void HttpGet(HTTPTYPE type)
    {
        try
        {
            var setting = JsonUtility.FromJson<ServerSetting>((ResManager.GetConfigsRes("server") as TextAsset).text);
            var json = JsonConvert.SerializeObject(UserDataManager.instance);
            // The JSON is escaped into the data parameter, and the enum name goes straight after
            // the url, so the url must end where the path name begins.
            var response = await mClient.GetAsync(setting.url + type + "?data=" + Uri.EscapeDataString(json));
            var body = await response.Content.ReadAsStringAsync();
            // A failure is recorded as the numeric status and the body, for example "500 "
            // followed by the text.
            mAnswers.Enqueue(response.IsSuccessStatusCode && body == "OK" ? null : string.Format("{0} {1}", (int)response.StatusCode, body));
        }
        catch (Exception e)
        {
            // A missing config, a serialization error or a network failure ends up here, so
            // nothing escapes the async void method.
            mAnswers.Enqueue(e.Message);
        }
    }

    void Update()
    {
        string error;
        // All queued answers are handled each frame in arrival order, one UpdateData notification
        // per OK answer.
        while (mAnswers.TryDequeue(out error))
        {
            if (error == null)
            {
                EventMgr.Notify(EventType.UpdateData);
            }
            else
            {
                Debug.Log("HttpGet failed: " + error);
            }
        }
    }
}
