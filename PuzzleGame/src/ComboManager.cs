/*
 * Runs a combo timer for correct placements and grants bonus puzzle time. Each PlacePieceCorrectly
 * raises the combo count and adds count × SecsIncreasePerCorrectPlace seconds through
 * IncreaseTime. It then restarts the combo window at nextResetComboTime, shrinks that window, and
 * hands the count through the rotation, image and position helpers in turn. Update counts the
 * window down, resets the count and window when it expires, and drops finished time effects;
 * PlacePieceWrongly shortens a running window. Tuning values come from an XML file through
 * LoadFromDifficulty, or from the difficulty switch in the puzzle constructor when loading yields
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    public class ComboManager
    {
        /// <summary>
        /// Base bonus seconds, multiplied by the current combo count, so longer combos pay more per
        /// piece.
        /// </summary>
        private int secsIncreasePerCorrectPlace = 2;
        public int SecsIncreasePerCorrectPlace { get { return secsIncreasePerCorrectPlace; } set { secsIncreasePerCorrectPlace = value; } }

        /// <summary>
        /// Length of the first combo window and the value the window returns to whenever a combo
        /// ends.
        /// </summary>
        private float maxComboTime = 10f;
        public float MaxComboTime { get { return maxComboTime; } set { maxComboTime = value; } }

        /// <summary>
        /// Floor below which the shrinking combo window never goes.
        /// </summary>
        private float minComboTime = 2f;
        public float MinComboTime { get { return minComboTime; } set { minComboTime = value; } }

        /// <summary>
        /// Taken off the next window after each correct placement.
        /// </summary>
        private float comboTimeDecreasePerCorrectPlace = 0.25f;
        public float ComboTimeDecreasePerCorrectPlace { get { return comboTimeDecreasePerCorrectPlace; } set { comboTimeDecreasePerCorrectPlace = value; } }

        /// <summary>
        /// Seconds cut from a running combo window on each wrong placement.
        /// </summary>
        private float timePunishmentPerFailure = 2.5f;
        public float TimePunishmentPerFailure { get { return timePunishmentPerFailure; } set { timePunishmentPerFailure = value; } }

        private Puzzle puzzle;
        [XmlIgnore]
        public Puzzle Puzzle { get { return puzzle; } internal set { puzzle = value; } }


        private float currentComboTime = 0;
        [XmlIgnore]
        public float CurrentComboTime { get { return currentComboTime; } }

        /// <summary>
        /// Window length the next correct placement will grant; it starts at maxComboTime and
        /// shrinks by comboTimeDecreasePerCorrectPlace down to minComboTime.
        /// </summary>
        private float nextResetComboTime;

        private bool inComboTime = false;
        [XmlIgnore]
        public bool InComboTime { get { return inComboTime; } internal set { inComboTime = value; } }


        private int currentComboCount = 0;
        [XmlIgnore]
        public int CurrentComboCount { get { return currentComboCount; } set { currentComboCount = value; } }


        private List<TimeIncreaseEffect> timeIncreaseEffects = new List<TimeIncreaseEffect>(); 
        [XmlIgnore]
        public List<TimeIncreaseEffect> TimeIncreaseEffects { get { return timeIncreaseEffects; } set { timeIncreaseEffects = value; } }


        /// <summary>
        /// Used by XmlSerializer; puzzle is still null here, so the defaults above stand until the
        /// file's values replace them, and LoadFromDifficulty sets the puzzle afterwards.
        /// </summary>
        public ComboManager() 
        {
            if (puzzle == null)
            {
                return;
            }
            switch (puzzle.SetupInfo.TimeDifficulty)
            {
                case PuzzleSetupInfo.PuzzleTimeDifficulty.VeryEasy:
                    this.timePunishmentPerFailure = 0f;
                    this.maxComboTime = 30f;
                    break;
                case PuzzleSetupInfo.PuzzleTimeDifficulty.Easy:
                    this.timePunishmentPerFailure = 0.5f;
                    this.maxComboTime = 25f;
                    break;
                case PuzzleSetupInfo.PuzzleTimeDifficulty.Normal:
                    this.timePunishmentPerFailure = 1.25f;
                    this.maxComboTime = 20f;
                    break;
                case PuzzleSetupInfo.PuzzleTimeDifficulty.Hard:
                    this.timePunishmentPerFailure = 2f;
                    this.maxComboTime = 15f;
                    break;
                case PuzzleSetupInfo.PuzzleTimeDifficulty.VeryHard:
                    this.timePunishmentPerFailure = 2.5f;
                    this.maxComboTime = 10f;
                    break;
                default:
                    break;
            }

            this.nextResetComboTime = this.maxComboTime;
        }

        /// <summary>
        /// Chooses the failure punishment and the first window length from the puzzle's time
        /// difficulty; any other difficulty value keeps the field defaults of 2.5 and 10 seconds.
        /// </summary>
        public ComboManager(Puzzle puzzle)
        {
            this.puzzle = puzzle;

            switch (puzzle.SetupInfo.TimeDifficulty)
            {
                case PuzzleSetupInfo.PuzzleTimeDifficulty.VeryEasy:
                    this.timePunishmentPerFailure = 0f;
                    this.maxComboTime = 25f;
                    break;
                case PuzzleSetupInfo.PuzzleTimeDifficulty.Easy:
                    this.timePunishmentPerFailure = 0.5f;
                    this.maxComboTime = 20f;
                    break;
                case PuzzleSetupInfo.PuzzleTimeDifficulty.Normal:
                    this.timePunishmentPerFailure = 1.25f;
                    this.maxComboTime = 20f;
                    break;
                case PuzzleSetupInfo.PuzzleTimeDifficulty.Hard:
                    this.timePunishmentPerFailure = 2f;
                    this.maxComboTime = 15f;
                    break;
                case PuzzleSetupInfo.PuzzleTimeDifficulty.VeryHard:
                    this.timePunishmentPerFailure = 3f;
                    this.maxComboTime = 15f;
                    break;
                default:
                    break;
            }

            // The first correct placement gets the full window.
            this.nextResetComboTime = this.maxComboTime;
        }

        /// <summary>
        /// The effects list is set to null, so Update and Render must not be called on this
        /// instance afterwards.
        /// </summary>
        public void UnloadResources()
        {
            this.puzzle = null;
            this.timeIncreaseEffects.Clear();
            this.timeIncreaseEffects = null;
        }

        public void Update(float elapsedInSecs)
        {
            if (inComboTime)
            {
                currentComboTime -= elapsedInSecs;

                // Expiry ends the combo, and the next one starts again from count zero with the
                // full window. A wrong placement can push the timer below zero; that case also
                // ends the combo here.
                if (currentComboTime <= 0)
                {
                    nextResetComboTime = maxComboTime;
                    currentComboTime = 0;
                    currentComboCount = 0;
                    inComboTime = false;
                }
            }

            // time increase effects update
            int i = 0;
            // The index only advances when nothing was removed, so RemoveAt does not skip the
            // effect that slides into slot i.
            while (i < timeIncreaseEffects.Count)
            {
                timeIncreaseEffects[i].Update(elapsedInSecs);
                if (timeIncreaseEffects[i].HasEffectFinished)
                {
                    timeIncreaseEffects.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// No effects are drawn once the puzzle is finished; puzzle must still be set when this
        /// runs.
        /// </summary>
        public void Render(float elapsedInSecs)
        {
            // time increase effects rendering
            if (puzzle.Finished)
            {
                return;
            }

            foreach (TimeIncreaseEffect timeEffect in timeIncreaseEffects)
            {
                timeEffect.Render();
            }
        }

        
        /// <summary>
        /// The count rises before the bonus is computed, so at the default rate the first placement
        /// gives 1 × 2 = 2 seconds and the third in a row gives 6.
        /// </summary>
        public void PlacePieceCorrectly(PuzzlePiece piece)
        {            
            // update combos
            this.currentComboCount++;

            // update time as specified by current combo count
            int timeIncreased = this.currentComboCount * secsIncreasePerCorrectPlace;
            this.IncreaseTime(piece, timeIncreased);

            // update current combo time
            this.currentComboTime = nextResetComboTime;
            // The current window takes the old value before it shrinks, so on Normal the windows
            // run 20, 19.75, 19.5 seconds and so on, stopping at MinComboTime.
            this.nextResetComboTime -= this.comboTimeDecreasePerCorrectPlace;
            this.nextResetComboTime = Math.Max(this.nextResetComboTime, this.minComboTime);
            // Setting this flag is what lets Update count the window down.
            this.inComboTime = true;

            // update helpers
            this.IncreaseHelpers();
        }

        /// <summary>
        /// Outside a combo a wrong placement costs nothing. Inside one, the window can fall to or
        /// below zero, and the next Update then ends the combo.
        /// </summary>
        public void PlacePieceWrongly()
        {            
            if (this.InComboTime)
            {
                this.currentComboTime -= this.timePunishmentPerFailure;
            }
        }

        /// <summary>
        /// Adds the seconds to the puzzle clock and spawns two floating labels: one at a fixed spot
        /// given as fractions of the screen, and one beside the placed piece.
        /// </summary>
        protected void IncreaseTime(PuzzlePiece piece, int secsIncreased)
        {
            Vector2 pos = new Vector2(0.285f, 0.128f);
            puzzle.TimeRemaining += secsIncreased;

            TimeIncreaseEffect effect = new TimeIncreaseEffect(puzzle, secsIncreased, pos, Puzzle.TimerEffectsFontIndex,
                Microsoft.Xna.Framework.Graphics.Color.Gray,
                new Microsoft.Xna.Framework.Graphics.Color(128, 128, 128, 0));
            timeIncreaseEffects.Add(effect);

            // Position is normalized by screen size: 20 pixels right of the piece's horizontal
            // center, at its top edge. For example, X 300 and width 80 on a 1280-wide screen give
            // (300 + 40 + 20) / 1280 ≈ 0.281.
            pos = new Vector2((float)(piece.CurrPos.X + piece.Width / 2 + 20) / puzzle.SetupInfo.ScreenSize.Width, (float)piece.CurrPos.Y / puzzle.SetupInfo.ScreenSize.Height);

            effect = new TimeIncreaseEffect(puzzle, secsIncreased, pos, Puzzle.CartoonEffectsFontIndex);
            // Negating Vel makes this label move opposite to the first one.
            effect.Vel = -effect.Vel;
            timeIncreaseEffects.Add(effect);
        }

        /// <summary>
        /// Gives the combo count to the rotation helper, then passes whatever it leaves over to the
        /// image helper and then to the position helper. A missing helper ends the chain, so the
        /// helpers after it get no points.
        /// </summary>
        protected void IncreaseHelpers() 
        {
            if (this.puzzle.RotationHelper == null)
            {
                return;
            }

            int leftoverComboPoints = this.puzzle.RotationHelper.AcquireComboPoints(this.currentComboCount);

            if (this.puzzle.ImageHelper == null)
            {
                return;
            }
            leftoverComboPoints = this.puzzle.ImageHelper.AcquireComboPoints(leftoverComboPoints);

            if (this.puzzle.PositionHelper == null)
            {
                return;
            }
            this.puzzle.PositionHelper.AcquireComboPoints(leftoverComboPoints);
        }

        // XML Serialization/Deserialization
        public static ComboManager LoadFromDifficulty(string filename, Puzzle puzzle)
        {
            // An exception or a file that CanDeserialize rejects leaves comboMgr null, and the
            // difficulty-based constructor is used instead.
            ComboManager comboMgr = null;
            try
            {
                // Load the data
                StreamReader streamReader = new StreamReader(filename);
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                XmlReader reader = XmlReader.Create(streamReader, settings);
                // XmlSerializer needs the public parameterless constructor, and it reads only the
                // five public tuning properties; everything else is marked XmlIgnore.
                XmlSerializer serializer = new XmlSerializer(typeof(ComboManager));
                if (serializer.CanDeserialize(reader))
                {
                    comboMgr = serializer.Deserialize(reader) as ComboManager;
                    // Puzzle is marked XmlIgnore, so it has to be attached after deserializing.
                    comboMgr.Puzzle = puzzle;
                    // The first combo window is the file's MaxComboTime too.
                    comboMgr.nextResetComboTime = comboMgr.maxComboTime;
                }
                streamReader.Close();
            }
            catch (Exception)
            {
                comboMgr = null;
            }

            if (comboMgr == null)
            {
                comboMgr = new ComboManager(puzzle);
            }

            return comboMgr;
        }

        /// <summary>
        /// Writes the five tuning properties. Any exception is caught and dropped, so a failed save
        /// gives the caller no sign.
        /// </summary>
        public static void SaveToFile(string filename, ComboManager comboMgr)
        {
            try
            {
                // Save the Data
                StreamWriter streamWriter = new StreamWriter(filename);
                XmlSerializer serializer = new XmlSerializer(typeof(ComboManager));
                serializer.Serialize(streamWriter, comboMgr);
                streamWriter.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
