using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace cymerel.Utility
{
    public static class Utility
    {
        public static bool IsTapOverGameObject()
        {
            return EventSystem.current.IsPointerOverGameObject();
        }

        /// <summary>
        /// Percent-encodes for a URL query, a space as %20.
        /// </summary>
        public static string MyEscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }

        /// <summary>
        /// Returns a new texture turned a quarter turn clockwise.
        /// </summary>
        public static Texture2D Rotate(Texture2D texture)
        {
            int w = texture.width;
            int h = texture.height;
            var source = texture.GetPixels32();
            var rotated = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // Source (x, y) lands at (y, w - 1 - x) in the h-wide result.
                    rotated[(w - 1 - x) * h + y] = source[y * w + x];
                }
            }

            var result = new Texture2D(h, w);
            result.SetPixels32(rotated);
            result.Apply();
            return result;
        }
    }
}
