// Stand-in of XNA 3.1: the renderer's enums that the game names (surface formats, texture and buffer usages,
// shader profiles, primitive types, cull modes, vertex element kinds, sprite options).
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Unknown = -1, Color = 1 }
    public enum TextureUsage { None = 0, AutoGenerateMipMap = 1024 }
    public enum RenderTargetUsage { DiscardContents, PreserveContents, PlatformContents }
    public enum ShaderProfile { PS_1_1, PS_2_0, PS_3_0, VS_1_1, VS_2_0, VS_3_0 }
    public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }
    public enum CullMode { None = 1, CullClockwiseFace = 2, CullCounterClockwiseFace = 3 }
    public enum BufferUsage { None = 0, Points = 64, WriteOnly = 8 }
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }
    public enum VertexElementFormat { Single = 0, Vector2 = 1, Vector3 = 2, Vector4 = 3, Color = 4 }
    public enum VertexElementMethod { Default = 0 }
    public enum VertexElementUsage { Position = 0, Normal = 3, TextureCoordinate = 5, Color = 10 }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SaveStateMode { None, SaveState }
    public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 256 }
}
