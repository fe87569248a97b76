using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MyLibrary.Screen;
using ObneLin.GameStateManagement;
using Xunit;

namespace MyLibrary.Tests
{
    [Collection("Game")]
    public class BootTests
    {
        readonly GameHost host;

        public BootTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// The company logo leads to "Press Start" after 6 s; there Start (from the virtual
        /// controller) signs a profile in, picks the storage device and saves new settings.
        /// </summary>
        [Fact]
        public void StartAtPressStartSignsInAndReachesTheMainMenu()
        {
            host.ReturnToBootScreen();
            Assert.Empty(host.Get(() => Gamer.SignedInGamers.ToList()));

            host.WaitFor(() => host.GameTime.TotalSeconds > 6.5, "the Press Start page");
            host.Press(Buttons.Start);

            host.WaitForTop<MainMenuScreenL>();
            Assert.Single(host.Get(() => Gamer.SignedInGamers.ToList()));
            Assert.True(File.Exists(Path.Combine(GameHost.StorageFolder, "Classic Works Library", "settings.xml")));
        }
    }
}
