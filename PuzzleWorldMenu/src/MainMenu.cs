using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using PuzzleSetupInfo;
using GUI2D;

namespace PuzzleWorldMenu
{
    /// <summary>
    /// Top-level menu. Each button only sets ExitValue, and the screen owner reads that value to
    /// switch screens. Exit asks for confirmation first.
    /// </summary>
    public class MainMenu : PuzzleScreen
    {
        // para acceder a los perfiles
        private IProfileManager profileManager = null;

        // message box para confirmar la salida
        private MessageBox confirmExitMsgBox = null;

        public MainMenu(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
                 InputManager inputManager, Rectangle rect, IProfileManager profileManager)
            : base(content, graphics, spriteBatch, inputManager, rect, "Main Menu")
        {
            this.profileManager = profileManager;

            // titulo
            Label tituloLabel = new Label(this, "Common/Title_Small", new Vector2 (0.5f, 0.075f), GUILocation.Center); 
            this.AddControl(tituloLabel);

            // BOTONES DEL MENU
            Boolean isSpanish = (LanguageHelper.Language == Language.Spanish);
            {
                // Each button takes three images, in order: normal, focused and pressed. The
                // language choice picks the folder.
                string[] storyModeImageNames = new string[3]{((!isSpanish)? "Buttons/en/StoryMode_Normal" : "Buttons/es/StoryMode_Normal"), 
                                                            ((!isSpanish)? "Buttons/en/StoryMode_Focused" : "Buttons/es/StoryMode_Focused"), 
                                                            ((!isSpanish)? "Buttons/en/StoryMode_Pressed" : "Buttons/es/StoryMode_Pressed")};
                // Button order on screen and in Controls follows the order of AddControl calls,
                // which is also the gamepad focus order.
                Button storyModeButton = new Button(this, storyModeImageNames, new Vector2(0.5f,0.25f));
                storyModeButton.Location = GUILocation.Center;
                this.AddControl(storyModeButton);
                // handler del evento OnPressed del boton
                storyModeButton.ButtonPressedEvent += new OnButtonPressed(this.OnStoryModePuzzle);
            }
            {
                string[] singlePuzzleImageNames = new string[3]{((!isSpanish)? "Buttons/en/SinglePuzzle_Normal" : "Buttons/es/SinglePuzzle_Normal"), 
                                                            ((!isSpanish)? "Buttons/en/SinglePuzzle_Focused" : "Buttons/es/SinglePuzzle_Focused"), 
                                                            ((!isSpanish)? "Buttons/en/SinglePuzzle_Pressed" : "Buttons/es/SinglePuzzle_Pressed")};
                Button singlePuzzleButton = new Button(this, singlePuzzleImageNames, new Vector2(0.5f, 0.4f));
                singlePuzzleButton.Location = GUILocation.Center;
                this.AddControl(singlePuzzleButton);
                // handler del evento OnPressed del boton
                singlePuzzleButton.ButtonPressedEvent += new OnButtonPressed(this.OnStartSinglePuzzle);
            }
            {
                // This button shows the Tutorials images and is wired to OnStartTutorial.
                string[] tutorialsImageNames = new string[3]{((!isSpanish)? "Buttons/en/Tutorials_Normal" : "Buttons/es/Tutorials_Normal"), 
                                                            ((!isSpanish)? "Buttons/en/Tutorials_Focused" : "Buttons/es/Tutorials_Focused"), 
                                                            ((!isSpanish)? "Buttons/en/Tutorials_Pressed" : "Buttons/es/Tutorials_Pressed")};
                Button tutorialsButton = new Button(this, tutorialsImageNames, new Vector2(0.5f, 0.55f));
                tutorialsButton.Location = GUILocation.Center;
                this.AddControl(tutorialsButton);
                // handler del evento OnPressed del boton
                tutorialsButton.ButtonPressedEvent += new OnButtonPressed(this.OnStartTutorial);
            }
            {
                string[] optionsImageNames = new string[3]{((!isSpanish)? "Buttons/en/Options_Normal" : "Buttons/es/Options_Normal"), 
                                                            ((!isSpanish)? "Buttons/en/Options_Focused" : "Buttons/es/Options_Focused"), 
                                                            ((!isSpanish)? "Buttons/en/Options_Pressed" : "Buttons/es/Options_Pressed")};
                Button optionsButton = new Button(this, optionsImageNames, new Vector2(0.5f, 0.7f));
                optionsButton.Location = GUILocation.Center;
                this.AddControl(optionsButton);
                // handler del evento OnPressed del boton
                optionsButton.ButtonPressedEvent += new OnButtonPressed(this.OnOptions);
            }
            {
                string[] exitImageNames = new string[3]{((!isSpanish)? "Buttons/en/Exit_Normal" : "Buttons/es/Exit_Normal"), 
                                                            ((!isSpanish)? "Buttons/en/Exit_Focused" : "Buttons/es/Exit_Focused"), 
                                                            ((!isSpanish)? "Buttons/en/Exit_Pressed" : "Buttons/es/Exit_Pressed")};
                Button exitButton = new Button(this, exitImageNames, new Vector2(0.5f, 0.85f));
                exitButton.Location = GUILocation.Center;
                this.AddControl(exitButton);
                // handler del evento OnPressed del boton
                exitButton.ButtonPressedEvent += new OnButtonPressed(this.OnExit);
            }
        }

