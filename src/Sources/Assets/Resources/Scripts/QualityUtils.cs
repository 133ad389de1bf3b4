using UnityEngine;

namespace Assets.Scripts
{
    public static class QualityUtils
    {
        private const int HighQualityMinResolution = 1080;
        private const int MediumQualityMinResolution = 720;

        // Picks the asset bundle quality folder from the screen's shorter side.
        public static string GetQualitySetting()
        {
            int resolution = Mathf.Min(Screen.width, Screen.height);
            if (resolution >= HighQualityMinResolution)
            {
                return QualityString.High;
            }
            if (resolution >= MediumQualityMinResolution)
            {
                return QualityString.Medium;
            }
            return QualityString.Low;
        }

        public static bool SupportsShadows()
        {
            return GetQualitySetting() != QualityString.Low;
        }
    }
}
