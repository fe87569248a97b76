/*
 * Runs the startup sequence: a company logo that fades out by itself or can be skipped, then the
 * game logo with a shimmering Press Start prompt. Pressing a button makes that controller the lead
 * controller. If its profile is not signed in, the sign-in guide opens. The flags waitingToSignIn,
 * awaitingSignInResult and confirmationUp are polled in Update because the guide runs
 * asynchronously and only one can be visible at a time. Once signed in, or once the user accepts
 * going on without a profile or storage device, settings are loaded, created or reset. Control
 * then passes to the main menu or to a caller-supplied callback.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

using Microsoft.Xna.Framework.Input;

using CalypsoHelper;

using NetworkStateManagement;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// The BootScreen is a basic screen to show the user as the game runs though the startup.
    /// It waits for the user to press the action button then it proceeds to the main menu
    /// </summary>
    public class BootScreen : GameScreen
    {
        /// <summary>
        /// Callback type for the action run in place of loading the main menu when boot finishes.
        /// </summary>
        public delegate void Method();
        /// <summary>
        /// Run by ProceedToMainMenu instead of LoadingScreen.Load when not null; the two shorter
        /// constructors leave it null.
        /// </summary>
        Method onFinish = null;
        TimeSpan startTime;
        Texture2D companyLogoTexture;
        Texture2D gameLogoTexture;
        string gameLogoFileName;
        /// <summary>
        /// Alpha of the company logo: stays 1 until five seconds, then falls linearly to 0 at six
        /// seconds.
        /// </summary>
        float screenTransparency = 1.0f;

        /// <summary>
        /// Shared vertical offset of the Press Start text below screen center; zero means not yet
        /// set, so the first constructor to run fills it from Functions.PercentOfHeight(.1), and
        /// any nonzero value, including one assigned from outside, is kept.
        /// </summary>
        public static float PressStartYOffset = 0f;

        /// <summary>
        /// Takes the game logo path from GameConstants and has no finish callback.
        /// </summary>
        public BootScreen() : this(GameConstants.Instance().gameLogoFileName)
        {
        }
        public BootScreen(string gameLogoFileName) : this(gameLogoFileName, null)
        {
        }

        public BootScreen(string gameLogoFileName, Method onFinish)
        {
            this.gameLogoFileName = gameLogoFileName;
            this.onFinish = onFinish;

            if (PressStartYOffset == 0f)
            {
                PressStartYOffset = Functions.PercentOfHeight(.1);
            }

            // Half-second transitions in and out, which Draw uses to fade the back buffer.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {

            // The company logo asset path is fixed; only the game logo path is configurable.
            companyLogoTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/companyLogo");
            gameLogoTexture = ScreenManager.Game.Content.Load<Texture2D>(gameLogoFileName);

            base.LoadContent();
        }

        /// <summary>
        /// Sign-in state polled by Update: waitingToSignIn means a sign-in must be opened once the
        /// guide closes, awaitingSignInResult means sign-in is open and its outcome is checked once
        /// it closes, and confirmationUp keeps the no-profile question from being added again while
        /// it is shown.
        /// </summary>
        bool waitingToSignIn = false;
        bool awaitingSignInResult = false;
        bool confirmationUp = false;
        /// <summary>
        /// If the user decides not to use profiles, but then want to save something
        /// this has to be called.
        /// </summary>
        void ConfirmNoSignIn()
        {   
            MessageBoxScreen confirmSaveMessageBox =
                    new MessageBoxScreen("No progress can be saved without a profile signed in.  \nAre you sure you want to continue without saving?");

            confirmSaveMessageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(ConfirmNoSaveMessageBoxAccepted);
            confirmSaveMessageBox.Cancelled += new EventHandler<PlayerIndexEventArgs>(ConfirmNoSaveMessageBoxCancelled);

            ScreenManager.AddScreen(confirmSaveMessageBox, ControllingPlayer);
            // awaitingSignInResult stays true while this box is open, so without this flag Update
            // would add another box every frame.
            confirmationUp = true;
        }
        /// <summary>
        /// Used if the user clicks Yes when asking about not signing in.
        /// </summary>
        void ConfirmNoSaveMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // no user signed in

            GameConstants.IsSignedIn = false;
            // proceed
            ProceedToMainMenu();
        }

        /// <summary>
        /// Used if the user clicks No when asking about not signing in
        /// </summary>
        void ConfirmNoSaveMessageBoxCancelled(object sender, PlayerIndexEventArgs e)
        {
            // No is taken as a wish to sign in after all: the sign-in opens now if the guide is
            // free, otherwise Update opens it when the guide closes.
            if (!Guide.IsVisible)
            {
                // One sign-in pane, with offline profiles allowed.
                Guide.ShowSignIn(1, false);
                awaitingSignInResult = true;
                confirmationUp = false;
            }
            else
            {
                waitingToSignIn = true;
                awaitingSignInResult = false;
                confirmationUp = false;
            }
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            TimeSpan elapsedTime = gameTime.TotalGameTime - startTime;

            // Company logo phase: at 5.25 seconds the alpha is 1 - 0.25 = 0.75, and at six seconds
            // the screen advances by itself.
            if (screenCount == 0)
            {
                if (elapsedTime.TotalSeconds >= 6f)
                {
                    // With screenCount at 0, AdvanceScreen only moves to the second screen, so
                    // this player index is not used.
                    AdvanceScreen(PlayerIndex.One);
                }
                else if (elapsedTime.TotalSeconds >= 5f)
                {
                    screenTransparency = 1f - ((float)elapsedTime.TotalSeconds - 5);
                }
            }
            // Deferred sign-in from AdvanceScreen or the cancelled confirmation, opened on the
            // first frame the guide is no longer visible.
            if (waitingToSignIn)
            {
                if (!Guide.IsVisible)
                {
                    Guide.ShowSignIn(1, false);
                    waitingToSignIn = false;
                    awaitingSignInResult = true;
                }
            }
            // When the sign-in guide closes, both the stored flag and a live check of the lead
            // controller must report signed in before storage selection starts; otherwise the user
            // is asked to confirm playing without a profile.
            if (awaitingSignInResult)
            {
                if (!Guide.IsVisible)
                {
                    // if we come here, the user is signed in, proceed with that and check for storage device
                    if (GameConstants.IsSignedIn && CalypsoHelper.Functions.CheckIfSignedIn(CalypsoHelper.GameConstants.leadController))
                    {
                        SetStorageDevice();
                        awaitingSignInResult = false;
                    }
                    else if (confirmationUp == false)
                    {
                        // awaitingSignInResult is left true here, so the check runs again after
                        // any later sign-in closes.
                        ConfirmNoSignIn();
                    }
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        void ConfirmOverwriteAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Accepting the corrupted-file prompt writes a new settings file with
            // Settings.Instance.Save.
            Settings.Instance.Save();
        }

        void TurnOffAutoSave(object sender, PlayerIndexEventArgs e)
        {
            // Declining leaves the file in place and turns autosave off.
            Settings.Instance.autosave = false;
        }
        void CorruptedFileNotification()
        {
            string message = "Your settings file appears to be corrupted.  \nWould you like to overwrite it with a new settings file?";

            MessageBoxScreen confirmDeactivateMessageBox =
                    new MessageBoxScreen(message);

            confirmDeactivateMessageBox.Accepted += ConfirmOverwriteAccepted;
            confirmDeactivateMessageBox.Cancelled += TurnOffAutoSave;

            ScreenManager.AddScreen(confirmDeactivateMessageBox, ControllingPlayer);
        }
        /// <summary>
        /// Event-handler form so a message box's Accepted event can lead to the main menu.
        /// </summary>
        void ProceedToMainMenu(object sender, PlayerIndexEventArgs e)
        {
            ProceedToMainMenu();
        }
        void ProceedToMainMenu()
        {
            // A non-trial license seen at boot marks the game as purchased.
            if (!Guide.IsTrialMode)
            {
                GameConstants.Instance().PurchaseDetected = true;
            }

            // The boot screen exits before settings are read and the next screen is loaded.
            ExitScreen();

            // Stays true when there is no file to load or no storage device; only a failed
            // Settings.Load sets it false.
            bool success = true;
            // load settings, or if the file doesn't exist, save a new one
            if (FileManager.StorageDeviceSelected)
            {
                if (FileManager.FileExists(Settings.FileName))
                {
                    success = Settings.Instance.Load();
                }
                else
                {
                    Settings.Instance.Save();
                }

            }
            else
            {
                // Without a storage device nothing is read or written, so defaults are used and
                // autosave is disabled.
                Settings.Instance.RestoreDefaults();
                Settings.Instance.autosave = false;
            }

            if (onFinish == null)
            {
                // Default path: a loading screen that brings up the screen manager's background
                // and main menu screen types.
                LoadingScreen.Load(ScreenManager, ControllingPlayer, ScreenManager.BackgroundScreenType, ScreenManager.MainMenuType);

            }
            else
            {
                onFinish();
            }
            // The corrupted-file question is added after the next screens have been requested.
            if (success == false)
            {
                CorruptedFileNotification();
            }

            // this boot screen isn't resetting the ScreenManager, so let's keep filescreen from loading
            GameConstants.Instance().Booted = true;
        }

        void OnStorageDeviceResult(StorageDevice storageDevice)
        {
            // no storage device selected
            if (storageDevice == null)
            {

                // A null device means none was chosen: accepting continues without saving,
                // cancelling restarts device selection.
                MessageBoxScreen confirmSaveMessageBox =
                    new MessageBoxScreen(GameConstants.Instance().ContinueWithoutSavingText);

                confirmSaveMessageBox.Accepted += ProceedToMainMenu;
                confirmSaveMessageBox.Cancelled += SetStorageDevice;

                ScreenManager.AddScreen(confirmSaveMessageBox, ControllingPlayer);
                return;
            }

            // make sure there's enough space
            if (storageDevice.FreeSpace < GameConstants.Instance().MinStorageBytes)
            {
                // A device with less free space than MinStorageBytes gets a warning with the same
                // continue or choose-again choice.
                MessageBoxScreen confirmEnoughSpaceMessageBox =
                    new MessageBoxScreen("This storage device may not have enough space to\nsave your game.  Are you sure you want to continue?");

                confirmEnoughSpaceMessageBox.Accepted += ProceedToMainMenu;
                confirmEnoughSpaceMessageBox.Cancelled += SetStorageDevice;

                ScreenManager.AddScreen(confirmEnoughSpaceMessageBox, ControllingPlayer);
                return;
            }
            // A device with enough space goes straight on.
            ProceedToMainMenu();
        }

        void SetStorageDevice(object sender, PlayerIndexEventArgs e)
        {
            SetStorageDevice();
        }
        void SetStorageDevice()
        {
            // Starts device selection with OnStorageDeviceResult as the callback that receives the
            // chosen device.
            FileManager.SetStorageDevice(OnStorageDeviceResult, false, true);
        }
        /// <summary>
        /// 0 shows the company logo and 1 the game logo with Press Start; it never goes past 1.
        /// </summary>
        int screenCount = 0; // which screen are we on?

        /// <summary>
        /// The first call only moves from the company logo to the Press Start screen; later calls
        /// start sign-in or storage selection for the controller that pressed.
        /// </summary>
        void AdvanceScreen(PlayerIndex playerIndex)
        {
            // goto the second screen
            if (screenCount == 0)
            {
                screenCount++;
                return;
            }

            // update who the lead controller is
            GameConstants.leadController = playerIndex;

            // The pressing controller has just become the lead controller, which Update checks
            // again when sign-in closes.
            bool signedIn = Functions.CheckIfSignedIn(playerIndex);
            // if the user IS signed in, go to set the storage device.  If not, bring up the signin normally.
            if (!signedIn)
            {
                // Only one guide can be open, so if one is visible the sign-in is left to Update.
                if (!Guide.IsVisible)
                {
                    Guide.ShowSignIn(1, false);
                    awaitingSignInResult = true;
                }
                else
                {
                    waitingToSignIn = true;
                }
            }
            else
            {
                SetStorageDevice();

            }
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (screenCount == 0)
            {
                // On the logo screen only a menu select or Back skips ahead; the ||
                // short-circuits, so playerIndex comes from whichever test succeeded first.
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex) || input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
                {
                    AdvanceScreen(playerIndex);
                }
            }
            else
            {
                // On the Press Start screen any button advances.
                if (input.IsAnyButtonPressed(ControllingPlayer, out playerIndex) || input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    AdvanceScreen(playerIndex);
                }

            }
            base.HandleInput(input);
        }

        void DrawScreenTwo(GameTime gameTime)
        {
            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // The game logo is centered 5% of the actual height above screen center.
            Vector2 NewCenter = new Vector2(Functions.CenterX, Functions.CenterY - Functions.PercentOfActualHeight(.05));
            // show game logo
            DrawFunctions.DrawCentered(spriteBatch, gameLogoTexture, NewCenter);

            Color fontColor = Functions.Shimmer(gameTime);
            // Drawn first in black at a slightly larger scale, then in the shimmering color at 1.5
            // on top, which gives the prompt a dark outline.
            DrawFunctions.DrawStringCentered(spriteBatch, font, "Press Start", new Vector2(Functions.CenterX, Functions.CenterY+PressStartYOffset), Color.Black, 1.55f);

            DrawFunctions.DrawStringCentered(spriteBatch, font, "Press Start", new Vector2(Functions.CenterX, Functions.CenterY+PressStartYOffset), fontColor, 1.5f);
        }

        public override void Draw(GameTime gameTime)
        {

            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            if (screenCount == 0)
            {

                // Half the texture width and height are subtracted from screen center so the
                // logo's middle lands on it.
                Vector2 NewCenter = new Vector2(Functions.CenterX - (companyLogoTexture.Width / 2), Functions.CenterY - (companyLogoTexture.Height / 2));
                // The alpha from screenTransparency fades the logo during its last second.
                DrawFunctions.Draw(spriteBatch, companyLogoTexture, NewCenter, Functions.Color(Color.White, screenTransparency));
            }
            else
            {
                DrawScreenTwo(gameTime);
            }

            spriteBatch.End();

            base.Draw(gameTime);
            // While the screen is transitioning, the back buffer is faded by 255 - TransitionAlpha
            // over the half-second transition.
            if (TransitionPosition > 0)
            {
                this.ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }
    }
}
