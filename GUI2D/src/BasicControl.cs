/*
 * Gives every control a shared base: enabled, visible, active and focused flags, the owning
 * Screen, and empty virtual versions of the lifecycle, render, update, focus and mouse handlers. A
 * subclass overrides only what it needs, and the rest stay no-ops. The controls here expect
 * LoadResources to run before the first Render. They also expect Activate and Deactivate to come
 * in pairs, because those two register and unregister the input callbacks.
 */
using Microsoft.Xna.Framework.Graphics;

namespace GUI2D
{
    public class BasicControl : IControl
    {
        protected bool enabled = true;
        protected bool visible = true;

        /// <summary>
        /// Active and focused are read-only from outside; only a subclass changes them, through
        /// Activate/Deactivate and GainFocus/LoseFocus.
        /// </summary>
        protected bool active;
        protected bool focused;

        protected Screen screen;

        public virtual bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public virtual bool Active
        {
            get { return active; }
        }

        public virtual bool Focus
        {
            get { return focused; }
        }

        /// <summary>
        /// A disabled control reports false here, so gamepad navigation that consults this flag
        /// passes over it.
        /// </summary>
        public virtual bool IterateOverItWithTheGamePad
        {
            get { return enabled; }
        }

        /// <summary>
        /// False in the base; a subclass may override it to report that it takes gamepad input
        /// itself.
        /// </summary>
        public virtual bool IsAbsorbingGamePadInputs
        {
            get { return false; }
        }

        public virtual Screen Screen
        {
            get { return screen; }
            set { screen = value; }
        }

        /// <summary>
        /// The screen supplies the content manager, input manager, sprite batch and window
        /// rectangle that subclasses load, listen and draw with.
        /// </summary>
        public BasicControl(Screen screen)
        { 
            this.screen = screen;
        }

        #region Empty Methods
        /// <summary>
        /// Default no-ops, so a control with no resources, input or per-frame work need not
        /// override them.
        /// </summary>
        public virtual void LoadResources()
        {
        }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }

        public virtual void Render(float elapsedInSecs)
        {
        }

        public virtual void Update(float elapsedInSecs)
        {
        }

        public virtual void GainFocus()
        {
        }

        public virtual void LoseFocus()
        {
        }

        public virtual void RegisterCallbacks()
        {
        }

        public virtual void UnregisterCallbacks()
        {
        }


        public virtual void OnMouseUpdateEvent(
            object sender, MouseEventArgs args)
        {
        }

        public virtual void OnLeftMouseButtonPressedEvent(
            object sender, MouseEventArgs args)
        {
        }

        public virtual void OnLeftMouseButtonReleasedEvent(
            object sender, MouseEventArgs args)
        {
        }

        public virtual void OnRightMouseButtonPressedEvent(
            object sender, MouseEventArgs args)
        {
        }

        public virtual void OnRightMouseButtonReleasedEvent(
            object sender, MouseEventArgs args)
        {
        }

        public virtual void OnMiddleMouseButtonPressedEvent(
            object sender, MouseEventArgs args)
        {
        }

        public virtual void OnMiddleMouseButtonReleasedEvent(
            object sender, MouseEventArgs args)
        {
        }

        #endregion
    }
}
