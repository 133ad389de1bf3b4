/*
 * Shows the disclaimer area for a set time and then completes this flow step. The first run uses
 * the full duration; once a PlayerPrefs key has been stored, later runs use the fast duration. The
 * key is written after the wait ends.
 */
using UnityEngine;
using System.Collections;

namespace Assets.Scripts.Mono
{
    public class DisclaimerFlowStep : GameFlowStep
    {
        const string FirstDisclaimerKey = "DisclaimerSeenKey";

        [SerializeField]
        GameObject _disclaimerArea;
        [SerializeField]
        float _disclaimerDuration;
        [SerializeField]
        float _disclaimerFastDuration;

        void OnEnable() {
            StepMessage(string.Empty);

            var duration = _disclaimerDuration;
            // Only the key's existence matters; its stored value is never read.
            if (PlayerPrefs.HasKey(FirstDisclaimerKey)) {
                duration = _disclaimerFastDuration;
            }
            StartCoroutine(CoDisplayDisclaimer(duration));
        }

        IEnumerator CoDisplayDisclaimer(float seconds) {
            _disclaimerArea.SetActive(true);
            yield return new WaitForSeconds(seconds);

            // The key is saved only after the full wait, so if the app closes earlier, the next
            // launch still uses the full duration.
            if (!PlayerPrefs.HasKey(FirstDisclaimerKey)) {
                PlayerPrefs.SetInt(FirstDisclaimerKey, 1);
                PlayerPrefs.Save();
            }
            NotifyStepComplete();
        }
    }
}
