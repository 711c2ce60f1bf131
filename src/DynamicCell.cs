using TMPro;
using UnityEngine;

namespace cymerel
{
    /// <summary>
    /// One pooled on-screen cell. Its pool slot picks which visible picture cell it shows; it
    /// stitches that cell when clicked.
    /// </summary>
    public class DynamicCell : MonoBehaviour
    {
        /// <summary>
        /// Super-stitch charges left; Field.CurrentColor uses one up per colour change.
        /// </summary>
        public static int SuperStichMode;

        private int slotX;
        private int slotY;
        private Field field;
        private Vector2Int pixel = Vector2Int.one * -1;
        private SpriteRenderer spriteRenderer;
        private TextMeshPro letter;

        public void Init(int x, int y, Field field)
        {
            slotX = x;
            slotY = y;
            this.field = field;
            spriteRenderer = GetComponent<SpriteRenderer>();
            letter = transform.GetChild(0).GetComponent<TextMeshPro>();
            field.OnCameraMoved += OnCameraMoved;
            field.OnPixelClick += OnPixelClick;
            field.OnColorChanged += color => Draw();
            field.OnRefreshField += Draw;
        }

        /// <summary>
        /// Slot x shows the visible column c in lb.x..lb.x+cellsx-1 with c mod cellsx == x; rows
        /// likewise.
        /// </summary>
        private void OnCameraMoved(Vector2Int newPos, Vector2Int dir, Vector2Int lb, Vector2Int rt, bool forceUpdate)
        {
            pixel = new Vector2Int(Slot(slotX, lb.x, Field.cellsx), Slot(slotY, lb.y, Field.cellsy));
            transform.position = new Vector3(pixel.x * Field.cellSize, pixel.y * Field.cellSize, 0);
            Draw();
        }

        private static int Slot(int slot, int first, int count)
        {
            return first + ((slot - first) % count + count) % count;
        }

        private void OnPixelClick(Vector2Int v)
        {
            if (v != pixel || Field.CurrentColor <= 0 || !gameObject.activeSelf)
            {
                return;
            }

            var p = Field.pixels[v.y, v.x];
            p.currentColor = Field.CurrentColor;
            if (p.IsMistakePixel)
            {
                Field.SetMistake(this);
            }
            else
            {
                Field.ClearMistake(this);
            }

            field.SetPixel(v, Field.CurrentColor - 1);
            Draw();
        }

        /// <summary>
        /// Hidden outside the picture and on clear pixels; an unstitched cell shows its target
        /// letter, a stitched one its stitched colour.
        /// </summary>
        private void Draw()
        {
            bool inside = pixel.x >= 0 && pixel.y >= 0 && pixel.x < Field.PictureSizeX && pixel.y < Field.PictureSizeY;
            var p = inside ? Field.pixels[pixel.y, pixel.x] : null;
            gameObject.SetActive(p != null && !p.IsClear);
            if (!gameObject.activeSelf)
            {
                return;
            }

            bool stitched = p.currentColor > 0;
            spriteRenderer.sprite = stitched ? field.PixelSprite : field.CellSprite;
            spriteRenderer.color = stitched ? Field.WorkPalette.GetColor(p.currentColor - 1) : Color.white;
            letter.text = stitched ? string.Empty : Field.paletteLetters[p.targetColor - 1];
        }
    }
}
