using UnityEngine;

namespace Brarario.Unity
{
    public static class GlobalGfxSettings
    {
        public const int BACKGROUND_FRAME_RATE = 10;
        private static bool s_isInBackground;
        private static int s_foregroundFrameRate;

        /// <summary>
        /// Caps the frame rate while the game is in the background and restores it after.
        /// </summary>
        public static void NotifyIsInBackground(bool isInBackground)
        {
            if (isInBackground == s_isInBackground)
                return;
            s_isInBackground = isInBackground;
            if (isInBackground)
            {
                s_foregroundFrameRate = Application.targetFrameRate;
                Application.targetFrameRate = BACKGROUND_FRAME_RATE;
            }
            else
            {
                Application.targetFrameRate = s_foregroundFrameRate;
            }
        }
    }
}
