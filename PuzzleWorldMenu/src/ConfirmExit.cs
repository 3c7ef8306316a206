/*
 * Asks the player to confirm quitting: the constructor builds a question label and Yes and No
 * buttons, using Spanish text and Spanish button textures when LanguageHelper reports Spanish and
 * English ones otherwise. Pressing a button does no work itself. Each handler only records the
 * next menu screen in ExitValue: Yes gives StartScreen and No gives MainMenu.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using PuzzleSetupInfo;
using GUI2D;

namespace PuzzleWorldMenu
{
    public class ConfirmExit : GUI2D.Screen
    {
        public ConfirmExit( Microsoft.Xna.Framework.Content.ContentManager content, Microsoft.Xna.Framework.Graphics.GraphicsDevice graphics,
            Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch,
            GUI2D.InputManager inputManager, Microsoft.Xna.Framework.Rectangle rect)
            : base( content, graphics, spriteBatch, inputManager, rect, "Main Menu" )
        {
            GUI2D.TextLabel label = new GUI2D.TextLabel( this, "Fonts/ToonFont36", "Are you sure you want to quit?", Microsoft.Xna.Framework.Graphics.Color.Orange, new Microsoft.Xna.Framework.Vector2( 0.15f, 0.1f ) );
            AddControl( label );

            // The label is created with English text and added first, then overwritten here, so
            // the Spanish check changes only its text, not which control was added.
            if ( ( LanguageHelper.Language == global::PuzzleSetupInfo.Language.Spanish ) )
            {
                label.Text = "Estas seguro de querer salir?";
            }

            bool spanish = ( LanguageHelper.Language == global::PuzzleSetupInfo.Language.Spanish );
            // Each button takes three texture paths in the order normal, focused, pressed; the
            // spanish flag only swaps the en folder for es, keeping the file names identical.
            GUI2D.Button yesButton = new GUI2D.Button( this,
                new string[]
			        {
				        (!spanish)?"Buttons/en/Yes_Normal":"Buttons/es/Yes_Normal",
                        (!spanish)?"Buttons/en/Yes_Focused":"Buttons/es/Yes_Focused",
                        (!spanish)?"Buttons/en/Yes_Pressed":"Buttons/es/Yes_Pressed"
			        },
                new Microsoft.Xna.Framework.Vector2( 0.3f, 0.4f ) );
            AddControl( yesButton );
            yesButton.ButtonPressedEvent += new GUI2D.OnButtonPressed( OnYes );

            // The No button uses the same x as Yes, 0.3, and sits lower at y 0.6.
            GUI2D.Button noButton = new GUI2D.Button( this,
           new string[]
			        {
				        (!spanish)?"Buttons/en/No_Normal":"Buttons/es/No_Normal",
                        (!spanish)?"Buttons/en/No_Focused":"Buttons/es/No_Focused",
                        (!spanish)?"Buttons/en/No_Pressed":"Buttons/es/No_Pressed"
			        },
               new Microsoft.Xna.Framework.Vector2( 0.3f, 0.6f ) );
            AddControl( noButton );
            noButton.ButtonPressedEvent += new GUI2D.OnButtonPressed( OnNo );
        }

		public void OnYes( object sender, EventArgs args)
		{
            // Choosing Yes leads to the start screen rather than ending the program here.
            ExitValue = (int)PuzzleMenuScreenType.StartScreen;
		}

		public void OnNo( object sender, EventArgs args)
		{
            ExitValue = (int)PuzzleMenuScreenType.MainMenu;
		}
    }
}
