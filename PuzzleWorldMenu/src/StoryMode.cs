/*
 * Shows a world map where the player picks a nation and starts its next story puzzle, with Back
 * and Play buttons below it. Controls are added in a fixed order (map, Back, Play), and the
 * gamepad navigation relies on them sitting at indexes 0, 1 and 2. Play is enabled only while the
 * map has a selection, which is rechecked on activation and whenever the selected nation changes.
 * If the active profile has finished story mode, Activate adds an Ok message box, and closing it
 * returns to the main menu. Pressing Play fills the shared setup object with nation, puzzle, image
 * path and difficulty before setting ExitValue.
 */
using System;
using System.Collections.Generic;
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
	public class StoryMode : Screen
	{
		/// <summary>
		/// Added first, so it is Controls[0], the index the gamepad navigation treats as the map.
		/// </summary>
		MapControl worldTourSelector;

		public MapControl WorldTourSelector
		{
			get { return worldTourSelector; }
		}

		Button playPuzzleButton;
		MessageBox storyFinishedMessageBox;

		PuzzleGameSetupInfo gameSetupInfo;

		/// <summary>
		/// Hold times for the vertical and sideways inputs. They are passed by ref to the
		/// controller helper so a held direction can repeat across updates, and they are reset to
		/// zero while any control absorbs gamepad input.
		/// </summary>
		private float timePressingGamePadButtonLeftOrRight;
		private float timePressingGamePadButtonUpOrDown;

		/// <summary>
		/// Recomputed in every Update so that B leaves the screen only while the map is not taking
		/// gamepad input.
		/// </summary>
		private bool leavingWithBButtonEnabled = true;

		public StoryMode(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
						 InputManager inputManager, Rectangle rect, IProfileManager profileManager, PuzzleGameSetupInfo gameSetupInfo):
			base(content, graphics, spriteBatch, inputManager, rect, "Story Mode")
		{
			this.gameSetupInfo = gameSetupInfo;

			Vector2 nations2DMapLocation = new Vector2(0.04f, 0.03f);
			Vector2 nations2DMapSize = new Vector2(0.92f, 0.70f);
			worldTourSelector = new MapControl(this, nations2DMapLocation, nations2DMapSize, "Fonts/ToonFont18", profileManager);
			AddControl(worldTourSelector);

			worldTourSelector.SelectedNationChanged += new WorldTourControlEvent(OnSelectedNationChanged);

			bool spanish = (LanguageHelper.Language == Language.Spanish);

			string[] backButtonImageNames = new string[3];
			backButtonImageNames[0] = (spanish) ? "Buttons/es/Back_Normal" : "Buttons/en/Back_Normal";
			backButtonImageNames[1] = (spanish) ? "Buttons/es/Back_Focused" : "Buttons/en/Back_Focused";
			backButtonImageNames[2] = (spanish) ? "Buttons/es/Back_Pressed" : "Buttons/en/Back_Pressed";
			// Added second, so it is Controls[1], the Back position used by gamepad navigation.
			Button backButton = new Button(this, backButtonImageNames, new Vector2(0.3f, 0.875f));
			backButton.Location = GUILocation.Down;
			AddControl(backButton);
			backButton.ButtonPressedEvent += new OnButtonPressed(OnBackButton);

			string[] playPuzzleButtonImageNames = new string[3];
			playPuzzleButtonImageNames[0] = (spanish) ? "Buttons/es/Play_Normal" : "Buttons/en/Play_Normal";
			playPuzzleButtonImageNames[1] = (spanish) ? "Buttons/es/Play_Focused" : "Buttons/en/Play_Focused";
			playPuzzleButtonImageNames[2] = (spanish) ? "Buttons/es/Play_Pressed" : "Buttons/en/Play_Pressed";
			// Added third, so it is Controls[2], the Play position used by gamepad navigation.
			playPuzzleButton = new Button(this, playPuzzleButtonImageNames, new Vector2(0.7f, 0.875f));
			playPuzzleButton.Location = GUILocation.Down;
			AddControl(playPuzzleButton);
			playPuzzleButton.ButtonPressedEvent += new OnButtonPressed(OnPlayPuzzleButton);
		}

		public override void LoadResources()
		{
			BackgroundImage = ContentManager.Load<Texture2D>(@"Backgrounds/StoryModeBackground1280");
			base.LoadResources();
		}

		public override void Activate()
		{
			// With no active profile the finish check is skipped and the screen opens normally.
			if(gameSetupInfo.ActiveProfile != null)
			{
				if(gameSetupInfo.ActiveProfile.HasFinishedStoryMode())
				{
					string storyFinishedMessage;
					if(gameSetupInfo.ProfileManager.IsTrialVersion)
					{
						storyFinishedMessage = "Congratulations!\n\n" +
					"You have already completed all the puzzles in the trial version.\n" +
					"If you liked the game and would like to go on playing please support\n" +
					"the developers and purchase the full version.";
					}
					else
					{
						storyFinishedMessage = "Congratulations!\n\n" +
					"You have already completed all the puzzles in the game. You can now\n"+
					"play any of them with the Single Puzzle menu option or you can\n" +
					"restart the Story Mode from the Options screen.";
					}

					// In Spanish the English text chosen above is replaced, with the trial check
					// repeated to pick the matching variant.
					bool spanish = (LanguageHelper.Language == Language.Spanish);
					if(spanish)
					{
						if(gameSetupInfo.ProfileManager.IsTrialVersion)
						{
							storyFinishedMessage = "Enhorabuena!\n\n" +
					"Has completado todos los puzzles en la version de prueba.\n" +
					"Si te gusto y quieres continuar jugando, por favor, ayuda\n" +
					"a los desarrolladores y adquiere la version completa.";
						}
						else
						{
							storyFinishedMessage = "Enhorabuena!\n\n" +
					"Has terminado todos los puzzles del juego. Ahora puedes\n" +
					"jugar cualquiera de ellos en el menu Puzzle Unico o puedes\n" +
					"reempezar el modo historia desde el menu de Opciones.";
						}
					}

					// The box spans the window width minus 100 and keeps a margin of 50 on each
					// side, so a window 1280 wide gives a box from x=50 to x=1230.
					storyFinishedMessageBox = new MessageBox(this, new Rectangle(50, 100, WindowRect.Width - 100, 300),
						storyFinishedMessage, MessageBoxButtons.Ok, "Fonts/ToonFont24", Color.Black,
						new Vector2(0.5f, 0.24f), spanish);
					// A new box is created on each activation, so its resources are loaded and it
					// is shown before it is added and its exit handler is attached.
					storyFinishedMessageBox.LoadResources();
					storyFinishedMessageBox.ShowDialog();

					AddControl(storyFinishedMessageBox);
					storyFinishedMessageBox.ExitMessageBoxEvent += new OnExitMessageBox(OnExitGameFinishedMessageBox);
				}
			}

			base.Activate();

			// Runs after base.Activate so that Play's enabled state and the default focus match
			// the current map selection.
			playPuzzleButton.Enabled = (worldTourSelector.SelectedItem != null);
			FocusDefaultButton();
		}


		public override void Update(float elapsedInSecs)
		{
			base.Update(elapsedInSecs);

			leavingWithBButtonEnabled = !worldTourSelector.IsAbsorbingGamePadInputs;
		}

		/// <summary>
		/// Gives focus to the first control that takes gamepad iteration. Any later such control,
		/// and any other control that already had focus, loses it. For example, the map at index 0
		/// gains focus and a focused Back button at index 1 loses it.
		/// </summary>
		public void FocusDefaultButton()
		{
			// Focus always map that iterates over it with the gamepad

			bool focusingAnyControl = false;
			for(int i = 0; i < Controls.Count; i++)
			{
				if(Controls[i].IterateOverItWithTheGamePad && !focusingAnyControl)
				{
					focusingAnyControl = true;
					Controls[i].GainFocus();
				}
				else if(Controls[i].Focus == true)
				{
					Controls[i].LoseFocus();
				}
			}

		}

		/// <summary>
		/// Fills the shared setup for a given puzzle. The image path is found at the puzzle name's
		/// position in the nation's name list, which assumes the name and path lists are in the
		/// same order.
		/// </summary>
		private void FillGameSetupInfo(NationProfile nationProfile, PuzzleInfoProfile puzzleProfile)
		{
			gameSetupInfo.IsOnlineGame = false;
			gameSetupInfo.IsWorldTourPuzzle = true;
			gameSetupInfo.Nation = nationProfile.Nation;
			gameSetupInfo.PuzzleName = puzzleProfile.PuzzleName;

			PuzzleTimeDifficulty timeDifficulty;
			PuzzlePiecesSize pieceSize;
			StoryModeDifficultyLevelsHelper.FillDifficultySettings(nationProfile.Nation, gameSetupInfo.ActiveProfile, out pieceSize, out timeDifficulty);
			gameSetupInfo.PuzzleSize = pieceSize;
			gameSetupInfo.TimeDifficulty = timeDifficulty;

			List<string> puzzleNames = NationContinent.GetPuzzleNamesInNation(nationProfile.Nation);
			List<string> puzzlePaths = NationContinent.GetPuzzlePathsInNation(nationProfile.Nation);
			int puzzleNumber = puzzleNames.IndexOf(puzzleProfile.PuzzleName);
			gameSetupInfo.ImagePath = puzzlePaths[puzzleNumber];
		}

		/// <summary>
		/// Fallback used when no specific puzzle is chosen: it always takes the nation's first
		/// puzzle name and path, at index 0 of both lists.
		/// </summary>
		private void FillGameSetupInfoWithFirstPuzzle(Nation nation)
		{
			gameSetupInfo.IsOnlineGame = false;
			gameSetupInfo.IsWorldTourPuzzle = true;
			gameSetupInfo.Nation = nation;

			PuzzleTimeDifficulty timeDifficulty;
			PuzzlePiecesSize pieceSize;
			StoryModeDifficultyLevelsHelper.FillDifficultySettings(nation, gameSetupInfo.ActiveProfile, out pieceSize, out timeDifficulty);
			gameSetupInfo.PuzzleSize = pieceSize;
			gameSetupInfo.TimeDifficulty = timeDifficulty;

			List<string> puzzleNames = NationContinent.GetPuzzleNamesInNation(nation);
			List<string> puzzlePaths = NationContinent.GetPuzzlePathsInNation(nation);

			gameSetupInfo.PuzzleName = puzzleNames[0];
			gameSetupInfo.ImagePath = puzzlePaths[0];
		}


		public void OnSelectedNationChanged(object sender, EventArgs args)
		{
			playPuzzleButton.Enabled = (worldTourSelector.SelectedItem != null);
		}

		public void OnBackButton(object sender, EventArgs args)
		{
			ExitValue = (int) PuzzleMenuScreenType.MainMenu;
		}

		public override void OnGamePadUpdateEvent(object sender, GamePadEventArgs args)
		{
			if(!Active)
				return;

			// Stops at the first control that is absorbing input, since one is enough to block
			// focus changes.
			bool absorbingGamePadInput = false;
			int controlsCheckCounter = 0;
			while(controlsCheckCounter < Controls.Count && !absorbingGamePadInput)
			{
				absorbingGamePadInput = Controls[controlsCheckCounter].IsAbsorbingGamePadInputs;
				controlsCheckCounter++;
			}

			if(absorbingGamePadInput)
			{
				// Do not change the current control with the gamepad if the map is absorbing the input
				timePressingGamePadButton = 0;
				timePressingGamePadButtonLeftOrRight = 0;
				timePressingGamePadButtonUpOrDown = 0;
				return;
			}

			int gamePadNextButtonDirection = 0;
			// A nonzero result means a move. A positive sideways value moves right (Back to Play)
			// and a negative one moves left (Play to Back).
			XboxControllerHelper.CheckGamePadUpAndDown(args, timePressingGamePadButtonToRepeat, out gamePadNextButtonDirection, ref timePressingGamePadButtonUpOrDown);
			int gamePadNextButtonSideDirection = 0;
			XboxControllerHelper.CheckGamePadLeftAndRight(args, timePressingGamePadButtonToRepeat, out gamePadNextButtonSideDirection, ref timePressingGamePadButtonLeftOrRight);

			if(gamePadNextButtonDirection != 0 || gamePadNextButtonSideDirection != 0)
			{
				if(Controls.Count > 0) // Nothing to do if there are no game buttons
				{
					// Stays -1 if no control has focus. A vertical move then goes to the map,
					// because the map branch needs index 0, while a sideways move changes nothing.
					int focusedControlIndex = -1;
					int i = 0;
					while(i < Controls.Count && focusedControlIndex == -1)
					{
						if(Controls[i].Focus == true)
						{
							focusedControlIndex = i;
						}
						i++;
					}

					int newFocusedControlIndex = focusedControlIndex;

					// Up or down from the map goes to Play when a nation is selected and to Back
					// otherwise; sideways input on the map is ignored.
					if(focusedControlIndex == 0) // Map
					{
						if(gamePadNextButtonDirection != 0)
						{
							// Play button is enabled only when a nation is selected
							if(playPuzzleButton.Enabled)
								newFocusedControlIndex = 2; // Play Puzzle Button
							else
								newFocusedControlIndex = 1; // Back button
						}
					}
					else if(gamePadNextButtonDirection != 0)
					{
						newFocusedControlIndex = 0; // Map
					}
					// Focus is in Back button
					else if(focusedControlIndex == 1 && gamePadNextButtonSideDirection > 0 && playPuzzleButton.Enabled == true)
					{
						newFocusedControlIndex = 2; // Play Puzzle Button
					}
					// Focus is in Play Puzzle button
					else if(focusedControlIndex == 2 && gamePadNextButtonSideDirection < 0)
					{
						newFocusedControlIndex = 1; // Back button
					}

					// Focus is cleared from every control before the new one gains it. When the
					// index is unchanged, GainFocus is simply applied again to the same control.
					if(newFocusedControlIndex != -1 && newFocusedControlIndex != focusedControlIndex)
					{
						for(i = 0; i < Controls.Count; i++)
						{
							if(Controls[i].Focus == true)
							{
								Controls[i].LoseFocus();
							}
						}
					}

					if(newFocusedControlIndex >= 0)
					{
						Controls[newFocusedControlIndex].GainFocus();
					}
				}
			}
		}

		public override void OnGamePadBButtonReleasedEvent(object sender, GamePadEventArgs args)
		{
			if(!leavingWithBButtonEnabled)
				return;

			ExitValue = (int) PuzzleMenuScreenType.MainMenu;
		}


		public void OnPlayPuzzleButton(object sender, EventArgs args)
		{
			// Guards against the button being triggered without a selection, even though it is
			// disabled in that state.
			if(worldTourSelector.SelectedItem == null)
				return;

			PlayerProfile playerProfile = gameSetupInfo.ActiveProfile;
			NationProfile nationProfile = null;
			if(playerProfile != null)
				nationProfile = playerProfile.GetNationProfile(worldTourSelector.SelectedItem.Nation);

			PuzzleInfoProfile puzzleInfoProfile = null;
			if(nationProfile != null)
			{
				// Takes the first puzzle not finished in story mode. For example, with puzzles
				// [finished, finished, unfinished] it picks index 2; if all are finished it stays
				// null.
				for(int i = 0; i < nationProfile.PuzzlesInfo.Length; i++)
				{
					if(!nationProfile.PuzzlesInfo[i].FinishedInStoryMode)
					{
						// We are selecting the next puzzle even if it is not available because maybe
						// it is the last the user has open
						puzzleInfoProfile = nationProfile.PuzzlesInfo[i];
						break;
					}
				}

				// The found puzzle is used only if it is available. Otherwise the nation's first
				// puzzle is used.
				if(puzzleInfoProfile != null && puzzleInfoProfile.Available)
				{
					FillGameSetupInfo(nationProfile, puzzleInfoProfile);
				}
				else// No puzzle is free because it is finished (story mode finished) or the nation is blocked (we are in trial version)
				{
					FillGameSetupInfoWithFirstPuzzle(worldTourSelector.SelectedItem.Nation);
				}

			}
			else // No profile, not possible in this case
			{
				FillGameSetupInfoWithFirstPuzzle(worldTourSelector.SelectedItem.Nation);
			}
			// Set on every path past the guard, since the setup is always filled by one of the two
			// helpers.
			ExitValue = (int) PuzzleMenuScreenType.PlayStoryModePuzzleGame;
		}


		public void OnExitGameFinishedMessageBox(object sender, MessageBoxExitArgs args)
		{
			// Removing the box keeps it from lingering in Controls, because Activate adds a fresh
			// one each time.
			RemoveControl(storyFinishedMessageBox);

			ExitValue = (int) PuzzleMenuScreenType.MainMenu;
		}
	}
}
