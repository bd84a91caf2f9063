/*
 * Exposes debug settings that can be edited in the Unity inspector and turns them into the list of
 * config objects a new game starts with. Awake applies the player-prefs options when the component
 * wakes. GetNewGameConfigs receives preview data for the available static maps and returns
 * difficulty, terrain, tutorial, core, island map, base, optional scripted AI and Unity configs in
 * a fixed order. The selected island map type picks one of four serializable map config classes.
 * Each of these implements IIslandMapConfig to report a generator type and build its generator
 * config. When the debug renderer is enabled, GetNewGameConfigs also writes static renderer flags
 * from DebugRendererConfig.
 */
using System;
using System.Linq;
using Brarario.Base;
using Brarario.Base.Ai;
using Brarario.Base.Terrain.Maps;
using Brarario.Collections;
using Brarario.Collections.ImmutableCollections;
using Brarario.Core;
using Brarario.Core.Ai.Scripted;
using Brarario.Core.Game;
using Brarario.Core.Map;
using Brarario.Core.Messages.Goals;
using Brarario.Core.Prototypes;
using Brarario.Core.Terrain;
using Brarario.Core.Terrain.Generation;
using Brarario.Logging;
using UnityEngine;

namespace Brarario.Unity
{
    /// <summary>
    /// Allows setting debug configuration from editor.
    /// </summary>
    internal class GameDebugConfigMb : MonoBehaviour
    {
        [Header("Global config")]
        public bool SkipMainMenu = false;
        public bool SkipTutorials = false;
        public bool AlwaysSunny = false;
        public GameDifficultyPreset Difficulty = GameDifficultyPreset.Normal;
        public bool LaunchMapEditor = false;
        public bool ShowCredits = false;
        public bool DisableUi = false;
        public bool DisableDlcsLoading = false;
        public bool TerminateOnDllReload = false;
        /// <summary>
        /// Any value of 1 or more turns determinism validation on and sets how often it runs. 0 or
        /// a negative value turns it off.
        /// </summary>
        public int DeterminismVerifFreqTicks = 0;
        [Tooltip("When set, sim will run in the main thread.")]
        public bool DisableSimThread = false;
        public string LoadGameFromPath = "";

        [Tooltip("When set, assets will be preferably loaded from editor, asset bundles will be used only if " +
            "that fails.")]
        public bool LoadAssetsDirectlyFromEditor = false;

        [Header("Player perfs")]
        public bool ClearAllPerfs = false;
        public string SetLastSeenVersion = "";

        [Header("Logging")]
        public Brarario.Logging.LogType AcceptedLogTypes = (Brarario.Logging.LogType)0x7FFFFF7F;
        public bool LogToGraylog = false;
        public bool LogCommandsAsCsharp = false;
        /// <summary>
        /// Given in minutes and converted with Duration.FromMin when configs are built. For
        /// example, 0.5 becomes a duration of half a minute.
        /// </summary>
        public float SaveScreenshotIntervalMins = 0.0f;
        public bool TraceGameStart = false;
        public bool SaveTraceOnSimOvertime = false;
        public float LogPerfTimingPeriodMins = 0.0f;
        public string ForceLatestSeenPatch = "";
        public bool ClearLatestSeenPatch = false;
        public bool EnableDebugRenderer;
        public DebugRendererConfig DebugRendererConfig = new DebugRendererConfig();

        [Header("Island map config")]
        public IslandMapType IslandMapType = IslandMapType.StaticMap;
        public ProceduralIslandMapConfig ProceduralIslandMapConfig = new ProceduralIslandMapConfig();
        public StaticMapConfig StaticMapConfig = new StaticMapConfig();
        public TestingMapConfig TestingMapConfig = new TestingMapConfig();
        public SquareMapConfig SquareMapConfig = new SquareMapConfig();
        public string RandomSeed = "BraraRio";
        public MineableResourceSizes MineableResourceSizeBonus = MineableResourceSizes.None;
        public CellHeightsBiases CellHeightsBias = CellHeightsBiases.None;

