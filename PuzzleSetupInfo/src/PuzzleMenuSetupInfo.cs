/*
 * Bundles the content, graphics, sprite batch, input and screen size that menu screens share,
 * together with the profile manager that leads to the player's progress. The constructor sets
 * every field, and only the profile manager and the next screen can change afterward. Screens
 * write NextScreen to pass control on. ActiveProfile is read through the manager on each access
 * rather than stored, so it always follows the current manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using GUI2D;

namespace PuzzleSetupInfo
{
	public delegate void XboxProfileManagerDelegate(object sender);

	/// <summary>
	/// Owns saving and the active profile; PlayerProfile calls back into it to save and to check
	/// the trial state.
	/// </summary>
	public interface IProfileManager
	{
		PlayerProfile ActiveProfile { get; }		

		/// <summary>
		/// Read by PlayerProfile.HasFinishedStoryMode: when true, only African nations must be
		/// finished for story mode to count as done.
		/// </summary>
		bool IsTrialVersion { get; }

		/// <summary>
		/// PlayerProfile.SaveProfile only forwards to this call, so the manager decides what is
		/// written.
		/// </summary>
		void SaveToFile();		
	}
    
    /// <summary>
    /// Shared setup handed between menu screens; NextScreen tells the owner which screen to show
    /// next.
    /// </summary>
    public class PuzzleMenuSetupInfo
    {
        ContentManager contentManager;
        GraphicsDevice graphicsDevice;
        SpriteBatch spriteBatch;
        InputManager inputManager;
        Size screenSize;

        IProfileManager profileManager;

        /// <summary>
        /// Holds the enum's default value until a screen assigns NextScreen.
        /// </summary>
        PuzzleMenuScreenType nextScreen;

        public ContentManager ContentManager
        {
            get { return contentManager; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDevice; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public InputManager InputManager
        {
            get { return inputManager; }
        }

        public Size ScreenSize
        {
            get { return screenSize; }
        }

        public IProfileManager ProfileManager
        {
            get { return profileManager; }
			// Can be replaced after construction, and ActiveProfile then reads from the new
			// manager.
			set { profileManager = value; }
        }

		public PlayerProfile ActiveProfile
		{
			// Throws when no profile manager is set.
			get { return profileManager.ActiveProfile; }
		}

        public PuzzleMenuScreenType NextScreen
        {
            get { return nextScreen; }
            set { nextScreen = value; }
        }

		public PuzzleMenuSetupInfo(ContentManager content, GraphicsDevice graphics,
			SpriteBatch spriteBatch, InputManager inputManager, Size screenSize,
			IProfileManager profileManager)
        {
            contentManager = content;
            graphicsDevice = graphics;
            this.spriteBatch = spriteBatch;
            this.inputManager = inputManager;
            this.screenSize = screenSize;
            this.profileManager = profileManager;
        }
    }
}
