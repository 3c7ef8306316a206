/*
 * The tutorial's steps in order: introduction, grabbing, releasing, the clock, combos, rotation,
 * helpers, game modes and completion.
 */
namespace PuzzleGame
{
    public enum TutorialState
    {
        Introduction,
        GrabAPiece,
        ReleaseAPiece,
        PresentClock,
        IncrementTimeLeft,
        ExplainCombo,
        TryCombo,
        RotatingPieces,
        ExplainHelpers,
        RotationHelper,
        ColourHelper,
        PositionHelper,
        ExplainGameModes,
        FinalScreen,
        TutorialCompleted
    }
}
