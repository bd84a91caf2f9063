/*
 * Routes numbered calls into the Steamworks client. The id picks one step, any other id throws
 * ArgumentOutOfRangeException, and each step answers with an object array that is empty when there
 * is nothing to report. The start step answers with three values that the caller unpacks by
 * position.
 */
using System;
using Assets.Utils;
using Steamworks;

namespace App.Expressions
{
  public static class ExpressionNodes
  {
    public const uint STEAM_APP_ID = 480;

    /// <summary>
    /// 7 and 8 refresh the DebugClientMb instance, 9 is GameValidator.Initialize with the results
    /// [ok, error, terminate], and 10 shuts the Steam client down.
    /// </summary>
    public static object[] LOPiTZStoR( int id, object[] args, object instance )
    {
      switch ( id )
      {
        case 7:
        case 8:
          var client = (DebugClientMb)instance;
          client.UpdateNow = false;
          // UpdatesCount grows on every refresh, while the two other counts grow only when their
          // flag read true, so 10 refreshes with 4 valid reads give 10 and 4.
          client.UpdatesCount++;
          client.IsValid = SteamClient.IsValid;
          client.IsSubscribed = SteamApps.IsSubscribed;
          if ( client.IsValid ) { client.IsValidCount++; }
          if ( client.IsSubscribed ) { client.IsSubscribedCount++; }
          return new object[0];
        case 9:
          return initialize();
        case 10:
          SteamClient.Shutdown();
          return new object[0];
        default:
          throw new ArgumentOutOfRangeException( nameof( id ) );
      }
    }

    /// <summary>
    /// The first failing check returns: a restart gives no message and asks to terminate, and
    /// ownership is checked only after Init succeeded.
    /// </summary>
    private static object[] initialize()
    {
      if ( SteamClient.RestartAppIfNecessary( STEAM_APP_ID ) )
      {
        return new object[] { false, null, true };
      }
      try
      {
        SteamClient.Init( STEAM_APP_ID );
      }
      catch ( Exception ex )
      {
        return new object[] { false, ex.Message, false };
      }
      if ( !SteamApps.IsSubscribed )
      {
        return new object[] { false, "This copy of the game is not owned by the signed-in Steam user. Status: "
          + DebugClientMb.BuildEncodedClientStatus(), false };
      }
      return new object[] { true, null, false };
    }
  }
}
