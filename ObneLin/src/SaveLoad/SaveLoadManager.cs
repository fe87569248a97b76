using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.Collections.Generic;
using CalypsoHelper;
using ObneLin.GameStateManagement;

namespace SaveLoad
{
    /// <summary>
    /// Manages saving, listing and deleting savegames on a storage device.
    /// </summary>
    class SaveLoadManager
    {
        #region Save-Load Fields

        /// <summary>
        /// Prefix added to every save and description file name, so different save types keep
        /// separate sets of files in one container.
        /// </summary>
        static string saveType = "";
        /// <summary>
        /// Determines whether there's a device and whether it's currently querying for it.
        /// </summary>
        static bool waitForRefresh = false;
        /// <summary>
        /// Determines whether there's a device in the process of getting files or saving.
        /// </summary>
        public static bool waitForFileOperation = false;
        /// <summary>
        /// Refreshes storage device connection, operatoions have to be completed once a device is connected.
        /// </summary>
        public static bool WaitForActivity
        {
            // Stays true from the start of a refresh or file operation until its callback
            // finishes. Callers should wait while this is set.
            get { return (waitForRefresh || waitForFileOperation); }
        }
        /// <summary>
        /// Changes the subfolder files are retrieved or saved from.
        /// </summary>
        public static string SaveType
        {
            get { return saveType; }
            set { saveType = value; }
        }
        /// <summary>
        /// Get the current title directory, can be refreshed
        /// </summary>
        public static bool UsingTitleLocation
        {
            get { return usingTitleLocation; }
            set { usingTitleLocation = value; }
        }
        /// <summary>
        /// Is game read from Title Location?
        /// </summary>
        static bool usingTitleLocation = false;
        /// <summary>
        /// Save-loading manager list.  Initialized by a RefreshSaveGameDescriptions
        /// call and containing all files in a path.
        /// </summary>
        static List<SaveGameDescription> saveGameDescriptions = null;
        /// <summary>
        /// Pulls SaveGameDescription.xml.
        /// </summary>
        static XmlSerializer saveGameDescriptionSerializer = new XmlSerializer(typeof(SaveGameDescription));
        #endregion

        #region Operation Methods
        /// <summary>
        /// Call when save game data is to be loaded.  Saves from the given save game description.
        /// </summary>
        /// <param name="saveGameDescription"></param>
        /// <param name="screenManager"></param>
        public static void LoadSession(SaveGameDescription saveGameDescription, ScreenManager screenManager,
                                                GameplayScreen gameplayScreen)
        {
            // Arguments are validated before the device request, so bad arguments fail immediately
            // rather than inside the callback.
            if (saveGameDescription == null)
                throw new ArgumentNullException("saveGameDescription");
            if (screenManager == null)
                throw new ArgumentNullException("screenManager");
            if (gameplayScreen == null)
                throw new ArgumentNullException("gameplayScreen");

            // The device arrives in a callback, so loading happens there rather than before this
            // method returns.
            FileManager.GetStorageDevice(delegate(StorageDevice storageDevice)
            {
                LoadSessionResult(storageDevice, saveGameDescription);
            });

        }

        /// <summary>
        /// Called once we've determined the current storage device for the loading process.
        /// </summary>
        /// <param name="storageDevice"></param>
        /// <param name="saveGameDescription"></param>
        public static void LoadSessionResult(StorageDevice storageDevice, SaveGameDescription saveGameDescription)
        {
            if (saveGameDescription == null)
                throw new ArgumentNullException("saveGameDescription");

            // A missing or disconnected device ends the operation without any message.
            if (storageDevice == null || !storageDevice.IsConnected)
                return;

            throw new Exception("LoadSession is not implemented!@");
        }

