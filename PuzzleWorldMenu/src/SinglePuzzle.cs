using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using GUI2D;
using PuzzleSetupInfo;

namespace PuzzleWorldMenu
{
    /// <summary>
    /// Screen for picking one puzzle: continent, then country, then puzzle, plus time difficulty
    /// and piece size. Choices are written straight into the shared PuzzleGameSetupInfo, which
    /// later screens read. The gamepad code below relies on the order of AddControl calls, so the
    /// Back and Play buttons must stay the last two controls, with Play last.
    /// </summary>
    public class SinglePuzzle : PuzzleScreen
    {
// fields
        private ListBox continentsListBox;  // lista continentes
        private ListBox nationsListBox;  // lista paises
        private ListBox puzzlesListBox;  // lista con los puzzles de los paizes 
        private ComboBox timeDifficultyComboBox;
        private ComboBox puzzleSizeComboBox;

        private Button playPuzzleButton;

        // entrada por gamepad
        private float timePressingGamePadButtonLeftOrRight =  0.0f;
        private float timePressingGamePadButtonUpOrDown =  0.0f;

        /// <summary>
        /// Shared with the rest of the program and never copied here, so every handler below
        /// changes the caller's instance directly.
        /// </summary>
        PuzzleGameSetupInfo puzzleSetupInfo = null;

//properties
        public PuzzleGameSetupInfo PuzzleSetupInfo
        {
            get { return puzzleSetupInfo; }
            set { puzzleSetupInfo = value; }
        }
//constructores
        public SinglePuzzle(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
                            InputManager inputManager, Rectangle rect, PuzzleGameSetupInfo puzzleSetupInfo)
        : base(content, graphics, spriteBatch, inputManager, rect, "Single Puzzle Selection")
        {
            // This must be set before the combo boxes are built, because they read TimeDifficulty
            // and PuzzleSize from it for their first selection.
            this.puzzleSetupInfo = puzzleSetupInfo;

            // titulo
            Label tituloLabel = new Label(this, "Common/Title_Small", new Vector2 (0.5f, 0.06f), GUILocation.Center); 
            this.AddControl(tituloLabel);

            // labels
            Label continentsListBoxLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/SelectContinentLabel",
                new Vector2(0.15f,0.12f)); 
            this.AddControl(continentsListBoxLabel);

            // Lista de continentes
            continentsListBox = new ListBox(this, new Vector2(0.15f,0.18f), 300, 4, "Fonts/ToonFont18");
            continentsListBox.ItemColor = Color.Black;
            continentsListBox.SelectedItemColor = Color.DarkRed;

            // Items hold display names that are later turned back into a Continent by
            // GetContinentByName, so the text must stay exactly as returned.
            List<string> continentList = NationContinent.GetContinentNames();
            foreach(string continent in continentList) continentsListBox.Items.Add(continent);

            this.AddControl(continentsListBox);
            // registrar evento
            continentsListBox.ListElementSelectedEvent += new OnButtonPressed(OnContinentSelected);

            {
                // labels
                Label nationsListBoxLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/SelectNationLabel",
                    new Vector2(0.55f,0.12f)); 
                this.AddControl(nationsListBoxLabel);
                // lista paises
                nationsListBox = new ListBox(this, new Vector2(0.55f,0.18f), 300, 4, "Fonts/ToonFont18");
                nationsListBox.ItemColor = Color.Black;
                nationsListBox.SelectedItemColor = Color.DarkRed;

                this.AddControl(nationsListBox);
                // registrar evento
                nationsListBox.ListElementSelectedEvent += new OnButtonPressed(OnNationSelected);
                
                {
                    // PUZZLES
                    // labels
                    Label puzzlesListBoxLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/SelectPuzzleLabel_",
                        new Vector2(0.15f,0.40f)); 
                    this.AddControl(puzzlesListBoxLabel);
                    // lista
                    puzzlesListBox = new ListBox(this, new Vector2(0.15f,0.46f), 500, 4, "Fonts/ToonFont18");
                    puzzlesListBox.ItemColor = Color.Black;
                    puzzlesListBox.SelectedItemColor = Color.DarkRed;

