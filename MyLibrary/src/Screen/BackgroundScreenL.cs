using System;
using System.Linq;

using CalypsoHelper;
using ObneLin.GameStateManagement;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace MyLibrary.Screen
{
	/// <summary>
	/// Backdrop shared by the menus; the static ActiveLayout picks which scene is drawn, and other
	/// screens set it before showing.
	/// </summary>
	class BackgroundScreenL : BackgroundScreen
	{
		public enum Layout
		{
			TitleScreen,
			Librarian,
			NoLibrarian
		}

		public static Layout ActiveLayout = Layout.TitleScreen;

		//background textures
		Texture2D rileyHeadTexture;
		Texture2D rileyBodyTexture;
		Texture2D deskTexture;
		Texture2D logoTexture;

		//head-bob drawing calculations
		TimeSpan headBobCycle = new TimeSpan(0, 0, 0, 2);
		/// <summary>
		/// Bob amplitude as a fraction of screen height, computed once at construction.
		/// </summary>
		double headBobMultiplier = Functions.PercentOfHeight(0.002f);
		protected double headBobY;

		public override void LoadContent()
		{
			base.LoadContent();
			deskTexture = Content.Load<Texture2D>("Textures/desk");
			rileyBodyTexture = Content.Load<Texture2D>("Textures/rileyBody");
			rileyHeadTexture = Content.Load<Texture2D>("Textures/rileyHead");
			logoTexture = Content.Load<Texture2D>("Textures/logo");
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus,
			bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			//calculate headBobY
			headBobY = Math.Sin(gameTime.TotalGameTime.TotalMilliseconds /
				(.5 * headBobCycle.TotalMilliseconds) * Math.PI) * headBobMultiplier;
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			// Fixed pixel anchors for the scene layout.
			int screenX = 629, screenY = 480, riley_x_offset = -40;

			ScreenManager.SpriteBatch.Begin();

			if (ActiveLayout == Layout.TitleScreen)
			{
				//draw the desk in the bottom corner
				DrawFunctions.Draw(deskTexture, screenX + 400, screenY + 200, 1f);
			}

			else
			{
				if (ActiveLayout == Layout.Librarian)
				{
					//body
					DrawFunctions.Draw(ScreenManager.SpriteBatch, rileyBodyTexture, new Vector2(
						screenX + riley_x_offset + 457, 404 + (float)(headBobY * .75)));

					//head
					DrawFunctions.Draw(ScreenManager.SpriteBatch, rileyHeadTexture, new Vector2(
						screenX + riley_x_offset + 590, 62 + (float)headBobY));
				}

				//based on where we're looking at the desk from, I don't think there should need
				//to be an x-offset, but too late with all this scaling to mess anything else
				//up, so...
				DrawFunctions.Draw(deskTexture, screenX, screenY, 1);
			}

			//the logo, if applicable
			if (ActiveLayout == Layout.TitleScreen)
			{
				DrawFunctions.Draw(logoTexture, screenX + 480, screenY + 245, .55f);
			}

			ScreenManager.SpriteBatch.End();
		}
	}
}
