/*
 * Draws an interactive world map of nations and lets the player pick one with the mouse or a
 * gamepad. Each frame, Render draws the same textured unit quad twice with one camera: once into
 * an off-screen selection target whose pixels encode nation indices, once into a visible image
 * target tinted by the map shader. It then reads the selection target back into a CPU array, which
 * the mouse handlers use for hit-testing. Focus and selection are kept both as NationItem
 * references and as shader indices, and every change writes the new index, or -1 for none, to the
 * render effect. LoadResources must run before Activate, and Activate before Render, because each
 * uses resources created by the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GUI2D;
using WoGShared.Graphics;

using PuzzleSetupInfo;

namespace PuzzleWorldMenu
{
    /// <summary>
    /// Map control that owns the render targets, effects and nation items, and turns mouse and
    /// gamepad input into focus and selection changes.
    /// </summary>
    public class MapControl : BasicControl
    {
        // Constants

        public const float DefaultCameraDistance = 22.5f;
        /// <summary>
        /// Angle limits in radians: π/4 is 45 degrees.
        /// </summary>
        public const float MaxPitch = MathHelper.PiOver4;
        public const float MinPitch = -MathHelper.PiOver4;
        public const float MaxPitchVel = MathHelper.PiOver4;
        public const float MaxYawVel = MathHelper.PiOver2;

        /// <summary>
        /// Static and mutable, but it is read only when CreateFocusTexture runs during
        /// LoadResources, so changing it later does not recolour an existing frame texture.
        /// </summary>
        public static Color FocusFrameColor = new Color(192, 216, 255);
        public const int FocusFrameWidth = 8;
        public const int FocusFrameHeight = 8;

        /// <summary>
        /// Render divides timeActive by this value, so it must stay nonzero.
        /// </summary>
        public const float FlashFrequency = 2f;

        // Fields

        protected string fontName;

        protected SpriteFont font;

        /// <summary>
        /// Visible map output, sized width by height; its texture is drawn to the screen at the end
        /// of Render.
        /// </summary>
        protected RenderTarget2D imageRenderTarget;

        /// <summary>
        /// Hidden target, the same size as imageRenderTarget, so that a pixel at control
        /// coordinates (x, y) in one matches the same pixel in the other.
        /// </summary>
        protected RenderTarget2D selectionRenderTarget;

        protected Effect selectionEffect;

        protected EffectParameter selectionTextureParam;

        protected EffectParameter viewMatrixParam;

        protected EffectParameter projMatrixParam;

        protected EffectParameter worldMatrixParam;

        protected Effect renderEffect;

        protected EffectParameter viewRenderMatrixParam;

        protected EffectParameter projRenderMatrixParam;

        protected EffectParameter worldRenderMatrixParam;

        protected EffectParameter focusedNationParam;

        protected EffectParameter selectedNationParam;

        protected Text3DRenderManager text3DRenderManager;

        protected SpriteBatch localSpriteBatch;

        protected Texture2D selectionTexture;

        protected Texture2D earthTexture;

        protected Texture2D origMaskTexture;

        protected Texture2D maskTexture;

        protected Texture2D focusFrameTexture;

        /// <summary>
        /// CPU copy of selectionRenderTarget, refilled at the end of every Render; hit-testing
        /// reads it row-major, at index x + y * width.
        /// </summary>
        protected Color[] selectionImage;

        /// <summary>
        /// Width and height default to 1 and are set by the constructors; they must be final before
        /// LoadResources, which sizes both render targets and selectionImage from them.
        /// </summary>
        protected int width = 1;

        protected int height = 1;

        protected OrthographicCamera camera = new OrthographicCamera();

        protected IProfileManager profileManager;

        protected NationItem[] nationItems;

        protected NationItem focusedItem;

        protected NationItem selectedItem;

        protected Point pos;

        /// <summary>
        /// True while the gamepad drives focus: the first A press sets it, and a second A press or
        /// a B press clears it.
        /// </summary>
        protected bool absorbingGamePadInputs;

        protected float timePressingGamePadButtonUpOrDown;

        protected float timePressingGamePadButtonRightOrLeft;

        /// <summary>
        /// Passed to XboxControllerHelper together with the two press timers above.
        /// </summary>
        protected float timePressingGamePadButtonToRepeat = 0.5f;

        /// <summary>
        /// Seconds since the last Activate; Update adds to it and Render uses it to time the focus
        /// frame flash.
        /// </summary>
        protected float timeActive = 0;

        /// <summary>
        /// Backing delegate for SelectedNationChanged, raised with a null argument after each mouse
        /// or gamepad selection.
        /// </summary>
        private WorldTourControlEvent selectedNationChanged;
        public PlayerProfile Profile
        {
            // May return null; SetupNationStates handles that case.
            get
            {
                return profileManager.ActiveProfile;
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
        public override bool IsAbsorbingGamePadInputs
        {
            get
            {
                return absorbingGamePadInputs;
            }
        }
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
        /// Takes position and size as fractions of the screen window and rounds them to pixels; for
        /// example, pos.X = 0.25 with a 1280-pixel-wide window gives this.pos.X = 320.
        /// </summary>
        public MapControl(Screen screen, Vector2 pos, Vector2 size, string fontName, IProfileManager profileManager):
            base(screen)
        {
            this.pos.X = (int)Math.Round(pos.X * screen.WindowRect.Width);
            this.pos.Y = (int)Math.Round(pos.Y * screen.WindowRect.Height);
            this.width = (int)Math.Round(screen.WindowRect.Width * size.X);
			this.height = (int)Math.Round(screen.WindowRect.Height * size.Y);

            this.fontName = fontName;

            this.profileManager = profileManager;
        }

        /// <summary>
        /// Takes position and size directly in pixels, relative to the window's top-left corner.
        /// </summary>
        public MapControl(Screen screen, Point pos, int width, int height, string fontName, 
            IProfileManager profileManager)
            : base(screen)
        {
            this.pos = pos;
            this.width = width;
            this.height = height;

            this.fontName = fontName;

            this.profileManager = profileManager;
        }

        // Events
        public event WorldTourControlEvent SelectedNationChanged
        {
            // Synchronized accessors lock on this instance while Delegate.Combine or
            // Delegate.Remove builds the new invocation list.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.selectedNationChanged = (WorldTourControlEvent)Delegate.Combine(this.selectedNationChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.selectedNationChanged = (WorldTourControlEvent)Delegate.Remove(this.selectedNationChanged, value);
            }
        }

        /// <summary>
        /// Loads content, creates both render targets and the readback array, binds the effect
        /// parameters, then builds the nation items and the focus frame. The order matters:
        /// selectionTexture must be loaded before InitNationItems, which reads its pixels.
        /// </summary>
        public override void LoadResources()
        {
            font = screen.ContentManager.Load<SpriteFont>(fontName);

            imageRenderTarget = new RenderTarget2D(screen.GraphicsDevice, width, height, 1, SurfaceFormat.Color);

            selectionRenderTarget = new RenderTarget2D(screen.GraphicsDevice, width, height, 1, SurfaceFormat.Color);

            selectionImage = new Color[width * height];

            selectionTexture = screen.ContentManager.Load<Texture2D>("Models/NationsSelectionMap");

            origMaskTexture = screen.ContentManager.Load<Texture2D>("Models/NationsMaskMap");

            earthTexture = screen.ContentManager.Load<Texture2D>("Models/MapaMundi");

            selectionEffect = screen.ContentManager.Load<Effect>("Shaders/WorldTourSelectionShader");

            selectionEffect.CurrentTechnique = selectionEffect.Techniques["WorldTourControlRender"];

            selectionTextureParam = selectionEffect.Parameters["Texture"];

            // The selection shader samples the nation selection map, which uses the same pixel
            // encoding that InitNationItems and GetNationItemUnderPos decode.
            selectionTextureParam.SetValue(selectionTexture);

            viewMatrixParam = selectionEffect.Parameters["View"];

            projMatrixParam = selectionEffect.Parameters["Projection"];

            worldMatrixParam = selectionEffect.Parameters["World"];

            renderEffect = screen.ContentManager.Load<Effect>("Shaders/WorldTourControlShader");

            renderEffect.CurrentTechnique = renderEffect.Techniques["WorldTourControlRenderXbox"];

            renderEffect.Parameters["BackTexture"].SetValue(earthTexture);

            renderEffect.Parameters["NationsTexture"].SetValue(maskTexture);

            viewRenderMatrixParam = renderEffect.Parameters["View"];

            projRenderMatrixParam = renderEffect.Parameters["Projection"];

            worldRenderMatrixParam = renderEffect.Parameters["World"];

            // Pushes the five state colours to the map shader once; these are the same properties
            // that InitNationsMaskTexture uses to paint the mask.
            renderEffect.Parameters["NationInactiveColor"].SetValue(InactiveColor.ToVector4());

            renderEffect.Parameters["NationFocusedColor"].SetValue(FocusedColor.ToVector4());

            renderEffect.Parameters["NationUnselectedColor"].SetValue(UnselectedColor.ToVector4());

            renderEffect.Parameters["NationSelectedColor"].SetValue(SelectedColor.ToVector4());

            renderEffect.Parameters["NationFinishedColor"].SetValue(FinishedColor.ToVector4());

            focusedNationParam = renderEffect.Parameters["FocusedNationIndex"];

            selectedNationParam = renderEffect.Parameters["SelectedNationIndex"];

            // -1 means no focused or selected nation in the shader, the same value the handlers
            // write when they clear these states.
            focusedNationParam.SetValue(-1);

            selectedNationParam.SetValue(-1);

            NationItem.BasicColorEffect = screen.ContentManager.Load<Effect>("Shaders/BasicColorShader");

            InitNationItems();

            CreateFocusTexture();
        }

        /// <summary>
        /// Resets per-session state: no selection or focus, a fresh camera over the unit square,
        /// new drawing helpers and the flash timer back at 0. Nation states are then reloaded from
        /// the profile, and the mask texture is rebuilt from those states, so SetupNationStates
        /// must come first.
        /// </summary>
        public override void Activate()
        {
            // register callbacks
            active = true;

            RegisterCallbacks();

            timeActive = 0.0f;

            selectedItem = null;

            focusedItem = null;

            // Looking along +z, centred on (0.5, 0.5) with a width and height of 1, so the camera
            // frames exactly the 0..1 quad that both render methods draw.
            camera = new OrthographicCamera();
            
            camera.Direction = new Vector3(0, 0, 1f);

            camera.Center = new Vector3(0.5f, 0.5f, 0);

            camera.Width = 1.0f;

            camera.Height = 1.0f;

            localSpriteBatch = new SpriteBatch(screen.GraphicsDevice);

            text3DRenderManager = new Text3DRenderManager(screen.GraphicsDevice);

            selectedNationParam.SetValue(-1);

            focusedNationParam.SetValue(-1);

            SetupNationStates(profileManager.IsTrialVersion);

            InitNationsMaskTexture();
        }

        /// <summary>
        /// Undoes Activate: disposes the sprite batch and unhooks input, so Render must not run
        /// again until Activate is called.
        /// </summary>
        public override void Deactivate()
        {
            localSpriteBatch.Dispose();
            localSpriteBatch = null;
            text3DRenderManager = null;

            // unregister callbacks
            UnregisterCallbacks();

            active = false;
        }

        /// <summary>
        /// Draws selection indices first, then the visible map, restores the caller's render
        /// target, composites the result to the screen and finally reads the selection target back.
        /// Mouse hit-testing therefore always uses the frame just drawn.
        /// </summary>
        public override void Render(float elapsedInSecs)
        {
            // Saved so that drawing carries on in whatever target was active before this control
            // took over.
            RenderTarget2D prevRenderTarget = screen.GraphicsDevice.GetRenderTarget(0) as RenderTarget2D;

            screen.GraphicsDevice.SetRenderTarget(0, selectionRenderTarget);

            screen.GraphicsDevice.Clear(Color.Black);

            RenderSelectionModel();

            screen.GraphicsDevice.SetRenderTarget(0, imageRenderTarget);

            localSpriteBatch.Begin();

            text3DRenderManager.Begin();

            screen.GraphicsDevice.Clear(Color.Black);

            RenderEarthModel();

            foreach (NationItem nationItem in nationItems)
            {
                nationItem.Render(elapsedInSecs, screen.GraphicsDevice, text3DRenderManager, font, camera);
            }
            
            text3DRenderManager.End();

            localSpriteBatch.End();

            screen.GraphicsDevice.SetRenderTarget(0, prevRenderTarget);

            // The map is drawn at full brightness when the control has focus or a nation is
            // selected, and dimmed to 192 grey otherwise.
            Color mapColor = focused || selectedItem != null ? Color.White : new Color(192, 192, 192);

            int x = screen.WindowRect.X + pos.X,
                y = screen.WindowRect.Y + pos.Y;

            Texture2D imageTexture = imageRenderTarget.GetTexture();

            if (focused)
            {
                // Right after Activate, timeActive is 0, so phase 0 gives wave = 1 and the frame
                // starts at its brightest, 0.9.
                float phase = timeActive / FlashFrequency;

                // Triangle wave from 0 to 1 with a period of FlashFrequency seconds, so
                // FlashFrequency is a period, not a rate. With phase = 1.25, floor is 1,
                // |1.25 - 1.5| = 0.25 and wave = 0.5; with phase = 1.0 or 2.0, wave = 1.
                float wave = 2 * Math.Abs(phase - ((float)Math.Floor(phase) + 0.5f));

                // Frame brightness swings between 0.4 and 0.9. For example, wave = 0.5 gives
                // brightness = 0.65.
                float brightness = 0.4f + 0.5f * wave;

                Color fadeColor = new Color(brightness, brightness, brightness);

                // The solid 16x16 frame texture is stretched to a rectangle 8 pixels larger on
                // every side. The map is drawn on top of it next, so only an 8-pixel border stays
                // visible, which is why the frame must be drawn first.
                Rectangle rect = new Rectangle(x - FocusFrameWidth, y - FocusFrameHeight, width + 2 * FocusFrameWidth, 
                                               height + 2 * FocusFrameHeight);

                screen.SpriteBatch.Draw(focusFrameTexture, rect, fadeColor);
            }

            screen.SpriteBatch.Draw(imageTexture, new Rectangle(x, y, width, height), mapColor);

            AcquireSelectionImage();
        }

        /// <summary>
        /// Advances the flash timer and each nation's own animation.
        /// </summary>
        public override void Update(float elapsedInSecs)
        {
            timeActive += elapsedInSecs;

            foreach (NationItem nationItem in nationItems)
            {
                nationItem.Update(elapsedInSecs);
            }
        }

        public override void GainFocus()
        {
            focused = true;
        }

        /// <summary>
        /// Only tells the focused item to lose focus; focusedItem and the shader's focused index
        /// keep their values.
        /// </summary>
        public override void LoseFocus()
        {
            focused = false;

            if (focusedItem != null)
            {
                focusedItem.LoseFocus();
            }
        }

        public override void RegisterCallbacks()
        {
            screen.InputManager.MouseUpdateEvent += OnMouseUpdate;

            screen.InputManager.LeftMouseButtonReleasedEvent += OnMouseLeftButtonReleased;

            screen.InputManager.GamePadUpdateEvent += OnGamePadUpdate;

            screen.InputManager.AGamePadButtonReleasedEvent += OnAGamePadButtonReleased;

            screen.InputManager.BGamePadButtonReleasedEvent += OnBGamePadButtonReleased;
        }

        public override void UnregisterCallbacks()
        {
            screen.InputManager.MouseUpdateEvent -= OnMouseUpdate;

            screen.InputManager.LeftMouseButtonReleasedEvent -= OnMouseLeftButtonReleased;

            screen.InputManager.GamePadUpdateEvent -= OnGamePadUpdate;

            screen.InputManager.AGamePadButtonReleasedEvent -= OnAGamePadButtonReleased;

            screen.InputManager.BGamePadButtonReleasedEvent -= OnBGamePadButtonReleased;
        }

        private void RenderEarthModel()
        {
            // The earth pass turns on depth writes and depth testing; the selection pass leaves
            // the render state as it finds it.
            screen.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

            screen.GraphicsDevice.RenderState.DepthBufferEnable = true;

            projRenderMatrixParam.SetValue(camera.ProjMatrix);

            viewRenderMatrixParam.SetValue(camera.ViewMatrix);
                          
            worldRenderMatrixParam.SetValue(Matrix.Identity);

            // A vertex declaration is created and disposed on every call, once per frame.
            VertexDeclaration vertexDeclaration = new VertexDeclaration(screen.GraphicsDevice,
                                                                        VertexPositionTexture.VertexElements);

            VertexPositionTexture[] verts = new VertexPositionTexture[4];

            // Positions span the unit square while texture coordinates are mirrored on both axes
            // (tex = 1 - pos), so the texture is drawn flipped in X and Y. InitNationItems applies
            // the same 1 - value flip to the nation centres.
            verts[0].Position = new Vector3(0, 0, 0);

            verts[0].TextureCoordinate = new Vector2(1, 1);

            verts[1].Position = new Vector3(1, 0, 0);

            verts[1].TextureCoordinate = new Vector2(0, 1);

            verts[2].Position = new Vector3(1, 1, 0);

            verts[2].TextureCoordinate = new Vector2(0, 0);

            verts[3].Position = new Vector3(0, 1, 0);

            verts[3].TextureCoordinate = new Vector2(1, 0);

            renderEffect.Begin();

            foreach (EffectPass pass in renderEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                screen.GraphicsDevice.VertexDeclaration = vertexDeclaration;

                // Two triangles as a fan over vertices 0-1-2-3 cover the whole quad.
                screen.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleFan, verts, 0, 2);

                pass.End();
            }

            renderEffect.End();

            vertexDeclaration.Dispose();
        }

        /// <summary>
        /// Draws the same quad and camera as RenderEarthModel, but with the selection shader, so
        /// each output pixel lines up with the visible map.
        /// </summary>
        private void RenderSelectionModel()
        {
            projMatrixParam.SetValue(camera.ProjMatrix);

            viewMatrixParam.SetValue(camera.ViewMatrix);

            VertexDeclaration vertexDeclaration = new VertexDeclaration(screen.GraphicsDevice, VertexPositionTexture.VertexElements);

            VertexPositionTexture[] verts = new VertexPositionTexture[4];

            verts[0].Position = new Vector3(0, 0, 0);

            verts[0].TextureCoordinate = new Vector2(1, 1);

            verts[1].Position = new Vector3(1, 0, 0);

            verts[1].TextureCoordinate = new Vector2(0, 1);

            verts[2].Position = new Vector3(1, 1, 0);

            verts[2].TextureCoordinate = new Vector2(0, 0);

            verts[3].Position = new Vector3(0, 1, 0);

            verts[3].TextureCoordinate = new Vector2(1, 0);

            selectionEffect.Begin();

            worldMatrixParam.SetValue(Matrix.Identity);

            foreach (EffectPass pass in selectionEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                screen.GraphicsDevice.VertexDeclaration = vertexDeclaration;

                screen.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleFan, verts, 0, 2);

                pass.End();
            }

            selectionEffect.End();

            vertexDeclaration.Dispose();
        }

        private void AcquireSelectionImage()
        {
            // Copies the whole selection target into selectionImage; both are width by height, as
            // sized in LoadResources.
            selectionRenderTarget.GetTexture().GetData(selectionImage);
        }

        /// <summary>
        /// Creates one NationItem per entry of NationContinent's parallel value and name arrays,
        /// then places each item at the mean position of its pixels in the selection map.
        /// </summary>
        private void InitNationItems()
        {
            Array nationValues = NationContinent.NationValues;

            Array nationNames = NationContinent.NationNames;

            nationItems = new NationItem[nationValues.Length];

            for (int i = 0; i < nationValues.Length; i++)
            {
                Nation nation = (Nation)nationValues.GetValue(i);

                string name = (string)nationNames.GetValue(i);

                nationItems[i] = new NationItem(nation, name);

                nationItems[i].Pos = Vector3.Zero;
            }

            // This local array shadows the selectionImage field; the field is not touched here.
            Color[] selectionImage = new Color[selectionTexture.Width * selectionTexture.Height];

            selectionTexture.GetData<Color>(selectionImage);

            int[] imageSizes = new int[(int)Nation.UserPuzzles + 1];

            for (int i = 0; i < imageSizes.Length; i++)
            {
                imageSizes[i] = 0;
            }

            for (int j = 0; j < selectionTexture.Height; j++)
            {
                // The pixel's top-left corner in 0..1 texture space (j / height), not its centre.
                float centerY = (float)j / selectionTexture.Height;

                for (int i = 0; i < selectionTexture.Width; i++)
                {
                    float centerX = (float)i / selectionTexture.Width;

                    int pixelIndex = j * selectionTexture.Width + i;

                    // A red channel of 255 marks a nation pixel, and its blue channel holds the
                    // nation's value as a Nation index.
                    if (selectionImage[pixelIndex].R == 255)
                    {
                        int nationIndex = selectionImage[pixelIndex].B;

                        NationItem nationItem = GetNationItem(nationIndex);

                        if (nationItem != null)
                        {
                            // Pos is used as a running sum here and becomes the average in the
                            // loop below.
                            nationItem.Pos = new Vector3(nationItem.Pos.X + centerX, nationItem.Pos.Y + centerY, 0);

                            // imageSizes is sized to UserPuzzles + 1, so a B value above
                            // UserPuzzles would run past the array if GetNationItem ever returned an
                            // item for it.
                            imageSizes[nationIndex]++;
                        }
                    }
                }
            }

            for (int i = 0; i < imageSizes.Length; i++)
            {
                if (imageSizes[i] > 0)
                {
                    NationItem nationItem = GetNationItem(i);

                    if (nationItem != null)
                    {
                        // Divides the sums by the pixel count, then mirrors them to match the
                        // flipped quad. For example, two pixels at X 0.25 and 0.35 sum to 0.6, the
                        // mean is 0.3, and Pos.X becomes 0.7. Nations with no pixels keep Pos at
                        // Vector3.Zero.
                        nationItem.Pos = new Vector3(1.0f - nationItem.Pos.X / imageSizes[i], 1.0f - nationItem.Pos.Y / imageSizes[i], -1.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Copies each nation's state from the active profile and then applies the locks below.
        /// Without a profile, only the first item in array order is unlocked, as Unselected, and
        /// every other item is Inactive.
        /// </summary>
        private void SetupNationStates(bool isTrialMode)
        {
            if (Profile != null)
            {
                for (int i = 0; i < nationItems.Length; i++)
                {
                    NationItem nationItem = nationItems[i];

                    NationProfile nationProfile = Profile.GetNationProfile(nationItem.Nation);

                    nationItem.State = nationProfile.State;

                    // In trial mode, every nation outside Africa is locked.
                    if (NationContinent.GetContinentByNation(nationItem.Nation) != Continent.Africa)
                    {
                        if (isTrialMode)
                        {
                            nationItem.State = NationProfileState.Inactive;
                        }
                    }

                    // USA is always blocked, whatever the profile or trial state.
                    if (nationItem.Nation == Nation.USA)
                    {
                        nationItem.State = NationProfileState.Inactive;
                    }
                }
            }
            else
            {
                for (int i = 0; i < nationItems.Length; i++)
                {
                    if (i != 0)
                    {
                        nationItems[i].State = NationProfileState.Inactive;
                    }
                    else
                    {
                        nationItems[i].State = NationProfileState.Unselected;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first item with a matching Nation, or null when none
        /// matches.
        /// </summary>
        protected NationItem GetNationItem(Nation nation)
        {
            foreach(NationItem nationItem in nationItems)
            {
                if (nationItem.Nation == nation)
                {
                    return nationItem;
                }
            }

            return null;
        }

        protected NationItem GetNationItem(int nationIndex)
        {
            // Any int is cast to Nation, including values outside the enum; those simply find no
            // item and return null.
            return GetNationItem((Nation)nationIndex);
        }

        /// <summary>
        /// Returns the nation under control-local pixel (x, y), or null when the readback array is
        /// missing or the wrong size, the point is outside the control, or the pixel is not a
        /// nation pixel.
        /// </summary>
        private NationItem GetNationItemUnderPos(int x, int y)
        {
            if (selectionImage == null || selectionImage.Length != width * height)
            {
                return null;
            }

            if (x < 0 || x >= width || y < 0 || y >= height)
            {
                return null;
            }

            int pixelIndex = x + y * width;

            Color pixelColor = selectionImage[pixelIndex];

            if (pixelColor.R == 255)
            {
                return GetNationItem(pixelColor.B);
            }

            return null;
        }

        /// <summary>
        /// Builds the mask the map shader reads, from the original mask and the current nation
        /// states. Inactive nations, and nation pixels with no matching item, are painted
        /// InactiveColor, and finished nations are painted FinishedColor. Every other pixel keeps
        /// its original colour.
        /// </summary>
        private void InitNationsMaskTexture()
        {
            int texSize = origMaskTexture.Width * origMaskTexture.Height;

            Color[] colors = new Color[texSize];

            origMaskTexture.GetData<Color>(colors);

            for (int i = 0; i < texSize; i++)
            {
                if (colors[i].R == 255)
                {
                    int nationIndex = colors[i].B;

                    NationItem nationItem = GetNationItem(nationIndex);

                    if (nationItem == null)
                    {
                        // Gray and Blue both have a red channel below 255, so repainted pixels no
                        // longer carry the R == 255 nation marker.
                        colors[i] = InactiveColor;
                    }
                    else
                    {
                        switch (nationItem.State)
                        {
                            case NationProfileState.Inactive:

                                colors[i] = InactiveColor;
                                break;

                            case NationProfileState.Finished:

                                colors[i] = FinishedColor;
                                break;
                        }
                    }
                }
            }

            // A fresh texture is built on every Activate so that colours reflect the current
            // profile progress. The one set during LoadResources is replaced here, and the one
            // built on the previous Activate is disposed.
            if (maskTexture != null)
            {
                maskTexture.Dispose();
            }

            maskTexture = new Texture2D(screen.GraphicsDevice, origMaskTexture.Width, origMaskTexture.Height, 
                                        1, TextureUsage.None, SurfaceFormat.Color);

            maskTexture.SetData<Color>(colors);

            renderEffect.Parameters["NationsTexture"].SetValue(maskTexture);
        }

        /// <summary>
        /// Builds a 16x16 texture filled with FocusFrameColor; Render stretches it into the focus
        /// frame.
        /// </summary>
        private void CreateFocusTexture()
        {
            Color[] colors = new Color[16 * 16];

            for (int i = 0; i < (16 * 16); i++)
            {
                colors[i] = MapControl.FocusFrameColor;
            }

            focusFrameTexture = new Texture2D(screen.GraphicsDevice, 16, 16);

            focusFrameTexture.SetData<Color>(colors);
        }

        // event handlers

        public void OnMouseUpdate(object sender, MouseEventArgs args)
        {
            // Turns the mouse position into control-local pixels. No bounds check is needed here
            // because GetNationItemUnderPos returns null outside the control.
            int x = screen.WindowRect.X + pos.X,
                y = screen.WindowRect.Y + pos.Y;

            int rx = args.X - x,
                ry = args.Y - y;

            // find focused item
            NationItem oldFocusedItem = focusedItem;

            focusedItem = GetNationItemUnderPos(rx, ry);

            if (focusedItem != null && !focusedItem.IsFocused)
            {
                focusedItem.GainFocus();
            }
            // The shader index is written only when focus actually moves. The old item loses focus
            // after the new one has gained it.
            if (focusedItem != oldFocusedItem)
            {
                int nationIndex = focusedItem != null ? (int)focusedItem.Nation : -1;

                focusedNationParam.SetValue(nationIndex);
            }
            if (oldFocusedItem != focusedItem &&
                oldFocusedItem != null && oldFocusedItem.IsFocused)
            {
                oldFocusedItem.LoseFocus();
            }
        }

        public void OnMouseLeftButtonReleased(object sender, MouseEventArgs args)
        {
            // Clicks outside the control return early and leave the current selection untouched.
            int x = screen.WindowRect.X + pos.X,
                y = screen.WindowRect.Y + pos.Y;

            int rx = args.X - x,
                ry = args.Y - y;

            if (rx < 0 || ry < 0 || rx >= width || ry >= height)
            {
                return;
            }

            // the old selected item is deselected
            if (selectedItem != null && selectedItem.IsSelected)
            {
                selectedItem.Deselect();
            }

            // A click inside the control on sea, or on a nation that is not selectable, leaves
            // selectedItem null. The shader index then becomes -1 and the event still fires, so
            // such a click clears the selection.
            selectedItem = GetNationItemUnderPos(rx, ry);

            if (selectedItem != null && !selectedItem.IsSelectable)
            {
                selectedItem = null;
            }

            if (selectedItem != null && !selectedItem.IsSelected)
            {
                selectedItem.Select();
            }

            int nationIndex = selectedItem != null ? (int)selectedItem.Nation : -1;

            selectedNationParam.SetValue(nationIndex);

            if (selectedNationChanged != null)
            {
                selectedNationChanged(this, null);
            }
        }

        /// <summary>
        /// Moves focus through nationItems in array order while gamepad mode is on. Up and down
        /// step through the same order as left and right, and left/right wins when both are
        /// pressed.
        /// </summary>
        public void OnGamePadUpdate(object sender, GamePadEventArgs args)
        {
            if (!focused || !enabled || !absorbingGamePadInputs)
            {
                return;
            }

            int deltaX;

            XboxControllerHelper.CheckGamePadLeftAndRight(args, timePressingGamePadButtonToRepeat, out deltaX, ref timePressingGamePadButtonUpOrDown);

            int deltaY;

            XboxControllerHelper.CheckGamePadUpAndDown(args, timePressingGamePadButtonToRepeat, out deltaY, ref timePressingGamePadButtonRightOrLeft);

            if (deltaX != 0 || deltaY != 0)
            {
                // find focused item
                NationItem nextFocusedItem = focusedItem;

                // IndexOf returns -1 when nothing is focused. With deltaX = 1 the walk then starts
                // at index 0; with deltaX = -1, j becomes -2 and wraps to the last index.
                int i = Array.IndexOf<NationItem>(nationItems, focusedItem);

                if (deltaX != 0)
                {
                    int k = 0;

                    int j = i;

                    // Walks in steps of delta, wrapping around, until a selectable item other than
                    // the current one turns up. The k limit stops the loop after one full lap when
                    // nothing else is selectable. nextFocusedItem holds the candidate found.
                    while (k < nationItems.Length && nextFocusedItem == focusedItem)
                    {
                        j += deltaX;

                        if (j == nationItems.Length)
                        {
                            j = 0;
                        }
                        else if (j < 0)
                        {
                            j = nationItems.Length - 1;
                        }

                        if (nationItems[j].IsSelectable)
                        {
                            nextFocusedItem = nationItems[j];
                        }

                        k++;
                    }
                }
                else if (deltaY != 0)
                {
                    int k = 0;

                    int j = i;

                    while (k < nationItems.Length && nextFocusedItem == focusedItem)
                    {
                        j += deltaY;

                        if (j == nationItems.Length)
                        {
                            j = 0;
                        }
                        else if (j < 0)
                        {
                            j = nationItems.Length - 1;
                        }

                        if (nationItems[j].IsSelectable)
                        {
                            nextFocusedItem = nationItems[j];
                        }

                        k++;
                    }
                }

                // nextFocusedItem stays equal to focusedItem when the walk finds nothing
                // selectable, and then focus does not change.
                if (nextFocusedItem != null && nextFocusedItem != focusedItem)
                {
                    if (focusedItem != null)
                    {
                        focusedItem.LoseFocus();
                    }

                    focusedItem = nextFocusedItem;

                    focusedItem.GainFocus();

                    int nationIndex = focusedItem != null ? (int)focusedItem.Nation : -1;

                    focusedNationParam.SetValue(nationIndex);
                }
            }
        }

        /// <summary>
        /// A first A press enters gamepad mode and puts focus on the selected item or, if there is
        /// none, on the first selectable nation in array order that is not finished. A second press
        /// makes the focused item the selection and leaves gamepad mode.
        /// </summary>
        public void OnAGamePadButtonReleased(object sender, GamePadEventArgs args)
        {

            if (!focused || !enabled)
            {
                return;
            }

            if (!absorbingGamePadInputs)
            {
                // activates the gamePad mode of control 
                // (when user first time presses A gamepad button)
                // this prevents having the cursor focused on one item 
                // and the selected item on other...
                absorbingGamePadInputs = true;

                NationItem oldFocusedItem = focusedItem;

                if (selectedItem == null)
                {
                    focusedItem = null;

                    for (int i = 0; i < nationItems.Length && focusedItem == null; i++)
                    {
                        // Finished nations are skipped, so gamepad focus starts on a nation that
                        // still has puzzles to play; if every selectable nation is finished,
                        // focusedItem stays null.
                        if (nationItems[i].IsSelectable && nationItems[i].State != NationProfileState.Finished)
                        {
                            focusedItem = nationItems[i];
                        }
                    }

                    if (focusedItem != null && !focusedItem.IsFocused)
                    {
                        focusedItem.GainFocus();
                    }
                }
                else
                {
                    focusedItem = selectedItem;

                    if (!focusedItem.IsFocused)
                    {
                        focusedItem.GainFocus();
                    }
                }

                if (focusedItem != oldFocusedItem)
                {
                    int nationIndex = focusedItem != null ? (int)focusedItem.Nation : -1;

                    focusedNationParam.SetValue(nationIndex);

                    if (oldFocusedItem != null && oldFocusedItem.IsFocused)
                    {
                        oldFocusedItem.LoseFocus();
                    }
                }
            }
            else
            {
                // The event fires only when the selection actually changes. If nothing is focused,
                // the selection is cleared to null.
                if (focusedItem != selectedItem)
                {
                    if (selectedItem != null && selectedItem.IsSelected)
                    {
                        selectedItem.Deselect();
                    }

                    selectedItem = focusedItem;

                    if (selectedItem != null && !selectedItem.IsSelected)
                    {
                        selectedItem.Select();
                    }

                    int nationIndex = selectedItem != null ? (int)selectedItem.Nation : -1;

                    selectedNationParam.SetValue(nationIndex);

                    if (selectedNationChanged != null)
                    {
                        selectedNationChanged(this, null);
                    }
                }

                // Gamepad mode ends after every commit, whether or not the selection changed.
                absorbingGamePadInputs = false;
            }
        }

        /// <summary>
        /// B cancels gamepad mode and drops focus but keeps the current selection. Outside gamepad
        /// mode it does nothing, and unlike the A handler it does not check focused or enabled.
        /// </summary>
        public void OnBGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            if (absorbingGamePadInputs)
            {
                absorbingGamePadInputs = false;

                if (focusedItem != null)
                {
                    focusedItem.LoseFocus();
                    focusedItem = null;
                    focusedNationParam.SetValue(-1);
                }
            }
        }
    }
}
