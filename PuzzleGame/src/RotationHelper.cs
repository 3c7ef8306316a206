/*
 * Helper that, for 20 seconds after it is triggered, tints the grabbed piece with a pulsing red
 * colour while the piece's orientation is not 0. It needs 15 points. It is triggered either by a
 * click through the base class or by releasing X with the left shoulder flag set while no piece is
 * grabbed. The base constructor already calls this class's RegisterCallbacks override, so the
 * gamepad handler is subscribed before this constructor body runs.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GUI2D;


namespace PuzzleGame
{
	/// <summary>
	/// This class extends the helper implementing the Rotation Helper. It overrides update, trigger and paint methods at least
	/// and uses events to register when a piece is correctly placed.
	/// </summary>
	public class RotationHelper : PuzzleHelper
	{
		public override float HelperDuration
		{
			get { return 20.0f; }
		}

		public RotationHelper( Puzzle puzzle ) : base( puzzle )
		{
			TotalSize = 15;
			texture = puzzle.SetupInfo.Game.Content.Load<Texture2D>( @"Helpers/RotateHelper" );
			backgroundText = puzzle.SetupInfo.Game.Content.Load<Texture2D>( @"Helpers/RotateHelperBackground" );
			pos = new Vector2( 90, 500 );

			buttonTexture = puzzle.SetupInfo.Game.Content.Load<Texture2D>( @"XboxButtons/xboxControllerButtonX" );
			highlightedMask = new Color( 128, 128, 255 );
		}

		public override void RegisterCallbacks( bool register )
		{
			base.RegisterCallbacks( register );
			if ( register ) puzzle.SetupInfo.InputManager.XGamePadButtonReleasedEvent += new OnGamePadEvent( OnXGamePadButtonReleased );
			else puzzle.SetupInfo.InputManager.XGamePadButtonReleasedEvent -= new OnGamePadEvent( OnXGamePadButtonReleased );
		}

		public override void Update( float elapsedInSecs )
		{
			timeRemaining -= elapsedInSecs;
			if ( timeRemaining < 0 )
			{
				timeRemaining = -1;
				return;
			}

			Color newMask = Color.White;
			if ( ( timeRemaining >= 0 ) && ( puzzle.MovingPiece != null ) && ( puzzle.MovingPiece.Orientation != 0 ) )
			{
				float seconds = (float)Math.Floor( timeRemaining );
				float frac = timeRemaining - seconds;
				// Pulse within each second: frac 0.8 gives (0.8, 0.4, 0.4) and frac 0.3 gives
				// (0.7, 0.35, 0.35). Both branches give (0.5, 0.25, 0.25) at frac 0.5 and (1, 0.5,
				// 0.5) at a whole second.
				if ( frac > 0.5f )
						newMask = new Color( new Vector3(  frac, 0.5f*frac, 0.5f*frac ) );
				else	newMask = new Color( new Vector3(1-frac, 0.5f-0.5f*frac, 0.5f-0.5f*frac) );
			}
			puzzle.MovingPieceMask = newMask;
		}

		public void OnXGamePadButtonReleased( object sender, GamePadEventArgs args )
		{
			if ( puzzle.MovingPiece == null && args.leftShoulder )
			{
				if( this.Points == TotalSize )
						TriggerHelper();
			}
		}
	}
}
