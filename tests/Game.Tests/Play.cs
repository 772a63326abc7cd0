// Boots the game through the host with its own persistent data folder, as a player starts it.
using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class Play
    {
        public string Root { get; }
        public GameHost Host { get; private set; }

        public Play(string root = null)
        {
            // A new temp folder per instance unless a root is passed, so each game starts without
            // a save.
            Root = root ?? Path.Combine(Path.GetTempPath(), "football-tests", Guid.NewGuid().ToString("N"));
            Start();
        }

        public static UserConfig UC => MainRoot.Instance.userConfig;

        public void Start()
        {
            // Process-wide and set before the host is made and booted; parallel tests are disabled
            // for the assembly.
            Environment.SetEnvironmentVariable("FOOTBALL_DATA_ROOT", Root);
            Host = new GameHost();
            Host.Boot();
        }

        // Quits as the player would and starts the game again on the same device.
        public void Restart()
        {
            // The same Root is kept, so the saves of the run are there after the boot.
            Host.Run("quit");
            Start();
        }

        public string Do(params string[] commands)
        {
            string screen = "";
            // Only the last command's screen is returned; with no commands, the empty string.
            foreach (var c in commands) screen = Host.Run(c);
            return screen;
        }
    }
}
