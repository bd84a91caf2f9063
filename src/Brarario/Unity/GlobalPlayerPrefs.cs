using UnityEngine;

namespace Brarario.Unity
{
    /// <summary>
    /// Settings of this machine's player, kept in the player prefs.
    /// </summary>
    public class GlobalPlayerPrefs
    {
        /// <summary>
        /// The Graylog server as "host:port", or empty when logs are not sent.
        /// </summary>
        public string GraylogServer => PlayerPrefs.GetString("GraylogServer", "");
    }
}
