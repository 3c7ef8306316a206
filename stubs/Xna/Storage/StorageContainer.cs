// Stand-in of XNA 3.1's Microsoft.Xna.Framework.Storage.StorageContainer: a subfolder of the
// device's folder named after the title, created on opening. Path ends in a directory separator,
// since the game appends file names to it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string folder)
        {
            Directory.CreateDirectory(folder);
            Path = folder + System.IO.Path.DirectorySeparatorChar;
        }

        public string Path { get; private set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
