using System;
using Brarario.Core;

namespace Brarario.Unity
{
    public class UnityModConfig : IConfig
    {
        public bool DisableUi;
        public bool DisableTerrainRendering;
        public bool IncludeGenLayoutForEntities;
        public Duration AutoScreenshotTakeInterval;
    }

    public enum IslandMapType
    {
        ProceduralIslandMap,
        StaticMap,
        TestingMap,
        SquareMap,
    }

    public enum MineableResourceSizes
    {
        None,
        Minus50Percent,
        Plus50Percent,
        Plus100Percent,
    }

    public enum CellHeightsBiases
    {
        None,
        Minus25Percent,
        Plus25Percent,
        Plus50Percent,
    }

    /// <summary>
    /// An island map choice of the debug config: the generator to use and its config.
    /// </summary>
    public interface IIslandMapConfig
    {
        Type GeneratorType { get; }

        IConfig GetConfig();
    }

    /// <summary>
    /// Loads assets from elsewhere than the asset bundles.
    /// </summary>
    public interface IAlternativeAssetLoader
    {
        bool ContainsAsset(string assetPath);

        bool TryLoadAsset<T>(string path, out T asset) where T : UnityEngine.Object;
    }
}
