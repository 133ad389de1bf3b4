/*
 * Shakes the main camera along smooth sine and cosine paths, starting from random phases and
 * fading out over the last quarter of the duration. Setting test in the inspector triggers a shake
 * on the next Update. A new shake restores the rest position and then restarts.
 */
using System.Collections;
using UnityEngine;

public class PeriodicShake : MonoBehaviour
{
    public bool test;
    public float duration = 0.5f;
    public float speed = 3.0f;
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
        float elapsed = 0.0f;
        
        // Random starting phases make each shake follow a different path.
        float randomStartX = Random.Range(-1000.0f, 1000.0f);
        float randomStartY = Random.Range(-1000.0f, 1000.0f);

        Vector3 originalCamPos = Camera.main.transform.position;
        restCamPos = originalCamPos;
        shaking = true;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / duration;
            // The damper stays at 1 until 75 percent of the duration, then falls to 0 at the end.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map noise to [-1, 1]
            float x = Mathf.Sin(randomStartX+percentComplete*speed);
            float y = Mathf.Cos(randomStartY+percentComplete*speed);

            x *= magnitude * damper;
            y *= magnitude * damper;
			
			Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            yield return null;
        }

		Camera.main.transform.position = originalCamPos;
		shaking = false;
    }
}
