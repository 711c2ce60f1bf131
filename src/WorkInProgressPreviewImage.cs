/*
 * Keeps a small texture mirroring the current picture, one texel per cell of Field.pixels, shown
 * through an Image. When Field reports a loaded picture it builds the texture and sprite, paints
 * them, and only then subscribes to pixel changes, each of which repaints the whole texture. Save
 * writes the texture out as PNG, and Show and Inverse switch visibility through the canvas group
 * alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace cymerel
{
    public class WorkInProgressPreviewImage : Singleton<WorkInProgressPreviewImage>
    {
        [SerializeField] private CanvasGroup cg;
        [SerializeField] private Image image;
        public Texture2D CurrentTexture { get; private set; }

        /// <summary>
        /// A cell whose colour is not yet right keeps its palette RGB; only this alpha of 0.5 is
        /// borrowed.
        /// </summary>
        public static readonly Color WrongPixel = new Color(0f, 0f, 0f, 0.5f);
        public static readonly Color ClearPixel = new Color(1f, 1f, 1f, colorA);
        private const float colorA = 0.4f;
        
        private void Awake()
        {
            Field.Instance.OnPictureLoaded += InstanceOnOnPictureLoaded;
        }

        private void InstanceOnOnPictureLoaded(int sx, int sy, int indeces)
        {
            // Point filtering keeps each cell a hard square when the small texture is scaled up.
            CurrentTexture = new Texture2D(sx, sy) {filterMode = FilterMode.Point};

            var r = new Rect(0,0,CurrentTexture.width, CurrentTexture.height);

            image.sprite = Sprite.Create(CurrentTexture, r, Vector2.zero);
            image.preserveAspect = true;

            for (int i = 0; i < CurrentTexture.height; i++)
            {
                for (int j = 0; j < CurrentTexture.width; j++)
                {
                    // Rows come first: i is the y coordinate and j the x one, matching SetPixel(j,
                    // i).
                    var pixel = Field.pixels[i, j];
                    if (pixel.IsClear)
                    {
                        CurrentTexture.SetPixel(j, i, ClearPixel);
                        continue;
                    }
                    // Palette indices start at zero, so targetColor 3 reads palette entry 2.
                    var c = Field.WorkPalette.GetColor(pixel.targetColor - 1);
                    if (!pixel.IsRightColorSet)
                    {
                        c.a = WrongPixel.a;
                    }
                    CurrentTexture.SetPixel(j, i, c);
                }
            }

            CurrentTexture.Apply();

            Field.Instance.OnPixelSet += InstanceOnOnPixelSet;
        }

        private void InstanceOnOnPixelSet(Vector2Int pixel, Color clr)
        {
            // The whole texture is repainted from Field.pixels by the same rules as on load,
            // whichever pixel was reported.
            for (int i = 0; i < CurrentTexture.height; i++)
            {
                for (int j = 0; j < CurrentTexture.width; j++)
                {
                    var p = Field.pixels[i, j];
                    if (p.IsClear)
                    {
                        CurrentTexture.SetPixel(j, i, ClearPixel);
                        continue;
                    }
                    var c = Field.WorkPalette.GetColor(p.targetColor - 1);
                    if (!p.IsRightColorSet)
                    {
                        c.a = WrongPixel.a;
                    }
                    CurrentTexture.SetPixel(j, i, c);
                }
            }

            CurrentTexture.Apply();
        }

        public void Save(string file)
        {
            if (CurrentTexture == null)
            {
                Dlog("Texture is null");
                Debug.Break();
            }

            byte[] bytes = CurrentTexture.EncodeToPNG();
            System.IO.File.WriteAllBytes(file, bytes);
        }

        public void Show(bool show)
        {
            cg.alpha = show ? 1 : 0;
        }

        public void Inverse()
        {
            // Any alpha above zero counts as shown, so this toggles between fully hidden and fully
            // shown.
            Show(cg.alpha == 0);
        }
    }
}
