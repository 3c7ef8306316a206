// Stand-in of XNA 3.1: SpriteBatch. It draws no pixels; it lists what each batch drew, and at End adds that list
// to the frame when the back buffer is the target (no render target set). GraphicsDevice.Present() publishes the
// frame as LastFrame: one line per draw, "texture <name> <x>,<y> <w>x<h>" (the asset name, or <W>x<H> for a
// texture made in code, and the destination rectangle in pixels) or "text "<string>" <x>,<y>".
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        static List<string> frame = new List<string>();
        static IList<string> lastFrame = new List<string>().AsReadOnly();

        readonly List<string> batch = new List<string>();
        Matrix transform = Matrix.Identity;

        public SpriteBatch(GraphicsDevice graphicsDevice) : base(graphicsDevice) { }

        public static IList<string> LastFrame { get { return lastFrame; } }

        internal static void PublishFrame()
        {
            lastFrame = frame.AsReadOnly();
            frame = new List<string>();
        }

        public void Begin() { Begin(SpriteBlendMode.AlphaBlend); }

        public void Begin(SpriteBlendMode blendMode) { Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None); }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            Begin(blendMode, sortMode, stateMode, Matrix.Identity);
        }

        /// <summary>
        /// Blend, sort and state modes are ignored, so entries stay in call order, where XNA sorts
        /// for Texture, BackToFront and FrontToBack.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
        {
            transform = transformMatrix;
            batch.Clear();
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            AddTexture(texture, destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width, destinationRectangle.Height);
        }

        /// <summary>
        /// Source rectangle, rotation, origin and effects leave the entry unchanged here.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
                         float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            AddTexture(texture, destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width, destinationRectangle.Height);
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            AddTexture(texture, position.X, position.Y, texture.Width, texture.Height);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            AddText(text, position);
        }

        /// <summary>
        /// Scale and rotation are ignored, and characters the font lacks do not throw here, as they
        /// do in XNA when the font has no default character.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color,
                               float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            AddText(text, position);
        }

        public void End()
        {
            if (GraphicsDevice == null || GraphicsDevice.GetRenderTarget(0) == null)
                frame.AddRange(batch);
            batch.Clear();
        }

        void AddTexture(Texture2D texture, float x, float y, float w, float h)
        {
            if (texture.IsDisposed)
                throw new ObjectDisposedException("Texture2D");
            string name = texture.Name ?? texture.Width + "x" + texture.Height;
            batch.Add(string.Format(CultureInfo.InvariantCulture, "texture {0} {1},{2} {3}x{4}", name,
                Pixel(x * transform.M11 + y * transform.M21 + transform.M41),
                Pixel(x * transform.M12 + y * transform.M22 + transform.M42),
                Pixel(w * transform.M11), Pixel(h * transform.M22)));
        }

        void AddText(string text, Vector2 position)
        {
            batch.Add(string.Format(CultureInfo.InvariantCulture, "text \"{0}\" {1},{2}", text,
                Pixel(position.X * transform.M11 + position.Y * transform.M21 + transform.M41),
                Pixel(position.X * transform.M12 + position.Y * transform.M22 + transform.M42)));
        }

        static int Pixel(float value) { return (int)Math.Round(value); }
    }
}
