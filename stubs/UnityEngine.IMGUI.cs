// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUISkin, GUIStyleState): inert holder, not the real
// library. Nothing is drawn and nothing is clicked: GUI.Button returns false.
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
            return false;
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return false;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }
}
