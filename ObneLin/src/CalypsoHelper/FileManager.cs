using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace CalypsoHelper
{
    /// <summary>
    /// Reads and writes XML files in two places: the title location (the game's own read-only
    /// files beside the executable) and the user's storage device, in the container named by
    /// GameConstants.SaveGameContainerName. The device is chosen through the storage selector,
    /// whose result is handed to the caller's callback from Update, on the game thread.
    /// </summary>
    public static class FileManager
    {
        static StorageDevice storageDevice;
        static IAsyncResult selectorResult;
        static Action<StorageDevice> selectorCallback;
        static bool callbackWithoutDevice;

        static List<string> contentFiles = new List<string>();
        static List<string> dataFiles = new List<string>();

        /// <summary>
        /// The built assets under the content root, by asset name ("Textures/logo").
        /// </summary>
        public static IEnumerable<string> ContentFiles
        {
            get { return contentFiles; }
        }

        /// <summary>
        /// The other files under the content root, as TitleContainer paths ("Content/test.xml").
        /// </summary>
        public static IEnumerable<string> DataFiles
        {
            get { return dataFiles; }
        }

        public static bool StorageDeviceSelected
        {
            get { return storageDevice != null; }
        }

        public static bool StorageDeviceConnected
        {
            get { return storageDevice != null && storageDevice.IsConnected; }
        }

        public static string DeviceTypeString
        {
            get { return StorageDeviceConnected ? "Hard Drive" : "No Storage Device"; }
        }

        /// <summary>
        /// Lists the files under the content root into ContentFiles and DataFiles.
        /// </summary>
        public static void LoadManifest(ContentManager content)
        {
            contentFiles.Clear();
            dataFiles.Clear();

            string root = Path.Combine(AppContext.BaseDirectory, content.RootDirectory);
            if (!Directory.Exists(root))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
                if (Path.GetExtension(file) == ".xnb")
                {
                    contentFiles.Add(Path.ChangeExtension(relative, null));
                }
                else
                {
                    dataFiles.Add(content.RootDirectory + "/" + relative);
                }
            }
        }

        /// <summary>
        /// Hands a finished storage selection to its callback.
        /// </summary>
        public static void Update()
        {
            if (selectorResult == null || !selectorResult.IsCompleted)
            {
                return;
            }

            storageDevice = StorageDevice.EndShowSelector(selectorResult);
            selectorResult = null;

            Action<StorageDevice> callback = selectorCallback;
            selectorCallback = null;
            if (callback != null && (storageDevice != null || callbackWithoutDevice))
            {
                callback(storageDevice);
            }
        }

        public static void SetStorageDevice()
        {
            SetStorageDevice(null, false, false);
        }

        /// <summary>
        /// Shows the storage selector to the lead controller (or to any player), and makes the
        /// chosen device, or none, the one used. The callback gets the device; with
        /// callbackWithoutDevice it is also called with null when none was chosen.
        /// Returns false when the selector can't be shown now.
        /// </summary>
        public static bool SetStorageDevice(Action<StorageDevice> callback, bool anyPlayer, bool callbackWithoutDevice)
        {
            if (selectorResult != null || Guide.IsVisible)
            {
                return false;
            }

            selectorCallback = callback;
            FileManager.callbackWithoutDevice = callbackWithoutDevice;
            selectorResult = anyPlayer
                ? StorageDevice.BeginShowSelector(null, null)
                : StorageDevice.BeginShowSelector(GameConstants.leadController, null, null);
            return true;
        }

        public static bool GetStorageDevice(Action<StorageDevice> callback)
        {
            return GetStorageDevice(callback, false, false);
        }

        public static bool GetStorageDevice(Action<StorageDevice> callback, bool anyPlayer)
        {
            return GetStorageDevice(callback, anyPlayer, false);
        }

        /// <summary>
        /// Calls back at once with the chosen device while it is connected; otherwise asks for
        /// one, as SetStorageDevice does.
        /// </summary>
        public static bool GetStorageDevice(Action<StorageDevice> callback, bool anyPlayer, bool callbackWithoutDevice)
        {
            if (StorageDeviceConnected)
            {
                callback(storageDevice);
                return true;
            }
            return SetStorageDevice(callback, anyPlayer, callbackWithoutDevice);
        }

        /// <summary>
        /// Says on screen whether the chosen device is there and how much room it has.
        /// </summary>
        public static void CheckStorageDevice()
        {
            if (storageDevice == null)
            {
                Text.DisplayMessage("No storage device selected.");
            }
            else if (!storageDevice.IsConnected)
            {
                Text.DisplayMessage("Storage device disconnected.");
            }
            else
            {
                Text.DisplayMessage("Storage device connected, " + storageDevice.FreeSpace + " bytes free.");
            }
        }

        public static bool FileExists(string fileName)
        {
            if (!StorageDeviceConnected)
            {
                return false;
            }
            using (StorageContainer container = Functions.OpenContainer(storageDevice))
            {
                return container.FileExists(fileName);
            }
        }

        /// <summary>
        /// Returns null when there is no device, no such file, or the file isn't a readable
        /// object of that type.
        /// </summary>
        public static object LoadFile(string fileName, Type type)
        {
            if (!StorageDeviceConnected)
            {
                return null;
            }
            using (StorageContainer container = Functions.OpenContainer(storageDevice))
            {
                if (!container.FileExists(fileName))
                {
                    return null;
                }
                using (Stream stream = container.OpenFile(fileName, FileMode.Open))
                {
                    return Deserialize(stream, type);
                }
            }
        }

        public static bool SaveFile(string fileName, object data)
        {
            if (!StorageDeviceConnected)
            {
                return false;
            }
            using (StorageContainer container = Functions.OpenContainer(storageDevice))
            {
                return SaveFile(fileName, data, container);
            }
        }

        public static bool SaveFile(string fileName, object data, StorageContainer container)
        {
            try
            {
                using (Stream stream = container.CreateFile(fileName))
                {
                    new XmlSerializer(data.GetType()).Serialize(stream, data);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a file shipped with the game ("Content/test.xml"); null when it is missing or
        /// unreadable.
        /// </summary>
        public static object LoadFromTitleLocation(string fileName, Type type)
        {
            try
            {
                using (Stream stream = TitleContainer.OpenStream(fileName))
                {
                    return Deserialize(stream, type);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes a file beside the game's own files, where LoadFromTitleLocation finds it.
        /// </summary>
        public static void SaveToTitleLocation(string fileName, object data)
        {
            string path = Path.Combine(AppContext.BaseDirectory, fileName.Replace('\\', '/'));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream stream = File.Create(path))
            {
                new XmlSerializer(data.GetType()).Serialize(stream, data);
            }
        }

        static object Deserialize(Stream stream, Type type)
        {
            try
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
