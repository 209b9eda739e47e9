/*
 * Takes purchase and rewarded-video results and turns them into game state. Purchase JSON is
 * parsed, and buying the ad-removal product sets RemoveAd on the user data. A completed rewarded
 * video is counted first. It is then routed by the reward type that SDKManager stored when it
 * showed the video, which fires a game event and usually sends a tracking point.
 */
using UnityEngine;

public class SDKCallback : MonoBehaviour
{
    public string purchaseData;
    void Start()
    {

    }

    void Update()
    {

    }
    public void OnPaySuccess(string data)
    {
        Debug.Log("SDKManager OnPaySuccess data = " + data);
        // The raw JSON goes into this object's own purchaseData field. Only productId "remove.ad"
        // changes state: it sets RemoveAd to 1, which makes SDKManager.InterstitalVideoClick
        // return early from then on.
        purchaseData = data;

        PurchaseDataStruct result = JsonUtility.FromJson<PurchaseDataStruct>(data);
        Debug.Log("SDKManager OnPaySuccess ProductId = " + result.productId);
        if (result.productId == "remove.ad")
        {
            UserDataManager.instance.RemoveAd = 1;
        }
    }
    public void OnQuerySubsProducts(string data)
    {
        // Only logs the parsed product id and purchase time; nothing is stored.
        Debug.Log("SDKManager OnQuerySubsProducts data = " + data);

        PurchaseDataStruct result = JsonUtility.FromJson<PurchaseDataStruct>(data);
        Debug.Log("SDKManager OnQuerySubsProducts ProductId = " + result.productId + " purchaseTime = " + result.purchaseTime);
    }
    public void OnRewardVideoFail()
    {
        Debug.Log("SDKManager OnRewardVideoFail");
    }
    public void OnRewardVideoComplete()
    {
        Debug.Log("SDKManager OnRewardVideoComplete");

        // The pre-increment stores the new count and reports it, so the first completed video
        // reports 1.
        SDKManager.instance.UserPropertyClick("user_rvc", ++UserDataManager.instance.CallbackVideoNum);

        // rewardVideoType was written by the most recent RewardVideoClick that actually showed a
        // video. Other enum values are only counted and logged here.
        switch (SDKManager.instance.rewardVideoType) 
        {
            case RewardVideoType.dayReward:
                Debug.Log("SDKManager OnRewardVideoComplete_dayReward");
                EventMgr.Notify(EventDefine.OnRewardVideoComplete_dayReward);
                break;
            case RewardVideoType.gameOver:
                Debug.Log("SDKManager OnRewardVideoComplete_gameOver");
                // dayReward sends no tracking point. The other three cases send play_rv with a tag
                // for where the video came from.
                EventMgr.Notify<bool>(EventDefine.OnRewardVideoComplete_gameOver, false);
                SDKManager.instance.SendPointClick("play_rv", new play_rv_point()
                {
                    level_num = UserDataManager.instance.CurViewStageId,
                    from = "shuffle"
                });
                break;
            case RewardVideoType.noItem:
                Debug.Log("SDKManager OnRewardVideoComplete_noItem");
                EventMgr.Notify(EventDefine.OnRewardVideoComplete_noItem);
                SDKManager.instance.SendPointClick("play_rv", new play_rv_point()
                {
                    level_num = UserDataManager.instance.CurViewStageId,
                    from = "add_hint"
                });
                break;
            case RewardVideoType.dayStage:
                Debug.Log("SDKManager OnRewardVideoComplete_dayStage");
                EventMgr.Notify(EventDefine.OnRewardVideoComplete_dayStage);
                SDKManager.instance.SendPointClick("play_rv", new play_rv_point()
                {
                    level_num = ConfigManager.StageConfig.GetIdByDateTime(UserDataManager.instance.CurDaily_DateTime),
                    from = "daily"
                });
                break;
        }
    }
    public void OnConfigConstant(string configConstant)
    {
    }
}
