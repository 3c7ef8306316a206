using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using PuzzleSetupInfo;

namespace PuzzleGame
{
	// a class to help identify the tutorial image properties by its position and texture
	public struct TutorialImagePosPair
	{
		// the image
		public Texture2D image;
		
		// the position of the image in the tutorial screen
		public Vector2 pos;
		
		public TutorialImagePosPair(Texture2D image, Vector2 pos)
		{
			this.image = image;
			this.pos = pos;
		}
	}

	// The class to show a puzzle tutorial before starting the puzzle
	public class TutorialScreen : InGameScreen 
	{
		// the puzzle to be showed in the tutorial
		private Puzzle puzzle;
		
		// the label where the tutorial text is shown
		private GUI2D.TextLabel tutorialTextLabel;
		
		// the list of textures shown with tutorial text
		private List<TutorialImagePosPair> tutorialImages;
		
		// the event called when user touchs the ok button in the puzzle and takes him forth to game
		public event OnInGameEvent	QuitTutorialScreen;

		// the puzzle property access method
		public Puzzle Puzzle
		{
			get{ return this.puzzle; }
			
			set{ puzzle=value; }
		}

		// the text of the puzzle
		public string Text
		{
			get{ return tutorialTextLabel.Text; }
			
			set
			{
				// Null text is stored as an empty string, so the label never holds null.
				if (value != null)
				{
					tutorialTextLabel.Text = value;
				}
				else
				{
					tutorialTextLabel.Text = "";
				}
			}
		}	
		
		// return the texture this tutorial has
		public List<TutorialImagePosPair> TutorialImages
		{
			get{ return this.tutorialImages; }
			
			set{ this.tutorialImages = value; }
		}
		
		public TutorialScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, GUI2D.InputManager inputManager,
										Rectangle rect)
			:base(content, graphics, spriteBatch, inputManager, rect, "Puzzle Lost")
		{
			Vector2 textPos = new Vector2(0.2f, 0.104f);
			Vector2 okButtonPos = new Vector2(0.45f, 0.72f);
			
			tutorialTextLabel = new GUI2D.TextLabel(this, "Fonts/TutorialFont", "This text shouldn't be here!", Color.Black, textPos);
			AddControl(tutorialTextLabel);
			
			// buttons with normal resources
			string[] okButtonResNorm = new string[3] { (PuzzleSetupInfo.LanguageHelper.Language != PuzzleSetupInfo.Language.Spanish ?
														"Buttons/en/Ok_Normal" : "Buttons/es/Ok_Normal") ,
														(PuzzleSetupInfo.LanguageHelper.Language != PuzzleSetupInfo.Language.Spanish ?
														"Buttons/en/Ok_Focused" : "Buttons/es/Ok_Focused"),
														(PuzzleSetupInfo.LanguageHelper.Language != PuzzleSetupInfo.Language.Spanish ?
														"Buttons/en/Ok_Pressed" : "Buttons/es/Ok_Pressed") };
			GUI2D.Button okButton = new GUI2D.Button(this, okButtonResNorm, okButtonPos);
			AddControl(okButton);
			
			okButton.ButtonPressedEvent += new GUI2D.OnButtonPressed(OnOk);
		}

		public override void LoadResources()
		{
			BackgroundImage = ContentManager.Load<Texture2D>("Windows/TutorialBackground");
			
			base.LoadResources();
		}
		
		public override void Activate()
		{
			base.Activate();
			
			this.FocusDefaultButton();
		}
		
		/// <summary>
		/// Draws background and controls first, then the images on top, all inside one sprite batch
		/// begin/end pair.
		/// </summary>
		public override void Render(float elapsedInSecs)
		{
			SpriteBatch.Begin();
			RenderBackground(elapsedInSecs);
			
			foreach (GUI2D.IControl control in Controls)
			{
				control.Render(elapsedInSecs);
			}
			
			// if at least an image is to be shown with the tutorial text then show also that set of images
			if (tutorialImages != null)
			{
				foreach (TutorialImagePosPair imagePair in tutorialImages)
				{
					// Image positions are fractions of the window, offset by its origin; 0.5 in a
					// 1280 px wide window at X 0 gives x 640.
					int x = WindowRect.X + (int)(WindowRect.Width * imagePair.pos.X);
					int y = WindowRect.Y + (int)(WindowRect.Height * imagePair.pos.Y);
					int width = imagePair.image.Width;
					int height = imagePair.image.Height;
					
					// fit image into 1 tutorial line, that has a height of 40 px
					if (height > 40)
					{
						float reducingFactor = 40.0f / height;
						height = 40;
						width = (int)Math.Round(reducingFactor*width);
					}
					
					SpriteBatch.Draw(imagePair.image, new Rectangle(x, y, width, height), Color.White);
				}
			}
			
			SpriteBatch.End();
		}
		
		////////////// BUTTON EVENTS ///////////////////////
		public void OnOk(object sender, EventArgs args)
		{
			if (QuitTutorialScreen != null)
			{
				QuitTutorialScreen(this, null);
			}
		}
		////////////////////////////////////////////////////
	}
}
