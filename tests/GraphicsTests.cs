using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using WoGShared.Graphics;
using Xunit;

namespace Tests
{
    public class GraphicsTests
    {
        /// <summary>A 1280x720 device as the program makes it, and a content manager over the output folder's Content.</summary>
        static GraphicsDevice Device(out ContentManager content)
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Game game = new Game();
            GraphicsDeviceManager graphics = new GraphicsDeviceManager(game);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.ApplyChanges();
            content = game.Content;
            content.RootDirectory = "Content";
            return graphics.GraphicsDevice;
        }

        [Fact]
        public void TheCamerasMatricesPutTextAtTheProjectedPoints()
        {
            ContentManager content;
            GraphicsDevice device = Device(out content);
            SpriteFont font = content.Load<SpriteFont>("Fonts/ToonFont18");

            // The map's camera: an orthographic view of 1280x720 world units centred on (100, 50).
            OrthographicCamera map = new OrthographicCamera();
            map.SetCamera(new Vector3(100, 50, 0), 1280, 720);
            // The globe's camera: 20 units from the origin, then orbited a quarter turn to the +X side.
            OrbitModelCamera globe = new OrbitModelCamera(20, 0, 0, Vector3.Zero);
            globe.Orbit(MathHelper.PiOver2, 0);
            Assert.Equal(20, globe.Pos.X, 3);
            Assert.Equal(0, globe.Pos.Z, 3);

            Text3DRenderManager text = new Text3DRenderManager(device);
            text.Begin();
            text.RenderText(new Text3DDescriptor("centre", new Vector3(100, 50, 0), font, Color.White, map));
            text.RenderText(new Text3DDescriptor("corner", new Vector3(100 - 640, 50 + 360, 0), font, Color.White, map));
            text.RenderText(new Text3DDescriptor("focus", Vector3.Zero, font, Color.White, globe));
            text.RenderText(new Text3DDescriptor("behind", new Vector3(0, 0, 5), font, Color.White, globe));
            text.End();
            device.Present();

            Assert.Equal(new[] { "text \"centre\" 640,360", "text \"corner\" 0,0", "text \"focus\" 640,360" },
                new[] { SpriteBatch.LastFrame[0], SpriteBatch.LastFrame[1], SpriteBatch.LastFrame[2] });
            // Seen from +X, +Z lies to the left of the focus, at the same height.
            Assert.StartsWith("text \"behind\" ", SpriteBatch.LastFrame[3]);
            string[] xy = SpriteBatch.LastFrame[3].Split(' ')[2].Split(',');
            Assert.True(int.Parse(xy[0]) < 640);
            Assert.Equal("360", xy[1]);
        }

        static float Apart(Vector3 a, Vector3 b)
        {
            return (float)Math.Sqrt(Vector3.Dot(a - b, a - b));
        }

        [Fact]
        public void TheCamerasOrbitTheirFocusAndCentreBelowTheirCorner()
        {
            // The map's 1280x720 view whose top-left corner is (-540, 410) is centred below and right of it.
            Assert.Equal(new Vector3(100, 50, 0), new OrthographicCamera().GetCenter(new Vector3(100 - 640, 50 + 360, 0), 1280, 720));
            // A globe focused on (5, 0, 0) orbits it: a quarter turn puts the camera 20 units to its +X side.
            OrbitModelCamera globe = new OrbitModelCamera(20, 0, 0, new Vector3(5, 0, 0));
            globe.Orbit(MathHelper.PiOver2, 0);
            Assert.True(Apart(new Vector3(25, 0, 0), globe.Pos) < 0.001f, globe.Pos.ToString());
            // Pitching on past half a turn keeps on turning the same way.
            OrbitModelCamera over = new OrbitModelCamera(20, 0, 3.0f, Vector3.Zero);
            over.Orbit(0, 0.3f);
            Vector3 expected = new OrbitModelCamera(20, 0, 3.3f, Vector3.Zero).Pos;
            Assert.True(Apart(expected, over.Pos) < 0.001f, over.Pos + " " + expected);
        }

