/*
 * Implements a horizontal slider whose value snaps to nDivisions equal steps between minRange and
 * maxRange. A value can come from the constructor, the CurrentValue setter, a left-button mouse
 * drag over the bar, or left/right on the gamepad while focused. Each of these paths ends in
 * CheckValueInRange, which clamps and snaps the value. Render draws a stretched bar, the value as
 * an integer, and nDivisions + 1 ticks of rising height, coloured up to the current step. The
 * change sound plays only when input moves the value to a different step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace GUI2D
{
    public class Slider : BasicControl
    {
        /// <summary>
        /// Hold time in seconds passed to the gamepad helper for auto-repeat of left/right.
        /// </summary>
        const float timePressingGamePadButtonToRepeat = 0.5f;

        private Texture2D sliderBar;

        private Texture2D slider;
        private string fontName;
        private SpriteFont font;
        /// <summary>
        /// Track length in pixels; unlike pos, it does not scale with the window.
        /// </summary>
        private int width;
        private Vector2 pos;
        private float minRange;
        private float maxRange;
        private int nDivisions;

        private float currentValue;

        private float timePressingGamePadButton;

        private string valueChangeSound = GUIDefaultSounds.SliderValueChange;

        public float CurrentValue
        {
            get { return currentValue; }
            set {
                currentValue = value;
                CheckValueInRange();
            }
        }

        public string ValueChangeSound
        {
            get { return valueChangeSound;  }
            set { valueChangeSound = value; }
        }

        protected float TimePressingGamePadButton
        {
            get { return timePressingGamePadButton;  }
            set { timePressingGamePadButton = value; }
        }

        /// <summary>
        /// Exposes the fixed 0.5 s repeat delay to subclasses.
        /// </summary>
        protected float TimePressingUpOrDownButtonToRepeat
        { 
            get { return timePressingGamePadButtonToRepeat; } 
        }

        public Slider(Screen screen, string fontName, Vector2 pos, int width, 
            float minRange, float maxRange, int nDivisions, float currentValue)
        : base(screen)
        {
            this.pos = pos;
            this.width = width;
            this.minRange = minRange;
            this.maxRange = maxRange;
            this.nDivisions = nDivisions;
            this.fontName = fontName;
            this.currentValue = currentValue;

            CheckValueInRange();
        }

        public override void LoadResources()
        {
            font = screen.ContentManager.Load<SpriteFont>(fontName);
            sliderBar = screen.ContentManager.Load<Texture2D>("Buttons/SliderBar");
            slider = screen.ContentManager.Load<Texture2D>("Buttons/Slider");
        }

        public override void Activate()
        {
            active = true;
            RegisterCallbacks();
        }

        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;
        }

        public override void Render(float elapsedInSecs)
        {
            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);

            // The bar is stretched 100 pixels past the track to leave room for the number printed
            // at x + width + 5, and 10 pixels taller than its texture.
            Rectangle barRect = new Rectangle(x, y, width + 100, sliderBar.Height + 10);
            screen.SpriteBatch.Draw(sliderBar, barRect, Color.White);

            // Draws the number it's currently on
            int valueToDraw = (int) currentValue;
            // The cast truncates toward zero, so 37.5 shows as 37 and -0.5 shows as 0.
            string strValue = valueToDraw.ToString();
            screen.SpriteBatch.DrawString(font, strValue, new Vector2(x + width + 5, y), Color.Black);

            // Ticks start 6 pixels below the top of the bar.
            y += 6;

            // Get the number of divisions it is on
            int widthOfSlider = width - slider.Width;

            // Value from 0 to 1 indicating the range

            float percentageBetweenRange = (currentValue - minRange) / (maxRange - minRange);

            // Num divisions active is the percentage * nDivisions
            int numDivisionsActive = (int)Math.Round(percentageBetweenRange * nDivisions);

            // Draw all divisions
            float currentXPos = x;

            // Example: min 0, max 100, 4 divisions and value 50 give 0.5 and 2 active steps, so
            // ticks 0 to 2 take the active colour. Tick 0 is coloured even at the minimum because
            // the test is i <= numDivisionsActive. Focus switches the colour from red to pink.
            Color activeColor = focused ? Color.Pink : Color.Red;
            
            for(int i = 0; i <= nDivisions; i++)
            {
                // Heights grow linearly using integer division: a 20-pixel texture with 4
                // divisions gives 4, 8, 12, 16, 20. yOfCurr bottom-aligns every tick.
                int heightOfCurr = (slider.Height * (i + 1)) / (nDivisions + 1);
                int yOfCurr = y + (slider.Height - heightOfCurr);

                // Ticks are spaced (width - slider.Width) / nDivisions apart, so the last one ends
                // at x + width.
                Rectangle sliderRect = new Rectangle((int)currentXPos, yOfCurr, slider.Width, heightOfCurr);
                
                Color colorToDraw = i <= numDivisionsActive ? activeColor : Color.Black;
                screen.SpriteBatch.Draw(slider, sliderRect, colorToDraw);

                // Move the distance between divisions
                currentXPos += (float)widthOfSlider / nDivisions;
            }
        }

        public override void Update(float elapsedInSecs)
        {
        }

        public override void GainFocus()
        {
            focused = true;
        }

        public override void LoseFocus()
        {
            focused = false;
        }

        /// <summary>
        /// Listens to continuous mouse and gamepad updates rather than press events, so dragging
        /// and holding keep changing the value.
        /// </summary>
        public override void RegisterCallbacks()
        {
            screen.InputManager.MouseUpdateEvent += OnMouseUpdate;
            screen.InputManager.GamePadUpdateEvent += OnGamePadUpdate;
        }

        public override void UnregisterCallbacks()
        {
            screen.InputManager.MouseUpdateEvent -= OnMouseUpdate;
            screen.InputManager.GamePadUpdateEvent -= OnGamePadUpdate;
        }

        #region Private/Protected Methods
        /// <summary>
        /// Changes the value due to the nDivisions and the min and max range.
        /// </summary>
        private void CheckValueInRange()
        {
            // Get percentage between min and max
            float percentageBetweenRange = (currentValue - minRange) / (maxRange - minRange);
            // Clamping first pins out-of-range input to the ends. Example: min 0, max 100, 10
            // divisions, value 37 gives 0.37, times 10 is 3.7, rounded to 4, back to 0.4, so 40. A
            // value of 150 clamps to 1 and gives 100.
            percentageBetweenRange = MathHelper.Clamp(percentageBetweenRange, 0, 1);

            // Get the division amount we are currently on
            percentageBetweenRange *= nDivisions;
            // Math.Round rounds halves to even by default, so 2.5 steps becomes 2 and 3.5 becomes
            // 4.
            percentageBetweenRange = (float)Math.Round(percentageBetweenRange);

            // Turn this back into a percentage
            percentageBetweenRange /= nDivisions;

            // Calculate the new value
            currentValue = minRange + (percentageBetweenRange * (maxRange - minRange));
        }
        #endregion

        #region Events
        public void OnMouseUpdate(object sender, MouseEventArgs args)
        {
            // Only clicks or drags with the left button held move the value; hovering does
            // nothing, and focus is not required.
            if (!args.leftButton)
                return;

            // Check we are within the slider bar
            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
            
            int xDif = args.X - x;
            int yDif = args.Y - y;
            
            // The hit area is width pixels across and as tall as the unstretched bar texture, with
            // both ends inclusive.
            if (xDif < 0 || xDif > width || yDif < 0 || yDif > sliderBar.Height)
                return;

            float oldValue = currentValue;

            // Get how far along we are in the axis
            float distance = (float)xDif / width;
            // Example: width 200 and xDif 150 give 0.75, so 75 in a 0 to 100 range, which 10
            // divisions snap to 80 (7.5 rounds to even 8).
            currentValue = minRange + (distance * (maxRange - minRange));

            CheckValueInRange();

            // The comparison is against the snapped value, so moving within one step makes no
            // sound.
            if (oldValue != currentValue && valueChangeSound != null)
            {
                GUIAudioManager.Instance.PlayCue(valueChangeSound);
            }
        }

        public void OnGamePadUpdate(object sender, GamePadEventArgs args)
        {
            // Only update if we are focused
            if (!focused)
                return;

            int goLeftOrRight;
            // Reports -1, 0 or +1 in goLeftOrRight and keeps the hold timer for auto
            // repeat.
            XboxControllerHelper.CheckGamePadLeftAndRight(
                args, timePressingGamePadButtonToRepeat,
                out goLeftOrRight, ref timePressingGamePadButton);

            if (goLeftOrRight != 0)
            {
                float oldValue = currentValue;

                // Get how many units currently being represented by a slot
                float distancePerSlot = (maxRange - minRange) / nDivisions;
                // Each step moves one division: with 0 to 100 and 10 divisions, 10 units. At
                // either end the clamp leaves the value unchanged, so no sound plays.
                float unitsToMove = goLeftOrRight * distancePerSlot;

                currentValue += unitsToMove;
                CheckValueInRange();

                if (oldValue != currentValue && valueChangeSound != null)
                {
                    GUIAudioManager.Instance.PlayCue(valueChangeSound);
                }
            }
        }
        #endregion
    }
}
