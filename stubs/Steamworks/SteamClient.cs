// Stand-in for the Steam client library, a sign-in and store service that is not rebuilt here (its
// native library has no Arm build). Nobody is signed in and the store answers unpaid: the app is
// owned only when a test's own call sets SteamApps.IsSubscribed.
using System;

namespace Steamworks
{
    public enum FriendState
    {
        Offline,
        Online,
    }

    public struct SteamId
    {
        public ulong Value;

        public override string ToString() => Value.ToString();
    }

    public static class SteamClient
    {
        public static bool IsValid { get; private set; }

        public static string Name { get; private set; }

        public static FriendState State => IsValid ? FriendState.Online : FriendState.Offline;

        public static SteamId SteamId { get; private set; }

        /// <summary>There is no Steam to restart the app through.</summary>
        public static bool RestartAppIfNecessary(uint appId) => false;

        public static void Init(uint appId)
        {
            IsValid = true;
            Name = Environment.UserName;
        }

        public static void Shutdown()
        {
            IsValid = false;
        }
    }

    public static class SteamApps
    {
        public static bool IsSubscribed { get; internal set; }

        public static SteamId AppOwner => IsSubscribed ? SteamClient.SteamId : default;

        public static int BuildId => 0;
    }
}
