/*
 * Holds the core mod's switches for a new game. Two static classes hold process-wide debug
 * renderer settings that stay in effect across games until changed.
 */
namespace Brarario.Core
{
    public class CoreModConfig : IConfig
    {
        public bool DisableSimulationBackgroundThread;
        public bool DisableTerrainPhysics;
        public bool DisableTerrainSurfaceSimulation;
        public bool DisablePathFinding;
        public bool ShouldUnlockAllProtosOnInit;
        public bool LogCommandsAsCSharp;
        public bool IsInstaBuildEnabled;
        public bool IsGodModeEnabled;
        public bool DeterminismValidationEnabled;
        /// <summary>
        /// A Duration counts ticks at 10 per second, so Duration.FromMin(1) gives 600.
        /// </summary>
        public Duration DeterminismValidationFrequencySteps;
        public bool DeterminismDisableCommandsForwarding;
        public bool SaveTraceOnSimOvertime;
        public Duration SaveTimingLogPeriod;
        public bool AlwaysSunny;
    }

    public static class DebugGameRenderer
    {
        /// <summary>
        /// Only SetEnabled writes this flag.
        /// </summary>
        public static bool IsEnabled { get; private set; }

        public static void SetEnabled(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }

    /// <summary>
    /// What the debug renderer saves.
    /// </summary>
    public static class DebugGameRendererConfig
    {
        /// <summary>
        /// Plain static fields, false until code sets them.
        /// </summary>
        public static bool SaveVehiclePathFindingSuccesses;
        public static bool SaveVehiclePathFindingFailures;
        public static bool SaveVehicleIdleTooLong;
        public static bool SaveVehicleGettingUnstuck;
        public static bool SaveVehicleReachabilityResults;
        public static bool SaveVehicleHomeUnreachable;
        public static bool SaveVehicleFailToReachHome;
        public static bool SaveClearancePathabilityProviderValidationErrors;
    }
}