        /// <summary>
        /// Call when save game data is to be saved.  Will save the game, then re-pull all the saved files from the save fileUsed
        /// </summary>
        /// <param name="overwriteDescription">
        /// The savegameDescription file that will be overwritten.  If none exists, <c>null</c> instead.
        /// </param>
        /// <param name="data">
        /// Data contained in the save file.  Retrieved from the .SL.dll student implementation.
        /// </param>
        /// <param name="dataSize">The size of the data (in bytes).</param>
        /// <returns>A bool determining whether a save could be completed.</returns>
        public static bool SaveSession(SaveGameDescription overwriteDescription, string newName, string newDescription, object data, int dataSize)
        {
            // The returned value comes from GetStorageDevice; the outcome of the write inside the
            // callback does not change it.
            bool success = FileManager.GetStorageDevice(delegate(StorageDevice storageDevice)
            {

                // Compares the byte count with FreeSpace. A save that would not fit shows a notice
                // and writes nothing.
                if (dataSize < storageDevice.FreeSpace)
                {
                    // Decimal megabytes rounded to one place: 1,260,000 bytes gives "1.3 MB".
                    string fileSize = Math.Round(((double)dataSize / 1000000), 1).ToString() + " MB";

                    SaveSessionResult(storageDevice, overwriteDescription, newName, newDescription, fileSize, data);
                }
                else
                {
                    ScreenManager.AddNotificationBoxS("Insufficient disk space.  Please free up additional space.");
                }
            });
            return success;
        }
        /// <summary>
        /// Called when we've found a new StorageDevice for the Save state.
        /// </summary>
        /// <param name="storageDevice"></param>
        /// <param name="newDescription"></param>
        /// <param name="fileSize"></param>
        /// <param name="data"></param>
        static void SaveSessionResult(StorageDevice storageDevice, SaveGameDescription overwriteDescription, string newName, string newDescription, string fileSize, object data)
        {
            if (storageDevice == null || !storageDevice.IsConnected)
                return;

                StorageContainer container = null;
            try
            {
                // Set before the container is opened, so WaitForActivity stays true throughout the
                // write.
                waitForFileOperation = true;

                // Open a storage container.
                using (container = Functions.OpenContainer(storageDevice))
                {
                    string fileName, gameDescriptionFile;
                    if (overwriteDescription == null)
                    {
                        // New saves take the lowest free number starting at 1. With saveType
                        // "Slot" and SlotSaveGame1.xml present, the save becomes SlotSaveGame2.xml
                        // with SlotSaveGameDescription2.xml.
                        int count = 0;
                        string newFileName;
                        do
                        {
                            count++;
                            newFileName = saveType + "SaveGame" + count.ToString() + ".xml";
                        } while (container.FileExists(newFileName));
                        fileName = newFileName;
                        gameDescriptionFile = saveType + "SaveGameDescription" + count.ToString() + ".xml";
                    }
                    else
                    {
                        fileName = overwriteDescription.FileName;
                        // Skips the prefix plus the 8 characters of "SaveGame" to recover the
                        // number. "SlotSaveGame12" with saveType "Slot" gives Substring(12) =
                        // "12", so the description is SlotSaveGameDescription12.xml. Overwriting
                        // therefore relies on FileName keeping that pattern.
                        gameDescriptionFile = saveType + "SaveGameDescription" +
                            Path.GetFileNameWithoutExtension(overwriteDescription.FileName).Substring(saveType.Length + 8) + ".xml";
                    }

                    // Save the file.
                    FileManager.SaveFile(fileName, data, container);

                    // Write our stats into a file.
                    SaveGameDescription description = new SaveGameDescription();
                    // Stored without any path, so it matches the names the container lists and
                    // deletes.
                    description.FileName = Path.GetFileName(fileName);
                    description.ChapterName = newName;
                    description.Description = newDescription;
                    // FileSize stays null when file sizes are not displayed.
                    if (GameConstants.Instance().DisplayFileSize)
                        description.FileSize = fileSize;
                    // Local time; the listing sorts on this value, newest first.
                    description.Timestamp = DateTime.Now;

                    Stream desc = container.CreateFile(gameDescriptionFile);
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveGameDescription));
                    serializer.Serialize(desc, description);
                    desc.Close();
                }

                // Update the game state descriptions.
                RefreshSaveGameDescriptions();
            }
            catch
            {
                // Any exception in the block, including one from the refresh, ends up here. The
                // flag is still cleared below.
                Text.DisplayMessage("Error: Storage device removed during save.");
                if (container != null)
                    container.Dispose();
            }

