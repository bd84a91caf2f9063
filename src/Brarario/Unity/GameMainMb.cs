/*
 * Boots and runs the game from a Unity MonoBehaviour. Start first routes Unity's log messages into
 * the game's Log, then opens a log file and a Graylog logger. After that it either runs a build
 * check and quits, or validates the game, finds mod types by reflection, collects their maps and
 * starts a new game through Main. Update drives Main each frame until a fatal error or quit clears
 * it. The shutdown callbacks read m_main to decide what to tear down.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Utils;
using Brarario;
using Brarario.Collections;
using Brarario.Collections.ImmutableCollections;
using Brarario.Core;
using Brarario.Core.Map;
using Brarario.Core.Mods;
using Brarario.Logging;
using Brarario.Logging.Graylog;
using Brarario.Unity.MainMenu;
using UnityEngine;

namespace Brarario.Unity
{
    public class GameMainMb : MonoBehaviour
    {
        /// <summary>
        /// When this file exists at start, the run only validates the build, overwrites the file
        /// with the result and quits without creating Main.
        /// </summary>
        public const string BUILD_VALIDATION_FILE = "BuildValidation.txt";
        private readonly GlobalPlayerPrefs m_globalConfig;
        private readonly FileSystemHelper m_fsHelper;
        /// <summary>
        /// Stays none until Start passes validation, and is cleared by showFatalError and
        /// OnApplicationQuit. That stops Update and keeps OnDisable from terminating.
        /// </summary>
        private Option<Main> m_main;
        /// <summary>
        /// None when opening failed or after a write error; logToWriter checks this before every
        /// write.
        /// </summary>
        private Option<StreamWriter> m_logWriter;
        private Option<GraylogLogger> m_graylogWriter;
        /// <summary>
        /// Set by the first fatal error only; later errors are ignored so a single screen is shown.
        /// </summary>
        private Option<FatalErrorScreen> m_fatalErrorScreen;

        public GameMainMb()
        {
            m_globalConfig = new GlobalPlayerPrefs();
            m_fsHelper = new FileSystemHelper();
        }

        /// <summary>
        /// Returns false when GameValidator rejects the run, after either quitting at once or
        /// showing the error screen, so Start never creates Main in that case.
        /// </summary>
        private bool initialize()
        {
            string error;
            bool terminate;
            if (GameValidator.Initialize(out error, out terminate))
                return true;
            if (terminate)
                terminateProgram();
            else
                showFatalError(error);
            return false;
        }

        /// <summary>
        /// Looks up a public static GetMaps on each mod type and calls it with no arguments. Mods
        /// without it are skipped silently, and a wrong return type is logged. Any exception is
        /// caught per mod, so one failing mod does not stop the others.
        /// </summary>
        private static ImmutableArray<StaticIslandMapPreviewData> getMaps(ImmutableArray<AvailableModData> mods)
        {
            Lyst<StaticIslandMapPreviewData> maps = new Lyst<StaticIslandMapPreviewData>();
            foreach (AvailableModData mod in mods)
            {
                try
                {
                    MethodInfo methodInfo = mod.ModType.GetMethod("GetMaps", BindingFlags.Static | BindingFlags.Public);
                    if (methodInfo == null)
                        continue;
                    if (methodInfo.ReturnType != typeof(ImmutableArray<StaticIslandMapPreviewData>))
                    {
                        Log.Error("Invalid return type of " + mod.ModType.Name + ".GetMaps.");
                        continue;
                    }
                    // The return type check above guarantees that this cast matches.
                    maps.AddRange((ImmutableArray<StaticIslandMapPreviewData>)methodInfo.Invoke(null, null));
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, string.Format("Failed to load maps from mod '{0}'.", mod.ModType));
                }
            }
            // Sorts by difficulty, then by name id with ordinal comparison. Of two maps with equal
            // difficulty named "b" and "Z", "Z" comes first because uppercase letters sort before
            // lowercase.
            return maps.OrderBy(x => x.Difficulty).ThenBy(x => x.Name.Id, StringComparer.Ordinal).ToImmutableArray();
        }

        [PublicAPI("Unity MB API")]
        private void Start()
        {
            // Logging is set up before the build check and validation so their messages reach the
            // file and Graylog.
            registerUnityLogging();
            startLoggingToFile();
            startLoggingToGraylog();
            if (File.Exists(BUILD_VALIDATION_FILE))
            {
                bool isValid = BuildValidator.Validate(out string error);
                File.WriteAllText(BUILD_VALIDATION_FILE, isValid ? "Build validation passed." : "Build validation failed. " + error);
                terminateProgram();
                return;
            }
            if (!initialize())
                return;
            // Handlers are attached before StartNewGame, so a NewGameStarted raised during that
            // call already reaches Graylog.
            m_main = new Main();
            m_main.Value.NewGameStarted += onNewGameStarted;
            m_main.Value.GameTerminated += onGameTerminated;
            // The available mods are the IMod types of the loaded assemblies that can hold one.
            Assembly coreAssembly = typeof(IMod).Assembly;
            // Only the core assembly and those referencing it by full name are scanned. This
            // avoids calling GetTypes on unrelated assemblies. Interfaces count as abstract, so
            // IMod itself is excluded.
            ImmutableArray<AvailableModData> mods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => x == coreAssembly || x.GetReferencedAssemblies().Any(r => r.FullName == coreAssembly.FullName))
                .SelectMany(x => x.GetTypes())
                .Where(x => typeof(IMod).IsAssignableFrom(x) && !x.IsAbstract)
                .Select(x => new AvailableModData(x))
                .ToImmutableArray();
            // GameDebugConfigMb must sit on the same GameObject; GetComponent returns null
            // otherwise.
            m_main.Value.StartNewGame(GetComponent<GameDebugConfigMb>().GetNewGameConfigs(getMaps(mods)));
        }

        [PublicAPI("Unity MB API")]
        private void Update()
        {
            // There is no Main before initialization succeeds or after a fatal error or quit.
            if (m_main.IsNone)
                return;
            try
            {
                // A FatalGameException shows the error screen and drops Main, ending updates. Any
                // other exception is only logged, and the next frame calls Update again.
                m_main.Value.Update();
            }
            catch (FatalGameException ex)
            {
                Log.Exception(ex);
                showFatalError(ex.Message);
            }
            catch (Exception ex)
            {
                Log.Exception(ex, ex.GetType().Name + " was thrown during game update.");
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            // Losing focus (false) reports the game as being in the background (true).
            GlobalGfxSettings.NotifyIsInBackground(!focus);
        }

        [PublicAPI("Unity MB API")]
        private void OnDisable()
        {
            // Only terminates while a game runs; once Main is cleared, disabling does nothing.
            if (m_main.IsNone)
                return;
            Log.InfoDebug("OnDisable called on the main MB, terminating.");
            terminateProgram();
        }

        [PublicAPI("Unity MB API")]
        private void OnApplicationQuit()
        {
            GameValidator.Shutdown();
            // QuitGame errors are caught so both loggers still get stopped below.
            try
            {
                m_main.ValueOrNull?.QuitGame();
            }
            catch (Exception ex)
            {
                Log.Exception(ex, ex.GetType().Name + " thrown while terminating the game.");
            }
            m_main = Option<Main>.None;
            stopLoggingToFile();
            stopLoggingToGraylog();
        }

        private void showFatalError(string error)
        {
            if (m_fatalErrorScreen.HasValue)
                return;
            // The screen receives terminateProgram as its callback, and clearing Main stops Update
            // from running the game behind it.
            m_fatalErrorScreen = new FatalErrorScreen(error, terminateProgram);
            m_main = Option<Main>.None;
        }

        private static void terminateProgram()
        {
            // Every camera is turned off so nothing more renders while Application.Quit takes
            // effect.
            foreach (Camera camera in FindObjectsOfType<Camera>())
                camera.gameObject.SetActive(false);
            Application.Quit();
        }

        private void onNewGameStarted(DependencyResolver resolver)
        {
            // Either Graylog handler does nothing when Graylog failed to start.
            m_graylogWriter.ValueOrNull?.NotifyNewGameStarted(resolver);
        }

        private void onGameTerminated(DependencyResolver resolver)
        {
            m_graylogWriter.ValueOrNull?.NotifyGameTerminated();
        }

        private static void registerUnityLogging()
        {
            // The threaded event can fire on any thread, so unityLogReceived forwards to Log from
            // those threads too.
            Application.logMessageReceivedThreaded += unityLogReceived;
            Debug.Log("Unity logging registered");
        }

        private static void unityLogReceived(string message, string stacktrace, UnityEngine.LogType type)
        {
            switch (type)
            {
                // Unity asserts map to ExcPropagated. An unknown Unity type logs an extra error
                // naming it, then forwards the message as an error.
                case UnityEngine.LogType.Assert:
                    Log.Custom(Brarario.Logging.LogType.ExcPropagated, message, stacktrace);
                    break;
                case UnityEngine.LogType.Error:
                    Log.Custom(Brarario.Logging.LogType.Error, message, stacktrace);
                    break;
                case UnityEngine.LogType.Exception:
                    Log.Custom(Brarario.Logging.LogType.Exception, message, stacktrace);
                    break;
                case UnityEngine.LogType.Log:
                    Log.Custom(Brarario.Logging.LogType.Info, message, stacktrace);
                    break;
                case UnityEngine.LogType.Warning:
                    Log.Custom(Brarario.Logging.LogType.Warning, message, stacktrace);
                    break;
                default:
                    Log.Error(string.Format("Unhandled unity log type {0}", type));
                    Log.Custom(Brarario.Logging.LogType.Error, message, stacktrace);
                    break;
            }
        }

        private void startLoggingToFile()
        {
            // The directory path is read outside the first try, so pruning below still runs when
            // opening the file fails.
            string dirPath = m_fsHelper.GetDirPath(FileType.Logs);
            try
            {
                string timestampedFilePath = m_fsHelper.GetTimestampedFilePath("", FileType.Logs);
                m_logWriter = new StreamWriter(timestampedFilePath);
                Log.LogReceived += logToWriter;
                // Assert failures go to the file as well as regular log entries.
                Brarario.Assert.AssertFired += logToWriter;
                Log.InfoDebug("Started logging to file");
                // Flushes at once so the start line is on disk even if the game dies early.
                m_logWriter.Value.Flush();
            }
            catch (Exception ex)
            {
                // If the writer was opened and subscribed but the first flush threw, the handlers
                // stay attached. With the writer closed and cleared they do nothing.
                dropLogWriter();
                Log.Exception(ex, "Failed to start logging to file.");
            }
            try
            {
                int prunedCount = 0;
                long prunedBytes = 0;
                string extension = m_fsHelper.GetExtension(FileType.Logs);
                // Log files created more than five days ago, judged by UTC creation time, are
                // deleted.
                DateTime cutoff = DateTime.UtcNow.AddDays(-5.0);
                foreach (FileInfo file in new DirectoryInfo(dirPath).GetFiles())
                {
                    if (file.CreationTimeUtc < cutoff && file.Name.EndsWith(extension))
                    {
                        prunedBytes += file.Length;
                        file.Delete();
                        ++prunedCount;
                    }
                }

                if (prunedCount > 0)
                    Log.Info(string.Format("Pruned {0} log files with total size of {1} kB.", prunedCount, prunedBytes / 1024L));
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "Failed to start prune logs.");
            }
        }

        private void logToWriter(LogEntry logEntry)
        {
            if (m_logWriter.IsNone)
                return;
            try
            {
                m_logWriter.Value.WriteLine(logEntry.ToString(10, false, false));
                // Entries at or below Exception in the enum are flushed immediately; the others
                // stay buffered until a later flush or close.
                if (logEntry.Type <= Brarario.Logging.LogType.Exception)
                    m_logWriter.Value.Flush();
            }
            catch (Exception ex)
            {
                // The writer is dropped before logging the failure. When Log.Exception re-enters
                // this handler, it sees none and returns instead of failing again.
                dropLogWriter();
                Log.Exception(ex, "Failed to write log to file. Terminating logging.");
            }
        }

        private void dropLogWriter()
        {
            // The field is cleared before disposing, so reentrant log calls during Dispose skip
            // the writer.
            StreamWriter writer = m_logWriter.ValueOrNull;
            m_logWriter = Option<StreamWriter>.None;
            try
            {
                // Closing flushes the text that could not be written; when that fails again, the
                // file is closed all the same.
                writer?.Dispose();
            }
            catch (IOException)
            {
            }
        }

        private void stopLoggingToFile()
        {
            // Nothing to do when opening failed or the writer was dropped.
            if (m_logWriter.IsNone)
                return;
            // Logged while still subscribed, so this line is the last one in the file.
            Log.Info("Closing file logging");
            Log.LogReceived -= logToWriter;
            Brarario.Assert.AssertFired -= logToWriter;
            m_logWriter.Value.Flush();
            m_logWriter.Value.Close();
            m_logWriter = Option<StreamWriter>.None;
        }

        private void startLoggingToGraylog()
        {
            Brarario.Assert.That(m_globalConfig).IsNotNull("");
            try
            {
                m_graylogWriter = new GraylogLogger(m_globalConfig);
                m_graylogWriter.Value.Start();
                // Start can return without logging having started; success is reported only when
                // it did.
                if (m_graylogWriter.Value.IsLoggingStarted)
                    Log.Info("Started logging to graylog");
            }
            catch (Exception ex)
            {
                // Cleared so the game notifications and stopLoggingToGraylog skip the failed
                // logger.
                m_graylogWriter = Option<GraylogLogger>.None;
                Log.Exception(ex, "Failed to start logging.");
            }
        }

        private void stopLoggingToGraylog()
        {
            if (m_graylogWriter.IsNone)
                return;
            Log.Info("Closing graylog logging.");
            m_graylogWriter.Value.StopAndDispose();
            m_graylogWriter = Option<GraylogLogger>.None;
        }
    }
}
