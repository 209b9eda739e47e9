/*
 * When the game starts, it switches to the Main scene unless the active scene is already Main or
 * is named Test.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitializeOnLoad : MonoBehaviour
{
    [RuntimeInitializeOnLoadMethod]
    static void Initialize()
    {
        // The scene name is read from the enum member's name, so the enum member and the scene
        // name must match.
        string name = System.Enum.GetName(typeof(ChangeScene.SceneTag), ChangeScene.SceneTag.Main);
        if (SceneManager.GetActiveScene().name == name || SceneManager.GetActiveScene().name == "Test")
        {
            return;
        }

        ChangeScene.ExchangeScene(ChangeScene.SceneTag.Main);


    }
}
