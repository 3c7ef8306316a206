// Stand-in of XNA 3.1: graphics resources and textures. A Texture2D keeps a real Color pixel array for
// GetData/SetData; a RenderTarget2D's GetTexture() gives a blank texture of its size (nothing is drawn). A disposed
// resource is only marked so: SpriteBatch refuses to draw a disposed texture, as XNA does.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        internal GraphicsResource(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public string Name { get; set; }
        public bool IsDisposed { get; private set; }

        public void Dispose() { IsDisposed = true; }
    }

    public abstract class Texture : GraphicsResource
    {
        internal Texture(GraphicsDevice graphicsDevice) : base(graphicsDevice) { }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, 1, TextureUsage.None, SurfaceFormat.Color) { }

        /// <summary>
        /// numberLevels and usage are ignored and one level of pixels is kept, where XNA builds the
        /// number of mip levels asked.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
            : base(graphicsDevice)
        {
            Width = width;
            Height = height;
            Format = format;
            pixels = new Color[width * height];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public SurfaceFormat Format { get; private set; }

        public void GetData<T>(T[] data) where T : struct
        {
            CheckSize(data);
            // Only Color arrays copy here, as Array.Copy refuses other element types, while XNA
            // also accepts structs of the pixel's size such as uint.
            Array.Copy(pixels, data, pixels.Length);
        }

        public void SetData<T>(T[] data) where T : struct
        {
            CheckSize(data);
            Array.Copy(data, pixels, pixels.Length);
        }

        void CheckSize<T>(T[] data)
        {
            if (data == null || data.Length != pixels.Length)
                throw new ArgumentException("The size of the data passed in is too large or too small for this resource.");
        }
    }

    public class TextureCube : Texture
    {
        internal TextureCube(GraphicsDevice graphicsDevice, int size) : base(graphicsDevice) { Size = size; }

        public int Size { get; private set; }
    }

    public abstract class RenderTarget : GraphicsResource
    {
        internal RenderTarget(GraphicsDevice graphicsDevice, int width, int height) : base(graphicsDevice)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class RenderTarget2D : RenderTarget
    {
        Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : this(graphicsDevice, width, height, numberLevels, format, RenderTargetUsage.DiscardContents) { }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, RenderTargetUsage usage)
            : base(graphicsDevice, width, height) { }

        public Texture2D GetTexture()
        {
            if (texture == null)
                texture = new Texture2D(GraphicsDevice, Width, Height);
            return texture;
        }
    }
}
