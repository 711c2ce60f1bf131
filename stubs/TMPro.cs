// Stands in for TextMeshPro (TMPro; text rendering, not rebuilt): texts hold their string and colour.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
