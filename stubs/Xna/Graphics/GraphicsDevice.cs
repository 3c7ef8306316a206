// Stand-in of XNA 3.1: GraphicsDevice and its state (viewport, presentation parameters, render states, render
// targets, vertex streams, indices). It keeps what the code sets and draws no pixels; Present() publishes the
// list of what SpriteBatch drew onto the back buffer (SpriteBatch.LastFrame).
namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public class GraphicsDevice
    {
        readonly RenderTarget[] renderTargets = new RenderTarget[4];

        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            PresentationParameters = new PresentationParameters();
            RenderState = new RenderState();
            Vertices = new VertexStreamCollection();
            GraphicsDeviceCapabilities = new GraphicsDeviceCapabilities();
            ResizeBackBuffer(backBufferWidth, backBufferHeight);
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; private set; }
        public GraphicsDeviceCapabilities GraphicsDeviceCapabilities { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStreamCollection Vertices { get; private set; }
        public IndexBuffer Indices { get; set; }

        internal void ResizeBackBuffer(int w, int h)
        {
            PresentationParameters.BackBufferWidth = w;
            PresentationParameters.BackBufferHeight = h;
            Viewport = FullViewport(w, h);
        }

        static Viewport FullViewport(int w, int h)
        {
            return new Viewport { X = 0, Y = 0, Width = w, Height = h, MinDepth = 0.0f, MaxDepth = 1.0f };
        }

        // Setting a target (or null, the back buffer) on index 0 resets the viewport to its whole surface, as XNA does.
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            renderTargets[renderTargetIndex] = renderTarget;
            if (renderTargetIndex == 0)
                Viewport = renderTarget == null
                    ? FullViewport(PresentationParameters.BackBufferWidth, PresentationParameters.BackBufferHeight)
                    : FullViewport(renderTarget.Width, renderTarget.Height);
        }

        public RenderTarget GetRenderTarget(int renderTargetIndex)
        {
            return renderTargets[renderTargetIndex];
        }

        /// <summary>
        /// Nothing is cleared in this stub, unlike XNA, which fills the current render target with
        /// the color.
        /// </summary>
        public void Clear(Color color) { }

        /// <summary>
        /// Draws nothing and checks none of its arguments in this stub, where XNA draws the
        /// primitives from the array.
        /// </summary>
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }

        /// <summary>
        /// Also draws nothing here, where XNA draws from the set vertex streams and index buffer.
        /// </summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }

        public void Present()
        {
            SpriteBatch.PublishFrame();
        }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
    }

    public class GraphicsDeviceCapabilities
    {
        internal GraphicsDeviceCapabilities() { }

        /// <summary>
        /// A fixed count in this stub, where XNA reports the limit of the device in use.
        /// </summary>
        public int MaxPrimitiveCount { get { return 1048575; } }
    }

    public class RenderState
    {
        internal RenderState()
        {
            DepthBufferEnable = true;
            DepthBufferWriteEnable = true;
            CullMode = CullMode.CullCounterClockwiseFace;
        }

        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public CullMode CullMode { get; set; }
    }

    public class VertexStreamCollection
    {
        readonly VertexStream[] streams = { new VertexStream(), new VertexStream(), new VertexStream(), new VertexStream() };

        internal VertexStreamCollection() { }

        public VertexStream this[int index] { get { return streams[index]; } }
    }

    public class VertexStream
    {
        internal VertexStream() { }

        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vb;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }

    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        // Projects a point from object space to screen pixels (x, y) and depth (z in MinDepth..MaxDepth).
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = world * view * projection;
            float x = source.X * m.M11 + source.Y * m.M21 + source.Z * m.M31 + m.M41;
            float y = source.X * m.M12 + source.Y * m.M22 + source.Z * m.M32 + m.M42;
            float z = source.X * m.M13 + source.Y * m.M23 + source.Z * m.M33 + m.M43;
            float w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
            if (w != 0.0f)
            {
                x /= w;
                y /= w;
                z /= w;
            }
            return new Vector3((x + 1.0f) * 0.5f * Width + X, (1.0f - y) * 0.5f * Height + Y, z * (MaxDepth - MinDepth) + MinDepth);
        }
    }
}
