using UnityEngine.UI;

namespace Assets.Scripts.Mono.Common
{
    /// <summary>
    /// Allow to localize a simple UI.Text
    /// </summary>
    [UnityEngine.RequireComponent(typeof(Text))]
    public class TextLocalizer : LocalizerBase
    {
        /// <summary>
        /// Actualize UI.Text with translated text
        /// </summary>
        protected override void FillText(string txt)
        {
            Text foundText = GetComponent<Text>();
            foundText.text = txt;
        }

        protected override void SetNoLocKeyText()
        {
            Text text = GetComponent<Text>();
            text.text = "*" + text.text;
        }
    }
}
