/*
 * Carries the difficulty preset of a new game. The constructor is private, so CreateConfigFor is
 * the only way to make one.
 */
namespace Brarario.Core.Game
{
    public enum GameDifficultyPreset
    {
        Easy,
        Normal,
        Hard,
    }

    public class GameDifficultyConfig : IConfig
    {
        public readonly GameDifficultyPreset Preset;

        private GameDifficultyConfig(GameDifficultyPreset preset)
        {
            Preset = preset;
        }

        public static GameDifficultyConfig CreateConfigFor(GameDifficultyPreset preset)
        {
            return new GameDifficultyConfig(preset);
        }
    }
}
