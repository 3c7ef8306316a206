/*
 * Declares the three states a button can be drawn in, and the contract every control implements:
 * resource loading, activation, per-frame update and render given elapsed seconds, focus changes,
 * callback registration and mouse handlers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GUI2D
{
    public enum GUIButtonState
    {
        Idle,
        Focused,
        Pressed
    }

    public interface IControl
    {
        //VARIABLES
        #region ___VARS___
        bool Enabled { get; set; }
        bool Visible { get; set; }
        /// <summary>
        /// Read-only through the interface; only Enabled, Visible and Screen can be set by callers.
        /// </summary>
        bool Active { get; }
        bool Focus { get; }
        bool IterateOverItWithTheGamePad { get; }
        bool IsAbsorbingGamePadInputs { get; }
        Screen Screen { get; set; }

        #endregion

        //EXTERNAL CONTROLS
        #region ___EXTERNAL CONTROLS___

        void LoadResources();
        void Activate();
        void Deactivate();
        void Render(float elapsedInSecs);
        void Update(float elapsedInSecs);
        void GainFocus();
        void LoseFocus();
        void RegisterCallbacks();
        void UnregisterCallbacks();

        //These events hook up to the ManagedInputManager events
        void OnMouseUpdateEvent(object sender, MouseEventArgs args);
        void OnLeftMouseButtonPressedEvent(object sender, MouseEventArgs args);
        void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args);
        void OnRightMouseButtonPressedEvent(object sender, MouseEventArgs args);
        void OnRightMouseButtonReleasedEvent(object sender, MouseEventArgs args);
        void OnMiddleMouseButtonPressedEvent(object sender, MouseEventArgs args);
        void OnMiddleMouseButtonReleasedEvent(object sender, MouseEventArgs args);

        #endregion
    }
}
