#region Using statements

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Audio;

using GUI2D;
using PuzzleWorldMenu;
using PuzzleSetupInfo;

#endregion

namespace PuzzleWorld
{
    /// <summary>
    /// Sep 22 2011 This is the master game class, it will read and store user profile and 
    /// options before the main xna game starts
    /// </summary>
    public class PuzzleWorldGame : Microsoft.Xna.Framework.Game
    {
        public const string OptionsFileName = "config\\options.xml";

        GraphicsDeviceManager graphics;        
        SpriteBatch spriteBatch;
        IProfileManager profileManager;
        PuzzleInputManager inputManager;
        
        //Using this machine to go between different states of the game
        PuzzleGameStateMachine stateMachine = new PuzzleGameStateMachine();
        PuzzleWorldOptions options;

        //The below things are loaded automatically at the game's start
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }
        public IProfileManager ProfileManager
        {
            get{ return profileManager; }
        }
        public PlayerProfile ActiveProfile
        {
            get { return profileManager.ActiveProfile; }
        }
        public PuzzleGameStateMachine StateMachine
        {
            get { return stateMachine; }
        }
        public PuzzleWorldOptions Options
        {
            get { return options; }
        }
        public PuzzleInputManager InputManager
        {
            get { return inputManager; }
        }

        public int ScreenWidth
        {
            get { return graphics.PreferredBackBufferWidth; }
        }
        public int ScreenHeight
        {
            get { return graphics.PreferredBackBufferHeight; }
        }
        //How tall the puzzle HUD display should be
        public float PuzzleHUDHeight = 0.052083332f;
        public int PuzzleHUDHeightInPixels
        {
            get { return (int)(ScreenHeight * PuzzleHUDHeight); }
        }
        public XboxProfileManager XboxProfileManager
        {
            get 
            { 
                return profileManager as XboxProfileManager;
            }
        }

        //sep 22 2011 puzzle window size, kind of obsolete, but just to make sure nothing breaks
        public PuzzleWorldGame()
        {
            //Dec 5, initialize the graphics system, and content folder
            graphics = new GraphicsDeviceManager(this);            
            Content.RootDirectory = "Content";

            // Fixed 1280x720, matching the back buffer set in Initialize.
            Rectangle gameRect =
                new Rectangle(0, 0, 1280, 720);

            LanguageHelper.Initialize();
            inputManager = new PuzzleInputManager(this, gameRect);


            //Dec 8
            GUIAudioManager.Create(@"Content/Audio/" + "PuzzleWorld" + ".xgs",
                @"Content/Audio/" + "Wave Bank" + ".xwb",
                @"Content/Audio/" + "Sound Bank" + ".xsb");


            NationContinent.GenerateLists();
            XboxProfileManager pm = new XboxProfileManager();
            
            pm.UserSignedInEvent += OnUserSignedIn;
            pm.UserSignedOutEvent += OnUserSignedOut;
            pm.StorageDeviceChangedEvent += OnStorageDeviceChanged;

            profileManager = pm;

            // Gamer services must be registered for sign-in and storage events to work.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

            //Aug 29 2011 load options from xml file options.xml in config directory
            options = PuzzleWorldOptions.LoadFromFile(XboxProfileManager.StorageDevice);
        }
        //Jun 09 2011 set up the graphics pixels etc
        protected override void Initialize()
        {
            graphics.IsFullScreen = false;
            IsMouseVisible = true;

            //Dec 7 2009 this is required since not all parts of the graphics pipeline 
            //are supported on the Xbox360
            graphics.MinimumVertexShaderProfile = Microsoft.Xna.Framework.Graphics.ShaderProfile.VS_2_0;
            graphics.MinimumPixelShaderProfile = Microsoft.Xna.Framework.Graphics.ShaderProfile.PS_2_0;
            graphics.SynchronizeWithVerticalRetrace = true;

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.ApplyChanges();

            inputManager.UpdateSize();

            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Clear the device.
            graphics.GraphicsDevice.Clear(Color.TransparentBlack);

            // The title screen is drawn and presented once by hand, so something shows while
            // LoadContent builds every menu.
            TitleScreen titleScreen =
                new TitleScreen(Content, GraphicsDevice, spriteBatch, inputManager,
                    new Rectangle(graphics.GraphicsDevice.Viewport.X, graphics.GraphicsDevice.Viewport.Y, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height));
            titleScreen.LoadResources();

            titleScreen.Render(0.0f);
            graphics.GraphicsDevice.Present();
            base.Initialize();
        }
        //Jan 28 2010 the game components are loaded automatically here... non manual -- loading
        protected override void LoadContent()
        {          
            //sets up audio stuff
            GUIAudioManager.Instance.LoadContent(base.Content);
            //set up the states of the game
            stateMachine.SetUpStateMachine(this, inputManager, spriteBatch, options, new GUI2D.Size(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), profileManager);

            //Feb-20 initialize based on state machine created in the code
            (profileManager as XboxProfileManager).Initialize(stateMachine.GameSetupInfo, stateMachine.MenuSetupInfo);    
        }
        protected override void UnloadContent()
        {
            GUIAudioManager.Instance.UnloadContent(base.Content);
        }

        //Same as the render loop, update the game logic
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float timeElapsedInSecs = (float)gameTime.ElapsedGameTime.TotalSeconds;

            (profileManager as XboxProfileManager).Update();

            // Input is read only while the game has focus.
            if (IsActive)
            {
                inputManager.Update(timeElapsedInSecs);
            }

            GUIAudioManager.Instance.Update(timeElapsedInSecs);
            stateMachine.Update(timeElapsedInSecs);

            //if the game is to exit, turn off the game.
            if (stateMachine.ExitGame)
            {
                Exit();
            }
        }
        //render loop of the game state machine
        protected override void Draw(GameTime gameTime)
        {
            //title drawing without the desktop, the colors are set to the one of the menu states of the game
            graphics.GraphicsDevice.Clear(Color.TransparentBlack);
            float timeElapsedInSecs = (float)gameTime.ElapsedGameTime.TotalSeconds;
            //call the state machine into getting themselves rendered onto the screen
            stateMachine.Render(timeElapsedInSecs);

            //draw whatever the state machine does and present it
            base.Draw(gameTime);
        }


        protected override void OnExiting(object sender, EventArgs args)
        {
                       base.OnExiting(sender, args);
        }

        // callbacks for profile manager events here if you care about sign in/sign out events
        public void OnUserSignedIn(object sender)
        {
            StorageDevice device = XboxProfileManager.StorageDevice;
            // With no storage device the current options are kept unchanged.
            if (device != null)
            {
                PuzzleWorldOptions savedOptions = PuzzleWorldOptions.LoadFromFile(device);
                // Copies values into the existing options object, so screens holding a reference
                // see the change.
                options.Set(savedOptions);
            }
        }
        //If there are no profiles signed in, we go to the start screen to sign in, else we remain in the game to allow the transition to the next sign in user profile
        public void OnUserSignedOut(object sender)
        {
            // Returns to the start only when nobody remains signed in; otherwise play continues
            // with the next profile.
            if (profileManager.ActiveProfile == null)
            {
                stateMachine.ForceGoToStart();
            }
        }
        public void OnStorageDeviceChanged(object sender)
        {
            StorageDevice device = XboxProfileManager.StorageDevice;
            if (device != null)
            {
                PuzzleWorldOptions savedOptions = PuzzleWorldOptions.LoadFromFile(device);
                options.Set(savedOptions);
            }
        }
    }
}
