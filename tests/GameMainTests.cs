using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using Brarario;
using Brarario.Base;
using Brarario.Base.Terrain.Maps;
using Brarario.Collections.ImmutableCollections;
using Brarario.Core;
using Brarario.Core.Map;
using Brarario.Core.Mods;
using Brarario.Logging;
using Brarario.Unity;
using Steamworks;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace BrararioTests
{
    public class GameMainTests : SceneTest
    {
        private readonly GameObject m_scene = new GameObject("Main");
        private readonly GameDebugConfigMb m_config;

        public GameMainTests()
        {
            m_config = m_scene.AddComponent<GameDebugConfigMb>();
            m_scene.AddComponent<GameMainMb>();
        }

        private Main startOwnedGame()
        {
            SteamApps.IsSubscribed = true;
            m_scene.SendMessage("Start");
            FieldInfo field = typeof(GameMainMb).GetField("m_main", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((Option<Main>)field.GetValue(m_scene.GetComponent<GameMainMb>())).Value;
        }

        private static string readLog()
        {
            string path = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Logs"), "*.log").Single();
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(stream).ReadToEnd();
        }

        [Fact]
        public void UnpaidStartShowsTheErrorAndQuitsOnKeyPress()
        {
            m_scene.SendMessage("Start");
            Assert.Contains("[Error] Fatal error: This copy of the game is not owned", readLog());
            Assert.DoesNotContain(Entries, x => x.Message.StartsWith("New game started") || x.Message == "Started logging to graylog");
            GameObject screen = UnityEngine.Object.FindObjectsOfType<GameObject>().Single(x => x.name == "FatalErrorScreen");
            screen.SendMessage("Update");
            Assert.False(QuitCalled);
            Input.anyKeyDown = true;
            screen.SendMessage("Update");
            Assert.True(QuitCalled);
            m_scene.SendMessage("OnApplicationQuit");
            Assert.False(SteamClient.IsValid);
            Assert.EndsWith("[Info] Closing file logging", readLog().TrimEnd());
        }

        [Fact]
        public void OwnedStartRunsTheDebugConfigsGameUntilQuit()
        {
            m_config.RandomSeed = "Seed42";
            Main main = startOwnedGame();
            DependencyResolver started = null, terminated = null;
            main.NewGameStarted += x => started = x;
            main.GameTerminated += x => terminated = x;
            m_scene.SendMessage("Update");
            Assert.Equal("Seed42", started.Resolve<BaseModConfig>().MapRandomSeed);
            Assert.Equal(typeof(GreenValleyMapData), started.Resolve<StaticIslandMapProviderConfig>().IslandMapDataType);
            m_scene.SendMessage("Update");
            m_scene.SendMessage("Update");
            m_scene.SendMessage("OnApplicationQuit");
            Assert.Same(started, terminated);
            Assert.Contains(Entries, x => x.Message == "Game terminated after 2 simulation steps.");
        }

        [Fact]
        public void NullConfigEndsInTheFatalErrorScreen()
        {
            // A static map that the registry lacks has no config.
            m_config.StaticMapConfig.StaticIslandMap = (StaticIslandMap)99;
            startOwnedGame();
            m_scene.SendMessage("Update");
            Assert.Contains(Entries, x => x.Type == Brarario.Logging.LogType.Error && x.Message.StartsWith("Fatal error: The new game's configs hold a null config."));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<GameObject>(), x => x.name == "FatalErrorScreen");
            m_scene.SendMessage("OnApplicationQuit");
        }

        private class NoMapsMod
        {
        }

        private class ArrayMapsMod
        {
            public static StaticIslandMapPreviewData[] GetMaps() => new StaticIslandMapPreviewData[0];
        }

        private class MapsMod
        {
            public static ImmutableArray<StaticIslandMapPreviewData> GetMaps()
            {
                return new[] { ("b", MapDifficulty.Easy), ("a", MapDifficulty.Hard), ("a", MapDifficulty.Easy), ("B", MapDifficulty.Easy) }
                    .Select(x => new StaticIslandMapPreviewData(typeof(object), new LocStr(x.Item1), x.Item2)).ToImmutableArray();
            }
        }

        [Fact]
        public void GetMapsSortsByDifficultyThenOrdinalNameAndSkipsOtherMods()
        {
            ImmutableArray<AvailableModData> mods = new[] { typeof(NoMapsMod), typeof(ArrayMapsMod), typeof(MapsMod) }
                .Select(x => new AvailableModData(x)).ToImmutableArray();
            var maps = (ImmutableArray<StaticIslandMapPreviewData>)typeof(GameMainMb)
                .GetMethod("getMaps", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { mods });
            Assert.Equal(new[] { "B/Easy", "a/Easy", "b/Easy", "a/Hard" }, maps.Select(x => x.Name.Id + "/" + x.Difficulty));
            Assert.Contains(Entries, x => x.Type == Brarario.Logging.LogType.Error && x.Message == "Invalid return type of ArrayMapsMod.GetMaps.");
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
            UnityEngine.Debug.LogWarning("careful");
            m_scene.SendMessage("OnApplicationQuit");
            Assert.Equal(new[] { "new.log", "old.txt" }, Directory.GetFiles(logs).Select(Path.GetFileName).Where(x => x.Length < 10).OrderBy(x => x));
            Assert.Contains(Entries, x => x.Message == "Pruned 2 log files with total size of 0 kB.");
            Assert.DoesNotContain(Entries, x => x.Message == "Failed to start prune logs.");
            Assert.Contains(Entries, x => x.Type == Brarario.Logging.LogType.Warning && x.Message == "careful");
        }

        [Fact]
        public void GraylogGetsGelfDatagramsWithTheSeedWhileTheGameRuns()
        {
            using UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            listener.Client.ReceiveTimeout = 5000;
            PlayerPrefs.SetString("GraylogServer", "127.0.0.1:" + ((IPEndPoint)listener.Client.LocalEndPoint).Port);
            m_config.RandomSeed = "GelfSeed";
            try
            {
                startOwnedGame();
                m_scene.SendMessage("Update");
                m_scene.SendMessage("OnApplicationQuit");
            }
            finally
            {
                PlayerPrefs.DeleteAll();
            }
            Assert.Contains(Entries, x => x.Message == "Started logging to graylog");
            Dictionary<string, JsonElement> gelf = new Dictionary<string, JsonElement>();
            IPEndPoint from = null;
            while (!gelf.ContainsKey("Closing graylog logging."))
            {
                JsonElement message = JsonDocument.Parse(listener.Receive(ref from)).RootElement;
                gelf[message.GetProperty("short_message").GetString()] = message;
            }
            JsonElement terminated = gelf["Game terminated after 0 simulation steps."];
            Assert.Equal("1.1", terminated.GetProperty("version").GetString());
            Assert.Equal("GelfSeed", terminated.GetProperty("_map_seed").GetString());
            Assert.False(gelf["Closing file logging"].TryGetProperty("_map_seed", out _));
        }

        [Fact]
        public void BuildValidationFileMakesStartValidateAndQuit()
        {
            File.WriteAllText(GameMainMb.BUILD_VALIDATION_FILE, "");
            try
            {
                m_scene.SendMessage("Start");
                Assert.Equal("Build validation failed. ", File.ReadAllText(GameMainMb.BUILD_VALIDATION_FILE));
            }
            finally
            {
                File.Delete(GameMainMb.BUILD_VALIDATION_FILE);
            }
            Assert.True(QuitCalled);
            Assert.All(Entries.Where(x => x.Type == Brarario.Logging.LogType.Error), x => Assert.Equal("Not obfuscated!", x.Message));
            Assert.Contains(Entries, x => x.Message == "Not obfuscated!");
            Assert.False(SteamClient.IsValid);
            m_scene.SendMessage("OnApplicationQuit");
        }
    }
}