                    this.AddControl(puzzlesListBox);
                    // registrar evento
                    puzzlesListBox.ListElementSelectedEvent += new OnButtonPressed(OnPuzzleSelected);

                    // COMBOBOX Time difficulty
                    Label timeDifficultyComboBoxLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/TimeDifficultyLabel",
                        new Vector2(0.15f,0.675f)); 
                    this.AddControl(timeDifficultyComboBoxLabel);

                    // Only Spanish gets its own strings and images; every other language falls
                    // back to English.
                    Boolean isSpanish = (LanguageHelper.Language == Language.Spanish);

                    {
                        // llenamos el combobox
                        List<string> timeDifficultyComboBoxNames = new List<string>();
                        string veryEasyText = ((isSpanish)? "Muy Facil" : "Very Easy");
                        string easyText = ((isSpanish)? "Facil" : "Easy");
                        string normalText = ((isSpanish)? "Normal" : "Normal");
                        string hardText = ((isSpanish)? "Dificil" : "Hard");
                        string veryHardText = ((isSpanish)? "Muy Dificil" : "Very Hard");
                        timeDifficultyComboBoxNames.Add(veryEasyText);
                        timeDifficultyComboBoxNames.Add(easyText);
                        timeDifficultyComboBoxNames.Add(normalText);
                        timeDifficultyComboBoxNames.Add(hardText);
                        timeDifficultyComboBoxNames.Add(veryHardText);

                        timeDifficultyComboBox = new ComboBox(this, new Vector2(0.45f, 0.68f), "Fonts/ToonFont24",
                            "Buttons/BackComboBox", Color.DarkRed, timeDifficultyComboBoxNames);
                        this.AddControl(timeDifficultyComboBox);
                        // fijamos la opción seleccionada inicialmente
                        timeDifficultyComboBox.SelectedIndex = (int)puzzleSetupInfo.TimeDifficulty;
                        // registramos el evento de accion en el combo box
                        timeDifficultyComboBox.SelectedElementChangedEvent += new OnSelectedElemChange(this.OnChangeSelectedTimeDifficulty);
                    }

                    // COMBOBOX puzzle size
                    Label puzzleSizeComboBoxLabel = new Label(this, "Labels/" + LanguageHelper.LanguageName + "/PuzzleSizeLabel",
                        new Vector2(0.15f,0.775f)); 
                    this.AddControl(puzzleSizeComboBoxLabel);

                    {
                        // llenamos el combobox
                        List<string> puzzleSizeComboBoxNames = new List<string>();
                        string hugePiecesText = ((isSpanish)? "Piezas Enormes" : "Huge Pieces");
                        string bigPiecesText = ((isSpanish)? "Piezas Grandes" : "Big Pieces");
                        string normalPiecesText = ((isSpanish)? "Piezas Normales" : "Normal Pieces");
                        string smallPiecesText = ((isSpanish)? "Piezas Pequenas" : "Small Pieces");
                        string tinyPiecesText = ((isSpanish)? "Piezas Minusculas" : "Tiny Pieces");
                        puzzleSizeComboBoxNames.Add(hugePiecesText);
                        puzzleSizeComboBoxNames.Add(bigPiecesText);
                        puzzleSizeComboBoxNames.Add(normalPiecesText);
                        puzzleSizeComboBoxNames.Add(smallPiecesText);
                        puzzleSizeComboBoxNames.Add(tinyPiecesText);

                        puzzleSizeComboBox = new ComboBox(this, new Vector2(0.45f, 0.78f), "Fonts/ToonFont24",
                            "Buttons/BackComboBox", Color.DarkRed, puzzleSizeComboBoxNames);
                        this.AddControl(puzzleSizeComboBox);
                        // fijamos la opción seleccionada inicialmente
                        puzzleSizeComboBox.SelectedIndex = (int)puzzleSetupInfo.PuzzleSize;
                        // registramos el evento de accion en el combo box
                        puzzleSizeComboBox.SelectedElementChangedEvent += new OnSelectedElemChange(this.OnChangeSelectedPuzzleSize);
                    }