            // Cleared only after the refresh has started, so WaitForActivity does not drop to
            // false between the write and the relisting.
            waitForFileOperation = false;
        }

        /// <summary>
        /// Call when the save game file is to be deleted.  Deletes the identified save game file and description file from the device.
        /// </summary>
        /// <param name="saveGameDescription"></param>
        public static void DeleteSaveGame(SaveGameDescription saveGameDescription)
        {
            if (saveGameDescription == null)
                throw new ArgumentNullException("saveGameDescription");

            FileManager.GetStorageDevice(delegate(StorageDevice storageDevice)
            {
                DeleteSaveGameResult(storageDevice, saveGameDescription);
            });
        }

        /// <summary>
        /// Called when we've found a new StorageDevice for the DELETE operation.
        /// Deletes both our description and the actual game data.
        /// </summary>
        /// <param name="storageDevice"></param>
        /// <param name="saveGameDescription"></param>
        public static void DeleteSaveGameResult(StorageDevice storageDevice, SaveGameDescription saveGameDescription)
        {
            if (saveGameDescription == null)
                throw new ArgumentNullException("saveGameDescription");

            if (storageDevice == null || !storageDevice.IsConnected)
                return;

            StorageContainer container = null;
            try
            {
                waitForFileOperation = true;

                // Open a storage container.
                using (container = Functions.OpenContainer(storageDevice))
                {
                    // Delete the save file and its associated description file.
                    container.DeleteFile(saveGameDescription.FileName);
                    // Derives the description name the same way as an overwriting save, and both
                    // files are deleted within one container.
                    container.DeleteFile(saveType + "SaveGameDescription" +
                        Path.GetFileNameWithoutExtension(saveGameDescription.FileName).Substring(saveType.Length + 8) + ".xml");
                }
            }
            catch
            {
                if (container != null)
                    container.Dispose();
            }

            // Update the game state descriptions.
            RefreshSaveGameDescriptions();

            // The refresh above runs even after a failed delete. Clearing the flag only after it
            // starts keeps WaitForActivity true across the hand-off.
            waitForFileOperation = false;
        }

        /// <summary>
        /// The full collection of game state descriptions.  Initialized by the RefreshSaveGameDescriptions method.
        /// </summary>
        public static List<SaveGameDescription> SaveGameDescriptions
        {
            get
            {
                // While no list exists, such as during a refresh, each call returns a new empty
                // list, so changes made to it are not kept.
                if (saveGameDescriptions != null)
                    return saveGameDescriptions;
                else
                    return new List<SaveGameDescription>();
            }
        }
        /// <summary>
        /// Refreshes the save as new / overwrite as well as the load list.
        /// </summary>
        /// <returns>Wether a device can be found to save to.</returns>
        public static bool RefreshSaveGameDescriptions()
        {
            if (!usingTitleLocation)
            {
                waitForRefresh = true;
                // Cleared before the device query, so readers see an empty list until the callback
                // fills it.
                saveGameDescriptions = null;
                bool success = FileManager.GetStorageDevice(RefreshSaveGameDescriptionsResult, false, true);
                return success; // method without title location doesn't set to true
            }
            else
            {
                RefreshSaveGameDescriptionsTitleLocation();
                return true; // always returns true
            }
        }
        /// <summary>
        /// Refreshes the title directory list.
        /// </summary>
        static void RefreshSaveGameDescriptionsTitleLocation()
        {
            // Create an empty list.

            saveGameDescriptions = new List<SaveGameDescription>();


            // Find its save game descriptions.
            string comparisionString = CalypsoHelper.GameConstants.Instance().TitleLocationSubfolder + saveType + "SaveGameDescription";
            // Matches any data file whose path contains the subfolder, prefix and
            // "SaveGameDescription", not only files that start with it.
            IEnumerable<string> files = FileManager.DataFiles.Where(
                fileName => fileName.Contains(comparisionString));

            // Add each serialized description description to our list.
            SaveGameDescription gameDescription;

            foreach (string file in files)
            {
                using (Stream stream = TitleContainer.OpenStream(file))
                {
                    try
                    {
                        gameDescription = saveGameDescriptionSerializer.Deserialize(stream) as SaveGameDescription;
                    }
                    catch
                    {
                        // Unreadable files still appear, as "CORRUPTED DATA" with no file name and
                        // the default timestamp, which puts them last after the reverse.
                        gameDescription = new SaveGameDescription();
                        gameDescription.ChapterName = "CORRUPTED DATA";
                    }


                    // If we have a valid object, add it to the list.
                    if (gameDescription != null)
                        saveGameDescriptions.Add(gameDescription);
                }
            }

            // Sort so we have it in ascending order.  .Reverse() makes it descending order.
            saveGameDescriptions.Sort(delegate(SaveGameDescription sgd1, SaveGameDescription sgd2)
            {
                return sgd1.Timestamp.CompareTo(sgd2.Timestamp);
            });
            saveGameDescriptions.Reverse();
        }
        /// <summary>
        /// This is almost always called after a save (so you'll get the correct buttons) if there's another method using this, make
        /// sure waitForRefreshCall is true.
        /// </summary>
        /// <param name="storageDevice"></param>
        static void RefreshSaveGameDescriptionsResult(StorageDevice storageDevice)
        {
            // With no device, the flag is cleared and the list stays null, so SaveGameDescriptions
            // reports an empty list.
            if (storageDevice == null || !storageDevice.IsConnected)
            {
                waitForRefresh = false;
                return;
            }

            StorageContainer container = null;
            try
            {
                // Open a storage container.
                using (container = Functions.OpenContainer(storageDevice))
                {
                    // Create an empty list.
                    saveGameDescriptions = new List<SaveGameDescription>();

                    // Find its save game descriptions.
                    string[] files = container.GetFileNames(saveType + "SaveGameDescription*.xml");

                    // Add each serialized description description to our list.
                    SaveGameDescription gameDescription;

                    foreach (string file in files)
                    {
                        using (Stream stream = container.OpenFile(file, FileMode.Open))
                        {
                            // Get a SaveGameDescription object.
                            try
                            {
                                gameDescription = saveGameDescriptionSerializer.Deserialize(stream) as SaveGameDescription;
                            }
                            catch
                            {
                                // Uses the same corrupted-entry handling as the title-location
                                // path.
                                gameDescription = new SaveGameDescription();
                                gameDescription.ChapterName = "CORRUPTED DATA";
                            }

                            // If we have a valid object, add it to the list.
                            if (gameDescription != null)
                                saveGameDescriptions.Add(gameDescription);
                        }
                    }

                    // Sort so we have it in ascending order.  .Reverse() makes it descending order.
                    saveGameDescriptions.Sort(delegate(SaveGameDescription sgd1, SaveGameDescription sgd2)
                    {
                        return sgd1.Timestamp.CompareTo(sgd2.Timestamp);
                    });
                    saveGameDescriptions.Reverse();
                }
            }
            catch
            {
                if (container != null)
                    container.Dispose();
            }
            // Cleared on every path, including failures, so WaitForActivity cannot stay stuck.
            waitForRefresh = false;
        }
        #endregion
    }
}
