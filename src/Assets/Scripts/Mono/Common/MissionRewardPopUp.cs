/*
 * Mission reward banner that slides in, holds for three seconds, slides out and then destroys
 * itself. Popups that already exist delay the slide-in, so several rewards display one after
 * another instead of overlapping.
 */
using System.Linq;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
    public class MissionRewardPopUp : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _title;
        [SerializeField]
        private TextMeshProUGUI _description;

        private void Awake()
        {
            Canvas canvas = GetComponentInChildren<Canvas>();
            if (canvas != null)
            {
                canvas.EnableBestCanvasScaler();
            }
        }
        
        public void SetTexts(string title, string description)
        {
            _title.text = title;
            _description.text = description;
        }

        public void Animate()
        {
            // The count includes this popup, hence the minus one. Each earlier popup adds 3.5 s
            // (0.5 s move plus 3 s hold), so with two others present the slide-in waits 7 s.
            int popUps = FindObjectsOfType(typeof(MissionRewardPopUp)).Count() - 1; // get existing popups
            iTween.MoveTo(gameObject, iTween.Hash(
                "position", Vector3.zero,
                    "delay", popUps * (3f + 0.5f), // wait for it.
                      "time", 0.5,
                "oncomplete", "AnimateBack",
          "oncompletetarget", gameObject));
        }
        
        /// <summary>
        /// Called by iTween when the slide-in completes; the 3 s delay is how long the popup stays
        /// visible.
        /// </summary>
        private void AnimateBack()
        {
            iTween.MoveTo(gameObject, iTween.Hash(
                "position", new Vector3(0, -250f, 0),
                    "time", 0.5,
                   "delay", 3f,
              "oncomplete", "DestroySelf",
        "oncompletetarget", gameObject));
        }

        private void DestroySelf()
        {
            // Removal happens at once, so a later popup's FindObjectsOfType count no longer
            // includes this one.
            DestroyImmediate(gameObject);
        }
    }
}
