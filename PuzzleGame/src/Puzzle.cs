/*
 * Runs one jigsaw session: the constructor loads textures and fonts, cuts the background image
 * into a grid of pieces with interlocking tabs, builds a grey and a colour frame texture, sizes
 * and places the board on screen, and creates the helper, piece-server and combo objects. Input
 * handlers subscribed through RegisterCallbacks pick up, move, rotate and drop pieces by mouse or
 * gamepad. Each drop is snapped to the nearest grid corner and tested with the piece's own
 * IsRightPlace. Update counts the clock down and raises the time-out or finished event once, and
 * Render draws table, frame, pieces and overlays back to front in one sprite batch. Most positions
 * are held as fractions of the screen size and turned into pixels only when a piece is moved or
 * tested. UnloadResources unsubscribes the handlers before it clears setupInfo, and the object is
 * not usable after it.
 */
#region Using Statements
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

using System.Xml.XPath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GUI2D;

using PuzzleSetupInfo;
using PuzzleWorldMenu;
using Audio;

namespace PuzzleGame
{
    /// <summary>
    /// Subclasses can override the virtual Update, Render, Pause, Resume, SetDefaultMasks and every
    /// input handler; the protected fields are the shared state those overrides read and change.
    /// </summary>
    public class Puzzle
    {
        /// <summary>
        /// Seconds a gamepad direction must stay held before the row or focus step repeats; see
        /// OnGamePadUpdate.
        /// </summary>
        protected const float timePressingGamePadButtonToRepeat = 0.5f;

        public const int MinXSizeForAPiece = 25;
        public const int MinYSizeForAPiece = 25;

        /// <summary>
        /// Upper bound in pixels for the board on screen; the constructor shrinks the image to fit
        /// inside it but never enlarges it.
        /// </summary>
        public const int PuzzleMaxWidth = 700;
        public const int PuzzleMaxHeight = 500;
        /// <summary>
        /// Width in pixels of the white margin added around the image in both generated frame
        /// textures and around the board when it is drawn.
        /// </summary>
        public const int BlackAndWhiteVerticalBorder = 15;
        public const int BlackAndWhiteHorizontalBorder = 15;

        /// <summary>
        /// Pixels per second a carried piece moves at full thumbstick deflection, before the
        /// squared response curve in OnGamePadUpdate is applied.
        /// </summary>
        public const int GamePadVelocityXAxis = 1000;
        public const int GamePadVelocityYAxis = 600;
        
        /// <summary>
        /// Indices into effectsFonts.
        /// </summary>
        public const int CartoonEffectsFontIndex = 0;
        public const int TimerEffectsFontIndex = 1;

        /// <summary>
        /// Holds the game, content manager, screen size and input manager used throughout;
        /// UnloadResources clears it, so nothing that reads it may run afterwards.
        /// </summary>
        protected PuzzleGameSetupInfo setupInfo;
        protected SpriteBatch spriteBatch;
        protected AudioManager audioManager;

        protected Texture2D tableImage;
        protected Texture2D backgroundImage;
        protected Texture2D blackAndWhiteImage;
        protected Texture2D colorImage;
        protected Texture2D glowTexture;

        /// <summary>
        /// Four corner pin sprites, ordered top-right, bottom-right, bottom-left, top-left;
        /// pinPositions uses the same order.
        /// </summary>
        protected Texture2D[] pins = new Texture2D[4];
        protected Vector2[] pinPositions = new Vector2[4];

        protected SpriteFont[] effectsFonts = new SpriteFont[2];

        /// <summary>
        /// Order in this array is both draw order and hit-test order: later entries are drawn on
        /// top and FindPieceUnderPos checks them first.
        /// </summary>
        protected PuzzlePiece[] pieces;
        /// <summary>
        /// Grid size is copied in from setupInfo by the constructor; its random margins are read by
        /// GeneratePieceDivisions.
        /// </summary>
        protected PuzzleDivisionConfig divisionConfig = new PuzzleDivisionConfig();
        protected ComboManager comboManager;
        protected PieceServer pieceServer;

        /// <summary>
        /// Seeded from setupInfo.RandSeed. Cuts, tabs and orientations all draw from it in a fixed
        /// order, so the same seed and image give the same puzzle, and changing the order of the
        /// calls changes the puzzle.
        /// </summary>
        protected Random rand;

        protected SpriteFont authorNameSpriteFont;
        protected string authorName;
        protected Vector2 authorNameStringSize;

        /// <summary>
        /// Piece currently carried by mouse or gamepad, or null. It is drawn last and receives
        /// movement, and setting it back to null releases the piece.
        /// </summary>
        protected PuzzlePiece movingPiece;
        /// <summary>
        /// Where inside the carried piece it was grabbed, as a fraction of screen size, so the
        /// piece keeps that grab point while following the cursor.
        /// </summary>
        protected Vector2 movingPieceOffset;

        protected Point puzzlePos = new Point(100, 50);
        protected GUI2D.Size puzzleSize = new GUI2D.Size(PuzzleMaxWidth, PuzzleMaxHeight);
        /// <summary>
        /// Ratio of on-screen board size to source image size per axis, set by the constructor.
        /// </summary>
        protected Vector2 imageScale = new Vector2(1.0f, 1.0f);
        /// <summary>
        /// Board corners as fractions of the screen size (0 to 1), set by the constructor; SnapPos
        /// and PuzzleScreenSize depend on them.
        /// </summary>
        protected Vector2 topLeftPuzzleCorner;
        protected Vector2 bottomRightPuzzleCorner;

        /// <summary>
        /// Bounds of the area for loose pieces, as fractions of screen size; the constructor
        /// replaces these initial values.
        /// </summary>
        protected float minYForLoosePieces = 0.8f;
        protected float maxYForLoosePieces = 0.9f;
        protected float MinXForLoosePieces = 0.16f;
        protected float MaxXForLoosePieces = 0.9f;

        /// <summary>
        /// Left edge of each column and top edge of each row as a fraction of the source image
        /// size. Entry 0 is 0 and entry i lies near i/n. GeneratePieceDivisions fills them and
        /// SnapPos reads them, so a snapped top-left corner always lies on one of these pairs.
        /// </summary>
        protected float[] listOfColumnPos;
        protected float[] listOfRowPos;

        /// <summary>
        /// timeRemaining counts down from setupInfo.InitialTime while not paused; timePlaying
        /// counts up over the same frames.
        /// </summary>
        protected float timePlaying = 0.0f;
        protected float timeRemaining;

        protected int numPiecesInPlace = 0;
        protected PuzzleStats puzzleStats;

        protected bool paused = false;
        /// <summary>
        /// Set once either end condition has been reported, so the end event and its sound fire a
        /// single time.
        /// </summary>
        protected bool endOfGameNotified = false;

        /// <summary>
        /// Each helper object exists only when its flag was set in setupInfo, and every use
        /// null-checks the object.
        /// </summary>
        protected bool rotationHelperEnabled;
        protected bool imageHelperEnabled;
        protected bool positionHelperEnabled;
        protected RotationHelper rotationHelper;
        protected ImageHelper imageHelper;
        protected PositionHelper positionHelper;
        /// <summary>
        /// True while the left shoulder button is held with no piece carried; it is passed to each
        /// helper's Render.
        /// </summary>
        protected bool helpersHighlighted = false;
        /// <summary>
        /// Seconds the current gamepad direction has been held. It is reset to zero on release and
        /// after every repeat interval.
        /// </summary>
        protected float timePressingGamePadButton;

        /// <summary>
        /// Tint for the colour image drawn over the grey frame; with alpha blending, its alpha
        /// decides how much colour covers the grey.
        /// </summary>
        protected Color puzzleMask = new Color(96, 96, 96);
        protected Color puzzlePiecesMask = Color.White;
        protected Color movingPieceMask = Color.White;

        protected PuzzleInfoDebugManager infoDebugManager = null;

        /// <summary>
        /// When true, a wrong drop sends the piece back to its SafePos; when false, it stays at the
        /// snapped point where it was dropped.
        /// </summary>
        protected bool returnPiecesToSafePosWhenFail = true;

        /// <summary>
        /// The two end events get their arguments from GetPuzzleEventArgs; the two piece events are
        /// raised with null arguments.
        /// </summary>
        public event OnPuzzleEvent PuzzleFinishedEvent;
        public event OnPuzzleEvent TimeFinishedEvent;
        public event OnPuzzleEvent PieceCorrectlyPlaced;
        public event OnPuzzleEvent PieceWronglyPlaced;

