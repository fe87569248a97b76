/*
 * Drives the running game through the shared GameHost to check engine pieces end to end: the save
 * and load screens and the files they write, the network, profile and controller screens, player
 * input mapping, and the texture and cube helpers. Screen tests start from the main menu with
 * ToMainMenu, push their screen with Do so it is added on the game thread, step it with Press, and
 * wait on WaitForTop or WaitFor before asserting. Game state is read through Get, so reads run
 * between updates and not while the game thread is changing that state. The game and much of its
 * state are shared by every test in the collection, so tests put back the files, static flags,
 * services and signed-in profiles they change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using NetworkStateManagement;
using ObneLin;
using ObneLin.GameStateManagement;
using ObneLinGraphics;
using SaveLoad;
using Xunit;

namespace MyLibrary.Tests
{
    /// <summary>
    /// The engine's parts the reader does not open: save/load, network menus, controller and
    /// profile screens, player input and 3D helpers.
    /// </summary>
    [Collection("Game")]
    public class EngineTests
    {
        /// <summary>
        /// The one running game shared by every test of the Game collection, which xUnit passes to
        /// the constructor and runs one test at a time.
        /// </summary>
        readonly GameHost host;

        public EngineTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Reads a non-public instance field by reflection. The declaring type is passed in because
        /// GetField on a derived type does not return its bases' private fields, which is why
        /// menuEntries is looked up on MenuScreen. A wrong name makes GetField return null, and the
        /// call then throws NullReferenceException.
        /// </summary>
        static T Field<T>(Type type, object o, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Works for any screen that is, or derives from, NotificationBoxScreen. For other screens
        /// GetValue throws ArgumentException.
        /// </summary>
        static string Message(GameScreen box)
        {
            return Field<string>(typeof(NotificationBoxScreen), box, "message");
        }

        /// <summary>
        /// Renders each description as chapter|file, for example Game 1|TestSaveGame2.xml. It is
        /// read on the game thread so the shared list is not enumerated while an update changes it.
        /// </summary>
        List<string> Saves()
        {
            return host.Get(() => SaveLoadManager.SaveGameDescriptions.Select(d => d.ChapterName + "|" + d.FileName).ToList());
        }

        [Fact]
        public void SaveScreenSavesNewestFirstOverwritesAndDeletesAfterAsking()
        {
            host.ToMainMenu();
            var text = new SaveGameScreen.ScreenText { title = "Save", instructionToUser = "Name", defaultText = "Game" };
            // The assertions below expect chapter names built from the default text "Game" and
            // file names built from the "Test" argument.
            host.Do(() => host.ScreenManager.AddScreen(new SaveGameScreen("data", 100, "Day 1", text, "Test", "Test game"), PlayerIndex.One));
            host.WaitForTop<SaveGameScreen>();
            Assert.Empty(Saves());

            host.Press(Buttons.A);
            host.WaitFor(() => SaveLoadManager.SaveGameDescriptions.Count == 1, "the first save");
            // DPadUp moves the selection before the second A. The next assertion expects a second
            // file rather than an overwrite, listed first because it is newer.
            host.Press(Buttons.DPadUp, Buttons.A);
            host.WaitFor(() => SaveLoadManager.SaveGameDescriptions.Count == 2, "the second save");
            Assert.Equal(new[] { "Game 1|TestSaveGame2.xml", "Game 0|TestSaveGame1.xml" }, Saves());
            Assert.Equal("0 MB", host.Get(() => SaveLoadManager.SaveGameDescriptions[0].FileSize));

            // A on a listed save brings up a confirmation box instead of saving at once, and the A
            // after it confirms.
            host.Press(Buttons.A);
            host.WaitForTop<MessageBoxScreen>();
            host.Press(Buttons.A);
            // The overwrite keeps two entries. This check passes only once the rewritten
            // TestSaveGame2 is listed first with a later timestamp than the other entry.
            host.WaitFor(() => SaveLoadManager.SaveGameDescriptions.Count == 2 && SaveLoadManager.SaveGameDescriptions[0].FileName == "TestSaveGame2.xml"
                && SaveLoadManager.SaveGameDescriptions[0].Timestamp > SaveLoadManager.SaveGameDescriptions[1].Timestamp, "the overwrite");

            host.WaitForTop<SaveGameScreen>();
            // Back on a save asks before deleting it, and A confirms.
            host.Press(Buttons.Back);
            host.WaitForTop<MessageBoxScreen>();
            host.Press(Buttons.A);
            host.WaitFor(() => SaveLoadManager.SaveGameDescriptions.Count == 1, "the delete");
            Assert.Equal(new[] { "Game 0|TestSaveGame1.xml" }, Saves());
            // Deleting removes the description file from the storage folder, not only the list
            // entry.
            Assert.False(File.Exists(Path.Combine(GameHost.StorageFolder, "Classic Works Library", "TestSaveGameDescription2.xml")));

            host.Press(Buttons.B);
            host.WaitForTop<MyLibrary.Screen.MainMenuScreenL>();
        }

        /// <summary>
        /// With seven saves the list scrolls; deleting the last one while it is the bottom row
        /// leaves six, drawn from the same top row. Deleting the only save leaves an empty list.
        /// </summary>
        [Theory]
        [InlineData(7)]
        [InlineData(1)]
        public void LoadScreenDeletesTheLastSaveWhileScrolledToIt(int saves)
        {
            host.ToMainMenu();
            // CreateDirectory returns the folder even if it already exists. The Scroll prefix
            // matches the screen's file-name argument, and the count check below expects only
            // these saves to be listed.
            string folder = Directory.CreateDirectory(Path.Combine(GameHost.StorageFolder, "Classic Works Library")).FullName;
            var serializer = new XmlSerializer(typeof(SaveGameDescription));
            // Day n is timestamped n January 2020. Newest first, the list runs from Day saves down
            // to Day 1, which is the bottom row.
            for (int day = 1; day <= saves; day++)
            {
                File.WriteAllText(Path.Combine(folder, "ScrollSaveGame" + day + ".xml"), "data");
                using (Stream stream = File.Create(Path.Combine(folder, "ScrollSaveGameDescription" + day + ".xml")))
                {
                    serializer.Serialize(stream, new SaveGameDescription { ChapterName = "Day " + day, FileName = "ScrollSaveGame" + day + ".xml", Timestamp = new DateTime(2020, 1, day) });
                }
            }
            try
            {
                host.Do(() => host.ScreenManager.AddScreen(new LoadGameScreen("Load?", "Scroll", "Scroll game"), PlayerIndex.One));
                host.WaitForTop<LoadGameScreen>();
                host.WaitFor(() => SaveLoadManager.SaveGameDescriptions.Count == saves, "the saves");
                // DPadUp from the first row is expected to reach the bottom row, Day 1, which Back
                // then offers to delete.
                host.Press(Buttons.DPadUp, Buttons.Back);
                host.WaitForTop<MessageBoxScreen>();
                host.Press(Buttons.A);
                host.WaitFor(() => SaveLoadManager.SaveGameDescriptions.Count == saves - 1, "the delete");
                host.WaitForTop<LoadGameScreen>();
                // A few frames let the list be drawn with one row fewer before its order is
                // checked.
                host.Frames(5);
                // With 7 saves, Range(2, 6) reversed gives Day 7 down to Day 2. With 1 save,
                // Range(2, 0) is empty, so the list must be empty.
                Assert.Equal(Enumerable.Range(2, saves - 1).Reverse().Select(day => "Day " + day), host.Get(() => SaveLoadManager.SaveGameDescriptions.Select(d => d.ChapterName).ToList()));
                host.Press(Buttons.B);
                host.WaitForTop<MyLibrary.Screen.MainMenuScreenL>();
            }
            finally
            {
                // Runs even when the test fails, deleting every remaining Scroll file so later
                // tests using the same folder do not list them.
                foreach (string file in Directory.GetFiles(folder, "Scroll*"))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// The fonts load again after they were unloaded, as when the graphics device is lost.
        /// </summary>
        [Fact]
        public void FontsLoadAgainAfterAnUnload()
        {
            // Both calls run in one game-thread action, so no frame draws between the unload and
            // the reload.
            host.Do(() => { FontManager.UnloadContent(); FontManager.LoadContent(host.Game.Content); });
            Assert.NotNull(host.Get(() => FontManager.GetFont(FontManager.FontName.MenuFont)));
        }

        /// <summary>
        /// A two-second shimmer is brightest halfway through its cycle.
        /// </summary>
        [Fact]
        public void ShimmerCyclesOverTheTimeItIsGiven()
        {
            // A total game time of 1000 ms in a 2000 ms cycle is half a cycle, where the colour is
            // expected to be full white.
            Assert.Equal(Color.White, Functions.Shimmer(new GameTime(TimeSpan.FromMilliseconds(1000), TimeSpan.Zero), 2000));
        }

        [Fact]
        public void LoadScreenListsTitleLocationSavesFromContentNewestFirst()
        {
            host.ToMainMenu();
            // Title-location saves live under the build output's Content folder. The finally block
            // deletes that folder whether or not the test passes.
            string folder = Path.Combine(AppContext.BaseDirectory, "Content", "Saves");
            Directory.CreateDirectory(folder);
            var serializer = new XmlSerializer(typeof(SaveGameDescription));
            foreach (int day in new[] { 1, 2 })
            {
                using (Stream stream = File.Create(Path.Combine(folder, "TitleSaveGameDescription" + day + ".xml")))
                {
                    serializer.Serialize(stream, new SaveGameDescription { ChapterName = "Day " + day, Timestamp = new DateTime(2020, 1, day) });
                }
            }
            // A description that is not XML is expected to be listed after the valid ones as
            // CORRUPTED DATA, instead of stopping the screen.
            File.WriteAllText(Path.Combine(folder, "TitleSaveGameDescription3.xml"), "not xml");
            try
            {
                // The manifest is reloaded so the new files are found. It is loaded again in
                // finally, after the folder is gone.
                host.Do(() => FileManager.LoadManifest(host.Game.Content));
                host.Do(() => host.ScreenManager.AddScreen(new LoadGameScreen("Load?", "Title", "Title game", true), PlayerIndex.One));
                host.WaitForTop<LoadGameScreen>();
                // Day 2, dated 2 January, comes before Day 1.
                Assert.Equal(new[] { "Day 2", "Day 1", "CORRUPTED DATA" }, host.Get(() => SaveLoadManager.SaveGameDescriptions.Select(d => d.ChapterName).ToList()));
                host.Press(Buttons.B);
                host.WaitForTop<MyLibrary.Screen.MainMenuScreenL>();
            }
            finally
            {
                Directory.Delete(folder, true);
                host.Do(() => FileManager.LoadManifest(host.Game.Content));
                // UsingTitleLocation is static and seen by later tests, so it is set back to
                // false.
                SaveLoadManager.UsingTitleLocation = false;
            }
        }

        [Fact]
        public void OnlineMenuCreatesASystemLinkSessionThenFindsNoLobby()
        {
            host.ToMainMenu();
            host.Do(() => host.ScreenManager.AddScreen(new OnlineMenuScreen(), null));
            host.WaitForTop<OnlineMenuScreen>();
            // Each DPadDown followed by A moves one entry down and chooses it, on each menu in
            // turn.
            host.Press(Buttons.DPadDown, Buttons.A);
            host.WaitForTop<CreateOrFindSessionScreen>();
            host.Press(Buttons.DPadDown, Buttons.A);
            host.WaitForTop<RoomSizeMenuScreen>();
            host.Press(Buttons.DPadDown, Buttons.A);

            // Finding no lobby ends on the error screen with the unknown-error text. The stored
            // message is that text followed by two line breaks.
            Assert.Equal(Resources.ErrorUnknown + "\n\n", Message(host.WaitForTop<NetworkErrorScreen>()));
            // The created session is read from the game services to check its settings: 4 gamers,
            // 3 of them private slots, host migration allowed, and player one as the only local
            // gamer.
            NetworkSession session = host.Get(() => host.Game.Services.GetService<NetworkSession>());
            Assert.Equal(NetworkSessionType.SystemLink, session.SessionType);
            Assert.Equal(4, session.MaxGamers);
            Assert.Equal(3, session.PrivateGamerSlots);
            Assert.True(session.AllowHostMigration);
            Assert.Equal(PlayerIndex.One, session.LocalGamers.Single().PlayerIndex);
            // Removing the service before the error is dismissed keeps later tests from finding
            // this session.
            host.Do(() => host.Game.Services.RemoveService(typeof(NetworkSession)));
            host.Press(Buttons.A);
            host.WaitForTop<RoomSizeMenuScreen>();
            host.Press(Buttons.B);
            host.WaitForTop<CreateOrFindSessionScreen>();
            host.Press(Buttons.B);
            host.WaitForTop<OnlineMenuScreen>();
        }

        /// <summary>
        /// Pairs each exception with the text the error screen should show. The join exceptions
        /// have empty messages, so their text must come from the join error.
        /// InvalidOperationException, a kind not named otherwise, expects the unknown-error text.
        /// </summary>
        public static IEnumerable<object[]> Errors()
        {
            yield return new object[] { new GamerPrivilegeException(), Resources.ErrorTrialMode };
            yield return new object[] { new NetworkSessionJoinException("", NetworkSessionJoinError.SessionFull), Resources.ErrorSessionFull };
            yield return new object[] { new NetworkSessionJoinException("", NetworkSessionJoinError.SessionNotFound), Resources.ErrorSessionNotFound };
            yield return new object[] { new NetworkSessionJoinException("", NetworkSessionJoinError.SessionNotJoinable), Resources.ErrorSessionNotJoinable };
            yield return new object[] { new NetworkNotAvailableException(), Resources.ErrorNetworkNotAvailable };
            yield return new object[] { new NetworkException(), Resources.ErrorNetwork };
            yield return new object[] { new InvalidOperationException(), Resources.ErrorUnknown };
        }

        [Theory]
        [MemberData(nameof(Errors))]
        public void NetworkErrorScreenNamesEachErrorKind(Exception exception, string text)
        {
            // The screen is built off the game thread and never added; only its stored message is
            // read.
            Assert.Equal(text + "\n\n", Message(new NetworkErrorScreen(exception)));
        }

        [Fact]
        public void ProfileSignInSignsInTheChoosingControllerOrGivesUp()
        {
            host.ToMainMenu();
            // Incremented by the event on the game thread and read only after the WaitFor calls,
            // which each wait on the game thread through Get.
            int signedIn = 0;
            foreach (PlayerIndex player in new[] { PlayerIndex.Two, PlayerIndex.Four })
            {
                var screen = new ProfileSignInScreen(NetworkSessionType.SystemLink);
                screen.ProfileSignedIn += delegate { signedIn++; };
                host.Do(() => host.ScreenManager.AddScreen(screen, player));
                // Each sign-in screen is expected to close by itself.
                host.WaitFor(() => !host.ScreenManager.GetScreens().Contains(screen), "the sign-in screen to close");
            }
            // Across the screens for Two and Four, exactly one sign-in is expected. Afterwards the
            // signed-in indices are expected to be One, Two and Three.
            Assert.Equal(1, signedIn);
            Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three }, host.Get(() => Gamer.SignedInGamers.Select(g => g.PlayerIndex).ToList()));
            // Signing out Two and Three leaves only the lead profile for later tests.
            host.Do(() => { SignedInGamer.SignOut(PlayerIndex.Two); SignedInGamer.SignOut(PlayerIndex.Three); });
        }

        [Fact]
        public void ControllerSelectJoinsWithAAndGoesOnWithStart()
        {
            host.ToMainMenu();
            var screen = new ControllerSelectScreen();
            host.Do(() => host.ScreenManager.AddScreen(screen, null));
            host.WaitForTop<ControllerSelectScreen>();
            // Start with nobody joined leaves the screen up.
            host.Press(Buttons.Start);
            Assert.Same(screen, host.Top);
            // B after A withdraws the join, so the Start that follows still does nothing.
            host.Press(Buttons.A, Buttons.B, Buttons.Start);
            Assert.Same(screen, host.Top);
            host.Press(Buttons.A, Buttons.Start);
            host.WaitForTop<MyLibrary.Screen.MainMenuScreenL>();
            // Only controller one, the one that joined, stays active. IsActive is static, so every
            // controller is reactivated for later tests.
            Assert.Equal(new[] { true, false, false, false }, InputState.IsActive);
            InputState.IsActive = new[] { true, true, true, true };
        }

        [Fact]
        public void ChangeProfileListsTheSignedInLead()
        {
            host.ToMainMenu();
            var screen = new ChangeProfileMenuScreen();
            host.Do(() => host.ScreenManager.AddScreen(screen, PlayerIndex.One));
            host.WaitForTop<ChangeProfileMenuScreen>();
            // menuEntries is declared on MenuScreen, so the lookup uses that type. The list is
            // copied on the game thread.
            List<MenuEntry> entries = host.Get(() => Field<List<MenuEntry>>(typeof(MenuScreen), screen, "menuEntries").ToList());
            Assert.Equal(host.Get(() => Gamer.SignedInGamers[PlayerIndex.One].Gamertag), entries[0].Text);
            Assert.Equal("Lead", entries[0].SecondaryText);
            // The second row is expected to show controller 2 as not connected.
            Assert.Equal("Controller 2 not connected", entries[1].Text);
            // A on the lead's row brings up a notification, which another A closes.
            host.Press(Buttons.A);
            host.WaitForTop<NotificationBoxScreen>();
            host.Press(Buttons.A);
            host.WaitForTop<ChangeProfileMenuScreen>();
            host.Press(Buttons.B);
            host.WaitForTop<MyLibrary.Screen.MainMenuScreenL>();
        }

        [Fact]
        public void SlideshowHidesForItsHideTimeThenShowsEachSlide()
        {
            host.ToMainMenu();
            // The first argument is the hide time, and two slide textures follow.
            var screen = new SlideshowScreen(1, "Textures/tips", "Textures/controls");
            host.Do(() => host.ScreenManager.AddScreen(screen, PlayerIndex.One));
            host.Frames(5);
            // Five frames in, the screen is still hidden; the next wait ends once hide clears.
            Assert.True(host.Get(() => Field<bool>(typeof(SlideshowScreen), screen, "hide")));
            host.WaitFor(() => !Field<bool>(typeof(SlideshowScreen), screen, "hide"), "the hide time to pass");
            // The first A after the slides show moves to slide 1. The second A, on the last slide,
            // is expected to close the screen.
            host.Press(Buttons.A);
            Assert.Equal(1, host.Get(() => Field<int>(typeof(SlideshowScreen), screen, "currentScreen")));
            host.Press(Buttons.A);
            host.WaitForTop<MyLibrary.Screen.MainMenuScreenL>();
        }

        [Fact]
        public void InputSourceMapsPadAndKeyboardAndFlipKeepsTheLastFrame()
        {
            // pad and keys receive each reading. After Flip, padOld is expected to hold the
            // previous frame's reading.
            Input pad = new Input(), padOld = new Input(), keys = new Input(), keysOld = new Input();
            // PlayerManager is static, so it is cleared before the two players are added.
            PlayerManager.Reset();
            PlayerManager.AddPlayer(new PlayerManager.Player());
            PlayerManager.AddPlayer(new PlayerManager.Player());
            PlayerManager.Assign(0, InputSource.InputSourceType.GamePad, 0, pad, padOld);
            PlayerManager.Assign(1, InputSource.InputSourceType.Keyboard, 0, keys, keysOld);
            InputSource padSource = PlayerManager.player[0].inputSource, keySource = PlayerManager.player[1].inputSource;
            // Maps logical B to K on the keyboard source. The assertion below expects Space to
            // give Start without any configuring.
            keySource.ConfigureKeyboard(InputSource.Button.B, Keys.K);

            Stubs.VirtualGamePad.Press(Buttons.A);
            Stubs.VirtualGamePad.SetRightTrigger(1);
            SdlKeys.Send(Keys.Space, true);
            SdlKeys.Send(Keys.K, true);
            // These frames let the game take in the virtual pad state and the SDL key events
            // before GetInput reads them on the game thread.
            host.Frames(3);
            host.Do(() => { padSource.GetInput(); keySource.GetInput(); });
            // Everything is released before the asserts, so the checks show that the Input objects
            // keep what GetInput read and do not follow live state.
            Stubs.VirtualGamePad.Release(Buttons.A);
            Stubs.VirtualGamePad.SetRightTrigger(0);
            SdlKeys.Send(Keys.Space, false);
            SdlKeys.Send(Keys.K, false);
            host.Frames(3);

            Assert.True(pad.Buttons[(int)InputSource.Button.A]);
            Assert.Equal(1, pad.RightTrigger);
            // Enum.GetValues lists the values in ascending order, so this expects B to precede
            // Start in the enum.
            Assert.Equal(new[] { InputSource.Button.B, InputSource.Button.Start },
                Enum.GetValues<InputSource.Button>().Where(b => keys.Buttons[(int)b]));
            // Flip moves the current reading to the old one. The next GetInput, with everything
            // released, is expected to clear A in pad while padOld keeps A pressed and the full
            // trigger.
            padSource.Flip();
            host.Do(() => padSource.GetInput());
            Assert.False(pad.Buttons[(int)InputSource.Button.A]);
            Assert.True(padOld.Buttons[(int)InputSource.Button.A]);
            Assert.Equal(1, padOld.RightTrigger);
        }

        [Theory]
        [InlineData(true, 4, 12, 48)]
        [InlineData(false, 4, 48, 12)]
        public void AnimatedTextureSplitsFramesAlongItsOrientation(bool horizontal, int frames, int width, int height)
        {
            // The numbers imply a 48 by 48 texture. Horizontal frames split the width: 48 / 4 = 12
            // wide by 48 high. Vertical frames split the height: 48 wide by 48 / 4 = 12 high.
            var texture = new AnimatedTexture(horizontal);
            host.Do(() => texture.Load(host.Game.Content, "Textures/Buttons/AButton", frames));
                        Assert.Equal(width, texture.FrameWidth);
            Assert.Equal(height, texture.FrameHeight);
        }

        [Fact]
        public void AnimatedTextureMultiFileSpreadsFramesOverTheMatchingContentFiles()
        {
            var texture = new AnimatedTextureMultiFile(true);
            // The trailing slash makes the name a folder prefix. Three matching textures are
            // expected to share the 8 frames as 3, 3 and 2.
            host.Do(() => texture.Load(host.Game.Content, "Textures/ControllerIcons/", 8));
            Assert.Equal(new[] { 3, 3, 2 }, Field<List<AnimatedTexture>>(texture.GetType(), texture, "textureList").Select(t => t.FrameCount));
        }

        [Fact]
        public void CubeHasFourVerticesAndTwoTrianglesPerFaceInDeviceBuffers()
        {
            // Size 2 puts the corners at ±1 on each axis.
            CubePrimitive cube = host.Get(() => new CubePrimitive(host.Game.GraphicsDevice, 2));
            var vertices = new VertexPositionNormal[24];
            var indices = new ushort[36];
            // Buffer data is read on the game thread, which owns the graphics device.
            host.Do(() => { cube.vertexBuffer.GetData(vertices); cube.indexBuffer.GetData(indices); });
            // Each of the 6 faces has its own 4 vertices, giving 24, because a corner takes a
            // different normal on each face. Two triangles per face give 6 × 2 × 3 = 36 indices.
            Assert.Equal(24, cube.vertexBuffer.VertexCount);
            Assert.Equal(36, cube.indexBuffer.IndexCount);
            // Each normal is expected to be a unit axis and each coordinate ±1. The dot product is
            // then ±1, and |x| + |y| + |z| is 3.
            Assert.All(vertices, v => Assert.Equal(1, Math.Abs(Vector3.Dot(v.Position, v.Normal))));
            Assert.All(vertices, v => Assert.Equal(3, Math.Abs(v.Position.X) + Math.Abs(v.Position.Y) + Math.Abs(v.Position.Z)));
            // The second face's triangles are 4,5,6 and 4,6,7, sharing the diagonal from vertex 4
            // to vertex 6, and that face points along -Z.
            Assert.Equal(new ushort[] { 4, 5, 6, 4, 6, 7 }, indices.Skip(6).Take(6));
            Assert.Equal(new Vector3(0, 0, -1), vertices[4].Normal);
        }
    }
}
