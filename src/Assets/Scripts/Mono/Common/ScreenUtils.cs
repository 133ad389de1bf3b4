/*
 * Captures the screen size, its half and the width/height aspect ratio once, in the static
 * constructor on first use of the class, and exposes them as read-only properties. The
 * Is...OrAlmost properties classify the ratio by which of three reference ratios is closest, using
 * distances computed at the same time. Values are not refreshed afterwards, so a later resolution
 * change is not seen.
 */
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
    /// <summary>
    /// Contains all datas about screen size.
    /// As we ask multi-platform implementation, it's useful to share screen metrics datas.
    /// </summary>
    public static class ScreenUtils
    {
        /// <summary>
        /// some const related to screen size.
        /// </summary>
        public const float Ratio43 = 4.0f / 3.0f;
        public const float Ratio169 = 16.0f / 9.0f;
        public const float Ratio1610 = 1.6f;
        public const float Ratio169Reverse = 9.0f / 16.0f;

        private static Vector2 _screenSize;
        private static Vector2 _middleScreen;
        private static float _currentRatio;
        private static float _deltaTo169;
        private static float _deltaTo43;
        private static float _deltaTo1610;

        public static float ScreenWidth { get { return _screenSize.x; } }
        public static float ScreenHeight { get { return _screenSize.y; } }

        public static float HalfScreenWidth { get { return _middleScreen.x; } }
        public static float HalfScreenHeight { get { return _middleScreen.y; } }

        public static Vector2 ScreenSize { get { return _screenSize; } }
        public static Vector2 MiddleScreen { get { return _middleScreen; } }

        public static float CurrentRatio { get { return _currentRatio; } }

        public static bool Is169OrAlmost { get { return IsMinValue(_deltaTo169, _deltaTo43, _deltaTo1610); } }
        public static bool Is43OrAlmost { get { return IsMinValue(_deltaTo43, _deltaTo169, _deltaTo1610); } }
        public static bool Is1610OrAlmost { get { return IsMinValue(_deltaTo1610, _deltaTo169, _deltaTo43); } }
        
        // Methods

        static ScreenUtils()
        {
            //ScreenSize init
            _screenSize.x = Screen.width;
            _screenSize.y = Screen.height;

            _middleScreen.x = ScreenWidth * 0.5f;
            _middleScreen.y = ScreenHeight * 0.5f;

            // For 1920x1080 the ratio is 1.778, giving distances of 0 to 16:9, 0.444 to 4:3 and
            // 0.178 to 16:10, so only Is169OrAlmost is true.
            _currentRatio = ScreenWidth / ScreenHeight;
            _deltaTo169 = Mathf.Abs(_currentRatio - ScreenUtils.Ratio169);
            _deltaTo43 = Mathf.Abs(_currentRatio - ScreenUtils.Ratio43);
            _deltaTo1610 = Mathf.Abs(_currentRatio - ScreenUtils.Ratio1610);
        }

        /// <summary>
        /// method to compute ratio proximity.
        /// in this file because only helper for resolution testing.
        /// </summary>
        private static bool IsMinValue(float val, params float[] refValues)
        {
            // True when no reference value is strictly below val, so on an exact tie between two
            // distances both matching properties return true.
            for (int i = 0; i < refValues.Length; ++i)
            {
                if (refValues[i] < val)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
