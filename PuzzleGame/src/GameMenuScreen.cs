/*
 * Builds the in-game pause menu: three buttons (resume, options, back to menu), each with image
 * sets picked by the current language and each forwarding its press to a public event that the
 * owning code handles. Back to menu first opens a yes/no MessageBox and raises BackToMenuEvent
 * only when Yes is chosen; the box is removed either way. Releasing the gamepad B button also
 * resumes. On each Activate, focus is reset to the first gamepad-navigable control.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using GUI2D;
using PuzzleSetupInfo;
using Audio;

namespace PuzzleGame
{
	public class GameMenuScreen : Screen
	{
#region Events
		public event OnInGameEvent ResumeGameEvent;
		public event OnInGameEvent ShowOptionsScreenEvent;
		public event OnInGameEvent BackToMenuEvent;
#endregion
		
#region Constructor
		public GameMenuScreen(ContentManager content,
			GraphicsDevice graphics,
			SpriteBatch spriteBatch,
			InputManager inputManager,
			Rectangle rect)
		: base(content,graphics,spriteBatch,inputManager,rect,"Game Screen")
		{
			// The language is read once here, so the button images chosen at construction stay in
			// whichever language was active at that time.
			bool spanish = LanguageHelper.Language == Language.Spanish;
			
			// RESUME GAME
			string[] resumeBtnNames = { spanish ? "Buttons/es/Resume_Normal" : "Buttons/en/Resume_Normal",
				spanish ? "Buttons/es/Resume_Focused" : "Buttons/en/Resume_Focused",
				spanish ? "Buttons/es/Resume_Pressed" : "Buttons/en/Resume_Pressed" };
			// Each image array lists the Normal, Focused and Pressed textures in that order; the
			// three buttons share x 0.5 and step down by 0.2 in y.
			Button resumeBtn = new Button(this,resumeBtnNames,new Vector2(0.5f,0.275f));
			resumeBtn.Location = GUILocation.Center;
			AddControl(resumeBtn);
			resumeBtn.ButtonPressedEvent += OnResumeButtonPressed;

			// OPTIONS
			string[] optionsBtnNames = { spanish ? "Buttons/es/Options_Normal" : "Buttons/en/Options_Normal",
				spanish ? "Buttons/es/Options_Focused" : "Buttons/en/Options_Focused",
				spanish ? "Buttons/es/Options_Pressed" : "Buttons/en/Options_Pressed" };
			Button optionsBtn = new Button(this,optionsBtnNames,new Vector2(0.5f,0.475f));
			optionsBtn.Location = GUILocation.Center;
			AddControl(optionsBtn);
			optionsBtn.ButtonPressedEvent += OnOptionsButtonPressed;

			// BACK TO MENU
			string[] backToMenuNames = { spanish ? "Buttons/es/BackToMenu_Normal" : "Buttons/en/BackToMenu_Normal",
				spanish ? "Buttons/es/BackToMenu_Focused" : "Buttons/en/BackToMenu_Focused",
				spanish ? "Buttons/es/BackToMenu_Pressed" : "Buttons/en/BackToMenu_Pressed" };
			Button backToMenuBtn = new Button(this,backToMenuNames,new Vector2(0.5f,0.675f));
			backToMenuBtn.Location = GUILocation.Center;
			AddControl(backToMenuBtn);
			backToMenuBtn.ButtonPressedEvent += OnBackToMenuButtonPressed;

		}
#endregion
		
		public override void LoadResources()
		{
			BackgroundImage = ContentManager.Load<Texture2D>("Buttons/InGameMenuBackground");
			base.LoadResources();
			
		}
		
		/// <summary>
		/// Runs base activation first, then resets focus so that reopening the menu starts on the
		/// first gamepad-navigable control rather than on whichever control had focus before.
		/// </summary>
		public override void Activate()
		{
			base.Activate();
			
			bool firstControl = false;
			for(int i = 0; i < Controls.Count; ++i)
			{
				// first button we can iterate over with the game pad gets focus (we only have one level of d-pad focus)
				if (!firstControl && Controls[i].IterateOverItWithTheGamePad)
				{
					firstControl = true;
					Controls[i].GainFocus();
				}
				else
				{
					Controls[i].LoseFocus();
				}
			}
		}
		
		
		// GUI callbacks
		public void OnResumeButtonPressed(object sender, EventArgs args)
		{
			if (ResumeGameEvent != null)
			{
				ResumeGameEvent(this, null);	
			}
		}
		
		public void OnOptionsButtonPressed(object sender, EventArgs args)
		{
			if (ShowOptionsScreenEvent != null)
			{
				ShowOptionsScreenEvent(this, null);
			}
		}
		
		public void OnBackToMenuButtonPressed(object sender, EventArgs args)
		{
			// The English text is the default and is replaced when Spanish is active; the same
			// language check is also passed to the MessageBox constructor.
			string confirmMessage = "Are you sure you want to exit?\nYou will lose your progress";
			bool spanish = LanguageHelper.Language == Language.Spanish;
			if (spanish)
			{
				confirmMessage = "Estas seguro de querer volver?\nPerderas el progreso en el puzle actual";
			}
			
			// The box is loaded, shown and added as a control before its exit handler is attached;
			// each press builds a new box, which OnConfirmExitMsgBoxExit later removes.
			MessageBox messageBox = new MessageBox(this,WindowRect,confirmMessage,GUI2D.MessageBoxButtons.YesNo,spanish);
			messageBox.LoadResources();
			messageBox.ShowDialog();
			AddControl(messageBox);
			
			messageBox.ExitMessageBoxEvent += OnConfirmExitMsgBoxExit;
		}
		
		public void OnConfirmExitMsgBoxExit(object sender, MessageBoxExitArgs args)
		{
			// The sender is the MessageBox built in OnBackToMenuButtonPressed. It is unhooked and
			// removed before the answer is checked, so a No simply closes it and leaves the menu
			// as it was.
			MessageBox messageBox = sender as MessageBox;
			
			messageBox.ExitMessageBoxEvent -= OnConfirmExitMsgBoxExit;
			RemoveControl(messageBox);
			
			if (args.exitMessage == MessageBoxExitMessage.Yes)
			{
				// ok, the user wants to exit to the menu
				if (BackToMenuEvent != null)
				{
					BackToMenuEvent(this,null);
				}
			}
		}
		
		// overridden from screen
		public override void OnGamePadBButtonReleasedEvent(object sender, GamePadEventArgs args)
		{
			// Releasing the gamepad B button acts like the Resume button and raises
			// ResumeGameEvent.
			if (ResumeGameEvent != null)
			{
				ResumeGameEvent(this,null);
			}
		}
	}
}
