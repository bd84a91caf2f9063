/*
 * Builds scripted AI inputs. One method fills a caller's list with stage-entering actions, and two
 * others build a test map config and a player config for the default test map.
 */
using System;
using Brarario.Base.Terrain.Maps;
using Brarario.Collections;
using Brarario.Core.Ai.Scripted;

namespace Brarario.Base.Ai
{
    public static class ScriptedAiActionsGenerator
    {
        /// <summary>
        /// Appends one action that enters each stage of a playthrough, in order.
        /// </summary>
        public static void CreateGamePlaythroughActions(Lyst<IScriptedAiPlayerAction> actions)
        {
            // Enum.GetValues returns the values sorted by value, so EarlyGame, MidGame and
            // LateGame are appended in that order, after any items already in the list.
            foreach (ScriptedAiStage stage in Enum.GetValues<ScriptedAiStage>())
                actions.Add(new EnterStageAction(stage));
        }

        private class EnterStageAction : IScriptedAiPlayerAction
        {
            public EnterStageAction(ScriptedAiStage stage)
            {
                Stage = stage;
            }

            public ScriptedAiStage Stage { get; }
        }
    }

    public static class ScriptedAiConfigs
    {
        public static TestMapGeneratorConfig GetDefaultTestMapConfig(int extraCellsCount, bool extraCliff)
        {
            return new TestMapGeneratorConfig()
            {
                ExtraCellsCount = extraCellsCount,
                ExtraCliff = extraCliff,
            };
        }

        /// <summary>
        /// All fields keep their defaults: Actions is null and both stage numbers are 0.
        /// </summary>
        public static ScriptedAiPlayerConfig GetScriptedAiPlayerConfigForDefaultTestMap()
        {
            return new ScriptedAiPlayerConfig();
        }
    }
}
