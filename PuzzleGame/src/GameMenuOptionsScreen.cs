using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
	/// <summary>
	/// Options screen reached from the in-game menu; slider changes go straight into the shared
	/// options object and are written to storage only on leaving.
	/// </summary>
	public class GameMenuOptionsScreen : GUI2D.Screen
	{
		// the options saved into disk through the profile manager
		private PuzzleSetupInfo.PuzzleWorldOptions options;
		private PuzzleSetupInfo.IProfileManager profileManager;
		
		// the music volume slider
		private GUI2D.Slider musicSlider;
		
		// the FX volume slider
		private GUI2D.Slider fxSlider;
			
		// the time the player has been pressing left or right on the gamepad
		private float timePressingGamePadButtonLeftOrRight = 0.0f;
		
		// the time the player has been pressing up or down on the gamepad
		private float timePressingGamePadButtonUpOrDown = 0.0f;
		
		// the event called when user wants to get back to the in-game menu
		public event OnInGameEvent	BackToGameMenuEvent;
	    
		/// <summary>
		/// The label loaded for the upper row is the FX volume one, so the first slider controls FX
		/// and the second controls music.
		/// </summary>
		public GameMenuOptionsScreen( ContentManager content, GraphicsDevice graphics
									, SpriteBatch spriteBatch, GUI2D.InputManager inputManager
									, Rectangle rect, PuzzleSetupInfo.PuzzleWorldOptions options, PuzzleSetupInfo.IProfileManager profileManager)
			: base(content, graphics, spriteBatch, inputManager, rect, "Game Screen")
		{
			this.options = options;
			this.profileManager = profileManager;
			
			GUI2D.Label fxVolumeSliderLabel = new GUI2D.Label(this, "Labels/" + PuzzleSetupInfo.LanguageHelper.LanguageName + "/FXVolumeLabel"
								, new Vector2(0.1f, 0.25f));
			AddControl(fxVolumeSliderLabel);
			
			// Slider from 0 to 100, 350 px wide, with a step of 10, starting at the saved FX
			// volume.
			fxSlider = new GUI2D.Slider(this, "Fonts/ToonFont36", new Vector2(0.45f, 0.25f), 350, 0.0f, 100.0f, 10
										, options.FXVolume);
			AddControl(fxSlider);
			
			GUI2D.Label musicVolumeSliderLabel = new GUI2D.Label(this, "Labels/" + PuzzleSetupInfo.LanguageHelper.LanguageName + "/MusicVolumeLabel"
								, new Vector2(0.1f, 0.40f));
			AddControl(musicVolumeSliderLabel);
			
			musicSlider = new GUI2D.Slider(this, "Fonts/ToonFont36", new Vector2(0.45f, 0.4f), 350, 0.0f, 100.0f, 10
										, options.MusicVolume);
			AddControl(musicSlider);
			
			// buttons with normal resources
			string[] backNorm = new string[3] { (PuzzleSetupInfo.LanguageHelper.Language != PuzzleSetupInfo.Language.Spanish ?
														"Buttons/en/Back_Normal" : "Buttons/es/Back_Normal") ,
														(PuzzleSetupInfo.LanguageHelper.Language != PuzzleSetupInfo.Language.Spanish ?
														"Buttons/en/Back_Focused" : "Buttons/es/Back_Focused"),
														(PuzzleSetupInfo.LanguageHelper.Language != PuzzleSetupInfo.Language.Spanish ?
														"Buttons/en/Back_Pressed" : "Buttons/es/Back_Pressed") };
			GUI2D.Button backButton = new GUI2D.Button(this, backNorm,
																	 new Vector2(0.15f, 0.65f));
			AddControl(backButton);
			// Controls are added in the order label, slider, label, slider, Back, Set Default; the
			// gamepad focus logic treats the last two as a horizontal pair.
			backButton.ButtonPressedEvent += new GUI2D.OnButtonPressed(OnBackButton);
			
			string[] setDefaultNorm = new string[3] { (PuzzleSetupInfo.LanguageHelper.Language != PuzzleSetupInfo.Language.Spanish ?
														"Buttons/en/SetDefault_Normal" : "Buttons/es/SetDefault_Normal") ,
														(PuzzleSetupInfo.LanguageHelper.Language != PuzzleSetupInfo.Language.Spanish ?
														"Buttons/en/SetDefault_Focused" : "Buttons/es/SetDefault_Focused"),
														(PuzzleSetupInfo.LanguageHelper.Language != PuzzleSetupInfo.Language.Spanish ?
														"Buttons/en/SetDefault_Pressed" : "Buttons/es/SetDefault_Pressed") };
			GUI2D.Button setDefaultButton = new GUI2D.Button(this, setDefaultNorm,
																	 new Vector2(0.5f, 0.65f));
			AddControl(setDefaultButton);
			setDefaultButton.ButtonPressedEvent += new GUI2D.OnButtonPressed(OnSetDefaultButton);
		}
		
		public override void LoadResources()
		{
			this.BackgroundImage = ContentManager.Load<Texture2D>("Buttons/InGameMenuBackground");
			
			base.LoadResources();
		}

		/// <summary>
		/// Gives focus to the first control the gamepad can iterate over (the FX slider) and clears
		/// focus from all others, so exactly one control is focused on entry.
		/// </summary>
		public override void Activate()
		{
			base.Activate();
			
			bool done=false;
			for (int c=0; c<Controls.Count; c++)
			{
				if (!done && Controls[c].IterateOverItWithTheGamePad)
				{
					done = true;
					Controls[c].GainFocus();
				}
				else
				{
					Controls[c].LoseFocus();
				}
			}	
		}

		/// <summary>
		/// Copies slider values into the options every frame, so the options always mirror the
		/// sliders even if the screen is left without pressing Back.
		/// </summary>
		public override void Update (float elapsedInSecs)
		{
			base.Update(elapsedInSecs);
			
			// change the options of the player
			options.MusicVolume = musicSlider.CurrentValue;
			options.FXVolume = fxSlider.CurrentValue;
		}
		
		private void GoBackToGameMenu()
		{
			// The cast assumes the profile manager is an XboxProfileManager; any other
			// implementation makes this throw an invalid cast.
			PuzzleSetupInfo.PuzzleWorldOptions.SaveToFile(options, ((PuzzleSetupInfo.XboxProfileManager)profileManager).StorageDevice);
			
			// send event to tell controlling game to go back to game menu
			if (BackToGameMenuEvent != null)
			BackToGameMenuEvent(this, null);
		}
		
		///////////////////////// GUI CALLBACKS //////////////////////////////////
		public void OnBackButton(object sender, EventArgs args)
		{
			GoBackToGameMenu();
		}
		
		public void OnSetDefaultButton(object sender, EventArgs args)
		{
			// Sliders are pushed back from the reset options; otherwise the next Update would copy
			// the old slider values over the defaults.
			options.SetDefaults();
			musicSlider.CurrentValue = options.MusicVolume;
			fxSlider.CurrentValue = options.FXVolume;
		}
		
		/////////////////////////////////////////////////////////////////////////
		///////////////////// INPUT CALLBACKS ///////////////////////////////////
		public override void OnGamePadUpdateEvent(object sender, GUI2D.GamePadEventArgs args)
		{
			if (! Active)
				return ;
			
			// if one control is absorbing the gamepad inputs then reset the time counters
			bool controlAbsorbingInputs = false;
			// Stops at the first control that absorbs gamepad input, such as a slider being
			// dragged, so directional presses go to that control and not to focus changes.
			for (int c=0; !controlAbsorbingInputs && c<Controls.Count; controlAbsorbingInputs = Controls[c++].IsAbsorbingGamePadInputs)
			{}
			if (controlAbsorbingInputs)
			{
				timePressingGamePadButton =  0.0f;
				timePressingGamePadButtonLeftOrRight = 0.0f;
				timePressingGamePadButtonUpOrDown = 0.0f;
				return;
			}
			
			// check user pressing left, right or down directional buttons on controller
			int newFocusControl=0;
			// The 0.5 s value is passed as the repeat threshold; the time counters persist between
			// calls so a held direction can repeat.
			GUI2D.XboxControllerHelper.CheckGamePadUpAndDown(args, 0.5f, out newFocusControl, ref timePressingGamePadButtonUpOrDown);
			int newLeftRightControl=0;
			GUI2D.XboxControllerHelper.CheckGamePadLeftAndRight(args, 0.5f, out newLeftRightControl, ref timePressingGamePadButtonLeftOrRight);
			if (newFocusControl != 0 || newLeftRightControl != 0)
			{	// with this directional pad presses, change focus of controls
				if (Controls.Count > 0)
				{
					// extract which is the control with the focus
					int currControl = -1;
					// Stays at -1 when nothing has focus; the following arithmetic then starts
					// from index -1.
					for (int c=0; c<Controls.Count && currControl == -1; c++)
						if (Controls[c].Focus) currControl = c;
					
					// now use a treatment to higher index controls for when 2 buttons are arranged horizontally,
		 			// but the player has previously focused something out from that horizontal configuration
					// for example in a configuration YES NO, when user focus the YES control and then
					// he pushes arrow down it should go to the still highest control index, but when user pushes
					// the directional key right and then pushes the arrow down, it should go to all the way below
					// the YES and NO buttons, al last below NO button and not YES one
					int buttonPressDirection;
					// The last control (Set Default) sits right of the second-to-last (Back): LEFT
					// steps back to it, while UP first skips over it so it jumps to the control
					// above the pair.
					if (currControl == Controls.Count-1)
					{	// with the directional button down in the YES button, the focus moves to the
						// following button
						buttonPressDirection = newFocusControl;
						if (newLeftRightControl == -1)
						{	// if user pressed left, then he wants the focus to go to the previous control
							buttonPressDirection = -1;
						}
						else if (newFocusControl == -1)
						{	// pressing up skips the horizontally paired control
							currControl--;
						}
					}
					else if (currControl == Controls.Count-2)
					{	// with the directional button down in the NO button, the focus moves to the
						// following button
						buttonPressDirection = newFocusControl;
						if (newLeftRightControl == 1)
						{	// if user pressed right, then he wants the focus to go to the following control
							buttonPressDirection = 1;
						}
						else if (newFocusControl == 1)
						{	// pressing down skips the horizontally paired control
							currControl++;
						}
					}
					else
					{	// else just move up or down the gamepad button
						buttonPressDirection = newFocusControl;
					}
					
					if (buttonPressDirection != 0)
					{	// now translate into a control index
						bool done=false;
						// Steps in the press direction, wrapping at both ends and skipping
						// controls the gamepad cannot focus; with 6 controls, index 6 wraps to 0
						// and -1 wraps to 5.
						int newIndex = currControl+buttonPressDirection;
						for (int t=0; !done && t<Controls.Count; t++)
						{
							if (newIndex < 0)
								newIndex = Controls.Count-1;
							else if (newIndex >= Controls.Count)
								newIndex = 0;
							
							// break if control admits getting by the gamepad
							if (Controls[newIndex].IterateOverItWithTheGamePad)
								done = true;
							else
							{
								newIndex = newIndex + buttonPressDirection;
							}
						}
						
						// when the control where focus was changed is not the
						// curr control one, then do change the focus
						if (done && newIndex != currControl)
						{
							for (int c=0; c<Controls.Count; c++)
							{
								if (Controls[c].Focus)
									Controls[c].LoseFocus();
							}
						}
						// Called even when the target is the current control, so a re-focus there
						// only asks that control to gain focus again.
						Controls[newIndex].GainFocus();
					}
				}
				
			}
		}
		
		// when xbox controller is present, and user presses B button, then
		// we consider the user wants to quit since nothing changed throug the menu
		public override void OnGamePadBButtonReleasedEvent(object sender, GUI2D.GamePadEventArgs args)
		{
			// B saves and leaves just like the Back button.
			GoBackToGameMenu();
		}
		/////////////////////////////////////////////////////////////////////////
	}
}