                    {
                        // BOTON BACK
                        string[] backBotonImageNames = new string[3]{((!isSpanish)? "Buttons/en/Back_Normal" : "Buttons/es/Back_Normal"), 
                                                                ((!isSpanish)? "Buttons/en/Back_Focused" : "Buttons/es/Back_Focused"), 
                                                                ((!isSpanish)? "Buttons/en/Back_Pressed" : "Buttons/es/Back_Pressed")};
                        Button backButton = new Button(this, backBotonImageNames, new Vector2(0.15f, 0.875f));
                        // Added before the Play button on purpose: the gamepad code treats
                        // Controls.Count - 2 as Back and Controls.Count - 1 as Play.
                        this.AddControl(backButton);
                        // handler del evento OnPressed del boton
                        backButton.ButtonPressedEvent += new OnButtonPressed(OnBackButton);
                    }

                    {
                        // BOTON Play Puzzle
                        string[] playPuzzleButtonImageNames = new string[3]{((!isSpanish)? "Buttons/en/Play_Normal" : "Buttons/es/Play_Normal"), 
                                                                ((!isSpanish)? "Buttons/en/Play_Focused" : "Buttons/es/Play_Focused"), 
                                                                ((!isSpanish)? "Buttons/en/Play_Pressed" : "Buttons/es/Play_Pressed")};

                        playPuzzleButton = new Button(this, playPuzzleButtonImageNames, new Vector2(0.7f, 0.875f));
                        // This must remain the last control added; any control added after it
                        // breaks the button handling in OnGamePadUpdateEvent.
                        this.AddControl(playPuzzleButton);
                        // handler del evento OnPressed del boton
                        playPuzzleButton.ButtonPressedEvent += new OnButtonPressed(OnPlayPuzzleButton);

                        // deshabilitamos las listas de paises y puzzles, solo habilitamos la de continentes
                        nationsListBox.Enabled = false;
                        puzzlesListBox.Enabled = false;
                        playPuzzleButton.Enabled = false;
                    }
                }
            }

            
        }

// metodos

