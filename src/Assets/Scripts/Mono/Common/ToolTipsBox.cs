/*
 * Keeps a fixed pool of text boxes created once by InitializeBoxes and fills them in order with
 * tip strings. InitializeBoxes must run before ShowTips or HideTips, which read the pool array.
 */
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
    public class ToolTipsBox : MonoBehaviour
    {
        [SerializeField] private TextBoxBase _boxPrefab;

        private TextBoxBase[] _textBoxes;

        private int _displayedTipsCount;
        public int DisplayedTipsCount { get { return _displayedTipsCount; } }

        public void InitializeBoxes(int count)
        {
            _textBoxes = new TextBoxBase[count];
            for (int i = 0; i < count; i++)
            {
                // Instantiate new textBox
                TextBoxBase newTextBox = Instantiate(_boxPrefab);

                // Set configuration
                newTextBox.transform.SetParentAsOrigin(this.transform);

                _textBoxes[i] = newTextBox;
            }

            _displayedTipsCount = 0;
        }

        public void ShowTips(params string[] tips)
        {
            // Extra tips beyond the pool are dropped: 5 tips with 3 boxes shows the first 3. Boxes
            // past the new count are not hidden here.
            _displayedTipsCount = Mathf.Min(tips.Length, _textBoxes.Length);
            for (int i = 0; i < _displayedTipsCount; i++)
            {
                _textBoxes[i].ShowTextBox(tips[i]);
            }
        }

        public void HideTips()
        {
            // Hides the whole pool, not just the counted boxes.
            for (int i = 0; i < _textBoxes.Length; i++)
            {
                _textBoxes[i].HideTextBox();
            }

            _displayedTipsCount = 0;
        }
    }
}
