/*
 * Lists one entry per PlayerIndex value, showing the gamertag, "not signed in" or "not connected",
 * and labels the lead profile. Picking a signed-in profile asks for confirmation, then makes that
 * controller the lead, marks it signed in and asks FileManager for a storage device. Once a device
 * is chosen, the settings are loaded. If no device is chosen, a message box offers to continue
 * without saving, and cancelling it runs the confirmation step again, reopening the device
 * selection. Picking a controller without a profile, or a missing controller, only shows a
 * notification.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Menu for changing the lead profile.
    /// </summary>
    public class ChangeProfileMenuScreen : MenuScreen
    {
        public ChangeProfileMenuScreen()
            : base("Change Lead Profile")
        {
            RefreshEntries();
        }

        protected override void RefreshEntries()
        {
            // Emptied first so RefreshEntries can run again without duplicating entries.
            while (MenuEntries.Count > 0)
            {
                MenuEntries.RemoveAt(0);
            }

            SignedInGamer profile;
            // One entry is added per index in enum order, so entry position equals (int)index.
            // Both the MenuEntries lookup below and the cast of SelectedEntry in the handlers
            // depend on this.
            foreach (PlayerIndex index in Functions.GetEnumValues<PlayerIndex>())
            {
                profile = Functions.SignedInGamerAt(index);
                if (profile != null)
                {
                    AddMenuEntry(profile.Gamertag, OnSelection);
                    // The lead label appears only while IsSignedIn is set, not just when the index
                    // matches.
                    if (index == GameConstants.leadController && GameConstants.IsSignedIn)
                    {
                        MenuEntries[(int)index].SecondaryText = "Lead";
                        // Places the label at 20% of the screen width.
                        MenuEntries[(int)index].SecondaryTextOffset = Functions.PercentOfWidth(0.2);
                        MenuEntries[(int)index].SecondaryTextOnHighlight = false;
                    }
                }
                else if (GamePad.GetCapabilities(index).IsConnected)
                {
                    AddMenuEntry("Controller " + (((int)index) + 1) + " not signed in", OnNonProfile);
                }
                else
                {
                    AddMenuEntry("Controller " + (((int)index) + 1) + " not connected", OnNoController);
                }
            }
        }

        void OnSelection(object sender, PlayerIndexEventArgs e)
        {
            PlayerIndex previousProfile = GameConstants.leadController;
            bool signedIn = GameConstants.IsSignedIn;
            string newTag = Functions.GetGamertag((PlayerIndex)SelectedEntry);
            // Reselecting the current lead is refused only when already signed in. Otherwise it
            // continues to the confirmation step, which sets IsSignedIn.
            if ((int)previousProfile == SelectedEntry)
            {
                if (signedIn)
                {
                    ScreenManager.AddNotificationBox(newTag + " is already the lead profile.");
                    return;
                }
            }

            string message = "Are you sure you want to set " + newTag + " as your lead profile?  \n" +
                "This will load " + newTag + "'s settings and save data.";

            ScreenManager.AddMessageBox(message, OnConfirmSelection, ControllingPlayer);
        }

        void OnConfirmSelection(object sender, PlayerIndexEventArgs e)
        {
            // SelectedEntry still holds the highlighted entry when the confirmation fires, and it
            // maps to a PlayerIndex by position.
            GameConstants.leadController = (PlayerIndex)SelectedEntry;
            GameConstants.IsSignedIn = true;

            FileManager.SetStorageDevice(OnStorageDeviceResult, false, true);
        }

        /// <summary>
        /// Called when the storage device selector returns, whether successful or not.
        /// </summary>
        /// <param name="storageDevice">The storage device selected.  Null if selection was cancelled.</param>
        private void OnStorageDeviceResult(StorageDevice storageDevice)
        {
            if (storageDevice == null)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("No storage device selected.  \nAre you sure you want to continue without saving?");
                // Only Cancelled is hooked, so cancelling reruns this confirmation and reopens
                // device selection. Accepting keeps the new lead without loading settings.
                messageBox.Cancelled += OnConfirmSelection;
                ScreenManager.AddScreen(messageBox, ControllingPlayer);
                return;
            }

            // Reached only with a device, loading the new lead's settings.
            Settings.Instance.Load();
        }

        void OnNonProfile(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddNotificationBox("There is no profile signed into Controller " + (SelectedEntry + 1));
        }

        void OnNoController(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddNotificationBox("Controller " + (SelectedEntry + 1) + " is not connected.");
        }
    }
}
