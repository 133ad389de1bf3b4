// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUISkin, GUIStyleState): inert holder, not the real
// library. Nothing is drawn and nothing is clicked: GUI.Button returns false, except for a click that a test
// asks for.
//
// Stand-in-only API (not Unity's), for the tests:
//   UnityEngine.GUI.ClickNextButton(string label)
//       the next GUI.Button call with this label returns true (once), as a click on that button would.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        private readonly GUIStyleState _normal = new GUIStyleState();

        public GUIStyle()
        {
            _normal.textColor = Color.black;
        }

        public GUIStyle(GUIStyle other)
        {
            if (other != null)
            {
                alignment = other.alignment;
                fontSize = other.fontSize;
                _normal.textColor = other.normal.textColor;
            }
        }

        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }

        public GUIStyleState normal
        {
            get { return _normal; }
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        private readonly GUIStyle _box = new GUIStyle();
        private readonly GUIStyle _button = new GUIStyle();

        public GUIStyle box
        {
            get { return _box; }
        }

        public GUIStyle button
        {
            get { return _button; }
        }
    }

    public class GUI
    {
        private static GUISkin _skin;
        private static string _clickedLabel;

        static GUI()
        {
            enabled = true;
            matrix = Matrix4x4.identity;
        }

        public static bool enabled { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static GUISkin skin
        {
            get
            {
                if (_skin == null)
                {
                    _skin = ScriptableObject.CreateInstance<GUISkin>();
                }
                return _skin;
            }
            set { _skin = value; }
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return Clicked(text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Clicked(text);
        }

        public static void ClickNextButton(string label)
        {
            _clickedLabel = label;
        }

        private static bool Clicked(string text)
        {
            if (_clickedLabel == null || _clickedLabel != text || !enabled)
            {
                return false;
            }
            _clickedLabel = null;
            return true;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }
}
