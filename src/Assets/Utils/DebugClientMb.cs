/*
 * Unity component that hands itself to ExpressionNodes.LOPiTZStoR with code 7 on Awake, and with
 * code 8 on every frame while UpdateNow stays checked, since nothing here clears it. A static
 * helper packs Steam client details into a scrambled Base64 string.
 */
using System;
using System.ComponentModel;
using System.Text;
using App.Expressions;
using Steamworks;
using UnityEngine;

namespace Assets.Utils
{
  public class DebugClientMb : MonoBehaviour
  {
    [Tooltip( "Check this check-box to update stats now" )]
    public bool UpdateNow = false;
    public int UpdatesCount;

    [Category( "Client status" )]
    public bool IsValid = false;
    public int IsValidCount;

    public bool IsSubscribed = false;
    public int IsSubscribedCount;

    private void Awake()
    {
      object[] args = new object[0];
      ExpressionNodes.LOPiTZStoR( 7, args, this );
    }

    private void Update()
    {
      if ( UpdateNow )
      {
        update();
      }
    }

    private void update()
    {
      object[] args = new object[0];
      ExpressionNodes.LOPiTZStoR( 8, args, this );
    }

    internal static string BuildEncodedClientStatus()
    {
      if ( !SteamClient.IsValid ) { return "n/a"; }

      string s = "cn: " + SteamClient.Name + "; ";
      s += $"cs: {SteamClient.State}; ";
      s += $"si: {SteamClient.SteamId}; ";
      s += $"ao: {SteamApps.AppOwner}; ";
      s += $"bi: {SteamApps.BuildId}; ";
      var bytes = Encoding.UTF8.GetBytes( s );
      // Shifts each byte up by its index, wrapping through the byte cast: 200 at index 100 becomes
      // 44.
      for ( int i = 0; i < bytes.Length; i++ ) { bytes[i] = (byte)( bytes[i] + i ); }
      return Convert.ToBase64String( bytes );
    }
  }
}
