/*
 * Base screen for in-game screens. It adds a helper that draws a puzzle image 150 pixels tall at a
 * window-relative position and angle, and a method that gives focus to the first gamepad-navigable
 * control.
 */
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

namespace PuzzleGame
{
	public class InGameScreen: Screen
	{
		public InGameScreen(ContentManager content,
			GraphicsDevice graphics,
			SpriteBatch spriteBatch,
			InputManager inputManager,
			Rectangle rect,
			string screenName) 
		: base(content,graphics,spriteBatch,inputManager,rect,screenName)
		{
			
		}	
		
		public void RenderPuzzleImage(SpriteBatch spriteBatch, Texture2D image, Vector2 pos)
		{
			RenderPuzzleImage(spriteBatch, image, pos, 35.0f);
		}
		
		public void RenderPuzzleImage(SpriteBatch spriteBatch, Texture2D image, Vector2 pos, float angleInDegrees)
		{
			// Height is fixed at 150 px and width keeps the aspect ratio: a 600x400 image gives a
			// scale of 0.375, so it is drawn 225x150, rotated about its top-left corner.
			float baseScale = 150.0f/image.Height;
			
			float angle = angleInDegrees*0.0174532925f;
			int X = WindowRect.X + (int)(WindowRect.Width*pos.X);
			int Y = WindowRect.Y + (int)(WindowRect.Height*pos.Y);
			
			int width = (int)(image.Width*baseScale);
			
			Rectangle rect = new Rectangle(X,Y,width,150);
			spriteBatch.Draw(image,rect,null,Color.White,angle,new Vector2(0.0f,0.0f),SpriteEffects.None,0.0f);				
		}
		
		
		protected void FocusDefaultButton()
		{
			bool foundDefaultButton = false;
			for(int i = 0; i < Controls.Count; ++i)
			{
				if (Controls[i].IterateOverItWithTheGamePad && foundDefaultButton == false)
				{
					foundDefaultButton = true;
					Controls[i].GainFocus();
				}
				else if (Controls[i].Focus)
				{
					// Only controls that currently have focus are told to lose it; the first
					// navigable control takes focus whatever its previous state.
					Controls[i].LoseFocus();
				}
			}
		}

	}
}
