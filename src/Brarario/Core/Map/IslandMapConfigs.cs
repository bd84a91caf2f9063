using System;

namespace Brarario.Core.Map
{
    public class IslandMapGeneratorConfig : IConfig
    {
        public readonly Type GeneratorType;

        public IslandMapGeneratorConfig(Type generatorType)
        {
            GeneratorType = generatorType;
        }
    }

    public class IslandMapDifficultyConfig : IConfig
    {
        public Percent CellHeightsBias;
        public Percent MineableResourceSizeBonus;
    }

    public enum MapDifficulty
    {
        Easy,
        Medium,
        Hard,
    }

    /// <summary>
    /// What the static map provider loads: a map's data type and the index of the map in it.
    /// </summary>
    public class StaticIslandMapProviderConfig : IConfig
    {
        public readonly Type IslandMapDataType;
        public readonly int MapIndex;

        public StaticIslandMapProviderConfig(Type islandMapDataType, int mapIndex)
        {
            IslandMapDataType = islandMapDataType;
            MapIndex = mapIndex;
        }
    }

    /// <summary>
    /// A static map as the map selection shows it.
    /// </summary>
    public class StaticIslandMapPreviewData
    {
        public readonly Type IslandMapDataType;
        public readonly LocStr Name;
        public readonly MapDifficulty Difficulty;

        public StaticIslandMapPreviewData(Type islandMapDataType, LocStr name, MapDifficulty difficulty)
        {
            IslandMapDataType = islandMapDataType;
            Name = name;
            Difficulty = difficulty;
        }

        public IConfig GetConfig(int mapIndex)
        {
            return new StaticIslandMapProviderConfig(IslandMapDataType, mapIndex);
        }
    }
}
