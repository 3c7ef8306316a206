#region File Description
//-----------------------------------------------------------------------------
// OptionsScreen.cs
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using GUI2D;

using PuzzleSetupInfo;

#endregion

namespace PuzzleWorldMenu
{
    /// <summary>
    /// An options screen that edits the shared PuzzleWorldOptions volumes and the active profile's
    /// story difficulty. It also lets the player restart story mode after a Yes/No confirmation.
    /// Activate pushes the stored values into the sliders and combo, and Update pulls them back
    /// every frame, so edits take effect at once. They are written to storage only by
    /// GoBackToMainMenu.
    /// </summary>
    public class OptionsScreen : PuzzleScreen
    {
        PuzzleWorldOptions options;
        IProfileManager profileManager;

        Slider fxSlider;
        Slider musicSlider;
        ComboBox difficultyLevelCombo;

        /// <summary>
        /// Hold-time accumulators passed by ref to XboxControllerHelper so that a held direction
        /// repeats; they are zeroed whenever a control takes over gamepad input.
        /// </summary>
        float timePressingGamePadButtonLeftOrRight = 0.0f;
        float timePressingGamePadButtonUpOrDown = 0.0f;

        /// <summary>
        /// Non-null only while the restart confirmation is open; the B button handler checks it to
        /// avoid leaving the screen in the middle of the dialog.
        /// </summary>
        MessageBox confirmRestartStoryMode;

        public OptionsScreen(
            ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle rect, 
            PuzzleWorldOptions options, 
            IProfileManager profileManager)
            : base(content, graphics, spriteBatch, inputManager, rect, "Options")
        {
            this.options = options;
            this.profileManager = profileManager;

            Label titleLabel = new Label(this, "Common/Title_Small", new Vector2(0.5f, 0.075f), GUILocation.TopCenter);
            AddControl(titleLabel);

            bool isSpanish = (LanguageHelper.Language == Language.Spanish);

            Label fxLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/FXVolumeLabel", new Vector2(0.1f, 0.2f));
            AddControl(fxLabel);
            // Range 0 to 100 in steps of 10, starting from the stored effect volume.
            fxSlider = new Slider(this, "Fonts/ToonFont36", new Vector2(0.5f, 0.2f), 350, 0, 100, 10, options.FXVolume);
            AddControl(fxSlider);

            Label musicLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/MusicVolumeLabel", new Vector2(0.1f, 0.35f));
            AddControl(musicLabel);
            musicSlider = new Slider(this, "Fonts/ToonFont36", new Vector2(0.5f, 0.35f), 350, 0, 100, 10, options.MusicVolume);
            AddControl(musicSlider);

            Label difficultyLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/DifficultyLevelLabel", new Vector2(0.1f, 0.5f));
            AddControl(difficultyLabel);
            // The order must match StoryModeDifficultyLevel, because Update casts the selected
            // index to that enum.
            List<string> difficultyTexts = new List<string>();
            string easyText = isSpanish ? "Facil" : "Easy";
            string normalText = isSpanish ? "Medio" : "Medium";
            string difficultText = isSpanish ? "Dificil" : "Hard";
            difficultyTexts.Add(easyText);
            difficultyTexts.Add(normalText);
            difficultyTexts.Add(difficultText);
            difficultyLevelCombo = new ComboBox(
                this, new Vector2(0.5f, 0.5f), "Fonts/ToonFont24", "Buttons/BackComboBox", Color.DarkRed, difficultyTexts);
            AddControl(difficultyLevelCombo);
            // Without an active profile there is no stored difficulty, so the combo shows its
            // first entry.
            if (profileManager.ActiveProfile != null)
            {
                difficultyLevelCombo.SelectedIndex = (int)profileManager.ActiveProfile.DifficultyLevel;
            }
            else
            {
                difficultyLevelCombo.SelectedIndex = 0;
            }

            string[] restartStoryModeTexturePaths = new string[3];
            restartStoryModeTexturePaths[0] = isSpanish ? "Buttons/es/RestartStoryMode_Normal" : "Buttons/en/RestartStoryMode_Normal";
            restartStoryModeTexturePaths[1] = isSpanish ? "Buttons/es/RestartStoryMode_Focused" : "Buttons/en/RestartStoryMode_Focused";
            restartStoryModeTexturePaths[2] = isSpanish ? "Buttons/es/RestartStoryMode_Pressed" : "Buttons/en/RestartStoryMode_Pressed";
            // The order in which controls are added matters. Gamepad navigation treats the last
            // two controls as the back and default buttons sharing one row. Back must be added
            // second to last and default last.
            Button restartStoryMode = new Button(this, restartStoryModeTexturePaths, new Vector2(0.5f, 0.65f), GUILocation.TopCenter);
            AddControl(restartStoryMode);
            restartStoryMode.ButtonPressedEvent += new OnButtonPressed(OnRestartStoryModeButton);

            string[] backTexturePaths = new string[3];
            backTexturePaths[0] = isSpanish ? "Buttons/es/Back_Normal" : "Buttons/en/Back_Normal";
            backTexturePaths[1] = isSpanish ? "Buttons/es/Back_Focused" : "Buttons/en/Back_Focused";
            backTexturePaths[2] = isSpanish ? "Buttons/es/Back_Pressed" : "Buttons/en/Back_Pressed";
            Button backButton = new Button(this, backTexturePaths, new Vector2(0.15f, 0.775f));
            AddControl(backButton);
            backButton.ButtonPressedEvent += new OnButtonPressed(OnBackButton);

            string[] defaultTexturePaths = new string[3];
            defaultTexturePaths[0] = isSpanish ? "Buttons/es/SetDefault_Normal" : "Buttons/en/SetDefault_Normal";
            defaultTexturePaths[1] = isSpanish ? "Buttons/es/SetDefault_Focused" : "Buttons/en/SetDefault_Focused";
            defaultTexturePaths[2] = isSpanish ? "Buttons/es/SetDefault_Pressed" : "Buttons/en/SetDefault_Pressed";
            Button defaultButton = new Button(this, defaultTexturePaths, new Vector2(0.5f, 0.775f));
            AddControl(defaultButton);
            defaultButton.ButtonPressedEvent += new OnButtonPressed(OnSetDefaultButton);
        }

