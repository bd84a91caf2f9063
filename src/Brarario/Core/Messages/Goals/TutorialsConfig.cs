/*
 * Carries whether tutorials are on for a new game. Only CreateConfig can make one, and the flag
 * cannot change afterwards.
 */
namespace Brarario.Core.Messages.Goals
{
    public class TutorialsConfig : IConfig
    {
        public readonly bool IsEnabled;

        private TutorialsConfig(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public static TutorialsConfig CreateConfig(bool enabled)
        {
            return new TutorialsConfig(enabled);
        }
    }
}
