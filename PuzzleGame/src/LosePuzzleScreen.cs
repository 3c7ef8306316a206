/*
 * Runs a two-state sequence after a lost puzzle. In FadingToImage, Update tints the puzzle's
 * pieces mask toward gray over three seconds and then fades it out over two more, while a prompt
 * blinks once per second and the hanging picture shows the puzzle's black-and-white image. Any
 * mouse, key or listed gamepad input after half a second jumps straight to ShowingDialog, which
 * forces the pieces transparent and focuses the first navigable button. In that state the full
 * screen is drawn, and the OK button raises QuitLoseScreenEvent.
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
	/// <summary>
	/// The lose puzzle screen which is acheived by losing a puzzle (ie running out of time in the puzzle).
	/// This screen's job is to allow the player to see how close they got before running out of time.  There is a cool animation to make it fun.
	/// </summary>
	public class LosePuzzleScreen : InGameScreen
	{
#region Const Members
		/// <summary>
		/// Seconds spent blending the pieces from their original mask to finalPiecesMask.
		/// </summary>
		public const float FadeToPiecesTime = 3.0f;
		/// <summary>
		/// Seconds then spent fading the tinted pieces' alpha from 255 down to 0.
		/// </summary>
		public const float FadeOutTime = 2.0f;
		/// <summary>
		/// Serves both as the minimum time in a state before input is accepted and as the length of
		/// the visible part of each one-second blink of the prompt.
		/// </summary>
		public const float MinTimeInStateToSwitch = 0.5f;
#endregion
		
#region Members
		Puzzle puzzle = null;
		PuzzleStats puzzleStats = null;
		
		TextLabel pressAnyKeyToContinueLabel;
		HangingPictureControl hangingPicture;
		
		LosePuzzleScreenStates state = LosePuzzleScreenStates.FadingToImage;
		/// <summary>
		/// Mid-gray target tint for the first stage of the fade.
		/// </summary>
		Color finalPiecesMask = new Color(128,128,128);
		
		float timeInState = 0.0f;
		/// <summary>
		/// The mask the puzzle had at Activate, used as the start of the tint blend.
		/// </summary>
		Color origPiecesMask;
#endregion

#region Events
		public event OnInGameEvent QuitLoseScreenEvent;
#endregion

#region Constructor
		public LosePuzzleScreen(ContentManager content,
			GraphicsDevice graphics,
			SpriteBatch spriteBatch,
			InputManager inputManager,
			Rectangle rect)
		: base(content,graphics,spriteBatch,inputManager,rect,"Puzzle Lost")
		{
			Vector2 headingPos = new Vector2(0.2f, 0.125f);
			Vector2 hangingPicPos = new Vector2(0.175f,0.5f);

			TextLabel heading = new TextLabel(this, "Fonts/ToonFont24","You ran out of time before finishing the puzzle!\nSorry try it again!",Color.DarkBlue,headingPos);
			AddControl(heading);
			
			if (LanguageHelper.Language == Language.Spanish)
			{
				heading.Text = "Se acabo el tiempo antes de terminar el puzzle!\nIntentalo otra vez!";
			}
			
			hangingPicture = new HangingPictureControl(this, "GameObjects/Pin_TopRight",hangingPicPos,new Size(150,120),35.0f);
			AddControl(hangingPicture);
			
			bool spanish = LanguageHelper.Language == Language.Spanish;
			
			// add done button
			string[] okBtnNames = { spanish ? "Buttons/es/Ok_Normal" : "Buttons/en/Ok_Normal",
				spanish ? "Buttons/es/Ok_Focused" : "Buttons/en/Ok_Focused",
				spanish ? "Buttons/es/Ok_Pressed" : "Buttons/en/Ok_Pressed" };
			Button okBtn = new Button(this,okBtnNames,new Vector2(0.5f,0.5f),GUILocation.Center);
			AddControl(okBtn);
			okBtn.ButtonPressedEvent += OnOk;		
			
			pressAnyKeyToContinueLabel = new TextLabel(this, "Fonts/ToonFont24","Press Any Button To Continue",Color.Gray,new Vector2(0.5f,0.95f),GUILocation.Center);
			AddControl(pressAnyKeyToContinueLabel);
			
			if (LanguageHelper.Language == Language.Spanish)
			{
				pressAnyKeyToContinueLabel.Text = "Presiona Cualquier Boton Para Continuar";	
			}
		}
#endregion
		
#region Properties
		
		public Puzzle Puzzle
		{
			get { return puzzle; }
			set { puzzle = value; }
		}
		
		public PuzzleStats PuzzleStats
		{
			get { return puzzleStats;}
			set { puzzleStats = value; }
		}
		
		public LosePuzzleScreenStates State
		{
			get { return state; }
		}
		
		public float TimeInState
		{
			get { return timeInState;}
		}
#endregion
		
#region LoadResources, Activate, Deactivate
		public override void LoadResources()
		{
			BackgroundImage = ContentManager.Load<Texture2D>("Windows/LoseSequenceBackground1280");
			base.LoadResources();
			
		}
		
		public override void Activate()
		{
			base.Activate();
			
			state = LosePuzzleScreenStates.FadingToImage; // show notdone puzzle
			timeInState = 0.0f; // reset time in state
			
			// Puzzle must be set before Activate, because its mask and its black-and-white image
			// are read here.
			origPiecesMask = puzzle.PuzzlePiecesMask;
			
			hangingPicture.Image = puzzle.BlackAndWhiteImage;
		}
		
		public override void Deactivate()
		{
			// Clears the picture so that HangingPictureControl.Render draws nothing until the next
			// Activate.
			hangingPicture.Image = null;
			base.Deactivate();	
		}
#endregion
		
#region InputCallbacks
		protected override void RegisterCallbacks()
		{
			base.RegisterCallbacks();
			
			// Every mouse button, key and listed gamepad button leads to the same timed check, so
			// any of them can end the fade.
			InputManager.LeftMouseButtonReleasedEvent += this.OnMouseButtonPressed;
			InputManager.RightMouseButtonReleasedEvent += this.OnMouseButtonPressed;
			InputManager.KeyPressedEvent += this.OnKeyPressed;
			InputManager.AGamePadButtonReleasedEvent += this.OnGamePadButtonReleased;
			InputManager.BGamePadButtonReleasedEvent += this.OnGamePadButtonReleased;
			InputManager.XGamePadButtonReleasedEvent += this.OnGamePadButtonReleased;
			InputManager.YGamePadButtonReleasedEvent += this.OnGamePadButtonReleased;
			InputManager.L3GamePadButtonReleasedEvent += this.OnGamePadButtonReleased;
			InputManager.R3GamePadButtonReleasedEvent += this.OnGamePadButtonReleased;
			InputManager.StartGamePadButtonReleasedEvent += this.OnGamePadButtonReleased;
		}
		
		protected override void UnregisterCallbacks()
		{
			// Removes exactly the handlers added in RegisterCallbacks before the base unregisters
			// its own.
			InputManager.LeftMouseButtonReleasedEvent -= this.OnMouseButtonPressed;
			InputManager.RightMouseButtonReleasedEvent -= this.OnMouseButtonPressed;
			InputManager.KeyPressedEvent -= this.OnKeyPressed;
			InputManager.AGamePadButtonReleasedEvent -= this.OnGamePadButtonReleased;
			InputManager.BGamePadButtonReleasedEvent -= this.OnGamePadButtonReleased;
			InputManager.XGamePadButtonReleasedEvent -= this.OnGamePadButtonReleased;
			InputManager.YGamePadButtonReleasedEvent -= this.OnGamePadButtonReleased;
			InputManager.L3GamePadButtonReleasedEvent -= this.OnGamePadButtonReleased;
			InputManager.R3GamePadButtonReleasedEvent -= this.OnGamePadButtonReleased;
			InputManager.StartGamePadButtonReleasedEvent -= this.OnGamePadButtonReleased;
			base.UnregisterCallbacks();
		}
#endregion
		
#region Render and Update

		public override void Render(float elapsedInSecs)
		{
			// While fading, only the blinking prompt is drawn, inside its own Begin/End pair.
			// base.Render, which draws the screen's controls, runs only in ShowingDialog.
			switch(state)
			{
			case LosePuzzleScreenStates.FadingToImage:
				RenderPressAnyKeyToContinueLabel(elapsedInSecs);
				break;
				
			case LosePuzzleScreenStates.ShowingDialog:
				RenderDialog(elapsedInSecs);
				break;
			}
		}
		
		public override void Update(float elapsedInSecs)
		{
			base.Update(elapsedInSecs);
			
			// timeInState keeps growing in every state, but UpdateFade and the prompt blink run
			// only while fading.
			timeInState += elapsedInSecs;
			switch(state)
			{
			case LosePuzzleScreenStates.FadingToImage:
				UpdateFade();
				UpdatePressAnyKeyToContinueLabel();
				break;
				
			case LosePuzzleScreenStates.ShowingDialog:
				break;
			}
		}
#endregion
		
#region Show Dialog
		private void RenderDialog(float elapsedInSecs)
		{
			base.Render(elapsedInSecs);
		}
#endregion
		
#region Fade To Image
		private void UpdateFade()
		{
			Color newMask;
			if(timeInState > FadeToPiecesTime + FadeOutTime)
			{
				// After 5 s in total the pieces stay gray with alpha 0.
				newMask = new Color(finalPiecesMask.R,finalPiecesMask.G,finalPiecesMask.B,0);
			}
			else if(timeInState > FadeToPiecesTime)
			{
				// Example: at 4 s, percent = (4 - 3) / 2 = 0.5, so alpha = (byte)(0.5 * 255) =
				// 127.
				float percent = System.Math.Min(1.0f,((timeInState - FadeToPiecesTime))/FadeOutTime);
				byte alphaVal = (byte)((1.0f - percent)*255);
				newMask = new Color(finalPiecesMask.R,finalPiecesMask.G,finalPiecesMask.B,alphaVal);
			}
			else
			{
				float percent = System.Math.Min(1.0f, timeInState/FadeToPiecesTime);
				// Example: at 1.5 s, percent is 0.5, so the RGB values sit halfway between the
				// original mask and gray. A Color built from a Vector3 is fully opaque.
				newMask = new Color((1.0f-percent)*origPiecesMask.ToVector3() + percent*finalPiecesMask.ToVector3());
			}
			
			puzzle.PuzzlePiecesMask = newMask;
		}
#endregion
		
#region Press Any Key To Continue
		private void UpdatePressAnyKeyToContinueLabel()
		{
			// Only the fraction of the current second matters: at 2.3 s the fraction is 0.3, so
			// the label is shown; at 2.7 s it is 0.7, so it is hidden.
			float timeAsInt = (float)System.Math.Floor(timeInState);
			float timeElapsed = timeInState - timeAsInt;
			if (timeElapsed > MinTimeInStateToSwitch)
			{
				pressAnyKeyToContinueLabel.Enabled = false;
				return;
			}
			
			pressAnyKeyToContinueLabel.Enabled = true;
			return;
		}
		
		private void RenderPressAnyKeyToContinueLabel(float elapsedInSecs )
		{
			SpriteBatch.Begin();
			if (pressAnyKeyToContinueLabel.Enabled)
			{
				pressAnyKeyToContinueLabel.Render(elapsedInSecs);
			}
			SpriteBatch.End();
		}
#endregion

#region State Transitions		
		private void SwitchToNextState()
		{
			switch(state)
			{
			case LosePuzzleScreenStates.FadingToImage:
				state = LosePuzzleScreenStates.ShowingDialog;
				
				// the update fade will make the puzzle fully transparent
				timeInState = FadeToPiecesTime + FadeOutTime;
				UpdateFade();
				
				// disabled the show any key to continue text
				pressAnyKeyToContinueLabel.Enabled = false;
					
				// so fade in is smooth when we enter the next state
				timeInState = 0.0f;
	
				// put focus on first default button
				FocusDefaultButton();
				
				break;
				
			// Input in ShowingDialog changes nothing here; leaving the screen goes through OnOk.
			case LosePuzzleScreenStates.ShowingDialog:
				break;
				
				
			}
		}
#endregion
		
#region Callbacks

		// when we get a mouse event
		public void OnMouseButtonPressed(object sender, MouseEventArgs args)
		{
			// Input in the first 0.5 s of a state is ignored; after that, the first input moves
			// the screen from FadingToImage to ShowingDialog.
			if (timeInState >= MinTimeInStateToSwitch)
			{
				SwitchToNextState();
			}
		}
		
		// when we get a key event		
		public void OnKeyPressed(object sender, KeyEventArgs args)
		{
			if (timeInState >= MinTimeInStateToSwitch)
			{
				SwitchToNextState();
			}	
		}
		
		// when we get a gamepad event
		public void OnGamePadButtonReleased(object sender, GamePadEventArgs args)
		{	
			if (timeInState >= MinTimeInStateToSwitch)
			{
				SwitchToNextState();
			}
		}
		
		public void OnOk(object sender, EventArgs args)
		{
			// During the fade the OK button does nothing; only in ShowingDialog does it raise
			// QuitLoseScreenEvent.
			if (state != LosePuzzleScreenStates.FadingToImage)
			{
				// go back to previous screen
				if (QuitLoseScreenEvent != null)
				{
					QuitLoseScreenEvent(this,null);
				}
			}
		}
#endregion
	}
}
