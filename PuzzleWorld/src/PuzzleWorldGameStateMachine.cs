using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Audio;
using GUI2D;
using PuzzleWorldMenu;
using PuzzleGame;


namespace PuzzleWorld
{
    //Dec 06 2009 When a group of states are done with what they are called, the state machine says the output by defining these numbers
    //Basically represent state transition exit numbers
    //Dec 08 2009 Same as previosu note
    public enum EPuzzleGameStateOutput
    {
        /// <summary>
        /// Playing is zero, so a default value means no exit.
        /// </summary>
        Playing = 0,
        QuitThroughMenu,
        LosePuzzle,
        WinPuzzle,
    }
    /// <summary>
    /// Dec-06-2009 All the game states that make up the sequence from the menu to the actual puzzle and then back to the menu are
    /// to inherit from IGameState
    /// </summary>
    public interface IGameState
    {
        //Dec-06-2009 to let machines know splitting states apart is possible
        bool Active { get;}
        //Dec-06-2009 is this state done and the state machine should move on in the list
        bool ShouldChangeState { get;}

        //Dec-06-2009 update and render calls
        void Update(float timeElapsedInSecs);
        void Render(float timeElapsedInSecs);

        //Dec-06-2009 When ever this game state is to be switched in or out of we call these
        void Activate(LoadingProgress loadingProgress);        
        void Deactivate(LoadingProgress loadingProgress);

    }
}
