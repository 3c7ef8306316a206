// Stand-in of XNA 3.1's Microsoft.Xna.Framework.Storage.StorageDevice: a folder of this machine,
// named by the environment variable XNA_STORAGE_DIR, else "Storage" beside the program. Always
// connected; its free space is that of the disk holding the folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        readonly string folder;

        internal StorageDevice()
        {
            folder = Environment.GetEnvironmentVariable("XNA_STORAGE_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = System.IO.Path.Combine(AppContext.BaseDirectory, "Storage");
            Directory.CreateDirectory(folder);
        }

        public bool IsConnected
        {
            get { return true; }
        }

        public long FreeSpace
        {
            get { return new DriveInfo(folder).AvailableFreeSpace; }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(System.IO.Path.Combine(folder, titleName));
        }
    }
}
