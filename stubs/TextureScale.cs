// Stands in for the TextureScale helper script (outside code): resizes a texture in place, nearest
// pixel.
using UnityEngine;

public static class TextureScale
{
    public static void Point(Texture2D texture, int newWidth, int newHeight)
    {
        var source = texture.GetPixels32();
        int width = texture.width;
        int height = texture.height;
        var result = new Color32[newWidth * newHeight];
        for (int y = 0; y < newHeight; y++)
        {
            for (int x = 0; x < newWidth; x++)
            {
                result[y * newWidth + x] = source[y * height / newHeight * width + x * width / newWidth];
            }
        }

        texture.Resize(newWidth, newHeight);
        texture.SetPixels32(result);
        texture.Apply();
    }
}
