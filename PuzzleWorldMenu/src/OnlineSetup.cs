/*
 * Offers the online-play choices: the constructor lays out a title image, buttons to create or
 * join an online game, and a Back button, with English or Spanish button textures chosen from
 * LanguageHelper. LoadResources adds the menu background before handing over to the base class.
 * The handlers do no networking. Each one only stores the next menu screen in ExitValue, which is
 * CreateOnlineGame, JoinOnlineGame or MainMenu, for whatever reads the screen's result.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PuzzleSetupInfo;
using GUI2D;



namespace PuzzleWorldMenu
{
    public class OnlineSetup : PuzzleScreen
    {
        public OnlineSetup( Microsoft.Xna.Framework.Content.ContentManager content, Microsoft.Xna.Framework.Graphics.GraphicsDevice graphics,
            Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch,
            GUI2D.InputManager inputManager, Microsoft.Xna.Framework.Rectangle rect )
            : base( content, graphics, spriteBatch, inputManager, rect, "Online Setup" )
        {
            // The title is an image loaded from a content path rather than text, so it is the same
            // for both languages.
            GUI2D.Label label = new GUI2D.Label( this, "Common/Title_Small", new Microsoft.Xna.Framework.Vector2( 0.35f, 0.01f ) );
            AddControl( label );

            // Read once here and used by all three buttons, each of which swaps the en folder for
            // es while keeping the file names.
            bool spanish = ( LanguageHelper.Language == global::PuzzleSetupInfo.Language.Spanish );
            // This button creates a new online game.
            GUI2D.Button createOnlineGameButton = new GUI2D.Button( this,
                new string[]
			        {
				        (!spanish)?"Buttons/en/CreateOnlineGame_Normal":"Buttons/es/CreateOnlineGame_Normal",
                        (!spanish)?"Buttons/en/CreateOnlineGame_Focused":"Buttons/es/CreateOnlineGame_Focused",
                        (!spanish)?"Buttons/en/CreateOnlineGame_Pressed":"Buttons/es/CreateOnlineGame_Pressed"
			        },
                new Microsoft.Xna.Framework.Vector2( 0.5f, 0.35f ) );
            // Both action buttons set Location to Center and share x 0.5, so they differ only in
            // height; the Back button keeps its default Location.
            createOnlineGameButton.Location = GUILocation.Center;
            AddControl( createOnlineGameButton );
            createOnlineGameButton.ButtonPressedEvent += new GUI2D.OnButtonPressed( OnCreateNewOnlineGame );

            // This button joins an existing online game.
            GUI2D.Button joinOnlineGameButton = new GUI2D.Button( this,
                new string[]
			        {
				        (!spanish)?"Buttons/en/JoinOnlineGame_Normal":"Buttons/es/JoinOnlineGame_Normal",
                        (!spanish)?"Buttons/en/JoinOnlineGame_Focused":"Buttons/es/JoinOnlineGame_Focused",
                        (!spanish)?"Buttons/en/JoinOnlineGame_Pressed":"Buttons/es/JoinOnlineGame_Pressed"
			        },
                new Microsoft.Xna.Framework.Vector2( 0.5f, 0.55f ) );
            joinOnlineGameButton.Location = GUILocation.Center;
            AddControl( joinOnlineGameButton );
            joinOnlineGameButton.ButtonPressedEvent += new GUI2D.OnButtonPressed( OnJoinOnlineGame );

            GUI2D.Button backButton = new GUI2D.Button( this,
                new string[]
			        {
				        (!spanish)?"Buttons/en/Back_Normal":"Buttons/es/Back_Normal",
                        (!spanish)?"Buttons/en/Back_Focused":"Buttons/es/Back_Focused",
                        (!spanish)?"Buttons/en/Back_Pressed":"Buttons/es/Back_Pressed"
			        },
                new Microsoft.Xna.Framework.Vector2( 0.15f, 0.825f ) );
            AddControl( backButton );
            backButton.ButtonPressedEvent += new GUI2D.OnButtonPressed( OnBackButton );
            }

        public override void LoadResources()
        {
            // Assigned before base.LoadResources runs, so the background is already set when the
            // base loading happens.
            BackgroundImage = ContentManager.Load<Texture2D>("Backgrounds/MenusBackground1280");

            base.LoadResources();
        }

        public void OnCreateNewOnlineGame( object sender, EventArgs args )
        {
            ExitValue = (int)PuzzleMenuScreenType.CreateOnlineGame;
        }

        public void OnJoinOnlineGame( object sender, EventArgs args )
        {
            ExitValue = (int)PuzzleMenuScreenType.JoinOnlineGame;
        }

        public void OnBackButton( object sender, EventArgs args)
        {
            // Back returns to the main menu, the same target the No button in ConfirmExit uses.
            ExitValue = (int)PuzzleMenuScreenType.MainMenu;
        }
    }
}