        [Header("Terrain config")]
        public bool DisableTerrainPhysics = false;
        public bool DisableTerrainSurfaceSimulation = false;
        /// <summary>
        /// Only values above 1 add a TerrainManagerConfig. Both 0 and 1 leave the terrain manager
        /// config out.
        /// </summary>
        public int ExtendTerrainByCloningCount = 0;

        [Header("Factory config")]
        public bool UnlockAllProtos = false;
        public bool InstaFreeConstruction = false;
        public bool GodMode = false;
        public bool DisablePathFinding = false;
        public bool DoNotBuildStartingFactory = false;

        [Header("Rendering config")]
        public bool DisableTerrainRendering = false;
        public bool DisableOceanRendering = false;

        [Tooltip("When set, terrain and ocean chunks will be loaded progressively after the game is started.")]
        public bool ProgressiveChunkInitAtGameStart = false;

        [Tooltip("Whether to include generated layout for all layout entities.")]
        public bool IncludeGenLayoutForEntities = false;

        [Header("Scripted AI")]
        public bool EnableScriptedAi;
        public ScriptedAiStage AiPlayStartStage;
        /// <summary>
        /// Cast from -1, so it does not have to be one of the declared stages. It reaches the
        /// scripted AI config as the integer -1.
        /// </summary>
        public ScriptedAiStage AiPlayUntilStage = (ScriptedAiStage)(-1);

