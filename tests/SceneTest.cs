using System;
using System.Collections.Generic;
using System.IO;
using Brarario.Logging;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrararioTests
{
    /// <summary>
    /// Each test starts from an empty scene in a data folder of its own, unpaid, with its log entries
    /// captured.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly List<LogEntry> Entries = new List<LogEntry>();
        protected bool QuitCalled;

        protected SceneTest()
        {
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
                UnityEngine.Object.DestroyImmediate(go);
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "brarario-tests", Guid.NewGuid().ToString("N"));
            SteamApps.IsSubscribed = false;
            Input.anyKeyDown = false;
            Log.LogReceived += Entries.Add;
            Application.quitting += onQuit;
        }

        public void Dispose()
        {
            Log.LogReceived -= Entries.Add;
            Application.quitting -= onQuit;
        }

        private void onQuit()
        {
            QuitCalled = true;
        }
    }
}
