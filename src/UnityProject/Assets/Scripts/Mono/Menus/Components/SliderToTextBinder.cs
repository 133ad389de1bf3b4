/*
 * Keeps a TextMeshPro label in step with a slider's value. The SetValue overloads set the slider
 * and write the text as an integer or a float. UpdateValueText picks the format from the slider's
 * wholeNumbers flag.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Components
{
    public class SliderToTextBinder : MonoBehaviour
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private TextMeshProUGUI _valueText;

        public void SetValue(float val)
        {
            _slider.value = val;
            UpdateValueTextAsFloat();
        }

        public void SetValue(int val)
        {
            _slider.value = val;
            UpdateValueTextAsInt();
        }

        public void UpdateValueText()
        {
            if (_slider.wholeNumbers)
            {
                UpdateValueTextAsInt();
            }
            else
            {
                UpdateValueTextAsFloat();
            }
        }

        private void UpdateValueTextAsInt()
        {
            // The cast truncates toward zero, so 2.7 shows as 2.
            _valueText.text = ((int)_slider.value).ToString();
        }

        private void UpdateValueTextAsFloat()
        {
            // The invariant culture keeps a dot as the decimal separator whatever the user's
            // locale.
            _valueText.text = _slider.value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
