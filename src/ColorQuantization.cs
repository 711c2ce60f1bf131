using System;
using System.Collections.Generic;
using UnityEngine;

namespace cymerel
{
    /// <summary>
    /// Reduces a picture's opaque pixels to a palette: one of its own with at most the requested
    /// number of colours (median cut), or a given one. Every caller passes the flags false, and
    /// they change nothing.
    /// </summary>
    public class ColorQuantization
    {
        private readonly Texture2D texture;
        private readonly int colors;
        private List<Color32> palette;

        /// <summary>
        /// [colour index, 0..2] = r, g, b; one row per requested colour, unused rows stay 0.
        /// </summary>
        public int[,] RGBMap { get; private set; }

        /// <summary>
        /// [x, y] = colour index, or -1 where the pixel's alpha is 0.
        /// </summary>
        public int[,] IndexMap { get; private set; }

        public ColorQuantization(Texture2D texture, int colors, bool option1, bool option2)
        {
            this.texture = texture;
            this.colors = colors;
        }

        public ColorQuantization(Texture2D texture, List<Color32> palette, bool option1)
        {
            this.texture = texture;
            this.palette = palette;
            colors = palette.Count;
        }

        public static int ToRGBFrom8Bit(int r, int g, int b)
        {
            return r << 16 | g << 8 | b;
        }

        public void BeginQuantization()
        {
            var pixels = texture.GetPixels32();
            if (palette == null)
            {
                palette = MedianCut(pixels);
            }

            RGBMap = new int[colors, 3];
            for (int i = 0; i < palette.Count; i++)
            {
                RGBMap[i, 0] = palette[i].r;
                RGBMap[i, 1] = palette[i].g;
                RGBMap[i, 2] = palette[i].b;
            }

            IndexMap = new int[texture.width, texture.height];
            for (int i = 0; i < pixels.Length; i++)
            {
                IndexMap[i % texture.width, i / texture.width] = pixels[i].a == 0 ? -1 : Nearest(pixels[i]);
            }
        }

        private int Nearest(Color32 c)
        {
            int best = 0;
            int bestDistance = int.MaxValue;
            for (int i = 0; i < palette.Count; i++)
            {
                int dr = c.r - palette[i].r;
                int dg = c.g - palette[i].g;
                int db = c.b - palette[i].b;
                int distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    best = i;
                    bestDistance = distance;
                }
            }

            return best;
        }

        /// <summary>
        /// Splits the distinct opaque colours at the median of the widest channel range until there
        /// are as many boxes as colours asked for, or no box holds two colours; each box gives its
        /// average colour.
        /// </summary>
        private List<Color32> MedianCut(Color32[] pixels)
        {
            var distinct = new HashSet<int>();
            foreach (var p in pixels)
            {
                if (p.a > 0)
                {
                    distinct.Add(ToRGBFrom8Bit(p.r, p.g, p.b));
                }
            }

            var boxes = new List<List<int>>();
            if (distinct.Count > 0)
            {
                boxes.Add(new List<int>(distinct));
            }

            while (boxes.Count < colors)
            {
                List<int> widest = null;
                int channel = 0;
                int range = 0;
                foreach (var box in boxes)
                {
                    for (int shift = 0; shift <= 16; shift += 8)
                    {
                        int min = 255;
                        int max = 0;
                        foreach (var rgb in box)
                        {
                            min = Math.Min(min, rgb >> shift & 255);
                            max = Math.Max(max, rgb >> shift & 255);
                        }

                        if (max - min > range)
                        {
                            range = max - min;
                            widest = box;
                            channel = shift;
                        }
                    }
                }

                if (widest == null)
                {
                    break;
                }

                widest.Sort((a, b) => (a >> channel & 255).CompareTo(b >> channel & 255));
                int half = widest.Count / 2;
                boxes.Add(widest.GetRange(half, widest.Count - half));
                widest.RemoveRange(half, widest.Count - half);
            }

            var result = new List<Color32>();
            foreach (var box in boxes)
            {
                int r = 0, g = 0, b = 0;
                foreach (var rgb in box)
                {
                    r += rgb >> 16 & 255;
                    g += rgb >> 8 & 255;
                    b += rgb & 255;
                }

                result.Add(new Color32((byte) (r / box.Count), (byte) (g / box.Count), (byte) (b / box.Count), 255));
            }

            return result;
        }
    }
}
