using System;
using System.IO;
using System.Linq;
using CalypsoHelper;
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
        static readonly string SettingsFile = Path.Combine(GameHost.StorageFolder, "Classic Works Library", "settings.xml");

        readonly GameHost host;

        public BootTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// The company logo leads to "Press Start" after 6 s; there Start (from the virtual
        /// controller) signs a profile in, picks the storage device and saves new settings.
        /// Signing that profile out shows the notice, whose OK returns to the title screen. The
        /// title screen has the logo on its desk, the librarian's desk behind the menu has none.
        /// </summary>
        [Fact]
        public void StartAtPressStartSignsInAndReachesTheMainMenu()
        {
            host.ToMainMenu();
            File.Delete(SettingsFile);

            host.Do(() => SignedInGamer.SignOutAll());
            Assert.Contains("You have signed out", host.TopMessage);
            host.Press(Buttons.A);
            host.WaitForTop<BootScreen>();
            host.Do(() => BackgroundScreenL.ActiveLayout = BackgroundScreenL.Layout.TitleScreen);
            Assert.Equal(new Color(140, 109, 70), host.Pixel(1500, 860));

            host.Press(Buttons.Start);
            host.WaitForTop<MainMenuScreenL>();
            Assert.Equal(new Color(107, 79, 58), host.Pixel(1500, 860));
            Assert.Single(host.Get(() => Gamer.SignedInGamers.ToList()));
            Assert.True(File.Exists(SettingsFile));
        }

        [Fact]
        public void SavedSettingsAreLoadedAtStart()
        {
            host.ToMainMenu();
            host.Do(() =>
            {
                SettingsL.Instance.fontScale = 1.5f;
                SettingsL.Instance.Save(true);
                SettingsL.Instance.fontScale = 1f;
            });

            host.ReturnToBootScreen();
            host.Press(Buttons.Start);
            host.WaitForTop<MainMenuScreenL>();
            Assert.Equal(1.5f, host.Get(() => SettingsL.Instance.fontScale));
            host.Do(() => SettingsL.Instance.RestoreDefaults());
        }

        /// <summary>
        /// A corrupted settings.xml asks to overwrite it: yes saves a new file, no leaves it and
        /// turns autosave off.
        /// </summary>
        [Theory]
        [InlineData(Buttons.A)]
        [InlineData(Buttons.B)]
        public void CorruptedSettingsAskToOverwrite(Buttons answer)
        {
            host.ToMainMenu();
            host.ReturnToBootScreen();
            host.Do(() => SettingsL.Instance.RestoreDefaults());
            File.WriteAllText(SettingsFile, "<SettingsL><fontScale>big</fontScale>");

            host.Press(Buttons.Start);
            Assert.Contains("corrupted", host.TopMessage);
            host.Press(answer);

            host.WaitForTop<MainMenuScreenL>();
            bool overwritten = File.ReadAllText(SettingsFile).Contains("</SettingsL>");
            Assert.Equal(answer == Buttons.A, overwritten);
            Assert.Equal(answer == Buttons.A, host.Get(() => SettingsL.Instance.autosave));
            host.Do(() => SettingsL.Instance.RestoreDefaults());
        }

        /// <summary>
        /// With no storage device chosen the game asks whether to go on without saving: no asks
        /// for a device again, yes goes on with default settings and autosave off.
        /// </summary>
        [Fact]
        public void NoStorageDeviceAsksToContinueWithoutSaving()
        {
            host.ToMainMenu();
            host.ReturnToBootScreen();
            Environment.SetEnvironmentVariable("XNA_STORAGE_NONE", "1");
            try
            {
                host.Press(Buttons.Start);
                Assert.Equal(GameConstants.Instance().ContinueWithoutSavingText + "\n\n", host.TopMessage);
                host.Press(Buttons.B);
                host.Frames(10);
                Assert.Equal(GameConstants.Instance().ContinueWithoutSavingText + "\n\n", host.TopMessage);
                host.Press(Buttons.A);
                host.WaitForTop<MainMenuScreenL>();
                Assert.False(host.Get(() => FileManager.StorageDeviceSelected));
                Assert.False(host.Get(() => SettingsL.Instance.autosave));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XNA_STORAGE_NONE", null);
            }
        }

        /// <summary>
        /// When sign-in gives no profile the game asks whether to go on without saving; no shows
        /// the sign-in again, and a profile signed in then goes on to the main menu.
        /// </summary>
        [Fact]
        public void NoProfileAsksAndNoSignsInAgain()
        {
            host.ToMainMenu();
            host.ReturnToBootScreen();
            Environment.SetEnvironmentVariable("XNA_SIGNIN_NONE", "1");
            try
            {
                host.Press(Buttons.Start);
                Assert.Contains("without a profile signed in", host.TopMessage);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XNA_SIGNIN_NONE", null);
            }
            host.Press(Buttons.B);
            host.WaitForTop<MainMenuScreenL>();
            Assert.Single(host.Get(() => Gamer.SignedInGamers.ToList()));
        }

        /// <summary>
        /// A device with less room than the game needs (a 1 MB file system here) warns; yes goes
        /// on with it.
        /// </summary>
        [Fact]
        public void TooLittleSpaceWarns()
        {
            host.ToMainMenu();
            host.ReturnToBootScreen();
            string small = Path.Combine(Path.GetTempPath(), "mylibrary-small-" + Environment.ProcessId);
            Directory.CreateDirectory(small);
            System.Diagnostics.Process.Start("mount", "-t tmpfs -o size=1M tmpfs " + small).WaitForExit();
            Environment.SetEnvironmentVariable("XNA_STORAGE_DIR", small);
            host.Do(() => GameConstants.Instance().MinStorageBytes = 2000000);
            try
            {
                host.Press(Buttons.Start);
                Assert.Contains("may not have enough space", host.TopMessage);
                host.Press(Buttons.A);
                host.WaitForTop<MainMenuScreenL>();
                Assert.True(File.Exists(Path.Combine(small, "Classic Works Library", "settings.xml")));
            }
            finally
            {
                host.Do(() => GameConstants.Instance().MinStorageBytes = 0);
                Environment.SetEnvironmentVariable("XNA_STORAGE_DIR", GameHost.StorageFolder);
                System.Diagnostics.Process.Start("umount", small).WaitForExit();
                host.ReturnToBootScreen();
                host.ToMainMenu();
            }
        }

        /// <summary>
        /// Settings.xml keeps what the reader changes, and a load brings it all back.
        /// </summary>
        [Fact]
        public void SettingsRoundTripThroughSettingsXml()
        {
            host.ToMainMenu();
            host.Do(() =>
            {
                SettingsL settings = SettingsL.Instance;
                settings.fontScale = 2f;
                settings.indentParagraphs = false;
                settings.lastOpenedBook = "frankenstein";
                settings.firstTimeFlag = false;
                settings.AddBookmark("frankenstein", 42);
                settings.ToggleReadStatus("mobyDick");
                settings.Save(true);
                settings.RestoreDefaults();
            });

            Assert.True(host.Get(() => SettingsL.Instance.Load()));
            host.Do(() =>
            {
                SettingsL settings = SettingsL.Instance;
                Assert.Equal(2f, settings.fontScale);
                Assert.False(settings.indentParagraphs);
                Assert.Equal("frankenstein", settings.lastOpenedBook);
                Assert.False(settings.firstTimeFlag);
                Assert.True(settings.HasBookmarks("frankenstein"));
                Assert.True(settings.GetReadStatus("mobyDick"));
                settings.RestoreDefaults();
                settings.Save(true);
            });
        }
    }
}
