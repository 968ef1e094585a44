// Stand-in for TextMeshPro (TMPro): the UI text (TextMeshProUGUI) and the world-space text (TextMeshPro)
// hold their text, font size and margin; colour comes from Graphic. Nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36f;
        public Vector4 margin;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
