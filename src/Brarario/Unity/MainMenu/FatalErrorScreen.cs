/*
 * Logs a fatal error and leaves a scene object whose per-frame Update runs the quit action on the
 * first frame with a key pressed.
 */
using System;
using UnityEngine;

namespace Brarario.Unity.MainMenu
{
    /// <summary>
    /// Shows a fatal error and calls onQuit on the first key press.
    /// </summary>
    public class FatalErrorScreen
    {
        public FatalErrorScreen(string error, Action onQuit)
        {
            Debug.LogError("Fatal error: " + error + "\nPress any key to quit.");
            new GameObject("FatalErrorScreen").AddComponent<FatalErrorScreenMb>().OnQuit = onQuit;
        }
    }

    internal class FatalErrorScreenMb : MonoBehaviour
    {
        public Action OnQuit;

        [PublicAPI("Unity MB API")]
        private void Update()
        {
            if (OnQuit == null || !Input.anyKeyDown)
                return;
            Action onQuit = OnQuit;
            // OnQuit is cleared before the call, so later key presses, even during onQuit, find it
            // null and do nothing, and the action runs once.
            OnQuit = null;
            onQuit();
        }
    }
}
