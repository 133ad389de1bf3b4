/*
 * Bends a TextMeshPro UI text along VertexCurve, both in play mode and in the editor. Curve
 * rebuilds TMP's geometry without letting it render. It then moves each visible character's
 * four-vertex quad to its baseline center, rotates it to the curve's slope, lifts it by the curve
 * height and moves it back. Finally it hands the edited mesh straight to the CanvasRenderer.
 * LateUpdate repeats this whenever the text differs from the last curved string or the component
 * reports changed properties.
 */
using System;
using UnityEngine;
using TMPro;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Mono
{
    [RequireComponent(typeof(TextMeshProUGUI), typeof(RectTransform))]
    [ExecuteInEditMode]
    public class CurvedText : MonoBehaviour
    {
        TextMeshProUGUI _textComponent;
        string _lastText;
        float _lastLossyScale;

        /// <summary>
        /// Sampled at each glyph's normalized horizontal position, 0 at the rect's left edge and 1
        /// at its right; the default curve is flat at 1, so glyphs are only lifted, not rotated.
        /// </summary>
        public AnimationCurve VertexCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 1f);
        public float CurveScale = 0.7f;

        void Awake()
        {
            _textComponent = GetComponent<TextMeshProUGUI>();
        }

        void Start()
        {
            _textComponent.havePropertiesChanged = true;
            Curve();
        }

        void OnEnable()
        {
            _textComponent.havePropertiesChanged = true;
            Curve();
            // Curve turns culling back on at its end, so this line must follow the call to leave
            // culling off after enabling.
            _textComponent.enableCulling = false;
        }

        public void LateUpdate()
        {
            if (_textComponent.text != _lastText || _textComponent.havePropertiesChanged)
            {
                _textComponent.havePropertiesChanged = true;
                Curve();
            }
        }

        public void Curve()
        {
            _lastLossyScale = transform.lossyScale.x;
            _lastText = _textComponent.text;

            CanvasRenderer cr = _textComponent.canvasRenderer;
            // DontRender lets ForceMeshUpdate fill textInfo without showing the flat mesh; the
            // curved mesh is set on the renderer at the end.
            _textComponent.renderMode = TextRenderFlags.DontRender;
            _textComponent.ForceMeshUpdate();

            TMP_TextInfo textInfo = _textComponent.textInfo;
            int characterCount = textInfo.characterCount;

            Vector3[] vertices = textInfo.meshInfo.vertices;
            Mesh mesh = _textComponent.textInfo.meshInfo.mesh;

            Vector3[] corners = new Vector3[4];

            var rot = _textComponent.rectTransform.rotation;
            // The rect's rotation is cleared while the corners are read, so left and right give
            // its unrotated horizontal extent; the rotation is then restored.
            _textComponent.rectTransform.rotation = Quaternion.identity;

            _textComponent.rectTransform.GetWorldCorners(corners);
            _textComponent.rectTransform.rotation = rot;

            float left = (corners[0].x - transform.position.x) / _lastLossyScale;
            float right = (corners[3].x - transform.position.x) / _lastLossyScale;

            for (int i = 0; i < characterCount; ++i)
            {
                if (!textInfo.characterInfo[i].isVisible)
                {
                    continue;
                }

                int vertIndex = textInfo.characterInfo[i].vertexIndex;


                // Get the center of the character
                Vector3 offset = new Vector2((vertices[vertIndex].x + vertices[vertIndex + 2].x) / 2, textInfo.characterInfo[i].baseLine);

                //Shift every segment to align segment start pos to 0 , this will center the text
                vertices[vertIndex + 0] += -offset;
                vertices[vertIndex + 1] += -offset;
                vertices[vertIndex + 2] += -offset;
                vertices[vertIndex + 3] += -offset;



                // Example: left -100, right 100 and a glyph center at 50 give width 0.75; angle
                // samples 0.0001 further along to estimate the slope.
                float width = (offset.x - left) / (right - left);
                float angle = width - 0.0001f * (right - left > 0 ? -1 : 1);

                float thisHeight = VertexCurve.Evaluate(width) * CurveScale;
                float nextHeight = VertexCurve.Evaluate(angle) * CurveScale;

                Vector3 a = new Vector3(1, 0, 0);
                Vector3 b = new Vector3(angle * (right - left) + left, nextHeight) - new Vector3(offset.x, thisHeight);
                float d = Mathf.Acos(Vector3.Dot(a, b.normalized)) * 57.29578f;

                Vector3 c = Vector3.Cross(a, b);
                // Acos gives only 0 to 180 degrees; the sign of the cross product's z picks
                // counter-clockwise d or clockwise 360 - d.
                float ang = c.z > 0 ? d : 360 - d;

                Matrix4x4 transformMat = Matrix4x4.TRS(new Vector3(0, thisHeight, 0), Quaternion.Euler(0, 0, ang), Vector3.one);

                vertices[vertIndex + 0] = transformMat.MultiplyPoint3x4(vertices[vertIndex + 0]);
                vertices[vertIndex + 1] = transformMat.MultiplyPoint3x4(vertices[vertIndex + 1]);
                vertices[vertIndex + 2] = transformMat.MultiplyPoint3x4(vertices[vertIndex + 2]);
                vertices[vertIndex + 3] = transformMat.MultiplyPoint3x4(vertices[vertIndex + 3]);



                vertices[vertIndex + 0] += offset;
                vertices[vertIndex + 1] += offset;
                vertices[vertIndex + 2] += offset;
                vertices[vertIndex + 3] += offset;


            }

            mesh.vertices = vertices;
            mesh.uv = textInfo.meshInfo.uvs0;
            mesh.uv2 = textInfo.meshInfo.uvs2;
            mesh.colors32 = textInfo.meshInfo.colors32;
            cr.SetMesh(mesh);
            _textComponent.enableCulling = true;
        }
    }
}
