using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI2D
{
    /// <summary>
    /// Sets the point a panel is positioned from.
    /// </summary>
    public enum GUILocation
    {
        TopLeft,
        Center,         //Anchored at the center
        TopRight,
        TopCenter,      //Centered on x, top edge at y
        Down,           //Centered on x, bottom edge at y
    }

    /// <summary>
    /// These delegates are shared by every control in the namespace.
    /// </summary>
    public delegate void OnButtonPressed(Object sender, EventArgs args);
    public delegate void OnTimerReachedZero(Object sender, EventArgs args);
    public delegate void OnSelectedElemChange(Object sender, EventArgs args);
    public delegate void OnExitMessageBox(Object sender, MessageBoxExitArgs args);

    public delegate void OnMouseEvent(Object sender, MouseEventArgs args);
    public delegate void OnKeyEvent(Object sender, KeyEventArgs args);
    /// <summary>
    /// The pad connected and disconnected events call this delegate with null args.
    /// </summary>
    public delegate void OnGamePadEvent(Object sender, GamePadEventArgs args);
}
