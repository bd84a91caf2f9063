using System;

namespace Brarario.Core.Mods
{
    /// <summary>
    /// Marks a mod; the mods of a game are the IMod types of its loaded assemblies.
    /// </summary>
    public interface IMod
    {
    }

    public class AvailableModData
    {
        public readonly Type ModType;

        public AvailableModData(Type modType)
        {
            ModType = modType;
        }
    }
}
