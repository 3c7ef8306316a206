/*
 * Builds a two-choice prompt after a lost connection: the constructor adds a text label and a Yes
 * and a No button, picking Spanish or English text and button textures from
 * LanguageHelper.Language. Each button's ButtonPressedEvent is wired to OnYes or OnNo, which pass
 * the choice on through the screen's own ContinuePlayingEvent or GoBackToMenuEvent. Listeners
 * therefore subscribe to the screen, never to the buttons. LoadResources adds the background
 * before the base screen loads its resources.
 */
using System;
using Microsoft.Xna.Framework;
using GUI2D;
using PuzzleSetupInfo;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
    /// <summary>
    /// Shown when the network partner drops; raises ContinuePlayingEvent on Yes or
    /// GoBackToMenuEvent on No.
    /// </summary>
    public class DisconnectionNotificationScreen : Screen
    {
        private Puzzle puzzle;
        public Puzzle Puzzle
        {
            get { return puzzle; }
            set { puzzle = value; }
        }

        public DisconnectionNotificationScreen(Microsoft.Xna.Framework.Content.ContentManager content,
               Microsoft.Xna.Framework.Graphics.GraphicsDevice graphics,
               Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch,
               InputManager inputManager,
               Rectangle rect)
            : base(content, graphics, spriteBatch, inputManager, rect, "Puzzle Lost")
        {
            // The embedded newline splits the question onto two lines within a single label.
            TextLabel label = new TextLabel(this, "Fonts/ToonFont24", "The connection has been lost!\nDo you want to continue playing alone?",
                Color.Yellow,
                new Vector2(0.125f, 0.2f));
            AddControl(label);

            // The label is built with English text and then overwritten, so any other language
            // keeps English.
            if (LanguageHelper.Language == Language.Spanish)
            {
                label.Text = "Se ha perdido la conexion!\nQuieres continuar jugando solo?";
            }

            // Continue Button
            String[] continueBtnNames = new String[3];
            // Each array slot holds the texture for one button state, indexed by the state's
            // integer value, so those values must fall in 0..2 to fit this three-slot array.
            continueBtnNames[(int)GUIButtonState.Idle] = LanguageHelper.Language == Language.Spanish ?
                "Buttons/es/Yes_Normal" : "Buttons/en/Yes_Normal";

            continueBtnNames[(int)GUIButtonState.Focused] = LanguageHelper.Language == Language.Spanish ?
                "Buttons/es/Yes_Focused" : "Buttons/en/Yes_Focused";

            continueBtnNames[(int)GUIButtonState.Pressed] = LanguageHelper.Language == Language.Spanish ?
                "Buttons/es/Yes_Pressed" : "Buttons/en/Yes_Pressed";
            // The two buttons share y 0.4 and sit at x 0.25 and 0.75, mirrored about 0.5; both use
            // GUILocation.Center.
            Button cont = new Button(this, continueBtnNames, new Vector2(0.25f, 0.4f));
            cont.Location = GUI2D.GUILocation.Center;
            AddControl(cont);
            // Subscribed after AddControl; the press is only routed through OnYes, so nothing
            // reaches a listener unless ContinuePlayingEvent has a subscriber.
            cont.ButtonPressedEvent += OnYes;

            // Quit Button
            String[] quitBtnNames = new String[3];
            quitBtnNames[(int)GUIButtonState.Idle] = LanguageHelper.Language == Language.Spanish ?
                "Buttons/es/No_Normal" : "Buttons/en/No_Normal";

            quitBtnNames[(int)GUIButtonState.Focused] = LanguageHelper.Language == Language.Spanish ?
                "Buttons/es/No_Focused" : "Buttons/en/No_Focused";

            quitBtnNames[(int)GUIButtonState.Pressed] = LanguageHelper.Language == Language.Spanish ?
                "Buttons/es/No_Pressed" : "Buttons/en/No_Pressed";
            Button quit = new Button(this, quitBtnNames, new Vector2(0.75f, 0.4f));
            quit.Location = GUI2D.GUILocation.Center;
            AddControl(quit);
            quit.ButtonPressedEvent += OnNo;
        }

        public override void LoadResources()
        {
            // Set before the base call so the base load sees the background image.
            BackgroundImage = ContentManager.Load<Texture2D>("Windows/LoseSequenceBackground1280");
            base.LoadResources();
        }

        // callbacks

        public event OnInGameEvent ContinuePlayingEvent;

        public event OnInGameEvent GoBackToMenuEvent;

        public void OnYes(object sender, EventArgs args)
        {
            // Fired with null args; handlers must not rely on the event arguments.
            if (ContinuePlayingEvent != null)
            {
                ContinuePlayingEvent(this, null);
            }
        }

        /// <summary>
        /// Mirrors OnYes for the No button; with no subscriber to GoBackToMenuEvent the press does
        /// nothing.
        /// </summary>
        public void OnNo(object sender, EventArgs args)
        {
            if (GoBackToMenuEvent != null)
            {
                GoBackToMenuEvent(this, null);
            }
        }

    }
}
