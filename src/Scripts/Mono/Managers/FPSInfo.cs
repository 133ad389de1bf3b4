/*
 * StartMonitoring creates an object that survives scene loads. Update keeps a smoothed frame time,
 * and OnGUI turns it into FPS, tracks the lowest and highest values, and draws a label with the
 * device model. Five seconds after start, the low and high values are reset to the current FPS to
 * drop startup readings.
 */
using UnityEngine;
using System.Collections;

namespace Assets.Scripts.Mono
{
    /// <summary>
    /// Facility to show our FPS in realtime
    /// </summary>
    public class FPSInfo : MonoBehaviour
    {
        /// <summary>
        /// deltaTime starts at 0, so FPS is infinite until Update has run. lowFPS starts at 0, so
        /// it cannot drop until the reset sets it.
        /// </summary>
        float deltaTime = 0.0f;
        float lowFPS = 0.0f;
        float highFPS = 0.0f;
        float fps = 0.0f;


        void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
            StartCoroutine(ResetCounters());
        }

        IEnumerator ResetCounters()
        {
            yield return new WaitForSeconds(5f);
            lowFPS = fps;
            highFPS = fps;
        }

        void OnGUI()
        {
            int w = Screen.width, h = Screen.height;

            GUIStyle style = new GUIStyle();

            // Integer division on screen height: with h = 1080, the label rect is 21 px high and
            // the font size is 32.
            Rect rect = new Rect(0f, 0f, (float)w, (float)(h * 2 / 100));
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = h * 3 / 100;
            style.normal.textColor = new Color(255f, 255f, 255f, 1.0f);
            fps = 1.0f / deltaTime;
            if (fps < lowFPS)
                lowFPS = fps;
            if (fps > highFPS)
                highFPS = fps;

            string lowStats = string.Format("{0:00}", lowFPS);
            string highStats = string.Format("{0:00}", highFPS);
            string FPS = string.Format("  ({0:00} fps)", fps);
            string devicename = SystemInfo.deviceModel;
            string text = devicename + " LowFPS: " + lowStats.ToString() + " HighFPS: " + highStats.ToString() + FPS.ToString();
            GUI.Label(rect, text, style);
        }

        void Update()
        {
            // Moving average with weight 0.1. Example: deltaTime 0.02 and a 0.03 s frame give
            // 0.021.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        }

        /// <summary>
        /// Each call creates another instance; Awake marks each one to survive scene loads.
        /// </summary>
        public static void StartMonitoring()
        {
            GameObject empty = new GameObject("FPSInfo");
            empty.AddComponent<FPSInfo>();
        }
    }
}
