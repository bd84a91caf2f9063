namespace Brarario.Unity
{
    public static class BuildInfo
    {
        /// <summary>
        /// The Unity module's build flags, those of the Assets module that it is built with.
        /// </summary>
        public static BuildInfoData Data => Assets.BuildInfo.Data;
    }
}
