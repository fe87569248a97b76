using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which can be combined with
    /// other layers to build up a complex menu system. Screens transition on when they are added
    /// and off when they exit; TransitionPosition runs from 1 (fully off) to 0 (fully on).
    /// </summary>
    public abstract class GameScreen
    {
        protected ScreenState screenState = ScreenState.TransitionOn;
        float transitionPosition = 1;
        float dimmerPosition = 0;
        bool otherScreenHasFocus;

        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; }

        public TimeSpan TransitionOffTime { get; protected set; }

        public float TransitionPosition
        {
            get { return transitionPosition; }
        }

        /// <summary>
        /// 255 when the screen is fully on, 0 when fully off.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - transitionPosition * 255); }
        }

        /// <summary>
        /// How far a screen updated with UpdateHalf is dimmed by the screens covering it: 0 is
        /// not at all, 1 fully.
        /// </summary>
        public float DimmerPosition
        {
            get { return dimmerPosition; }
        }

        /// <summary>
        /// 255 when undimmed; fully dimmed it is 127, so the covered screen shows at half
        /// brightness.
        /// </summary>
        public byte DimmerAlpha
        {
            get { return (byte)(255 - dimmerPosition * 128); }
        }

        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        /// <summary>
        /// Set once ExitScreen has started the transition off; the screen leaves the
        /// ScreenManager when that transition ends.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// True when the screen is on, or transitioning on, and no other screen has the focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (screenState == ScreenState.TransitionOn ||
                        screenState == ScreenState.Active);
            }
        }

        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player allowed to control this screen, or null for any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        /// <summary>
        /// The game's shared ContentManager.
        /// </summary>
        public ContentManager Content
        {
            get { return ScreenManager.Game.Content; }
        }

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        /// <summary>
        /// Runs the transitions: an exiting screen transitions off and is then removed, a
        /// covered screen transitions off to Hidden, any other screen transitions on.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                TransitionOffAndRemove(gameTime);
            }
            else if (coveredByOtherScreen)
            {
                screenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                TransitionOn(gameTime);
            }
        }

        /// <summary>
        /// The half of Update for screens that stay drawn under the screens covering them: they
        /// transition on and, when exiting, off, but a cover only dims them (DimmerPosition).
        /// </summary>
        public void UpdateHalf(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            float dimmerDelta = TimeDelta(gameTime, TransitionOffTime);
            dimmerPosition = MathHelper.Clamp(dimmerPosition + (coveredByOtherScreen ? dimmerDelta : -dimmerDelta), 0, 1);

            if (IsExiting)
            {
                TransitionOffAndRemove(gameTime);
            }
            else
            {
                TransitionOn(gameTime);
            }
        }

        void TransitionOn(GameTime gameTime)
        {
            screenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
        }

        void TransitionOffAndRemove(GameTime gameTime)
        {
            screenState = ScreenState.TransitionOff;

            if (!UpdateTransition(gameTime, TransitionOffTime, 1))
            {
                ScreenManager.RemoveScreen(this);
            }
        }

        static float TimeDelta(GameTime gameTime, TimeSpan time)
        {
            if (time == TimeSpan.Zero)
            {
                return 1;
            }
            return (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
        }

        /// <summary>
        /// Moves TransitionPosition toward its end; returns true while still transitioning.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            transitionPosition += TimeDelta(gameTime, time) * direction;

            if ((direction < 0 && transitionPosition <= 0) || (direction > 0 && transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Starts the transition off; the screen is removed when it ends (at once when
        /// TransitionOffTime is zero).
        /// </summary>
        public virtual void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                IsExiting = true;
            }
        }

        /// <summary>
        /// Removes every screen above this one at once, then exits this one.
        /// </summary>
        public void ExitScreenAndChildren()
        {
            ScreenManager.RemoveChildren(this);
            ExitScreen();
        }
    }
}
