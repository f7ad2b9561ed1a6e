// Stand-in for the XNA Framework 3.1 storage: a device's OpenContainer(title) gives a container whose Path
// is the folder <root>/<title>, made on demand. The root is ORBITROID_STORAGE when set, else a folder under
// the user's local application data.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        internal StorageDevice() { }

        internal static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("ORBITROID_STORAGE");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SavedGames", "Orbitroid");
                return root;
            }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            if (string.IsNullOrEmpty(titleName))
                throw new ArgumentNullException("titleName");
            // A device here always exists and the folder is made on every open, so this
            // OpenContainer never throws StorageDeviceNotConnectedException as XNA's can when the
            // device is gone.
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(Root, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>The folder stays; nothing is held open.</summary>
        public void Dispose() { }
    }
}
