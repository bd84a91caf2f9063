/*
 * Drives GameMainMb through the Unity messages Start, Update and OnApplicationQuit sent to one
 * scene object, then checks the log file, the captured log entries, quitting, and GELF datagrams
 * received over UDP. The constructor adds the debug config and the main component, and tests
 * change the config before Start reads it. startOwnedGame sets the Steam subscription flag and
 * then reads the private m_main by reflection, so that game events can be hooked before the first
 * Update. Reflection also calls the private static getMaps with hand-made mod types.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Brarario.Collections.ImmutableCollections;
using Brarario.Core.Mods;

namespace BrararioTests
{
    public class GameMainTests : SceneTest
    {
        private readonly GameObject m_scene = new GameObject("Main");
        /// <summary>
        /// Kept so that tests can set debug fields such as the seed or map before Start runs.
        /// </summary>
        private readonly GameDebugConfigMb m_config;

        public GameMainTests()
        {
            m_config = m_scene.AddComponent<GameDebugConfigMb>();
            m_scene.AddComponent<GameMainMb>();
        }

        private Main startOwnedGame()
        {
            // SceneTest resets this flag to false, and an unsubscribed Start ends on the fatal
            // error screen, so it must be set before Start.
            SteamApps.IsSubscribed = true;
            m_scene.SendMessage("Start");
            FieldInfo main = typeof(GameMainMb).GetField("m_main", BindingFlags.Instance | BindingFlags.NonPublic);
            // Unwraps the Option that Start filled with the running Main.
            return ((Option<Main>)main.GetValue(m_scene.GetComponent<GameMainMb>())).Value;
        }

        private static string readLog()
        {
            // Single also asserts that exactly one .log file exists in the Logs folder.
            string path = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Logs"), "*.log").Single();
            // ReadWrite sharing lets the test read the log while the game still has it open for
            // writing.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(stream).ReadToEnd();
        }

        /// <summary>
        /// Fails unless exactly one object has this name.
        /// </summary>
        private GameObject fatalErrorScreen() => UnityEngine.Object.FindObjectsOfType<GameObject>().Single(x => x.name == "FatalErrorScreen");

        [Fact]
        public void UnpaidStartShowsTheErrorAndQuitsOnKeyPress()
        {
            m_scene.SendMessage("Start");
            Assert.Contains("[Error] Fatal error: This copy of the game is not owned", readLog());
            Assert.DoesNotContain(Entries, x => x.Message.StartsWith("New game started") || x.Message.Contains("graylog"));
            // Without a key press, an Update on the screen must not quit.
            fatalErrorScreen().SendMessage("Update");
            Assert.False(QuitCalled);
            Input.anyKeyDown = true;
            fatalErrorScreen().SendMessage("Update");
            Assert.True(QuitCalled);
            m_scene.SendMessage("OnApplicationQuit");
            Assert.False(SteamClient.IsValid);
            Assert.EndsWith("[Info] Closing file logging", readLog().TrimEnd());
        }

        [Fact]
        public void OwnedStartRunsTheDebugConfigsGameLoggingToGraylogUntilQuit()
        {
            using UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            listener.Client.ReceiveTimeout = 5000;
            // Port 0 lets the OS choose a free port, which is read back here so the game sends to
            // the listener.
            PlayerPrefs.SetString("GraylogServer", "127.0.0.1:" + ((IPEndPoint)listener.Client.LocalEndPoint).Port);
            m_config.RandomSeed = "Seed42";
            Main main = startOwnedGame();
            // Clearing prefs after Start means the logging later in the test can only use what
            // Start already read.
            PlayerPrefs.DeleteAll();
            DependencyResolver started = null, terminated = null;
            // Handlers are attached before the first Update because that Update starts the new
            // game, as the next assertion checks.
            main.NewGameStarted += x => started = x;
            main.GameTerminated += x => terminated = x;
            m_scene.SendMessage("Update");
            Assert.Equal("Seed42", started.Resolve<BaseModConfig>().MapRandomSeed);
            Assert.Equal(typeof(GreenValleyMapData), started.Resolve<StaticIslandMapProviderConfig>().IslandMapDataType);
            // These two Updates give the simulation steps counted in the termination message
            // below.
            m_scene.SendMessage("Update");
            m_scene.SendMessage("Update");
            m_scene.SendMessage("OnApplicationQuit");
            Assert.Same(started, terminated);

            // While the game runs, each GELF datagram carries its seed.
            var gelf = new Dictionary<string, JsonElement>();
            IPEndPoint from = null;
            // Keyed by short_message, so a repeated message keeps only its latest datagram; the
            // loop stops at the graylog close message.
            while (!gelf.ContainsKey("Closing graylog logging."))
            {
                JsonElement message = JsonDocument.Parse(listener.Receive(ref from)).RootElement;
                gelf[message.GetProperty("short_message").GetString()] = message;
            }
            JsonElement gameTerminated = gelf["Game terminated after 2 simulation steps."];
            Assert.Equal("1.1", gameTerminated.GetProperty("version").GetString());
            Assert.Equal("Seed42", gameTerminated.GetProperty("_map_seed").GetString());
            // File logging closes after the game has ended, so this datagram has no seed.
            Assert.False(gelf["Closing file logging"].TryGetProperty("_map_seed", out _));
        }

        [Fact]
        public void NullConfigEndsInTheFatalErrorScreen()
        {
            // The registry has no such map, so there is no config for it.
            m_config.StaticMapConfig.StaticIslandMap = (StaticIslandMap)99;
            startOwnedGame();
            m_scene.SendMessage("Update");
            Assert.True(Logged("Fatal error: The new game's configs hold a null config.\nPress any key to quit."));
            Assert.NotNull(fatalErrorScreen());
            m_scene.SendMessage("OnApplicationQuit");
        }

        /// <summary>
        /// Returns a plain array, not an ImmutableArray, so getMaps logs an invalid return type.
        /// </summary>
        private class ArrayMapsMod
        {
            public static StaticIslandMapPreviewData[] GetMaps() => new StaticIslandMapPreviewData[0];
        }

        private class MapsMod
        {
            /// <summary>
            /// Each entry is name/difficulty; the names differ only in case and letter to test
            /// ordinal sorting.
            /// </summary>
            public static ImmutableArray<StaticIslandMapPreviewData> GetMaps() => new[] { "b/Easy", "a/Hard", "a/Easy", "B/Easy" }
                .Select(x => new StaticIslandMapPreviewData(null, new LocStr(x.Split('/')[0]), Enum.Parse<MapDifficulty>(x.Split('/')[1]))).ToImmutableArray();
        }

        [Fact]
        public void GetMapsSortsByDifficultyThenOrdinalNameAndSkipsOtherMods()
        {
            // object has no GetMaps method, so it stands for a mod that offers no maps.
            var mods = new[] { typeof(object), typeof(ArrayMapsMod), typeof(MapsMod) }.Select(x => new AvailableModData(x)).ToImmutableArray();
            var maps = (ImmutableArray<StaticIslandMapPreviewData>)typeof(GameMainMb)
                .GetMethod("getMaps", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { mods });
            // Easy sorts before Hard, and within Easy ordinal order puts "B" (0x42) before "a"
            // (0x61) before "b".
            Assert.Equal(new[] { "B/Easy", "a/Easy", "b/Easy", "a/Hard" }, maps.Select(x => x.Name.Id + "/" + x.Difficulty));
            Assert.True(Logged("Invalid return type of ArrayMapsMod.GetMaps."));
        }

        [Fact]
        public void StartPrunesOldLogsAndForwardsUnityWarnings()
        {
            string logs = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Logs")).FullName;
            foreach (string name in new[] { "old1.log", "old2.log", "new.log", "old.txt" })
            {
                File.WriteAllText(Path.Combine(logs, name), "x");
                if (name.StartsWith("old"))
                    File.SetCreationTimeUtc(Path.Combine(logs, name), DateTime.UtcNow.AddDays(-6));
            }
            m_scene.SendMessage("Start");
            // A Unity warning logged after Start must show up among the captured entries.
            UnityEngine.Debug.LogWarning("careful");
            m_scene.SendMessage("OnApplicationQuit");
            // Names of nine or more characters are dropped, which leaves out the log that Start
            // itself creates.
            Assert.Equal(new[] { "new.log", "old.txt" }, Directory.GetFiles(logs).Select(Path.GetFileName).Where(x => x.Length < 9).Order());
            Assert.Contains(Entries, x => x.Type == LogType.Warning && x.Message == "careful");
        }

        [Fact]
        public void BuildValidationFileMakesStartValidateAndQuit()
        {
            // An empty file at this path makes Start run build validation, write its result into
            // the file and quit.
            File.WriteAllText(GameMainMb.BUILD_VALIDATION_FILE, "");
            m_scene.SendMessage("Start");
            Assert.Equal("Build validation failed. Not obfuscated!", File.ReadAllText(GameMainMb.BUILD_VALIDATION_FILE));
            File.Delete(GameMainMb.BUILD_VALIDATION_FILE);
            Assert.True(QuitCalled && Logged("Not obfuscated!"));
            // Every error entry is the validation message, so nothing else failed during this
            // start.
            Assert.All(Entries.Where(x => x.Type == LogType.Error), x => Assert.Equal("Not obfuscated!", x.Message));
            m_scene.SendMessage("OnApplicationQuit");
        }
    }
}
