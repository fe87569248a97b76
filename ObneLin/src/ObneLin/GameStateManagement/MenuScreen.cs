/*
 * Provides a base for scrolling menus: derived screens fill MenuEntries in their constructors
 * through the Add and Insert helpers, HandleInput moves selectedEntry and raises the chosen
 * entry's Selected event, and Update then Draw pass the same list and index to each entry and to
 * MenuScreenDrawer. The static defaults are copied when a screen is constructed. Sound effects are
 * loaded in LoadContent only when playSoundEffects is set, and each navigate, select and cancel
 * path checks that same flag before playing.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
#endregion

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        /// <summary>
        /// These statics are read only in the constructor, so changing them affects screens created
        /// afterwards, not ones that already exist.
        /// </summary>
        public static int DefaultY = 0;
        public static int DefaultNumVisible = 15;

        public static float DefaultScale = 1f;

        #region Fields
        // number of entries visible on the menu at one time before scrolling occurs
        protected int NumVisible;

        private List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Index into menuEntries shared by input handling, per-entry updates and drawing; it
        /// starts on the first entry.
        /// </summary>
        protected int selectedEntry = 0;
        protected string menuTitle;

        private SoundEffect menuNavigateSfx;
        protected SoundEffect menuSelectSfx;
        private SoundEffect menuErrorSfx;

        protected MenuScreenDrawer menuScreenDrawer;

        /// <summary>
        /// When true, moving past either end jumps to the other end; when false the selection stops
        /// at the end.
        /// </summary>
        protected bool wraparound = true;//by default , we wrap items.
        /// <summary>
        /// Draw is skipped while this is false; Update sets it back to true once no other screen
        /// has focus.
        /// </summary>
        private bool isDraw = true;
        protected bool playSoundEffects = true;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            // The drawer must exist before SetScale runs, because SetScale writes straight into
            // it.
            menuScreenDrawer = new MenuScreenDrawer(DefaultY);

            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            NumVisible = DefaultNumVisible;
            // SetScale turns the single factor into a uniform vector, e.g. 1.5 becomes (1.5, 1.5).
            SetScale(DefaultScale);
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            // Sounds are loaded only when enabled; the playback paths check the same flag.
            if (this.playSoundEffects)
            {
                ContentManager content = this.Content;
                this.menuNavigateSfx = content.Load<SoundEffect>("Audio/menuNavigate");
                this.menuSelectSfx = content.Load<SoundEffect>("Audio/menuSelect");
                this.menuErrorSfx = content.Load<SoundEffect>("Audio/Beep");
            }

            menuScreenDrawer.LoadContent(Content);

        }

        public void SetScale(float scale)
        {
            menuScreenDrawer.Scale = Vector2.One * scale;
        }

        protected void AddMenuEntry(string text, EventHandler<PlayerIndexEventArgs> action)
        {

            this.AddMenuEntry(text, action, false);
        }

        protected void AddMenuEntry(string text, EventHandler<PlayerIndexEventArgs> action, bool spacer)
        {
             this.AddMenuEntry(text, null, action, spacer);
        }

        protected void AddMenuEntry(string text, string secondaryText, EventHandler<PlayerIndexEventArgs> action, bool spacer)
        {
            // Uses the game-wide secondary text offset from GameConstants when the caller gives
            // none.
            this.AddMenuEntry(text, secondaryText, GameConstants.Instance().MenuSecondaryTextOffset, action, spacer);
        }

        /// <summary>
        /// Every Add overload ends here; the entry is appended, so it appears after all entries
        /// added before it.
        /// </summary>
        protected void AddMenuEntry(string text, string secondaryText, float secondaryTextOffset, EventHandler<PlayerIndexEventArgs> action, bool spacer)
        {
            MenuEntry entry = new MenuEntry(text);
            entry.SecondaryText = secondaryText;
            entry.SecondaryTextOffset = secondaryTextOffset;
            entry.Selected += action;
            entry.Spacer = spacer;
            MenuEntries.Add(entry);
        }

        protected void InsertMenuEntry(string text, EventHandler<PlayerIndexEventArgs> action, int position)
        {
            this.InsertMenuEntry(text, null, 0.0f, action, position, false);
        }


        protected void InsertMenuEntry(string text, EventHandler<PlayerIndexEventArgs> action, int position, bool spacer)
        {
            this.InsertMenuEntry(text, null, 0.0f, action, position, spacer);
        }


        protected void InsertMenuEntry(string text, string secondaryText, float secondaryTextOffset, EventHandler<PlayerIndexEventArgs> action, int position)
        {
            InsertMenuEntry(text, secondaryText, secondaryTextOffset, action, position, false);
        }

        protected void InsertMenuEntry(string text, string secondaryText, float secondaryTextOffset, EventHandler<PlayerIndexEventArgs> action, int position, bool spacer)
        {
            MenuEntry entry = new MenuEntry(text);
            entry.SecondaryText = secondaryText;
            // A zero offset means "not given" and leaves the entry's own default in place, unlike
            // the Add path, which always assigns an offset.
            if (secondaryTextOffset != 0.0f)
            {
                entry.SecondaryTextOffset = secondaryTextOffset;
            }
            entry.Selected += action;
            entry.Spacer = spacer;
            // List.Insert accepts positions from 0 up to the current count; any other value throws
            // ArgumentOutOfRangeException.
            MenuEntries.Insert(position, entry);
        }

        protected void AddBackOption()
        {
            this.AddBackOption(false);
        }

        protected void AddBackOption(bool spacer)
        {
            MenuEntry entry = new MenuEntry("Back");
            // Wires the event-handler overload of OnCancel, so choosing Back behaves like pressing
            // cancel.
            entry.Selected += OnCancel;
            entry.Spacer = spacer;
            MenuEntries.Add(entry);
        }

        private float CalculateLongestWidth()
        {
            float longestWidth = 0;

            foreach (MenuEntry entry in this.MenuEntries)
            {
                // Measures only the primary text, unscaled, with the screen manager's font; an
                // empty menu gives 0.
                float width = ScreenManager.Font.MeasureString(entry.Text).X;
                if (width > longestWidth)
                {
                    longestWidth = width;
                }
            }
            return longestWidth;
        }

        protected void AutoOffsetSecondaryText()
        {
            AutoOffsetSecondaryText(0);
        }

        protected void AutoOffsetSecondaryText(float minOffset)
        {
            float longestWidth = CalculateLongestWidth();

            // The 1.1 factor leaves a 10% gap after the widest scaled text. Example: longest text
            // 200 at scale 1 gives 220 plus Functions.PercentOfWidth(0.005); if minOffset is
            // larger, minOffset is used instead.
            float offset = Math.Max(minOffset, longestWidth * this.Scale.X * 1.1f + Functions.PercentOfWidth(0.005));

            foreach (MenuEntry entry in this.MenuEntries)
            {
                // Every entry gets the same offset, so the secondary texts line up in one column.
                entry.SecondaryTextOffset = offset;
            }
        }

        protected void ThankYouForPurchase()
        {
            var message = "Thank you for purchasing " + GameConstants.Instance().GameTitleName + ".  \nWe hope you enjoy it!";
            NotificationBoxScreen screen = new NotificationBoxScreen(message);
            this.ScreenManager.AddScreen(screen, ControllingPlayer);
        }
        #endregion

        #region Properties

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        protected int SelectedEntry
        {
            get { return selectedEntry; }
        }

        public bool IsDraw
        {
            set { isDraw = value; }
        }

        protected Vector2 Scale
        {
            get { return menuScreenDrawer.Scale; }
        }
        #endregion

        #region Handle Input
        protected virtual void OnNavigate()
        {

            if (playSoundEffects)
            {
                menuNavigateSfx.Play(0.5f, 0.0f, 0.0f);
            }
        }

        private void DoMenuUp()
        {
            // At the first entry the selection wraps to the last one only when wraparound is on;
            // the navigate sound plays either way, even if the index did not change.
            if (selectedEntry > 0)
            {
                selectedEntry--;
            }
            else
            {
                if (wraparound)
                {
                    selectedEntry = menuEntries.Count - 1;
                }
            }

            OnNavigate();
        }

        private void DoMenuDown()
        {
            // Mirrors DoMenuUp: with 5 entries, index 4 moves to 0 when wraparound is on and stays
            // at 4 otherwise.
            if (selectedEntry < menuEntries.Count - 1)
            {
                selectedEntry++;
            }
            else
            {
                if (wraparound)
                {
                    selectedEntry = 0;
                }
            }

            OnNavigate();
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                DoMenuUp();
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                DoMenuDown();
            }

            // These repeat checks run in addition to IsMenuUp and IsMenuDown, so if both report
            // true in the same call the selection moves twice.
            if (input.RepeatCheck(ControllingPlayer, Buttons.DPadUp, Buttons.LeftThumbstickUp))
            {
                DoMenuUp();
            }

            if (input.RepeatCheck(ControllingPlayer, Buttons.DPadDown, Buttons.LeftThumbstickDown))
            {
                DoMenuDown();
            }


            PlayerIndex selectedPlayerIndex;

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out selectedPlayerIndex))
            {
                // Select is tested first and cancel only in the else branch, so when both are
                // pressed in one call the entry is selected and the screen is not cancelled.
                OnSelectEntry(selectedEntry, selectedPlayerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out selectedPlayerIndex))
            {
                OnCancel(selectedPlayerIndex);
            }

            // The base handling runs only after the menu has acted on the input.
            base.HandleInput(input);
        }


        /// <summary>
        /// Handler for when the user has chosen an inactive menu entry.
        /// </summary>
        protected virtual void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
        {
            // The text comes from the selected entry's UnavailableText and is shown in a
            // notification box for the same controlling player.
            var message = this.MenuEntries[selectedEntry].UnavailableText;
            NotificationBoxScreen screen = new NotificationBoxScreen(message);
            this.ScreenManager.AddScreen(screen, ControllingPlayer);
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // The entry is looked up by selectedEntry, and entryIndex is not read. Active entries
            // play the select sound and then raise their Selected event; inactive ones play the
            // error sound and hand off to OnInactiveMenuEntrySelected.
            if (this.MenuEntries[selectedEntry].IsActive)
            {
                if (playSoundEffects)
                {
                    menuSelectSfx.Play(0.5f, 0.0f, 0.0f);
                }
                this.MenuEntries[selectedEntry].OnSelectEntry(playerIndex);

            }
            else
            {
                if (playSoundEffects)
                {
                    menuErrorSfx.Play(0.5f, 0.0f, 0.0f);
                }
                this.OnInactiveMenuEntrySelected(playerIndex);
            }
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
			if (playSoundEffects)
			{
				// Play() with no arguments uses the default volume, unlike the 0.5 volume used for
				// navigation and selection.
				menuSelectSfx.Play();
			}
			this.ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Adapts the MenuEntry event signature to the PlayerIndex overload, so overrides of
            // that overload also apply to Back entries.
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// Empty hook called at the start of every Update, before the entries update, so derived
        /// screens can rewrite entry text each frame.
        /// </summary>
        protected virtual void RefreshEntries()
        {
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            RefreshEntries();

            //fix for screens, that are below modal screens, not being 'drawn' when we want them to be.
            if(!otherScreenHasFocus && !isDraw)
            {
                // Turns drawing back on once this screen regains focus after IsDraw was set to
                // false.
                isDraw = true;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // An entry is marked selected only while the screen itself is active, so no entry
                // is highlighted while the screen is not active.
                bool isSelected = this.IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // NumVisible limits how many entries the drawer shows before it scrolls.
            if (isDraw)
                menuScreenDrawer.Draw(this, menuTitle, MenuEntries, selectedEntry, NumVisible, gameTime);
        }
        #endregion
    }
}
