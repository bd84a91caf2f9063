/*
 * Renders the camera at a scaled resolution. OnPreRender points the camera at a temporary texture
 * sized by RenderScale. OnPostRender copies that texture to the screen and releases it, so the two
 * calls must pair up each frame.
 */
using Brarario;
using UnityEngine;

namespace Assets {

    [ExecuteInEditMode]
    public class CameraRenderScale : MonoBehaviour {
        private RenderTexture rt;

        private Camera cam;

        [Range(0.5f, 2.0f)]
        public float RenderScale = 1f;

        public Vector2Int RenderingAt;

        public void Start() { this.cam = GetComponent<Camera>(); }

        public void OnPreRender() {
            // Example: a 1920x1080 screen at RenderScale 0.5 gives a 960x540 texture.
            RenderingAt = new Vector2Int(
                BrararioMath.RoundToInt(Screen.width * RenderScale),
                BrararioMath.RoundToInt(Screen.height * RenderScale));

            rt = RenderTexture.GetTemporary(RenderingAt.x, RenderingAt.y, 32);
            cam.targetTexture = rt;
        }

        public void OnPostRender() {
            // The target is cleared before the copy, and blitting to a null texture writes to the
            // screen.
            cam.targetTexture = null;
            Graphics.Blit(rt, (RenderTexture)null);
            RenderTexture.ReleaseTemporary(rt);
        }

    }

}
