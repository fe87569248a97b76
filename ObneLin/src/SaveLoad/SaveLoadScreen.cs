/*
 * Serves as the base for save and load list screens. Init sets the save type, fills
 * SaveLoadManager's description list (selecting a storage device and refreshing again if nothing
 * was found) and builds the drawer that renders the list around currentSlot. HandleInput moves
 * currentSlot, confirms deletion on Back, and passes A presses to the subclass through
 * OnMenuSelect; all three pause while SaveLoadManager.WaitForActivity is set. Update watches for a
 * removed storage device and shows a one-time notice that closes the screen and its children. A
 * subclass must set mode before calling Init, because the drawer is built with it.
 */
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


namespace SaveLoad
{
    public abstract class SaveLoadScreen : GameScreen
    {
        public enum SaveLoadScreenMode { Save, Load };

        #region Variables
        protected SaveLoadScreenMode mode;
        /// <summary>
        /// In Save mode this ranges from -1 to Count-1, with -1 as the extra slot above the list.
        /// In Load mode it stays within 0 to Count-1, except that an empty list makes Up set it to
        /// -1.
        /// </summary>
        protected int currentSlot = 0; //The index of the currently selected save game slot.
        SaveLoadScreenDrawer saveLoadScreenDrawer;

        protected bool initialized = false;
        /// <summary>
        /// Set once the removal notice has been shown, so the notice is not queued again on every
        /// later frame.
        /// </summary>
        bool disconnected = false;
        #endregion

        #region Methods
        protected abstract void OnMenuSelect(Microsoft.Xna.Framework.PlayerIndex playerIndex);

        protected void Init(string saveType, string saveTypeName)
        {
            SaveLoadManager.SaveType = saveType;
            
            // If the first refresh reports nothing found, a storage device is chosen and the list
            // refreshed again; the second result is not checked.
            bool found = SaveLoadManager.RefreshSaveGameDescriptions();

            if (!found)
            {
                FileManager.SetStorageDevice();

                SaveLoadManager.RefreshSaveGameDescriptions();
            }

            // The drawer captures mode now, so a mode set after Init would not reach it.
            saveLoadScreenDrawer = new SaveLoadScreenDrawer(mode, saveTypeName);
        }
        #endregion

        #region Public methods
        public override void LoadContent()
        {
            // The drawer's content is loaded before the base screen's.
            saveLoadScreenDrawer.LoadContent(ScreenManager);
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We can cancel the dialog by hitting the back button.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel is checked first and returns immediately, so it still works while
                // WaitForActivity blocks everything below.
                ExitScreen();
                return;
            }

            if (!SaveLoadManager.WaitForActivity)
            {
                // Slot count used for the wrap-around in the navigation below.
                int slots = SaveLoadManager.SaveGameDescriptions.Count;

                // The user make a selection with the A button.
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex) && SaveLoadManager.SaveGameDescriptions != null)
                {
                    OnMenuSelect(playerIndex);
                }
                else if (!SaveLoadManager.UsingTitleLocation && input.IsNewButtonPress(Buttons.Back,
                    ControllingPlayer, out playerIndex) && SaveLoadManager.SaveGameDescriptions != null)
                {
                    if (currentSlot >= 0 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count &&
                        SaveLoadManager.SaveGameDescriptions[currentSlot] != null)
                    {
                        string confirmation = "Are you sure you want to delete this save game?";

                        MessageBoxScreen confirmMessageBox = new MessageBoxScreen(confirmation);

                        confirmMessageBox.Accepted += ConfirmDeleteMessageBoxAccepted;

                        ScreenManager.AddScreen(confirmMessageBox, playerIndex);
                    }
                }
                else
                {
                    if (input.IsMenuDown(ControllingPlayer) && SaveLoadManager.SaveGameDescriptions != null)
                    {
                        // Down wraps differently by mode. With 3 saves in Save mode the slots go
                        // 0, 1, 2, -1, 0; in Load mode they go 0, 1, 2, 0.
                        if (currentSlot < slots - 1)
                            currentSlot++;
                        else
                        {
                            if (mode == SaveLoadScreenMode.Load)
                                currentSlot = 0;
                            //if saving game, allow a drop to the bottom: slot = -1
                            else
                                currentSlot = -1;
                        }
                    }
                    else if (input.IsMenuUp(ControllingPlayer) && SaveLoadManager.SaveGameDescriptions != null)
                    {
                        // Up from 0 goes to -1 in Save mode, while in Load mode, or from -1, it
                        // wraps to the last slot. With 3 saves in Save mode the slots go 0, -1, 2.
                        if (currentSlot >= 1)
                            currentSlot--;
                        //if saving game, allow ascension to -1 as an auto-save slot
                        else if (mode == SaveLoadScreenMode.Save && currentSlot >= 0)
                            currentSlot--;
                        else
                            currentSlot = slots - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to delete this save game" message box.
        /// </summary>
        void ConfirmDeleteMessageBoxAccepted(object sender, EventArgs e)
        {
            //Make sure the slot selected isn't out of bounds and the selection isn't null
            if (SaveLoadManager.SaveGameDescriptions != null &&
                currentSlot >= 0 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count &&
                SaveLoadManager.SaveGameDescriptions[currentSlot] != null)
            {
                // Rechecks the bounds at acceptance time, since the list may have changed while
                // the confirmation box was open.
                SaveLoadManager.DeleteSaveGame(SaveLoadManager.SaveGameDescriptions[currentSlot]);
            }
        }

        void OnStorageDevicePull()
        {
            String messageBoxString = "The selected storage device was removed.  Operation aborted.";

            NotificationBoxScreen messageBox = new NotificationBoxScreen(messageBoxString);
            messageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(StorageDeviceMessageBoxAccepted);

            ScreenManager.AddScreen(messageBox, ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the storage device message text is accepted
        /// </summary>
        void StorageDeviceMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Closes this screen together with the screens it opened, ending the aborted
            // operation.
            ExitScreenAndChildren();
        }

        /// <summary>
        /// Updates the save/load screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Fires only when a device had been selected and is now disconnected, the title
            // location is not in use, and no notice has been shown yet.
            if (!disconnected && FileManager.StorageDeviceSelected &&
                !FileManager.StorageDeviceConnected && !SaveLoadManager.UsingTitleLocation)
            {
                disconnected = true;
                OnStorageDevicePull();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the save/load screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;

            // The drawer does all the rendering from the current slot; the base Draw is not
            // called.
            saveLoadScreenDrawer.Draw(currentSlot, spriteBatch);
        }
        #endregion
    }
}
