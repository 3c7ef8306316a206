// Stand-in of XNA 3.1: Color (namespace Microsoft.Xna.Framework.Graphics in 3.1), a colour packed as
// 0xAARRGGBB in a uint, with the constructors, conversions and named colours the game calls.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        private uint packedValue;

        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }
        public Color(byte r, byte g, byte b, byte a) { packedValue = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b; }
        public Color(float r, float g, float b) : this(ToByte(r), ToByte(g), ToByte(b), (byte)255) { }
        public Color(Vector3 vector) : this(vector.X, vector.Y, vector.Z) { }
        public Color(Vector4 vector) : this(ToByte(vector.X), ToByte(vector.Y), ToByte(vector.Z), ToByte(vector.W)) { }

        private Color(uint packedValue) { this.packedValue = packedValue; }

        private static byte ToByte(float value)
        {
            value = value > 1f ? 1f : (value < 0f ? 0f : value);
            return (byte)Math.Round(value * 255f);
        }

        public uint PackedValue { get { return packedValue; } set { packedValue = value; } }
        public byte A { get { return (byte)(packedValue >> 24); } }
        public byte R { get { return (byte)(packedValue >> 16); } }
        public byte G { get { return (byte)(packedValue >> 8); } }
        public byte B { get { return (byte)packedValue; } }

        public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }
        public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

        public static Color TransparentBlack { get { return new Color(0x00000000u); } }
        public static Color Black { get { return new Color(0xFF000000u); } }
        public static Color White { get { return new Color(0xFFFFFFFFu); } }
        public static Color Gray { get { return new Color(0xFF808080u); } }
        public static Color LightGray { get { return new Color(0xFFD3D3D3u); } }
        public static Color Red { get { return new Color(0xFFFF0000u); } }
        public static Color DarkRed { get { return new Color(0xFF8B0000u); } }
        public static Color Crimson { get { return new Color(0xFFDC143Cu); } }
        public static Color OrangeRed { get { return new Color(0xFFFF4500u); } }
        public static Color Orange { get { return new Color(0xFFFFA500u); } }
        public static Color Yellow { get { return new Color(0xFFFFFF00u); } }
        public static Color Green { get { return new Color(0xFF008000u); } }
        public static Color Blue { get { return new Color(0xFF0000FFu); } }
        public static Color DarkBlue { get { return new Color(0xFF00008Bu); } }
        public static Color BlueViolet { get { return new Color(0xFF8A2BE2u); } }
        public static Color Pink { get { return new Color(0xFFFFC0CBu); } }

        public static bool operator ==(Color a, Color b) { return a.packedValue == b.packedValue; }
        public static bool operator !=(Color a, Color b) { return a.packedValue != b.packedValue; }

        public bool Equals(Color other) { return packedValue == other.packedValue; }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return packedValue.GetHashCode(); }
        public override string ToString()
        {
            CultureInfo c = CultureInfo.CurrentCulture;
            return string.Format(c, "{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A);
        }
    }
}
