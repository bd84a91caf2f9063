// Stand-in for the Unity engine's rendering types. Nothing is drawn: textures, meshes, materials and
// buffers only keep what the project sets on them.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class RenderTexture : Object
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int width { get; }
        public int height { get; }
        public int depth { get; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        /// <summary>A released texture is gone: it tests false.</summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            // Unity puts a released temporary texture back in its pool instead of destroying it,
            // so there it still tests true; here it is destroyed at once.
            DestroyImmediate(temp);
        }
    }

    public static class Graphics
    {
        /// <summary>A null destination is the screen. A released source is refused.</summary>
        public static void Blit(RenderTexture source, RenderTexture dest)
        {
            if (!source)
                throw new ArgumentException("Blit from a released texture.");
        }

        public static void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, Bounds bounds,
            ComputeBuffer bufferWithArgs, int argsOffset, MaterialPropertyBlock properties,
            ShadowCastingMode castShadows, bool receiveShadows, int layer, Camera camera,
            LightProbeUsage lightProbeUsage)
        {
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    /// <summary>One sub-mesh.</summary>
    public class Mesh : Object
    {
        public int[] triangles { get; set; } = new int[0];

        public uint GetIndexCount(int submesh) => (uint)triangles.Length;
        public uint GetIndexStart(int submesh) => 0;
        public uint GetBaseVertex(int submesh) => 0;
    }

    public class Material : Object
    {
        private Dictionary<string, ComputeBuffer> m_buffers = new Dictionary<string, ComputeBuffer>();

        public void SetBuffer(string name, ComputeBuffer value)
        {
            m_buffers[name] = value;
        }

        public ComputeBuffer GetBuffer(string name)
        {
            return m_buffers.TryGetValue(name, out ComputeBuffer buffer) ? buffer : null;
        }

        protected override Object Clone()
        {
            Material copy = (Material)base.Clone();
            copy.m_buffers = new Dictionary<string, ComputeBuffer>(m_buffers);
            return copy;
        }
    }

    public class MaterialPropertyBlock
    {
    }

    public static class Shader
    {
        private static readonly Dictionary<string, Vector4> s_globals = new Dictionary<string, Vector4>();

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_globals[name] = value;
        }

        public static Vector4 GetGlobalVector(string name)
        {
            return s_globals.TryGetValue(name, out Vector4 value) ? value : default;
        }
    }

    public enum ComputeBufferType
    {
        Default,
        IndirectArguments,
    }

    public sealed class ComputeBuffer : IDisposable
    {
        public ComputeBuffer(int count, int stride, ComputeBufferType type = ComputeBufferType.Default)
        {
            if (count <= 0)
                throw new ArgumentException("A compute buffer needs at least one element.");
            this.count = count;
            this.stride = stride;
        }

        public int count { get; }
        public int stride { get; }

        /// <summary>The copy of the uploaded data.</summary>
        internal Array Data { get; private set; }

        public void SetData(Array data)
        {
            Data = (Array)data.Clone();
        }

        public void SetData<T>(List<T> data, int managedBufferStartIndex, int computeBufferStartIndex, int count)
        {
            // A fresh array the size of the whole buffer is stored, so elements outside the copied
            // range become default, whereas Unity keeps the buffer's other contents.
            T[] copy = new T[this.count];
            data.CopyTo(managedBufferStartIndex, copy, computeBufferStartIndex, count);
            Data = copy;
        }

        public void Dispose()
        {
            Data = null;
        }
    }
}