        public override void LoadResources()
        {
            BackgroundImage = ContentManager.Load<Texture2D>("Backgrounds/MenusBackground1280");
            base.LoadResources();
        }

        public override void Activate()
        {
            // Re-reads the options and the profile, replacing widget values left from an earlier
            // visit, and only then calls base.Activate.
            musicSlider.CurrentValue = options.MusicVolume;
            fxSlider.CurrentValue = options.FXVolume;
            difficultyLevelCombo.SelectedIndex = (profileManager.ActiveProfile != null ? (int)profileManager.ActiveProfile.DifficultyLevel : 0);

            base.Activate();
        }
        public override void Update(float elapsedInSecs)
        {
            // Runs after the base update and copies widget values back into the shared options and
            // profile every frame. The difficulty is written only when a profile is active.
            base.Update(elapsedInSecs);

            options.MusicVolume = musicSlider.CurrentValue;
            options.FXVolume = fxSlider.CurrentValue;
            if (profileManager.ActiveProfile != null)
            {
                profileManager.ActiveProfile.DifficultyLevel = (StoryModeDifficultyLevel)difficultyLevelCombo.SelectedIndex;
            }
        }

        /// <summary>
        /// Saves before leaving. The options go to the storage device of the profile manager, which
        /// is cast to XboxProfileManager and so must be that type. Then the active profile, if any,
        /// is saved, and finally ExitValue requests the main menu.
        /// </summary>
        private void GoBackToMainMenu()
        { 
            XboxProfileManager xProfileManager = (XboxProfileManager)profileManager;
            PuzzleWorldOptions.SaveToFile(options, xProfileManager.StorageDevice);

            if (profileManager.ActiveProfile != null)
            {
                profileManager.ActiveProfile.SaveProfile();
            }

            ExitValue = (int)PuzzleMenuScreenType.MainMenu;
        }

