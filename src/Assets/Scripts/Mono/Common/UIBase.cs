/*
 * Base for UI screens that show and hide by toggling their GameObject and can block input across
 * the scene. DisableAllUIInteractions records every currently interactable Selectable, turns them
 * all off, then turns back on the recorded ones among this object's children, so only this UI
 * stays usable. ReEnableAllUIInteractions restores the recorded set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Common
{
    /// <summary>
    /// base class for UIs.
    /// </summary>
    public abstract class UIBase : MonoBehaviour
    {
        private List<Selectable> _disabledSelectables = new List<Selectable>();

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
        

        protected void ReEnableAllUIInteractions()
        {
            EnableUIInteractions(_disabledSelectables, true);
        }

        protected void DisableAllUIInteractions()
        {
            ComputeSelectablesListToDisable();

            EnableUIInteractions(_disabledSelectables, false);

            // Children that were already non-interactable are not in the recorded list, so they
            // stay off.
            EnableUIInteractions(this.transform.GetComponentsInChildren<Selectable>().Where(s => _disabledSelectables.Contains(s)).ToList(), true);
        }


        private void EnableUIInteractions(ICollection<Selectable> selectables, bool on)
        {
            foreach (Selectable selectable in selectables)
            {
                selectable.interactable = on;
            }
        }

        private void ComputeSelectablesListToDisable()
        {
            _disabledSelectables.Clear();
            foreach (Selectable selectable in Selectable.allSelectables)
            {
                if (selectable.interactable)
                {
                    _disabledSelectables.Add(selectable);
                }
            }
        }
    }
}
