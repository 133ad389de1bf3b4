/*
 * Shakes the main camera using offsets from Noise.GetNoise sampled along a moving coordinate.
 * Setting test in the inspector triggers a shake on the next Update. A new shake restores the rest
 * position and restarts. The shake stays at full strength for the first half of the duration, then
 * fades.
 */
using System.Collections;
using UnityEngine;
using Util;

public class PerlinShake : MonoBehaviour
{
    public bool test;
    public float duration = 0.5f;
    public float speed = 1f;
    public float magnitude = 0.1f;
    
    private bool shaking;
    private Vector3 restCamPos;

    public void PlayShake()
    {
        StopAllCoroutines();
        if (shaking)
        {
            Camera.main.transform.position = restCamPos;
            shaking = false;
        }
        StartCoroutine("Shake");
    }

    void Update()
    {
		if (test)
        {
            test = false;
            PlayShake();
        }
    }

    IEnumerator Shake()
    {
        var elapsed = 0.0f;

        Vector3 originalCamPos = Camera.main.transform.position;
        restCamPos = originalCamPos;
        shaking = true;

        // A random starting coordinate makes each shake sample a different stretch of noise.
        float randomStart = Random.Range(-1000.0f, 1000.0f);

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / duration;
            // The damper stays at 1 until halfway, then falls linearly. For example, at 75
            // percent, 2 × 0.75 − 1 = 0.5, giving a damper of 0.5.
            float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

            float alpha = randomStart + speed * percentComplete;
            // Sampling along different axes for x and y makes the two offsets differ. The ×2−1
            // mapping gives no offset for a noise value of 0.5.
            float x = (float)Noise.GetNoise(alpha, 0d, 0d) * 2f - 1f;
            float y = (float)Noise.GetNoise(0d, alpha, 0d) * 2f - 1f;

            x *= magnitude * damper;
            y *= magnitude * damper;
			
			Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            yield return null;
        }

		Camera.main.transform.position = originalCamPos;
		shaking = false;
    }
}
