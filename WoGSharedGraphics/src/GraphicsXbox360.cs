/*
 * Collects debug geometry and text into lists during a frame, draws them all in one Render call,
 * and then clears the lists. Shape helpers for circles, capsules, boxes and points break each
 * shape into line segments that pass through DrawLine, which enforces a line cap, while triangles
 * and text are queued directly. Render takes a camera whose view and projection matrices feed a
 * vertex-colored BasicEffect, and it initializes itself if LoadContent never ran, though text
 * drawing needs the font and SpriteBatch that only LoadContent creates. A free camera rebuilds its
 * matrices from yaw, pitch and position. A separate manager projects world points to the screen to
 * draw text through a SpriteBatch, and the remaining enums, interface and structs are shared
 * descriptor types.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WoGShared.Graphics
{
	/// <summary>
	/// Every Draw call only appends to a list, and nothing reaches the screen until Render consumes
	/// and clears the lists; items queued but never rendered stay until EmptyBuffers.
	/// </summary>
	public class DrawHelper
	{
		public bool Initialized { get { return initialized; } }

		public bool UseDepthBuffer { get { return useDepthBuffer; } set { useDepthBuffer = value; } }

		public SpriteFont Font { get { return font; } }

		public DrawHelper()
		{
			// These capacities only size the lists up front and the lists grow as needed; only the
			// line list is bounded, by maxLineCapacity in DrawLine.
			line3DDescBuffer = new List<Line3DDesc>(128);
			posTextDescBuffer = new List<PosText2DDesc>(64);
			triangleDescBuffer = new List<TriangleDesc>(64);
			textLineDescBuffer = new List<TextLineDesc>(32);

			initialized = false;

			useDepthBuffer = true;
		}

		public void LoadContent(GraphicsDevice graphics, ContentManager content)
		{
			try
			{
				// If loading the font or creating the SpriteBatch throws, the exception is
				// swallowed and font or textSpriteBatch stays null, but Init still runs so lines
				// and triangles can render.
				font = content.Load<SpriteFont>("Fonts/CourierNewFont");
				textSpriteBatch = new SpriteBatch(graphics);
			}
			catch (Exception) { }

			Init(graphics);
		}

		public void Render(GraphicsDevice device, BaseCamera camera)
		{
			//	Make sure that we have been initialized
			if (!Initialized)
				Init(device);

			//	This needs to be reseted after drawing a SpriteBatch
			bool oldDepthBufferEnable = device.RenderState.DepthBufferEnable;
			// With useDepthBuffer false, lines and triangles draw over scene geometry regardless
			// of depth; the previous setting is put back at the end of Render.
			device.RenderState.DepthBufferEnable = useDepthBuffer;

			//	Get the maximum number of primitives we can draw in one call
			int maxPrimitives = device.GraphicsDeviceCapabilities.MaxPrimitiveCount;

			//	Setup effects
			device.VertexDeclaration = vertexDeclaration;
			// The effect uses the camera's view and projection with an identity world, so queued
			// positions are world coordinates.
			SetUpViewPoint(camera);
			basicEffect.Begin();

			//	For each effect
			foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
			{
				pass.Begin();

				//	LINES
				if (line3DDescBuffer.Count > 0)
				{
					//	Copy lines into vertex buffer
					VertexPositionColor[] vertexBuffer = new VertexPositionColor[line3DDescBuffer.Count * 2];

					int i = 0;
					foreach (Line3DDesc desc in line3DDescBuffer)
					{
						vertexBuffer[i] = new VertexPositionColor(desc.iniPos, desc.color);
						vertexBuffer[i + 1] = new VertexPositionColor(desc.endPos, desc.color);

						i += 2;
					}

					//	Draw vertices from vertex buffer in batches
					int offset = 0;
					// Batching keeps each call within the device's primitive limit. Example: 70000
					// lines with a limit of 65535 draw 65535 lines starting at vertex 0, then 4465
					// lines starting at vertex 131070, since each line uses two vertices.
					while(offset < line3DDescBuffer.Count)
					{
						int primitiveCount = Math.Min(line3DDescBuffer.Count - offset, maxPrimitives);
						device.DrawUserPrimitives(PrimitiveType.LineList, vertexBuffer, offset * 2, primitiveCount);

						offset += primitiveCount;
					}

					// Clearing here means lines must be queued again every frame to stay visible.
					line3DDescBuffer.Clear();
				}

				//	TRIANGLES
				if (triangleDescBuffer.Count > 0)
				{
					//	Copy triangles into vertex buffer
					VertexPositionColor[] vertexBuffer = new VertexPositionColor[triangleDescBuffer.Count * 3];

					int i = 0;
					foreach (TriangleDesc desc in triangleDescBuffer)
					{
						vertexBuffer[i] = new VertexPositionColor(desc.p0, desc.color);
						vertexBuffer[i + 1] = new VertexPositionColor(desc.p1, desc.color);
						vertexBuffer[i + 2] = new VertexPositionColor(desc.p2, desc.color);

						i += 3;
					}

					//	Draw vertices from vertex buffer in batches
					int offset = 0;
					while (offset < triangleDescBuffer.Count)
					{
						int primitiveCount = Math.Min(triangleDescBuffer.Count - offset, maxPrimitives);
						// Same batching as for lines, but with three vertices per triangle, so the
						// starting vertex is offset * 3.
						device.DrawUserPrimitives(PrimitiveType.TriangleList, vertexBuffer, offset * 3, primitiveCount);

						offset += primitiveCount;
					}

					triangleDescBuffer.Clear();
				}

				//	TEXT IN 3D WPOINT
				if (posTextDescBuffer.Count > 0)
				{
					// desc.pos is passed straight to DrawString as screen coordinates; nothing
					// here projects it from world space.
					textSpriteBatch.Begin();

					foreach (PosText2DDesc desc in posTextDescBuffer)
						textSpriteBatch.DrawString(font, desc.str, desc.pos, desc.color);

					posTextDescBuffer.Clear();

					textSpriteBatch.End();
				}

				//	TEXT LINES IN 2D
				if (textLineDescBuffer.Count > 0)
				{
					textSpriteBatch.Begin();

					// Lines stack downward from (10,10) by TextLineHeight, so the third queued
					// line is drawn at Y = 10 + 2 * 12 = 34.
					Vector2 linePos = new Vector2(TextLineInitX, TextLineInitY);
					foreach (TextLineDesc desc in textLineDescBuffer)
					{
						textSpriteBatch.DrawString(font, desc.str, linePos, desc.color);
						linePos.Y += TextLineHeight;
					}

					textLineDescBuffer.Clear();

					textSpriteBatch.End();
				}

				pass.End();
			}

			basicEffect.End();

			//	Restore old value
			device.RenderState.DepthBufferEnable = oldDepthBufferEnable;
		}

		public void DrawLine(Vector3 iniPos, Vector3 endPos, Color col)
		{
			DrawLine(new Line3DDesc(iniPos, endPos, col));
		}

		public void DrawLine(Line3DDesc desc)
		{
			// Once the list holds maxLineCapacity lines, further lines are dropped without notice
			// until Render or EmptyBuffers clears it; every shape helper goes through here, so a
			// large shape can end up partly drawn.
			if (line3DDescBuffer.Count >= maxLineCapacity)
				return;

			line3DDescBuffer.Add(desc);
		}

		/// <summary>
		/// WARNING: Currently not implemented
		/// </summary>
		public void DrawArrow(Vector3 iniPos, Vector3 endPos, Color col, float arrowProp)
		{
			DrawLine(iniPos, endPos, col);
		}

		/// <summary>
		/// Builds a wireframe capsule from two hemispheres, upPoints around endPoint and downPoints
		/// around iniPoint, joined by straight side lines. iniPoint and endPoint must differ so
		/// that the axis has a direction to normalize.
		/// </summary>
		public void DrawCapsule(Vector3 iniPoint, Vector3 endPoint, float radius, int nWidthPoints, int nHeightPoints, Color color)
		{
			//	At least 3 for the width and 2 for the height are needed
			if (nWidthPoints <= 3 || nHeightPoints < 2)
				return;

			//	Create new coordinate system:
			//	We will call each dir X', Y' and Z'
			//	Going upwards
			Vector3 upDir = endPoint - iniPoint; upDir.Normalize();
			//	Take any vector not aligned with the "up" one
			Vector3 rDir = Math.Abs(Vector3.Dot(upDir, Vector3.Forward)) < 0.99999f ? Vector3.Cross(upDir, Vector3.Forward) : Vector3.Cross(upDir, Vector3.Right); rDir.Normalize();
			//	Generate X' and Y' as orthonormal vectors
			Vector3 uDir = Vector3.Cross(upDir, rDir);

			//	Step along the width
			Vector3[] upPoints = new Vector3[nWidthPoints * nHeightPoints]; //	row-major ordering
			// Both grids are row-major: row h is a latitude ring, column w is a longitude, and the
			// index is h * nWidthPoints + w.
			Vector3[] downPoints = new Vector3[nWidthPoints * nHeightPoints]; //	row-major ordering
			// Row 0 has horizRad 0 and vertRad radius, which is the pole; the last row has
			// horizRad radius and vertRad 0, the ring at the cylinder end. With nHeightPoints 3,
			// row 1 sits at 45 degrees, where both radii are radius * 0.707.
			for (int h = 0; h < nHeightPoints; ++h)
			{
				//	Vertical step (along height), in [0,1]
				float vertStep = (float)h / (nHeightPoints - 1);
				//	Horizontal radius
				float horizRad = radius * (float)Math.Sin(MathHelper.PiOver2 * vertStep);
				//	Vertical radius
				float vertRad = radius * (float)Math.Cos(MathHelper.PiOver2 * vertStep);
				// horizStep divides by nWidthPoints - 1, so the first and last columns land on
				// angles 0 and 2π, the same point, and each ring closes; with 5 points the angles
				// are 0, 90, 180, 270 and 360 degrees.
				for (int w = 0; w < nWidthPoints; ++w)
				{
					//	Horizontal step (along width), in [0,1]
					float horizStep = (float)w / (nWidthPoints - 1);
					//	Horizontal angle
					float horizAng = MathHelper.TwoPi * horizStep;

					//	Get coordinates in local space
					float x = (float)Math.Sin(horizAng) * horizRad;
					float y = (float)Math.Cos(horizAng) * horizRad;

					//	Transform to world space and add to the points
					Vector3 worldUp = x * rDir + y * uDir + vertRad * upDir + endPoint;
					upPoints[h * nWidthPoints + w] = worldUp;
					// The lower hemisphere mirrors the upper one by subtracting the axial offset,
					// so it bulges past iniPoint, away from endPoint.
					Vector3 worldDown = x * rDir + y * uDir - vertRad * upDir + iniPoint;
					downPoints[h * nWidthPoints + w] = worldDown;
				}
			}

			//	Create the lines
			//	Side parallel lines
			int lastRowIndex = nWidthPoints * (nHeightPoints - 1);
			// One side line per column joins the end rings of the two hemispheres.
			for (int w = 0; w < nWidthPoints; ++w)
			{
				DrawLine(new Line3DDesc(upPoints[lastRowIndex + w], downPoints[lastRowIndex + w], color));
			}

			//	Vertical connecting lines
			for (int w = 0; w < nWidthPoints; ++w)
				for (int h = 0; h < nHeightPoints - 1; ++h)
				{
					// Meridian segments link each point to the point in the same column of the
					// next row, in both hemispheres.
					int indexCurr = h * nWidthPoints + w, indexNext = (h + 1) * nWidthPoints + w;
					DrawLine(new Line3DDesc(upPoints[indexCurr], upPoints[indexNext], color));
					DrawLine(new Line3DDesc(downPoints[indexCurr], downPoints[indexNext], color));
				}

			//	Horizontal ring lines
			for (int h = 1; h < nHeightPoints; ++h)
				for (int w = 0; w < nWidthPoints - 1; ++w)
				{
					// Ring segments start at row 1 because row 0 collapses to the pole. In total
					// nW + 2 * nW * (nH - 1) + 2 * (nH - 1) * (nW - 1) lines are queued: 5 + 20 +
					// 16 = 41 for nW 5 and nH 3.
					int indexCurr = h * nWidthPoints + w, indexNext = h * nWidthPoints + w + 1;
					DrawLine(new Line3DDesc(upPoints[indexCurr], upPoints[indexNext], color));
					DrawLine(new Line3DDesc(downPoints[indexCurr], downPoints[indexNext], color));
				}
		}

		/// <summary>
		/// Triangles are queued without a capacity check and are drawn filled in the single color
		/// that each descriptor carries.
		/// </summary>
		public void DrawTriangle(TriangleDesc desc)
		{
			triangleDescBuffer.Add(desc);
		}

		/// <summary>
		/// Marks a point with three crossing segments, two diagonals in the XY plane and one along
		/// Z. Example: pos (0,0,0) with size 2 queues (-1,-1,0)-(1,1,0), (1,-1,0)-(-1,1,0) and
		/// (0,0,-1)-(0,0,1).
		/// </summary>
		public void DrawPoint(Vector3 pos, float size, Color color)
		{
			float halfSize = 0.5f * size;
			Vector3 iniPos = new Vector3(pos.X - halfSize, pos.Y - halfSize, pos.Z);
			Vector3 endPos = new Vector3(pos.X + halfSize, pos.Y + halfSize, pos.Z);
			Line3DDesc lineDesc = new Line3DDesc(iniPos, endPos, color);
			DrawLine(lineDesc);

			iniPos = new Vector3(pos.X + halfSize, pos.Y - halfSize, pos.Z);
			endPos = new Vector3(pos.X - halfSize, pos.Y + halfSize, pos.Z);
			lineDesc = new Line3DDesc(iniPos, endPos, color);
			DrawLine(lineDesc);

			iniPos = new Vector3(pos.X, pos.Y, pos.Z - halfSize);
			endPos = new Vector3(pos.X, pos.Y, pos.Z + halfSize);
			lineDesc = new Line3DDesc(iniPos, endPos, color);
			DrawLine(lineDesc);
		}

		public void DrawAABox(BoundingBox box, Color col)
		{
			DrawAABox(box.Min, box.Max, col);
		}

		public void DrawAABox(Vector3 min, Vector3 max, Color col)
		{
			// Corners 0-3 form the face at min.Y and 4-7 the face at max.Y in the same order, so
			// corners i and i + 4 share X and Z; the twelve edges are the two face loops plus four
			// vertical edges.
			Vector3[] pos = new Vector3[8];
			pos[0] = new Vector3(min.X, min.Y, min.Z);
			pos[1] = new Vector3(max.X, min.Y, min.Z);
			pos[2] = new Vector3(max.X, min.Y, max.Z);
			pos[3] = new Vector3(min.X, min.Y, max.Z);

			pos[4] = new Vector3(min.X, max.Y, min.Z);
			pos[5] = new Vector3(max.X, max.Y, min.Z);
			pos[6] = new Vector3(max.X, max.Y, max.Z);
			pos[7] = new Vector3(min.X, max.Y, max.Z);

			DrawLine(pos[0], pos[1], col);
			DrawLine(pos[1], pos[2], col);
			DrawLine(pos[2], pos[3], col);
			DrawLine(pos[3], pos[0], col);

			DrawLine(pos[4], pos[5], col);
			DrawLine(pos[5], pos[6], col);
			DrawLine(pos[6], pos[7], col);
			DrawLine(pos[7], pos[4], col);

			DrawLine(pos[0], pos[4], col);
			DrawLine(pos[1], pos[5], col);
			DrawLine(pos[2], pos[6], col);
			DrawLine(pos[3], pos[7], col);
		}

		public void DrawText(PosText2DDesc desc)
		{
			posTextDescBuffer.Add(desc);
		}

		/// <summary>
		/// When Render runs, text lines stack at the top-left of the screen in the order they were
		/// queued.
		/// </summary>
		public void DrawTextLine(string str, Color color)
		{
			textLineDescBuffer.Add(new TextLineDesc(str, color));
		}

		public void DrawTextLine(string str)
		{
			textLineDescBuffer.Add(new TextLineDesc(str));
		}

		public void DrawCircle(Vector3 center, float radius, int steps, Color col)
		{
			// Defaults to a circle lying in the XZ plane, with its normal along +Y.
			DrawCircle(center, Vector3.Up, radius, steps, col);
		}

		public void DrawCircle(Vector3 center, Vector3 normal, float radius, int steps, Color col)
		{
			float sqX = normal.X * normal.X;
			float sqY = normal.Y * normal.Y;
			float sqZ = normal.Z * normal.Z;
			// A near-zero normal defines no plane and fewer than 2 steps give no polygon, so in
			// either case nothing is queued.
			if (sqX + sqY + sqZ < 0.000001f || steps < 2)
				return;
            
			Vector3 relAxis1, relAxis2;	//	Base of the plane containing the circumference of the circle

			//	We are going through the Y axis
			if (sqY >= 0.999999f && sqX + sqZ <= 0.000001f)
			{
				// For a normal along ±Y, the cross product with UnitY would be zero, so the X and
				// Z axes are used directly.
				relAxis1 = Vector3.UnitX;
				relAxis2 = Vector3.UnitZ;
			}
			//	General case
			else
			{
				// Crossing with UnitY gives an axis perpendicular to the normal, and crossing that
				// with the normal gives the second axis, so together they span the circle's plane;
				// normalizing afterwards removes the normal's own length.
				relAxis1 = Vector3.Cross(normal, Vector3.UnitY);
				relAxis2 = Vector3.Cross(relAxis1, normal);
				relAxis1.Normalize();
				relAxis2.Normalize();
			}

			// The circle is a polygon of steps segments that starts on relAxis2 and ends back
			// there once the angle reaches 2π. Example: steps 4 queues a square through relAxis2,
			// relAxis1, -relAxis2 and -relAxis1, each at distance radius.
			double dAng = 2.0 * Math.PI / steps;
			double ang = 0.0;

			Vector3 lastPoint = center + radius * relAxis2;
			for (int i = 0; i < steps; ++i)
			{
				ang += dAng;
				Vector3 nextPoint = center + relAxis1 * radius * (float)Math.Sin(ang) + relAxis2 * radius * (float)Math.Cos(ang);

				DrawLine(new Line3DDesc(lastPoint, nextPoint, col));

				lastPoint = nextPoint;
			}
		}

		/// <summary>
		/// Discards everything queued without drawing it.
		/// </summary>
		public void EmptyBuffers()
		{
			line3DDescBuffer.Clear();
			posTextDescBuffer.Clear();
			triangleDescBuffer.Clear();
			textLineDescBuffer.Clear();
		}

		/// <summary>
		/// Runs from LoadContent or, if that never ran, on the first Render.
		/// </summary>
		protected void Init(GraphicsDevice device)
		{
			InitializeEffects(device);
			initialized = true;
		}

		protected void InitializeEffects(GraphicsDevice device)
		{
			//	Create VertexDeclaration
			vertexDeclaration = new VertexDeclaration(device, VertexPositionColor.VertexElements);

			//	Create Basic effect
			basicEffect = new BasicEffect(device, null);
			basicEffect.DiffuseColor = new Vector3(1.0f, 1.0f, 1.0f);
			basicEffect.LightingEnabled = false;
			// With lighting off and vertex colors on, each vertex shows its own color, scaled by
			// the white diffuse color, so it is unchanged.
			basicEffect.VertexColorEnabled = true;
		}

		protected void SetUpViewPoint(BaseCamera camera)
		{
			basicEffect.Projection = camera.ProjMatrix;
			basicEffect.View = camera.ViewMatrix;
			basicEffect.World = Matrix.Identity;
		}

		protected struct TextLineDesc
		{
			public string str;
			public Color color;

			public TextLineDesc(string str, Color color)
			{
				this.str = str;
				this.color = color;
			}

			public TextLineDesc(string str)
			{
				this.str = str;
				// Text lines queued without a color are drawn white.
				color = Color.White;
			}
		}


		private const float PI_FLOAT = (float)Math.PI;

		//	2D text rendering related stuff
		public const float TextLineHeight = 12.0f;
		public const float TextLineInitX = 10.0f, TextLineInitY = 10.0f;
		/// <summary>
		/// The cap is public and mutable; a new value applies only to lines queued after the
		/// change.
		/// </summary>
		public int maxLineCapacity = 8192;
		private List<Line3DDesc> line3DDescBuffer;
		private List<PosText2DDesc> posTextDescBuffer;
		private List<TriangleDesc> triangleDescBuffer;
		private List<TextLineDesc> textLineDescBuffer;
		private SpriteBatch textSpriteBatch;
		SpriteFont font;
		private BasicEffect basicEffect;
		private VertexDeclaration vertexDeclaration;
		private bool useDepthBuffer;
		private bool initialized;
	}

	/// <summary>
	/// The camera turns by yaw and pitch with no roll. Setting Pos, Yaw or Pitch rebuilds the
	/// matrices immediately, but FOV, AspectRatio, NearPlane and FarPlane only store their value,
	/// so UpdateMatrices must be called before a new projection takes effect.
	/// </summary>
	public class FreeCamera : BaseCamera
	{
		//	Properties
		public override Vector3 Pos { get { return base.Pos; } set { base.Pos = value; UpdateMatrices(); } }
		public float Yaw { get { return yaw; } set { yaw = value; UpdateMatrices(); } }
		public float Pitch { get { return pitch; } set { pitch = value; UpdateMatrices(); } }
		public Vector3 TargetDir { get { return orientation.Forward; } }
		public Matrix Orientation { get { return orientation; } }
		public float FOV { get { return fov; } set { fov = value; } }
		public float AspectRatio { get { return aspectRatio; } set { aspectRatio = value; } }
		public float NearPlane { get { return nearPlane; } set { nearPlane = value; } }
		public float FarPlane { get { return farPlane; } set { farPlane = value; } }

		//	Constructors
		public FreeCamera()
		{
			// Field initializers have already run at this point, so the first projection uses a
			// 60-degree FOV, a 1.33 aspect ratio and planes at 1 and 10000, while the zero yaw and
			// pitch give an identity orientation.
			UpdateMatrices();
		}

		//	Methods
		/// <summary>
		/// Recomputes camera matrices
		/// </summary>
		public void UpdateMatrices()
		{
			// pos, viewMatrix and projMatrix come from BaseCamera. The view looks one unit along
			// the rotated forward and uses the rotated up vector, so pitch tilts the camera
			// instead of keeping a fixed world up.
			orientation = Matrix.CreateFromYawPitchRoll(yaw, pitch, 0.0f);

			Vector3 target = pos + orientation.Forward;
			viewMatrix = Matrix.CreateLookAt(pos, target, orientation.Up);
			projMatrix = Matrix.CreatePerspectiveFieldOfView(fov, aspectRatio, nearPlane, farPlane);
		}


		private float fov = MathHelper.ToRadians(60.0f);
		private float aspectRatio = 1.3333334f;
		private float nearPlane = 1.0f;
		private float farPlane = 10000.0f;

		private Matrix orientation = Matrix.Identity;
		private float yaw;
		private float pitch;
	}

	/// <summary>
	/// Each descriptor carries its own camera, so RenderText can project it without any shared
	/// camera state.
	/// </summary>
	public struct Text3DDescriptor
	{
		public string text;
		public Vector3 position;
		public SpriteFont font;
		public Color color;
		public BaseCamera camera;

		public Text3DDescriptor(string text, Vector3 pos, SpriteFont font, Color color, BaseCamera camera)
		{
			this.text = text;
			this.position = pos;
			this.font = font;
			this.color = color;
			this.camera = camera;
		}
	}

	/// <summary>
	/// Text anchored to 3D points must be drawn as Begin, then any number of RenderText calls, then
	/// End, because the SpriteBatch draws only between its Begin and End; RenderManagerReady is
	/// true only in that span.
	/// </summary>
	public class Text3DRenderManager
	{
		public GraphicsDevice Graphics { get { return graphics; } }

		public bool RenderManagerReady { get { return renderManagerReady; } }

		public Text3DRenderManager(GraphicsDevice graphics)
		{
			this.graphics = graphics;

			RenderTargetWidth = graphics.Viewport.Width;
			RenderTargetHeight = graphics.Viewport.Height;
			spriteBatch = new SpriteBatch(graphics);
			// The render target takes the viewport size at construction time.
			renderTarget = new RenderTarget2D(graphics, RenderTargetWidth, RenderTargetHeight, 1, SurfaceFormat.Color, RenderTargetUsage.PreserveContents);
		}

		public void Begin()
		{
			renderManagerReady = true;

			spriteBatch.Begin();
		}

		public void End()
		{
			spriteBatch.End();

			renderManagerReady = false;
		}

		public void RenderText(Text3DDescriptor desc)
		{
			// Project maps the world point to viewport pixels in X and Y and to a depth in Z,
			// which becomes the sprite layer depth; the origin is zero, so the text's top-left
			// corner sits on the projected point.
			Vector3 proj3DPoint = graphics.Viewport.Project(desc.position, desc.camera.ProjMatrix, desc.camera.ViewMatrix, Matrix.Identity);
			float scale = 1.0f;
			spriteBatch.DrawString(desc.font, desc.text, new Vector2(proj3DPoint.X, proj3DPoint.Y), desc.color, 0.0f, Vector2.Zero, scale,
									SpriteEffects.None, proj3DPoint.Z);
		}

		private GraphicsDevice graphics;
		private RenderTarget2D renderTarget;
		private SpriteBatch spriteBatch;
		private bool renderManagerReady;
		private int RenderTargetWidth, RenderTargetHeight;
	}

	/// <summary>
	/// The values are distinct bits, so axes can be combined; for example, X | Z is 5.
	/// </summary>
	public enum EAxis { X = 1, Y = 2, Z = 4 }

	public enum ERenderState { NotReady = 0, Rendering = 1, Dead = 2 }
	/// <summary>
	/// Implemented by anything that renders each frame with the elapsed time, can queue debug
	/// shapes into a shared DrawHelper, and reports its render state.
	/// </summary>
	public interface IRenderObj
	{
		void Render(float elapsedInSecs);
		void DrawDebug(DrawHelper drawer);
		ERenderState RenderState { get; }
	}

    public struct WoGWaterDesc
    {
        public float waterHeight;
        public Vector2 size;
        public Vector2 center;
        public int dimX, dimY;
        public string cubeMapTextureFilename;
    }

    public struct WoGWaterWaveGeneratorDesc
    {
        public Vector3 waveDir;
        public Vector3 waveDirRandMargin;
    }
}