        /// <summary>
        /// Unity calls this once when the component wakes.
        /// </summary>
        public void Awake()
        {
            // Deleting all prefs comes before writing the version. If both options are set, the
            // new LastVersion value survives the wipe.
            if (ClearAllPerfs)
            {
                PlayerPrefs.DeleteAll();
            }
            if (!string.IsNullOrEmpty(SetLastSeenVersion))
            {
                PlayerPrefs.SetString("LastVersion", SetLastSeenVersion);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Builds a new list on every call, in a fixed order. The map-specific config comes after
        /// the IslandMapGeneratorConfig that names its generator type. Apart from the debug
        /// renderer statics, reading the fields has no side effects. availableMaps is used only
        /// when the static map type is selected.
        /// </summary>
        public ImmutableArray<IConfig> GetNewGameConfigs(
            ImmutableArray<StaticIslandMapPreviewData> availableMaps)
        {
            var configs = new Lyst<IConfig>();
            configs.Add(GameDifficultyConfig.CreateConfigFor(Difficulty));
            configs.Add(new TerrainGeneratorConfig(typeof(MapCellTerrainChunkGenerator)));
            configs.Add(TutorialsConfig.CreateConfig(!SkipTutorials));

            var coreConfig = new CoreModConfig();
            configs.Add(coreConfig);
            coreConfig.DisableSimulationBackgroundThread = DisableSimThread;
            coreConfig.DisableTerrainPhysics = DisableTerrainPhysics;
            coreConfig.DisableTerrainSurfaceSimulation = DisableTerrainSurfaceSimulation;
            coreConfig.DisablePathFinding = DisablePathFinding;
            coreConfig.ShouldUnlockAllProtosOnInit = UnlockAllProtos;
            coreConfig.LogCommandsAsCSharp = LogCommandsAsCsharp;
            coreConfig.IsInstaBuildEnabled = InstaFreeConstruction;
            coreConfig.IsGodModeEnabled = GodMode;
            // Both values are derived from the same field. When validation is disabled, the
            // frequency is still converted from the raw value, for example 0 ticks.
            coreConfig.DeterminismValidationEnabled = DeterminismVerifFreqTicks >= 1;
            coreConfig.DeterminismValidationFrequencySteps = DeterminismVerifFreqTicks.Ticks();
            // Command forwarding is tied to the scripted AI switch, not to the determinism
            // settings.
            coreConfig.DeterminismDisableCommandsForwarding = EnableScriptedAi;
            coreConfig.SaveTraceOnSimOvertime = SaveTraceOnSimOvertime;
            coreConfig.SaveTimingLogPeriod = Duration.FromMin(LogPerfTimingPeriodMins);
            coreConfig.AlwaysSunny = AlwaysSunny;

            if (ExtendTerrainByCloningCount > 1)
            {
                // Extend terrain
                configs.Add(new TerrainManagerConfig()
                {
                    ExtendTerrainByCloningCount = ExtendTerrainByCloningCount
                });
            }

            // Add island map generator config
            IIslandMapConfig mapConfig;
            // ProceduralIslandMap, StaticMap and TestingMap each pick their own config. SquareMap
            // and any value outside the listed cases fall back to SquareMapConfig.
            switch (IslandMapType)
            {
                case IslandMapType.ProceduralIslandMap:
                    mapConfig = ProceduralIslandMapConfig;
                    break;
                case IslandMapType.StaticMap:
                    mapConfig = StaticMapConfig;
                    break;
                case IslandMapType.TestingMap:
                    mapConfig = TestingMapConfig;
                    break;
                case IslandMapType.SquareMap:
                default:
                    mapConfig = SquareMapConfig;
                    break;
            }
            configs.Add(new IslandMapGeneratorConfig(mapConfig.GeneratorType));

            // For static maps, the preview data passed in takes priority over the registry lookup
            // inside StaticMapConfig.GetConfig.
            if (mapConfig is StaticMapConfig sm)
            {
                // Picks the first preview whose data type name contains the enum value's name,
                // ignoring case. For example, a value named Foo would match a type named
                // FooMapData. If several names contain it, list order decides which one wins.
                var data = availableMaps.FirstOrDefault(x =>
                    x.IslandMapDataType.Name.Contains(sm.StaticIslandMap.ToString(),
                        StringComparison.OrdinalIgnoreCase));
                // Falls back to StaticMapConfig.GetConfig when no preview matches. That method
                // returns null if the registry has no entry either.
                configs.Add(data != null ? data.GetConfig(0) : mapConfig.GetConfig());
            }
            else
            {
                configs.Add(mapConfig.GetConfig());
            }

            // Each enum value maps to a fixed percentage. None, and any unlisted value, give
            // Percent.Zero. For example, Plus25Percent gives 25% for cell heights, and
            // Minus50Percent gives -50% for mineable resource sizes.
            configs.Add(new IslandMapDifficultyConfig()
            {
                CellHeightsBias = CellHeightsBias switch
                {
                    CellHeightsBiases.Minus25Percent => -25.Percent(),
                    CellHeightsBiases.Plus25Percent => 25.Percent(),
                    CellHeightsBiases.Plus50Percent => 50.Percent(),
                    _ => Percent.Zero,
                },
                MineableResourceSizeBonus = MineableResourceSizeBonus switch
                {
                    MineableResourceSizes.Minus50Percent => -50.Percent(),
                    MineableResourceSizes.Plus50Percent => +50.Percent(),
                    MineableResourceSizes.Plus100Percent => +100.Percent(),
                    _ => Percent.Zero,
                },
            });

            BaseModConfig baseModConfig = new BaseModConfig();
            configs.Add(baseModConfig);
            baseModConfig.BuildStartingFactory = !DoNotBuildStartingFactory;
            baseModConfig.MapRandomSeed = RandomSeed;

            if (EnableScriptedAi)
            {
                // A fresh playthrough action list is generated on each call. It replaces the
                // Actions of the default test map scripted AI config.
                var scriptedAiActions = new Lyst<IScriptedAiPlayerAction>();
                ScriptedAiActionsGenerator.CreateGamePlaythroughActions(scriptedAiActions);
                var scriptedAiConfig = ScriptedAiConfigs.GetScriptedAiPlayerConfigForDefaultTestMap();
                scriptedAiConfig.Actions = scriptedAiActions.ToImmutableArray();
                // The stage enums are passed as plain integers.
                scriptedAiConfig.StartAtStage = (int)AiPlayStartStage;
                scriptedAiConfig.TerminateAfterStage = (int)AiPlayUntilStage;
                configs.Add(scriptedAiConfig);
            }

            UnityModConfig unityModConfig = new UnityModConfig();
            configs.Add(unityModConfig);
            unityModConfig.DisableUi = DisableUi;
            unityModConfig.DisableTerrainRendering = DisableTerrainRendering;
            unityModConfig.IncludeGenLayoutForEntities = IncludeGenLayoutForEntities;
            unityModConfig.AutoScreenshotTakeInterval = Duration.FromMin(SaveScreenshotIntervalMins);

            // Unlike the rest of the method, this block changes static state on DebugGameRenderer
            // and DebugGameRendererConfig. When the flag is off, nothing is reset, so any earlier
            // enabled state stays as it was.
            if (EnableDebugRenderer)
            {
                DebugGameRenderer.SetEnabled(true);

                var cfg = DebugRendererConfig;
                DebugGameRendererConfig.SaveVehiclePathFindingSuccesses = cfg.VehiclePathFindingSuccesses;
                DebugGameRendererConfig.SaveVehiclePathFindingFailures = cfg.VehiclePathFindingFailures;
                // VehicleStuck feeds the idle-too-long flag, so the field names do not line up one
                // to one here.
                DebugGameRendererConfig.SaveVehicleIdleTooLong = cfg.VehicleStuck;
                DebugGameRendererConfig.SaveVehicleGettingUnstuck = cfg.VehicleGettingUnstuck;
                DebugGameRendererConfig.SaveVehicleReachabilityResults = cfg.VehicleReachabilityResults;
                DebugGameRendererConfig.SaveVehicleHomeUnreachable = cfg.VehicleHomeUnreachable;
                DebugGameRendererConfig.SaveVehicleFailToReachHome = cfg.VehicleFailToReachHome;
                DebugGameRendererConfig.SaveClearancePathabilityProviderValidationErrors = cfg.ClearancePathabilityProviderValidationErrors;
            }

            return configs.ToImmutableArray();
        }
    }

    /// <summary>
    /// Inspector-editable settings for the procedural island generator. GetConfig converts them
    /// into the generator's typed values.
    /// </summary>
    [Serializable]
    public class ProceduralIslandMapConfig : IIslandMapConfig
    {
        public int AreaChunksSquared = 50;
        public int MinCellDiameter = 64;
        public bool IsFullIsland = true;
        public float CellSizeGrowthExp = 0.6f;
        public int CellHeightDiffMean = 4;
        public int CellHeightDiffStdDev = 3;
        public string IslandSurfaceId = Ids.CellSurfaces.Grass.Value;
        public string OceanSurfaceId = Ids.CellSurfaces.Rock.Value;
        public string CellCliffMaterialId = Ids.TerrainMaterials.Rock.Value;

        public Type GeneratorType => typeof(ProceduralIslandMapGenerator);

        public IConfig GetConfig()
        {
            // Raw ints are wrapped in tile and height types, and the float exponent is converted
            // to Fix32. IsFullIsland true gives an ocean surrounding the island. False gives an
            // ocean on one side only.
            return new ProceduralIslandMapGeneratorConfig()
            {
                AreaChunksSquaredApprox = AreaChunksSquared,
                MinCellDiameter = new RelTile1i(MinCellDiameter),
                CellSizeGrowthFromStartExp = CellSizeGrowthExp.ToFix32(),
                OceanShape = IsFullIsland ? OceanShape.SurroundingIsland : OceanShape.OneSideIsland,
                CellHeightDiffMean = new HeightTilesI(CellHeightDiffMean),
                CellHeightDiffStdDev = new HeightTilesI(CellHeightDiffStdDev),
                DefaultIslandCellSurfaceId = new MapCellSurfaceGeneratorProto.ID(IslandSurfaceId),
                DefaultOceanCellSurfaceId = new MapCellSurfaceGeneratorProto.ID(OceanSurfaceId),
                DefaultCliffMaterialId = new MapCellSurfaceGeneratorProto.ID(CellCliffMaterialId),
            };
        }
    }

    /// <summary>
    /// Selects a map from StaticIslandMapsRegistry by enum key. GetNewGameConfigs only uses this
    /// lookup when no preview data matches.
    /// </summary>
    [Serializable]
    public class StaticMapConfig : IIslandMapConfig
    {
        public StaticIslandMap StaticIslandMap;

        public Type GeneratorType => typeof(StaticIslandMapProvider);

        public IConfig GetConfig()
        {
            // If no key matches, FirstOrDefault yields a default pair whose Value is null. The ?.
            // then makes the result null instead of throwing.
            return StaticIslandMapsRegistry.IslandMaps.FirstOrDefault(x => x.Key == this.StaticIslandMap).Value
                ?.GetConfig(0);
        }
    }

    /// <summary>
    /// Forwards both fields to the default test map config from ScriptedAiConfigs. That is the same
    /// map family the scripted AI config is built for.
    /// </summary>
    [Serializable]
    public class TestingMapConfig : IIslandMapConfig
    {
        public int ExtraCellsCount;
        public bool ExtraCliff;

        public Type GeneratorType => typeof(TestMapGenerator);

        public IConfig GetConfig()
        {
            return ScriptedAiConfigs.GetDefaultTestMapConfig(ExtraCellsCount, ExtraCliff);
        }
    }

    /// <summary>
    /// Settings for a rectangular map with an ocean strip along one side, built by
    /// SquareMapGenerator.
    /// </summary>
    [Serializable]
    public class SquareMapConfig : IIslandMapConfig
    {
        public int TerrainWidth = 256;
        public int TerrainHeight = 256;
        public int OceanSize = 64;
        public string OceanAtDirection = "-X";
        public int GroundHeight = 2;
        public string SurfaceId = Ids.CellSurfaces.Grass.Value;
        public bool EnableForest;
        public string ForestProtoId = Ids.Forests.ConiferForest.Value;

        public Type GeneratorType => typeof(SquareMapGenerator);

        public IConfig GetConfig()
        {
            // The sizes are passed through unchanged. Only the ground height is wrapped as
            // HeightTilesI.
            return new SquareMapGeneratorConfig()
            {
                TerrainWidth = TerrainWidth,
                TerrainHeight = TerrainHeight,
                OceanSize = OceanSize,
                OceanAtDirection = Direction90.FromString(OceanAtDirection) ?? Direction90.MinusX,
                GroundHeight = new HeightTilesI(GroundHeight),
                SurfaceProtoId = new MapCellSurfaceGeneratorProto.ID(SurfaceId),
                ForestProtoId = EnableForest && !string.IsNullOrEmpty(ForestProtoId)
                ? new Proto.ID(ForestProtoId)
                : (Proto.ID?)null,
            };
        }
    }

    /// <summary>
    /// Serializable group of debug renderer switches. GetNewGameConfigs copies each flag into a
    /// static field of DebugGameRendererConfig, but only when EnableDebugRenderer is set.
    /// </summary>
    [Serializable]
    public class DebugRendererConfig
    {
        public bool VehiclePathFindingSuccesses;
        public bool VehiclePathFindingFailures;
        public bool VehicleStuck;
        public bool VehicleGettingUnstuck;
        public bool VehicleReachabilityResults;
        public bool VehicleHomeUnreachable;
        public bool VehicleFailToReachHome;
        public bool ClearancePathabilityProviderValidationErrors;
    }
}
