// Stand-in for the Unity engine's UnityEngine.Rendering enums.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
    }

    public enum LightProbeUsage
    {
        Off,
        BlendProbes,
    }
}
