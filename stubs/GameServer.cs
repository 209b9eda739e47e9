// Stand-in for the game's server: stores the player data HttpManager sends (GET {url}{type}?data=json) and answers OK.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using UnityEngine;

public static class GameServer
{
    [Serializable]
    public class Setting
    {
        public string url;
    }

    public static readonly ConcurrentDictionary<string, string> Stored = new ConcurrentDictionary<string, string>();
    public static int Requests => requests;
    static int requests;
    static bool started;

    public static void Start()
    {
        if (started)
        {
            return;
        }
        started = true;
        string url = JsonUtility.FromJson<Setting>(Resources.Load<TextAsset>("Config/server").text).url;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        try
        {
            listener.Start();
        }
        catch (HttpListenerException e)
        {
            Debug.Log($"GameServer: {url} is already served by another process ({e.Message})");
            return;
        }
        Debug.Log("GameServer: serving " + url);
        int basePath = new Uri(url).AbsolutePath.Length;
        new Thread(() => Serve(listener, basePath)) { IsBackground = true, Name = "GameServer" }.Start();
    }

    static void Serve(HttpListener listener, int basePath)
    {
        byte[] ok = Encoding.UTF8.GetBytes("OK");
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            string raw = ctx.Request.RawUrl;
            int q = raw.IndexOf('?');
            Stored[ctx.Request.Url.AbsolutePath.Substring(basePath)] = HttpUtility.ParseQueryString(q < 0 ? "" : raw.Substring(q))["data"];
            Interlocked.Increment(ref requests);
            ctx.Response.ContentLength64 = ok.Length;
            ctx.Response.OutputStream.Write(ok, 0, ok.Length);
            ctx.Response.Close();
        }
    }
}
