/*
 * Fixed build flags describing a release, non-debug, non-editor, non-mod build; Data creates a new
 * value on each access.
 */
using Brarario;

namespace Assets {

    public static class BuildInfo {

        public static BuildInfoData Data => new BuildInfoData(isDevBuild: false, isEditor: false, isMod: false, isRelease: true, isDebug: false);

        public const bool IS_DEBUG = false;
        public const bool UNITY_EDITOR = false;

    }

}
