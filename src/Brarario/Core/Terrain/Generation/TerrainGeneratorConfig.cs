using System;

namespace Brarario.Core.Terrain.Generation
{
    public class TerrainGeneratorConfig : IConfig
    {
        public readonly Type GeneratorType;

        public TerrainGeneratorConfig(Type generatorType)
        {
            GeneratorType = generatorType;
        }
    }

    /// <summary>
    /// Taken only by its type, as the terrain generator of a new game.
    /// </summary>
    public class MapCellTerrainChunkGenerator
    {
    }

    public class MapCellSurfaceGeneratorProto
    {
        public struct ID
        {
            public readonly string Value;

            public ID(string value)
            {
                Value = value;
            }
        }
    }
}
