/*
 * Global usings shared by all test files, and the base class that resets the static Unity, Steam
 * and logging state before each test. Parallel runs are turned off because every test changes that
 * shared static state.
 */
global using System;
global using System.IO;
global using System.Linq;
global using System.Reflection;
global using Brarario;
global using Brarario.Base;
global using Brarario.Base.Terrain.Maps;
global using Brarario.Core;
global using Brarario.Core.Map;
global using Brarario.Unity;
global using Steamworks;
global using UnityEngine;
global using Xunit;
global using Assert = Xunit.Assert;
global using LogEntry = Brarario.Logging.LogEntry;
global using LogType = Brarario.Logging.LogType;
using System.Collections.Generic;
using Brarario.Logging;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrararioTests
{
    /// <summary>
    /// Each test starts from an empty scene in a data folder of its own, unpaid, with its log entries
    /// captured.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        /// <summary>
        /// Filled by the Log.LogReceived handler and read by Logged and the tests.
        /// </summary>
        protected readonly List<LogEntry> Entries = new List<LogEntry>();
        protected bool QuitCalled;

        protected SceneTest()
        {
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
                UnityEngine.Object.DestroyImmediate(go);
            // A fresh GUID folder keeps log files and pruning from one test out of the next.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "brarario-tests", Guid.NewGuid().ToString("N"));
            SteamApps.IsSubscribed = false;
            Input.anyKeyDown = false;
            Log.LogReceived += Entries.Add;
            Application.quitting += onQuit;
        }

        protected bool Logged(string message) => Entries.Any(x => x.Message == message);

        public void Dispose()
        {
            // Unhooking keeps later tests' log entries and quits out of this instance.
            Log.LogReceived -= Entries.Add;
            Application.quitting -= onQuit;
        }

        private void onQuit() => QuitCalled = true;
    }
}
