/*
 * Builds and draws a flat, animated water surface. The constructor copies the description into the
 * grid bounds and counts, loads the sky cube map and calls GenerateModel. GenerateModel loads the
 * water effect, creates a row-major grid of vertices at waterHeight, links them as one triangle
 * strip in GPU buffers and randomizes two waves. Each Render call advances the accumulated time
 * and passes the camera matrices, camera position, offset and time to the effect before drawing.
 * The offset moves the plane on the GPU without regenerating geometry, and MinPos, MaxPos and
 * Center report bounds with it added.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WoGShared.Graphics
{
    public struct WoGWaterVertex
    {
        /// <summary>
        /// Two Vector3 fields of three 4-byte floats each give a 24-byte stride, which also sizes
        /// the vertex buffer and the stream stride in Render.
        /// </summary>
        public const int SizeOfVertexElementsInBytes = 3 * 4 * 2;
        public Vector3 Position;
        public Vector3 Normal;
       

        /// <summary>
        /// The position starts at byte 0 and the normal at byte 12, matching the field order of the
        /// struct.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 3 * 4, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0)
        };
    }
    public class WoGWater : IRenderObj
    {
        GraphicsDevice graphicsDevice;
        ContentManager contentManager;
        BaseCamera camera;

        float waterHeight;

        Vector3 offset = Vector3.Zero;
        /// <summary>
        /// Grid bounds in the XZ plane before the offset is applied: X holds world X and Y holds
        /// world Z.
        /// </summary>
        Vector2 minPos = new Vector2(0,0);
        Vector2 maxPos = new Vector2(0,0);
        /// <summary>
        /// Vertex counts along X and Z, not cell counts; the grid has (dimX-1)×(dimY-1) cells.
        /// </summary>
        int dimX = 1;
        int dimY = 1;

        float time;
        TextureCube cubeMapTexture;
        /// <summary>
        /// Static, so one switch turns debug drawing on or off for every water instance.
        /// </summary>
        public static bool DebugRender = false;

        WoGWaterVertex[] waterVertices;
        int[] waterIndices;
        Effect waterEffect;
        VertexDeclaration vertexDeclaration;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;
        EffectParameter viewEffectParam;
        EffectParameter projectionEffectParam;
        EffectParameter offsetEffectParam;
        EffectParameter timeEffectParam;
        EffectParameter cameraPosEffectParam;
        EffectParameter skyboxTextureEffectParam;

        public BaseCamera Camera { get { return camera; } set { camera = value; } }
        public Vector3 Offset { get { return offset; } set { offset = value; } }
        public float WaterHeight { get { return waterHeight; } set { waterHeight = value; } }
        /// <summary>
        /// Adds the offset's X and Z: bounds (-10,-10) with offset (5,0,3) give (-5,-7).
        /// </summary>
        public Vector2 MinPos { get { return new Vector2(minPos.X + offset.X, minPos.Y + offset.Z); } }
        public Vector2 MaxPos { get { return new Vector2(maxPos.X + offset.X, maxPos.Y + offset.Z); } }
        /// <summary>
        /// The midpoint of the bounds plus the offset, at waterHeight raised by offset.Y; the
        /// vertex positions in the buffers never change.
        /// </summary>
        public Vector3 Center { get { return new Vector3(0.5f * (minPos.X + maxPos.X) + offset.X, waterHeight + offset.Y, 0.5f * (minPos.Y + maxPos.Y) + offset.Z); } }
        public int DimX { get { return dimX; } }
        public int DimY { get { return dimY; } }
        public float Time { get { return time; } set { time = value; } }
        public TextureCube CubeMapTexture { get { return cubeMapTexture; } }
        public Effect WaterEffect { get { return waterEffect; } }

        public WoGWater(GraphicsDevice graphicsDevice, ContentManager contentManager, BaseCamera camera, WoGWaterDesc desc)
        {
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;
            this.camera = camera;
            
            //Drawer desc stuff
            waterHeight = desc.waterHeight;
            // The bounds extend half of desc.size on either side of desc.center: centre (0,0) with
            // size (20,20) gives bounds (-10,-10) to (10,10).
            minPos = desc.center - 0.5f * desc.size;
            maxPos = desc.center + 0.5f * desc.size;
            dimX = desc.dimX;
            dimY = desc.dimY;

            // Loaded before GenerateModel, because GenerateModel hands it to the effect's
            // SkyboxTexture parameter.
            cubeMapTexture = contentManager.Load<TextureCube>(desc.cubeMapTextureFilename);
            

            GenerateModel();
        }

        /// <summary>
        /// Moves the plane using an offset
        /// </summary>
        /// <param name="offset"></param>
        public void Move(Vector3 offset)
        {
            // Replaces the offset rather than adding to it, so repeated calls with the same value
            // do not accumulate.
            this.offset = offset;
        }

        /// <summary>
        /// Moves the center of the plane to the newCenter given, using Center as reference
        /// </summary>
        /// <param name="newCenter"></param>
        public void MoveTo(Vector3 newCenter)
        {
            // Center already includes the current offset, so adding the difference makes Center
            // equal newCenter; going from (0,0,0) to (10,2,0), the offset grows by (10,2,0).
            Vector3 diff = newCenter - Center;

            offset += diff;
        }

        public void SetLighting(Color ambientLight, WoGBasicDirectionalLightDesc light0, WoGBasicDirectionalLightDesc light1)
        {
            // Needs the effect loaded by GenerateModel, which the constructor has already run.
            waterEffect.Parameters["AmbientLight"].SetValue(ambientLight.ToVector4());
            if (light0.Active)
            {
                Vector3 Light0Dir = light0.Direction;
                // The light description is passed by value, so normalizing this copy leaves the
                // caller's direction untouched.
                Light0Dir.Normalize();
                waterEffect.Parameters["Light0Dir"].SetValue(Light0Dir);
                waterEffect.Parameters["Light0Col"].SetValue(light0.Color.ToVector4());
            }
            else
            {
                waterEffect.Parameters["Light0Dir"].SetValue(Vector3.Zero);
                waterEffect.Parameters["Light0Col"].SetValue(Vector4.Zero);
            }

            if (light1.Active)
            {
                Vector3 Light1Dir = light1.Direction;
                Light1Dir.Normalize();
                waterEffect.Parameters["Light1Dir"].SetValue(Light1Dir);
                waterEffect.Parameters["Light1Col"].SetValue(light1.Color.ToVector4());
            }
            else
            {
                waterEffect.Parameters["Light1Dir"].SetValue(Vector3.Zero);
                waterEffect.Parameters["Light1Col"].SetValue(Vector4.Zero);
            }
        }

        public void SetUpWaves()
        {
            // A new Random is created on each call, so every call, including the one at the end of
            // GenerateModel, picks fresh directions and amplitudes.
            Random rnd = new Random();

            //Wave 0
            Vector2 wave0Dir = new Vector2(0.5f + (float)rnd.NextDouble(), -0.5f + (float)rnd.NextDouble());
            // The wave 0 direction has X in [0.5,1.5) and Y in [-0.5,0.5) and is not normalized;
            // its amplitude falls in [0.25,0.5).
            waterEffect.Parameters["Wave0Dir"].SetValue(wave0Dir); 
            waterEffect.Parameters["Wave0Amplitude"].SetValue(0.25f + 0.25f * (float)rnd.NextDouble());
            waterEffect.Parameters["Wave0Speed"].SetValue(1.0f);
            waterEffect.Parameters["Wave0Frequency"].SetValue(1.0f);
            waterEffect.Parameters["Wave0Displacement"].SetValue(0.0f);
            
            //Wave 1
            Vector2 wave1Dir = new Vector2(-0.5f + (float)rnd.NextDouble(), 0.5f + (float)rnd.NextDouble());
            // The wave 1 direction has X in [-0.5,0.5) and Y in [0.5,1.5); its amplitude falls in
            // [0.15,0.3).
            waterEffect.Parameters["Wave1Dir"].SetValue(wave1Dir);
            waterEffect.Parameters["Wave1Amplitude"].SetValue(0.15f + 0.15f * (float)rnd.NextDouble());
            waterEffect.Parameters["Wave1Speed"].SetValue(0.8f);
            waterEffect.Parameters["Wave1Frequency"].SetValue(1.2f);
            waterEffect.Parameters["Wave1Displacement"].SetValue(0.0f);
        }

        protected void GenerateModel()
        {
            waterEffect = contentManager.Load<Effect>("Shaders/BasicWaterEffect");

            // The parameter handles that Render uses every frame are looked up once here; the cube
            // map, water colour, specular coefficient and technique are set once and not changed
            // later.
            viewEffectParam = waterEffect.Parameters["View"];
            projectionEffectParam = waterEffect.Parameters["Projection"];
            offsetEffectParam = waterEffect.Parameters["Offset"];
            timeEffectParam = waterEffect.Parameters["Time"];
            cameraPosEffectParam = waterEffect.Parameters["CameraPos"];
            skyboxTextureEffectParam = waterEffect.Parameters["SkyboxTexture"];
            skyboxTextureEffectParam.SetValue(cubeMapTexture);
            waterEffect.Parameters["WaterColor"].SetValue(new Color(0, 64, 128).ToVector4());


            waterEffect.Parameters["SpecularCoef"].SetValue(2.5f);
            waterEffect.CurrentTechnique = waterEffect.Techniques["WaterShader"];

            int numVertex = dimX * dimY;
            waterVertices = new WoGWaterVertex[numVertex];
            Vector2 pos = minPos;
            // Spacing between neighbouring vertices: bounds -10 to 10 with dimX 3 give incX 10 and
            // vertex X values -10, 0 and 10.
            float incX = (maxPos.X - minPos.X) / (dimX - 1);
            float incZ= (maxPos.Y - minPos.Y) / (dimY - 1);

            //Calculate vertices (positions)
            WoGWaterVertex vert;
            vert.Normal = Vector3.UnitY;
            for (int j = 0; j < dimY; ++j)
            {
                pos.X = minPos.X;
                for (int i = 0; i < dimX; ++i)
                {
                    vert.Position = new Vector3(pos.X, waterHeight, pos.Y);
                    // Row-major layout: vertex (i,j) sits at j*dimX+i, which the index loop and
                    // DrawDebug rely on.
                    waterVertices[j*dimX+i] = vert;
                    pos.X += incX;
                }
                pos.Y += incZ;
            }

            //Calculate indexes
            int numIndexes = (dimX - 1) * (dimY - 1) * 2 + 2 * (dimY - 1);
                //2 triangles per cell will "cell" being a square of 4 vertexes
                //2 extra vertexes per row: to get to the start, and to skip to the next row
            waterIndices = new int[numIndexes];
            // Each even row runs left to right and each odd row runs right to left. Where the strip
            // skips to the next row, the two joins (the column repeated) give degenerate triangles,
            // which draw nothing and keep the winding of the next row.
            int idx = 0; //Current number of indexes in the array
            // Each row pair writes 2*dimX indices, matching the 2*dimX*(dimY-1) allocated. For a
            // 3×3 grid the order is 3,0,4,1,5,2 then 5,8,4,7,3,6, which gives ten strip triangles,
            // of which (5,2,5) and (2,5,8) are degenerate.
            for (int j = 0; j < dimY - 1; ++j)
            {
                if (j % 2 == 0)
                {
                    // Even rows start with the vertex of the next row and then the current row, so
                    // each pair of indices adds one column to the strip.
                    waterIndices[idx++] = (j + 1) * dimX;
                    waterIndices[idx++] = j * dimX;
                    for (int i = 1; i < dimX; ++i) //1 because the first column is the two above
                    {
                        waterIndices[idx++] = (j + 1) * dimX + i;
                        waterIndices[idx++] = j * dimX + i;
                    }
                }
                else
                {
                    waterIndices[idx++] = j * dimX + dimX - 1;
                    waterIndices[idx++] = (j + 1) * dimX + dimX - 1;
                    for (int i = DimX - 2 /*-2 because the last column is the two above*/; i >= 0; --i)
                    {
                        waterIndices[idx++] = j * dimX + i;
                        waterIndices[idx++] = (j + 1) * dimX + i;
                    }
                }
            }


            vertexDeclaration = new VertexDeclaration(graphicsDevice, WoGWaterVertex.VertexElements);
            BufferUsage usage = BufferUsage.WriteOnly;
            
            vertexBuffer = new VertexBuffer(graphicsDevice, numVertex * WoGWaterVertex.SizeOfVertexElementsInBytes, usage);
            vertexBuffer.SetData<WoGWaterVertex>(waterVertices);

            // The 32-bit indices, 4 bytes each, match the int array copied in; the CPU-side arrays
            // are kept for the draw counts and for DrawDebug.
            indexBuffer = new IndexBuffer(graphicsDevice, sizeof(uint) * numIndexes, usage, IndexElementSize.ThirtyTwoBits);
            indexBuffer.SetData<int>(waterIndices);

            SetUpWaves();
        }

        public void Render(float elapsedInSecs)
        {
            // Time accumulates across calls and is sent to the effect as Time, so the value the
            // effect sees grows with each frame's elapsed seconds.
            time += elapsedInSecs;

            // Camera values are read afresh on every call, so camera changes show up without
            // notifying the water.
            viewEffectParam.SetValue(camera.ViewMatrix);
            projectionEffectParam.SetValue(camera.ProjMatrix);
            offsetEffectParam.SetValue(offset);
            timeEffectParam.SetValue(time);

            // Uses the virtual Pos, so an OrbitModelCamera supplies its computed position.
            cameraPosEffectParam.SetValue(camera.Pos);

            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, WoGWaterVertex.SizeOfVertexElementsInBytes);
            graphicsDevice.VertexDeclaration = vertexDeclaration;
            graphicsDevice.Indices = indexBuffer;

            waterEffect.Begin();
            foreach (EffectPass pass in waterEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // A triangle strip over n indices yields n-2 triangles, degenerate joins included.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, waterVertices.Length, 0, waterIndices.Length - 2);
                pass.End();
            }
            waterEffect.End();
            // Leaves the cull mode at counter-clockwise culling, the XNA default, for whatever is
            // drawn next.
            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
        }

        public void DrawDebug(DrawHelper drawer)
        {
            // Draws the grid edges as blue lines through the given DrawHelper, only when the
            // static DebugRender flag is set.
            if (DebugRender)
            {
                Color debugColor = Color.Blue;
                for (int j = 0; j < dimY - 1; ++j)
                {
                    for (int i = 0; i < dimX - 1; ++i)
                    {
                        int idx = dimX * j + i;
                        drawer.DrawLine(waterVertices[idx].Position, waterVertices[idx + 1].Position, debugColor); //horizontal line
                        drawer.DrawLine(waterVertices[idx].Position, waterVertices[idx + dimX].Position, debugColor); //vertical line
                    }
                }
            }
        }

        public ERenderState RenderState
        {
            get { return ERenderState.Rendering; }
        }
    }
}
