/*
 * Shows a screen where the player types a server address and then either joins that game or goes
 * back. The constructor builds the title, prompt label, text box and two buttons, choosing Spanish
 * or English button images from the current language. The button handlers do not open a connection
 * themselves. They write into the setup object passed in by the caller and set ExitValue to pick
 * the next menu screen. That object is shared, so whatever OnPlayButton stores is seen by
 * whichever code holds the same object.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GUI2D;
using PuzzleSetupInfo;


namespace PuzzleWorldMenu
{
	public class JoinOnlineGame : PuzzleScreen
	{
		/// <summary>
		/// Shared setup object supplied by the caller; this screen only writes its online-join
		/// fields.
		/// </summary>
		private PuzzleGameSetupInfo puzzleSetupInfo;

		public PuzzleGameSetupInfo PuzzleSetupInfo
		{
			get { return puzzleSetupInfo; }
			set { puzzleSetupInfo = value; }
		}

		private TextBox ipTextBox;

		public JoinOnlineGame(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle rect, PuzzleGameSetupInfo puzzleSetupInfo)
			: base(content, graphics, spriteBatch, inputManager, rect, "Online Setup")
		{
			this.puzzleSetupInfo = puzzleSetupInfo;

			Label titleLabel = new Label(this, "Common/Title_Small", new Vector2(0.35f, 0.01f));
			AddControl(titleLabel);

			Label enterIPAddresslabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/EnterIPAddressLabel", new Vector2(0.1f, 0.25f));
			AddControl(enterIPAddresslabel);

			ipTextBox = new TextBox(this, "Fonts/ToonFont36", new Vector2(0.1f, 0.35f), new Vector2(0.8f, 0.1f), 20, Color.LightGray, Color.Black);
			AddControl(ipTextBox);

			// Computed once so that all three images of each button come from the same language
			// folder.
			bool spanish = (LanguageHelper.Language == Language.Spanish);

			string[] joinButtonImageNames = new string[3];
			joinButtonImageNames[0] = (spanish) ? "Buttons/es/Play_Normal" : "Buttons/en/Play_Normal";
			joinButtonImageNames[1] = (spanish) ? "Buttons/es/Play_Focused" : "Buttons/en/Play_Focused";
			joinButtonImageNames[2] = (spanish) ? "Buttons/es/Play_Pressed" : "Buttons/en/Play_Pressed";

			Button joinButton = new Button(this, joinButtonImageNames, new Vector2(0.70f, 0.825f));
			AddControl(joinButton);
			joinButton.ButtonPressedEvent += new OnButtonPressed(OnPlayButton);

			string[] backButtonImageNames = new string[3];
			backButtonImageNames[0] = (spanish) ? "Buttons/es/Back_Normal" : "Buttons/en/Back_Normal";
			backButtonImageNames[1] = (spanish) ? "Buttons/es/Back_Focused" : "Buttons/en/Back_Focused";
			backButtonImageNames[2] = (spanish) ? "Buttons/es/Back_Pressed" : "Buttons/en/Back_Pressed";
			Button backButton = new Button(this, backButtonImageNames, new Vector2(0.15f, 0.825f));
			AddControl(backButton);
			backButton.ButtonPressedEvent += new OnButtonPressed(OnBackButton);
		}

		public override void LoadResources()
		{
			BackgroundImage = ContentManager.Load<Texture2D>(@"Backgrounds/MenusBackground1280");
			base.LoadResources();
		}

		public void OnPlayButton(object sender, EventArgs args)
		{
			// The typed text is stored unchecked as the server name. Clearing IsServer and
			// IsWorldTourPuzzle makes this a joining online game even if the object still holds
			// values from an earlier host or story setup.
			puzzleSetupInfo.ServerName = ipTextBox.Text;
			puzzleSetupInfo.IsOnlineGame = true;
			puzzleSetupInfo.IsServer = false;
			puzzleSetupInfo.IsWorldTourPuzzle = false;

			// Setting ExitValue is the only navigation step, and it leads to the
			// connecting-to-server screen.
			ExitValue = (int)PuzzleMenuScreenType.ConnectingToServerOnline;
		}

		public void OnBackButton(object sender, EventArgs args)
		{
			// Back returns to the online setup screen, not the main menu.
			ExitValue = (int)PuzzleMenuScreenType.OnlineSetup;
		}


	}
}
