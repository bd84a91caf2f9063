// Stand-in for the Unity engine, which is not rebuilt here: scene objects and components with only
// the members that the project calls. The host (the example or a test) plays the engine's part and
// drives the frames with SendMessage ("Start", "Update", "OnPreRender" ...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool m_destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object obj)
        {
            return (object)obj != null && !obj.m_destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // The copy is shallow: a cloned GameObject here shares the original's component list
            // and transform and is not in the scene list, unlike Unity, which copies its
            // components.
            T copy = (T)original.Clone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        protected virtual Object Clone()
        {
            return (Object)MemberwiseClone();
        }

        public static void DestroyImmediate(Object obj)
        {
            // Only this object is marked destroyed, with no OnDestroy and no destruction of a
            // GameObject's components; Unity does both.
            obj.m_destroyed = true;
            if (obj is GameObject gameObject)
                GameObject.s_all.Remove(gameObject);
            if (obj is Component component)
                component.gameObject.m_components.Remove(component);
        }

        /// <summary>The components, or GameObjects, of the active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            GameObject[] active = GameObject.s_all.Where(x => x.activeSelf).ToArray();
            return active.OfType<T>().Concat(active.SelectMany(x => x.m_components).OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            activeSelf = true;
            s_all.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>Adds the component and calls its Awake, as the engine does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            m_components.Add(component);
            // Unity calls OnEnable after Awake for an enabled behaviour; here only Awake runs.
            invoke(component, "Awake", null);
            return component;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>Calls the named method, private too, on each component that has one.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no component has is skipped silently, where Unity's SendMessage by
            // default logs an error.
            foreach (Component component in m_components.ToArray())
                invoke(component, methodName, value);
        }

        private static void invoke(Component component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object[] args = method?.GetParameters().Length > 0 ? new[] { value } : null;
            method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            return gameObject.TryGetComponent(out component);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial { get; set; }

        public bool enabled { get; set; } = true;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; }
    }

    /// <summary>Animates the object's own localPosition.x, .y and .z.</summary>
    public class AnimationClip : Object
    {
        private readonly Dictionary<string, AnimationCurve> m_curves = new Dictionary<string, AnimationCurve>();

        public float length => m_curves.Values.Select(x => x.LastTime).DefaultIfEmpty(0).Max();

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            // The path and type are ignored, so curves move only this object; Unity targets the
            // child at relativePath.
            m_curves[propertyName] = curve;
        }

        public void SampleAnimation(GameObject go, float time)
        {
            Vector3 p = go.transform.position;
            foreach (KeyValuePair<string, AnimationCurve> pair in m_curves)
            {
                float value = pair.Value.Evaluate(time);
                switch (pair.Key)
                {
                    case "localPosition.x": p.x = value; break;
                    case "localPosition.y": p.y = value; break;
                    case "localPosition.z": p.z = value; break;
                }
            }
            go.transform.position = p;
        }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys.OrderBy(x => x.time).ToArray();
        }

        internal float LastTime => m_keys[m_keys.Length - 1].time;

        /// <summary>Linear between the keys, held at the first and last key outside them.</summary>
        public float Evaluate(float time)
        {
            // Linear here, whereas Unity interpolates with the keys' tangents; an empty curve
            // throws here but gives 0 in Unity.
            if (time <= m_keys[0].time)
                return m_keys[0].value;
            for (int i = 1; i < m_keys.Length; i++)
            {
                Keyframe a = m_keys[i - 1], b = m_keys[i];
                if (time <= b.time)
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
            }
            return m_keys[m_keys.Length - 1].value;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