        [Fact]
        public void DrawHelperAndWaterRenderThroughTheRenderer()
        {
            ContentManager content;
            GraphicsDevice device = Device(out content);
            OrbitModelCamera camera = new OrbitModelCamera(20, 0, 0.5f, Vector3.Zero);

            DrawHelper drawer = new DrawHelper();
            drawer.LoadContent(device, content);
            drawer.DrawAABox(new Vector3(-1, -1, -1), new Vector3(1, 1, 1), Color.Red);
            drawer.DrawCircle(Vector3.Zero, 2, 16, Color.Blue);
            drawer.DrawTextLine("first");
            drawer.DrawTextLine("second", Color.Yellow);
            drawer.Render(device, camera);
            device.Present();
            Assert.Equal(new[] { "text \"first\" 10,10", "text \"second\" 10,22" }, SpriteBatch.LastFrame);
            // What was drawn is drawn once.
            drawer.Render(device, camera);
            device.Present();
            Assert.Empty(SpriteBatch.LastFrame);
            // A capsule slanted towards the viewer still has all its points at its radius from its ends.
            drawer.DrawCapsule(Vector3.Zero, new Vector3(0, 3, 3), 2, 8, 3, Color.Green);
            List<Line3DDesc> lines = (List<Line3DDesc>)typeof(DrawHelper).GetField("line3DDescBuffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(drawer);
            foreach (Vector3 p in lines.SelectMany(l => new[] { l.iniPos, l.endPos }))
                Assert.Equal(2, Math.Min(Apart(p, Vector3.Zero), Apart(p, new Vector3(0, 3, 3))), 3);
            drawer.EmptyBuffers();

            // The water needs a sky cube map, which no part of the game has: a 1x1 one is written for it.
            string folder = Path.Combine(Path.GetTempPath(), "water-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Shaders"));
            File.Copy(Path.Combine("Content", "Shaders", "BasicWaterEffect.xnb"), Path.Combine(folder, "Shaders", "BasicWaterEffect.xnb"));
            using (BinaryWriter xnb = new BinaryWriter(File.Create(Path.Combine(folder, "Sky.xnb"))))
            {
                xnb.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'w', 4, 0 });
                xnb.Write(0u);
                xnb.Write((byte)1);
                xnb.Write("Microsoft.Xna.Framework.Content.TextureCubeReader");
                xnb.Write(0);
                xnb.Write((byte)0);
                xnb.Write((byte)1);
                xnb.Write(1);
                xnb.Write(1u);
                xnb.Write(1u);
                for (int face = 0; face < 6; face++)
                {
                    xnb.Write(4u);
                    xnb.Write(0xFF804020u);
                }
            }
            WoGWaterDesc desc = new WoGWaterDesc();
            desc.size = new Vector2(10, 10);
            desc.dimX = 11;
            desc.dimY = 11;
            desc.cubeMapTextureFilename = "Sky";
            WoGWater water = new WoGWater(device, new ContentManager(null, folder), camera, desc);
            water.Render(1.0f / 60);
            Assert.Equal(CullMode.CullCounterClockwiseFace, device.RenderState.CullMode);
            Assert.Equal(24, device.Vertices[0].VertexStride);
            Assert.NotNull(device.Indices);
            // The strip covers each of the 10x10 cells with two triangles facing up, and draws nothing else.
            int[] strip = (int[])typeof(IndexBuffer).GetProperty("Data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(device.Indices);
            HashSet<string> halves = new HashSet<string>();
            for (int t = 0; t + 2 < strip.Length; t++)
            {
                int[] v = { strip[t], strip[t + 1], strip[t + 2] };
                int up = (v[1] / 11 - v[0] / 11) * (v[2] % 11 - v[0] % 11) - (v[1] % 11 - v[0] % 11) * (v[2] / 11 - v[0] / 11);
                if (up == 0)
                    continue;
                Assert.Equal(t % 2 == 0 ? -1 : 1, up);
                Assert.True(v.Max(i => i / 11) - v.Min(i => i / 11) == 1 && v.Max(i => i % 11) - v.Min(i => i % 11) == 1);
                halves.Add(string.Join(",", v.OrderBy(i => i)));
            }
            Assert.Equal(200, halves.Count);
            Directory.Delete(folder, true);
        }
    }
}