        public override void LoadResources()
        {
            this.BackgroundImage = this.ContentManager.Load<Texture2D>("Backgrounds/MenusBackground1280"); // Menus/Backgrounds
            // invocamos a la funcion del padre, que cargará los recursos del background y de los controles
            base.LoadResources();
        }

        public override void Update(float elapsedInSecs)
        {
            base.Update(elapsedInSecs);
        }

        ////// eventos

        public void OnStoryModePuzzle(object sender, EventArgs args)
        {
            this.ExitValue = (int)PuzzleMenuScreenType.StoryModePuzzleGame;
        }

        public void OnStartSinglePuzzle(object sender, EventArgs args)
        {
            this.ExitValue = (int)PuzzleMenuScreenType.SinglePuzzleGame;
        }

        /// <summary>
        /// No button in this screen subscribes this handler.
        /// </summary>
        public void OnOnlineGame(object sender, EventArgs args)
        {
            // le damos el valor que debe tomar la lista del venuManager
            this.ExitValue = (int)PuzzleMenuScreenType.OnlineSetup;
        }

        public void OnStartTutorial(object sender, EventArgs args)
        {
            // le damos el valor que debe tomar la lista del venuManager
            this.ExitValue = (int)PuzzleMenuScreenType.PlayTutorialGame;
        }

        public void OnOptions(object sender, EventArgs args)
        {
            // le damos el valor que debe tomar la lista del venuManager
            this.ExitValue = (int)PuzzleMenuScreenType.Options;
        }

        /// <summary>
        /// No button in this screen subscribes this handler.
        /// </summary>
        public void OnSignOut(object sender, EventArgs args)
        {
            this.ExitValue = (int)PuzzleMenuScreenType.StartScreen;
        }

        public void OnExit(object sender, EventArgs args)
        {
            // The cast ties this screen to XboxProfileManager; any other IProfileManager
            // implementation throws InvalidCastException here. SignedInGamer may be null when no
            // profile is signed in.
            SignedInGamer sg = ((XboxProfileManager)profileManager).SignedInGamer;

            // si estamos en modo trial y tenemos privilegios de compra de contenidos abrimos el market labs
            if (Guide.IsTrialMode && sg != null && sg.Privileges.AllowPurchaseContent)
            {
                Guide.ShowMarketplace(sg.PlayerIndex);
            }

            // message box
            String msg = "Are you sure you want to quit?";
            Boolean isSpanish = (LanguageHelper.Language == Language.Spanish);
            if (isSpanish)
            {
                msg = "Estas seguro de querer salir?";
            }
            // Width is the window width less 100, with a 50 pixel margin on each side. For
            // example, a 1280 wide window gives a 1180 wide box at x = 50.
            confirmExitMsgBox = new MessageBox(this, new Rectangle(50,100,WindowRect.Width - 100, 300),
                                                    msg, MessageBoxButtons.YesNo, isSpanish);
            // Resources are loaded here because the box is created after the screen's own
            // LoadResources has already run.
            confirmExitMsgBox.LoadResources();
            confirmExitMsgBox.ShowDialog();

            // lo añadimos temporalmente
            this.AddControl(confirmExitMsgBox);
            // suscribimos al evento de cierre del message box
            confirmExitMsgBox.ExitMessageBoxEvent += new OnExitMessageBox(this.OnExitConfirmMsgBox);
        }

        public void OnExitConfirmMsgBox(object sender, MessageBoxExitArgs args)
        {
            // nos desuscribimos del evento
            confirmExitMsgBox.ExitMessageBoxEvent -= new OnExitMessageBox(this.OnExitConfirmMsgBox);

            // Only Yes ends the game. No and Cancel both just close the box and stay on this menu.
            if (args.exitMessage == MessageBoxExitMessage.Yes)
            {
                // avisamos con exit value de accion botón
                this.ExitValue = (int)PuzzleMenuScreenType.ExitGame;
                // borramos el message box de los controles
                this.RemoveControl(confirmExitMsgBox);
                confirmExitMsgBox = null;
            }
            else if (args.exitMessage == MessageBoxExitMessage.No)
            {
                // simplemente borramos el message box de los controles y mantenemos la pantalla actual
                this.RemoveControl(confirmExitMsgBox);
                confirmExitMsgBox = null;
            }
            else // cancel
            {
                // simplemente borramos el message box de los controles y mantenemos la pantalla actual
                this.RemoveControl(confirmExitMsgBox);
                confirmExitMsgBox = null;
            }
        }
    }
}
