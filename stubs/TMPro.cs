// Stand-in for TextMesh Pro (TMPro: TMP_Text, TextMeshProUGUI, TMP_TextInfo ...): inert holder, not the real
// library. Text and settings are kept; ForceMeshUpdate lays the characters out as plain data (one quad of
// zero vertices per character), nothing is drawn. The enums of src/Assets/DORVAVO/TextMeshPro/.../Enums.cs
// stay there.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextRenderFlags
    {
        DontRender = 0x0,
        Render = 0xFF
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int vertexIndex;
        public float baseLine;
        public bool isVisible;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
        public Vector2[] uvs0;
        public Vector2[] uvs2;
        public Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo meshInfo;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private string _text = string.Empty;
        private readonly TMP_TextInfo _textInfo = new TMP_TextInfo();

        protected TMP_Text()
        {
            fontSize = 36f;
        }

        public virtual string text
        {
            get { return _text; }
            set
            {
                _text = value;
                havePropertiesChanged = true;
            }
        }

        public bool havePropertiesChanged { get; set; }
        public bool enableCulling { get; set; }
        public TextRenderFlags renderMode { get; set; }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public TMP_TextInfo textInfo
        {
            get { return _textInfo; }
        }

        // No font metrics: each line of the text is fontSize high.
        public float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(_text))
                {
                    return 0f;
                }
                return _text.Split('\n').Length * fontSize;
            }
        }

        public float fontSize { get; set; }

        public void ForceMeshUpdate()
        {
            string shown = _text ?? string.Empty;
            int count = shown.Length;
            _textInfo.characterCount = count;
            _textInfo.characterInfo = new TMP_CharacterInfo[count];
            for (int i = 0; i < count; i++)
            {
                TMP_CharacterInfo info = new TMP_CharacterInfo();
                info.character = shown[i];
                info.index = i;
                info.vertexIndex = i * 4;
                info.isVisible = !char.IsWhiteSpace(shown[i]);
                _textInfo.characterInfo[i] = info;
            }
            if (_textInfo.meshInfo.mesh == null)
            {
                _textInfo.meshInfo.mesh = new Mesh();
            }
            _textInfo.meshInfo.vertices = new Vector3[count * 4];
            _textInfo.meshInfo.uvs0 = new Vector2[count * 4];
            _textInfo.meshInfo.uvs2 = new Vector2[count * 4];
            _textInfo.meshInfo.colors32 = new Color32[count * 4];
            havePropertiesChanged = false;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
