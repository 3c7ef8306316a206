using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using PuzzleSetupInfo;

namespace PuzzleWorld
{
    //Dec 01 2009 Puzzle game has a state machine (a primitive one right now)
    public enum EPuzzleGameSubstate
    {
        /// <summary>
        /// InitialSequence is zero, the default value.
        /// </summary>
        InitialSequence = 0,
        Playing,
        DisconnectionNotification,
        LoseSequence,
        WinSequence,
        TutorialScreen
    }

    //Dec 08 2009 The playing state has a delegate, it knows who to call for events that happen
    //Jun 26 2011 This class will update and render a puzzle state and resources of that state
    public interface IPuzzleGameSubstate
    {
        //functions
        event OnPuzzleGameSubstateFinished OnSubstateFinished;

        /// <summary>
        /// Lets the owner tell which substate it holds without type checks.
        /// </summary>
        EPuzzleGameSubstate Substate { get;}
        /// <summary>
        /// After this call the substate holds no puzzle reference and must not be updated or
        /// rendered.
        /// </summary>
        void UnloadResources();

        //Jun 26 2011 update
        void Update(float elapsedInSecs);
        void Render(float elapsedInSecs);

    }


    //Jun 26 2011 events
    public delegate void OnPuzzleGameSubstateFinished(object sender, EventArgs args);
}
