using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public abstract class GameplayScreen : GameScreen
    {
        #region Fields

        protected ContentManager content;

        SpriteFont gameFont;
        protected GraphicsDevice graphicsDevice;

        protected Timer timer;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        protected virtual void ChildLoadContent(ScreenManager screenManager)
        {
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public sealed override void LoadContent()
        {
            ScreenManager.GameplayScreen = this;
            if (content == null)
            {
                content = new ContentManager(this.ScreenManager.Game.Services, "Content");
            }
            gameFont = FontManager.GetFont(FontManager.FontName.GameFont);

            graphicsDevice = this.ScreenManager.GraphicsDevice;
            timer = new Timer();
            ChildLoadContent(this.ScreenManager);

            //we only want to not pause at certain points!  Such as loading!
            ScreenManager.Game.ResetElapsedTime();
            timer.Reset();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion


        #region Update and Draw

        protected virtual void ChildUpdate(GameTime gameTime)
        {
        }
        protected virtual void ChildForceUpdate(GameTime gameTime)
        {
        }
        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public sealed override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.UpdateHalf(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                if (timer.Paused)
                {
                    timer.UnPause();
                }
                ChildUpdate(gameTime);
            }

            if (!IsExiting)
            {
                ChildForceUpdate(gameTime);
            }
            //otherwise, we're exiting
        }

        protected virtual void ChildOnPause()
        {
            //pause menu stuff
            timer.Pause();
            this.ScreenManager.AddScreen((GameScreen)Activator.CreateInstance(ScreenManager.PauseMenuType), null);
        }
        protected virtual void ChildHandleInput(InputState input)
        {
        }
        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public sealed override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // get Xbox 360 gamepad states
            GamePadState[] gamePadStates = input.CurrentGamePadStates;
            bool controllerWasUnplugged = false;
            for (int i = 0; i < InputState.MaxInputs; i++)
            {
                if (InputState.IsActive[i])
                {
                    controllerWasUnplugged = !gamePadStates[i].IsConnected && input.
                        GamePadWasConnected[i];

                    if (controllerWasUnplugged)
                    {
                        input.GamePadWasConnected[i] = false;
                        break;
                    }
                }
            }

            // if someone wants to pause our game OR controller was unplugged, we shall
            if (input.IsPauseGame(null) || controllerWasUnplugged)
            {
                ChildOnPause();
            }
            else
            {
                ChildHandleInput(input);
            }

            base.HandleInput(input);
        }
        protected virtual void ChildDraw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws the game through ChildDraw, then fades the back buffer
        /// while the screen is dimmed or transitioning
        /// </summary>
        public sealed override void Draw(GameTime gameTime)
        {
            ChildDraw(gameTime);            

            if (DimmerPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - DimmerAlpha);
            }
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        #endregion
    }
}
