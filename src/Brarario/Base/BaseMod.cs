/*
 * Holds the base mod's settings, its fixed string ids for surfaces, materials and forests, and the
 * entry point that lists the mod's static maps from StaticIslandMapsRegistry.
 */
using System.Linq;
using Brarario.Base.Terrain.Maps;
using Brarario.Collections.ImmutableCollections;
using Brarario.Core;
using Brarario.Core.Map;
using Brarario.Core.Mods;
using Brarario.Core.Prototypes;
using Brarario.Core.Terrain.Generation;

namespace Brarario.Base
{
    public class BaseModConfig : IConfig
    {
        public bool BuildStartingFactory;
        /// <summary>
        /// GraylogLogger reads this seed when a new game starts and attaches it to every log
        /// message until the game ends.
        /// </summary>
        public string MapRandomSeed;
    }

    public static class Ids
    {
        public static class CellSurfaces
        {
            public static readonly MapCellSurfaceGeneratorProto.ID Grass = new MapCellSurfaceGeneratorProto.ID("CellSurfaceGrass");
            public static readonly MapCellSurfaceGeneratorProto.ID Rock = new MapCellSurfaceGeneratorProto.ID("CellSurfaceRock");
        }

        public static class TerrainMaterials
        {
            public static readonly Proto.ID Rock = new Proto.ID("Rock");
        }

        public static class Forests
        {
            public static readonly Proto.ID ConiferForest = new Proto.ID("ConiferForest");
        }
    }

    public class BaseMod : IMod
    {
        /// <summary>
        /// The previews of the static maps that this mod brings.
        /// </summary>
        public static ImmutableArray<StaticIslandMapPreviewData> GetMaps()
        {
            // Each call copies the registry's current values into a new array, in the order the
            // dictionary enumerates them.
            return StaticIslandMapsRegistry.IslandMaps.Values.ToImmutableArray();
        }
    }
}
