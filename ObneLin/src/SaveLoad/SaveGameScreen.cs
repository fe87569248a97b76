/*
 * Lets a player save data into a new slot or over an existing one, naming it through the on-screen
 * keyboard. Choosing an existing slot first asks for overwrite confirmation. The keyboard then
 * opens with a suggested name; if the guide is already showing, the request is held in
 * keyboardRequested and issued from Update once the guide closes. The entered name, the stored
 * description, the data and its size then go to SaveLoadManager.SaveSession.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ObneLin.GameStateManagement;
using SaveLoad;

namespace SaveLoad
{
    public class SaveGameScreen : SaveLoadScreen
    {
        /// <summary>
        /// Texts for the keyboard prompt: its title, its instructions and the base of the suggested
        /// save name.
        /// </summary>
        public struct ScreenText
        {
            public string title;
            public string instructionToUser;
            public string defaultText;
        }
        protected ScreenText screenText;
        /// <summary>
        /// Name prefilled in the keyboard, built in ConfirmSaveMessageBoxAccepted and reused if the
        /// keyboard has to wait for the guide.
        /// </summary>
        private string defaultTextFinal;
        protected object data;
        private int dataSize;
        /// <summary>
        /// Passed to SaveSession alongside the name the user types.
        /// </summary>
        protected string newDescription;
        /// <summary>
        /// Adds the save count to suggested names by default.
        /// </summary>
        public SaveGameScreen(object data, int dataSize, string description, ScreenText screenText, string saveType, string saveTypeName) : this(data, dataSize, description, screenText, saveType, saveTypeName, true)
        { }
        bool addNumberToSaveName = true;
        public SaveGameScreen(object data, int dataSize, string description, ScreenText screenText, string saveType, string saveTypeName, bool addNumberToSaveName)
        {
            SaveLoadManager.UsingTitleLocation = false;
            mode = SaveLoadScreenMode.Save;

            this.newDescription = description;
            this.screenText = screenText;
            this.addNumberToSaveName = addNumberToSaveName;
            this.data = data;
            this.dataSize = dataSize;
            Init(saveType, saveTypeName);
            // Set after Init, so the screen always starts on -1, the new-save entry.
            currentSlot = -1;
        }

        protected override void OnMenuSelect(PlayerIndex playerIndex)
        {
            // Valid slots run from -1 (new save) to the last existing description; other values
            // are ignored.
            if ((currentSlot >= -1) && (currentSlot < SaveLoadManager.SaveGameDescriptions.Count))
            {
                // A new save needs no overwrite confirmation.
                if (currentSlot == -1)
                {
                    ConfirmSaveMessageBoxAccepted(playerIndex);
                    return;
                }
                MessageBoxScreen messageBox = new
                    MessageBoxScreen("Are you sure you want to overwrite this save game?");

                // The anonymous handler captures playerIndex so the keyboard opens for the player
                // who made the selection.
                messageBox.Accepted += delegate(object sender, PlayerIndexEventArgs e)
                    {
                        ConfirmSaveMessageBoxAccepted(playerIndex);
                    };

                ScreenManager.AddScreen(messageBox, playerIndex);
            }
        }
        /// <summary>
        /// Player waiting for a keyboard that could not open because the guide was visible.
        /// </summary>
        PlayerIndex? keyboardRequested = null;
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // if a keyboard input was requested, and is not visible (because the guide is open), create the keyboard when its visible
            if (keyboardRequested.HasValue && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                // Cleared right after opening so the keyboard is requested only once.
                Microsoft.Xna.Framework.GamerServices.Guide.BeginShowKeyboardInput(keyboardRequested.Value, screenText.title, screenText.instructionToUser, defaultTextFinal, OnSaveDescriptionEntered, null);
                // have to do this or it will keep loading
                keyboardRequested = null;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        protected void ConfirmSaveMessageBoxAccepted(PlayerIndex playerIndex)
        {
            if ((currentSlot >= -1) && (currentSlot < SaveLoadManager.SaveGameDescriptions.Count))
            {
                if (currentSlot == -1)
                {
                    // For a new save the suggestion is defaultText plus the current save count;
                    // for example, "Save" with three existing saves gives "Save 3".
                    defaultTextFinal = screenText.defaultText;
                    if (addNumberToSaveName)
                    {
                        defaultTextFinal += (" "+ SaveLoadManager.SaveGameDescriptions.Count.ToString());
                    }
                }
                else
                {
                    // Overwriting suggests the slot's existing chapter name.
                    defaultTextFinal = SaveLoadManager.SaveGameDescriptions[currentSlot].ChapterName;
                }

                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                {
                    Microsoft.Xna.Framework.GamerServices.Guide.BeginShowKeyboardInput(playerIndex, screenText.title, screenText.instructionToUser, defaultTextFinal, OnSaveDescriptionEntered, null);
                }
                else
                {
                    // don't load another keyboard until the guide is no longer visible, this has to be caught in Update
                    keyboardRequested = playerIndex;
                }
            }
        }
        /// <summary>
        /// Event handler for when the user has finished entering a notes.
        /// </summary>
        private void OnSaveDescriptionEntered(IAsyncResult result)
        {
            // EndShowKeyboardInput returns null when the user cancels the keyboard, and then
            // nothing is saved.
            string saveDescription = Microsoft.Xna.Framework.GamerServices.Guide.EndShowKeyboardInput(result);
            if (saveDescription != null)
            {
                bool savingSucceeded;
                // create a new save game
                if (currentSlot == -1)
                {
                    // Null is passed as the target for a new save; the slot's description is
                    // passed to overwrite that save.
                    savingSucceeded = SaveLoadManager.SaveSession(null, saveDescription, newDescription, data, dataSize);
                }
                // overwrite an old save game
                else
                {
                    savingSucceeded = SaveLoadManager.SaveSession(SaveLoadManager.SaveGameDescriptions[currentSlot], saveDescription, newDescription, data, dataSize);
                }
                // The selection moves to the first entry after either kind of save.
                currentSlot = 0;

                // The screen is exited here only when SaveSession reports failure.
                if (!savingSucceeded)
                {
                    ExitScreen();
                }
            }
        }
    }
}
