/*
 * Reduced version of the reading screen that previews the first page of a fixed book named "test".
 * MiniLoad starts loading that book and loads the book texture from the caller's ContentManager.
 * MiniUpdate only honors the repaginate flag, and MiniDraw draws the right half of the book
 * texture with page 0 on it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ObneLin;
using ObneLin.GameStateManagement;
using CalypsoHelper;

namespace MyLibrary.Screen
{
    class MiniGameplayScreen : GameplayScreenL
    {
        public MiniGameplayScreen()
        {
            // bookFileName is static, so this also changes the book that any GameplayScreenL reads
            // until it is set again.
            bookFileName = "test";
        }

        public void MiniLoad(ContentManager content)
        {
            BookDataManager.PriorityLoad(bookFileName);
            bookTexture = content.Load<Texture2D>("Textures/bookTexture");
        }

        public void MiniUpdate(GameTime gameTime)
        {
            if (repaginateFlag)
            {
                repaginateFlag = false;
                BookDataManager.ForceRepaginate(bookFileName);
            }
        }

        public void MiniDraw()
        {
            int border = 10;
            // Source rectangle from border pixels left of the texture's middle to its right edge;
            // example: width 1000 gives x 490 and width 510.
            Rectangle imageSource = new Rectangle(bookTexture.Width / 2 - border, 0, bookTexture.Width / 2 + border, bookTexture.Height);

            ScreenManager.SpriteBatch.Begin();

            DrawFunctions.Draw(ScreenManager.SpriteBatch, bookTexture, new Vector2(Functions.PercentOfWidth(.5) - border, 0), imageSource, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            // Page 0 is drawn at the right-page position used by the full screen.
            DrawPage(0, Functions.PercentOfWidth(.53));
            
            ScreenManager.SpriteBatch.End();
        }
    }
}
