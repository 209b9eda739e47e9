/*
 * Thin helpers over Resources.Load that add a folder prefix under Resources to the given name.
 */
using UnityEngine;

public class ResManager
{
    public static Object GetConfigsRes(string name)
    {
        return Resources.Load("Config/" + name);
    }
    public static Object GetRes(string path)
    {
        return Resources.Load(path);
    }
    public static Sprite LoadSprite(string spriteName)
    {
        // Loads a prefab from Sprite/<name> rather than a Sprite asset, and returns the sprite set
        // on its SpriteRenderer.
        return Resources.Load<GameObject>("Sprite/" + spriteName).GetComponent<SpriteRenderer>().sprite;
    }

}
