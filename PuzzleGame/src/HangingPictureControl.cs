/*
 * A non-focusable control that draws a picture scaled to fit a box while keeping its aspect ratio,
 * rotated about its top-left corner, with a pin texture drawn on top. Its position is a fraction
 * of the screen's window rectangle, and its size is in pixels. The pin is loaded in LoadResources,
 * while the picture is assigned from outside through Image and cleared on Deactivate.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using PuzzleSetupInfo;
using GUI2D;

namespace PuzzleGame
{
	/// <summary>
	/// The hanging picture control
	/// </summary>
	public class HangingPictureControl : BasicControl
	{
	#region Members
		/// <summary>
		/// These are about 180/pi and pi/180. The angle is stored in radians and converted on each
		/// access of RotationAngleInDegrees.
		/// </summary>
		private const float RadiansToDegreesConst = 57.29578f; // conversion
		private const float DegreesToRadiansConst = 0.0174532925f; // conversion
		string pinTextureName;
		Texture2D image;
		Texture2D pinTexture;
		Vector2 pos;
		Size size; //pixels
		float rotationAngle;
	#endregion
	
	#region Properties
		public Texture2D Image
		{
			get {return image;}
			set {image = value;}
		}
		
		public Texture2D PinTexture
		{
			get {return pinTexture;}
		}
		
		public Vector2 Pos
		{
			get { return pos; }
			set { pos = value; }
		}
		
		public Size Size
		{
			get { return size; }
			set { size = value; }
		}
		
		/// <summary>
		/// Example: setting 35 stores about 0.611 radians, which Render passes directly to
		/// SpriteBatch.Draw.
		/// </summary>
		public float RotationAngleInDegrees
		{
			get { return RadiansToDegreesConst*rotationAngle; }
			set { rotationAngle = DegreesToRadiansConst*value; }
		}
		
		/// <summary>
		/// Returning false makes the screens' focus loops, which give focus only to controls with
		/// this flag set, pass over this control.
		/// </summary>
		public override bool IterateOverItWithTheGamePad
		{
			get {return false;}		
		}
	#endregion
	
	#region Constructor
		public HangingPictureControl(Screen screen, string pinImageName, Vector2 pos, Size pictureSize, float rotationAngleInDegrees) : base(screen)
		{
			pinTextureName = pinImageName;
			this.pos = pos;
			this.size = pictureSize;
			RotationAngleInDegrees = rotationAngleInDegrees;
		}
	#endregion
	
	#region Load Resources
		/// <summary>
		/// This function imports resources and must be called before the class is used.
		/// </summary>
		public override void LoadResources()
		{
			// Only the pin is loaded here; the picture itself comes in through the Image property.
			pinTexture = screen.ContentManager.Load<Texture2D>(pinTextureName);
		}
	#endregion
	#region Activate, Deactivate
		public override void Activate()
		{
			active = true;
			RegisterCallbacks();
		}
		
		public override void Deactivate()
		{
			UnregisterCallbacks();
			// Dropping the image makes Render draw nothing until a new image is assigned.
			image = null;
			active = false;
		}
	#endregion
		
	#region Render Update
		/// <summary>
		/// Draws through the screen's SpriteBatch without calling Begin or End, so it must be
		/// called while that batch is open.
		/// </summary>
		public override void Render(float elapsedInSecs)
		{
			if (image == null)
				return;
			
			// determining image width and height
			int X = screen.WindowRect.X + (int)System.Math.Round(screen.WindowRect.Width*pos.X);
			int Y = screen.WindowRect.Y + (int)System.Math.Round(screen.WindowRect.Height*pos.Y);
			
			// Fit example: a 300x200 image (ratio 1.5) in a 150x120 box (ratio 1.25) is wider than
			// the box, so it becomes 150x100. A 200x300 image (ratio about 0.667) becomes
			// (int)(120 * 0.667) = 80 wide and 120 high.
			float windowAspectRatio = (float)image.Width/image.Height;
			float guiAspectRatio = (float)size.Width/size.Height;
			
			int finalWidth = (windowAspectRatio > guiAspectRatio ? size.Width : (int)(size.Height*(windowAspectRatio)));
			int finalHeight = (windowAspectRatio > guiAspectRatio ? (int)(size.Width/windowAspectRatio) : size.Height);
			
			Rectangle rect = new Rectangle(X,Y,finalWidth,finalHeight);
			// The origin is Vector2.Zero, so the picture turns about its top-left corner; the pin
			// is then drawn unrotated at that corner, 5 pixels higher, at its own texture size.
			screen.SpriteBatch.Draw(image,rect,null,Color.White,rotationAngle,Vector2.Zero,SpriteEffects.None,0.0f);
			
			// draw the pin
			Rectangle pinRect = new Rectangle(X,Y-5,pinTexture.Width,pinTexture.Height);
			screen.SpriteBatch.Draw(pinTexture,pinRect,Color.White);
		}
		
		public override void Update(float elapsedInSecs)
		{
		}
	#endregion
		
	#region Focus
		public override void GainFocus()
		{
			focused = true;
		}

		
		public override void LoseFocus()
		{
			focused = false;
		}
	#endregion
		
		public override void RegisterCallbacks()
		{
		}
		
		public override void UnregisterCallbacks()
		{
		}
	}
}
