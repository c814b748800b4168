// Stand-in for TextMeshPro: the text component and colour gradient preset that src/ uses.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.MaskableGraphic
    {
        public string text;
        public TMP_ColorGradient colorGradientPreset;
    }

    public class TMP_ColorGradient : ScriptableObject
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;
    }
}