        #region Mouse Events

        /// <summary>
        /// Builds the warning in the current language and opens a Yes/No message box as a child
        /// control. Story progress is reset only later, in OnExitConfirmRestartStoryModeMessageBox,
        /// and only on Yes.
        /// </summary>
        public void OnRestartStoryModeButton(object sender, EventArgs args)
        {
            string messageEs = "Si reempiezas perderas todo tu progreso en el modo historia.\nEstas seguro de querer reempezar el modo historia?";
            string messageEn = "By restarting you lose all your current progress in story mode.\nAre you sure you want to restart the story mode?";

            bool isSpanish = (LanguageHelper.Language == Language.Spanish);
            string message = messageEn;
            if (isSpanish)
            {
                message = messageEs;
            }

            // New message box near the upper left side, with width = userSpace-borders, using font "Fonts/ToonFont24".
            confirmRestartStoryMode = new MessageBox(
                this, new Rectangle(50, 100, WindowRect.Width - 100, 300), message, MessageBoxButtons.YesNo, "Fonts/ToonFont24", isSpanish);
            // We need to explicitly call LoadResources for dynamically created controls if we are not in LoadingResourcesState.
            confirmRestartStoryMode.LoadResources();
            confirmRestartStoryMode.ShowDialog();
            // Added as a control so it takes part in the screen; the exit handler below removes it
            // again.
            AddControl(confirmRestartStoryMode);
            // Subscribe to the ok/cancel event of the MessageBox.
            confirmRestartStoryMode.ExitMessageBoxEvent += new OnExitMessageBox(OnExitConfirmRestartStoryModeMessageBox);
        }
        public void OnBackButton(object sender, EventArgs args)
        {
            GoBackToMainMenu();
        }
        /// <summary>
        /// Resets the options to their defaults and the profile difficulty to Easy, then pushes the
        /// values into the widgets. Nothing is saved until the screen is left.
        /// </summary>
        public void OnSetDefaultButton(object sender, EventArgs args)
        {
            options.SetDefaults();
            if (profileManager.ActiveProfile != null)
            {
                profileManager.ActiveProfile.DifficultyLevel = StoryModeDifficultyLevel.Easy;
            }

            musicSlider.CurrentValue = options.MusicVolume;
            fxSlider.CurrentValue = options.FXVolume;
            difficultyLevelCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Unsubscribes first so the handler runs once per dialog. Any answer other than Yes
        /// changes nothing. The box is always removed and the field set to null, which lets the B
        /// button leave the screen again.
        /// </summary>
        public void OnExitConfirmRestartStoryModeMessageBox(object sender, MessageBoxExitArgs args)
        {
            // Remove the OnExitMessageBox event from the messageBox.
            confirmRestartStoryMode.ExitMessageBoxEvent -= OnExitConfirmRestartStoryModeMessageBox;

            if (args.exitMessage == MessageBoxExitMessage.Yes)
            {
                if (profileManager.ActiveProfile != null)
                {
                    profileManager.ActiveProfile.RestartStoryMode();
                }
            }

            RemoveControl(confirmRestartStoryMode);
            confirmRestartStoryMode = null;
        }

        #endregion

        #region GamePad Events

        /// <summary>
        /// Moves focus with the gamepad. It does nothing while the screen is inactive or while any
        /// control absorbs gamepad input. Otherwise it turns a held direction into a step through
        /// Controls, skipping controls not meant for gamepad navigation and wrapping at both ends.
        /// </summary>
        public override void OnGamePadUpdateEvent(object sender, GamePadEventArgs args)
        {
            if (!Active)
            { 
                return;
            }

            int movementUpOrDown = 0;
            int movementLeftOrRight = 0;

            // We treat the events related to gamepad if no controls are absorbing the gamepad inputs.
            bool someControlIsAbsorbingGamePadInputs = false;
            // Stops at the first control that is absorbing input.
            for (int idx = 0; (idx < Controls.Count) && (!someControlIsAbsorbingGamePadInputs); idx++)
            {
                someControlIsAbsorbingGamePadInputs = Controls[idx].IsAbsorbingGamePadInputs;
            }
            if (someControlIsAbsorbingGamePadInputs)
            {
                timePressingGamePadButton = 0.0f;
                timePressingGamePadButtonLeftOrRight = 0.0f;
                timePressingGamePadButtonUpOrDown = 0.0f;
                return;
            }

            XboxControllerHelper.CheckGamePadUpAndDown(args, timePressingGamePadButtonToRepeat, out movementUpOrDown, ref timePressingGamePadButtonUpOrDown);
            XboxControllerHelper.CheckGamePadLeftAndRight(args, timePressingGamePadButtonToRepeat, out movementLeftOrRight, ref timePressingGamePadButtonLeftOrRight);
            if (movementUpOrDown != 0 || movementLeftOrRight != 0)
            {
                if (Controls.Count > 0)
                {
                    // Finds the focused control; stays -1 if no control has focus.
                    int currentIndex = -1;
                    for (int idx = 0; (idx < Controls.Count) && (currentIndex == -1); idx++)
                    {
                        if (Controls[idx].Focus)
                        { 
                            currentIndex = idx;
                        }
                    }

                    // Special movement because the back and default buttons share the same row,
                    // so the left and right movements switch between them.
                    int movementUpDown;
                    // Focus is on the last control (default button). Left becomes a step up,
                    // landing on the back button just before it. Up first moves the index back by
                    // one, so the -1 step lands two controls earlier and skips the back button on
                    // the same row.
                    if (currentIndex == Controls.Count - 1)
                    {
                        movementUpDown = movementUpOrDown;
                        if (movementLeftOrRight == -1)
                        { 
                            movementUpDown = -1;
                        }
                        else if (movementUpOrDown == -1)
                        {
                            currentIndex--;
                        }
                    }
                    else if (currentIndex == Controls.Count - 2)
                    {
                        movementUpDown = movementUpOrDown;
                        if (movementLeftOrRight == 1)
                        { 
                            movementUpDown = 1;
                        }
                        else if (movementUpOrDown == 1)
                        {
                            currentIndex++;
                        }
                    }
                    else
                    { 
                        movementUpDown = movementUpOrDown; 
                    }
                    
                    if (movementUpDown != 0)
                    {
                        int nextFocusIndex = -1;
                        // Starts one step away and keeps walking in the same direction for at most
                        // Controls.Count tries, wrapping -1 to the last index and Count to 0. With
                        // 10 controls, stepping down from index 9 tries index 0 first.
                        int idxOption = currentIndex + movementUpDown;
                        for (int idx = 0; (nextFocusIndex == -1) && (idx < Controls.Count); idx++)
                        {
                            if (idxOption < 0)
                            {
                                idxOption = Controls.Count - 1;
                            }
                            else if (idxOption >= Controls.Count)
                            {
                                idxOption = 0;
                            }
                            
                            if (Controls[idxOption].IterateOverItWithTheGamePad)
                            { 
                                nextFocusIndex = idxOption; 
                            }
                            else
                            { 
                                idxOption = idxOption + movementUpDown; 
                            }
                        }
                        
                        if (nextFocusIndex != -1 && nextFocusIndex != currentIndex)
                        {
                            // Ensure only one control has focus in all moment.
                            for (int idx = 0; idx < Controls.Count; idx++)
                            {
                                if (Controls[idx].Focus)
                                { 
                                    Controls[idx].LoseFocus();
                                }
                            }
                        }
                        Controls[nextFocusIndex].GainFocus();
                    }
                }
            }
        }

        /// <summary>
        /// B leaves for the main menu, saving first, unless the restart confirmation is open.
        /// </summary>
        public override void OnGamePadBButtonReleasedEvent(object sender, GamePadEventArgs args)
        {
            if (confirmRestartStoryMode != null)
            { 
                return;
            }

            GoBackToMainMenu();
        }

        #endregion

    }
}
