/*
 * Builds a game whose only screen is chosen by the first command-line argument, falling back to
 * the save screen when none is given. The constructor sets up graphics and menu content, adds the
 * Calypso component and hands it the chosen screen. Main runs the game and disposes it when Run
 * returns.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoHelper;
using NetworkStateManagement;
using ObneLin;
using ObneLin.GameStateManagement;
using SaveLoad;

namespace ObneLinExample
{
    /// <summary>
    /// Hosts one of the engine's screens, named on the command line:
    /// save, load, online, controllers, profiles or slideshow.
    /// </summary>
    public class ExampleGame : Game
    {
        public ExampleGame(string screen)
        {
            GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            DrawManager.InitGraphics(graphics, true);
            // The program's content has no Fonts/menufont, and menus need a light background.
            GameConstants.Instance().MenuFont = "Fonts/HeaderFont";
            BackgroundScreen.BackgroundImage = "Textures/titleScreen";
            Calypso calypso = new Calypso(this);
            Components.Add(calypso);
            // The screen is created here, during construction, so the sign-in done for "profiles"
            // happens before the game runs.
            calypso.SetFirstScreen(CreateScreen(screen));
        }

        /// <summary>
        /// An unknown name throws ArgumentException out of the constructor, before the game starts.
        /// </summary>
        static GameScreen CreateScreen(string name)
        {
            switch (name)
            {
                case "save":
                    SaveGameScreen.ScreenText text = new SaveGameScreen.ScreenText();
                    text.title = "Save Game";
                    text.instructionToUser = "Enter a name";
                    text.defaultText = "Save";
                    return new SaveGameScreen("Example data", 1000, "Day 1", text, "Example", "Example save");
                case "load":
                    return new LoadGameScreen("Load this game?", "Example", "Example save");
                case "online":
                    return new OnlineMenuScreen();
                case "controllers":
                    return new ControllerSelectScreen();
                case "profiles":
                    // As a title screen would: the first controller signs in and leads.
                    Guide.ShowSignIn(1, false);
                    // Set directly rather than from the sign-in result, so the profile screen
                    // opens as signed in even when the dialog signs nobody in.
                    GameConstants.IsSignedIn = true;
                    return new ChangeProfileMenuScreen();
                case "slideshow":
                    return new SlideshowScreen(1, "Textures/tips", "Textures/controls");
            }
            throw new ArgumentException("Unknown screen: " + name);
        }

        static void Main(string[] args)
        {
            // Only the first argument is read; any others are ignored.
            using (ExampleGame game = new ExampleGame(args.Length > 0 ? args[0] : "save"))
            {
                game.Run();
            }
        }
    }
}
