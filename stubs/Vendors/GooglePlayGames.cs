// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform). Nobody is signed in here (see
// UnityEngine.Social), so SignOut has nothing to do.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        private PlayGamesPlatform() { }

        public static PlayGamesPlatform Instance => instance;

        public void SignOut() { }
    }
}
