// Stand-in for TextMeshPro's text components, written from what the plug-in sets: each keeps what is
// set and draws nothing. TextMeshPro itself can't be had here.
using UnityEngine;

namespace TMPro {
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, Left = 513, Center = 514 }
    public enum TextWrappingModes { NoWrap = 0, Normal = 1 }
    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Truncate = 3 }

    public sealed class TMP_FontAsset : ScriptableObject { }

    public class TMP_Text : UnityEngine.UI.MaskableGraphic {
        public string text = "";
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public Color color = Color.white;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public TextWrappingModes textWrappingMode = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode;
        public bool enableAutoSizing, richText = true;
        public float fontSize = 36, fontSizeMin = 18, fontSizeMax = 72;
        public RectTransform rectTransform => transform as RectTransform;
    }

    /// <summary>Text in the world.</summary>
    public sealed class TextMeshPro : TMP_Text { }

    /// <summary>Text on a canvas.</summary>
    public sealed class TextMeshProUGUI : TMP_Text { }
}
