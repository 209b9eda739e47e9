/*
 * Connects the game to a native Android bridge object. InitSdk looks up a static bridge instance
 * and starts it. After that, methods forward ad, purchase and analytics requests to the bridge by
 * method name. The ad and tracking methods return early, or report false, while the bridge is
 * unset, so calling them before InitSdk does nothing. Tracking points and product data are sent as
 * JSON built by JsonUtility, so public field names become the JSON keys.
 */
using System;
using UnityEngine;

[Serializable]
public class SDKPoint //打点基类
{
    
}
[Serializable]
public class enter_level_point : SDKPoint
{
    public int level_num;
}
[Serializable]
public class complete_level_point : SDKPoint
{
    public int level_num;
}
[Serializable]
public class failure_amt_point : SDKPoint
{
    public int level_num;
}
[Serializable]
public class hint_amt_point : SDKPoint
{
    public int level_num;
}
[Serializable]
public class play_rv_point : SDKPoint
{
    public int level_num;
    public string from;
}

[Serializable]
public class GooglePayProduct
{
    public string productId; //内购商品id
    public int time;
    public string name; //内购商品名称
    public int groupIndex;
}

public class SDKManager : BaseSingleton<SDKManager>
{
    /// <summary>
    /// Written only when a rewarded video is actually shown. SDKCallback.OnRewardVideoComplete
    /// reads it to decide which reward to grant.
    /// </summary>
    public RewardVideoType rewardVideoType;

    private AndroidJavaClass jc;
    /// <summary>
    /// The bridge's static currentBridge instance. It stays null until InitSdk runs, and the guard
    /// checks test for that.
    /// </summary>
    private AndroidJavaObject jo;

    public string purchaseData;

    public void InitSdk()
    {
        Debuger.Log("===========初始化（SDK）系统=============");
        jc = new AndroidJavaClass("com.garrorio.puzzle.classic.mahjong.SylariaNativeBridge");
        // The static field must already be set on the native side, or jo stays null or the call
        // fails.
        jo = jc.GetStatic<AndroidJavaObject>("currentBridge");
        jo.Call("start_sdk");
        Debuger.Log("----------（SDK）系统初始化完成-------------");
    }

    public bool IsVideoFill()
    {
        if (jo == null)
        {
            return false;
        }
        return jo.Call<bool>("isRewardVideoReady");
    }

    public bool IsInterstitalFill()
    {
        if (jo == null)
        {
            return false;
        }
        return jo.Call<bool>("isInterstitialReady");
    }
    public bool IsBannerFill()
    {
        if (jo == null)
        {
            return false;
        }
        return jo.Call<bool>("isBannerReady");
    }
    public void ConsumePurchase()
    {
        if (jo == null)
        {
            return;
        }
        jo.Call("ConsumePurchase", purchaseData);
    }

    //奖励视频
    public void RewardVideoClick(RewardVideoType type)
    {
        Debuger.Log("RewardVideoClick");
        // The click is counted and reported before the fill check, so requests made with no video
        // ready are still counted.
        UserPropertyClick("user_rv", ++UserDataManager.instance.ClickVideoNum);
        if (IsVideoFill())
        {
            jo.Call("showRewardVideo");
            // If no video is ready, the type stays as it was at the previous successful show.
            rewardVideoType = type;
        }
        else
        {
            Debug.Log("load Reward Video fail");
        }
    }
    //插屏视频
    public void InterstitalVideoClick()
    {
        // Stage 1 and earlier, and players who removed ads, get no interstitial. These checks come
        // before the counter, so those cases are not counted. A missing bridge is checked only
        // after counting.
        if (UserDataManager.instance.CurViewStageId <= 1)
        {
            return;
        }
        if (UserDataManager.instance.RemoveAd == 1)
        {
            return;
        }
        Debuger.Log("InterstitalVideoClick");
        UserPropertyClick("user_int", ++UserDataManager.instance.ShowInterstitalVideoNum);
        if (jo == null)
        {
            return;
        }
        jo.Call("showInterstitialAD");
    }
    //BANNER视频
    public void BannerClick(string pos)
    {
        Debuger.Log("BannerVideoClick");
        // The banner is shown only when the bridge reports one is ready; otherwise the call does
        // nothing.
        if (IsBannerFill())
        {
            jo.Call("showAdsBanner", pos);
        }
    }
    //隐藏BANNER
    public void HideBanner()
    {
        Debuger.Log("Hide_BannerVideoClick");
        if (jo == null)
        {
            return;
        }
        jo.Call("hideAdsBanner");
    }
    //内置打点
    public void SendPointClick(string key, SDKPoint point)
    {
        Debuger.Log("SendPointClick");
        if (jo == null)
        {
            return;
        }
        // For example, play_rv_point with level 3 from daily becomes
        // {"level_num":3,"from":"daily"}.
        string jsonPoint = JsonUtility.ToJson(point);

        jo.Call("sendPointEvent", key, jsonPoint);
    }
    //用户属性打点
    public void UserPropertyClick(string key, int value)
    {
        Debuger.Log("UserPropertyClick");
        if (jo == null)
        {
            return;
        }
        // Values are sent as strings; 5 becomes "5".
        jo.Call("setUserProperty", key, value.ToString());
    }



    public void SubClick()
    {
        Debuger.Log("SubClick");
        GooglePayProduct data = new GooglePayProduct { productId = "quiz.sub.1month.9.99", time = GetCurrentTime(), name = "SUBCRIPTION 1 MONTH", groupIndex = 0 };
        string json = JsonUtility.ToJson(data);
        jo.Call("googleSubForProduct", json);
    }
    public void GooglePayClick()
    {
        Debuger.Log("GooglePayClick");
        GooglePayProduct data = new GooglePayProduct { productId = "remove.ad", time = GetCurrentTime(), name = "Remove Ads", groupIndex = 0 };
        string json = JsonUtility.ToJson(data);
        jo.Call("googlePayForProduct", json);
    }

    public void CheckPayProductClick()
    {
        Debuger.Log("CheckPayProductClick");
        jo.Call("googleQueryPayProducts");
    }

    /// <summary>
    /// Gives whole seconds since 1970 as an int, with fractional seconds cut off by the cast.
    /// </summary>
    private int GetCurrentTime()
    {
        DateTime nowTime = DateTime.Now;
        // TimeZone.ToLocalTime treats the unspecified 1970 value as UTC and shifts it to local
        // time. Subtracting it from local DateTime.Now therefore measures from the UTC epoch.
        DateTime unixStartTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));//unix系统认为的开始时间
        int unixTime = (int)(nowTime - unixStartTime).TotalSeconds;
        return unixTime;
    }
}
