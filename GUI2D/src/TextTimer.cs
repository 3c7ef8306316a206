/*
 * A text label that counts down from a total time in seconds and shows the remaining time as
 * mm:ss. Update subtracts frame time while the label is active and not paused, clamps at zero and
 * raises TimerReachedZeroEvent, then refreshes the text before the base label update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI2D
{
    public class TextTimer : TextLabel
    {
        public float InitialTime
        {
            get { return initialTime; }
            set
            {
                // Only used by Reset; the constructor sets it to the total time.
                initialTime = value;
            }
        }

        public float TimeRemaining
        {
            get { return timeRemaining; }
            set
            {
                // Negative values are ignored, and the shown text is not refreshed until the next
                // running Update.
                if (value >= 0)
                {
                    timeRemaining = value;
                }
            }
        }

        public bool Paused
        {
            get { return paused; }
            set { paused = value; }
        }

        #region Attributes
        private float initialTime;
        private float timeRemaining;
        private bool paused = false;
        #endregion

        #region Constructor
        public TextTimer(Screen screen, string fontName, float totalTime, Color col, Vector2 pos)
            : base(screen, fontName, "00:00", col, pos)
        {
            this.timeRemaining = totalTime;
            this.initialTime = totalTime;
            UpdateTimerText();
        }
        #endregion

        #region Events
        public event OnTimerReachedZero TimerReachedZeroEvent;
        #endregion

        #region Overriden Methods
        public override void Update(float elapsedInSecs)
        {
            if (active && !paused)
            {
                timeRemaining -= elapsedInSecs;
                // Fires when time goes below zero, not at exactly 0. Once clamped, each later
                // running update with positive elapsed time falls below zero again and raises the
                // event again.
                if (timeRemaining < 0.0f)
                {
                    timeRemaining = 0.0f;
                    if (TimerReachedZeroEvent != null)
                        TimerReachedZeroEvent(this, null);
                }
                UpdateTimerText();
            }
            base.Update(elapsedInSecs);
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Restores the start time without changing Paused or the shown text.
        /// </summary>
        public void Reset()
        {
            timeRemaining = initialTime;
        }

        /// <summary>
        /// Sets the text to the remaining time in format mm:ss
        /// </summary>
        private void UpdateTimerText()
        {
            // Fractions are dropped, so 0.9 seconds shows 00:00. 125.7 gives 125 seconds: tensMins
            // 0, mins 2, tensSecs 0, secs 5, i.e. 02:05. From 6000 seconds tensMins reaches 10 and
            // the text grows to 100:00.
            int timeInSecs = (int)timeRemaining;

            int secs = timeInSecs % 10;
            int tensSecs = (timeInSecs % 60) / 10;
            int mins = (timeInSecs / 60) % 10;
            int tensMins = (timeInSecs / 60) / 10;

            this.Text = tensMins.ToString() + mins.ToString() + ":" + tensSecs.ToString() + secs.ToString();
        }
        #endregion
    }
}
