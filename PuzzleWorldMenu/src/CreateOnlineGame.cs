#region File Description
//-----------------------------------------------------------------------------
// CreateOnlineGame.cs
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
    /// A screen where the host narrows a puzzle choice from continent to nation to puzzle, then
    /// sets time difficulty and piece size. Every choice is written straight into the
    /// PuzzleGameSetupInfo passed to the constructor, and the screen hands off by setting
    /// ExitValue. The three list boxes form a cascade: each selection clears and refills the list
    /// below it and switches which lists and the play button are enabled.
    /// </summary>
    public class CreateOnlineGame : PuzzleScreen
    {
        ListBox continentsListBox;
        ListBox nationsListBox;
        ListBox puzzlesListBox;

        ComboBox timeDifficultyComboBox;
        ComboBox puzzleSizeComboBox;

        Button playPuzzleButton;

        /// <summary>
        /// Held by reference and edited in place by the selection handlers, so whoever supplied it
        /// sees the chosen puzzle, difficulty and size after this screen exits.
        /// </summary>
        PuzzleGameSetupInfo puzzleSetupInfo;
        public PuzzleGameSetupInfo PuzzleSetupInfo
        {
            get { return puzzleSetupInfo; }
            set { puzzleSetupInfo = value; }
        }

        public CreateOnlineGame(
            ContentManager content,
            GraphicsDevice graphics,
            SpriteBatch spriteBatch,
            InputManager inputManager,
            Rectangle rect,
            PuzzleGameSetupInfo puzzleSetupInfo)
            : base(content, graphics, spriteBatch, inputManager, rect, "Single Puzzle Selection")
        {
            this.puzzleSetupInfo = puzzleSetupInfo;

            Label titleLabel = new Label(this, "Common/Title_Small", new Vector2(0.35f, 0.0f));
            AddControl(titleLabel);

            Label selectContinentLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/SelectContinentLabel", new Vector2(0.15f, 0.08f));
            AddControl(selectContinentLabel);
            // The continents list is the only one filled at construction, from
            // NationContinent.GetContinentNames; the other two start empty.
            continentsListBox = new ListBox(this, new Vector2(0.15f, 0.14f), 300, 4, "Fonts/ToonFont18");
            continentsListBox.ItemColor = Color.Black;
            continentsListBox.SelectedItemColor = Color.DarkRed;
            List<string> continentNames = NationContinent.GetContinentNames();
            foreach (string continentName in continentNames)
            {
                continentsListBox.Items.Add(continentName);
            }
            AddControl(continentsListBox);
            continentsListBox.ListElementSelectedEvent += new OnButtonPressed(OnContinentSelected);

            Label selectNationLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/SelectNationLabel", new Vector2(0.55f, 0.08f));
            AddControl(selectNationLabel);
            // Starts empty; OnContinentSelected fills it with the chosen continent's nations that
            // have puzzles.
            nationsListBox = new ListBox(this, new Vector2(0.55f, 0.14f), 300, 4, "Fonts/ToonFont18");
            nationsListBox.ItemColor = Color.Black;
            nationsListBox.SelectedItemColor = Color.DarkRed;
            AddControl(nationsListBox);
            nationsListBox.ListElementSelectedEvent += new OnButtonPressed(OnNationSelected);

            Label selectPuzzleLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/SelectPuzzleLabel_", new Vector2(0.15f, 0.36f));
            AddControl(selectPuzzleLabel);
            // Starts empty; OnNationSelected fills it with puzzle names whose order must match
            // GetPuzzlePathsInNation, because OnPuzzleSelected pairs a name and a path by their
            // index.
            puzzlesListBox = new ListBox(this, new Vector2(0.15f, 0.42f), 500, 4, "Fonts/ToonFont18");
            puzzlesListBox.ItemColor = Color.Black;
            puzzlesListBox.SelectedItemColor = Color.DarkRed;
            AddControl(puzzlesListBox);
            puzzlesListBox.ListElementSelectedEvent += new OnButtonPressed(OnPuzzleSelected);


            Label timeDifficultyLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/TimeDifficultyLabel", new Vector2(0.15f, 0.675f));
            AddControl(timeDifficultyLabel);
            // The order of these five texts is the mapping to PuzzleTimeDifficulty. The combo
            // index is cast straight to that enum here and in OnChangeSelectedTimeDifficulty, so
            // index 2 ("Normal") means enum value 2, and reordering either side changes the
            // meaning.
            List<string> timeDifficultyTexts = new List<string>();
            timeDifficultyTexts.Add("Very Easy");
            timeDifficultyTexts.Add("Easy");
            timeDifficultyTexts.Add("Normal");
            timeDifficultyTexts.Add("Hard");
            timeDifficultyTexts.Add("Very Hard");
            timeDifficultyComboBox = new ComboBox(
                this, new Vector2(0.45f, 0.68f), "Fonts/ToonFont24", "Buttons/BackComboBox", Color.DarkRed, timeDifficultyTexts);
            AddControl(timeDifficultyComboBox);
            // Shows the difficulty already stored in the incoming setup info, so an earlier choice
            // appears again.
            timeDifficultyComboBox.SelectedIndex = (int)puzzleSetupInfo.TimeDifficulty;
            timeDifficultyComboBox.SelectedElementChangedEvent += new OnSelectedElemChange(OnChangeSelectedTimeDifficulty);

            Label puzzleSizeLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/PuzzleSizeLabel", new Vector2(0.15f, 0.775f));
            AddControl(puzzleSizeLabel);
            // Same index-to-enum rule as the difficulty list, here for PuzzlePiecesSize: "Tiny" is
            // 0 and "Huge" is 4.
            List<string> puzzleSizeTexts = new List<string>();
            puzzleSizeTexts.Add("Tiny");
            puzzleSizeTexts.Add("Small");
            puzzleSizeTexts.Add("Normal");
            puzzleSizeTexts.Add("Large");
            puzzleSizeTexts.Add("Huge");
            puzzleSizeComboBox = new ComboBox(
                this, new Vector2(0.45f, 0.78f), "Fonts/ToonFont24", "Buttons/BackComboBox", Color.DarkRed, puzzleSizeTexts);
            AddControl(puzzleSizeComboBox);
            puzzleSizeComboBox.SelectedIndex = (int)puzzleSetupInfo.PuzzleSize;
            puzzleSizeComboBox.SelectedElementChangedEvent += new OnSelectedElemChange(OnChangeSelectedPuzzleSize);

            // Only Spanish has its own button textures; any other language uses the English set.
            bool isSpanish = (LanguageHelper.Language == Language.Spanish);
            // Three textures per button, in the order normal, focused, pressed.
            string[] playTexturePaths = new string[3];
            playTexturePaths[0] = isSpanish ? "Buttons/es/Play_Normal" : "Buttons/en/Play_Normal";
            playTexturePaths[1] = isSpanish ? "Buttons/es/Play_Focused" : "Buttons/en/Play_Focused";
            playTexturePaths[2] = isSpanish ? "Buttons/es/Play_Pressed" : "Buttons/en/Play_Pressed";
            playPuzzleButton = new Button(this, playTexturePaths, new Vector2(0.7f, 0.875f));
            AddControl(playPuzzleButton);
            playPuzzleButton.ButtonPressedEvent += new OnButtonPressed(OnPlayPuzzleButton);

            string[] backTexturePaths = new string[3];
            backTexturePaths[0] = isSpanish ? "Buttons/es/Back_Normal" : "Buttons/en/Back_Normal";
            backTexturePaths[1] = isSpanish ? "Buttons/es/Back_Focused" : "Buttons/en/Back_Focused";
            backTexturePaths[2] = isSpanish ? "Buttons/es/Back_Pressed" : "Buttons/en/Back_Pressed";
            Button backButton = new Button(this, backTexturePaths, new Vector2(0.15f, 0.875f));
            AddControl(backButton);
            backButton.ButtonPressedEvent += new OnButtonPressed(OnBackButton);


            // At first only the continent list can be used; the selection handlers enable the
            // later steps one at a time.
            nationsListBox.Enabled = false;
            puzzlesListBox.Enabled = false;
            playPuzzleButton.Enabled = false;
        }

        public override void LoadResources()
        {
            BackgroundImage = ContentManager.Load<Texture2D>("Backgrounds/MenusBackground1280");
            base.LoadResources();
        }

        public override void Activate()
        {
            base.Activate();

            // Clears the previous visit's choices each time the screen is shown, so the cascade
            // restarts from the continent list.
            continentsListBox.SelectedItemIndex = -1;
            nationsListBox.Items.Clear();
            puzzlesListBox.Items.Clear();
        }

        public void OnPlayPuzzleButton(object sender, EventArgs args)
        {
            // Exit codes are read by the screen manager; WaitForClientOnline starts the configured
            // puzzle and OnlineSetup returns to the previous menu.
            ExitValue = (int)PuzzleMenuScreenType.WaitForClientOnline;
        }
        /// <summary>
        /// Leaves for the OnlineSetup screen without clearing the setup info, so fields set earlier
        /// by OnPuzzleSelected stay set.
        /// </summary>
        public void OnBackButton(object sender, EventArgs args)
        {
            ExitValue = (int)PuzzleMenuScreenType.OnlineSetup;
        }

        public void OnContinentSelected(object sender, EventArgs args)
        {
            // Both dependent lists are reset first, so a nation or puzzle from the previous
            // continent cannot stay selected.
            puzzlesListBox.Items.Clear();
            puzzlesListBox.SelectedItemIndex = -1;
            nationsListBox.Items.Clear();
            nationsListBox.SelectedItemIndex = -1;

            // A negative index means nothing is selected; both dependent lists are then left empty
            // and disabled.
            if (continentsListBox.SelectedItemIndex < 0)
            {
                puzzlesListBox.Enabled = false;
                nationsListBox.Enabled = false;
                return;
            }

            // Continents and nations are looked up by their display names, so the list texts must
            // be exactly the names NationContinent returns.
            Continent selectedContinent = NationContinent.GetContinentByName(continentsListBox.SelectedItem);
            List<string> nationNames = NationContinent.GetNationNames(selectedContinent);
            foreach (string nationName in nationNames)
            {
                Nation nation = NationContinent.GetNationByName(nationName);
                // Only add the nation to the menu options if it has at least one puzzle.
                if (NationContinent.GetPuzzleNamesInNation(nation).Count > 0)
                {
                    nationsListBox.Items.Add(nationName);
                }
            }
            // The puzzle list stays disabled until a nation is picked.
            nationsListBox.Enabled = true;
            puzzlesListBox.Enabled = false;
        }

        public void OnNationSelected(object sender, EventArgs args)
        {
            puzzlesListBox.Items.Clear();
            puzzlesListBox.SelectedItemIndex = -1;

            if (nationsListBox.SelectedItemIndex < 0)
            {
                puzzlesListBox.Enabled = false;
                return;
            }

            // The nation list holds only nations that OnContinentSelected found to have at least
            // one puzzle.
            Nation selectedNation = NationContinent.GetNationByName(nationsListBox.SelectedItem);

            List<string> puzzleNames = NationContinent.GetPuzzleNamesInNation(selectedNation);
            foreach (string puzzleName in puzzleNames)
            {
                puzzlesListBox.Items.Add(puzzleName);
            }
            nationsListBox.Enabled = true;
            puzzlesListBox.Enabled = true;
        }

        /// <summary>
        /// Turns the selected puzzle row into setup info. Name and image path are paired by
        /// position: selecting row 2 takes the row's text as PuzzleName and puzzlePaths[2] as
        /// ImagePath.
        /// </summary>
        public void OnPuzzleSelected(object sender, EventArgs args)
        {
            if (puzzlesListBox.SelectedItemIndex < 0)
            {
                // A null ImagePath together with a disabled Play button marks that no puzzle is
                // chosen.
                puzzleSetupInfo.ImagePath = null;
                playPuzzleButton.Enabled = false;
                return;
            }

            Nation selectedNation = NationContinent.GetNationByName(nationsListBox.SelectedItem);
            List<string> puzzlePaths = NationContinent.GetPuzzlePathsInNation(selectedNation);
            // Guards the index pairing: if the path list is missing or too short for the selected
            // row (row 3 with only 3 paths), nothing is set and Play stays disabled.
            if (puzzlePaths == null || puzzlePaths.Count <= puzzlesListBox.SelectedItemIndex)
            {
                puzzleSetupInfo.ImagePath = null;
                playPuzzleButton.Enabled = false;
                return;
            }

            // Single online puzzles are always hosted by the local peer.
            puzzleSetupInfo.IsOnlineGame = true;
            puzzleSetupInfo.IsServer = true;
            // Marks this as a standalone puzzle rather than part of the world tour.
            puzzleSetupInfo.IsWorldTourPuzzle = false;
            puzzleSetupInfo.Nation = selectedNation;
            puzzleSetupInfo.PuzzleName = puzzlesListBox.SelectedItem;
            puzzleSetupInfo.ImagePath = puzzlePaths[puzzlesListBox.SelectedItemIndex];

            // Play becomes available only after every field above has been set.
            playPuzzleButton.Enabled = true;
        }

        public void OnChangeSelectedTimeDifficulty(object sender, EventArgs args)
        {
            // Relies on the combo order matching PuzzleTimeDifficulty; for example "Hard" at index
            // 3 becomes (PuzzleTimeDifficulty)3.
            puzzleSetupInfo.TimeDifficulty = (PuzzleTimeDifficulty)timeDifficultyComboBox.SelectedIndex;
        }

        public void OnChangeSelectedPuzzleSize(object sender, EventArgs args)
        {
            // Same cast for size; for example "Large" at index 3 becomes (PuzzlePiecesSize)3.
            puzzleSetupInfo.PuzzleSize = (PuzzlePiecesSize)puzzleSizeComboBox.SelectedIndex;
        }
    }
}