// propios

        public override void LoadResources()
        {
            this.BackgroundImage = this.ContentManager.Load<Texture2D>("Backgrounds/MenusBackground1280"); // Menus/Backgrounds
            // invocamos a la funcion del padre, que cargará los recursos del background y de los controles
            base.LoadResources();
        }

        /// <summary>
        /// Runs each time the screen is shown again. Earlier picks are cleared so the lists cannot
        /// show a country or puzzle that no longer matches the continent selection. The enabled
        /// flags are not reset here; the next continent selection sets them again.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            // reiniciamos el contenido de los listBox
            continentsListBox.SelectedItemIndex = -1; // deseleccionamos elemento seleccionado
            // Only the items are cleared here; the nation and puzzle selection indexes are reset
            // later by OnContinentSelected.
            nationsListBox.Items.Clear();
            puzzlesListBox.Items.Clear();
            // The tutorial and story mode write their own time and size into the shared setup
            // info, so the combos' picks are put back into it.
            puzzleSetupInfo.TimeDifficulty = (PuzzleTimeDifficulty)timeDifficultyComboBox.SelectedIndex;
            puzzleSetupInfo.PuzzleSize = (PuzzlePiecesSize)puzzleSizeComboBox.SelectedIndex;
        }

        // manejador eventos de los botones
        public void OnPlayPuzzleButton(object sender, EventArgs args)
        {
            // le damos el valor que debe tomar la lista del venuManager
            this.ExitValue = (int)PuzzleMenuScreenType.PlaySinglePuzzleGame;
        }

        /// <summary>
        /// Leaves the setup info as it is, so picks made so far are kept for the next visit.
        /// </summary>
        public void OnBackButton(object sender, EventArgs args)
        {
            this.ExitValue = (int)PuzzleMenuScreenType.MainMenu;
        }

        ////// input

        public override void OnGamePadUpdateEvent(object sender, GamePadEventArgs args)
        {
            // solo procesamos la entrada por gamepad si es esta pantalla la que esta activa
            if (!Active) return;

            // comprobamos si algun control se come la entrada del gamepad
            Boolean controlAbsorbsInputs = false;
            for (int index = 0; index < Controls.Count && !controlAbsorbsInputs; index++)
            {
                // The loop stops at the first control reporting true. An open combo box or list
                // consumes up and down, and navigation must not move focus while it does.
                controlAbsorbsInputs = Controls[index].IsAbsorbingGamePadInputs;
            }
            // si es asi salimos directamente
            if (controlAbsorbsInputs)
            {
                // The hold timers are reset so that a direction held while a control absorbed
                // input does not fire an automatic repeat as soon as that control lets go.
                timePressingGamePadButton = 0.0f;
                timePressingGamePadButtonLeftOrRight = 0.0f;
                timePressingGamePadButtonUpOrDown = 0.0f;
                return;
            }

            // about time elapsed when automatically pressing a gamepad key
            int gamePadAutomaticButtonPressedValue = 0;
            // The helper sets the value to -1, 0 or +1 when the stick or pad fires, repeating
            // while held after the 0.5 second threshold. The timer is kept as a field so repeats
            // work across frames.
            XboxControllerHelper.CheckGamePadUpAndDown(args, timePressingGamePadButtonToRepeat, out gamePadAutomaticButtonPressedValue, ref timePressingGamePadButtonUpOrDown);
            
            // about time elapsed when automatically pressing a gamepad key
            int gamePadAutomaticButtonPressedValueLeftAndRight = 0;
            XboxControllerHelper.CheckGamePadLeftAndRight(args, timePressingGamePadButtonToRepeat, out gamePadAutomaticButtonPressedValueLeftAndRight, ref timePressingGamePadButtonLeftOrRight);

            // comprobar si ha cambiado el control seleccionado
            if (gamePadAutomaticButtonPressedValue != 0 || gamePadAutomaticButtonPressedValueLeftAndRight != 0)
            {
                if (Controls.Count > 0)
                {
                    // If no control has focus this stays -1, and the search below then starts from
                    // index -1 + factor.
                    int selectedControlIndex = -1;
                    // buscamos índice del control seleccionado
                    for(int index = 0; index < Controls.Count && selectedControlIndex == -1; index++)
                    {
                        if (Controls[index].Focus) selectedControlIndex = index;
                    }

                    // Up and down step through the controls in order. Left and right are remapped
                    // below so that the three lists and the two buttons behave like a grid.
                    int factor = gamePadAutomaticButtonPressedValue;
                    // Right from the continent list moves one control forward, onto the nation
                    // list label or list. It only does so once a continent has filled the nation
                    // list.
                    if (continentsListBox.Focus && (nationsListBox.Enabled) && gamePadAutomaticButtonPressedValueLeftAndRight > 0)
                    {
                        factor = 1;
                    }
                    // si estamos en la lista de paise y pulsamos izquierda, volvemos a la lista de continentes, derecha va a puzzles
                    else if (nationsListBox.Focus)
                    {
                        // Right into the puzzle list is allowed only once a country has been
                        // picked, which is when that list gets enabled.
                        if (gamePadAutomaticButtonPressedValueLeftAndRight < 0) factor = -1;
                        else if (gamePadAutomaticButtonPressedValueLeftAndRight > 0 && puzzlesListBox.Enabled) factor = 1; // lista de puzzles habilitada
                    }
                    // si estamos en la lista de puzzles y pulsamos izquierda, volvemos a la lista de paises
                    else if (puzzlesListBox.Focus && gamePadAutomaticButtonPressedValueLeftAndRight < 0)
                    {
                        factor = -1;
                    }
                    // botones, cambiamos de uno a otro
                    else if (selectedControlIndex == Controls.Count - 1)
                    {
                        factor = gamePadAutomaticButtonPressedValue;
                        // si pulsamos a izquierda (-1) pasamos directamente al control anterior
                        if (gamePadAutomaticButtonPressedValueLeftAndRight == -1)
                        {
                            // Left from Play moves one step back, onto Back.
                            factor = -1;
                        }
                        else if (gamePadAutomaticButtonPressedValue == -1)
                        {
                            // Up from Play first moves the start point onto Back, so that the -1
                            // step then skips past Back to the control above both buttons.
                            selectedControlIndex--;
                        }
                    }
                    else if (selectedControlIndex == Controls.Count - 2)
                    {
                        factor = gamePadAutomaticButtonPressedValue;
                        // Right from Back reaches Play only when Play is enabled.
                        if (gamePadAutomaticButtonPressedValueLeftAndRight == 1 && playPuzzleButton.Enabled)
                        {
                            factor = 1;
                        }
                        else if (gamePadAutomaticButtonPressedValue == 1)
                        {
                            // Down from Back steps over Play. This is the mirror of the up case
                            // above.
                            selectedControlIndex++;
                        }
                    }
                    // seguimos comprobando, cambiamos el foco según la pulsacion
                    if (factor != 0)
                    {
                        // buscar siguiente control que permite iterar por el
                        int indexControlFocus = -1;
                        // comenzamos a buscar a partir del control siguiente al actualmente seleccionado
                        int index = selectedControlIndex + factor;
                        // The loop visits at most Controls.Count slots, wrapping at both ends.
                        // Controls that refuse gamepad iteration, such as labels, are skipped in
                        // the direction of travel. If none accept, indexControlFocus stays -1.
                        for (int index2 = 0; indexControlFocus == -1 && index2 < Controls.Count; index2++)
                        {
                            // nos aseguramos de que el índice está en los límites del vector
                            if (index < 0) index = Controls.Count - 1;
                            else if (index >= Controls.Count) index = 0;
                            // comprobamos si el control nos permite iterar en él con el gamepad
                            if (Controls[index].IterateOverItWithTheGamePad)
                                indexControlFocus = index;
                            else index += factor;
                        }
                        
                        // si el boton de jugar esta habilitado, al llegar a los botones desde los controles superiores
                        // pasamos directamente a el
                        if (indexControlFocus >= Controls.Count - 2 && selectedControlIndex < Controls.Count - 2 && playPuzzleButton.Enabled)
                        {
                            indexControlFocus = Controls.Count - 1;
                        }

                        // si hay control para seleccionar y es distinto del actual
                        if (indexControlFocus != -1 && indexControlFocus != selectedControlIndex)
                        {
                            // quitamos el foco al control actual
                            for (int i = 0; i < Controls.Count; i++)
                            {
                                if (Controls[i].Focus) Controls[i].LoseFocus();
                            }
                        }
                        // damos el foco al control siguiente
                        Controls[indexControlFocus].GainFocus();
                    }
                }
            }
        }

        /// <summary>
        /// B always leaves for the main menu, whatever control has focus. This matches the Back
        /// button.
        /// </summary>
        public override void OnGamePadBButtonReleasedEvent(object sender, GamePadEventArgs args)
        {
            this.ExitValue = (int)PuzzleMenuScreenType.MainMenu;
        }

        // manejadores de eventos

        public void OnContinentSelected(object sender, EventArgs args)
        {
            puzzlesListBox.Items.Clear(); // limpiamos la lista de puzzles
            puzzlesListBox.SelectedItemIndex = -1;
            nationsListBox.Items.Clear(); // limpiamos la lista de paises
            nationsListBox.SelectedItemIndex = -1;
            // si la opcion esta deseleccionada
            if (continentsListBox.SelectedItemIndex < 0)
            {
                puzzlesListBox.Enabled = false; // deshabilitamos
                nationsListBox.Enabled = false; // deshabilitamos
            }
            // si la opción está seleccionada recogemos los paises del continente (si hay alguno) y los metemos en la lista de paises
            else
            {
                // In the trial version only Africa fills the nation list. Any other continent
                // leaves the nation list empty and disabled, so no puzzle can be reached.
                Boolean isTrial = puzzleSetupInfo.ProfileManager.IsTrialVersion;
                Continent continente = NationContinent.GetContinentByName(continentsListBox.SelectedItem);
                // cuando estemos en la version trial solo habilitamos la opcion Africa, no el resto
                if (!isTrial || continente == Continent.Africa)
                {
                    // recogemos un vector con los paises de este continente y metemos todos los paises en la lista nationListBox
                    List<string> listPaises = NationContinent.GetNationNames(continente);
                    // Countries without any puzzle are left out, so every country the player can
                    // pick yields a non-empty puzzle list.
                    foreach(string nation in listPaises)
                    {
                        // solo añadimos los paises que contengan algun puzzle
                        Nation nationNumber = NationContinent.GetNationByName(nation);
                        
                        if (NationContinent.GetPuzzleNamesInNation(nationNumber).Count > 0)
                            nationsListBox.Items.Add(nation);
                    }
                    nationsListBox.Enabled = true; // habilitamos
                    // The puzzle list stays locked until a country is chosen, even though it was
                    // just cleared.
                    puzzlesListBox.Enabled = false; // deshabilitamos
                }
                else
                {
                    // si esta en trial solo permitimos seleccionar Africa
                    nationsListBox.Enabled = false; // deshabilitamos
                    puzzlesListBox.Enabled = false; // deshabilitamos
                }
            }
        }

        /// <summary>
        /// Picking a country rebuilds the puzzle list. The names are added in the order
        /// GetPuzzleNamesInNation returns them, and OnPuzzleSelected depends on that order.
        /// </summary>
        public void OnNationSelected(object sender, EventArgs args)
        {
            puzzlesListBox.Items.Clear(); // limpiamos la lista de puzzles
            puzzlesListBox.SelectedItemIndex = -1;
            // si la opcion esta deseleccionada
            if (nationsListBox.SelectedItemIndex < 0)
            {
                puzzlesListBox.Enabled = false; // deshabilitamos
            }
            // si la opción está seleccionada recogemos los puzzles del pais (si hay alguno) y los metemos en la lista de puzzles
            else
            {
                // recogemos los puzzles de este pais y los metemos en la lista PuzzlesListBox
                Nation pais = NationContinent.GetNationByName(nationsListBox.SelectedItem);
                List<string> puzzleNames = NationContinent.GetPuzzleNamesInNation(pais);
                foreach(string name in puzzleNames)
                {
                    puzzlesListBox.Items.Add(name);
                }
                nationsListBox.Enabled = true; // habilitamos
                puzzlesListBox.Enabled = true; // habilitamos
            }
        }

        /// <summary>
        /// Stores the chosen puzzle in the shared setup info and enables Play only when the list
        /// index maps to an image path.
        /// </summary>
        public void OnPuzzleSelected(object sender, EventArgs args)
        {
            // si la opcion esta deseleccionad borramos el nombre de la imagen a utilizar
            if (puzzlesListBox.SelectedItemIndex < 0)
            {
                puzzleSetupInfo.ImagePath = null;
                playPuzzleButton.Enabled = false;
            }
            else // sino guardamos el nombre de la imagen del puzzle seleccionado
            {
                // The country is looked up again from the nation list's current text rather than
                // cached, so it always matches the list the puzzle came from.
                Nation pais = NationContinent.GetNationByName(nationsListBox.SelectedItem);
                List<string> puzzlePaths = NationContinent.GetPuzzlePathsInNation(pais);
                List<string> puzzleNames = NationContinent.GetPuzzleNamesInNation(pais);
                // comprobamos que podemos acceder a la opción seleccionada de la lista de puzzles
                if (puzzlePaths == null || puzzlePaths.Count <= puzzlesListBox.SelectedItemIndex)
                {
                    puzzleSetupInfo.ImagePath = null;
                    playPuzzleButton.Enabled = false;
                }
                else
                {
                    // Marks this as a local single puzzle, so flags left from an online game or
                    // story mode run do not carry over.
                    puzzleSetupInfo.IsOnlineGame = false;
                    puzzleSetupInfo.IsWorldTourPuzzle = false;
                    puzzleSetupInfo.Nation = pais;
                    puzzleSetupInfo.PuzzleName = puzzleNames[puzzlesListBox.SelectedItemIndex];
                    puzzleSetupInfo.ImagePath = puzzlePaths[puzzlesListBox.SelectedItemIndex];
                    playPuzzleButton.Enabled = true;
                }
            }
        }

        public void OnChangeSelectedTimeDifficulty(object sender, EventArgs args)
        {
            // The combo position maps directly to the enum value, so this relies on the list order
            // built in the constructor.
            puzzleSetupInfo.TimeDifficulty = (PuzzleTimeDifficulty)timeDifficultyComboBox.SelectedIndex;
        }

        public void OnChangeSelectedPuzzleSize(object sender, EventArgs args)
        {
            puzzleSetupInfo.PuzzleSize = (PuzzlePiecesSize)puzzleSizeComboBox.SelectedIndex;
        }
    }
}