        public PuzzleGameSetupInfo SetupInfo
        {
            get { return setupInfo; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public AudioManager AudioManager
        {
            get { return audioManager; }
        }

        public Texture2D TableImage
        {
            get { return tableImage; }
        }

        public Texture2D BackgroundImage
        {
            get { return backgroundImage; }
        }

        public Texture2D BlackAndWhiteImage
        {
            get { return blackAndWhiteImage; }
        }

        public Texture2D ColorImage
        {
            get { return colorImage; }
        }

        public SpriteFont[] EffectsFonts
        {
            get { return effectsFonts; }
        }

        internal PuzzlePiece[] Pieces
        {
            get { return pieces; }
        }

        public ComboManager ComboManager
        {
            get { return comboManager; }
        }

        public PieceServer PieceServer
        {
            get { return pieceServer; }
        }

        public PuzzlePiece MovingPiece
        {
            get { return movingPiece; }
        }

        public string AuthorName
        {
            get { return authorName; }
            set { authorName = value; }
        }

        public Vector2 TopLeftPuzzleCorner
        {
            get
            {
                return topLeftPuzzleCorner;
            }

            internal set
            {
                topLeftPuzzleCorner = value;
            }
        }

        public Vector2 BottomRightPuzzleCorner
        {
            get
            {
                return bottomRightPuzzleCorner;
            }

            internal set
            {
                bottomRightPuzzleCorner = value;
            }
        }

        /// <summary>
        /// Board size as a fraction of screen size, e.g. a 700x400 board on a 1280x720 screen gives
        /// about (0.547, 0.556).
        /// </summary>
        public Vector2 PuzzleScreenSize
        {
            get
            {
                return bottomRightPuzzleCorner - topLeftPuzzleCorner;
            }
        }

        public Point PuzzlePos
        {
            get
            {
                return puzzlePos;
            }

            internal set
            {
                puzzlePos = value;
            }
        }

        public GUI2D.Size PuzzleSize
        {
            get
            {
                return puzzleSize;
            }

            internal set
            {
                puzzleSize = value;
            }
        }

        /// <summary>
        /// Board rectangle in pixels, built from puzzlePos and puzzleSize.
        /// </summary>
        public Rectangle PuzzleRect
        {
            get
            {
                return new Rectangle(puzzlePos.X, puzzlePos.Y, puzzleSize.Width, puzzleSize.Height);
            }
        }

        public bool ReturnPiecesToSafePosWhenFail
        {
            get { return returnPiecesToSafePosWhenFail; }
            set { returnPiecesToSafePosWhenFail = value; }
        }

        public Vector2 ImageScale
        {
            get
            {
                return imageScale;
            }
        }

        public float TimeRemaining
        {
            get
            {
                return timeRemaining;
            }

            internal set
            {
                timeRemaining = value;
            }
        }

        public int NumPiecesInPlace
        {
            get
            {
                return numPiecesInPlace;
            }
        }

        /// <summary>
        /// Counted from the division grid rather than the pieces array, e.g. 8 columns by 6 rows
        /// gives 48.
        /// </summary>
        public int TotalNumOfPieces
        {
            get
            {
                return divisionConfig.NumDivisionsX * divisionConfig.NumDivisionsY;
            }
        }

        /// <summary>
        /// True once every piece is placed or the clock is at or below zero; unlike
        /// endOfGameNotified, it does not wait for an Update call.
        /// </summary>
        public bool Finished
        {
            get
            {
                return (numPiecesInPlace == TotalNumOfPieces) || (timeRemaining <= 0.0f);
            }
        }

        public PuzzleStats PuzzleStats
        {
            get { return puzzleStats; }
        }

        public Color PuzzleMask
        {
            get
            {
                return puzzleMask;
            }

            set
            {
                puzzleMask = value;
            }
        }

        public Color PuzzlePiecesMask
        {
            get
            {
                return puzzlePiecesMask;
            }

            set
            {
                puzzlePiecesMask = value;
            }
        }

        public Color MovingPieceMask
        {
            get
            {
                return movingPieceMask;
            }

            set
            {
                movingPieceMask = value;
            }
        }

        public bool RotationHelperEnabled
        {
            get
            {
                return rotationHelperEnabled;
            }
        }

        public bool ImageHelperEnabled
        {
            get
            {
                return imageHelperEnabled;
            }
        }

        public bool PositionHelperEnabled
        {
            get
            {
                return positionHelperEnabled;
            }
        }

        public RotationHelper RotationHelper
        {
            get { return rotationHelper; }
        }

        public ImageHelper ImageHelper
        {
            get { return imageHelper; }
        }

        public PositionHelper PositionHelper
        {
            get { return positionHelper; }
        }

        public bool Paused
        {
            get { return paused; }
        }

        public bool EndOfGameNotified
        {
            get { return endOfGameNotified; }
        }

        /// <summary>
        /// Reports zero once Finished is true, otherwise the combo manager's current value.
        /// </summary>
        public float CurrentComboTime
        {
            get
            {
                if (Finished)
                    return 0.0f;
                else
                    return comboManager.CurrentComboTime;
            }
        }

        /// <summary>
        /// Order matters here. The background image must be loaded before the grey texture and the
        /// pieces are built from its pixels. The author font must be loaded before
        /// AcquireAuthorNameFromImagePath measures the name. The column and row arrays must exist
        /// before GeneratePieces fills them.
        /// </summary>
        public Puzzle(PuzzleGameSetupInfo setupInfo, LoadingProgress loadingProgress)
        {
            this.setupInfo = setupInfo;

            rand = new Random(setupInfo.RandSeed);

            spriteBatch = new SpriteBatch(setupInfo.Game.GraphicsDevice);

            // Status strings for the loading screen, in Spanish or English depending on
            // LanguageHelper.
            bool spanish = LanguageHelper.Language == Language.Spanish;
            string loadingBackgroundStatus = spanish ? "Cargando fondo..." : "Loading background...";
            string loadingImageStatus = spanish ? "Cargando imagen..." : "Loading image...";
            string generatingBlackAndWhiteStatus = spanish ? "Generando imagen en blanco y negro..." : "Generating black and white image...";
            string generatingPiecesStatus = spanish ? "Generando piezas..." : "Generating pieces...";
            string loadingOtherResources = spanish ? "Cargando otras texturas y objectos del juego..." : "Loading other textures and game objects...";

            loadingProgress.UpdateProgress(loadingBackgroundStatus);
            tableImage = setupInfo.Game.Content.Load<Texture2D>("Backgrounds/GameBackground1280"); 

            loadingProgress.UpdateProgress(loadingImageStatus);
            backgroundImage = setupInfo.Game.Content.Load<Texture2D>(setupInfo.ImagePath);
            effectsFonts[CartoonEffectsFontIndex] = setupInfo.Game.Content.Load<SpriteFont>("Fonts/ToonFont24");
            effectsFonts[TimerEffectsFontIndex] = setupInfo.Game.Content.Load<SpriteFont>("Fonts/TimerFont");
            authorNameSpriteFont = setupInfo.Game.Content.Load<SpriteFont>("Fonts/TinySeriousFont");
            AcquireAuthorNameFromImagePath(setupInfo.ImagePath);

            loadingProgress.UpdateProgress(generatingBlackAndWhiteStatus);
            GenerateBlackAndWhiteImage();

            audioManager = new AudioManager("Content/Audio/PuzzleWorld.xgs", "Content/Audio/Wave Bank.xwb", "Content/Audio/Sound Bank.xsb");

            rotationHelperEnabled = setupInfo.RotationHelperEnabled;
            imageHelperEnabled = setupInfo.ImageHelperEnabled;
            positionHelperEnabled = setupInfo.PositionHelperEnabled;

            if (rotationHelperEnabled)
                rotationHelper = new RotationHelper(this);

            if (imageHelperEnabled)
                imageHelper = new ImageHelper(this);

            if (positionHelperEnabled)
                positionHelper = new PositionHelper(this);

            // Subscribes the input handlers now; UnloadResources must call
            // RegisterCallbacks(false) to undo it.
            RegisterCallbacks(true);

            divisionConfig.NumDivisionsX = setupInfo.NumDivX;
            divisionConfig.NumDivisionsY = setupInfo.NumDivY;
            listOfColumnPos = new float[setupInfo.NumDivX];
            listOfRowPos = new float[setupInfo.NumDivY];

            DateTime startTime = DateTime.Now;
            loadingProgress.UpdateProgress(generatingPiecesStatus);
            GeneratePieces(divisionConfig);
            RandomizePiecePositions();
            loadingProgress.UpdateProgress(loadingOtherResources);
            DateTime endTime = DateTime.Now;
            TimeSpan generationTime = endTime - startTime;

            // Fits the image inside PuzzleMaxWidth by PuzzleMaxHeight without enlarging it.
            // Example: a 1400x800 image gives 0.5 and 0.625, so the scale is 0.5 and the board is
            // 700x400; a 600x400 image stays at scale 1.0.
            float widthProp = (float)PuzzleMaxWidth / (float)backgroundImage.Width;
            float heightProp = (float)PuzzleMaxHeight / (float)backgroundImage.Height;
            float proportionToScale = Math.Min(1.0f, Math.Min(widthProp, heightProp));

            int sizeX = (int)Math.Round((double)(proportionToScale * (float)backgroundImage.Width));
            int sizeY = (int)Math.Round((double)(proportionToScale * (float)backgroundImage.Height));
            puzzleSize = new GUI2D.Size(sizeX, sizeY);

            // Right-aligns the board with a 105 pixel gap to the right screen edge and 36 pixels
            // from the top; on a 1280 wide screen a 700 wide board starts at x = 475.
            puzzlePos.X = setupInfo.ScreenSize.Width - PuzzleSize.Width - 105;
            puzzlePos.Y = 36;
            imageScale = new Vector2((float)puzzleSize.Width / (float)backgroundImage.Width, (float)puzzleSize.Height / (float)backgroundImage.Height);

            // Board corners as fractions of the screen, the coordinate space used by SnapPos, the
            // mouse handlers and the loose-piece bounds.
            topLeftPuzzleCorner.X = (float)puzzlePos.X / (float)setupInfo.ScreenSize.Width;
            topLeftPuzzleCorner.Y = (float)puzzlePos.Y / (float)setupInfo.ScreenSize.Height;

            bottomRightPuzzleCorner.X = (float)(puzzlePos.X + puzzleSize.Width) / (float)setupInfo.ScreenSize.Width;
            bottomRightPuzzleCorner.Y = (float)(puzzlePos.Y + puzzleSize.Height) / (float)setupInfo.ScreenSize.Height;

            // Size of one grid cell as a fraction of the screen. The right and bottom loose-piece
            // limits are pulled in by one cell so a piece placed there stays on screen.
            Vector2 pieceSizeScreenRelative = new Vector2(PuzzleScreenSize.X / divisionConfig.NumDivisionsX,
                                                          PuzzleScreenSize.Y / divisionConfig.NumDivisionsY);
            minYForLoosePieces = topLeftPuzzleCorner.Y + bottomRightPuzzleCorner.Y;
            maxYForLoosePieces = 0.975f - pieceSizeScreenRelative.Y;
            MinXForLoosePieces = 0.20f;
            MaxXForLoosePieces = 0.90f - pieceSizeScreenRelative.X;

            glowTexture = setupInfo.Game.Content.Load<Texture2D>("GameObjects/Glow");
            pins[0] = setupInfo.Game.Content.Load<Texture2D>("GameObjects/Pin_TopRight");
            pins[1] = setupInfo.Game.Content.Load<Texture2D>("GameObjects/pin_BottomRight");
            pins[2] = setupInfo.Game.Content.Load<Texture2D>("GameObjects/pin_BottomLeft");
            pins[3] = setupInfo.Game.Content.Load<Texture2D>("GameObjects/pin_TopLeft");

            // Pins sit just outside each corner of the board; the offsets are in pixels relative
            // to those corners.
            pinPositions[0] = new Vector2(PuzzlePos.X + PuzzleSize.Width - 5, PuzzlePos.Y - 35);
            pinPositions[1] = new Vector2(PuzzlePos.X + PuzzleSize.Width - 5, PuzzlePos.Y + PuzzleSize.Height - 15);
            pinPositions[2] = new Vector2(PuzzlePos.X - 45, PuzzlePos.Y + PuzzleSize.Height - 15);
            pinPositions[3] = new Vector2(PuzzlePos.X - 45, PuzzlePos.Y - 35);

            timeRemaining = setupInfo.InitialTime;

            puzzleStats = new PuzzleStats(TotalNumOfPieces, timeRemaining);
            // The piece server gets the vertical band for loose pieces, with its lower limit
            // pushed back out by one cell height.
            pieceServer = new PieceServer(this, minYForLoosePieces, maxYForLoosePieces + pieceSizeScreenRelative.Y);
            CreateComboManager();

            infoDebugManager = new PuzzleInfoDebugManager(setupInfo.InputManager, this);
        }

        ~Puzzle()
        {
        }

        /// <summary>
        /// Releases everything the constructor created. RegisterCallbacks(false) runs first because
        /// it reads setupInfo, which is cleared further down; the object must not be updated or
        /// rendered after this call.
        /// </summary>
        public void UnloadResources()
        {
            RegisterCallbacks(false);

            comboManager.UnloadResources();
            if (rotationHelper != null)
                rotationHelper.UnloadResources();
            if (imageHelper != null)
                imageHelper.UnloadResources();
            if (positionHelper != null)
                positionHelper.UnloadResources();
            pieceServer.UnloadResources();
            infoDebugManager.UnloadResources();

            comboManager = null;
            rotationHelper = null;
            imageHelper = null;
            positionHelper = null;
            pieceServer = null;
            infoDebugManager = null;

            setupInfo = null;
            // The sprite batch was created by the constructor itself, so it is disposed here.
            spriteBatch.Dispose();
            spriteBatch = null;
            puzzleStats = null;
            audioManager = null;

            // Each piece releases its own resources before the array is dropped.
            foreach (PuzzlePiece piece in pieces)
                piece.UnloadResources();

            pieces = null;
            backgroundImage = null;
            // The grey and colour textures were made here; the other images belong to the content
            // manager.
            blackAndWhiteImage.Dispose();
            blackAndWhiteImage = null;
            colorImage.Dispose();
            tableImage = null;

            for (int i = 0; i < effectsFonts.Length; ++i)
                effectsFonts[i] = null;
            effectsFonts = null;
        }

        /// <summary>
        /// Adds or removes every input handler. Removal works with a fresh delegate because
        /// delegates compare equal by target and method. Calling it twice with true would subscribe
        /// each handler twice.
        /// </summary>
        public void RegisterCallbacks(bool register)
        {
            if (register)
            {
                setupInfo.InputManager.MouseUpdateEvent += new OnMouseEvent(OnMouseEvent);
                setupInfo.InputManager.LeftMouseButtonPressedEvent += new OnMouseEvent(OnLeftMouseButtonPressed);
                setupInfo.InputManager.LeftMouseButtonReleasedEvent += new OnMouseEvent(OnLeftMouseButtonReleased);
                setupInfo.InputManager.RightMouseButtonReleasedEvent += new OnMouseEvent(OnRightMouseButtonReleased);
                setupInfo.InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);

                setupInfo.InputManager.GamePadUpdateEvent += new OnGamePadEvent(OnGamePadUpdate);
                setupInfo.InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnAGamePadButtonReleased);
                setupInfo.InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnBGamePadButtonReleased);
                setupInfo.InputManager.LeftShoulderGamePadButtonReleasedEvent += new OnGamePadEvent(OnLeftShoulderGamePadButtonReleased);
                setupInfo.InputManager.RightShoulderGamePadButtonReleasedEvent += new OnGamePadEvent(OnRightShoulderGamePadButtonReleased);
                
                
            }
            else
            {
                setupInfo.InputManager.MouseUpdateEvent -= new OnMouseEvent(OnMouseEvent);
                setupInfo.InputManager.LeftMouseButtonPressedEvent -= new OnMouseEvent(OnLeftMouseButtonPressed);
                setupInfo.InputManager.LeftMouseButtonReleasedEvent -= new OnMouseEvent(OnLeftMouseButtonReleased);
                setupInfo.InputManager.RightMouseButtonReleasedEvent -= new OnMouseEvent(OnRightMouseButtonReleased);
                setupInfo.InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);

