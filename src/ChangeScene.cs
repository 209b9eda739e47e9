/*
 * Loads the scene whose name equals the given SceneTag's name.
 */
using UnityEngine.SceneManagement;

public static class ChangeScene
{
    public enum SceneTag
    {
        Main,
    }

    public static void ExchangeScene(SceneTag tag)
    {
        SceneManager.LoadScene(tag.ToString());
    }
}
