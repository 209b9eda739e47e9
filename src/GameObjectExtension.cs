/*
 * Sets one layer on a GameObject and then, recursively, on every descendant, parent before
 * children.
 */
using UnityEngine;

public static class GameObjectExtension
{
    public static void SetLayer(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetLayer(layer);
        }
    }
}
