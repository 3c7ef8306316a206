/*
 * Implements a clickable image button with one texture each for the idle, focused and pressed
 * states. Activate resets the state and subscribes to the screen's mouse and A-button events. The
 * handlers then move buttonState between Idle, Focused and Pressed. A release over the button
 * (mouse) or while it is focused (gamepad) plays the press sound and raises ButtonPressedEvent.
 * Render picks the texture for the current state and places it according to location, using pos as
 * a fraction of the window rectangle. Hit tests use the idle image's size, so LoadResources must
 * run before input or drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace GUI2D
{
    public class Button : BasicControl
    {
        public const bool GenerateRandomVisualRotation = true;

        /// <summary>
        /// Asset names in state order: index 0 idle, 1 focused, 2 pressed; LoadResources and Render
        /// both rely on that order.
        /// </summary>
        private string[] imageNames = new string[3];

        private Texture2D[] images = new Texture2D[3];

        GUIButtonState buttonState;
        GUILocation location;
        Vector2 pos;

        /// <summary>
        /// Guards against subscribing twice: adding the same handler to a C# event again would make
        /// each input call it twice.
        /// </summary>
        private bool registered;

        private float visualRotation;

        public Texture2D[] Images
        { 
            get { return images; }
        }

        public GUIButtonState ButtonState
        {
            get { return buttonState; }
        }

        public GUILocation Location
        {
            get { return location; }
            set { location = value; }
        }

        public Vector2 Pos
        {
            get { return pos; }
        }

        private string buttonPressSound = GUIDefaultSounds.ButtonPressCue;

        public string ButtonPressSound
        {
            get { return buttonPressSound;  }
            set { buttonPressSound = value;  }
        }

        /// <summary>
        /// Visual rotation of the button in radians counterclockwise.
        /// </summary>
        public float VisualRotation
        {
            get { return visualRotation;  }
            set { visualRotation = value; }
        }

        public Button(Screen screen, string[] imageNames, Vector2 pos, GUILocation location)
        : base(screen)
        {
            this.imageNames = imageNames;
            this.pos = pos;
            this.location = location;

            // Seeding with the length of the first image name makes the tilt repeatable: buttons
            // whose idle image names have the same length get the same angle every run. The result
            // lies in [-0.05, 0.05) radians, under 3 degrees either way.
            Random rand = new Random(imageNames[0].Length);
            visualRotation = -0.05f + 0.1f * (float)rand.NextDouble();
        }


        /// <summary>
        /// Same as the other constructor, but location keeps the default value of GUILocation until
        /// the Location setter is used.
        /// </summary>
        public Button(Screen screen, string[] imageNames, Vector2 pos)
        : base(screen)
        {
            this.imageNames = imageNames;
            this.pos = pos;

            Random rand = new Random(imageNames[0].Length);
            visualRotation = -0.05f + 0.1f * (float)rand.NextDouble();
        }

        public event OnButtonPressed ButtonPressedEvent;

        public override void LoadResources()
        {
            images[0] = screen.ContentManager.Load<Texture2D>(imageNames[0]);
            images[1] = screen.ContentManager.Load<Texture2D>(imageNames[1]);
            images[2] = screen.ContentManager.Load<Texture2D>(imageNames[2]);
          }

        /// <summary>
        /// Each activation starts in Idle, so a state left from an earlier activation, such as
        /// Pressed, is not shown.
        /// </summary>
        public override void Activate()
        {

            active = true;
              buttonState = GUIButtonState.Idle;
            RegisterCallbacks();
        }

        /// <summary>
        /// Unsubscribes before clearing active; with RegisterCallbacks guarded, repeated
        /// Activate/Deactivate pairs keep a single subscription.
        /// </summary>
        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;
        }

        public override void Render(float elapsedInSecs)
        {
            // Get the image to draw
            Texture2D imageToDraw = null;
            // Every state this class assigns is one of these three; the chosen texture sets both
            // the draw size and the centring offsets below.
            switch (buttonState)
            {
                case GUIButtonState.Idle:
                    imageToDraw = images[0];
                    break;
                case GUIButtonState.Focused:
                    imageToDraw = images[1];
                    break;
                case GUIButtonState.Pressed:
                    imageToDraw = images[2];
                    break;
            }

            // Get x,y
            int x = 0;
            int y = 0;

            // Only TopLeft, Center, TopCenter and Down are placed; any other location draws at the
            // window origin (0, 0).
            switch (location)
            {
                // TopLeft: pos is the top-left corner as a fraction of the window. Example: window
                // X 0, Width 800, pos.X 0.25 gives x = 200.
                case GUILocation.TopLeft:
                    {
                        x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
                    }
                    break;
                // Center: pos marks the image centre, so half the image size is subtracted; with x
                // = 200 and a 100-pixel-wide image the left edge is 150.
                case GUILocation.Center:
                    {
                        x = screen.WindowRect.X 
                            + (int)Math.Round(screen.WindowRect.Width * pos.X) - (int)(0.5f * imageToDraw.Width);
                        y = screen.WindowRect.Y + 
                            (int)Math.Round(screen.WindowRect.Height * pos.Y) - (int)(0.5f * imageToDraw.Height);
                    }
                    break;
                // Both centre horizontally on pos.X; TopCenter hangs the image below pos.Y, while
                // Down subtracts the full height so the bottom edge sits on pos.Y.
                case GUILocation.TopCenter:
                case GUILocation.Down:
                    {
                        x = screen.WindowRect.X 
                            + (int)Math.Round(screen.WindowRect.Width * pos.X) - (int)(0.5f * imageToDraw.Width);
                        y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y)
                            - (location == GUILocation.Down ? imageToDraw.Height : 0);
                    }
                    break;
            }

            // Get color to draw with
            Color drawColor = enabled ? Color.White : Color.Gray;

            // Disabled buttons are tinted gray. The rectangle keeps the texture's own pixel size,
            // so only the position scales with the window, not the button.
            Rectangle rect = new Rectangle(x, y, imageToDraw.Width, imageToDraw.Height );

            // With no tilt the plain overload is used; otherwise the rotation is applied about
            // origin (0,0), the texture's top-left corner, so the image pivots around the
            // rectangle's corner rather than its centre.
            if (visualRotation == 0.0f)
            {
                screen.SpriteBatch.Draw(imageToDraw, rect, drawColor);
            }
            else
            {
                screen.SpriteBatch.Draw(imageToDraw, rect, null, drawColor, 
                    visualRotation, new Vector2(0, 0), SpriteEffects.None, 0.0f);
            }
        }

        /// <summary>
        /// A disabled button is forced back to Idle each frame, so it cannot stay drawn as focused
        /// or pressed while grayed.
        /// </summary>
        public override void Update(float elapsedInSecs)
        {
            if (!enabled)
                buttonState = GUIButtonState.Idle;
        }

        /// <summary>
        /// Focus and the Focused look change together; the mouse handler calls these as the pointer
        /// enters and leaves, and the gamepad handlers act only while focused is set.
        /// </summary>
        public override void GainFocus()
        {
            focused = true;
            buttonState = GUIButtonState.Focused;
        }

        public override void LoseFocus()
        {
            focused = false;
              buttonState = GUIButtonState.Idle;
        }

        public override void RegisterCallbacks()
        {
            if (registered)
                return;

            screen.InputManager.MouseUpdateEvent += OnMouseUpdateEvent;
            screen.InputManager.LeftMouseButtonReleasedEvent += OnLeftMouseButtonReleasedEvent;

            screen.InputManager.AGamePadButtonPressedEvent += OnAButtonGamePadPressedEvent;
            screen.InputManager.AGamePadButtonReleasedEvent += OnAButtonGamePadReleasedEvent;

            registered = true;
        }

        public override void UnregisterCallbacks()
        {
            if (!registered)
                return;

            screen.InputManager.MouseUpdateEvent -= OnMouseUpdateEvent;
            screen.InputManager.LeftMouseButtonReleasedEvent -= OnLeftMouseButtonReleasedEvent;

            screen.InputManager.AGamePadButtonPressedEvent -= OnAButtonGamePadPressedEvent;
            screen.InputManager.AGamePadButtonReleasedEvent -= OnAButtonGamePadReleasedEvent;

            registered = false;
        }

        public override void OnMouseUpdateEvent(
            object sender, MouseEventArgs args)
        {
            if (!enabled)
                return;

            // Focus follows the pointer: entering gains it, and leaving drops it and returns to
            // Idle, even from Pressed.
            bool pointInButton = PointInButton(args.X, args.Y);

            if (!focused && pointInButton)
            {
                GainFocus();
            }
            else if (focused && !pointInButton)
            {
                LoseFocus();
            }


            // Holding the left button over the button shows Pressed; the click itself is only
            // reported on release.
            if (pointInButton && args.leftButton)
            {
                // Button is now clicked
                buttonState = GUIButtonState.Pressed;
            }
        }

        public override void OnLeftMouseButtonReleasedEvent(
            object sender, MouseEventArgs args)
        {
            // Only the release position is tested, not where the press began; a release over the
            // enabled button counts as a click.
            if (!enabled)
                return;

            // Check if the position is the same where we have it
            if (PointInButton(args.X, args.Y))
            {
                // Released, the button is drawn focused again while the mouse stays over it.
                buttonState = GUIButtonState.Focused;
                // The press sound is optional: setting ButtonPressSound to null silences it
                // without affecting the event.
                if (buttonPressSound != null)
                {
                    GUIAudioManager.Instance.PlayCue(buttonPressSound);
                }

                if (ButtonPressedEvent != null)
                {
                    // Listeners receive null event args.
                    ButtonPressedEvent(this, null);
                }
            }
        }

        /// <summary>
        /// Gamepad clicks mirror the mouse: A down while focused shows Pressed, and A up while
        /// focused plays the sound and raises ButtonPressedEvent. Only focus matters here, not
        /// position.
        /// </summary>
        public virtual void OnAButtonGamePadPressedEvent(
            object sender, GamePadEventArgs args)
        {
            if (!enabled)
                return;

            if (focused)
            {
                buttonState = GUIButtonState.Pressed;
            }
        }

        public virtual void OnAButtonGamePadReleasedEvent(
            object sender, GamePadEventArgs args)
        {
            if (!enabled)
                return;

            if (focused)
            {
                buttonState = GUIButtonState.Focused;
                if (buttonPressSound != null)
                {
                    GUIAudioManager.Instance.PlayCue(buttonPressSound);
                }

                // Notify of the event been pressed if there is one specified
                if (ButtonPressedEvent != null)
                {
                    ButtonPressedEvent(this, null);
                }
            }
        }

        #region Public Methods
        /// <summary>
        /// Determines if a point is in the current button.
        /// </summary>
        public bool PointInButton(Point pt)
        {
            // Handles only TopLeft and Center; any other location reports no hit. Bounds come from
            // images[0], the idle texture, which LoadResources must have loaded.
            switch (location)
            {
                case GUILocation.TopLeft:
                    {
                        int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

                        // Right and bottom edges are exclusive: a 100-pixel-wide image at x = 200
                        // covers 200 to 299.
                        return (pt.X >= x && pt.Y >= y) && (pt.X - x < images[0].Width) && (pt.Y - y < images[0].Height);
                    }
                case GUILocation.Center:
                    {
                        int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

                        return pt.X >= x - 0.5f * images[0].Width && pt.Y >= y - 0.5f * images[0].Height
                            && pt.X < x + 0.5f * images[0].Width && pt.Y < y + 0.5f * images[0].Height;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines if an x and y are in the current button.
        /// </summary>
        public bool PointInButton(int x, int y)
        {
            // The mouse handlers use this overload. It also covers TopCenter and Down with the
            // same placement Render uses for them; other locations report no hit.
            switch (location)
            {
                case GUILocation.TopLeft:
                    {
                        int xPos = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        int yPos = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

                        return (x >= xPos && y >= yPos) && (x - xPos < images[0].Width) && (y - yPos < images[0].Height);
                    }
                case GUILocation.Center:
                    {
                        int xPos = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        int yPos = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

                        return x >= xPos - 0.5f * images[0].Width && y >= yPos - 0.5f * images[0].Height
                            && x < xPos + 0.5f * images[0].Width && y < yPos + 0.5f * images[0].Height;
                    }
                case GUILocation.TopCenter:
                case GUILocation.Down:
                    {
                        int xPos = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
                        int yPos = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y)
                            - (location == GUILocation.Down ? images[0].Height : 0);

                        // The horizontal range is centred on xPos with half the width on each
                        // side; the vertical range starts at the already shifted top yPos and
                        // spans one image height.
                        return x >= xPos - 0.5f * images[0].Width && y >= yPos
                            && x < xPos + 0.5f * images[0].Width && y - yPos < images[0].Height;
                    }
                default:
                    return false;
            }
        }
        #endregion
    }
}
