/*
 * Test component, active in the editor and in play mode, that draws this object's mesh once per
 * entry in Data through indirect GPU instancing. Checking UpdateData rebuilds the material clone,
 * the draw-argument buffer and the per-instance buffer on the next Update. Start sets that flag
 * when Data has entries. Checking SetGlobalShaderVariable pushes one global vector. After a
 * rebuild, Update issues the draw on every frame, and OnDisable releases what the rebuild made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarario;
using Brarario.Utils;
using UnityEngine;
using UnityEngine.Rendering;

namespace Assets.Utils
{
  [ExecuteInEditMode]
  public class InstancedRenderingTesterMb : MonoBehaviour
  {
    // This is a string as id because our shaders don't support any name resolution as in HLSL.
    public string InstanceDataShaderId = "_PerInstanceData";

    [Serializable]
    public struct InstanceData
    {
      public int X;
      public int Y;
      public int Z;
      public int TransitionStartTime;
      public int TransitionEndTime;
      public int TransitionHeightTiles;
      public uint ColorRgb;
      public uint Data;
    }

    /// <summary>
    /// Six ints and two uints give 6*4 + 2*4 = 32 bytes; Update asserts the measured struct size
    /// equals this before creating the GPU buffer.
    /// </summary>
    public const int INSTANCE_DATA_SIZE = 6 * sizeof( int ) + 2 * sizeof( uint );

    [Header( "Instancing data" )]
    public List<InstanceData> Data = new List<InstanceData> { new InstanceData() };
    public bool UpdateData = false;

    [Header( "Global shader variables" )]
    public string GlobalShaderVarName = "_Brarario_GameTime";
    public Vector4 GlobalShaderVarValue;
    public bool SetGlobalShaderVariable = false;

    public Mesh SharedMesh; // Mesh used for instancing.
    public Material MaterialClone;

    private ComputeBuffer m_drawArgsBuffer;
    /// <summary>
    /// Indirect draw arguments: index count, instance count, start index, base vertex and start
    /// instance, which stays 0.
    /// </summary>
    private readonly uint[] m_drawArgs = new uint[5] { 0, 0, 0, 0, 0 };
    private ComputeBuffer m_detailsDataBuffer; // Will hold the actual instancing data on GPU.

    public void Start()
    {
      if ( Data != null && Data.Count > 0 )
      {
        UpdateData = true;
      }
    }

    public void Update()
    {
      if ( UpdateData )
      {
        UpdateData = false;

        if ( Data == null ) { Data = new List<InstanceData>(); }
        // An empty list gets one default instance, so the instance count and buffer length are
        // never zero.
        if ( Data.Count == 0 ) { Data.Add( new InstanceData() ); }

        SharedMesh = gameObject.GetComponent<MeshFilter>().sharedMesh;

        // The previous clone is destroyed before a new one is made, so repeated rebuilds don't
        // pile up materials; the instance buffer is bound to the clone, not to the shared
        // material.
        if ( MaterialClone ) { DestroyImmediate( MaterialClone ); }
        var renderer = gameObject.GetComponent<MeshRenderer>();
        MaterialClone = Instantiate( renderer.sharedMaterial );
        // The ordinary renderer is switched off so the object appears only through the instanced
        // draw below.
        renderer.enabled = false;

        m_drawArgs[0] = SharedMesh.GetIndexCount( 0 );
        m_drawArgs[1] = (uint)Data.Count;
        m_drawArgs[2] = SharedMesh.GetIndexStart( 0 );
        m_drawArgs[3] = SharedMesh.GetBaseVertex( 0 );
        m_drawArgsBuffer?.Dispose();
        m_drawArgsBuffer = new ComputeBuffer(
          m_drawArgs.Length, sizeof( uint ), ComputeBufferType.IndirectArguments );
        m_drawArgsBuffer.SetData( m_drawArgs );

        int instanceDataSizeInBytes = StructSize.GetSizeInBytes<InstanceData>();
        Assert.That( instanceDataSizeInBytes ).IsEqualTo( INSTANCE_DATA_SIZE );
        m_detailsDataBuffer?.Dispose();
        m_detailsDataBuffer = new ComputeBuffer( Data.Count, instanceDataSizeInBytes );
        m_detailsDataBuffer.SetData( Data, 0, 0, Data.Count );
        MaterialClone.SetBuffer( InstanceDataShaderId, m_detailsDataBuffer );

        Debug.Log( $"Data updated, instances: {Data.Count}, " +
          $"size per instance: {instanceDataSizeInBytes} B\nData: " +
          Data.Select( x => x.ToString() ).JoinStrings( ", " ) );
      }

      if ( SetGlobalShaderVariable )
      {
        SetGlobalShaderVariable = false;
        Shader.SetGlobalVector( GlobalShaderVarName, GlobalShaderVarValue );
        Debug.Log( $"Global vector '{GlobalShaderVarName}' set to {GlobalShaderVarValue}" );
      }

      // Drawing waits until a rebuild has created both buffers, which happens in the same step.
      if ( m_detailsDataBuffer != null )
      {
        // The 100-unit box centred on the object is the culling bounds for the whole batch.
        Graphics.DrawMeshInstancedIndirect(
          SharedMesh, 0, MaterialClone, new Bounds( transform.position, new Vector3( 100, 100, 100 ) ),
          m_drawArgsBuffer, 0, null, ShadowCastingMode.On, true, 0, null, LightProbeUsage.Off );
      }
    }

    public void OnDisable()
    {
      // Unity also calls this before destroying the component and before a script reload. The
      // buffers and the cloned material are released here and rebuilt by the next Update.
      if ( m_detailsDataBuffer == null ) { return; }
      UpdateData = true;
      m_drawArgsBuffer.Dispose();
      m_drawArgsBuffer = null;
      m_detailsDataBuffer.Dispose();
      m_detailsDataBuffer = null;
      if ( MaterialClone ) { DestroyImmediate( MaterialClone ); }
    }
  }
}
