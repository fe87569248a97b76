namespace SaveLoad
{
    using System.IO.IsolatedStorage;
    using System;
    using System.Xml.Serialization;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Storage;


    using ObneLin;
    using ObneLin.GameStateManagement;
    using CalypsoHelper;


    /// <summary>
    /// A screen listing the save games, used to pick one to load.
    /// </summary>
    public class LoadGameScreen : SaveLoadScreen
    {
        #region Fields

        string loadConfirmation;
        #endregion

        /// <summary>
        /// Receives the description of the slot the player confirmed.
        /// </summary>
        public delegate void LoadingSaveGameHandler(SaveGameDescription saveGameDescription);
        #region Initialization


        /// <summary>
        /// Constructor that does not use the title location.
        /// </summary>
        public LoadGameScreen(string loadConfirmation, string saveType, string saveTypeName)
            : this(loadConfirmation, saveType, saveTypeName, false)
        {

        }

        /// <summary>
        /// UsingTitleLocation is shared manager state, so this also controls the Back-to-delete
        /// option and the device-removal check in the base class.
        /// </summary>
        public LoadGameScreen(string loadConfirmation, string saveType, string saveTypeName, bool useTitleLocation)
        {
            SaveLoadManager.UsingTitleLocation = useTitleLocation;

            // Must be set before Init, which passes mode to the drawer.
            mode = SaveLoadScreenMode.Load;

            this.loadConfirmation = loadConfirmation;

            Init(saveType, saveTypeName);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Opens a confirmation only for an occupied, in-range slot. Any other selection does
        /// nothing, and the load itself waits for acceptance.
        /// </summary>
        protected override void OnMenuSelect(PlayerIndex playerIndex)
        {
            //Make sure the selected slot isn't null or out or bounds
            if (currentSlot >= 0 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count &&
                SaveLoadManager.SaveGameDescriptions[currentSlot] != null)
            {
                MessageBoxScreen confirmMessageBox = new MessageBoxScreen(loadConfirmation);

                confirmMessageBox.Accepted += ConfirmLoadMessageBoxAccepted;

                ScreenManager.AddScreen(confirmMessageBox, playerIndex);
            }
        }
        
        /// <summary>
        /// Event handler for when the user selects ok on the load
        /// confirmation message box.
        /// </summary>
        protected void ConfirmLoadMessageBoxAccepted(object sender, EventArgs e)
        {
            //Make sure the slot selected isn't out of bounds and the selection isn't null
            if (SaveLoadManager.SaveGameDescriptions != null && currentSlot >= 0 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count &&
                SaveLoadManager.SaveGameDescriptions[currentSlot] != null &&
                LoadingSaveGame != null)
            {
                LoadingSaveGame(SaveLoadManager.SaveGameDescriptions[currentSlot]);
            }
        }
        #endregion
        #region Events

        public event LoadingSaveGameHandler LoadingSaveGame;
        #endregion
    }
}
