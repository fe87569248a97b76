/*
 * Wraps the engine as a game component. Constructing it adds a ScreenManager and a
 * GamerServicesComponent to the game and subscribes to profile sign-in and sign-out events. The
 * handlers only set flags; Update then turns those flags into timestamps passed to Functions. When
 * the lead controller loses its profile, Update waits more than a second and checks again before
 * showing a notice that returns the player, through a loading screen, to the background and boot
 * screens. Each frame Update also ticks Text, Timer and FileManager. SpriteBatchWrapper makes the
 * parameterless Begin apply a shared effect.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;

using System.IO.IsolatedStorage;
using System.Xml.Serialization;


using Microsoft.Xna.Framework.Storage;

using ObneLin.GameStateManagement;

using CalypsoHelper;

namespace ObneLin
{
    public class SpriteBatchWrapper : SpriteBatch
    {
        /// <summary>
        /// Effect applied by Begin() and Begin(false); while it is null, those calls draw without
        /// an effect.
        /// </summary>
        public static Effect GlobalEffect = null;

        public SpriteBatchWrapper(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        {
        }
        
        /// <summary>
        /// This hides rather than overrides SpriteBatch.Begin(), so a call made through a
        /// SpriteBatch-typed reference reaches the base method and skips GlobalEffect.
        /// </summary>
        public void Begin()
        {
            Begin(GlobalEffect);
        }

        public void Begin(bool ignoreGlobalEffect)
        {
            if (ignoreGlobalEffect)
            {
                // The cast selects the Begin(Effect) overload, giving a plain batch with no
                // effect.
                Begin((Effect)null);
            }
            else
            {
                Begin();
            }
        }

        public void Begin(Effect effect)
        {
            // Passing null for the blend, sampler, depth and rasterizer states makes SpriteBatch
            // fall back to its default states, with deferred sorting.
            base.Begin(SpriteSortMode.Deferred, null, null, null, null, effect);
        }
    }
    /// <summary>
    /// Class used as an interface for developers to interact with the Obnelin.
    /// </summary>
    public class Calypso : DrawableGameComponent
    {
        public ScreenManager screenManager;

        #region Public methods
        
        public Calypso(Game game) : base(game)
        {
            screenManager = new ScreenManager(Game);
            // Registering the manager in Game.Components lets the game update and draw it
            // alongside this component.
            Game.Components.Add(screenManager);

            GamerServicesComponent gamerServices = new GamerServicesComponent(Game);
            Game.Components.Add(gamerServices);

            // The handlers only set flags; Update does the actual work on the game loop.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(OnSignOut);
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(OnSignIn);
        }
        #endregion

        /// <summary>
        /// These two flags are set by the event handlers and cleared by Update once their time has
        /// been recorded.
        /// </summary>
        bool signInDetected = false;
        bool signOutDetected = false;

        bool checkSignOut = false;
        /// <summary>
        /// TimeSpan.Zero means the one-second sign-out check has not started yet.
        /// </summary>
        TimeSpan signOutTime = TimeSpan.Zero;

        private void SignOutNotification()
        {
            String messageBoxString = "You have signed out of your active profile.  \nYou will now be returned to the title screen.";

            NotificationBoxScreen messageBox = new NotificationBoxScreen(messageBoxString);
            messageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(SignOutMessageBoxAccepted);

            screenManager.AddScreen(messageBox, null);
        }

        private void SignOutMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Shared by both notifications, so accepting either one rebuilds the screens as the
            // background screen plus a boot screen showing the configured logo.
            LoadingScreen.Load(screenManager, false, null, (GameScreen)Functions.CreateInstance(ScreenManager.BackgroundScreenType), new BootScreen(GameConstants.Instance().gameLogoFileName));
        }

        void OnSignOut(object sender, SignedOutEventArgs e)
        {
            SignedInGamer gamer = e.Gamer;

            //Should only be called in one instance, sequentially in the same frame as the signed out event
            if (gamer.PlayerIndex == GameConstants.leadController && !Functions.CheckIfSignedIn(GameConstants.leadController))
            {
                checkSignOut = true;
            }

            signOutDetected = true;
        }

        private void SignInNotification(String gamertag)
        {
            String messageBoxString = "A profile sign-in change has been detected on \nthe lead controller.  \nYou will now be returned to the title screen.";

            NotificationBoxScreen messageBox = new NotificationBoxScreen(messageBoxString);
            // Reuses the sign-out handler, so accepting this notice also returns the player to the
            // boot screen.
            messageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(SignOutMessageBoxAccepted);

            screenManager.AddScreen(messageBox, null);
        }

        void OnSignIn(object sender, SignedInEventArgs e)
        {
            signInDetected = true;
        }

        #region Getters/Setters
        /// <summary>
        /// Sets the type of your game's GameplayScreen already declared in your game project.
        /// </summary>
        public Type GameplayScreenType
        {
            set
            {
                // Write-only, and it sets a static on ScreenManager, so the value applies to every
                // ScreenManager rather than just this component's.
                ScreenManager.GameplayScreenType = value;
            }
        }
        #endregion
        #region Initialization methods

        /// <summary>
        /// Initializes the calypso game engine.
        /// </summary>
        /// <remarks>
        /// This method should only be called once per project.
        /// </remarks>
        public override void Initialize()
        {
            Text.Initialize(Game.Content);

            base.Initialize();
            
            FileManager.LoadManifest(Game.Content);
        }
        #endregion


        #region Update and Draw

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (signInDetected)
            {
                // Records the game time of the frame that handled the event, not the moment the
                // event was raised.
                Functions.AddSignInTime(gameTime.TotalGameTime);
                signInDetected = false;
            }
            if (signOutDetected)
            {
                Functions.AddSignOutTime(gameTime.TotalGameTime);
                signOutDetected = false;
            }

            if (checkSignOut)
            {
                // The first frame after arming records the start time; the check fires on the
                // first frame more than one second later. For example, if the start is 10.0 s, the
                // recheck happens on the first frame past 11.0 s.
                if (signOutTime == TimeSpan.Zero)
                {
                    signOutTime = gameTime.TotalGameTime;
                }
                else
                {
                    if (gameTime.TotalGameTime.TotalSeconds - signOutTime.TotalSeconds > 1)
                    {
                        checkSignOut = false;
                        signOutTime = TimeSpan.Zero;

                        // If the profile signed back in during that second, no notice is shown.
                        if (!Functions.CheckIfSignedIn(GameConstants.leadController))
                        {
                            SignOutNotification();
                        }
                    }
                }
            }

            Text.Update(gameTime);
            // Fully qualified so it is not confused with System.Threading.Timer, which the using
            // directives also bring in.
            CalypsoHelper.Timer.Update(gameTime);
            FileManager.Update();

            base.Update(gameTime);
        }


        /// <summary>
        /// Allows the Obnelin to be drawn in the Game class.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }


        public void SetFirstScreen(GameScreen firstScreen)
        {
            // Hands the opening screen to the ScreenManager created in the constructor.
            screenManager.AddFirstScreen(firstScreen);
        }
        #endregion
    }
}
