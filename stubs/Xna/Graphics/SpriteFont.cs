// Stand-in of XNA 3.1: SpriteFont as read from an .xnb by ContentReader (glyphs, cropping, characters, line spacing,
// spacing, kerning, default character); MeasureString measures for real, as XNA does. Drawing is SpriteBatch's.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class SpriteFont
    {
        readonly Texture2D texture;
        readonly List<Rectangle> glyphs, cropping;
        readonly List<Vector3> kerning; // per character: A (left bearing), B (glyph width), C (right bearing)
        readonly Dictionary<char, int> indices = new Dictionary<char, int>();
        readonly ReadOnlyCollection<char> characters;
        char? defaultCharacter;

        internal SpriteFont(Texture2D texture, List<Rectangle> glyphs, List<Rectangle> cropping, List<char> characters,
            int lineSpacing, float spacing, List<Vector3> kerning, char? defaultCharacter)
        {
            this.texture = texture;
            this.glyphs = glyphs;
            this.cropping = cropping;
            this.characters = new ReadOnlyCollection<char>(characters);
            this.kerning = kerning;
            for (int i = 0; i < characters.Count; i++)
                indices[characters[i]] = i;
            LineSpacing = lineSpacing;
            Spacing = spacing;
            DefaultCharacter = defaultCharacter;
        }

        public ReadOnlyCollection<char> Characters { get { return characters; } }
        public int LineSpacing { get; set; }
        public float Spacing { get; set; }

        public char? DefaultCharacter
        {
            get { return defaultCharacter; }
            set
            {
                if (value.HasValue && !indices.ContainsKey(value.Value))
                    throw new ArgumentException("The font does not contain the default character '" + value.Value + "'.");
                defaultCharacter = value;
            }
        }

        // Width: per line, A + B + C of each character, Spacing between characters; height: LineSpacing per line.
        public Vector2 MeasureString(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (text.Length == 0)
                return Vector2.Zero;
            float width = 0, lineWidth = 0;
            int lines = 1;
            bool lineStart = true;
            foreach (char c in text)
            {
                if (c == '\r')
                    continue;
                if (c == '\n')
                {
                    width = Math.Max(width, lineWidth);
                    lineWidth = 0;
                    lines++;
                    lineStart = true;
                    continue;
                }
                Vector3 k = kerning[IndexOf(c)];
                if (!lineStart)
                    lineWidth += Spacing;
                lineStart = false;
                lineWidth += k.X + k.Y + k.Z;
            }
            return new Vector2(Math.Max(width, lineWidth), lines * LineSpacing);
        }

        int IndexOf(char c)
        {
            int index;
            if (indices.TryGetValue(c, out index) || (defaultCharacter.HasValue && indices.TryGetValue(defaultCharacter.Value, out index)))
                return index;
            throw new ArgumentException("The character '" + c + "' (0x" + ((int)c).ToString("x4") + ") is not in this font.", "text");
        }
    }
}