                setupInfo.InputManager.GamePadUpdateEvent -= new OnGamePadEvent(OnGamePadUpdate);
                setupInfo.InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnAGamePadButtonReleased);
                setupInfo.InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnBGamePadButtonReleased);
                setupInfo.InputManager.LeftShoulderGamePadButtonReleasedEvent -= new OnGamePadEvent(OnLeftShoulderGamePadButtonReleased);
                setupInfo.InputManager.RightShoulderGamePadButtonReleasedEvent -= new OnGamePadEvent(OnRightShoulderGamePadButtonReleased);
            }
        }

        /// <summary>
        /// Runs once per frame. The clock and play time advance only when not paused, but the
        /// end-of-game check runs every frame. Time running out is tested first, so if the clock
        /// reaches zero in the same frame the last piece lands, the time-out event is the one
        /// raised.
        /// </summary>
        public virtual void Update(float elapsedInSecs)
        {
            audioManager.Update(elapsedInSecs);

            if (!paused)
            {
                timeRemaining -= elapsedInSecs;
                timePlaying += elapsedInSecs;
            }

            if (!endOfGameNotified)
            {
                // Clamps the overshoot to zero before the event reports it.
                if (timeRemaining <= 0.0f)
                {
                    timeRemaining = 0.0f;
                    endOfGameNotified = true;
                    audioManager.PlayCue("TimeFinished");
                    if (TimeFinishedEvent != null)
                        TimeFinishedEvent(this, GetPuzzleEventArgs());
                }
                else if (numPiecesInPlace >= TotalNumOfPieces)
                {
                    endOfGameNotified = true;
                    audioManager.PlayCue("Applause");
                    if (PuzzleFinishedEvent != null)
                        PuzzleFinishedEvent(this, GetPuzzleEventArgs());
                }
            }

            // Helpers, piece server and combo manager receive zero elapsed time while paused, so
            // their own timers stop as well.
            float updatingElapsedInSecs = paused ? 0.0f : elapsedInSecs;

            // Resets the carried piece's tint every frame; any other tint must be set again after
            // this point in each frame.
            movingPieceMask = Color.White;

            if (rotationHelper != null)
                rotationHelper.Update(updatingElapsedInSecs);

            if (imageHelper != null)
                imageHelper.Update(updatingElapsedInSecs);

            if (positionHelper != null)
                positionHelper.Update(updatingElapsedInSecs);

            pieceServer.Update(updatingElapsedInSecs);

            comboManager.Update(updatingElapsedInSecs);
        }

        /// <summary>
        /// Draws back to front in one alpha-blended batch: table, grey frame, colour overlay,
        /// author credit, pins, piece shadows, pieces, the carried piece, then helpers, piece
        /// server and combo manager.
        /// </summary>
        public virtual void Render(float elapsedInSecs)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            int totalScreenWidth, totalScreenHeight;

            totalScreenWidth = setupInfo.ScreenSize.Width;
            totalScreenHeight = setupInfo.ScreenSize.Height;
            spriteBatch.Draw(tableImage, new Rectangle(0, 0, totalScreenWidth, totalScreenHeight), Color.White);

            // Frame rectangle: the board grown by the border on every side, matching the white
            // margin built into both generated textures, e.g. a 700x400 board gives a 730x430
            // frame.
            Rectangle blackAndWhiteRect = new Rectangle(PuzzleRect.X - BlackAndWhiteVerticalBorder, PuzzleRect.Y - BlackAndWhiteHorizontalBorder,
                                                        PuzzleRect.Width + 2 * BlackAndWhiteVerticalBorder, PuzzleRect.Height + 2 * BlackAndWhiteHorizontalBorder);

            spriteBatch.Draw(blackAndWhiteImage, blackAndWhiteRect, Color.White);
            // The colour image is drawn over the grey one, tinted by puzzleMask; SetDefaultMasks
            // uses alpha 0, which leaves only the grey image visible.
            spriteBatch.Draw(colorImage, blackAndWhiteRect, puzzleMask);

            // Right-aligns the credit under the frame: the frame's right edge minus the measured
            // text width minus 20 pixels, 2 pixels below the frame.
            Vector2 authorBoxPos = new Vector2(blackAndWhiteRect.Right - authorNameStringSize.X - 20, blackAndWhiteRect.Bottom + 2);
            spriteBatch.DrawString(authorNameSpriteFont, authorName, authorBoxPos, Color.Black);

            for (int i = 0; i < 4; ++i)
                spriteBatch.Draw(pins[i], pinPositions[i], Color.White);

            // Shadows of all pieces except the carried and focused ones are drawn in a pass before
            // any piece, so no shadow lands on top of a piece.
            PuzzlePiece focusedPuzzlePiece = pieceServer.FocusedPiece;
            foreach (PuzzlePiece puzzlePiece in pieces)
                if ((puzzlePiece != movingPiece) && (puzzlePiece != focusedPuzzlePiece))
                    puzzlePiece.RenderShadow(spriteBatch, puzzlePiecesMask);

            foreach (PuzzlePiece puzzlePiece in pieces)
            {
                if (puzzlePiece != movingPiece)
                {
                    if (puzzlePiece == focusedPuzzlePiece)
                    {
                        // The focused piece grows with focus time up to 1.5x: 0.05 s gives 1.2,
                        // and from 0.125 s on it stays at 1.5.
                        float scale = 1.0f + Math.Min(0.5f, 4.0f * pieceServer.TimeFocusingPiece);
                        puzzlePiece.Render(spriteBatch, puzzlePiecesMask, scale);
                    }
                    else
                    {
                        puzzlePiece.Render(spriteBatch, puzzlePiecesMask);
                    }
                }
            }

            // Drawn after every other piece so the carried piece is always on top.
            if (movingPiece != null)
                movingPiece.Render(spriteBatch, movingPieceMask);

            if (rotationHelper != null)
                rotationHelper.Render(elapsedInSecs, helpersHighlighted);

            if (imageHelper != null)
                imageHelper.Render(elapsedInSecs, helpersHighlighted);

            if (positionHelper != null)
                positionHelper.Render(elapsedInSecs, helpersHighlighted);

            pieceServer.Render(elapsedInSecs);

            comboManager.Render(elapsedInSecs);

            spriteBatch.End();
        }

		// With integers
		public Vector2 SnapPos(Point pt)
        {
            // Converts the pixel point to screen fractions and snaps it with the Vector2 overload;
            // the result is still in screen fractions.
            Vector2 pos = new Vector2((float)pt.X / (float)setupInfo.ScreenSize.Width,
                                      (float)pt.Y / (float)setupInfo.ScreenSize.Height);

            return SnapPos(pos);
        }
						
        /// <summary>
        /// Snaps a screen-fraction position, treated as a piece's top-left corner, to the nearest
        /// grid corner. On each axis the position is made board-relative and clamped to 0..1. It is
        /// then compared with the last start below it and the next start, and the closer one wins,
        /// with ties going to the lower. Example with starts 0, 0.25, 0.5, 0.75: 0.6 has distances
        /// 0.1 and 0.15, giving 0.5; 0.9 has no upper start and gives 0.75.
        /// </summary>
        public Vector2 SnapPos(Vector2 pos)
        {
            Vector2 snappedPos = Vector2.Zero;

            // Puzzle referencing
            Vector2 puzzleSnap = pos - topLeftPuzzleCorner;
            // Clamping makes a drop outside the board snap to an edge cell rather than fall off
            // the grid.
            puzzleSnap.X = MathHelper.Clamp(puzzleSnap.X / PuzzleScreenSize.X, 0.0f, 1.0f);
            puzzleSnap.Y = MathHelper.Clamp(puzzleSnap.Y / PuzzleScreenSize.Y, 0.0f, 1.0f);

            int numDivisionsX = divisionConfig.NumDivisionsX;
            int numDivisionsY = divisionConfig.NumDivisionsY;

            // Column pos
            int posColLowerBound = 0;
            int posCol = 1;
            // Starts at index 1 because column 0 is always at 0. It stops at the first start not
            // below the position, leaving posColLowerBound one index before it.
            while ((posCol < numDivisionsX) && (listOfColumnPos[posCol] < puzzleSnap.X))
            {
                ++posColLowerBound;
                ++posCol;
            }

            if (posCol == numDivisionsX)   // Si este es el caso, no existe cota superior.
            {
                snappedPos.X = listOfColumnPos[numDivisionsX - 1];  // Pos con respecto al puzzle. El tamaño total sería 1.0f.
            }
            else
            {
                float dist1 = Math.Abs(puzzleSnap.X - listOfColumnPos[posColLowerBound]);
                float dist2 = Math.Abs(puzzleSnap.X - listOfColumnPos[posCol]);

                if (dist1 > dist2)
                {
                    snappedPos.X = listOfColumnPos[posCol];       // Pos con respecto al puzzle.
                }
                else
                {
                    snappedPos.X = listOfColumnPos[posColLowerBound];       // Pos con respecto al puzzle.
                }
            }

            // Row pos
            int posRowLowerBound = 0;
            int posRow = 1;
            // Same search as for columns, over the row starts.
            while ((posRow < numDivisionsY) && (listOfRowPos[posRow] < puzzleSnap.Y))
            {
                ++posRowLowerBound;
                ++posRow;
            }

            if (posRow == numDivisionsY)   // Si este es el caso, no existe cota superior.
            {
                snappedPos.Y = listOfRowPos[numDivisionsY - 1];  // Pos con respecto al puzzle. El tamaño total sería 1.0f.
            }
            else
            {
                float dist1 = Math.Abs(puzzleSnap.Y - listOfRowPos[posRowLowerBound]);
                float dist2 = Math.Abs(puzzleSnap.Y - listOfRowPos[posRow]);

                if (dist1 > dist2)
                {
                    snappedPos.Y = listOfRowPos[posRow];       // Pos con respecto al puzzle.
                }
                else
                {
                    snappedPos.Y = listOfRowPos[posRowLowerBound];       // Pos con respecto al puzzle.
                }
            }

            // Back to screen fractions: the board origin plus the grid corner scaled by the board
            // size.
            snappedPos = topLeftPuzzleCorner + snappedPos * PuzzleScreenSize;

            return snappedPos;
        }

        /// <summary>
        /// Pausing freezes the clock and the elapsed time passed to helpers, and makes every input
        /// handler return early; rendering continues.
        /// </summary>
        public virtual void Pause()
        {
            paused = true;
        }

        public virtual void Resume()
        {
            paused = false;
        }

        /// <summary>
        /// Makes the colour overlay fully transparent and the pieces untinted and opaque.
        /// </summary>
        public virtual void SetDefaultMasks()
        {
            puzzleMask = new Color(255, 255, 255, 0);
            puzzlePiecesMask = new Color(255, 255, 255, 255);
        }

        public void ShowPreviousRowOfPieces()
        {
            pieceServer.ShowPreviousRowOfPieces();
        }

        public void ShowNextRowOfPieces()
        {
            pieceServer.ShowNextRowOfPieces();
        }

        /// <summary>
        /// The score has three parts: whole seconds left times the difficulty enum's integer value
        /// times 10, 5 points per second the starting time is below 300, and 20 per piece. Example:
        /// 120 s left at difficulty value 2, a 180 s start and 48 pieces give 2400 + 600 + 960 =
        /// 3960. A start above 300 seconds makes the middle part negative.
        /// </summary>
        public int CalculateScore(out int timeLeftScore, out int initTimeScore, out int numPiecesScore)
        {
            int timeLeft = (int)TimeRemaining;
            int difficulty = (int)setupInfo.TimeDifficulty;

            int TotalNumberOfPieces = puzzleStats.TotalNumOfPieces;
            int InitialTime = (int)puzzleStats.InitialTime;

            timeLeftScore = timeLeft * difficulty * 10;
            initTimeScore = (300 - InitialTime) * 5;
            numPiecesScore = TotalNumberOfPieces * 20;

            return timeLeftScore + initTimeScore + numPiecesScore;
        }

        /// <summary>
        /// Cuts the source image into numDivisionsX by numDivisionsY pieces in row-major order. The
        /// image pixels are read once and shared with every piece. Cuts come from
        /// GeneratePieceDivisions and tab shapes from GeneratePuzzleAppendiceConfigs, and both must
        /// run before the loop.
        /// </summary>
        protected void GeneratePieces(PuzzleDivisionConfig config)
        {
            int numDivisionsX = config.NumDivisionsX;
            int numDivisionsY = config.NumDivisionsY;
            int totalPieces = numDivisionsX * numDivisionsY;

            pieces = new PuzzlePiece[totalPieces];

            int totalPixels = backgroundImage.Height * backgroundImage.Width;
            Color[] currentImageMatrix = new Color[totalPixels];

            backgroundImage.GetData<Color>(currentImageMatrix);

            GeneratePieceDivisions(config);
            
            PuzzleAppendixConfig[] verticalConfigs;
            PuzzleAppendixConfig[] horizontalConfigs;
            GeneratePuzzleAppendiceConfigs(config, out verticalConfigs, out horizontalConfigs);

            for (int i = 0; i < numDivisionsY; ++i)
            {
                // Each row spans from its own start to the next row's start; the last row runs to
                // the image's bottom edge, and the last column likewise runs to its right edge.
                float posY = (listOfRowPos[i]) * backgroundImage.Height;

                float endY;

                if (i == numDivisionsY - 1)
                    endY = (float)backgroundImage.Height;
                else
                    endY = (listOfRowPos[i + 1]) * backgroundImage.Height;

                for (int j = 0; j < numDivisionsX; ++j)
                {
                    float posX = (listOfColumnPos[j]) * backgroundImage.Width;

                    float endX;

                    if (j == numDivisionsX - 1)
                        endX = (float)Math.Round((double)backgroundImage.Width);
                    else
                        endX = (float)Math.Round((double)((listOfColumnPos[j + 1]) * backgroundImage.Width));

                    // Width and height in whole source pixels, from the truncated start to the end
                    // edge.
                    int width = (int)endX - (int)posX;
                    int height = (int)endY - (int)posY;
                    int posColPiece = (int)posX;
                    int posRowPiece = (int)posY;

                    GUI2D.Size size = new GUI2D.Size();

                    if (j != numDivisionsX - 1)
                    {
                        size.Width = (int)Math.Round((double)(PuzzleSize.Width * (listOfColumnPos[j + 1] - listOfColumnPos[j])));
                    }
                    else
                    {
                        size.Width = (int)Math.Round((double)(PuzzleSize.Width * (1.0f - listOfColumnPos[j])));
                    }

                    if (i != numDivisionsY - 1)
                    {
                        size.Height = (int)Math.Round((double)(PuzzleSize.Height * (listOfRowPos[i + 1] - listOfRowPos[i])));
                    }
                    else
                    {
                        size.Height = (int)Math.Round((double)(PuzzleSize.Height * (1.0f - listOfRowPos[i])));
                    }

                    // Each piece owns two adjacent slots in each config array: left and right in
                    // verticalConfigs, top and bottom in horizontalConfigs, both starting at twice
                    // its row-major index.
                    int pieceIndex = 2 * (i * numDivisionsX + j);
                    PuzzleAppendixConfig[] appendixConfigs = new PuzzleAppendixConfig[4];
                    appendixConfigs[0] = verticalConfigs[pieceIndex];
                    appendixConfigs[1] = verticalConfigs[pieceIndex + 1];
                    appendixConfigs[2] = horizontalConfigs[pieceIndex];
                    appendixConfigs[3] = horizontalConfigs[pieceIndex + 1];

                    // Stored at the row-major index; RandomizePiecePositions later reorders the
                    // array.
                    pieces[i * config.NumDivisionsX + j] = CreatePiece(posColPiece, posRowPiece,
                                                                             width, height, currentImageMatrix,
                                                                             appendixConfigs, config);
                }
            }
        }

        /// <summary>
        /// Places the cut lines. Cut i starts at i/n, and every cut after the first is moved by a
        /// random amount in [-r/2, r/2) with r = RandomMargin / n, then rounded to a whole source
        /// pixel. Example: 4 columns, margin 0.2 and an 800 pixel image give r = 0.05, so cut 1
        /// falls between 0.225 and 0.275; 0.2612 becomes 209 pixels, stored as 0.26125. The first
        /// cut always stays at 0.
        /// </summary>
        protected void GeneratePieceDivisions(PuzzleDivisionConfig config)
        {
            int numDivisionsX = config.NumDivisionsX;
            int numDivisionsY = config.NumDivisionsY;

            float offset = 0.0f;
            float randomOffsetX = config.RandomMarginX * (1.0f / numDivisionsX);
            for (int i = 0; i < numDivisionsX; ++i)
            {
                offset = (float)i / (float)numDivisionsX;
                if (i > 0)
                {
                    offset += (float)rand.NextDouble() * randomOffsetX - 0.5f * randomOffsetX;

                    float newOffset = (float)Math.Round((double)(offset * (float)backgroundImage.Width));
                    offset = newOffset / (float)backgroundImage.Width;
                }

                listOfColumnPos[i] = offset;
            }

            offset = 0.0f;
            float randomOffsetY = config.RandomMarginY * (1.0f / numDivisionsY);
            for (int i = 0; i < numDivisionsY; ++i)
            {
                offset = (float)i / (float)numDivisionsY;
                if (i > 0)
                {
                    offset += (float)rand.NextDouble() * randomOffsetY - 0.5f * randomOffsetY;

                    float newOffset = (float)Math.Round((double)(offset * (float)backgroundImage.Height));
                    offset = newOffset / (float)backgroundImage.Height;
                }

                listOfRowPos[i] = offset;
            }
        }

        /// <summary>
        /// Chooses tab shapes for every side of every piece so that neighbours interlock. A left
        /// side copies Dist from the right side of the piece before it and takes the opposite type,
        /// so an outside tab meets an inside slot. A top side does the same with the bottom side of
        /// the piece above. Sides on the board border get NoAppendix, and right and bottom sides
        /// get a random type.
        /// </summary>
        protected void GeneratePuzzleAppendiceConfigs(PuzzleDivisionConfig config,
                                                        out PuzzleAppendixConfig[] verticalConfigs,
                                                        out PuzzleAppendixConfig[] horizontalConfigs)
        {
            int numDivisionsX = config.NumDivisionsX;
            int numDivisionsY = config.NumDivisionsY;

            int numVerticalAppendix = 2 * numDivisionsX * numDivisionsY;
            int numHorizontalAppendix = 2 * numDivisionsX * numDivisionsY;

            verticalConfigs = new PuzzleAppendixConfig[numVerticalAppendix];
            horizontalConfigs = new PuzzleAppendixConfig[numHorizontalAppendix];

            // Tab size is a quarter of a cell in source pixels, capped at 64 and rounded: a 1000
            // pixel wide image in 5 columns gives 50, while in 3 columns 83.3 becomes 64.
            float maxAppendixWidth = Math.Min(0.25f * ((float)backgroundImage.Width / (float)numDivisionsX), 64);
            float maxAppendixHeight = Math.Min(0.25f * ((float)backgroundImage.Height / (float)numDivisionsY), 64);

            maxAppendixWidth = (float)Math.Round((double)maxAppendixWidth);
            maxAppendixHeight = (float)Math.Round((double)maxAppendixHeight);

            for (int y = 0; y < numDivisionsY; ++y)
            {
                for (int x = 0; x < numDivisionsX; ++x)
                {
                    int indexL = 2 * (y * numDivisionsX + x);

                    verticalConfigs[indexL] = new PuzzleAppendixConfig();
                    verticalConfigs[indexL].Side = PuzzlePieceSide.Left;
                    // Left and right sides use the height-based limit; top and bottom sides use
                    // the width-based one.
                    verticalConfigs[indexL].MaxAppendixSize = maxAppendixHeight;
                    if (x == 0)
                    {
                        verticalConfigs[indexL].AppendixType = PuzzleAppendixType.NoAppendix;
                    }
                    else
                    {
                        // Index one lower is the right side of piece x − 1, completed in the
                        // previous iteration including its Dist increment, so the shared edge gets
                        // the same curve.
                        for (int i = 0; i < verticalConfigs[indexL].Dist.Length; ++i)
                            verticalConfigs[indexL].Dist[i] = verticalConfigs[indexL - 1].Dist[i];

                        if (verticalConfigs[indexL - 1].AppendixType == PuzzleAppendixType.Outside)
                            verticalConfigs[indexL].AppendixType = PuzzleAppendixType.Inside;
                        else
                            verticalConfigs[indexL].AppendixType = PuzzleAppendixType.Outside;
                    }


                    verticalConfigs[indexL + 1] = new PuzzleAppendixConfig();
                    verticalConfigs[indexL + 1].Side = PuzzlePieceSide.Right;
                    verticalConfigs[indexL + 1].MaxAppendixSize = maxAppendixHeight;
                    if (x == numDivisionsX - 1)
                    {
                        verticalConfigs[indexL + 1].AppendixType = PuzzleAppendixType.NoAppendix;
                    }
                    else
                    {
                        if (rand.Next(2) == 0)
                            verticalConfigs[indexL + 1].AppendixType = PuzzleAppendixType.Inside;
                        else
                            verticalConfigs[indexL + 1].AppendixType = PuzzleAppendixType.Outside;
                    }

                    // Each Dist value is increased by a random 0.025 to 0.075; the left side of
                    // the next piece copies the result.
                    for (int i = 0; i < verticalConfigs[indexL + 1].Dist.Length; ++i)
                        verticalConfigs[indexL + 1].Dist[i] += 0.025f + (float)(rand.NextDouble() * 0.05f);
                }
            }

            for (int y = 0; y < numDivisionsY; ++y)
            {
                for (int x = 0; x < numDivisionsX; ++x)
                {
                    int indexT = 2 * (y * numDivisionsX + x);

                    horizontalConfigs[indexT] = new PuzzleAppendixConfig();
                    horizontalConfigs[indexT].Side = PuzzlePieceSide.Top;
                    horizontalConfigs[indexT].MaxAppendixSize = maxAppendixWidth;
                    if (y == 0)
                    {
                        horizontalConfigs[indexT].AppendixType = PuzzleAppendixType.NoAppendix;
                    }
                    else
                    {
                        for (int i = 0; i < horizontalConfigs[indexT].Dist.Length; ++i)
                            horizontalConfigs[indexT].Dist[i] = horizontalConfigs[indexT - 2 * numDivisionsX + 1].Dist[i];

                        if (horizontalConfigs[indexT - 2 * numDivisionsX + 1].AppendixType == PuzzleAppendixType.Outside)
                            horizontalConfigs[indexT].AppendixType = PuzzleAppendixType.Inside;
                        else
                            horizontalConfigs[indexT].AppendixType = PuzzleAppendixType.Outside;
                    }

                    horizontalConfigs[indexT + 1] = new PuzzleAppendixConfig();
                    horizontalConfigs[indexT + 1].Side = PuzzlePieceSide.Bottom;
                    horizontalConfigs[indexT + 1].MaxAppendixSize = maxAppendixWidth;
                    if (y == numDivisionsY - 1)
                    {
                        horizontalConfigs[indexT + 1].AppendixType = PuzzleAppendixType.NoAppendix;
                    }
                    else
                    {
                        if (rand.Next(2) == 0)
                            horizontalConfigs[indexT + 1].AppendixType = PuzzleAppendixType.Inside;
                        else
                            horizontalConfigs[indexT + 1].AppendixType = PuzzleAppendixType.Outside;
                    }

                    // Each Dist value is increased by a random 0.025 to 0.075; the top side of the
                    // piece below copies the result.
                    for (int i = 0; i < horizontalConfigs[indexT + 1].Dist.Length; ++i)
                        horizontalConfigs[indexT + 1].Dist[i] += 0.025f + (float)(rand.NextDouble() * 0.05f);
                }
            }
        }

        /// <summary>
        /// Gives every piece a random orientation of 0, 90, 180 or 270 degrees, then swaps each
        /// array slot with a randomly chosen slot, which changes draw order and hit-test order.
        /// </summary>
        protected void RandomizePiecePositions()
        {
            for (int i = 0; i < pieces.Length; i++)
                pieces[i].Orientation = rand.Next(4) * 90;

            for (int i = 0; i < pieces.Length; i++)
            {
                int rndPos = rand.Next(pieces.Length);
                if (i != rndPos)
                {
                    PuzzlePiece tmpPiece = pieces[i];
                    pieces[i] = pieces[rndPos];
                    pieces[rndPos] = tmpPiece;
                }
            }
        }

        /// <summary>
        /// Wraps the pixel rectangle and the four tab configs in a new PuzzlePiece that is given
        /// the shared colour array.
        /// </summary>
        protected PuzzlePiece CreatePiece(int posX, int posY,
                                        int width, int height, Color[] colorData,
                                        PuzzleAppendixConfig[] appendixConfigs,
                                        PuzzleDivisionConfig config)
        {
            Rectangle pieceRect = new Rectangle(posX, posY, width, height);
            return new PuzzlePiece(colorData, pieceRect, appendixConfigs, this);
        }

        /// <summary>
        /// Converts the screen-fraction position to pixels and returns the first piece containing
        /// it, searching from the end of the array so the piece drawn on top wins. On a hit, offset
        /// receives the piece's grab offset converted to screen fractions; on a miss, null is
        /// returned and offset is left unchanged.
        /// </summary>
        protected PuzzlePiece FindPieceUnderPos(Vector2 pos, ref Vector2 offset)
        {
            int posX = (int)(pos.X * (float)setupInfo.ScreenSize.Width);
            int posY = (int)(pos.Y * (float)setupInfo.ScreenSize.Height);
            Point point = new Point(posX, posY);
            Point pieceOffset = new Point(0, 0);

            for (int i = pieces.Length - 1; i >= 0; i--)
            {
                if (pieces[i].IsPosInPiece(point, ref pieceOffset))
                {
                    offset.X = (float)pieceOffset.X / (float)setupInfo.ScreenSize.Width;
                    offset.Y = (float)pieceOffset.Y / (float)setupInfo.ScreenSize.Height;
                    return pieces[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Picks a uniform random point in the loose-piece rectangle, in screen fractions.
        /// </summary>
        protected Vector2 GetRandomLoosePos()
        {
            float rangeX = MaxXForLoosePieces - MinXForLoosePieces;
            float rangeY = maxYForLoosePieces - minYForLoosePieces;
            return new Vector2(MinXForLoosePieces + rangeX * (float)rand.NextDouble(),
                               minYForLoosePieces + rangeY * (float)rand.NextDouble());
        }

        /// <summary>
        /// Bundles the clock, stats and combo manager for the two end-of-game events.
        /// </summary>
        protected PuzzleEventArgs GetPuzzleEventArgs()
        {
            PuzzleEventArgs eventArgs = new PuzzleEventArgs();
            eventArgs.timeRemaining = timeRemaining;
            eventArgs.puzzleStats = puzzleStats;
            eventArgs.comboManager = comboManager;
            return eventArgs;
        }

        /// <summary>
        /// Loads combo settings from the XML file matching setupInfo.TimeDifficulty; a value
        /// outside the five cases leaves the file name empty.
        /// </summary>
        protected void CreateComboManager()
        {
            string comboFilename = "";
            switch (setupInfo.TimeDifficulty)
            {
                case PuzzleTimeDifficulty.VeryEasy:
                    comboFilename = "config\\VeryEasyDif.xml";
                    break;

                case PuzzleTimeDifficulty.Easy:
                    comboFilename = "config\\EasyDif.xml";
                    break;

                case PuzzleTimeDifficulty.Normal:
                    comboFilename = "config\\NormalDif.xml";
                    break;

                case PuzzleTimeDifficulty.Hard:
                    comboFilename = "config\\HardDif.xml";
                    break;

                case PuzzleTimeDifficulty.VeryHard:
                    comboFilename = "config\\VeryHardDif.xml";
                    break;
            }

            comboManager = ComboManager.LoadFromDifficulty(comboFilename, this);
        }

        /// <summary>
        /// Builds two textures the size of the image plus the border on each side, both white in
        /// the border. One holds the original colours. The other holds grey values that are then
        /// stretched so the brightest grey reaches 255.
        /// </summary>
        protected void GenerateBlackAndWhiteImage()
        {
            // Both borders are 15, so each side is the image size plus 30.
            int textureWidth = BlackAndWhiteHorizontalBorder + backgroundImage.Width + BlackAndWhiteVerticalBorder;
            int textureHeight = BlackAndWhiteHorizontalBorder + backgroundImage.Height + BlackAndWhiteVerticalBorder;
            int totalTexturePixels = textureHeight * textureWidth;
            Color[] blackAndWhiteMatrix = new Color[totalTexturePixels];
            Color[] colorMatrix = new Color[totalTexturePixels];

            Color[] originalColor = new Color[backgroundImage.Width * backgroundImage.Height];
            backgroundImage.GetData<Color>(originalColor);

            int maxIntensity = 0;
            int minIntensity = 255;
            int intensitySum = 0;
            for (int y = 0; y < textureHeight; ++y)
            {
                for (int x = 0; x < textureWidth; ++x)
                {
                    int pos = y * textureWidth + x;
                    Color bwPixelColor = Color.White;
                    Color colorPixelColor = Color.White;

                    if (y >= BlackAndWhiteHorizontalBorder &&
                        y < (textureHeight - BlackAndWhiteHorizontalBorder) &&
                        x >= BlackAndWhiteVerticalBorder &&
                        x < (textureWidth - BlackAndWhiteVerticalBorder))
                    {
                        int orgPos = (y - BlackAndWhiteHorizontalBorder) * backgroundImage.Width + x - BlackAndWhiteVerticalBorder;
                        colorPixelColor = originalColor[orgPos];
                        // The channel sum divided by 6 is half the plain average, so intensities
                        // run from 0 to 127.
                        int intensity = (originalColor[orgPos].R + originalColor[orgPos].G + originalColor[orgPos].B) / 6;
                        bwPixelColor = new Color((byte)intensity, (byte)intensity, (byte)intensity);
                        maxIntensity = Math.Max(maxIntensity, intensity);
                        minIntensity = Math.Min(minIntensity, intensity);
                        intensitySum += intensity;
                    }

                    blackAndWhiteMatrix[pos] = bwPixelColor;
                    colorMatrix[pos] = colorPixelColor;
                }
            }

            // Two brightness factors are computed. The first maps the average around 128 through a
            // signed square: an average of 64 gives 0.5 − 1 = −0.5, signed square −0.25, plus 1
            // gives 0.75. The second scales the brightest grey to 255, e.g. a maximum of 100 gives
            // 2.55. The larger factor is used, here 2.55.
            float averageIntensity = (float)intensitySum / (float)(backgroundImage.Width * backgroundImage.Height);
            float approxEqualizationFactor = averageIntensity / 128.0f;
            approxEqualizationFactor -= 1.0f;
            approxEqualizationFactor = approxEqualizationFactor > 0.0f ?
                                        approxEqualizationFactor * approxEqualizationFactor :
                                        -(approxEqualizationFactor * approxEqualizationFactor);

            approxEqualizationFactor += 1.0f;
            float correctEqualizationFactor = 255.0f / (float)maxIntensity;
            float equalizationFactor = Math.Max(approxEqualizationFactor, correctEqualizationFactor);

            for (int y = 0; y < textureHeight; ++y)
            {
                for (int x = 0; x < textureWidth; ++x)
                {
                    int pos = y * textureWidth + x;
                    Color bwPixelColor = blackAndWhiteMatrix[pos];

                    // Solo aplicar al modelo negro blanco de la imagen
                    if (y >= BlackAndWhiteHorizontalBorder &&
                        y < (textureHeight - BlackAndWhiteHorizontalBorder) &&
                        x >= BlackAndWhiteVerticalBorder &&
                        x < (textureWidth - BlackAndWhiteVerticalBorder))
                    {
                        // Scales each grey value and caps it at 255; with factor 2.55, a value of
                        // 50 becomes 127 and 100 becomes 255.
                        int newIntensity = (int)((float)bwPixelColor.R * equalizationFactor);
                        newIntensity = Math.Min(newIntensity, 255);
                        bwPixelColor = new Color((byte)newIntensity, (byte)newIntensity, (byte)newIntensity);
                    }

                    blackAndWhiteMatrix[pos] = bwPixelColor;
                }
            }

            // These two textures are created here rather than loaded, and UnloadResources disposes
            // them.
            blackAndWhiteImage = new Texture2D(setupInfo.Game.GraphicsDevice, textureWidth, textureHeight, 1, TextureUsage.None, SurfaceFormat.Color);
            blackAndWhiteImage.SetData<Color>(blackAndWhiteMatrix);

            colorImage = new Texture2D(setupInfo.Game.GraphicsDevice, textureWidth, textureHeight, 1, TextureUsage.None, SurfaceFormat.Color);
            colorImage.SetData<Color>(colorMatrix);
        }

        /// <summary>
        /// Builds the credit line from the file name after the last slash or backslash: everything
        /// from "_by_" on, prefixed with "Picture", with underscores turned into spaces. Example:
        /// "Images/Lake_by_Some_Artist" gives "Picture by Some Artist". Without "_by_", the text
        /// stays "Picture by unknown".
        /// </summary>
        protected void AcquireAuthorNameFromImagePath(string imagePath)
        {
            authorName = "Picture by unknown";

            // LastIndexOf returns −1 when there is no separator, so the whole path is then used as
            // the name.
            int lastSlash = System.Math.Max(imagePath.LastIndexOf('\\'), imagePath.LastIndexOf('/'));
            string resourceName = imagePath.Substring(lastSlash + 1);

            int idx = resourceName.IndexOf("_by_");
            if(idx >= 0)
            {
                string namePart = "Picture" + resourceName.Substring(idx);
                authorName = namePart.Replace('_', ' ');
            }

            if (LanguageHelper.Language == Language.Spanish)
            {
                // Both English forms start with "Picture by " (11 characters), which is cut off
                // and replaced by the Spanish prefix.
                int postAuthorNameChars = "Picture by ".Length;
                string postAuthorName = authorName.Substring(postAuthorNameChars);
                authorName = "Imagen cortesia de " + postAuthorName;
            }

            // Render needs this width to right-align the credit; if the font is not loaded yet,
            // the size is not measured.
            if (authorNameSpriteFont != null)
                authorNameStringSize = authorNameSpriteFont.MeasureString(authorName);
        }

        #region Callbacks

        /// <summary>
        /// Moves the carried piece so the cursor keeps its grab point: the cursor minus the grab
        /// offset in screen fractions, truncated to pixels.
        /// </summary>
        public virtual void OnMouseEvent(object sender, MouseEventArgs args)
        {
            if (paused)
                return;

            if (movingPiece != null)
            {
                Vector2 posMovingPiece = args.pos - movingPieceOffset;
                int posX = (int)(posMovingPiece.X * (float)setupInfo.ScreenSize.Width);
                int posY = (int)(posMovingPiece.Y * (float)setupInfo.ScreenSize.Height);
                movingPiece.CurrPos = new Point(posX, posY);
            }
        }

        public virtual void OnLeftMouseButtonPressed(object sender, MouseEventArgs args)
        {
        }

        /// <summary>
        /// Picking up and dropping both happen on release: the first release grabs the piece under
        /// the cursor, and the next one drops it. The drop snaps the piece's top-left corner to the
        /// grid, rounds to pixels and lets the piece decide with IsRightPlace.
        /// </summary>
        public virtual void OnLeftMouseButtonReleased(object sender, MouseEventArgs args)
        {
            if (paused)
                return;

            if (movingPiece == null)
            {
                movingPiece = FindPieceUnderPos(args.pos, ref movingPieceOffset);
            }
            else
            {
                Vector2 posMovingPiece = args.pos - movingPieceOffset;
                posMovingPiece = SnapPos(posMovingPiece);

                int posX = (int)Math.Round((double)(posMovingPiece.X * (float)setupInfo.ScreenSize.Width));
                int posY = (int)Math.Round((double)(posMovingPiece.Y * (float)setupInfo.ScreenSize.Height));
                Point point = new Point(posX, posY);

                // A correct drop fixes the piece, informs the combo manager and piece server,
                // updates both counters and raises PieceCorrectlyPlaced; Update sees the new count
                // on its next end check.
                if (movingPiece.IsRightPlace(point))
                {
                    movingPiece.CurrPos = point;    // Place it exactly in the place it has to be.
                    movingPiece.IsFixed = true;
                    comboManager.PlacePieceCorrectly(movingPiece);
                    pieceServer.PlacePieceCorrectly(movingPiece);
                    // numPiecesInPlace drives Finished and the end check in Update; puzzleStats
                    // receives the same count.
                    ++numPiecesInPlace;
                    puzzleStats.NumPiecesInPlace = numPiecesInPlace;
                    audioManager.PlayCue("Correct");

                    if (PieceCorrectlyPlaced != null)
                        PieceCorrectlyPlaced(this, null);
                }
                else
                {
                    // On a wrong drop, the piece returns to its SafePos or stays at the snapped
                    // point, depending on returnPiecesToSafePosWhenFail.
                    if (returnPiecesToSafePosWhenFail)
                        movingPiece.CurrPos = movingPiece.SafePos;
                    else
                        movingPiece.CurrPos = point;

                    comboManager.PlacePieceWrongly();
                    pieceServer.PlacePieceWrongly(movingPiece);
                    ++puzzleStats.NumWrongPiecePlacements;
                    audioManager.PlayCue("Wrong");

                    if (PieceWronglyPlaced != null)
                        PieceWronglyPlaced(this, null);
                }

                // The piece is released after every drop, right or wrong.
                movingPiece = null;
            }
        }

        /// <summary>
        /// A right click turns the carried piece by 90 degrees; it does nothing when no piece is
        /// carried.
        /// </summary>
        public virtual void OnRightMouseButtonReleased(object sender, MouseEventArgs args)
        {
            if (paused)
                return;

            if (movingPiece != null)
            {
                movingPiece.RotatePiece(90);
                audioManager.PlayCue("Click");
            }
        }

        public virtual void OnKeyReleased(object sender, KeyEventArgs args)
        {
        }

        /// <summary>
        /// With no piece carried, the stick or D-pad browses pieces: right and left move the focus
        /// within the shown row, and up and down change the row. Directions are checked in that
        /// order, so only one applies per update. With a piece carried, the left thumbstick moves
        /// it instead.
        /// </summary>
        public virtual void OnGamePadUpdate(object sender, GamePadEventArgs args)
        {
            if (paused)
                return;

            if (movingPiece == null)
            {
                int dx = 0, dy = 0;

                // The stick counts as pressed past 0.75 deflection on an axis.
                if (args.DPadRight || args.leftThumbStick.X > 0.75f)
                {
                    // A step fires only when the hold timer is zero, that is, on the first update
                    // of a press and again after each repeat reset.
                    if (timePressingGamePadButton == 0.0f)
                        dx = 1;

                    timePressingGamePadButton += args.timeElapsed;
                }
                else if (args.DPadLeft || args.leftThumbStick.X < -0.75f)
                {
                    if (timePressingGamePadButton == 0.0f)
                        dx = -1;

                    timePressingGamePadButton += args.timeElapsed;
                }
                else if (args.DPadUp || args.leftThumbStick.Y > 0.75f)
                {
                    if (timePressingGamePadButton == 0.0f)
                        dy = 1;

                    timePressingGamePadButton += args.timeElapsed;
                }
                else if (args.DPadDown || args.leftThumbStick.Y < -0.75f)
                {
                    if (timePressingGamePadButton == 0.0f)
                        dy = -1;

                    timePressingGamePadButton += args.timeElapsed;
                }
                else
                {
                    timePressingGamePadButton = 0.0f;
                }

                // Repeat: once the hold reaches 0.5 s, the timer resets to zero and the next
                // update steps again, so a held direction steps once and then roughly every half
                // second.
                if (timePressingGamePadButton >= timePressingGamePadButtonToRepeat)
                    timePressingGamePadButton = 0.0f;

                if (dy > 0)
                {
                    pieceServer.ShowPreviousRowOfPieces();
                }
                else if (dy < 0)
                {
                    pieceServer.ShowNextRowOfPieces();
                }

                if (dx > 0)
                {
                    pieceServer.FocusNextPieceInTheRow();
                }
                else if (dx < 0)
                {
                    pieceServer.FocusPrevPieceInTheRow();
                }

                // Holding the left shoulder while browsing highlights the helpers.
                helpersHighlighted = args.leftShoulder;
            }
            else
            {
                helpersHighlighted = false;

                // Squaring keeps the sign but softens small deflections. At 60 updates per second,
                // X 0.5 moves 0.25 × 1000 × 1/60 ≈ 4.2, truncated to 4 pixels; X 0.1 gives 0.17,
                // which truncates to 0.
                float xSq = args.leftThumbStick.X * args.leftThumbStick.X;
                float xPow2WithSign = (args.leftThumbStick.X > 0.0f) ? xSq : -xSq;
                float ySq = args.leftThumbStick.Y * args.leftThumbStick.Y;
                float yPow2WithSign = (args.leftThumbStick.Y > 0.0f) ? ySq : -ySq;

                int dx = (int)((float)GamePadVelocityXAxis * args.timeElapsed * xPow2WithSign);
                // Negated because stick up is positive while screen Y grows downward.
                int dy = -(int)((float)GamePadVelocityYAxis * args.timeElapsed * yPow2WithSign);

                movingPiece.CurrPos = new Point(movingPiece.CurrPos.X + dx, movingPiece.CurrPos.Y + dy);
            }
        }

        /// <summary>
        /// A picks up the focused piece, or tests the carried piece at its current position snapped
        /// to the grid, with the same outcomes as a mouse drop.
        /// </summary>
        public virtual void OnAGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            if (paused)
                return;

            if (movingPiece == null && pieceServer.FocusedPiece != null)
            {
                movingPiece = pieceServer.FocusedPiece;
            }
            else if (movingPiece != null)
            {
                Vector2 posMovingPiece = SnapPos(movingPiece.CurrPos);
                int posX = (int)Math.Round((double)(posMovingPiece.X * (float)setupInfo.ScreenSize.Width));
                int posY = (int)Math.Round((double)(posMovingPiece.Y * (float)setupInfo.ScreenSize.Height));
                Point guessPoint = new Point(posX, posY);

                if (movingPiece.IsRightPlace(guessPoint))
                {
                    movingPiece.CurrPos = guessPoint;   // Place it exactly in the place it has to be.
                    movingPiece.IsFixed = true;
                    comboManager.PlacePieceCorrectly(movingPiece);
                    pieceServer.PlacePieceCorrectly(movingPiece);
                    ++numPiecesInPlace;
                    puzzleStats.NumPiecesInPlace = numPiecesInPlace;
                    audioManager.PlayCue("Correct");

                    if (PieceCorrectlyPlaced != null)
                        PieceCorrectlyPlaced(this, null);

                    // After a correct placement, focus moves to the first piece of the shown row
                    // and the piece is released.
                    pieceServer.FocusFirstPieceInRow();
                    movingPiece = null;
                }
                else
                {
                    if (returnPiecesToSafePosWhenFail)
                        movingPiece.CurrPos = movingPiece.SafePos;
                    else
                        movingPiece.CurrPos = guessPoint;

                    comboManager.PlacePieceWrongly();
                    pieceServer.PlacePieceWrongly(movingPiece);
                    ++puzzleStats.NumWrongPiecePlacements;
                    audioManager.PlayCue("Wrong");

                    if (PieceWronglyPlaced != null)
                        PieceWronglyPlaced(this, null);

                    // A wrong placement releases the piece only when it went back to SafePos;
                    // otherwise it stays carried at the snapped point.
                    if (returnPiecesToSafePosWhenFail)
                        movingPiece = null;
                }
            }
        }

        /// <summary>
        /// B cancels a carry: the piece returns to SafePos and is released without counting as a
        /// wrong placement.
        /// </summary>
        public virtual void OnBGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            if (paused)
                return;

            if (movingPiece != null)
            {
                movingPiece.CurrPos = movingPiece.SafePos;
                movingPiece = null;
            }
        }

        /// <summary>
        /// The left shoulder turns the carried piece by −90 degrees and the right shoulder by +90;
        /// without a carried piece, these releases do nothing.
        /// </summary>
        public virtual void OnLeftShoulderGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            if (paused)
                return;

            if (movingPiece != null)
            {
                movingPiece.RotatePiece(-90);
                audioManager.PlayCue("Click");
            }
        }

        public virtual void OnRightShoulderGamePadButtonReleased(object sender, GamePadEventArgs args)
        {
            if (paused)
                return;

            if (movingPiece != null)
            {
                movingPiece.RotatePiece(90);
                audioManager.PlayCue("Click");
            }
        }
        #endregion
    }
}
