/*
 * Declares the button sets a message box can show and the exit message it reports; Invalid matches
 * no button.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace GUI2D
{
    public enum MessageBoxButtons
    {
        Ok,
        YesNo,
        AcceptCancel
    }

    public enum MessageBoxExitMessage
    {
        Ok,
        Yes,
        No,
        Accept,
        Cancel,
        Invalid
    }
}
