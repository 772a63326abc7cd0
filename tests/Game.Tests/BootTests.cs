using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void M1_FirstStartMakesDefaultProgressThatComesBackAfterRestart()
        {
            // A new Play opens on the menu with the default progress, so the coins read below are
            // UserConfig.GetDefault()'s.
            var play = new Play();
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            var xml = ServiceXML.Instance;
            Assert.Equal(32, xml.teams.Count);
            // Every data entry must have a non-empty name, read from a "name" property or, if
            // there is none, a "name" field.
            Assert.All(xml.teams.Concat<object>(xml.balls).Concat(xml.fields).Concat(xml.crazyTeams).Concat(xml.eplTeams),
                item => Assert.False(string.IsNullOrEmpty((string)item.GetType().GetProperty("name")?.GetValue(item) ?? (string)item.GetType().GetField("name")?.GetValue(item))));
            var coins = Play.UC.softCurrency;
            Assert.Equal(UserConfig.GetDefault().softCurrency, coins);

            Play.UC.softCurrency = coins + 123;
            // The extra 123 coins must survive the restart, so the change has to reach the save
            // and not only memory.
            play.Restart();

            Assert.Equal(coins + 123, Play.UC.softCurrency);

            // A save file holding a type that is not the game's is not read back.
            ServiceGameSave.Instance.Save("user_config", new System.Version(1, 2));
            // A save holding a foreign type must throw rather than hand back a System.Version as
            // the user config.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => ServiceGameSave.Instance.Load("user_config"));
        }
    }
}
