using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ObneLinGraphics;
using ObneLin;
using CalypsoHelper;
using ObneLin.GameStateManagement;
using MyLibrary.Screen;

namespace MyLibrary
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            SettingsL.Instance.GetType(); //wakes up settings            
            DrawManager.InitGraphics(graphics, true);
            Calypso calypso = new Calypso(this);
            this.Components.Add(calypso);

            // The engine creates these screen types itself, so they must be registered before it
            // shows the first screen.
            ScreenManager.MainMenuType = typeof(MainMenuScreenL);
            ScreenManager.GameplayScreenType = typeof(GameplayScreenL);
            ScreenManager.DebugMenuType = typeof(DebugMenuScreenL);
            ScreenManager.BackgroundScreenType = typeof(BackgroundScreenL);
            GameConstants.Instance().MenuFont = "Fonts/HeaderFont";  
            GameConstants.Instance().DebugTextYPosition = 0;
            MenuScreen.DefaultScale = 1.5f;
            BackgroundScreen.BackgroundImage = "Textures/titleScreen";
            GameConstants.Instance().gameLogoFileName = "Textures/logo";
            BootScreen.PressStartYOffset = Functions.PercentOfHeight(0.2);

            calypso.SetFirstScreen(new BootScreen());
            GameConstants.Instance().SellScreen = "Textures/sellScreen";
            GameConstants.Instance().GameTitleName = "the Classic Works Library";
            GameConstants.Instance().SaveGameContainerName = "Classic Works Library";
            GameConstants.Instance().ContinueWithoutSavingText = "No storage device selected.  \nNo bookmarks or settings will be saved.  Are you sure?";
            GameConstants.Instance().TrailerFile = "ClassicWorksLibrary";
            MenuEntry.fadeInactiveEntries = true;
            MenuScreen.DefaultNumVisible = 13;
            Settings.saveString = "Settings saved.";
            BookDataManager.Initialize();
            // Runs during construction, before the game loop starts.
            BookDataManager.PreLoadWarAndPeace();
            PageCountData.Load();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            ScreenManager.Font = FontManager.GetFont(FontManager.FontName.headerLight);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            base.Draw(gameTime);
        }
    }
}
