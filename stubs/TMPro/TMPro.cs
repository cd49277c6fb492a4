// A plain stand-in for the TextMeshPro package of the Unity engine: text labels that hold their text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
    }

    public class TextMeshPro : Behaviour
    {
        public string text;
        public float fontSize;
    }
}
