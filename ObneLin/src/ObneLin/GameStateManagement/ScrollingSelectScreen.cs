/*
 * Lets a player step left or right through the items of menuItemList and pick one, sliding the
 * selected item into place over a short animated transition. HandleInput changes selectedCharacter
 * and sets a direction only while the screen is idle. Update times the transition from the first
 * frame after the move and returns to idle once 250 ms have passed. Draw turns the elapsed
 * fraction into a horizontal offset for the subclass's drawing hooks. Subclasses supply the items,
 * the drawing and the selection action, and drawing can be held back for some seconds after
 * LoadContent.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// A screen that scrolls through a list of items and lets
    /// the player select one of them.
    /// </summary>
    public abstract class ScrollingSelectScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Index into menuItemList; it starts at 1, and moves only shift it within 0 to
        /// menuItemList.Count - 1.
        /// </summary>
        protected int selectedCharacter = 1;
        protected enum TransitionState { Idle, Left, Right }

        /// <summary>
        /// Full distance the selected item slides in a transition; Draw scales it by the share of
        /// transitionDuration still remaining.
        /// </summary>
        protected int drummerSpacing = Functions.PercentOfWidth(.45);
        TimeSpan transitionDuration = new TimeSpan(0, 0, 0, 0, 250);
        /// <summary>
        /// TimeSpan.Zero means the running transition has not been timed yet; Update stamps it on
        /// the next frame and sets it back to zero when the transition ends.
        /// </summary>
        TimeSpan transitionStartTime = TimeSpan.Zero;
        protected TransitionState transitionState = TransitionState.Idle;
        protected string instruction = "Choose your drummer";
        /// <summary>
        /// When true, the pause/Start input also triggers OnSelect.
        /// </summary>
        protected bool startIsSelect = true;
        protected List<Object> menuItemList = new List<Object>();

        /// <summary>
        /// When hide is set, Draw shows nothing until hideLength seconds have passed, counted from
        /// hideStart, when the screen loads.
        /// </summary>
        bool hide;
        double hideLength;
        TimeSpan hideStart;

        #endregion

        #region Virtual Methods
        protected abstract void OnSelect();
        protected abstract void DrawSelectedCharacter(SpriteBatchWrapper spriteBatch, int transitionOffset);
        protected abstract void DrawNonSelectedCharacters(SpriteBatchWrapper spriteBatch, Color darkened);
        #endregion


        /// <summary>
        /// Constructor for the ScrollingSelectScreen
        /// </summary>
        public ScrollingSelectScreen(string instruction) : this(instruction, 0.0)
        {       
        }

        /// <summary>
        /// A nonzero hideTime turns hiding on; the one-argument constructor passes 0.0, so those
        /// screens draw at once.
        /// </summary>
        public ScrollingSelectScreen(string instruction, double hideTime)
        {
            this.instruction = instruction;
            hideLength = hideTime;
            if (hideTime != 0.0)
            {
                hide = true;
            }
        }

        public override void LoadContent()
        {
            // The hiding delay counts from the moment content loads, so ScreenManager must already
            // be set when LoadContent runs.
            hideStart = ScreenManager.GameTime.TotalGameTime;
            base.LoadContent();
        }

        #region Handle Input
        /// <summary>
        /// Handles input for the selection screen.
        /// Moves the selection left or right and selects the current item.
        /// </summary>
        /// <param name="input">General input information</param>
        public override void HandleInput(InputState input)
        {
            // Input, including select, is ignored while a slide runs, so each move finishes before
            // the next can start.
            if (transitionState == TransitionState.Idle)
            {
                PlayerIndex p;
                if (input.IsMenuUp(ControllingPlayer) || input.IsNewButtonPressLeft(ControllingPlayer, out p))
                {
                    if (selectedCharacter > 0)
                    {
                        selectedCharacter--;
                        transitionState = TransitionState.Left;
                    }
                }
                else if (input.IsMenuDown(ControllingPlayer) || input.IsNewButtonPressRight(ControllingPlayer, out p))
                {
                    if (selectedCharacter < menuItemList.Count - 1)
                    {
                        selectedCharacter++;
                        transitionState = TransitionState.Right;
                    }
                }

                // This is checked after the move, so a select in the same frame as a move fires
                // OnSelect with the new selectedCharacter.
                if (input.IsMenuSelect(ControllingPlayer, out p) || (startIsSelect && input.IsPauseGame(ControllingPlayer)))
                {
                    OnSelect();
                }

            }
        }
        #endregion

        /// <summary>
        /// Fraction of transitionDuration elapsed: 125 ms after the start gives 0.5. Before Update
        /// has stamped a start time it gives 0. The value is not clamped, so it can pass 1.0 before
        /// the next Update ends the transition.
        /// </summary>
        double PercentOfTransition(GameTime gameTime)
        {
            if (transitionStartTime != TimeSpan.Zero)
                return (gameTime.TotalGameTime - transitionStartTime).TotalSeconds / transitionDuration.TotalSeconds;
            return 0;
        }

        #region Update and Draw
        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (transitionState != TransitionState.Idle)
            {
                // The first Update after a move only records the start time; completion is checked
                // on later frames.
                if (transitionStartTime == TimeSpan.Zero)
                    transitionStartTime = gameTime.TotalGameTime;
                else if (PercentOfTransition(gameTime) >= 1.0)
                {
                    // Clearing both values lets HandleInput accept input again and gives the next
                    // move a fresh timing.
                    transitionState = TransitionState.Idle;
                    transitionStartTime = TimeSpan.Zero;
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Draws the selection screen.
        /// </summary>
        public sealed override void Draw(GameTime gameTime)
        {
            if (hide)
            {
                double currentTime = gameTime.TotalGameTime.TotalSeconds;
                double drawTime = currentTime - hideStart.TotalSeconds;
                if (drawTime >= hideLength)
                {
                    hide = false;
                }
                // The frame on which the delay runs out still draws nothing; content appears from
                // the next Draw.
                return;
            }

            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            
            Vector2 nodePosition = new Vector2((Functions.CenterX - Functions.PercentOfWidth(.28)), Functions.PercentOfHeight(.12));
            DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, instruction, nodePosition, Color.White);
            

            Color darkened = new Color(96, 96, 96, 255);

            int transitionOffset = 0;
            if (transitionState != TransitionState.Idle)
            {
                // The offset shrinks from the full spacing to zero. With drummerSpacing 500 and
                // 40% elapsed, (1 - 0.4) * 500 = 300. Moving right negates it, so the item comes
                // in from the other side.
                transitionOffset = (int)((1 - PercentOfTransition(gameTime)) * drummerSpacing);
                if (transitionState == TransitionState.Right)
                {
                    transitionOffset = -transitionOffset;
                }
            }
            // Draw is sealed, so subclasses change what appears only through these two hooks;
            // non-selected items get the fixed grey tint and no offset.
            DrawSelectedCharacter(spriteBatch, transitionOffset);
            DrawNonSelectedCharacters(spriteBatch, darkened);
            spriteBatch.End();        

            base.Draw(gameTime);
        }
        #endregion
    }
}
