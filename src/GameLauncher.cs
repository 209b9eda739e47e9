using UnityEngine;
using QFramework;

/// <summary>
/// Starts the game: configs, SDK, music, the player's current level and the loading title over it.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    void Start()
    {
        ConfigManager.LoadData();
        SDKManager.instance.InitSdk();
        if (AudioManager.Instance.MusicSize != 0)
        {
            AudioManager.Instance.PlayBG("bgm");
        }
        EventMgr.Notify((int)GameEvent.OpenStage, UserDataManager.instance.GetCurLevel(), false, false);
        // The loading screen closes when the server answers FlushPlayer (EventType.UpdateData).
        UIMgr.OpenPanel<UIGameBeginPanel>(new UIGameBeginPanelData { isShowBtns = false });
        HttpManager.Instance.HttpGet(HTTPTYPE.FlushPlayer);
    }
}
