/*
 * Base class for effect components: a subclass supplies Initialize, and the public Play runs it.
 * The protected helpers collect renderers under a transform, change the alpha of a material color
 * or a UI Graphic, and write log lines only when the serialized _enableLogs flag is set. The two
 * renderer collectors share the same scan and differ only in which renderers they skip.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.FX
{
    public abstract class FX_Base : MonoBehaviour
    {
        #region SERIALIZE_FIELDS
        [SerializeField]
        private bool _enableLogs;
        #endregion

        #region PROTECTED_METHODS
        protected abstract void Initialize();
        /// <summary>
        /// GetComponentsInChildren also returns the root's own renderer, so it is skipped here. The
        /// true argument keeps renderers on inactive children.
        /// </summary>
        protected System.Collections.Generic.List<Renderer> GetChildrenRenderersSimple(Transform daddy)
        {
            var allRenderer = daddy.gameObject.GetComponentsInChildren<Renderer>(true);
            var parentRenderer = daddy.GetComponent<Renderer>();
            var result = new System.Collections.Generic.List<Renderer>();
            foreach (var child in allRenderer)
            {
                if (child == parentRenderer)
                    continue;

                result.Add(child);
            }

            return result;
        }

        /// <summary>
        /// Same scan as GetChildrenRenderersSimple. It also skips renderers on objects that carry a
        /// ParticleSystem, and objects whose name starts with "FX_", so nested effects are left out
        /// of the result.
        /// </summary>
        protected System.Collections.Generic.List<Renderer> GetChildrenRenderersNoParticles(Transform daddy)
        {
            var allRenderer = daddy.gameObject.GetComponentsInChildren<Renderer>(true);
            var parentRenderer = daddy.GetComponent<Renderer>();
            var result = new System.Collections.Generic.List<Renderer>();
            foreach (var child in allRenderer)
            {
                if (child == parentRenderer)
                    continue;
                if (child.GetComponent<ParticleSystem>() != null)
                    continue;
                if (child.gameObject.name.StartsWith("FX_"))//assumes every fx has FX_ as his prefix
                    continue;

                result.Add(child);
            }

            return result;
        }

        /// <summary>
        /// Only the alpha of the named color property changes; RGB is read back and kept. Reading
        /// rend.material gives this renderer its own material instance, so other renderers sharing
        /// the asset are not affected.
        /// </summary>
        protected void SetMaterialAlpha(Renderer rend, string confColor, float alpha)
        {
            var visibilityColor = rend.material.GetColor(confColor);
            visibilityColor.a = alpha;

            rend.material.SetColor(confColor, visibilityColor);;
        }

        protected void SetGraphicAlpha(Graphic graphic, float a)
        {
            graphic.SetAlpha(a);
        }

        protected void SetGraphicColor(Graphic graphic, Color col)
        {
            graphic.SetColor(col);
        }

        protected void Log(string message)
        {
            if(_enableLogs){
                Debug.Log("[FX] "+message);
            }
        }
        #endregion

        #region PUBLIC_METHODS
        /// <summary>
        /// Subclasses that override Play must still reach Initialize, since this is the only caller
        /// shown.
        /// </summary>
        public virtual void Play()
        {
            Initialize();
        }
        #endregion
    }
}
