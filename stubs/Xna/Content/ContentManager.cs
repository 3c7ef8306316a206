// Stand-in of XNA 3.1: ContentManager loads RootDirectory/<asset>.xnb (uncompressed XNA 3.1 layout, see ContentReader)
// and caches each asset by name; a missing file throws ContentLoadException, as XNA does.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Unlike XNA's ContentManager, this class does not implement IDisposable, so Unload is its
    /// only way to dispose the loaded assets.
    /// </summary>
    public class ContentManager
    {
        readonly IServiceProvider serviceProvider;
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, string.Empty) { }

        /// <summary>
        /// A null serviceProvider is taken here, unlike XNA, which throws ArgumentNullException;
        /// loads then run with a null graphics device.
        /// </summary>
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            this.serviceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
                throw new ArgumentNullException("assetName");
            string key = assetName.Replace('\\', '/');
            object asset;
            if (!loaded.TryGetValue(key, out asset))
            {
                asset = ReadAsset(key);
                loaded[key] = asset;
            }
            if (!(asset is T))
                throw new ContentLoadException("Error loading \"" + assetName + "\". File contains " +
                    (asset == null ? "null" : asset.GetType().FullName) + " but trying to load as " + typeof(T).FullName + ".");
            return (T)asset;
        }

        public virtual void Unload()
        {
            foreach (object asset in loaded.Values)
            {
                IDisposable disposable = asset as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            loaded.Clear();
        }

        object ReadAsset(string assetName)
        {
            string path = Path.Combine(RootDirectory ?? string.Empty, assetName + ".xnb");
            if (!File.Exists(path))
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.",
                    new FileNotFoundException("File not found.", path));
            // The device is asked for at each load, since the game creates it after the ContentManager.
            IGraphicsDeviceService service = serviceProvider == null ? null
                : serviceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            try
            {
                using (ContentReader reader = new ContentReader(File.OpenRead(path), assetName,
                    service == null ? null : service.GraphicsDevice))
                    return reader.ReadAsset();
            }
            catch (Exception e) when (e is EndOfStreamException || e is IOException || e is InvalidCastException)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". " + e.Message, e);
            }
        }
    }
}
