/*
 * Names the sound cues controls play by default; every getter returns the same cue name, so all
 * default sounds are one cue.
 */
using System;

namespace GUI2D
{
    public class GUIDefaultSounds
    {
        public static String DefaultCue
        {
            get
            {
                return "Click";
            }
        }

        public static String ButtonPressCue
        {
            get
            {
                return "Click";
            }
        }

        public static String ListBoxSelectionChange
        {
            get
            {
                return "Click";
            }
        }

        public static String SliderValueChange
        {
            get
            {
                return "Click";
            }
        }
    }
}
