// Stand-in for Unity's social API (UnityEngine.Social and UnityEngine.SocialPlatforms.ILocalUser), backed on
// Android by Google Play Games. There is no platform to sign in to: the local user is never signed in,
// Authenticate answers false, and the achievements and leaderboard screens show nothing.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    internal sealed class LocalUser : ILocalUser
    {
        public bool authenticated => false;
        public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser => user;

        public static void ShowAchievementsUI() { }

        public static void ShowLeaderboardUI() { }
    }
}
