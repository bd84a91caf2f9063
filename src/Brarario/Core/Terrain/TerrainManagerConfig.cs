/*
 * Holds one terrain manager setting for a new game, a count that defaults to 0.
 */
namespace Brarario.Core.Terrain
{
    public class TerrainManagerConfig : IConfig
    {
        public int ExtendTerrainByCloningCount;
    }
}
