/*
 * Describes the island maps. A registry ties each StaticIslandMap value to the preview that map
 * selection shows, and the config classes hold the settings of the procedural, square and test
 * generators. Generators and map data are empty types used only as Type values in previews and
 * configs. A preview becomes a StaticIslandMapProviderConfig through its GetConfig method.
 */
using System.Collections.Generic;
using Brarario.Core;
using Brarario.Core.Map;
using Brarario.Core.Prototypes;
using Brarario.Core.Terrain.Generation;

namespace Brarario.Base.Terrain.Maps
{
    public enum StaticIslandMap
    {
        GreenValley,
        RockyCoast,
    }

    public static class StaticIslandMapsRegistry
    {
        /// <summary>
        /// Built once when the class is first used, with GreenValley rated easy and RockyCoast
        /// hard. Indexing with a StaticIslandMap value that has no entry throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly IReadOnlyDictionary<StaticIslandMap, StaticIslandMapPreviewData> IslandMaps =
            new Dictionary<StaticIslandMap, StaticIslandMapPreviewData>
            {
                [StaticIslandMap.GreenValley] = new StaticIslandMapPreviewData(
                    typeof(GreenValleyMapData), new LocStr("IslandMap__GreenValley"), MapDifficulty.Easy),
                [StaticIslandMap.RockyCoast] = new StaticIslandMapPreviewData(
                    typeof(RockyCoastMapData), new LocStr("IslandMap__RockyCoast"), MapDifficulty.Hard),
            };
    }

    /// <summary>
    /// A blank placeholder for the map's data, which the game's content holds.
    /// </summary>
    public class GreenValleyMapData
    {
    }

    /// <summary>
    /// A blank placeholder for the map's data, which the game's content holds.
    /// </summary>
    public class RockyCoastMapData
    {
    }

    /// <summary>
    /// The map generators are taken only by their type.
    /// </summary>
    public class StaticIslandMapProvider
    {
    }

    public class ProceduralIslandMapGenerator
    {
    }

    public class SquareMapGenerator
    {
    }

    public class TestMapGenerator
    {
    }

    public enum OceanShape
    {
        SurroundingIsland,
        OneSideIsland,
    }

    public class ProceduralIslandMapGeneratorConfig : IConfig
    {
        public int AreaChunksSquaredApprox;
        public RelTile1i MinCellDiameter;
        /// <summary>
        /// A Fix32 with 16 fractional bits, so an exponent of 1.5 made with ToFix32 is stored as
        /// raw 98304.
        /// </summary>
        public Fix32 CellSizeGrowthFromStartExp;
        public OceanShape OceanShape;
        public HeightTilesI CellHeightDiffMean;
        public HeightTilesI CellHeightDiffStdDev;
        public MapCellSurfaceGeneratorProto.ID DefaultIslandCellSurfaceId;
        public MapCellSurfaceGeneratorProto.ID DefaultOceanCellSurfaceId;
        public MapCellSurfaceGeneratorProto.ID DefaultCliffMaterialId;
    }

    public class SquareMapGeneratorConfig : IConfig
    {
        public int TerrainWidth;
        public int TerrainHeight;
        public int OceanSize;
        /// <summary>
        /// Direction90.FromString accepts +X, +Y, -X or -Y, and MinusX is two quarter turns from
        /// +X.
        /// </summary>
        public Direction90 OceanAtDirection;
        public HeightTilesI GroundHeight;
        public MapCellSurfaceGeneratorProto.ID SurfaceProtoId;
        /// <summary>
        /// Nullable, so a config can leave the forest unset.
        /// </summary>
        public Proto.ID? ForestProtoId;
    }

    public class TestMapGeneratorConfig : IConfig
    {
        public int ExtraCellsCount;
        /// <summary>
        /// Filled by ScriptedAiConfigs.GetDefaultTestMapConfig.
        /// </summary>
        public bool ExtraCliff;
    }
}
