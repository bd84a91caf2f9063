/*
 * Checks how the debug config component turns its switches into the config list for a new game:
 * the defaults and their order, the generator and config picked for each island map type, the
 * scripted AI's actions, where the bias, determinism, timing, terrain-cloning and debug-renderer
 * switches land, and the player-prefs work in Awake. Each check rebuilds the list from the base
 * mod's maps after setting public fields, so it sees the fields as they were set just before.
 */
using Brarario.Core.Ai.Scripted;
using Brarario.Core.Game;
using Brarario.Core.Messages.Goals;
using Brarario.Core.Terrain;
using Brarario.Core.Terrain.Generation;

namespace BrararioTests
{
    public class GameDebugConfigTests : SceneTest
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test starts from a fresh
        /// component with default fields.
        /// </summary>
        private readonly GameDebugConfigMb m_config = new GameObject("Config").AddComponent<GameDebugConfigMb>();

        private IConfig[] configs() => m_config.GetNewGameConfigs(BaseMod.GetMaps()).ToArray();

        /// <summary>
        /// Single fails the test when a config type is missing or repeated.
        /// </summary>
        private T config<T>() => configs().OfType<T>().Single();

        [Fact]
        public void DefaultsGiveTheConfigsInOrder()
        {
            // Nine configs are expected by default, UnityModConfig last, with the static map as
            // the default choice.
            Assert.Equal(new[] { typeof(GameDifficultyConfig), typeof(TerrainGeneratorConfig), typeof(TutorialsConfig),
                typeof(CoreModConfig), typeof(IslandMapGeneratorConfig), typeof(StaticIslandMapProviderConfig),
                typeof(IslandMapDifficultyConfig), typeof(BaseModConfig), typeof(UnityModConfig) }, configs().Select(x => x.GetType()));
            Assert.Equal(GameDifficultyPreset.Normal, config<GameDifficultyConfig>().Preset);
            Assert.True(config<TutorialsConfig>().IsEnabled && config<BaseModConfig>().BuildStartingFactory);
            Assert.Equal(typeof(StaticIslandMapProvider), config<IslandMapGeneratorConfig>().GeneratorType);
            Assert.Equal((0, 0), (config<IslandMapDifficultyConfig>().CellHeightsBias.Value, config<IslandMapDifficultyConfig>().MineableResourceSizeBonus.Value));
        }

        [Fact]
        public void EachMapTypePicksItsGeneratorAndConfig()
        {
            m_config.IslandMapType = IslandMapType.ProceduralIslandMap;
            Assert.Equal(typeof(ProceduralIslandMapGenerator), config<IslandMapGeneratorConfig>().GeneratorType);
            Assert.Equal(OceanShape.SurroundingIsland, config<ProceduralIslandMapGeneratorConfig>().OceanShape);

            m_config.IslandMapType = IslandMapType.TestingMap;
            m_config.TestingMapConfig.ExtraCellsCount = 3;
            Assert.Equal(typeof(TestMapGenerator), config<IslandMapGeneratorConfig>().GeneratorType);
            Assert.Equal(3, config<TestMapGeneratorConfig>().ExtraCellsCount);

            m_config.IslandMapType = IslandMapType.StaticMap;
            m_config.StaticMapConfig.StaticIslandMap = StaticIslandMap.RockyCoast;
            Assert.Equal(typeof(RockyCoastMapData), config<StaticIslandMapProviderConfig>().IslandMapDataType);

            m_config.IslandMapType = IslandMapType.SquareMap;
            m_config.SquareMapConfig.OceanAtDirection = "+Y";
            SquareMapGeneratorConfig square = config<SquareMapGeneratorConfig>();
            Assert.Equal(typeof(SquareMapGenerator), config<IslandMapGeneratorConfig>().GeneratorType);
            Assert.Equal(Direction90.FromString("+Y"), square.OceanAtDirection);
            Assert.NotEqual(Direction90.MinusX, square.OceanAtDirection);
            Assert.Null(square.ForestProtoId);
            // With "up", MinusX is expected, the value that "+Y" was just checked not to give.
            m_config.SquareMapConfig.OceanAtDirection = "up";
            m_config.SquareMapConfig.EnableForest = true;
            square = config<SquareMapGeneratorConfig>();
            Assert.Equal(Direction90.MinusX, square.OceanAtDirection);
            // The forest id stays null until EnableForest is set.
            Assert.Equal("ConiferForest", square.ForestProtoId.Value.Value);
        }

        [Fact]
        public void ScriptedAiGetsThePlaythroughActionsAndStages()
        {
            m_config.EnableScriptedAi = true;
            m_config.AiPlayStartStage = ScriptedAiStage.MidGame;
            IConfig[] result = configs();
            // The scripted AI config is expected second to last, just before UnityModConfig.
            ScriptedAiPlayerConfig ai = (ScriptedAiPlayerConfig)result[result.Length - 2];
            // One action is expected for each ScriptedAiStage, in the enum's order.
            Assert.Equal(Enum.GetValues<ScriptedAiStage>(), ai.Actions.Select(x => x.Stage));
            Assert.Equal((1, -1), (ai.StartAtStage, ai.TerminateAfterStage));
            Assert.True(config<CoreModConfig>().DeterminismDisableCommandsForwarding);
        }

        [Fact]
        public void SwitchesReachTheirConfigs()
        {
            m_config.CellHeightsBias = CellHeightsBiases.Minus25Percent;
            m_config.MineableResourceSizeBonus = MineableResourceSizes.Plus100Percent;
            m_config.DeterminismVerifFreqTicks = 5;
            m_config.LogPerfTimingPeriodMins = 1.5f;
            m_config.ExtendTerrainByCloningCount = 1;
            m_config.EnableDebugRenderer = true;
            m_config.DebugRendererConfig.VehicleStuck = true;
            // A cloning count of 1 adds no terrain manager config; a count of 2 adds one carrying
            // the count.
            Assert.Empty(configs().OfType<TerrainManagerConfig>());
            Assert.Equal((-25, 100), (config<IslandMapDifficultyConfig>().CellHeightsBias.Value, config<IslandMapDifficultyConfig>().MineableResourceSizeBonus.Value));
            CoreModConfig core = config<CoreModConfig>();
            // 1.5 minutes is 90 s, and 900 ticks for it means 10 ticks a second.
            Assert.Equal((true, 5, 900), (core.DeterminismValidationEnabled, core.DeterminismValidationFrequencySteps.Ticks, core.SaveTimingLogPeriod.Ticks));
            // VehicleStuck is expected to turn on saving idle vehicles but not saving those
            // getting unstuck.
            Assert.True(DebugGameRenderer.IsEnabled && DebugGameRendererConfig.SaveVehicleIdleTooLong && !DebugGameRendererConfig.SaveVehicleGettingUnstuck);

            m_config.ExtendTerrainByCloningCount = 2;
            Assert.Equal(2, config<TerrainManagerConfig>().ExtendTerrainByCloningCount);
        }

        [Fact]
        public void AwakeClearsThePrefsAndSavesTheLastSeenVersion()
        {
            PlayerPrefs.SetString("Other", "x");
            m_config.ClearAllPerfs = true;
            m_config.SetLastSeenVersion = "0.9";
            // AddComponent already ran Awake with the default fields, before these were set, so
            // Awake is called again by hand.
            m_config.Awake();
            // Clearing also dropped "Other", so the null default comes back.
            Assert.Null(PlayerPrefs.GetString("Other", null));
            // Save writes one key=value line per pref, so the only line left is the version
            // written after the clear.
            Assert.Equal(new[] { "LastVersion=0.9" }, File.ReadAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
        }
    }
}
