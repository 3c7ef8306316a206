/*
 * Enum and delegate types: the lose screen's two states and the signatures of the helper, in-game
 * and time-increase events.
 */
using System;

namespace PuzzleGame
{
    public enum LosePuzzleScreenStates
    {
        FadingToImage,
        ShowingDialog
    }

    public delegate void HelperEventDelegate(object sender);

    public delegate void OnInGameEvent(object sender, EventArgs args);
    public delegate void OnTimeIncreaseEffectEvent(TimeIncreaseEffect sender);
}
