/*
 * Defines the three playthrough stages, declared in order with values 0 to 2, the actions tagged
 * with a stage, and the config that carries the actions and two stage numbers.
 */
using Brarario.Collections.ImmutableCollections;

namespace Brarario.Core.Ai.Scripted
{
    /// <summary>
    /// The stages of a playthrough, in order.
    /// </summary>
    public enum ScriptedAiStage
    {
        EarlyGame,
        MidGame,
        LateGame,
    }

    public interface IScriptedAiPlayerAction
    {
        ScriptedAiStage Stage { get; }
    }

    public class ScriptedAiPlayerConfig : IConfig
    {
        public ImmutableArray<IScriptedAiPlayerAction> Actions;
        public int StartAtStage;
        public int TerminateAfterStage;
    }
}
