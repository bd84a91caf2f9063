/*
 * Drives debug components by hand: each test builds a GameObject, adds components, sends engine
 * messages by name in the engine's order, Start before the per-frame ones, and checks what the
 * components left behind. The tests cover camera render scaling, animation sampling,
 * instanced-rendering buffers, Steam status encoding and the out-of-focus frame-rate cap.
 */
using System.Text;
using Assets;
using Assets.Utils;

namespace BrararioTests
{
    public class DebugComponentsTests : SceneTest
    {
        [Fact]
        public void CameraRendersIntoAScaledTextureThenBlitsAndReleasesIt()
        {
            GameObject go = new GameObject("Camera");
            Camera camera = go.AddComponent<Camera>();
            go.AddComponent<CameraRenderScale>().RenderScale = 0.5f;
            go.SendMessage("Start");
            go.SendMessage("OnPreRender");
            RenderTexture texture = camera.targetTexture;
            // Scale 0.5 of the default 1920×1080 screen gives 960×540; the depth of 32 comes from
            // the component.
            Assert.Equal((960, 540, 32), (texture.width, texture.height, texture.depth));
            go.SendMessage("OnPostRender");
            Assert.Null(camera.targetTexture);
            // ReleaseTemporary destroys the texture here, so its testing false shows that the
            // component released it after putting the null target back.
            Assert.False(texture);
        }

        [Fact]
        public void AnimationDiscretizerSamplesEveryStepOfTheClip()
        {
            GameObject go = new GameObject("Animated");
            AnimationClip clip = new AnimationClip { name = "Move" };
            clip.SetCurve("", typeof(Transform), "localPosition.x", new AnimationCurve(new Keyframe(0, 0), new Keyframe(5, 10)));
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } };
            AnimationDiscretizerMb discretizer = go.AddComponent<AnimationDiscretizerMb>();
            go.SendMessage("Start");
            // The clip length is its last key time, 5; Start is expected to disable the animator
            // and report the clip name and length.
            Assert.Equal((false, "Move 5 s"), (animator.enabled, discretizer.Result));
            discretizer.Discretize = true;
            go.SendMessage("Update");
            // The curve makes x twice the time, so six samples at times 0 to 5 give 0, 2, ..., 10,
            // each printed by Vector3.ToString with two decimals.
            Assert.Equal("Move\n" + string.Join(",", new[] { 0, 2, 4, 6, 8, 10 }.Select(x => $"({x}.00, 0.00, 0.00)")) + "\n", discretizer.Result);
            // After sampling, the object is expected back at x 0, the clip's start, not at the
            // last sample's 10.
            Assert.Equal(0, go.transform.position.x);

            AnimationDiscretizerMb alone = new GameObject("Alone").AddComponent<AnimationDiscretizerMb>();
            alone.Discretize = true;
            alone.gameObject.SendMessage("Start");
            alone.gameObject.SendMessage("Update");
            Assert.Equal("No animator found", alone.Result);
        }

        [Fact]
        public void InstancedRenderingTesterBuildsItsBuffersOncePerTick()
        {
            GameObject go = new GameObject("Instanced");
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { triangles = new int[6] };
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material();
            InstancedRenderingTesterMb tester = go.AddComponent<InstancedRenderingTesterMb>();
            tester.Data.Add(new InstancedRenderingTesterMb.InstanceData { X = 7 });
            go.SendMessage("Start");
            go.SendMessage("Update");
            Material clone = tester.MaterialClone;
            ComputeBuffer data = clone.GetBuffer("_PerInstanceData");
            // One instance was added, but a two-element buffer with stride 32 is expected, with
            // that instance at index 1.
            Assert.Equal((2, 32, 7), (data.count, data.stride, ((InstancedRenderingTesterMb.InstanceData[])data.Data)[1].X));
            Assert.NotSame(renderer.sharedMaterial, clone);
            Assert.False(renderer.enabled);
            var args = (ComputeBuffer)typeof(InstancedRenderingTesterMb).GetField("m_drawArgsBuffer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tester);
            // These are Unity's indirect draw arguments: index count 6 from the six triangle
            // indices, instance count 2, then start index, base vertex and start instance, all 0.
            Assert.Equal(new uint[] { 6, 2, 0, 0, 0 }, args.Data);

            tester.GlobalShaderVarValue = new Vector4 { x = 1, w = 4 };
            tester.SetGlobalShaderVariable = true;
            go.SendMessage("Update");
            Assert.Same(clone, tester.MaterialClone);
            Assert.Equal(new Vector4 { x = 1, w = 4 }, Shader.GetGlobalVector("_Brarario_GameTime"));
            Assert.False(tester.SetGlobalShaderVariable);
        }

        [Fact]
        public void DebugClientCountsTheSteamClientsStatus()
        {
            DebugClientMb client = new GameObject("Client").AddComponent<DebugClientMb>();
            // One update is counted before any Update message, when only Awake has run; Steam is
            // not yet initialised, so nothing is valid.
            Assert.Equal((1, false, 0), (client.UpdatesCount, client.IsValid, client.IsValidCount));
            Assert.Equal("n/a", DebugClientMb.BuildEncodedClientStatus());

            SteamClient.Init(480);
            SteamApps.IsSubscribed = true;
            client.UpdateNow = true;
            client.gameObject.SendMessage("Update");
            client.gameObject.SendMessage("Update");
            Assert.Equal((2, 1, 1, false), (client.UpdatesCount, client.IsValidCount, client.IsSubscribedCount, client.UpdateNow));
            // Steam id, app owner and build id are expected to be 0, because SteamClient.SteamId
            // is never set and BuildId is 0.
            byte[] expected = Encoding.UTF8.GetBytes($"cn: {SteamClient.Name}; cs: Online; si: 0; ao: 0; bi: 0; ");
            // Each byte is raised by its index, wrapping past 255, before the Base64 step; for
            // example, the third byte gets 2 added.
            for (int i = 0; i < expected.Length; i++)
                expected[i] += (byte)i;
            Assert.Equal(Convert.ToBase64String(expected), DebugClientMb.BuildEncodedClientStatus());
            SteamClient.Shutdown();
        }

        [Fact]
        public void FocusLossCapsTheFrameRateUntilFocusReturns()
        {
            GameObject go = new GameObject("Main");
            go.AddComponent<GameMainMb>();
            Application.targetFrameRate = 60;
            // Focus loss is expected to reach GlobalGfxSettings, which saves the 60 and caps the
            // rate at the background value.
            go.SendMessage("OnApplicationFocus", false);
            Assert.Equal(GlobalGfxSettings.BACKGROUND_FRAME_RATE, Application.targetFrameRate);
            go.SendMessage("OnApplicationFocus", true);
            Assert.Equal(60, Application.targetFrameRate);
        }
    }
}
