// Stand-in of XNA 3.1: ContentReader reads an uncompressed XNA 3.1 .xnb file (header, type reader list, primary object)
// and builds Texture2D (Color pixels), SpriteFont (real metrics), and plain stand-ins of Effect, TextureCube, Model, Song.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    internal sealed class ContentReader : BinaryReader
    {
        const string Readers = "Microsoft.Xna.Framework.Content.";
        readonly string assetName;
        readonly GraphicsDevice device;
        string[] readerNames;

        internal ContentReader(Stream stream, string assetName, GraphicsDevice device) : base(stream, Encoding.UTF8)
        {
            this.assetName = assetName;
            this.device = device;
        }

        internal object ReadAsset()
        {
            byte[] magic = ReadBytes(4);
            // The fourth byte, the target platform, is not checked here, while XNA refuses a file
            // built for another platform.
            if (magic.Length < 4 || magic[0] != 'X' || magic[1] != 'N' || magic[2] != 'B')
                throw Fail("not an .xnb file");
            if (ReadByte() != 4)
                throw Fail("not an XNA 3.1 .xnb file");
            if ((ReadByte() & 0x80) != 0)
                throw Fail("compressed .xnb files are not read by this stand-in");
            ReadUInt32(); // total file size
            readerNames = new string[Read7BitEncodedInt()];
            for (int i = 0; i < readerNames.Length; i++)
            {
                readerNames[i] = ReaderKey(ReadString());
                ReadInt32(); // reader version
            }
            if (Read7BitEncodedInt() != 0)
                throw Fail("shared resources are not read by this stand-in");
            return ReadObject<object>();
        }

        // "Name, Assembly..." -> "Name"; "ListReader`1[[Elem, Assembly...]], ..." -> "ListReader`1[[Elem]]".
        static string ReaderKey(string name)
        {
            int generic = name.IndexOf("`1[[", StringComparison.Ordinal);
            if (generic >= 0)
            {
                string element = name.Substring(generic + 4);
                int end = element.IndexOfAny(new[] { ',', ']' });
                return name.Substring(0, generic + 4) + (end >= 0 ? element.Substring(0, end) : element) + "]]";
            }
            int comma = name.IndexOf(',');
            return (comma >= 0 ? name.Substring(0, comma) : name).Trim();
        }

        T ReadObject<T>()
        {
            int index = Read7BitEncodedInt();
            if (index == 0)
                return default(T);
            if (index > readerNames.Length)
                throw Fail("type reader index " + index + " out of range");
            object result = ReadWith(readerNames[index - 1]);
            GraphicsResource resource = result as GraphicsResource;
            if (resource != null)
                resource.Name = assetName;
            return (T)result;
        }

        object ReadWith(string reader)
        {
            switch (reader)
            {
                case Readers + "Texture2DReader": return ReadTexture2D();
                case Readers + "SpriteFontReader":
                    return new SpriteFont(ReadObject<Texture2D>(), ReadObject<List<Rectangle>>(), ReadObject<List<Rectangle>>(),
                        ReadObject<List<char>>(), ReadInt32(), ReadSingle(), ReadObject<List<Vector3>>(),
                        ReadBoolean() ? ReadChar() : (char?)null);
                case Readers + "ListReader`1[[Microsoft.Xna.Framework.Rectangle]]":
                    return ReadList(() => new Rectangle(ReadInt32(), ReadInt32(), ReadInt32(), ReadInt32()));
                case Readers + "ListReader`1[[System.Char]]": return ReadList(ReadChar);
                case Readers + "ListReader`1[[Microsoft.Xna.Framework.Vector3]]":
                    return ReadList(() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle()));
                case Readers + "EffectReader":
                    ReadBytes(ReadInt32()); // compiled effect code, not run by the stand-in
                    return new Effect(device);
                case Readers + "TextureCubeReader":
                    ReadInt32(); // surface format
                    int size = (int)ReadUInt32();
                    int mips = (int)ReadUInt32();
                    for (int i = 0; i < 6 * mips; i++)
                        ReadBytes((int)ReadUInt32());
                    // The face data read above is dropped, so the cube has its size but no pixels,
                    // unlike XNA, which fills it from the file.
                    return new TextureCube(device, size);
                // No model data is read, where XNA builds meshes, bones and effects from it; the
                // rest of the file is left unread.
                case Readers + "ModelReader": return new Model();
                case Readers + "SongReader":
                    ReadString(); // file name of the music stream, not played by the stand-in
                    return new Song(assetName, TimeSpan.FromMilliseconds(ReadInt32()));
                default: throw Fail("no type reader for " + reader);
            }
        }

        Texture2D ReadTexture2D()
        {
            if (ReadInt32() != 1)
                throw Fail("only SurfaceFormat.Color textures are read by this stand-in");
            int width = (int)ReadUInt32(), height = (int)ReadUInt32(), mips = (int)ReadUInt32();
            byte[] bytes = ReadBytes((int)ReadUInt32());
            if (bytes.Length != width * height * 4)
                throw Fail("texture data has " + bytes.Length + " bytes for " + width + "x" + height);
            // Lower mip levels are read and dropped, so the texture holds only the top level,
            // where XNA keeps every level.
            for (int i = 1; i < mips; i++)
                ReadBytes((int)ReadUInt32());
            Color[] pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++) // stored B, G, R, A
                pixels[i] = new Color(bytes[4 * i + 2], bytes[4 * i + 1], bytes[4 * i], bytes[4 * i + 3]);
            Texture2D texture = new Texture2D(device, width, height);
            texture.SetData(pixels);
            return texture;
        }

        List<T> ReadList<T>(Func<T> readElement)
        {
            int count = ReadInt32();
            List<T> list = new List<T>(count);
            for (int i = 0; i < count; i++)
                list.Add(readElement());
            return list;
        }

        ContentLoadException Fail(string why)
        {
            return new ContentLoadException("Error loading \"" + assetName + "\". " + why + ".");
        }
    }
}
