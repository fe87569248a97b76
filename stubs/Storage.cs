// Stands in for XNA 4.0's Microsoft.Xna.Framework.Storage (StorageDevice, StorageContainer), which
// MonoGame lacks. A storage device is a folder on disk and a container is a sub-folder named after
// its display name. Environment variables (read at each selector call):
//   XNA_STORAGE_DIR=<folder>    the device folder; default <LocalApplicationData>/XnaStorage
//                               (~/.local/share/XnaStorage on Linux)
//   XNA_STORAGE_NONE=1|true     the device selector is cancelled: EndShowSelector gives null
// The selector and container opening complete at once; callbacks run synchronously on the caller's thread.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using XnaStandIns;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        const string SelectorOperation = "ShowSelector";
        const string OpenContainerOperation = "OpenContainer";

        internal StorageDevice(string folder)
        {
            Folder = Path.GetFullPath(folder);
        }

        // The device's folder on disk.
        internal string Folder { get; }

        // The folder XNA_STORAGE_DIR names, or the default under the user's data folder.
        internal static string DefaultFolder()
        {
            string folder = Environment.GetEnvironmentVariable("XNA_STORAGE_DIR");
            if (!string.IsNullOrWhiteSpace(folder))
            {
                return folder;
            }
            string data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(string.IsNullOrEmpty(data) ? Path.GetTempPath() : data, "XnaStorage");
        }

        // Reachable when the folder exists or can be created.
        public bool IsConnected
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(Folder);
                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        // Bytes free to this user on the drive holding the folder (or its nearest existing parent); 0 if unknown.
        public long FreeSpace
        {
            get
            {
                string path = Folder;
                while (path != null && !Directory.Exists(path))
                {
                    path = Path.GetDirectoryName(path);
                }
                try
                {
                    return path == null ? 0 : new DriveInfo(path).AvailableFreeSpace;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
                {
                    return 0;
                }
            }
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            if (player < PlayerIndex.One || player > PlayerIndex.Four)
            {
                throw new ArgumentOutOfRangeException(nameof(player));
            }
            return BeginShowSelector(callback, state);
        }

        // No selector UI: picks the configured folder (or nothing, under XNA_STORAGE_NONE).
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            StorageDevice device = EnvironmentFlag.IsSet("XNA_STORAGE_NONE") ? null : new StorageDevice(DefaultFolder());
            return CompletedAsyncResult.Complete(SelectorOperation, device, null, callback, state);
        }

        // The chosen device, or null when the selector was cancelled.
        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return CompletedAsyncResult.End<StorageDevice>(result, SelectorOperation);
        }

        // Creates the container's sub-folder; a failure is rethrown by EndOpenContainer.
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException(nameof(displayName));
            }
            if (displayName.Trim().Length == 0)
            {
                throw new ArgumentException("A container needs a display name.", nameof(displayName));
            }
            StorageContainer container = null;
            Exception error = null;
            try
            {
                string folder = Path.Combine(Folder, SafeFolderName(displayName));
                Directory.CreateDirectory(folder);
                container = new StorageContainer(this, displayName, folder);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = e;
            }
            return CompletedAsyncResult.Complete(OpenContainerOperation, container, error, callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return CompletedAsyncResult.End<StorageContainer>(result, OpenContainerOperation);
        }

        // Replaces characters no common file system accepts in a folder name.
        static string SafeFolderName(string name)
        {
            var invalid = new HashSet<char>(Path.GetInvalidFileNameChars()) { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };
            char[] chars = name.Trim().ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (invalid.Contains(chars[i]) || char.IsControl(chars[i]))
                {
                    chars[i] = '_';
                }
            }
            string safe = new string(chars).TrimEnd('.', ' ');
            return safe.Length == 0 ? "_" : safe;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(StorageDevice device, string displayName, string folder)
        {
            StorageDevice = device;
            DisplayName = displayName;
            this.folder = folder;
        }

        public string DisplayName { get; }
        public StorageDevice StorageDevice { get; }
        public bool IsDisposed { get; private set; }

        public bool FileExists(string file) => File.Exists(PathOf(file));

        // Creates or truncates the file, creating its sub-folders.
        public Stream CreateFile(string file)
        {
            string path = PathOf(file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            string path = PathOf(file);
            if (mode != FileMode.Open && mode != FileMode.Truncate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            FileAccess access = mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite;
            return new FileStream(path, mode, access, FileShare.Read);
        }

        // A missing file is not an error.
        public void DeleteFile(string file)
        {
            File.Delete(PathOf(file));
        }

        public string[] GetFileNames() => GetFileNames("*");

        // Names relative to the container (as given in the pattern's folder part, if any).
        public string[] GetFileNames(string searchPattern)
        {
            if (searchPattern == null)
            {
                throw new ArgumentNullException(nameof(searchPattern));
            }
            string pattern = searchPattern.Replace('\\', '/');
            string subFolder = Path.GetDirectoryName(pattern) ?? string.Empty;
            string directory = subFolder.Length == 0 ? folder : PathOf(subFolder);
            CheckNotDisposed();
            if (!Directory.Exists(directory))
            {
                return new string[0];
            }
            string[] files = Directory.GetFiles(directory, Path.GetFileName(pattern));
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = Path.GetRelativePath(folder, files[i]);
            }
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        // Files are written straight to disk, so there is nothing to commit.
        public void Dispose()
        {
            IsDisposed = true;
        }

        // Full path of a file inside this container; '\' separators allowed, escaping the folder is not.
        string PathOf(string file)
        {
            CheckNotDisposed();
            if (string.IsNullOrWhiteSpace(file))
            {
                throw new ArgumentException("A file name is required.", nameof(file));
            }
            string path = Path.GetFullPath(Path.Combine(folder, file.Replace('\\', '/')));
            if (!path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                throw new ArgumentException("The path leaves the container: " + file, nameof(file));
            }
            return path;
        }

        void CheckNotDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(StorageContainer));
            }
        }
    }
}
