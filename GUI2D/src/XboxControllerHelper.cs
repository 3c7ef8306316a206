/*
 * Turns d-pad or left-stick input, with a stick deflection beyond 0.75, into single steps with
 * hold-to-repeat. A step fires only when the caller's hold timer is zero. The timer then grows by
 * each frame's elapsed time and drops back to zero on release or once it passes the repeat
 * threshold. Up gives -1 and down +1; right gives +1 and left -1. The caller owns the timer and
 * must keep it across frames.
 */
namespace GUI2D
{
    public class XboxControllerHelper
    {
        public static void CheckGamePadUpAndDown(GamePadEventArgs args, float timePressingGamePadButtonToRepeat, 
            out int goUpOrDown, ref float timePressingGamePadButton)
        {
            goUpOrDown = 0;
            if (args.DPadUp || args.leftThumbStick.Y > 0.75f)
            {
                if (timePressingGamePadButton == 0)
                    goUpOrDown = -1;
                timePressingGamePadButton += args.timeElapsed;
            }
            else if (args.DPadDown || args.leftThumbStick.Y < -0.75f)
            {
                if (timePressingGamePadButton == 0)
                    goUpOrDown = 1;
                timePressingGamePadButton += args.timeElapsed;
            }
            else
                timePressingGamePadButton = 0f;

            // Example: with a threshold of 0.5 and 0.2-second frames, holding down steps at frame
            // 1, the timer reads 0.2, 0.4, then 0.6, resets, and steps again at frame 4.
            if (timePressingGamePadButton > timePressingGamePadButtonToRepeat)
                timePressingGamePadButton = 0f;
        }

        public static void CheckGamePadLeftAndRight(GamePadEventArgs args, float timePressingGamePadButtonToRepeat, 
            out int goLeftOrRight, ref float timePressingGamePadButton)
        {
            goLeftOrRight = 0;
            if (args.DPadRight || args.leftThumbStick.X > 0.75f)
            {
                if (timePressingGamePadButton == 0)
                    goLeftOrRight = 1;
                timePressingGamePadButton += args.timeElapsed;
            }
            else if (args.DPadLeft || args.leftThumbStick.X < -0.75f)
            {
                if (timePressingGamePadButton == 0)
                    goLeftOrRight = -1;
                timePressingGamePadButton += args.timeElapsed;
            }
            else
                timePressingGamePadButton = 0f;

            if (timePressingGamePadButton > timePressingGamePadButtonToRepeat)
                timePressingGamePadButton = 0f;
        }
    }
}
