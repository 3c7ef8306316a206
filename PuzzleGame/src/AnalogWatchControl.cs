#region File Description
//-----------------------------------------------------------------------------
// AnalogWatchControl.cs
//
// An analog watch where the hours, minutes, and secods hands are defined by images.
//-----------------------------------------------------------------------------
#endregion

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PuzzleGame
{
    /// <summary>
    /// Analog clock whose three hands are separate images that rotate about their own centres. Each
    /// hand follows the system clock unless its UpdateXOnTime flag is cleared, and then it shows
    /// the value that was set.
    /// </summary>
    public class AnalogWatchControl : GUI2D.BasicControl
    {
        #region Constants
        private const float RadiansToDegreesConst = 180.0f / (float)Math.PI;
        private const float DegreesToRadiansConst = (float)Math.PI / 180.0f;
        #endregion

        #region Fields
        private Vector2 pos;                    // Position as a percentage of the total screen resolution.
        private string hoursHandImageName;      // The name of the image resource for the hours hand.
        private string minutesHandImageName;    // The name of the image resource for the minutes hand.
        private string secondsHandImageName;    // The name of the image resource for the seconds hand.
        private Color hoursHandMask = Color.White;      // The current color mask used when drawing the hours hand.
        private Color minutesHandMask = Color.White;    // The current color mask used when drawing the minutes hand.
        private Color secondsHandMask = Color.White;    // The current color mask used when drawing the seconds hand.
        private Vector2 rotationCenterHours;    // The center of rotation for the hours hand.
        private Vector2 rotationCenterMinutes;  // The center of rotation for the minutes hand.
        private Vector2 rotationCenterSeconds;  // The center of rotation for the seconds hand.
        private bool updateHoursOnTime = true;                  // Whether or not to automatically update the hours hand hands based on the current time.
        private bool updateMinutesOnTime = true;                // Whether or not to automatically update the minutes hand hands based on the current time.
        private bool updateSecondsOnTime = true;                // Whether or not to automatically update the seconds hand hands based on the current time.
        private Texture2D hoursHand;            // The image resource for the hours hand.
        private Texture2D minutesHand;          // The image resource for the minutes hand.
        private Texture2D secondsHand;          // The image resource for the seconds hand.
        private float hours;                    // The number of hours.
        private float minutes;                  // The number of minutes.
        private float seconds;                  // The number of seconds.
        #endregion

        #region Properties
        /* Gets or sets the position of the control. */
        public Vector2 Pos
        {
            get { return pos; }
            set { pos = value; }
        }
        /* Gets or sets the center of rotation for the hours hand. */
        public Vector2 RotationCenterHours
        {
            get { return rotationCenterHours; }
            set { rotationCenterHours = value; }
        }

        /* Gets or sets the center of rotation for the minutes hand. */
        public Vector2 RotationCenterMinutes
        {
            get { return rotationCenterMinutes; }
            set { rotationCenterMinutes = value; }
        }

        /* Gets or sets the center of rotation for the seconds hand. */
        public Vector2 RotationCenterSeconds
        {
            get { return rotationCenterSeconds; }
            set { rotationCenterSeconds = value; }
        }

        /* Gets the image resource for the hours hand. */
        public Texture2D HoursHand
        {
            get { return hoursHand; }
        }

        /* Gets the image resource for the minutes hand. */
        public Texture2D MinutesHand
        {
            get { return minutesHand; }
        }

        /* Gets the image resource for the seconds hand. */
        public Texture2D SecondsHand
        {
            get { return secondsHand; }
        }

        /* Gets or sets the color mask for the hours hand. */
        public Color HoursHandMask
        {
            get { return hoursHandMask; }
            set { hoursHandMask = value; }
        }

        /* Gets or sets the color mask for the minutes hand. */
        public Color MinutesHandMask
        {
            get { return minutesHandMask; }
            set { minutesHandMask = value; }
        }

        /* Gets or sets the color mask for the seconds hand. */
        public Color SecondsHandMask
        {
            get { return secondsHandMask; }
            set { secondsHandMask = value; }
        }

        /* Gets or sets whether or not to automatically update the hours hand hands based on the current time. */
        public bool UpdateHoursOnTime
        {
            get { return updateHoursOnTime; }
            set { updateHoursOnTime = value; }
        }

        /* Gets or sets whether or not to automatically update the minutes hand hands based on the current time. */
        public bool UpdateMinutesOnTime
        {
            get { return updateMinutesOnTime; }
            set { updateMinutesOnTime = value; }
        }

        /* Gets or sets whether or not to automatically update the seconds hand hands based on the current time. */
        public bool UpdateSecondsOnTime
        {
            get { return updateSecondsOnTime; }
            set { updateSecondsOnTime = value; } 
        }

        /* Gets or sets the hours of the clock. */
        public float Hours
        {
            get { return hours; }
            set { hours = value; }
        }

        /* Gets or sets the minutes of the clock. */
        public float Minutes
        {
            get { return minutes; }
            set { minutes = value; }
        }

        /* Gets or sets the seconds of the clock. */
        public float Seconds
        {
            get { return seconds; }
            set { seconds = value; }
        }
        #endregion

        #region GUI2D.IControl Implementation
        /* Determine if it works with the pad */
        public override bool IterateOverItWithTheGamePad { get { return false; } }
        #endregion

        #region Constructors and Initialization
        /* Constructor. */
        public AnalogWatchControl(GUI2D.Screen screen, Vector2 pos, string hoursHandName, string minutesHandName, string secondsHandName, Vector2 rotationCenterHours, Vector2 rotationCenterMinutes, Vector2 rotationCenterSeconds)
            : base(screen)
        {
            this.pos = pos;
            this.hoursHandImageName = hoursHandName;
            this.minutesHandImageName = minutesHandName;
            this.secondsHandImageName = secondsHandName;
            this.rotationCenterHours = rotationCenterHours;
            this.rotationCenterMinutes = rotationCenterMinutes;
            this.rotationCenterSeconds = rotationCenterSeconds;
        }
        #endregion

        #region GUI2D.BasicControl Implementation
        /* Load resources needed for the image. */
        public override void LoadResources()
        {
            hoursHand = screen.ContentManager.Load<Texture2D>(hoursHandImageName);
            minutesHand = screen.ContentManager.Load<Texture2D>(minutesHandImageName);
            secondsHand = screen.ContentManager.Load<Texture2D>(secondsHandImageName);
        }

        /* Activate control (puts it on the screen). */
        public override void Activate()
        {
            active = true;
            RegisterCallbacks();
        }

        /* Deactivate control (gets it off the screen). */
        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;
        }

        /* Render image. */
        public override void Render(float elapsedInSecs)
        {
            // Calculate the rectangle box for the image.
            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
            Rectangle hourDestRectangle = new Rectangle(x, y, hoursHand.Width, hoursHand.Height);
            Rectangle minuteDestRectangle = new Rectangle(x, y, minutesHand.Width, minutesHand.Height);
            Rectangle secondDestRectangle = new Rectangle(x, y, secondsHand.Width, secondsHand.Height);

            // Update hand angle options.
            float hoursAdjusted = hours + minutes / 60.0f;
            // Subtracting pi turns a hand by half a turn. For example, 3:00 gives 2pi * 3 / 12 -
            // pi = -pi/2. The hours hand also moves with the minutes, so 3:30 counts as 3.5 hours.
            float hoursAngleFloat = (float)(2 * Math.PI * hoursAdjusted / 12.0 - Math.PI);
            float minutesAngleFloat = (float)(2 * Math.PI * minutes / 60.0 - Math.PI);
            float secondsAngleFloat = (float)(2 * Math.PI * seconds / 60.0 - Math.PI);

            // Draw the image.
            screen.SpriteBatch.Draw(hoursHand, hourDestRectangle, null, MaskColorForAngle(hoursAngleFloat, hoursHandMask), hoursAngleFloat, rotationCenterHours, SpriteEffects.None, 0.2f);
            screen.SpriteBatch.Draw(minutesHand, minuteDestRectangle, null, MaskColorForAngle(minutesAngleFloat, minutesHandMask), minutesAngleFloat, rotationCenterMinutes, SpriteEffects.None, 0.1f);
            screen.SpriteBatch.Draw(secondsHand, secondDestRectangle, null, secondsHandMask, secondsAngleFloat, rotationCenterSeconds, SpriteEffects.None, 0.0f);

        }
        #endregion

        #region GUI2D.IControl Members
        /* Update control. */
        public override void Update(float elapsedInSecs)
        {
            // Update time.
            DateTime now = System.DateTime.Now;
            // Make sure the hours are in 12 hours.
            if (updateHoursOnTime)
            {
                // Hours are folded into 0 to 11, so 15:00 becomes 3.
                hours = now.Hour;
                if (hours >= 12)
                    hours = hours - 12;
            }
            // Update minutes and seconds.
            if (updateMinutesOnTime)
                minutes = now.Minute;
            if (updateSecondsOnTime)
                seconds = now.Second;
        }

        /* Gains focus. */
        public override void GainFocus()
        {
            focused = true;
        }

        public override void LoseFocus()
        {
            focused = false;
        }

        public override void RegisterCallbacks()
        {
            // Nothing to do.
        }

        public override void UnregisterCallbacks()
        {
            // Nothing to do.
        }
        #endregion

        #region Helper Methods
        /* Determine the mask color for an angle. */
        protected Color MaskColorForAngle(float angle, Color defaultColor)
        {
            // Start by normalizing the angle to between 0 and pi (180 degrees).
            float adjustedAngle = Math.Abs(angle);
            if (adjustedAngle > Math.PI)
                adjustedAngle -= (float)Math.PI;
            // If the angle is greater than PI / 2.0, it is on the bottom, return the default color.
            if (adjustedAngle >= Math.PI / 2.0)
            {
                return defaultColor;
            }
            // If the angle is smaller than PI / 3.0, it is fully masked.
            if (adjustedAngle <= Math.PI / 3.0)
            {
                return new Color(defaultColor.R, defaultColor.G, defaultColor.B, (byte)96);
            }
            // The angle is somewhere between.
            float t = (adjustedAngle - ((float)Math.PI / 3.0f)) / ((float)Math.PI / 6.0f);
            byte alphaAdjustement = (byte)(96 + t * 159);
            return new Color(defaultColor.R, defaultColor.G, defaultColor.B, alphaAdjustement);
        }
        #endregion

    }
}
