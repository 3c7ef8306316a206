/*
 * Shows a loading screen while a puzzle is being prepared, drawing it on demand rather than in the
 * regular render pass. The constructor builds the LoadingScreen and loads its resources.
 * StartLoading activates it and sets a localized label, UpdateProgress replaces the label and
 * redraws, and StopLoading deactivates it.
 */
#pragma warning disable 1591 // disable XML comment warnings

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GUI2D;
using PuzzleSetupInfo;

namespace PuzzleWorldMenu
{
    public class LoadingProgress
    {
        private LoadingScreen loadingScreen;
        public LoadingScreen LoadingScreen { get { return loadingScreen; } }

        public LoadingProgress(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch, InputManager inputManager, Rectangle rect)
        {
            loadingScreen = new LoadingScreen(content, graphics, spriteBatch, inputManager, rect);
            loadingScreen.LoadResources();
        }

        public void StartLoading(bool renderScreen)
        {
            loadingScreen.Activate();

			// Only Spanish gets a translated label; every other language falls back to English.
			loadingScreen.LoadingLabelText = (LanguageHelper.Language == Language.Spanish) ? "Cargando el puzzle..." : "Loading puzzle...";

            if (renderScreen)
                RenderLoadingScreen();
        }

		public void StopLoading()
		{
			loadingScreen.Deactivate();
		}

        public void UpdateProgress(string currentProgress)
        {
            loadingScreen.LoadingLabelText = currentProgress;
			RenderLoadingScreen();
        }

        private void RenderLoadingScreen()
        {
            if (loadingScreen != null)
            {
				// Clears, renders with zero elapsed time and presents the back buffer directly, so
				// each call puts one complete frame on screen by itself.
				loadingScreen.GraphicsDevice.Clear(Color.TransparentBlack);
                loadingScreen.Render(0.0f);
				loadingScreen.GraphicsDevice.Present();
            }
        }
    }
}

#pragma warning restore 1591 // re-enable XML comment warnings
