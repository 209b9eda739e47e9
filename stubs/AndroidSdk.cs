// Stand-in for Unity's AndroidJavaClass/AndroidJavaObject and the Android ad/billing/analytics SDK they reach.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal AndroidJavaObject() { }

        public void Call(string method, params object[] args) => Invoke(method, args);

        /// <summary>
        /// The result is only cast, unlike Unity, which converts the Java return value, so a type
        /// that does not match throws InvalidCastException.
        /// </summary>
        public T Call<T>(string method, params object[] args) => (T)Invoke(method, args);

        // The game has one bridge object: every call goes to the SDK stand-in's method of that name.
        static object Invoke(string method, object[] args) =>
            (typeof(SdkBridge).GetMethod(method, BindingFlags.Public | BindingFlags.Static)
                ?? throw new MissingMethodException(nameof(SdkBridge), method)).Invoke(null, args);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// className is ignored here, unlike Unity, which finds that Java class.
        /// </summary>
        public AndroidJavaClass(string className) { }

        /// <summary>
        /// Only currentBridge exists here, and it gives a new object on every read, unlike Unity,
        /// which reads any static Java field by name.
        /// </summary>
        public T GetStatic<T>(string field) =>
            field == "currentBridge" ? (T)(object)new AndroidJavaObject() : throw new MissingFieldException(field);
    }
}

// The SDK stand-in: ads always filled, billing never pays; what the game asks for is recorded for tests.
public static class SdkBridge
{
    public static bool Started;
    public static int RewardVideos, Interstitials;
    public static bool BannerShown;
    public static string BannerPos;
    public static readonly List<(string Key, string Json)> Points = new List<(string, string)>();
    public static readonly List<(string Key, string Value)> UserProperties = new List<(string, string)>();
    public static readonly List<(string Method, string Json)> Billing = new List<(string, string)>();

    public static void start_sdk() { Started = true; UnityEngine.Debug.Log("SDK: started"); }
    public static bool isRewardVideoReady() => true;
    public static bool isInterstitialReady() => true;
    public static bool isBannerReady() => true;

    public static void showRewardVideo()
    {
        RewardVideos++;
        UnityEngine.Debug.Log("SDK: reward video shown");
        SdkBridgeTicker.Get().Pending.Add(UnityEngine.Time.time);
    }

    public static void showInterstitialAD() { Interstitials++; UnityEngine.Debug.Log("SDK: interstitial shown"); }
    public static void showAdsBanner(string pos) { BannerShown = true; BannerPos = pos; UnityEngine.Debug.Log("SDK: banner shown at " + pos); }
    public static void hideAdsBanner() { BannerShown = false; UnityEngine.Debug.Log("SDK: banner hidden"); }
    public static void sendPointEvent(string key, string json) { Points.Add((key, json)); UnityEngine.Debug.Log($"SDK: point {key} {json}"); }
    public static void setUserProperty(string key, string value) { UserProperties.Add((key, value)); UnityEngine.Debug.Log($"SDK: user property {key}={value}"); }
    public static void googlePayForProduct(string json) => Bill(nameof(googlePayForProduct), json);
    public static void googleSubForProduct(string json) => Bill(nameof(googleSubForProduct), json);
    public static void googleQueryPayProducts() => Bill(nameof(googleQueryPayProducts), null);
    public static void ConsumePurchase(string data) => Bill(nameof(ConsumePurchase), data);

    static void Bill(string method, string json)
    {
        Billing.Add((method, json));
        UnityEngine.Debug.Log($"SDK: {method} {json} (no payment here: nothing answers)");
    }
}

// Hidden object that delivers each reward video's completion on a frame after the one it was asked in.
public class SdkBridgeTicker : UnityEngine.MonoBehaviour
{
    static SdkBridgeTicker instance;
    internal readonly List<float> Pending = new List<float>();

    internal static SdkBridgeTicker Get()
    {
        if (instance == null)
        {
            instance = new UnityEngine.GameObject("~SdkBridge").AddComponent<SdkBridgeTicker>();
        }
        return instance;
    }

    void Update()
    {
        float now = UnityEngine.Time.time;
        int due = Pending.RemoveAll(t => t < now);
        for (int i = 0; i < due; i++)
        {
            UnityEngine.GameObject cb = UnityEngine.GameObject.Find("SDKCallback");
            if (cb != null)
            {
                cb.SendMessage("OnRewardVideoComplete");
            }
            else
            {
                UnityEngine.Debug.Log("SDK: no SDKCallback object for OnRewardVideoComplete");
            }
        }
    }
}
