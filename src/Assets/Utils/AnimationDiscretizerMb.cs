/*
 * Samples each clip of an Animator at a fixed rate, draws the sampled path as debug boxes, and
 * writes the sampled positions to Result. Start disables the Animator and lists each clip's name
 * and length. Setting Discretize starts one run on the next Update, which clears the flag. The run
 * poses this object by sampling each clip, records the transform, then draws lines between the
 * recorded poses.
 */
using System.Collections.Generic;
using System.Linq;
using Brarario;
using Brarario.Collections;
using UnityEngine;

namespace Assets.Utils {

    [ExecuteInEditMode]
    public class AnimationDiscretizerMb : MonoBehaviour {

        public Animator Animator;

        public float SamplesPerSec = 1;

        public bool Discretize;

        public Vector2 TrackedObjectSize;

        [TextArea(10, 30)]
        public string Result;

        private void Start() {
            // This overwrites the Animator field with this object's own Animator. When there is
            // none, Update reports that no animator was found.
            if (!TryGetComponent(out Animator)) {
                return;
            }
            Animator.enabled = false;
            AnimationClip[] clips = Animator.runtimeAnimatorController.animationClips;
            Result = clips.Select(x => $"{x.name} {x.length} s").JoinStrings("\n");
        }

        private void Update() {
            if (!Discretize) {
                return;
            }
            // The flag is cleared at once, so each time it is set it triggers exactly one pass.
            Discretize = false;
            if (!Animator) {
                Result = "No animator found";
                return;
            }
            Result = "";

            Color[] colors = {Color.red, Color.green, Color.blue };

            for (int i = 0; i < Animator.runtimeAnimatorController.animationClips.Length; i++) {
                AnimationClip clip =
                    Animator.runtimeAnimatorController.animationClips[i];
                // Example: a 2.5 s clip at 2 samples per second gives 5 samples, so locations ends
                // with 6 entries once the end pose is added.
                int samples = (clip.length * SamplesPerSec).CeilToInt();
                Lyst<KeyValuePair<Vector3, Quaternion>> locations =
                    new Lyst<KeyValuePair<Vector3, Quaternion>>(samples + 1);

                // This poses the object at time zero, which the first loop pass records.
                clip.SampleAnimation(gameObject, 0);
                // Successive clips cycle through red, green and blue.
                Color color = colors[i % colors.Length];

                // Each pass records the pose left by the previous sample before taking the next
                // one. Rounding samples up records every step before the clip's end; the last pass
                // samples at or past the end, which the end pose below replaces.
                for (int j = 1; j <= samples; j++) {
                    locations.Add(
                        new KeyValuePair<Vector3, Quaternion>(transform.position, transform.rotation));
                    clip.SampleAnimation(gameObject, j/SamplesPerSec);
                }

                clip.SampleAnimation(gameObject, clip.length);
                locations.Add(
                    new KeyValuePair<Vector3, Quaternion>(transform.position, transform.rotation));


                var prev = locations[0];
                for (int j = 1; j < locations.Count; j++) {
                    // Segments alternate between full colour and halved colour, with alpha halved
                    // too, so neighbouring steps can be told apart.
                    Color c = j % 2 == 0 ? color : color/2;
                    var next = locations[j];

                    // These are the half-extents of the tracked rectangle, rotated by each pose:
                    // height runs along local forward and width along local left.
                    Vector3 aHeight = prev.Value * Vector3.forward * TrackedObjectSize.y/2;
                    Vector3 bHeight = next.Value * Vector3.forward * TrackedObjectSize.y/2;

                    Vector3 aWidth = prev.Value * Vector3.left * TrackedObjectSize.x/2;
                    Vector3 bWidth = next.Value * Vector3.left * TrackedObjectSize.x/2;

                    Vector3 a = prev.Key + aHeight + aWidth;
                    Vector3 b = next.Key + bHeight + bWidth;
                    // Four lines join the matching corners of consecutive rectangles, and each
                    // line stays visible for 10 seconds.
                    Debug.DrawLine(a, b, c, 10);
                    Debug.DrawLine(prev.Key + aHeight - aWidth, next.Key + bHeight - bWidth, c, 10);
                    Debug.DrawLine(prev.Key - aHeight + aWidth, next.Key - bHeight + bWidth, c, 10);
                    Debug.DrawLine(prev.Key - aHeight - aWidth, next.Key - bHeight - bWidth, c, 10);

                    // This outlines the rectangle at the later pose only, so the rectangle at the
                    // first recorded pose is never outlined.
                    Debug.DrawLine(next.Key + bHeight + bWidth, next.Key + bHeight - bWidth, c, 10);
                    Debug.DrawLine(next.Key + bHeight - bWidth, next.Key - bHeight - bWidth, c, 10);
                    Debug.DrawLine(next.Key - bHeight - bWidth, next.Key - bHeight + bWidth, c, 10);
                    Debug.DrawLine(next.Key - bHeight + bWidth, next.Key + bHeight + bWidth, c, 10);

                    prev = next;
                }

                // After each clip the object is left at the origin with no rotation, not at the
                // clip's end pose.
                gameObject.transform.position = Vector3.zero;
                gameObject.transform.rotation = Quaternion.identity;

                // Appends the clip name, then only the sampled positions, joined by commas;
                // rotations are dropped.
                Result += $"{clip.name}\n{locations.ToArray(x => x.Key.ToString()).JoinStrings(",")}\n";
            }
        }
        
    }

}
