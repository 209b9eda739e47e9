using UnityEngine;

/// <summary>
/// Draws a stage's layout as a small texture: one white mark per tile on a clear ground.
/// </summary>
public class CreateTextureManager
{
    public static readonly CreateTextureManager Instance = new CreateTextureManager();

    // Pixels per half-tile step; a tile spans two steps each way.
    const int mStepPixels = 2;

    public Texture2D CreateATexture(int configId)
    {
        var set = ConfigManager.StageConfig.GetItemByKey(configId).Set;
        int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue;
        for (int i = 0; i < set.Count; i += 3)
        {
            minX = Mathf.Min(minX, set[i + 1]);
            maxX = Mathf.Max(maxX, set[i + 1]);
            minY = Mathf.Min(minY, set[i + 2]);
            maxY = Mathf.Max(maxY, set[i + 2]);
        }

        var texture = new Texture2D((maxX - minX + 2) * mStepPixels, (maxY - minY + 2) * mStepPixels);
        for (int x = 0; x < texture.width; x++)
        {
            for (int y = 0; y < texture.height; y++)
            {
                texture.SetPixel(x, y, Color.clear);
            }
        }

        // Config rows grow downwards, texture rows upwards. The last pixel of each tile is left
        // clear so that neighbours stay apart.
        for (int i = 0; i < set.Count; i += 3)
        {
            for (int dx = 0; dx < 2 * mStepPixels - 1; dx++)
            {
                for (int dy = 0; dy < 2 * mStepPixels - 1; dy++)
                {
                    texture.SetPixel((set[i + 1] - minX) * mStepPixels + dx, (maxY - set[i + 2]) * mStepPixels + dy + 1, Color.white);
                }
            }
        }
        texture.Apply();
        return texture;
    }
}
