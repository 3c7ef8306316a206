/*
 * Draws the in-play overlay: a digital countdown of the puzzle's remaining time, an analog watch
 * whose seconds hand tracks the current combo time, and up and down arrow buttons. The owning code
 * hands in the puzzle through the write-only Puzzle property; Update reads it each frame and
 * Deactivate clears it. Arrow presses and the gamepad Start button are turned into events
 * (previous row, next row, show in-game menu) for the owning code to handle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using GUI2D;
using PuzzleSetupInfo;
using Audio;
using PuzzleWorldMenu;

namespace PuzzleGame
{
	public class GameScreen : GUI2D.Screen
	{
		/// <summary>
		/// Shows whole minutes and seconds of the puzzle's remaining time as "mm:ss".
		/// </summary>
		GUI2D.TextLabel gameTimer;
		/// <summary>
		/// Shows two digits of hundredths of a second, drawn just right of gameTimer at an offset
		/// of (0.035, 0.002).
		/// </summary>
		GUI2D.TextLabel gameTimerMsecs;
		AnalogWatchControl watchControl;
		Puzzle puzzle;

#region Public Properties
		public Puzzle Puzzle
		{
			set
			{
				puzzle = value;
			}
		}

#endregion

#region Events
		public event OnInGameEvent ShowInGameMenuEvent;
		public event OnInGameEvent ShowPreviousRowOfPiecesEvent;
		public event OnInGameEvent ShowNextRowOfPiecesEvent;
#endregion
		
#region Constructor
		public GameScreen(ContentManager content,
			GraphicsDevice graphics,
			SpriteBatch spriteBatch,
			InputManager inputManager,
			Rectangle rect)
		: base(content,graphics,spriteBatch,inputManager,rect,"Game Screen")
		{
			Color timerColor = new Color(42,50,50);
			Vector2 gameTimerPos = new Vector2(0.252f,0.128f);
			Vector2 gameTimerMsecsPos = gameTimerPos + new Vector2(0.035f,0.002f);
			
			gameTimer = new TextLabel(this,"Fonts/TimerFont","00:00",timerColor,gameTimerPos);
			base.AddControl(gameTimer);
			
			gameTimerMsecs = new TextLabel(this,"Fonts/TimerMsecsFont","00",timerColor,gameTimerMsecsPos);
			base.AddControl(gameTimerMsecs);

			// Update sets this watch's Seconds from the puzzle's combo time every frame.
			watchControl = new AnalogWatchControl(this,new Vector2(0.275f,0.111f),"GameObjects/watch_hand_hours", "GameObjects/watch_hand_minutes","GameObjects/watch_hand_seconds",  new Vector2(7.0f,4.0f),new Vector2(5.0f,4.0f),new Vector2(3.0f,17.0f));
			watchControl.UpdateSecondsOnTime = false;
			base.AddControl(watchControl);
			
			string[] upBtnImageNames = { "Buttons/Arrow_Up_Normal", "Buttons/Arrow_Up_Focused", "Buttons/Arrow_Up_Pressed" };
			Button moveControlUpBtn = new Button(this,upBtnImageNames, new Vector2(0.95f,0.85f));
			base.AddControl(moveControlUpBtn);
			moveControlUpBtn.ButtonPressedEvent += OnPreviousRowButtonPressed;
			
			string[] downBtnImageNames = { "Buttons/Arrow_Down_Normal", "Buttons/Arrow_Down_Focused", "Buttons/Arrow_Down_Pressed" };
			Button moveControlDownBtn = new Button(this,downBtnImageNames, new Vector2(0.95f,0.9f));
			base.AddControl(moveControlDownBtn);
			moveControlDownBtn.ButtonPressedEvent += OnNextRowButtonPressed;

		}

#endregion
		
#region Public Methods
		
		public override void Activate()
		{
			base.Activate();

		}
		
		public override void Deactivate()
		{
			// Clearing the puzzle stops Update from touching the timer labels and the watch until
			// Puzzle is assigned again.
			puzzle = null;
			
			base.Deactivate();
		}
				
		public override void Update(float elapsedInSecs)
		{
			base.Update(elapsedInSecs);
			
			if (puzzle != null)
			{
				// Example: 125.5 s remaining gives timeAsInt 125, so secs1 = 5, secs10 = (125 %
				// 60) / 10 = 0, mins1 = 2 and mins10 = 0, producing "02:05".
				int timeAsInt = (int)puzzle.TimeRemaining;
				int secs1 = timeAsInt % 10;
				int secs10 = (timeAsInt % 60)/10;
				int mins1 = (timeAsInt/60) % 10;
				int mins10 = (timeAsInt/60)/10;
				string timerString = mins10.ToString() + mins1.ToString() + ":" + secs10.ToString() + secs1.ToString();
				
				gameTimer.Text = timerString;
				
				// Continuing the example, 125.5 * 100 = 12550, and 12550 % 100 = 50, so the
				// hundredths label reads "50".
				int timeAsIntMSecs = (int)(puzzle.TimeRemaining*100) % 100;
				int msecs1 = timeAsIntMSecs % 10;
				int msecs10 = (timeAsIntMSecs)/10;
				string timerMsecsString = msecs10.ToString() + msecs1.ToString();
				
				gameTimerMsecs.Text = timerMsecsString;
				
				// update watch
				watchControl.Seconds = 60.0f-puzzle.CurrentComboTime;
				
				// flash the seconds hand if this combo.
				if (puzzle.CurrentComboTime > 0.0f)
				{
					// Red is fixed at 1, while green and blue are 0.025 times the combo time. A
					// combo time of 10 s gives (1, 0.25, 0.25), a strong red, and 40 s or more
					// reaches white. The hand's Seconds value meanwhile is 60 minus the combo
					// time. When no combo is running, the mask is plain white.
					watchControl.SecondsHandMask = new Color(1.0f,0.025f*puzzle.CurrentComboTime, 0.025f*puzzle.CurrentComboTime);	
				}
				else
				{
					watchControl.SecondsHandMask = Color.White;	
				}
			}
			
		}
		
		protected override void RegisterCallbacks()
		{
			base.RegisterCallbacks();
			// Start-button handling is added on top of the base registrations and is removed first
			// in UnregisterCallbacks, before the base unregisters its own.
			InputManager.StartGamePadButtonReleasedEvent += this.OnStartGamePadButtonReleased;
		}
		
		protected override void UnregisterCallbacks()
		{
			InputManager.StartGamePadButtonReleasedEvent -= this.OnStartGamePadButtonReleased;
			base.UnregisterCallbacks();
		}
		
		/// <summary>
		/// Left empty so that the base Screen's handling of this event does not run for this
		/// screen.
		/// </summary>
		public override void OnGamePadUpdateEvent(object sender, GamePadEventArgs args)
		{
			// override this so we dont actually do anything here
		}
		
		
		public virtual void OnStartGamePadButtonReleased(object sender, GamePadEventArgs args)
		{
			if (ShowInGameMenuEvent != null)
			{
				ShowInGameMenuEvent(this,null);
			}	
		}
		
		/// <summary>
		/// Raises the same ShowInGameMenuEvent as the gamepad Start button.
		/// </summary>
		public void OnMenuButtonPressed(object sender, EventArgs args)
		{
			if (ShowInGameMenuEvent != null)
			{
				ShowInGameMenuEvent(this,null);
			}
		}
		
		public void OnPreviousRowButtonPressed(object sender, EventArgs args)
		{
			// The up arrow raises ShowPreviousRowOfPiecesEvent and the down arrow raises
			// ShowNextRowOfPiecesEvent, both with null EventArgs.
			if (ShowPreviousRowOfPiecesEvent != null)
			{
				ShowPreviousRowOfPiecesEvent(this, null);
			}
		}
		
		public void OnNextRowButtonPressed(object sender, EventArgs args)
		{
			if (ShowNextRowOfPiecesEvent != null)
			{
				ShowNextRowOfPiecesEvent(this,null);	
			}
		}
#endregion
	}
}
