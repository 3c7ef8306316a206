/*
 * Drives the tutorial over a PuzzleTutorial as a fixed sequence of TutorialState steps, each shown
 * as a text panel that may carry controller-button images. Two handlers move the sequence on.
 * Dismissing the tutorial screen runs the setup for the step being left and advances currentState
 * by one. A correctly placed piece either reveals the screen for the step currentState already
 * holds or sends the player back to repeat the step. SetUpTutorialScreen copies the text and
 * images for currentState into the screen. The constructor loads the text and image tables once,
 * and Reset rebinds to a puzzle and screen and restarts at Introduction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
	public class TutorialStateManager
	{
		/// <summary>
		/// Raised when FinalScreen is dismissed. The sender is the manager and the arguments are
		/// null, so handlers must not read the arguments.
		/// </summary>
		public event OnPuzzleEvent FinishedTutorial;

		/// <summary>
		/// Indicates whether showing the tutorial screen or playing the puzzle
		/// </summary>
		public bool ShowingTutorialScreen
		{
			// False while the player is playing a step that waits for a piece to be placed; each
			// handler below sets it for the step it moves to.
			get { return showingTutorialScreen;}
		}

		/// <summary>
		/// When this value is true the tutorial screen is shown on top of the puzzle game
		/// </summary>
		private bool showingTutorialScreen = true;

		/// <summary>
		/// Puzzle object we're attaching the TutorialScreenManager to
		/// </summary>
		private PuzzleTutorial puzzle;

		/// <summary>
		/// Tutorial screen to render advices to the player
		/// </summary>
		private TutorialScreen tutorialScreen;

		/// <summary>
		/// Current state showing
		/// </summary>
		private TutorialState currentState;

		/// <summary>
		/// Button images for each text entry, indexed exactly like tutorialTexts. A null entry
		/// marks a text shown without images. Each pair holds a texture and a Vector2 position that
		/// are handed to the screen.
		/// </summary>
		private List<TutorialImagePosPair>[] tutorialImages;

		/// <summary>
		/// Thirty entries: fifteen English texts in TutorialState order, then the same fifteen in
		/// Spanish, so entry n + 15 is the Spanish version of entry n.
		/// </summary>
		private string[] tutorialTexts;

		/// <summary>
		/// The tables are built once per manager from the game's content manager. Reset only
		/// rebinds and restarts, so calling it again does not reload them.
		/// </summary>
		public TutorialStateManager( Puzzle puzzle, TutorialScreen tutorialScreen )
		{
			InitTutorialTexts( puzzle.SetupInfo.Game.Content );
			Reset( puzzle, tutorialScreen );
		}

		/// <summary>
		/// Unsubscribes while puzzle and tutorialScreen are still set, since RegisterCallbacks
		/// dereferences both. Afterwards the manager holds no puzzle, screen or image table.
		/// Because puzzle is then null, a later Reset skips its own unsubscribe step.
		/// </summary>
		public void UnloadResources()
		{
			RegisterCallbacks( false );

			puzzle = null;
			tutorialScreen = null;
			tutorialImages = null;
		}

		/// <summary>
		/// Rebinds to a puzzle and screen and restarts the sequence at Introduction with the screen
		/// shown.
		/// </summary>
		public void Reset( Puzzle puzzle, TutorialScreen tutorialScreen )
		{
			// A manager already bound lets go of its puzzle and screen first, so a restart
			// subscribes each handler once.
			if ( this.puzzle != null ) RegisterCallbacks( false );
			// Held as PuzzleTutorial because the handlers call tutorial-only members such as
			// ResetPieces, SetAllPiecesToRotation and the helper ready and used setters. The
			// as-cast gives null for any other Puzzle type.
			this.puzzle = puzzle as PuzzleTutorial;
			this.tutorialScreen = tutorialScreen;
			currentState = TutorialState.Introduction;
			showingTutorialScreen = true;

			// Subscribing after the fields are assigned attaches the handlers to the new puzzle
			// and screen rather than to the previous ones.
			RegisterCallbacks( true );
		}

		/// <summary>
		/// The English array is copied into a list and the Spanish block is appended to it, so the
		/// language offset used in SetUpTutorialScreen equals the English count, 15.
		/// </summary>
		private void InitTutorialTexts( ContentManager contentManager )
		{
			// English Texts ////////////////////////////////////////////////////
			tutorialTexts = new string[]
			{
				"Hello!\nThis tutorial will take you through the basic steps you need to know\nto play Jigsaw World\n\nPress OK to start",

				"While playing you can always show the game menu pressing\nYou can change the row of pieces going up or down with the\nleft stick\nWhen you start playing you will see that you have a lower bar\nwith pieces still to place in the puzzle. To select the one that\nis highlighted press\nOnce you have it selected you can move it freely with the\nleft stick",
				"When you have a piece grabbed you can try to place it in the puzzle\nusing    or you can return it to the lower bar pressing\nThe purpose of the game is to place all the pieces in the lower bar\nin their correct places in the jigsaw puzzle.\n\nTry placing any of the pieces in its correct position.",
				"Congratulations! You have placed your first jigsaw piece!\n\nNext thing we are going to focus your attention to the clock.\nThe digital clock has the time you have left to finish the puzzle.\nIf it gets to 0 before you place all the pieces you lose.\n",
				"On the other hand, everytime you place a piece correctly some time\nwill be added to the clock.\n\nActually the time added depends on how many pieces you have\nplaced recently, that is, your combo.\n",
				"Combo\n\nWhen you place a piece correctly you start a combo. The seconds hand\nof the clock will move to count down the time you have left. If\nyou place another jigsaw piece correctly before that new timer\nexpires you will increment the combo. The bigger the combo the more\ntime you will be rewarded for placing pieces correctly",
				"Try placing another piece before the combo time countdown expires!",
				"Now not all the pieces are going to be that easy to place.\nSometimes you will need to rotate the piece so that it fits\nin its place. To rotate a piece you have already grabbed you\nhave to press the        button or the        button.\nThe first one will rotate to the left and the second to the right\n\nTry to place one of the pieces in the puzzle, they all need to be rotated!",
				"Sometimes things can get a bit difficult. For those cases you have\nthe helpers. You will find 3 pieces of paper initially blank.\nAs you go placing jigsaw pieces correctly a picture will appear\nin each one of the pieces. Once a paper has the picture completed\nand in colour you are able to use that helper.\nYou can only use helpers once. When you finish using them they will disappear.\nYou can highlight the helpers to tell you what button you need to press\nto use them using the        button when a piece is not grabbed.\nWe will see now what each helper is for.",
				"Rotation helper\n\nThe first helper (the lower one) is the rotation helper. Every piece\nyou grab while the helper is active will flash in red if it doesn't have\nthe right orientation. You need to press        +    to use it.\n\nWhy don't you give it a go?\nTry using the helper and then placing one piece correctly.",
				"Color helper\n\nThe second helper is the color helper. It will light up the\nblack and white image over which you are doing the puzzle.\nThis should make it easier to spot the position of a piece. You\nneed to press        +    to use it.\n\nTry using it to place a piece in the jigsaw.",
				"Position helper\n\nThe third and final helper is the position helper. This helper will\ndarken the piece's image more the further away from\nits position in the puzzle. You need to press        +   \nto use it.\n\nTry placing a piece using this helper.",
				"Game Modes:\n\n- Single Puzzle: This game mode allows you to play any of the\npuzzles in the game while selecting the diffuclty settings.\n- Story Mode: This mode will allow you to select between the\nunlocked countries to play a puzzle there. Every country has\n5 puzzles. Once you finish 2 of them the next country will appear\nas available",
				"Well this tutorial finishes here. You know now all the secrets\nyou need to successfully tackle the Story Mode.\n\nEnjoy your puzzling!",
				"Invalid state.\nTHIS SHOULD NEVER APPEAR ON SCREEN",
			};

			// Spanish Texts ////////////////////////////////////////////////////
			List<string> tmpTutorialTexts = new List<string>( tutorialTexts );
			// This block must keep the same count and order as the English one; an extra or
			// missing entry would shift every later Spanish index onto the wrong step.
			tmpTutorialTexts.AddRange( new string[]{
				"Hola!\nEste tutorial te guiará por los pasos básicos que necesitas conocer\npara jugar a Jigsaw World\n\nPulsa OK para empezar",

				"Mientras juegas puedes acceder al menú en cualquier momento\npulsando    . Puedes cambiar la fila de piezas sueltas pulsando arriba o\nabajo con el stick izquierdo\nCuando empiezas a jugar verás que tienes las piezas sueltas\nen la barra inferior. Para seleccionar la pieza que está remarcada\n(agrandada) pulsa\nUna vez seleccionada la puedes mover libremente usando el\nstick izquierdo",
				"Cuando tienes una pieza cogida puedes intentar colocarla en el puzle\npulsando    o puedes devolverla a la barra inferior pulsando\nEl fin del juego es colocar todas las piezas sueltas correctamente\nen su sitio del puzle.\n\nPrueba a colocar una de las piezas en su sitio.",
				"¡Enhorabuena! Has colocado tu primera pieza de puzle!\n\nLo siguiente que vamos a hacer es centrar nuestra atención en el reloj.\nEl reloj digital tiene el tiempo que te queda para terminar el puzle.\nSi llega a 0 antes de que coloques todas las piezas pierdes la partida.\n",
				"Por otra parte, cada vez que coloques una pieza correctamente algo\nde tiempo es añadido a la cuenta atrás.\n\nDe hecho, el tiempo que se añade depende de cuantas piezas has\ncolocado recientemnte, es decir, de tu combo.\n",
				"Combo\n\nCuando colocas una pieza correctamente comienzas un combo. El segundero del\nreloj se moverá para mostrar el tiempo que te queda del combo. Si\ncolocas otra pieza correctamente antes de que la cuenta atrás\nexpire incrementarás el combo. Cuanto mayor sea el combo más\ntiempo obtendrás como recompensa por colocar piezas correctamente.",
				"¡Intenta colocar otra pieza antes de que el combo expire!",
				"Bueno, no todas las piezas van a ser tan fáciles de colocar.\nA veces necesitarás girar la pieza para que encaje en su\nsitio. Para girar una pieza que tienes cogida tienes que pulsar\n       o         para girar a izquierda o derecha\nrespectivamente.\n\nIntenta colocar una de las piezas en el puzle, todas necesitan ser giradas!",
				"A veces las cosas pueden complicarse un poco más. Para esos casos están\nlas ayudas. Encontrarás 3 trozos de papel inicialmente en blanco.\nConforme vayas colocando piezas correctamente una imagen irá apareciendo\nen cada uno de los papeles. Una vez que la image está completa\ny a todo color esa ayuda puede ser usada.\nSólo se puede usar cada ayuda una vez. Cuando acaben las ayudas\ndesaparecerán. Puedes resaltar las ayudas usando         cuando no\ntienes una pieza cogida para que muestren qué botón necesitas pulsar para\nusarlas. Vamos a ver ahora para qué sirve cada ayuda.",
				"Ayuda de orientación\n\nLa primera ayuda (la inferior) is la ayuda de orientación. Cada pieza\nque cojas mientras la ayuda está activa estará intermitente en rojo si\nno tiene la orientación correcta. Pulsa        +    para usarla.\n\n¿Por qué no la pruebas?\nPrueba a usar la ayuda y después colocar una pieza correctamente.",
				"Ayuda de color\n\nLa segunda ayuda es la ayuda de color. Iluminará la\nimagen en blanco y negro sobre la que estás haciendo el puzle.\nEsto debería ayudarte a encontrar la posición de las piezas. Tienes\nque pulsar        +    para usarla.\n\nPrueba a colocar una pieza utilizando la ayuda.",
				"Ayuda de posición\n\nLa tercera y última ayuda es la ayuda de posición. Esta ayuda\noscurecerá la imagen de la pieza seleccionada en función de lo\nlejos que esté de su posición en el puzle.\nTienes que pulsar        +    para usarla.\n\nPrueba a colocar una pieza utilizando la ayuda.",
				"Modos de Juego:\n\n- Puzle Unico: Este modo de juego te permite jugar cualquiera de los\npuzles del juego configurando los parámetros de dificultad.\n- Modo Historia: Este modo te permite seleccionar entre todos\nlos paises desbloqueados para jugar un puzle ahí. Cada país tiene\n5 puzles. Cuando terminas 2 de ellos el siguiente país aparecerá\ncomo disponible",
				"Bueno, este tutorial termina aquí. Ya conoces todos los secretos que\nnecesitas para abordar con éxito el modo historia.\n\nDisfruta del juego!",
				"Invalid state.\nTHIS SHOULD NEVER APPEAR ON SCREEN",
			});
			tutorialTexts = tmpTutorialTexts.ToArray();
			///////////////////////////////////////////////////////////////////

			// Set up tutorial images textures to be loaded with the tutorial
			Texture2D textureA = contentManager.Load<Texture2D>( @"XboxButtons/xboxControllerButtonA" );
			// Each button texture is loaded once, and the same instance is shared by every list
			// entry that shows that button.
			Texture2D textureB = contentManager.Load<Texture2D>( @"XboxButtons/xboxControllerButtonB" );
			Texture2D textureX = contentManager.Load<Texture2D>( @"XboxButtons/xboxControllerButtonX" );
			Texture2D textureY = contentManager.Load<Texture2D>( @"XboxButtons/xboxControllerButtonY" );
			Texture2D textureStart = contentManager.Load<Texture2D>( @"XboxButtons/xboxControllerStart" );
			Texture2D textureLeftThumbstick = contentManager.Load<Texture2D>( @"XboxButtons/xboxControllerLeftThumbstick" );
			Texture2D textureLeftShoulder = contentManager.Load<Texture2D>( @"XboxButtons/xboxControllerLeftShoulder" );
			Texture2D textureRightShoulder = contentManager.Load<Texture2D>( @"XboxButtons/xboxControllerRightShoulder" );

			// Index i belongs to the same step and language as tutorialTexts[i], and the inline
			// labels name the step for each index. Icon positions are set separately for each
			// language, so editing one half does not move the other.
			tutorialImages = new List<TutorialImagePosPair>[]
			{
				/* 0 Introduction */ null,
				/* 1 GrabAPiece   */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureStart,			new Vector2(0.725f, 0.100f) ),
					new TutorialImagePosPair( textureLeftThumbstick,new Vector2(0.290f, 0.23f) ),
					new TutorialImagePosPair( textureA,				new Vector2(0.360f, 0.417f) ),
					new TutorialImagePosPair( textureLeftThumbstick,new Vector2(0.290f, 0.544f) ),
				},
				/* 2 ReleaseAPiece */ new List<TutorialImagePosPair>
				{ new TutorialImagePosPair( textureA,			new Vector2(0.243f, 0.166f) ),
				  new TutorialImagePosPair( textureB,			new Vector2(0.716f, 0.166f) ),
				},
				/* 3 PresentClock */ null,
				/* 4 IncrementTimeLeft */ null,
				/* 5 ExplainCombo */ null,
				/* 6 TryCombo */ null,
				/* 7 RotatingPieces */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.366f, 0.290f) ),
					new TutorialImagePosPair( textureRightShoulder,	new Vector2(0.583f, 0.290f) )
				},
				/* 8 ExplainHelpers */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.400f, 0.544f) )
				},
				/* 9 RotationHelper */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.560f, 0.354f) ),
					new TutorialImagePosPair( textureX,				new Vector2(0.660f, 0.354f) )
				},
				/* 10 ColourHelper */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.332f, 0.417f) ),
					new TutorialImagePosPair( textureB,				new Vector2(0.432f, 0.417f) )
				},
				/* 11 PositionHelper */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.600f, 0.354f) ),
					new TutorialImagePosPair( textureY,				new Vector2(0.700f, 0.354f) )
				},
				/* 12 ExplainGameModes */ null,
				/* 13 FinalScreen */ null,
				/* 14 TutorialCompleted */ null,
				/* Spanish Texts ----------------------------------------------------------*/
				/* 15 Introduction */ null,
				/* 16 GrabAPiece   */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureStart,			new Vector2(0.281f, 0.166f) ),
					new TutorialImagePosPair( textureLeftThumbstick,new Vector2(0.442f, 0.23f) ),
					new TutorialImagePosPair( textureA,				new Vector2(0.35f, 0.417f) ),
					new TutorialImagePosPair( textureLeftThumbstick,new Vector2(0.325f, 0.544f) ),
				},
				/* 17 ReleaseAPiece */ new List<TutorialImagePosPair>
				{ new TutorialImagePosPair( textureA, new Vector2(0.277f, 0.166f) ),
				  new TutorialImagePosPair( textureB, new Vector2(0.737f, 0.166f) ),
				},
				/* 18 PresentClock */ null,
				/* 19 IncrementTimeLeft */ null,
				/* 20 ExplainCombo */ null,
				/* 21 TryCombo */ null,
				/* 22 RotatingPieces */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.195f, 0.290f) ),
					new TutorialImagePosPair( textureRightShoulder,	new Vector2(0.305f, 0.290f) )
				},
				/* 23 ExplainHelpers */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.632f, 0.484f) )
				},
				/* 24 RotationHelper */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.537f, 0.354f) ),
					new TutorialImagePosPair( textureX,				new Vector2(0.637f, 0.354f) )
				},
				/* 25 ColourHelper */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.3f, 0.417f) ),
					new TutorialImagePosPair( textureB,				new Vector2(0.398f, 0.417f) )
				},
				/* 26 PositionHelper */ new List<TutorialImagePosPair>
				{
					new TutorialImagePosPair( textureLeftShoulder,	new Vector2(0.352f, 0.417f) ),
					new TutorialImagePosPair( textureY,				new Vector2(0.45f, 0.417f) )
				},
				/* 27 ExplainGameModes */ null,
				/* 28 FinalScreen */ null,
				/* 29 TutorialCompleted */ null
			};
		}

		/// <summary>
		/// Attaches or detaches both handlers: piece placement on the puzzle and dismissal on the
		/// tutorial screen. Both fields must be non-null. Each true call adds another subscription,
		/// so calls must alternate between true and false or a handler runs more than once per
		/// event.
		/// </summary>
		public void RegisterCallbacks( bool register )
		{
			if ( register )puzzle.PieceCorrectlyPlaced += OnPieceCorrectlyPlaced;
			else puzzle.PieceCorrectlyPlaced -= OnPieceCorrectlyPlaced;

			if ( register )tutorialScreen.QuitTutorialScreen += OnTutorialScreenFinished;
			else tutorialScreen.QuitTutorialScreen -= OnTutorialScreenFinished;
		}

		/// <summary>
		/// Reads currentState and the language at call time, so a new step appears on the screen
		/// only when this runs after a handler has changed the state.
		/// </summary>
		public void SetUpTutorialScreen( )
		{
			// Spanish selects the second half of both tables. Example: taking RotationHelper as 9,
			// as the image table labels it, the index is 9 in English and 9 + 15 = 24 in Spanish.
			int languageOffset = ( PuzzleSetupInfo.LanguageHelper.Language == PuzzleSetupInfo.Language.Spanish ) ? 15 : 0;
			int currentTutorialIndex = (int)currentState + languageOffset;
			tutorialScreen.Text = tutorialTexts[currentTutorialIndex];
			tutorialScreen.TutorialImages = tutorialImages[currentTutorialIndex];
		}

		/// <summary>
		/// Finish the tutorial state
		/// </summary>
		private void FinishTutorial( )
		{
			// Called only from the FinalScreen case of OnTutorialScreenFinished. It marks the
			// sequence completed, hides the screen and notifies listeners.
			currentState = TutorialState.TutorialCompleted;
			showingTutorialScreen = false;
			if( FinishedTutorial != null ) FinishedTutorial( this, null );
		}

		/// <summary>
		/// Runs for every correctly placed piece. When a step is being played,
		/// OnTutorialScreenFinished has already advanced currentState past the step whose screen
		/// was dismissed, so the step being checked is currentState minus one. Placements in any
		/// step not listed here fall to the default case and change nothing.
		/// </summary>
		public void OnPieceCorrectlyPlaced( object sender, PuzzleEventArgs args )
		{
			// Example: after ReleaseAPiece is dismissed, currentState is PresentClock, so a
			// placement here gives prevState ReleaseAPiece.
			TutorialState prevState = (TutorialState)((int)currentState - 1);
			switch( prevState )
			{
				// Showing the screen reveals the PresentClock text, which currentState already
				// points at; dismissing it then continues the chain.
				case TutorialState.ReleaseAPiece:
					// Move on to the next tutorial state
					showingTutorialScreen = true;
					break;
				case TutorialState.TryCombo:
					// The step passes only when the combo manager reports a count above 1 at this
					// placement.
					if( puzzle.ComboManager.CurrentComboCount > 1 )
					{
						// Combo check succeded. Move forward and show the combo
						// increment advice
						showingTutorialScreen = true;
					}
					else
					{
						// Combo check failed, reset the puzzle so the user may try
						// again
						currentState = TutorialState.ExplainCombo;
						// Going back to ExplainCombo shows that text again. Dismissing it advances
						// to TryCombo, and dismissing TryCombo restores rotation 0 and starts
						// another attempt on the reset pieces.
						puzzle.ResetPieces();
						showingTutorialScreen = true;
					}
					break;
				// Success shows ExplainHelpers, the step currentState already holds.
				case TutorialState.RotatingPieces:
					showingTutorialScreen = true;
					break;
				case TutorialState.RotationHelper:
				{
					showingTutorialScreen = true;
					// The step passes only if the rotation helper was triggered before this
					// placement. On success the ColourHelper text, already in currentState, is
					// shown. On failure currentState is set back so the RotationHelper text is
					// shown again, and dismissing it repeats that step's setup of rotation 90 with
					// the helper made ready.
					if( !puzzle.RotationHelperTriggered )
					{
						// The user needs to correctly place the rotated piece
						currentState = TutorialState.RotationHelper;
						puzzle.ResetPieces();
						puzzle.SetAllPiecesToRotation( 90 );
					}
				}
				break;
				case TutorialState.ColourHelper:
				{
					showingTutorialScreen = true;
					// Same retry pattern for the colour helper: on failure the ColourHelper text
					// is shown again, and dismissing it readies the colour helper once more. This
					// retry turns every piece to 90, while the first ColourHelper dismissal sets
					// no rotation of its own.
					if( !puzzle.ColorHelperTriggered )
					{
						// The user needs to correctly place the rotated piece
						currentState = TutorialState.ColourHelper;
						puzzle.ResetPieces();
						puzzle.SetAllPiecesToRotation( 90 );
					}
				}
				break;
				case TutorialState.PositionHelper:
				{
					showingTutorialScreen = true;
					// Success shows ExplainGameModes; failure repeats the PositionHelper step in
					// the same way as the two helper steps above.
					if( !puzzle.PositionHelperTriggered )
					{
						// The user needs to correctly place the rotated piece
						currentState = TutorialState.PositionHelper;
						puzzle.ResetPieces();
						puzzle.SetAllPiecesToRotation( 90 );
					}
				}
				break;
				default:
					// PieceCorrectlyPlaced event is raised but not used in any other state
					break;
			}
		}

		/// <summary>
		/// Runs when the player dismisses the screen. Each case does the setup for the step being
		/// left and chooses between two outcomes: the next step's text is shown at once (true), or
		/// the player plays until OnPieceCorrectlyPlaced reveals it (false). After the switch,
		/// currentState is incremented in every case, including the default, so the next screen
		/// shows the step that follows the one handled.
		/// </summary>
		public void OnTutorialScreenFinished( object sender, EventArgs args )
		{
			// Cleared first, so any case that does not set it, such as the default, leaves the
			// screen hidden.
			showingTutorialScreen = false;
			switch( currentState )
			{
				case TutorialState.Introduction:
					// Clears the puzzle's colour masks before the first instructions; the
					// GrabAPiece text is shown at once.
					puzzle.ResetPuzzleColorMasks();
					showingTutorialScreen = true;
					break;
				// Only the text changes here: the screen stays up and the ReleaseAPiece text
				// follows.
				case TutorialState.GrabAPiece:
					// Showing tutorial screen until a piece gets picked up. Then will
					// ask the user to place the pieces
					showingTutorialScreen = true;
					break;
				case TutorialState.ReleaseAPiece:
					// Rotation 0 means no piece needs rotating; the player now plays, and the
					// first correct placement reveals PresentClock.
					puzzle.SetAllPiecesToRotation( 0 );
					showingTutorialScreen = false;
					break;
				// PresentClock, IncrementTimeLeft and ExplainCombo are text-only steps that lead
				// straight into the next one.
				case TutorialState.PresentClock:
					// Showing that the clock is the time left
					showingTutorialScreen = true;
					break;
				case TutorialState.IncrementTimeLeft:
					// Showing that release will add time to the clock
					showingTutorialScreen = true;
					break;
				case TutorialState.ExplainCombo:
					showingTutorialScreen = true;
					break;
				case TutorialState.TryCombo:
					// As in ReleaseAPiece, pieces go back to rotation 0, and the next placement is
					// checked for a combo count above 1.
					puzzle.SetAllPiecesToRotation( 0 );
					showingTutorialScreen = false;
					break;
				case TutorialState.RotatingPieces:
					// Every piece is turned to 270, so each placement needs the player to rotate
					// the piece first.
					puzzle.SetAllPiecesToRotation( 270 );
					// Here will be halted until the user realises that he needs to rotate the piece
					showingTutorialScreen = false;
					break;
				case TutorialState.ExplainHelpers:
					showingTutorialScreen = true;
					break;
				case TutorialState.RotationHelper:
					// Pieces are turned to 90 and the rotation helper is made ready through the
					// puzzle; the next placement checks RotationHelperTriggered.
					puzzle.SetAllPiecesToRotation( 90 );
					puzzle.SetRotationHelperReady();
					showingTutorialScreen = false;
					break;
				case TutorialState.ColourHelper:
					// Readies the colour helper and marks the previous step's rotation helper
					// used; the next placement checks ColorHelperTriggered.
					puzzle.SetColorHelperReady();
					puzzle.SetRotationHelperUsed();
					showingTutorialScreen = false;
					break;
				case TutorialState.PositionHelper:
					// Readies the position helper and marks the colour helper used; the next
					// placement checks PositionHelperTriggered.
					puzzle.SetPositionHelperReady();
					puzzle.SetColorHelperUsed();
					showingTutorialScreen = false;
					break;
				case TutorialState.ExplainGameModes:
					showingTutorialScreen = true;
					break;
				// FinishTutorial hides the screen and raises FinishedTutorial before the increment
				// after the switch runs.
				case TutorialState.FinalScreen:
					FinishTutorial( );
					break;
				default:
					// TutorialState.TutorialCompleted:
					break;
			}
			// Move on to the next tutorial state
			currentState++;
		}
	}
}
