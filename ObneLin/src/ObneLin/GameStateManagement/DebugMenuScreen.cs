/*
 * Builds a developer menu whose entries toggle debug text, pick or check a storage device, open
 * the virtual keyboard and go back, plus load and save entries that only show a message. Each
 * entry's Selected event is wired to a handler before the entry is added, and the order of the Add
 * calls in the constructor is the order shown on screen. The debug text entry is kept as a field
 * so its ON/OFF label can be rewritten after each toggle.
 */
#region Using Statements

using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ObneLin.GameStateManagement
{
    #region Entries

    /// <summary>
    /// The debug menu screen gives the user access to debug text,
    /// storage device checks and the virtual keyboard.
    /// </summary>
    public class DebugMenuScreen : MenuScreen
    {
        /// <summary>
        /// Kept as a field because its secondary text changes after construction; it is added
        /// first, so it sits at index 0 of the list.
        /// </summary>
        MenuEntry debugTextMenuEntry;

        #region Initialization

        public DebugMenuScreen() : base("*Debug Menu")
        {
            // Create our menu entries.
            debugTextMenuEntry = new MenuEntry("Debug Text:");

            // The label starts from the current flag, so reopening the menu shows the existing
            // state rather than assuming OFF.
            if (GameConstants.displayDebugText)
            {
                debugTextMenuEntry.SecondaryText = "ON";
            }
            else
            {
                debugTextMenuEntry.SecondaryText = "OFF";
            }
            debugTextMenuEntry.SecondaryTextOnHighlight = false;

            debugTextMenuEntry.Selected += DebugTextEntrySelected;
            MenuEntries.Add(debugTextMenuEntry);

            MenuEntry selectStorageDeviceMenuEntry = new MenuEntry("Select storage device");
            MenuEntry checkStorageDeviceMenuEntry = new MenuEntry("Check storage device");
            MenuEntry loadGameMenuEntry = new MenuEntry("Load game");
            MenuEntry saveGameMenuEntry = new MenuEntry("Save game");
            MenuEntry virtualKeyboardMenuEntry = new MenuEntry("Access virtual keyboard");
            MenuEntry backMenuEntry = new MenuEntry("Back");

            // Hook up menu event handlers.
            selectStorageDeviceMenuEntry.Selected += SelectStorageDeviceEntrySelected;
            checkStorageDeviceMenuEntry.Selected += CheckStorageDeviceEntrySelected;            
            loadGameMenuEntry.Selected += LoadGameEntrySelected;
            saveGameMenuEntry.Selected += SaveGameEntrySelected;
            virtualKeyboardMenuEntry.Selected += VirtualKeyboardEntrySelected;
            // Back reuses the base OnCancel adapter, so it plays the cancel sound and exits this
            // screen exactly like the cancel button.
            backMenuEntry.Selected += OnCancel;


            // Add entries to the menu.
            MenuEntries.Add(selectStorageDeviceMenuEntry);
            MenuEntries.Add(checkStorageDeviceMenuEntry);
            MenuEntries.Add(loadGameMenuEntry);
            MenuEntries.Add(saveGameMenuEntry);
            MenuEntries.Add(virtualKeyboardMenuEntry);
            MenuEntries.Add(backMenuEntry);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Toggles the debug text and shows its new state
        /// </summary>
        protected void DebugTextEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The label is set by reading the flag back after the toggle instead of flipping its
            // own text, so it always matches the flag's actual value.
            Functions.ToggleDebugText();
            if (GameConstants.displayDebugText)
            {
                debugTextMenuEntry.SecondaryText = "ON";
            }
            else
            {
                debugTextMenuEntry.SecondaryText = "OFF";
            }
        }

        protected void SelectStorageDeviceEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            FileManager.SetStorageDevice();
        }

        protected void CheckStorageDeviceEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            FileManager.CheckStorageDevice();
        }

        protected void LoadGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Shows a message and does nothing else; no storage is read.
            Text.DisplayMessage("This option is currently disabled");
        }

        private void loadGameScreen_LoadingSaveGame(SaveLoad.SaveGameDescription saveGameDescription)
        {
            this.ExitScreen();
        }

        protected void SaveGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Same as the load entry: only a message is shown and nothing is written.
            Text.DisplayMessage("This option is currently disabled.");
        }

        private void VirtualKeyboardEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Opens the system keyboard prompt for player one whatever ControllingPlayer is; the
            // call returns at once and OnKeyboardEntry runs later, when the prompt closes.
            Guide.BeginShowKeyboardInput(PlayerIndex.One,"Title test","description goes here", "default text goes here",
                                         OnKeyboardEntry, null);
        }

        private void OnKeyboardEntry(System.IAsyncResult result)
        {
            // EndShowKeyboardInput returns null when the player cancels the prompt, which is why
            // null is handled apart from an empty string.
            string text = Guide.EndShowKeyboardInput(result);
            if (text == null)
            {
                Text.DisplayMessage("Text entry cancelled");
            }
            else
            {
                Text.DisplayMessage(text);
            }
        }

        #endregion

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
    #endregion
}
