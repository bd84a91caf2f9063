using System.IO;
using System.Linq;
using Brarario;
using Brarario.Base;
using Brarario.Base.Terrain.Maps;
using Brarario.Core;
using Brarario.Core.Ai.Scripted;
using Brarario.Core.Game;
using Brarario.Core.Map;
using Brarario.Core.Messages.Goals;
using Brarario.Core.Terrain;
using Brarario.Core.Terrain.Generation;
using Brarario.Unity;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace BrararioTests
{
    public class GameDebugConfigTests : SceneTest
    {
        private readonly GameDebugConfigMb m_config = new GameObject("Config").AddComponent<GameDebugConfigMb>();

        private IConfig[] configs()
        {
            return m_config.GetNewGameConfigs(BaseMod.GetMaps()).ToArray();
        }

        private T config<T>()
        {
            return configs().OfType<T>().Single();
        }

        [Fact]
        public void DefaultsGiveTheConfigsInOrder()
        {
            IConfig[] result = configs();
            Assert.Equal(new[] { typeof(GameDifficultyConfig), typeof(TerrainGeneratorConfig), typeof(TutorialsConfig),
                typeof(CoreModConfig), typeof(IslandMapGeneratorConfig), typeof(StaticIslandMapProviderConfig),
                typeof(IslandMapDifficultyConfig), typeof(BaseModConfig), typeof(UnityModConfig) }, result.Select(x => x.GetType()));
            Assert.Equal(GameDifficultyPreset.Normal, ((GameDifficultyConfig)result[0]).Preset);
            Assert.True(((TutorialsConfig)result[2]).IsEnabled);
            Assert.False(((CoreModConfig)result[3]).DeterminismValidationEnabled);
            Assert.Equal(typeof(StaticIslandMapProvider), ((IslandMapGeneratorConfig)result[4]).GeneratorType);
            Assert.Equal(Percent.Zero, ((IslandMapDifficultyConfig)result[6]).CellHeightsBias);
            Assert.True(((BaseModConfig)result[7]).BuildStartingFactory);
        }

        [Fact]
        public void CoreAndTerrainSwitches()
        {
            m_config.DeterminismVerifFreqTicks = 5;
            m_config.LogPerfTimingPeriodMins = 1.5f;
            m_config.GodMode = true;
            m_config.ExtendTerrainByCloningCount = 1;
            Assert.Empty(configs().OfType<TerrainManagerConfig>());
            m_config.ExtendTerrainByCloningCount = 2;
            Assert.Equal(2, config<TerrainManagerConfig>().ExtendTerrainByCloningCount);
            CoreModConfig core = config<CoreModConfig>();
            Assert.True(core.DeterminismValidationEnabled && core.IsGodModeEnabled);
            Assert.Equal(5, core.DeterminismValidationFrequencySteps.Ticks);
            Assert.Equal(900, core.SaveTimingLogPeriod.Ticks);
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
            m_config.SquareMapConfig.OceanAtDirection = "up";
            m_config.SquareMapConfig.EnableForest = true;
            square = config<SquareMapGeneratorConfig>();
            Assert.Equal(Direction90.MinusX, square.OceanAtDirection);
            Assert.Equal("ConiferForest", square.ForestProtoId.Value.Value);
        }

        [Fact]
        public void ScriptedAiGetsThePlaythroughActionsAndStages()
        {
            m_config.EnableScriptedAi = true;
            m_config.AiPlayStartStage = ScriptedAiStage.MidGame;
            IConfig[] result = configs();
            ScriptedAiPlayerConfig ai = (ScriptedAiPlayerConfig)result[result.Length - 2];
            Assert.Equal(new[] { ScriptedAiStage.EarlyGame, ScriptedAiStage.MidGame, ScriptedAiStage.LateGame }, ai.Actions.Select(x => x.Stage));
            Assert.Equal(1, ai.StartAtStage);
            Assert.Equal(-1, ai.TerminateAfterStage);
            Assert.True(config<CoreModConfig>().DeterminismDisableCommandsForwarding);
        }

        [Fact]
        public void HeightAndResourcePercentages()
        {
            m_config.CellHeightsBias = CellHeightsBiases.Minus25Percent;
            m_config.MineableResourceSizeBonus = MineableResourceSizes.Plus100Percent;
            IslandMapDifficultyConfig difficulty = config<IslandMapDifficultyConfig>();
            Assert.Equal(-25, difficulty.CellHeightsBias.Value);
            Assert.Equal(100, difficulty.MineableResourceSizeBonus.Value);
            m_config.CellHeightsBias = CellHeightsBiases.Plus50Percent;
            m_config.MineableResourceSizeBonus = MineableResourceSizes.Minus50Percent;
            difficulty = config<IslandMapDifficultyConfig>();
            Assert.Equal(50, difficulty.CellHeightsBias.Value);
            Assert.Equal(-50, difficulty.MineableResourceSizeBonus.Value);
        }

        [Fact]
        public void DebugRendererSwitchSetsItsFlags()
        {
            m_config.EnableDebugRenderer = true;
            m_config.DebugRendererConfig.VehicleStuck = true;
            configs();
            Assert.True(DebugGameRenderer.IsEnabled);
            Assert.True(DebugGameRendererConfig.SaveVehicleIdleTooLong);
            Assert.False(DebugGameRendererConfig.SaveVehicleGettingUnstuck);
        }

        [Fact]
        public void AwakeClearsThePrefsAndSavesTheLastSeenVersion()
        {
            PlayerPrefs.SetString("Other", "x");
            m_config.ClearAllPerfs = true;
            m_config.SetLastSeenVersion = "0.9";
            m_config.Awake();
            Assert.Null(PlayerPrefs.GetString("Other", null));
            Assert.Equal("0.9", PlayerPrefs.GetString("LastVersion", null));
            Assert.Equal(new[] { "LastVersion=0.9" }, File.ReadAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
        }
    }
}
