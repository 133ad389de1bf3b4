using UnityEngine;
using TMPro;

namespace Assets.Scripts.Mono.Common
{
    /// <summary>
    /// [MonoBehaviour] To localize a Text Mesh Pro component on it GameObject.
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextMeshProLocalizer : LocalizerBase
    {
        /// <summary>
        /// Set text meshpro's text to translated text
        /// </summary>
        protected override void FillText(string txt)
        {
            TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
            text.text = txt;
        }

        protected override void SetNoLocKeyText()
        {
            TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
            text.text = "*" + text.text;
        }
    }
}
