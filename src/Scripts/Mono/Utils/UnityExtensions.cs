/*
 * Static extension helpers for Unity objects: turning a loaded asset into a requested component or
 * sprite, setting layers over a hierarchy, removing input components from one object, clearing
 * image references, picking a canvas scaler by aspect ratio, and reparenting transforms onto a
 * zeroed local origin. Smaller vector, colour and input-field helpers round it out. The methods
 * share no state. The recursive ones walk the transform hierarchy depth-first in child-index
 * order. The colour and alpha helpers check whether the Graphic is a TextMeshProUGUI and, if so,
 * go through its own properties.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

using TouchScript.Gestures;
using Assets.Scripts.Mono.Common;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Assets.Scripts;

namespace Assets.Scripts.Mono
{
    public static class UnityExtensions
    {
        /// <summary>
        /// Resolves an asset to T in three cases. A GameObject requested as any other type yields
        /// its T component, or null if it has none. A Texture2D requested as Sprite is wrapped in a
        /// new Sprite. Anything else is a plain cast that yields null on a type mismatch.
        /// </summary>
        public static T ConvertToType<T>(this Object asset) where T : Object
        {
            if (asset is GameObject && typeof (T) != typeof (GameObject))
            {
                var go = (GameObject) asset;
                return go.GetComponent<T>();
            }
            if (asset is Texture2D && typeof (T) == typeof (Sprite))
            {
                Debug.LogWarningFormat("Attempting to convert {0} from Texture2D to Sprite...", asset.name);
                var texture = (Texture2D) asset;
                // Each call creates a new Sprite that covers the whole texture with its pivot at
                // the centre; a 256x128 texture gives rect (0,0,256,128) and pivot (0.5,0.5).
                var sprite = Sprite.Create(texture,
                                            new Rect(0, 0, texture.width, texture.height),
                                            new Vector2(0.5f, 0.5f));
                return sprite as T;
            }
            return asset as T;
        }

        /// <summary>
        /// Sets the layer on the object and on every descendant through the private recursive
        /// helper, visiting children in index order.
        /// </summary>
        public static void SetLayerRecursively(this GameObject gameObj, int layer)
        {
            SetLayerRecursivelyInternal(gameObj, layer);
        }

        static void SetLayerRecursivelyInternal(GameObject gameObj, int layer)
        {
            gameObj.layer = layer;

            for (var i = 0; i < gameObj.transform.childCount; ++i)
            {
                SetLayerRecursivelyInternal(gameObj.transform.GetChild(i).gameObject, layer);
            }
        }

        /// <summary>
        /// Destroys the TapGesture and the Collider on this object only, each if present, and
        /// leaves children untouched. Object.Destroy takes effect at the end of the frame, so both
        /// components still exist for the rest of the current frame.
        /// </summary>
        public static void RemoveInteractiveComponents(this GameObject gameObj)
        {
            Component component = gameObj.GetComponent<TapGesture>();
            if (component != null) Object.Destroy(component);

            component = gameObj.GetComponent<Collider>();

            if (component != null) Object.Destroy(component);
        }

        /// <summary>
        /// UI counterpart of RemoveInteractiveComponents: destroys the GraphicRaycaster and the
        /// Button on this object only, each if present.
        /// </summary>
        public static void RemoveInteractiveComponents2D(this GameObject gameObj)
        {
            Component component = gameObj.GetComponent<GraphicRaycaster>();
            if (component != null) Object.Destroy(component);

            component = gameObj.GetComponent<Button>();

            if (component != null) Object.Destroy(component);
        }

        /// <summary>
        /// Sets raycastTarget on every Graphic found by GetComponentsInChildren. That call includes
        /// the object itself and, with its default arguments, skips inactive children.
        /// </summary>
        public static void SetRaycastTargetInChildren(this GameObject gameObj, bool on)
        {
            Graphic[] graphics = gameObj.GetComponentsInChildren<Graphic>();
            if (graphics != null && graphics.Length > 0)
            {
                for (int i = 0; i < graphics.Length; ++i)
                {
                    graphics[i].raycastTarget = on;
                }
            }
        }

        /// <summary>
        /// Non-recursive shorthand that clears only this object's own Image and RawImage
        /// references.
        /// </summary>
        public static void RemoveGraphicAssetsReferences(this GameObject gameObj)
        {
            RemoveGraphicAssetsReferences(gameObj, false);
        }

        /// <summary>
        /// Nulls the sprite and overrideSprite of an Image and the texture of a RawImage, so these
        /// components stop referencing those assets. With recursively set, it repeats this for each
        /// descendant in child-index order.
        /// </summary>
        public static void RemoveGraphicAssetsReferences(this GameObject gameObj, bool recursively)
        {
            var graphic = gameObj.GetComponent<Image>();

            if (graphic != null)
            {
                graphic.sprite = null;
                graphic.overrideSprite = null;
            }

            var rawGraphic = gameObj.GetComponent<RawImage>();

            if (rawGraphic != null)
            {
                rawGraphic.texture = null;
            }

            if (recursively)
            {
                Transform tr = gameObj.transform;
                if (tr.childCount > 0)
                {
                    for (int i = 0; i < tr.childCount; i += 1)
                    {
                        GameObject childrenGameObject = tr.GetChild(i).gameObject;
                        RemoveGraphicAssetsReferences(childrenGameObject, recursively);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the best canvas scaler between the ones available in the object
        /// </summary>
        /// <returns>the enabled canvasScaler</returns>
        /// <param name="canvas">The canvas element</param>
        public static CanvasScaler EnableBestCanvasScaler(this Canvas canvas)
        {
            return EnableBestCanvasScaler(canvas.gameObject);
        }

        /// <summary>
        /// Enables the best canvas scaler between the ones available in the object
        /// </summary>
        /// <returns>the enabled canvasScaler</returns>
        /// <param name="go">The GameObject holding a Canvas</param>
        public static CanvasScaler EnableBestCanvasScaler(this GameObject go)
        {
            // Only the chosen scaler is enabled; the other scalers keep whatever enabled state
            // they already had.
            CanvasScaler scaler = GetBestCanvasScaler(go);
            if (scaler != null) scaler.enabled = true;
            return scaler;
        }

        /// <summary>
        /// Returns the CanvasScaler on this object whose reference aspect (x / y) is closest to
        /// ScreenUtils.CurrentRatio, or null if there are none. The comparison is strict, so on a
        /// tie the earlier scaler wins. Example: at a ratio of 1.78, scalers at 1920x1080 (1.78)
        /// and 1024x768 (1.33) differ by about 0 and 0.45, so the first is chosen.
        /// </summary>
        public static CanvasScaler GetBestCanvasScaler(this GameObject go)
        {
            CanvasScaler scaler = null;

            CanvasScaler[] scalers = go.GetComponents<CanvasScaler>();
            var currRatio = ScreenUtils.CurrentRatio;
            var minDiff = float.MaxValue;

            for (int i = 0; i < scalers.Length; ++i)
            {
                var currentScaler = scalers[i];
                var targetRatio = currentScaler.referenceResolution.x / currentScaler.referenceResolution.y;
                var currDiff = Mathf.Abs(targetRatio - currRatio);

                if (currDiff < minDiff)
                {
                    minDiff = currDiff;
                    scaler = scalers[i];
                }
            }

            return scaler;
        }
                
        /// <summary>
        /// SetParent keeps the world position by default. The resets that follow override that and
        /// place the transform exactly on the parent's origin, at unit scale and identity rotation.
        /// </summary>
        public static void SetParentAsOrigin(this Transform tr, Transform parent)
        {
            // We use detailed method calls for the most optimized and least heavy approach.
            tr.SetParent(parent);
            tr.localPosition = Vector3.zero;
            tr.localScale = Vector3.one;
            tr.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// UI variant of SetParentAsOrigin: it zeroes anchoredPosition rather than localPosition,
        /// so the element sits on its anchors' reference point.
        /// </summary>
        public static void SetParentAsRectOrigin(this RectTransform rectTr, RectTransform parent)
        {
            // We use detailed method calls for the most optimized and least heavy approach.
            rectTr.SetParent(parent);
            rectTr.anchoredPosition = Vector2.zero;
            rectTr.localRotation = Quaternion.identity;
            rectTr.localScale = Vector3.one;
        }

        /// <summary>
        /// Anchors the rect to the parent's full extent with zero offsets and a centred pivot, so
        /// it fills the parent exactly.
        /// </summary>
        public static void SetRectAsStrech(this RectTransform rectTr)
        {
            rectTr.anchorMin = new Vector2(0f, 0f);
            rectTr.anchorMax = new Vector2(1f, 1f);
            rectTr.pivot = new Vector2(.5f, .5f);
            rectTr.offsetMin = new Vector2(0, 0);
            rectTr.offsetMax = new Vector2(0, 0);
        }

        public static Vector3 ToVector3(this Vector2 v2)
        {
            return ToVector3(v2, 0);
        }

        public static Vector3 ToVector3(this Vector2 v2, float z)
        {
            return new Vector3(v2.x, v2.y, z);
        }

        public static Vector2 ToVector2XY(this Vector3 v3)
        {
            return new Vector2(v3.x, v3.y);
        }

        /// <summary>
        /// Drops y and keeps the x and z components.
        /// </summary>
        public static Vector2 ToVector2XZ(this Vector3 v3)
        {
            return new Vector2(v3.x, v3.z);
        }

        public static Color GetColor(this Graphic graphic)
        {
						var tmp = graphic as TMPro.TextMeshProUGUI;
            if (tmp != null) return GetColorInternal(tmp);
            return graphic.color;
        }

        private static Color GetColorInternal(TMPro.TextMeshProUGUI tmp)
        {
            return tmp.color;
        }

        public static void SetColor(this Graphic graphic, Color col)
        {
						var tmp = graphic as TMPro.TextMeshProUGUI;
            if (tmp != null) SetColorInternal(tmp, col);
            else graphic.color = col;
        }

        private static void SetColorInternal(TMPro.TextMeshProUGUI tmp, Color col)
        {
            tmp.color = col;
        }

        /// <summary>
        /// A TextMeshProUGUI has its alpha property set directly. Any other graphic gets a copy of
        /// its colour with only the alpha changed, then written back; this is needed because Color
        /// is a struct and cannot be changed in place through the property.
        /// </summary>
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
						var tmp = graphic as TMPro.TextMeshProUGUI;
            if (tmp != null) SetAlphaInternal(tmp, alpha);
            else SetAlphaInternal(graphic, alpha);
        }

        private static void SetAlphaInternal(Graphic graphic, float alpha)
        {
            var col = graphic.color;
            col.a = alpha;

            graphic.color = col;
        }

        private static void SetAlphaInternal(TMPro.TextMeshProUGUI tmp, float alpha)
        {
            tmp.alpha = alpha;
        }

        public static bool CheckInputValidity(this InputField inputField, int minLength, int maxLength)
        {
            return CheckInputValidity(inputField, minLength, maxLength, false);
        }

        /// <summary>
        /// Leading whitespace is trimmed first, and with constraint set the text is also cut to
        /// maxLength. If nothing changed, the result is valid when minLength &lt;= length &lt;=
        /// maxLength. Otherwise the field text is replaced by the trimmed version and the call
        /// returns false. Example: "  abc" with min 2 and max 10 becomes "abc" and returns false; a
        /// later call on "abc" returns true.
        /// </summary>
        public static bool CheckInputValidity(this InputField inputField, int minLength, int maxLength, bool constraint)
        {
            var isValid = false;
            var trimmed = inputField.text.TrimStart();

            if (constraint && trimmed.Length > maxLength)
                trimmed = trimmed.Substring(0, maxLength);

            if (trimmed.Length == inputField.text.Length)
                isValid = !(inputField.text.Length > maxLength) && inputField.text.Length >= minLength;
            else
                inputField.text = trimmed;

            return isValid;
        }
    }
}
