/*
 * Shows one nation's name as 3D text that types itself in and out letter by letter as the item
 * gains and loses focus or selection. GainFocus, LoseFocus, Select and Deselect only move State
 * between NationProfileState values. Update advances the timer and letter count for the two
 * showing states, and Render picks a draw style from the current state. Every state change goes
 * through the State setter, which resets the timer, so Update has to keep being called for
 * ShowingUp and ShowingDown to finish. All drawing is handed to a Text3DRenderManager with the
 * item's Pos and the given camera.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using PuzzleSetupInfo;
using WoGShared.Graphics;
using GUI2D;

namespace PuzzleWorldMenu
{
    public class NationItem
    {
        /// <summary>
        /// Static, so one value is shared by every NationItem instance.
        /// </summary>
        private static Effect basicColorEffect = null;
        public static Effect BasicColorEffect { get { return NationItem.basicColorEffect; } set { NationItem.basicColorEffect = value; } }

        public Nation Nation { get { return nation; } internal set { nation = value; } }
        public string Name { get { return name; } internal set { name = value; } }
        public NationProfileState State
        {
            get
            {
                return state;
            }

            set 
            {
                // Setting the state it already has is ignored, so the timer keeps running; only a
                // real change resets timeInState to zero.
                if ( state != value )
                {
                    state = value;
                    timeInState = 0f;
                    // Entering ShowingUp always restarts typing from zero letters, even when coming
                    // from a half-shown ShowingDown.
                    if( state == NationProfileState.ShowingUp )
                        numLettersToShow = 0;
                }
            }
        }
        public Microsoft.Xna.Framework.Vector3 Pos { get { return pos; } internal set { pos = value; } }
        public float TimeInState { get { return timeInState; } }
        public bool IsFocused { get { return ( state == NationProfileState.ShowingUp || state == NationProfileState.Focused ); } }
        public bool IsSelected { get { return ( state == NationProfileState.Selected ); } }
        public bool IsSelectable { get { return ( state != NationProfileState.Inactive && state != NationProfileState.NotSelectable ); } }
        
        private Nation nation;
        private string name;
        /// <summary>
        /// Starts at the enum's zero value, since the constructor sets only nation and name.
        /// </summary>
        private NationProfileState state;
        private Microsoft.Xna.Framework.Vector3 pos = Microsoft.Xna.Framework.Vector3.Zero;
        private float timeInState;

        /// <summary>
        /// Letters of name drawn in the showing states; kept between 0 and name.Length so the
        /// Substring in RenderShowing stays in range.
        /// </summary>
        private int numLettersToShow;
        /// <summary>
        /// Seconds per letter: at 0.05, a 5-letter name is fully typed after 0.25 s of ShowingUp.
        /// </summary>
        private float timeToShowANewLetter = 0.05f;

        public NationItem( Nation nation, string name )
        {
            this.nation = nation;
            this.name = name;
        }

        public void Update( float elapsedInSecs )
        {
            timeInState += elapsedInSecs;
            switch( state )
            {
                case NationProfileState.ShowingUp:
                    {
                        // Derived from the total time in the state rather than counted per frame,
                        // so a long frame can reveal several letters at once; for example 0.12 s
                        // gives (int)(0.12 / 0.05) = 2 letters.
                        numLettersToShow = (int)( timeInState / timeToShowANewLetter );
                        // Clamping keeps Substring in range; the switch to Focused also resets
                        // the timer.
                        if( numLettersToShow >= this.name.Length )
                        {
                            numLettersToShow = this.name.Length;
                            this.State = NationProfileState.Focused;
                        }
                    }
                    break;
                case NationProfileState.ShowingDown:
                    {
                        // ShowingDown removes at most one letter per update however long the frame
                        // was, unlike the letter count in ShowingUp.
                        if( numLettersToShow == 0 )
                            this.State = NationProfileState.Unselected;
                        else
                        {
                            // Subtracting one step instead of zeroing keeps leftover time: with
                            // 0.07 s accumulated, one letter goes and 0.02 s carries over to the
                            // next check.
                            if( timeInState > timeToShowANewLetter )
                            {
                                numLettersToShow--;
                                timeInState -= timeToShowANewLetter;
                            }
                        }
                    }
                    break;
            }

        }

        public void Render( float elapsedInSecs, GraphicsDevice graphics, Text3DRenderManager textRenderMgr, SpriteFont font, BaseCamera camera )
        {
            // Focused and FocusedAndSelected draw the full name in white, Selected draws it in
            // red, both showing states draw only the current prefix, and the remaining states draw
            // nothing.
            switch( state )
            {
                case NationProfileState.Focused:
                    RenderFocused( graphics, textRenderMgr, font, camera );
                    break;
                case NationProfileState.Selected:
                    RenderSelected( graphics, textRenderMgr, font, camera );
                    break;
                case NationProfileState.FocusedAndSelected:
                    RenderFocused( graphics, textRenderMgr, font, camera );
                    break;
                case NationProfileState.ShowingUp:
                    RenderShowing( graphics, textRenderMgr, font, camera );
                    break;
                case NationProfileState.ShowingDown:
                    RenderShowing( graphics, textRenderMgr, font, camera );
                    break;
                default: // Inactive, Unselected, NotSelectable
                    break;
            }
        }

        /// <summary>
        /// Focusing while ShowingDown restarts typing from zero letters, not from the letters still
        /// shown.
        /// </summary>
        public void GainFocus()
        {
            // States not listed, such as ShowingUp or Focused, are left unchanged, so repeated
            // focus calls do not restart the typing.
            switch( state )
            {
                case NationProfileState.Selected:
                    State = NationProfileState.FocusedAndSelected;
                    break;
                case NationProfileState.Unselected:
                    State = NationProfileState.ShowingUp;
                    break;
                case NationProfileState.ShowingDown:
                    State = NationProfileState.ShowingUp;
                    break;
            }
        }

        public void LoseFocus()
        {
            // An item still typing in starts fading from however many letters it has reached,
            // because entering ShowingDown does not reset the count.
            switch( state )
            {
                case NationProfileState.FocusedAndSelected:
                    State = NationProfileState.Selected;
                    break;
                case NationProfileState.Focused:
                    State = NationProfileState.ShowingDown;
                    break;
                case NationProfileState.ShowingUp:
                    State = NationProfileState.ShowingDown;
                    break;
            }
        }

        /// <summary>
        /// Any state other than Focused, Inactive or NotSelectable, including Unselected and the showing
        /// ones, becomes Selected directly.
        /// </summary>
        public void Select()
        {
            switch( state )
            {
                case NationProfileState.Focused:
                    State = NationProfileState.FocusedAndSelected;
                    break;
                // Inactive and NotSelectable ignore selection, matching IsSelectable being false
                // for them.
                case NationProfileState.Inactive:
                    break;
                case NationProfileState.NotSelectable:
                    break;
                default:
                    State = NationProfileState.Selected;
                    break;
            }
        }

        /// <summary>
        /// An unfocused selected item fades out; a focused one stays fully shown as Focused.
        /// </summary>
        public void Deselect()
        {
            switch( state )
            {
                case NationProfileState.Selected:
                    State = NationProfileState.ShowingDown;
                    break;
                case NationProfileState.FocusedAndSelected:
                    State = NationProfileState.Focused;
                    break;
            }
        }

        private void RenderFocused(GraphicsDevice graphics, Text3DRenderManager textRenderMgr, SpriteFont font, BaseCamera camera)
        {
            textRenderMgr.RenderText( new Text3DDescriptor( name, pos, font , Microsoft.Xna.Framework.Graphics.Color.White, camera ) );
        }

        private void RenderSelected(GraphicsDevice graphics, Text3DRenderManager textRenderMgr, SpriteFont font, BaseCamera camera)
        {
            textRenderMgr.RenderText( new Text3DDescriptor( name, pos, font, Microsoft.Xna.Framework.Graphics.Color.Red, camera ) );
        }

        private void RenderShowing(GraphicsDevice graphics, Text3DRenderManager textRenderMgr, SpriteFont font, BaseCamera camera)
        {
            // Shows the first numLettersToShow letters; at 0 it draws an empty string.
            string subString = name.Substring( 0, numLettersToShow );
            textRenderMgr.RenderText( new Text3DDescriptor( subString, pos, font, Microsoft.Xna.Framework.Graphics.Color.White, camera ) );
        }
    }
}
