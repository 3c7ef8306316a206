/*
 * Shows a rotatable 3D globe of nations as a screen control, letting the mouse scroll the view and
 * hover over or pick a nation. Each Render draws the globe twice. The first pass uses a selection
 * shader into an off-screen target whose pixels are then copied to selectionImage. The second uses
 * the display shader plus per-nation items into another target, which is drawn at the control's
 * window position. Mouse handlers look up the nation under the cursor in that copied image, where
 * a red channel of 255 marks a nation and blue holds its index. LoadResources must run before
 * Activate, which reads profile states into the nation items and builds the recoloured mask
 * texture the display shader samples.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using GUI2D;
using PuzzleSetupInfo;

using WoGShared.Graphics;

namespace PuzzleWorldMenu
{
    /// <summary>
    /// Handler signature for SelectedNationChanged; this control raises it with itself as sender
    /// and null args.
    /// </summary>
    public delegate void WorldTourControlEvent(object sender, EventArgs args);

    public class WorldTourControl : BasicControl
    {   
        /// <summary>
        /// Orbit radius given to the camera on each Activate; nation items sit on a sphere of
        /// radius 10.25 around the origin.
        /// </summary>
        public const float DefaultCameraDistance = 22.5f;
        /// <summary>
        /// Pitch limits in radians; Update clamps the camera pitch to ±π/4, and the pitch speed
        /// peaks at these values per second.
        /// </summary>
        public const float MaxPitch = MathHelper.PiOver4;
        public const float MinPitch = -MathHelper.PiOver4;
        public const float MaxPitchVel = MathHelper.PiOver4;
        /// <summary>
        /// Peak yaw speed in radians per second, reached at the left or right edge of the control.
        /// </summary>
        public const float MaxYawVel = MathHelper.PiOver2;

        private Model earthModel;
        private string fontName;
        private SpriteFont font;

        /// <summary>
        /// Both targets are width×height pixels: one holds the visible image, the other the
        /// colour-coded picture used for hit-testing.
        /// </summary>
        private RenderTarget2D imageRenderTarget;
        private RenderTarget2D selectionRenderTarget;

        private Effect selectionEffect;
        private EffectParameter selectionTextureParam;
        private EffectParameter viewMatrixParam;
        private EffectParameter projMatrixParam;
        private EffectParameter worldMatrixParam;

        private Effect renderEffect;
        private EffectParameter viewRenderMatrixParam;
        private EffectParameter projRenderMatrixParam;
        private EffectParameter worldRenderMatrixParam;
        private EffectParameter focusedNationParam;
        private EffectParameter selectedNationParam;
        
        /// <summary>
        /// Pixel size of the control, recomputed from the window rectangle times size in both
        /// LoadResources and Activate.
        /// </summary>
        private int width = 1;
        private int height = 1;
        private OrbitModelCamera camera = new OrbitModelCamera();
        private WoGShared.Graphics.Text3DRenderManager text3DRenderManager;
        private SpriteBatch localSpriteBatch;

        private Texture2D selectionTexture;
        private Texture2D earthTexture;
        /// <summary>
        /// origMaskTexture stays as loaded; maskTexture is the per-activation copy with inactive
        /// and finished nations recoloured.
        /// </summary>
        private Texture2D origMaskTexture;
        private Texture2D maskTexture;
        /// <summary>
        /// CPU copy of the selection target, row-major with width×height entries, refreshed at the
        /// end of each Render and read by the mouse handlers.
        /// </summary>
        private Color[] selectionImage;

        private PlayerProfile profile;
        private NationItem[] nationItems;

        private NationItem focusedItem;
        private NationItem selectedItem;

        /// <summary>
        /// Camera angular speeds in radians per second, set from the cursor position by
        /// UpdatePitchAndYaw and applied in Update.
        /// </summary>
        private float pitchVel;
        private float yawVel;

        /// <summary>
        /// Top-left corner and size as fractions of the screen window rectangle; for a 1280-wide
        /// window, pos.X 0.25 puts the control's left edge 320 pixels in.
        /// </summary>
        private Vector2 pos;
        private Vector2 size;

        public PlayerProfile Profile
        {
            get
            {
                return profile;
            }
            set
            {
                profile = value;
            }
        }

        public NationItem SelectedItem
        {
            get
            {
                return selectedItem;
            }
        }

        public NationItem FocusedItem
        {
            get
            {
                return focusedItem;
            }
        }

        /// <summary>
        /// These five colours are copied into renderEffect once in LoadResources; InactiveColor and
        /// FinishedColor are also written into mask texture pixels.
        /// </summary>
        public Color InactiveColor
        {
            get
            {
                return Color.Gray;
            }
        }

        public Color UnselectedColor
        {
            get
            {
                return Color.Green;
            }
        }

        public Color SelectedColor
        {
            get
            {
                return Color.OrangeRed;
            }
        }

        public Color FocusedColor
        {
            get
            {
                return Color.Yellow;
            }
        }

        public Color FinishedColor
        {
            get
            {
                return Color.Blue;
            }
        }

        /// <summary>
        /// Only stores the arguments; sizes, resources and the camera are set up later by
        /// LoadResources and Activate.
        /// </summary>
        public WorldTourControl(Screen screen, Vector2 pos, Vector2 size, string fontName, PlayerProfile profile) : base(screen)
        {
            this.pos = pos;
            this.size = size;

            this.fontName = fontName;
            this.profile = profile;
        }

        public event WorldTourControlEvent SelectedNationChanged;

        /// <summary>
        /// Sizes the render targets and selectionImage from the current window, loads textures and
        /// effects, and binds the shader parameters that stay fixed; nation items are built last
        /// because InitNationItems reads selectionTexture.
        /// </summary>
        public override void LoadResources()
        {
            font = screen.ContentManager.Load<SpriteFont>(fontName);
            earthModel = screen.ContentManager.Load<Model>("Models/EarthGlobe");
            width = (int)Math.Round(screen.WindowRect.Width * size.X);
            height = (int)Math.Round(screen.WindowRect.Height * size.Y);
            imageRenderTarget = new RenderTarget2D(screen.GraphicsDevice, width, height, 1, SurfaceFormat.Color);
            selectionRenderTarget = new RenderTarget2D(screen.GraphicsDevice, width, height, 1, SurfaceFormat.Color);
            selectionImage = new Color[width * height];

            selectionTexture = screen.ContentManager.Load<Texture2D>("Models/NationsSelectionMap");
            origMaskTexture = screen.ContentManager.Load<Texture2D>("Models/NationsMaskMap");
            earthTexture = screen.ContentManager.Load<Texture2D>("Models/MapaMundi");
            
            selectionEffect = screen.ContentManager.Load<Effect>("Shaders/WorldTourSelectionShader");
            selectionEffect.CurrentTechnique = selectionEffect.Techniques["WorldTourControlRender"];
            selectionTextureParam = selectionEffect.Parameters["Texture"];
            selectionTextureParam.SetValue(selectionTexture);
            viewMatrixParam = selectionEffect.Parameters["View"];
            projMatrixParam = selectionEffect.Parameters["Projection"];
            worldMatrixParam = selectionEffect.Parameters["World"];

            renderEffect = screen.ContentManager.Load<Effect>("Shaders/WorldTourControlShader");
            renderEffect.CurrentTechnique = renderEffect.Techniques["WorldTourControlRender"];
            renderEffect.Parameters["BackTexture"].SetValue(earthTexture);
            renderEffect.Parameters["NationsTexture"].SetValue(maskTexture);
            viewRenderMatrixParam = renderEffect.Parameters["View"];
            projRenderMatrixParam = renderEffect.Parameters["Projection"];
            worldRenderMatrixParam = renderEffect.Parameters["World"];
            renderEffect.Parameters["NationInactiveColor"].SetValue(InactiveColor.ToVector4());
            renderEffect.Parameters["NationFocusedColor"].SetValue(FocusedColor.ToVector4());
            renderEffect.Parameters["NationUnselectedColor"].SetValue(UnselectedColor.ToVector4());
            renderEffect.Parameters["NationSelectedColor"].SetValue(SelectedColor.ToVector4());
            renderEffect.Parameters["NationFinishedColor"].SetValue(FinishedColor.ToVector4());
            focusedNationParam = renderEffect.Parameters["FocusedNationIndex"];
            selectedNationParam = renderEffect.Parameters["SelectedNationIndex"];
            // -1 means no nation is focused or selected, the same value the mouse handlers send
            // when the cursor is over no nation.
            focusedNationParam.SetValue(-1);
            selectedNationParam.SetValue(-1);

            // Static, so one effect serves every NationItem.
            NationItem.BasicColorEffect = screen.ContentManager.Load<Effect>("Shaders/BasicColorShader");

            InitNationItems();
        }

        /// <summary>
        /// Resets the camera to yaw and pitch 0 at distance 22.5; SetupNationStates must copy the
        /// profile's states into the items before InitNationsMaskTexture reads them to recolour the
        /// mask.
        /// </summary>
        public override void Activate()
        {
            active = true;
            RegisterCallbacks();

            width = (int)Math.Round(screen.WindowRect.Width * size.X);
            height = (int)Math.Round(screen.WindowRect.Height * size.Y);
            camera = new OrbitModelCamera(DefaultCameraDistance, 0.0f, 0.0f, Vector3.Zero);
            camera.AspectRatio = (float)width / (float)height;
            localSpriteBatch = new SpriteBatch(screen.GraphicsDevice);
            text3DRenderManager = new WoGShared.Graphics.Text3DRenderManager(screen.GraphicsDevice);
            SetupNationStates();
            InitNationsMaskTexture();
        }

        /// <summary>
        /// Releases Activate's per-activation objects and input hooks; render targets, effects and
        /// maskTexture are kept for the next Activate.
        /// </summary>
        public override void Deactivate()
        {
            localSpriteBatch.Dispose();
            localSpriteBatch = null;
            text3DRenderManager = null;
            UnregisterCallbacks();
            active = false;
        }

        public override void Render(float elapsedInSecs)
        {            
            // The caller's render target is saved here and restored after both off-screen passes,
            // so the caller's drawing continues where it was.
            RenderTarget2D currRenderTarget = screen.GraphicsDevice.GetRenderTarget(0) as RenderTarget2D;

            screen.GraphicsDevice.SetRenderTarget(0, selectionRenderTarget);
            // Cleared black, whose red channel is 0, so pixels not covered by the globe read as no
            // nation.
            screen.GraphicsDevice.Clear(Color.Black);
            RenderSelectionModel(earthModel);
            screen.GraphicsDevice.SetRenderTarget(0, imageRenderTarget);

            localSpriteBatch.Begin();
            text3DRenderManager.Begin();
            screen.GraphicsDevice.Clear(Color.Black);
            RenderEarthModel(earthModel);
            foreach (NationItem item in nationItems)
            {
                item.Render(elapsedInSecs, screen.GraphicsDevice, text3DRenderManager, font, camera);
            }
            text3DRenderManager.End();
            localSpriteBatch.End();

            screen.GraphicsDevice.SetRenderTarget(0, currRenderTarget);

            // Same window-relative placement the mouse handlers compute, so cursor offsets line up
            // with pixels of the drawn image.
            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

            Texture2D imageTexture = imageRenderTarget.GetTexture();
            screen.SpriteBatch.Draw(imageTexture, new Rectangle(x, y, width, height), Color.White);

            // Read after the device has switched off the selection target; mouse events until the
            // next Render hit-test against this frame's picture.
            AcquireSelectionImage();
        }

        /// <summary>
        /// Applies the velocities set by the mouse handlers, scaled by elapsed seconds; at yawVel
        /// π/2 and 0.5 s the yaw turns by π/4.
        /// </summary>
        public override void Update(float elapsedInSecs)
        {
            // The upper bound MaxPitchVel has the same value as MaxPitch, so pitch stays within
            // ±π/4.
            camera.Pitch = MathHelper.Clamp(camera.Pitch + elapsedInSecs * pitchVel, MinPitch, MaxPitchVel);
            camera.Yaw += elapsedInSecs * yawVel;

            // Yaw is shifted by one full turn once it passes ±2π, keeping it from growing without
            // bound.
            if (camera.Yaw > MathHelper.TwoPi)
            {
                camera.Yaw -= MathHelper.TwoPi;
            }

            if (camera.Yaw < -MathHelper.TwoPi)
            {
                camera.Yaw += MathHelper.TwoPi;
            }

            foreach (NationItem item in nationItems)
            {
                item.Update(elapsedInSecs);
            }
        }

        public override void GainFocus()
        {
            focused = true;
        }

        public override void LoseFocus()
        {
            focused = false;
        }

        public override void RegisterCallbacks()
        {
            screen.InputManager.MouseUpdateEvent += new OnMouseEvent(OnMouseUpdate);
            screen.InputManager.LeftMouseButtonReleasedEvent += new OnMouseEvent(OnMouseLeftButtonReleased);
        }

        /// <summary>
        /// Removing handlers built from new delegate instances works because C# delegates compare
        /// equal by target and method.
        /// </summary>
        public override void UnregisterCallbacks()
        {
            screen.InputManager.MouseUpdateEvent -= new OnMouseEvent(OnMouseUpdate);
            screen.InputManager.LeftMouseButtonReleasedEvent -= new OnMouseEvent(OnMouseLeftButtonReleased);
        }

        private void RenderEarthModel(Model model)
        {
            // Depth is enabled so the globe's far side is hidden behind its near side.
            screen.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            screen.GraphicsDevice.RenderState.DepthBufferEnable = true;

            projRenderMatrixParam.SetValue(camera.ProjMatrix);
            viewRenderMatrixParam.SetValue(camera.ViewMatrix);

            // Absolute bone transforms give each mesh its world matrix; every mesh part is drawn
            // once per pass of the technique.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            renderEffect.Begin();
            foreach (ModelMesh mesh in model.Meshes)
            {
                worldRenderMatrixParam.SetValue(transforms[mesh.ParentBone.Index]);
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    foreach (EffectPass pass in renderEffect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        screen.GraphicsDevice.VertexDeclaration = meshPart.VertexDeclaration;
                        screen.GraphicsDevice.Indices = mesh.IndexBuffer;
                        screen.GraphicsDevice.Vertices[0].SetSource(
                            mesh.VertexBuffer, meshPart.StreamOffset, meshPart.VertexStride);
                        screen.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            meshPart.BaseVertex, 0, meshPart.NumVertices,
                            meshPart.StartIndex, meshPart.PrimitiveCount);
                        pass.End();
                    }
                }
            }
            renderEffect.End();
        }

        /// <summary>
        /// Same mesh loop as RenderEarthModel but with the selection effect and without setting
        /// depth state, drawing into the cleared selection target.
        /// </summary>
        private void RenderSelectionModel(Model model)
        {
            projMatrixParam.SetValue(camera.ProjMatrix);
            viewMatrixParam.SetValue(camera.ViewMatrix);

            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            selectionEffect.Begin();
            foreach (ModelMesh mesh in model.Meshes)
            {
                worldMatrixParam.SetValue(transforms[mesh.ParentBone.Index]);
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    foreach (EffectPass pass in selectionEffect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        screen.GraphicsDevice.VertexDeclaration = meshPart.VertexDeclaration;
                        screen.GraphicsDevice.Indices = mesh.IndexBuffer;
                        screen.GraphicsDevice.Vertices[0].SetSource(
                            mesh.VertexBuffer, meshPart.StreamOffset, meshPart.VertexStride);
                        screen.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            meshPart.BaseVertex, 0, meshPart.NumVertices,
                            meshPart.StartIndex, meshPart.PrimitiveCount);
                        pass.End();
                    }
                }
            }
            selectionEffect.End();
        }
        
        private void AcquireSelectionImage()
        {
            // Copies the whole selection target into selectionImage every frame.
            selectionRenderTarget.GetTexture().GetData<Color>(selectionImage);
        }

        /// <summary>
        /// Builds one item per nation, then places each at the centroid of its pixels in the
        /// selection texture, mapped onto a sphere.
        /// </summary>
        private void InitNationItems()
        {
            // NationValues and NationNames are read as parallel arrays: index i of one pairs with
            // index i of the other.
            Array nationValues = PuzzleSetupInfo.NationContinent.NationValues;
            Array nationNames = PuzzleSetupInfo.NationContinent.NationNames;
            nationItems = new NationItem[nationValues.Length];

            for (int i = 0; i < nationValues.Length; ++i)
            {
                Nation nation = (Nation)nationValues.GetValue(i);
                string name = (string)nationNames.GetValue(i);
                nationItems[i] = new NationItem(nation, name);
                nationItems[i].Pos = Vector3.Zero;
                nationItems[i].State = NationProfileState.Unselected;
            }

            // add up positions
            Color[] selImage = new Color[selectionTexture.Width * selectionTexture.Height];
            selectionTexture.GetData<Color>(selImage);

            // Pixel counts per nation index, where a nation's index is the blue value of its
            // pixels.
            int[] numPixelsUsed = new int[81];
            for (int i = 0; i < numPixelsUsed.Length; i++)
            {
                numPixelsUsed[i] = 0;
            }

            for (int v = 0; v < selectionTexture.Height; v++)
            {
                // tu and tv are normalised texture coordinates in [0, 1); for a 2048-wide map, u
                // 512 gives tu 0.25.
                float tv = (float)v / selectionTexture.Height;
                for (int u = 0; u < selectionTexture.Width; u++)
                {
                    float tu = (float)u / selectionTexture.Width;
                    int pixelIndex = v * selectionTexture.Width + u;
                    // A red channel of 255 marks a nation pixel; any other pixel is not counted.
                    if (selImage[pixelIndex].R == 255)
                    {
                        int nationIndex = selImage[pixelIndex].B;
                        NationItem item = GetNationItem(nationIndex);
                        if (item != null)
                        {
                            item.Pos = new Vector3(item.Pos.X + tu, item.Pos.Y + tv, 0.0f);
                            numPixelsUsed[nationIndex]++;
                        }
                    }
                }
            }

            // Dividing the summed coordinates by the pixel count yields the mean; nations with no
            // pixels keep Pos at zero.
            for(int i = 0; i < numPixelsUsed.Length; i++)
            {
                if(numPixelsUsed[i] > 0)
                {
                    NationItem item = GetNationItem(i);
                    if(item != null)
                    {
                        item.Pos = new Vector3(item.Pos.X / numPixelsUsed[i],
                            item.Pos.Y / numPixelsUsed[i], 0.0f);
                    }
                }
            }

            Vector3 nationModelRadius = new Vector3(10.25f, 10.25f, 10.25f);
            foreach (NationItem item in nationItems)
            {
                // Maps the centroid to the sphere: tu spans a full turn of longitude and tv runs
                // from latitude +π/2 at the top row to -π/2 at the bottom. For tu 0.25 and tv 0.5,
                // longitude is π/2 and latitude 0, giving (-10.25, 0, 0). A nation with Pos zero
                // lands near (0, 10.25, 0).
                float longitude = MathHelper.TwoPi * item.Pos.X;
                float latitude = MathHelper.Pi * (0.5f - item.Pos.Y);

                float cosLongitude = (float)Math.Cos(longitude);
                float sinLongitude = (float)Math.Sin(longitude);
                float cosLatitude = (float)Math.Cos(latitude);
                float sinLatitude = (float)Math.Sin(latitude);
                float normalPosZ = -cosLatitude * cosLongitude;
                float normalPosX = -cosLatitude * sinLongitude;
                float normalPosY = sinLatitude;

                item.Pos = new Vector3(nationModelRadius.X * normalPosX,
                                       nationModelRadius.Y * normalPosY,
                                       nationModelRadius.Z * normalPosZ);
            }
        }

        /// <summary>
        /// Copies each nation's state from the profile; the profile must hold a NationProfile for
        /// every nation, since the result is dereferenced directly.
        /// </summary>
        private void SetupNationStates()
        {
            for (int i = 0; i < nationItems.Length; ++i)
            {
                NationItem item = nationItems[i];
                NationProfile nationProfile = profile.GetNationProfile(item.Nation);
                item.State = nationProfile.State;
            }
        }

        /// <summary>
        /// Linear search over nationItems; null when no item has that nation.
        /// </summary>
        protected NationItem GetNationItem(Nation nation)
        {
            foreach (NationItem i in nationItems)
            {
                if (i.Nation == nation)
                {
                    return i;
                }
            }
            return null;
        }

        protected NationItem GetNationItem(int nationIndex)
        {
            // Treats the number as a Nation value, so pixel blue values must follow the enum's
            // numbering.
            return GetNationItem((Nation)nationIndex);
        }

        /// <summary>
        /// The outer 30% of each axis is a scroll band whose speed grows linearly toward the edge,
        /// and the middle band stops motion; for a height of 400 the band is 120 pixels, and relY
        /// 30 gives speedFactor 0.75, so pitchVel is -0.75·π/4.
        /// </summary>
        private void UpdatePitchAndYaw(int relX, int relY)
        {
            int upToYCoord = (int)(0.3f * height);
            // Cursor positions outside the control (negative, or at height and beyond) fall
            // through to zero velocity, so leaving the control stops scrolling.
            if (relY < upToYCoord && relY >= 0)
            {
                float speedFactor = (1.0f - (float)relY / (float)upToYCoord);
                pitchVel = MinPitch * speedFactor;
            }
            else if (relY > height - upToYCoord && relY < height)
            {
                // The bottom band mirrors the top: relY one pixel above height gives speedFactor
                // close to 1 and pitchVel near +π/4.
                float speedFactor = (1.0f - (float)(height - relY) / (float)upToYCoord);
                pitchVel = MaxPitch * speedFactor;
            }
            else
            {
                pitchVel = 0.0f;
            }

            int rightToXCoord = (int)(0.3f * width);
            if (relX < rightToXCoord && relX >= 0)
            {
                float speedFactor = (1.0f - (float)relX / (float)rightToXCoord);
                // The left band turns yaw negative; for width 800 the band is 240 pixels, and relX
                // 60 gives speedFactor 0.75 and yawVel -0.75·π/2.
                yawVel = -MaxYawVel *speedFactor;
            }
            else if (relX > width - rightToXCoord && relX < width)
            {
                float speedFactor = (1.0f - (float)(width - relX) / (float)rightToXCoord);
                yawVel = MaxYawVel * speedFactor;
            }
            else
            {
                yawVel = 0.0f;
            }
        }

        NationItem GetNationItemUnderPos(int x, int y)
        {
            // Returns null before any Render has filled the buffer, when the buffer no longer
            // matches the current size, or outside the control.
            if (selectionImage == null ||
                selectionImage.Length != width * height)
            {
                return null;
            }

            if (x < 0 || x >= width || y < 0 || y >= height)
            {
                return null;
            }

            // Row-major lookup: for width 800, (10, 2) is index 1610.
            int pixelIndex = x + y * width;
            Color col = selectionImage[pixelIndex];
            if (col.R == 255)
            {
                return GetNationItem(col.B);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the shader's nation mask from the untouched original, so the recolouring
        /// reflects the current profile on each activation.
        /// </summary>
        private void InitNationsMaskTexture()
        {
            int length = origMaskTexture.Width * origMaskTexture.Height;
            Color[] image = new Color[length];
            origMaskTexture.GetData<Color>(image);

            for (int i = 0; i < length; ++i)
            {
                if (image[i].R == 255)
                {
                    int nationIndex = image[i].B;
                    // States come from SetupNationStates, which Activate runs just before this.
                    NationProfileState state = GetNationItem(nationIndex).State;
                    if (state == NationProfileState.Inactive)
                    {
                        // Only Inactive and Finished pixels are recoloured; the rest keep
                        // their R 255 marker, presumably for the shader to use.
                        image[i] = InactiveColor;
                    }
                    else if (state == NationProfileState.Finished)
                    {
                        image[i] = FinishedColor;
                    }
                }
            }

            // A fresh texture is created on each activation; the earlier one is disposed here.
            if (maskTexture != null)
            {
                maskTexture.Dispose();
            }
            maskTexture = new Texture2D(screen.GraphicsDevice, origMaskTexture.Width, origMaskTexture.Height, 1, TextureUsage.None, SurfaceFormat.Color);
            maskTexture.SetData<Color>(image);
            // Rebinds the parameter so the display shader samples the newly built texture.
            renderEffect.Parameters["NationsTexture"].SetValue(maskTexture);
        }

        /// <summary>
        /// Converts the absolute mouse position to control-relative pixels, updates scroll speeds,
        /// and moves hover focus between nation items.
        /// </summary>
        public void OnMouseUpdate(object sender, MouseEventArgs args)
        {
            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

            int relX = args.X - x;
            int relY = args.Y - y;
            UpdatePitchAndYaw(relX, relY);

            // The previous item is kept so focus can be handed over: the new item gains focus
            // before the old one loses it, and the shader index changes only when the hovered
            // nation changes.
            NationItem origFocusedItem = focusedItem;
            
            focusedItem = GetNationItemUnderPos(relX, relY);

            if (focusedItem != null && !focusedItem.IsFocused)
            {
                focusedItem.GainFocus();
            }
            
            if (focusedItem != origFocusedItem)
            {
                int nation = focusedItem != null ?
                    (int)focusedItem.Nation : -1;
                focusedNationParam.SetValue(nation);
            }

            // Skipped when the cursor stays on the same nation, since origFocusedItem then equals
            // focusedItem.
            if (origFocusedItem != focusedItem &&
                origFocusedItem != null && origFocusedItem.IsFocused)
            {
                origFocusedItem.LoseFocus();
            }
        }

        /// <summary>
        /// Clicks outside the control are ignored and leave the selection as it is; a click inside
        /// always replaces it.
        /// </summary>
        public void OnMouseLeftButtonReleased(object sender, MouseEventArgs args)
        {
            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

            int relX = args.X - x;
            int relY = args.Y - y;

            if (relX < 0 || relY < 0 ||
                relX >= width || relY >= height)
            {
                return;
            }

            // The previous item is deselected before the new hit-test, so clicking the same
            // selectable nation deselects and reselects it.
            if (selectedItem != null && selectedItem.IsSelected)
            {
                selectedItem.Deselect();
            }
            NationItem curSelectedItem = GetNationItemUnderPos(relX, relY);
            // Non-selectable nations and areas with no nation clear the selection instead of
            // keeping the old one.
            if (curSelectedItem != null && curSelectedItem.IsSelectable)
            {
                selectedItem = curSelectedItem;
            }
            else
            {
                selectedItem = null;
            }

            if (selectedItem != null && !selectedItem.IsSelected)
            {
                selectedItem.Select();
            }

            int nation = selectedItem != null ?
                    (int)selectedItem.Nation : -1;
            selectedNationParam.SetValue(nation);

            // Raised on every click inside the control, even when the selection did not change.
            if (SelectedNationChanged != null)
            {
                SelectedNationChanged(this, null);
            }
        }
    }
}
