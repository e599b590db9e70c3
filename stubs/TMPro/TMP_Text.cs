// Stand-in for TextMesh Pro (TMPro): text components that only hold their state.
using UnityEngine;

namespace TMPro {
    // TopLeft is TMP's default alignment.
    public enum TextAlignmentOptions { TopLeft, Bottom }

    public class TMP_Text : MonoBehaviour {
        public string text = "";
        public Color color = Color.white;
        public TextAlignmentOptions alignment;
        public float fontSizeMax;
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
