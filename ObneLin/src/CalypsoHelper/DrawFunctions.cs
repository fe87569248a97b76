/*
 * Wraps SpriteBatch and GraphicsDevice drawing so callers can place textures, text and vertices in
 * unscaled layout coordinates, which are multiplied by GameConstants' DisplayScale at draw time.
 * The short public overloads fill in defaults such as white, no rotation, a zero origin and scale
 * 1, and pass down to a few full-parameter methods; only those call the private Scale helpers,
 * convert the color and issue the actual draw. Overloads without a SpriteBatch use ScreenManager's
 * shared SpriteBatch and Font. The class keeps no state of its own and reads DisplayScale again on
 * every call, so a change to it applies to the next draw.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CalypsoHelper {
    public static class DrawFunctions {

        /// <summary>
        /// Each value is multiplied and cast to int, which truncates toward zero. At DisplayScale
        /// 1.5, (3, 5, 3, 3) becomes (4, 7, 4, 4). At 0.5, a width of 1 becomes 0 and the rectangle
        /// draws nothing, which ScaleMin avoids. Rectangle is a struct, so the caller's value is
        /// not changed.
        /// </summary>
        private static Rectangle Scale(Rectangle rectangle) {
            double displayScale = GameConstants.Instance().DisplayScale;

            rectangle.X = (int)(rectangle.X * displayScale);
            rectangle.Y = (int)(rectangle.Y * displayScale);

            rectangle.Width = (int)(rectangle.Width * displayScale);
            rectangle.Height = (int)(rectangle.Height * displayScale);

            return rectangle;
        }

        /// <summary>
        /// Same as Scale, but width and height never drop below 1, so thin bars and lines stay
        /// visible when shrunk. At DisplayScale 0.5, a width of 1 gives 0 and is clamped back to 1.
        /// </summary>
        private static Rectangle ScaleMin(Rectangle rectangle) {
            double displayScale = GameConstants.Instance().DisplayScale;

            rectangle.X = (int)(rectangle.X * displayScale);
            rectangle.Y = (int)(rectangle.Y * displayScale);

            rectangle.Width = Math.Max((int)(rectangle.Width * displayScale), 1);
            rectangle.Height = Math.Max((int)(rectangle.Height * displayScale), 1);

            return rectangle;
        }

        /// <summary>
        /// Snaps the position to whole pixels by truncating toward zero, not rounding. At
        /// DisplayScale 1.5, 10.7 gives 16.05 and becomes 16, and -3.4 gives -5.1 and becomes -5.
        /// The result is still a float vector.
        /// </summary>
        private static Vector2 ScaleRound(Vector2 position) {
            float displayScale = GameConstants.Instance().DisplayScale;

            position.X = (int)(position.X * displayScale);
            position.Y = (int)(position.Y * displayScale);

            return position;
        }

        /// <summary>
        /// Keeps the fractional part so a sprite can sit between pixels and move smoothly.
        /// </summary>
        private static Vector2 Scale(Vector2 position) {
            float displayScale = GameConstants.Instance().DisplayScale;

            position.X = position.X * displayScale;
            position.Y = position.Y * displayScale;

            return position;
        }

        /// <summary>
        /// Used both for a sprite's scale factor and for each vertex coordinate in
        /// DrawUserPrimitives.
        /// </summary>
        private static float Scale(float scale) {
            return scale * GameConstants.Instance().DisplayScale;
        }

        // Call these versions when you don't have a SpriteBatch handy.
        public static void Draw(Texture2D texture, int x, int y, float scale) {
            // Integer layout coordinates become a Vector2; scale still passes through the full
            // Draw, so DisplayScale is applied to it there.
            DrawFunctions.Draw(ObneLin.GameStateManagement.ScreenManager.SpriteBatch, texture, new Vector2(x, y), null, Color.White, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position) {
            DrawFunctions.Draw(spriteBatch, texture, position, Color.White);
        }

        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color) {
            DrawFunctions.Draw(spriteBatch, texture, position, null, color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
        }

        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Rectangle rectangle, Color color) {
            DrawFunctions.Draw(spriteBatch, texture, rectangle, color, false);
        }

        /// <summary>
        /// With forceMinSize the rectangle goes through ScaleMin, so a 1-pixel edge survives a
        /// DisplayScale below 1. Otherwise it goes through Scale and may shrink to zero size.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Rectangle rectangle, Color color, bool forceMinSize) {
            Rectangle scaledRectangle;

            if (forceMinSize) {
                scaledRectangle = ScaleMin(rectangle);
            } else {
                scaledRectangle = Scale(rectangle);
            }

            // Converts straight alpha to premultiplied by multiplying RGB by alpha. For example,
            // red at alpha 128 becomes roughly (128, 0, 0, 128), which blends as half-transparent
            // red.
            color = Color.FromNonPremultiplied(color.ToVector4());
            spriteBatch.Draw(texture, scaledRectangle, color);
        }

        /// <summary>
        /// Draws a textured quad
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) {
            // Position and scale are both multiplied by DisplayScale, but the origin and source
            // rectangle are not. They are in texture pixels and SpriteBatch applies the scale to
            // them, so the pivot stays on the same texel.
            Vector2 scaledPosition = Scale(position);
            float scaledScale = Scale(scale);

            color = Color.FromNonPremultiplied(color.ToVector4());
            spriteBatch.Draw(texture, scaledPosition, sourceRectangle, color, rotation, origin, scaledScale, effects, layerDepth);
        }

        public static void DrawFullScreen(SpriteBatch spriteBatch, Texture2D texture) {
            // The scale is the actual width over the texture width, so the texture fills the
            // width. Height follows the texture's aspect ratio and may crop or leave bars.
            // DrawCentered multiplies by DisplayScale, so the actual sizes are divided by it here.
            float displayScale = GameConstants.Instance().DisplayScale;
            // Example with ActualScreenWidth 1280, ActualScreenHeight 720, DisplayScale 2 and a
            // 640-wide texture: the position is (320, 180) and the scale is 1280 / 640 / 2 = 1.
            // Draw then doubles both, giving a center of (640, 360) and a scale of 2, so the
            // texture spans 1280 pixels. The halving of the screen sizes is integer division.
            DrawFunctions.DrawCentered(spriteBatch, texture, new Vector2(GameConstants.Instance().ActualScreenWidth / 2, GameConstants.Instance().ActualScreenHeight / 2) / displayScale, Color.White, (float)GameConstants.Instance().ActualScreenWidth / texture.Width / displayScale);
        }

        // Call these versions when you don't have a SpriteBatch handy.
        public static void DrawCentered(Texture2D texture, int x, int y, float scale) {
            // The x and y values are the spot where the texture's center lands, in unscaled
            // coordinates.
            DrawFunctions.DrawCentered(ObneLin.GameStateManagement.ScreenManager.SpriteBatch, texture, new Vector2(x, y), Color.White, scale);
        }

        public static void DrawCentered(SpriteBatch spriteBatch, Texture2D texture, Vector2 position) {
            DrawFunctions.DrawCentered(spriteBatch, texture, position, Color.White, 1f);
        }

        public static void DrawCentered(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color) {
            DrawFunctions.DrawCentered(spriteBatch, texture, position, color, 1f);
        }

        public static void DrawCentered(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color, float scale) {
            DrawFunctions.DrawCentered(spriteBatch, texture, position, color, 0, scale);
        }

        /// <summary>
        /// If you just want to draw it in a custom way
        /// </summary>
        public static void DrawCentered(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color, float rotation, float scale) {
            // The origin is the texture's center, found with integer division, so a 101-pixel-wide
            // texture pivots at 50. Position therefore names the center, and rotation turns the
            // texture about it.
            DrawFunctions.Draw(spriteBatch, texture, position, null, color, rotation, new Vector2(texture.Width / 2, texture.Height / 2), scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws a textured quad
        /// </summary>
        public static void DrawRounded(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) {
            // Differs from Draw only in that the position is snapped to whole pixels; the scale
            // keeps its fraction.
            Vector2 scaledPosition = ScaleRound(position);
            float scaledScale = Scale(scale);

            color = Color.FromNonPremultiplied(color.ToVector4());
            spriteBatch.Draw(texture, scaledPosition, sourceRectangle, color, rotation, origin, scaledScale, effects, layerDepth);
        }

        public static void DrawStringRightJustified(string text, int x, int y, Color color, float scale) {
            // Uses ScreenManager's shared Font as well as its SpriteBatch.
            DrawFunctions.DrawStringRightJustified(ObneLin.GameStateManagement.ScreenManager.SpriteBatch, ObneLin.GameStateManagement.ScreenManager.Font, text, new Vector2(x, y), color, scale);
        }

        public static void DrawStringRightJustified(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position) {
            DrawFunctions.DrawStringRightJustified(spriteBatch, font, text, position, Color.White);
        }

        public static void DrawStringRightJustified(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color) {
            DrawFunctions.DrawStringRightJustified(spriteBatch, font, text, position, color, 1f);
        }

        public static void DrawStringRightJustified(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, float scale) {
            Vector2 scaledPosition = Scale(position);

            color = Color.FromNonPremultiplied(color.ToVector4());
            // The origin is the full unscaled text width, so the right end of the text lands on
            // the position. SpriteBatch multiplies the origin by the combined scale, which keeps
            // the alignment at any DisplayScale.
            spriteBatch.DrawString(font, text, scaledPosition, color, 0f, new Vector2(font.MeasureString(text).X, 0), scale * GameConstants.Instance().DisplayScale, SpriteEffects.None, 0);
        }

        public static void DrawStringCentered(string text, int x, int y, Color color, float scale) {
            DrawFunctions.DrawStringCentered(ObneLin.GameStateManagement.ScreenManager.SpriteBatch, ObneLin.GameStateManagement.ScreenManager.Font, text, new Vector2(x, y), color, scale);
        }

        public static void DrawStringCentered(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position) {
            DrawFunctions.DrawStringCentered(spriteBatch, font, text, position, 1);
        }

        public static void DrawStringCentered(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, float scale) {
            DrawFunctions.DrawStringCentered(spriteBatch, font, text, position, Color.White, scale);
        }

        public static void DrawStringCentered(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, float scale) {
            // The origin is half the measured width and height, so the text's middle lands on the
            // position. This calls the Vector2-scale DrawString, which applies DisplayScale.
            DrawFunctions.DrawString(spriteBatch, font, text, position, color, 0, new Vector2(font.MeasureString(text).X / 2, font.MeasureString(text).Y / 2), scale, SpriteEffects.None, 0);
        }
 
        // Call these versions when you don't have a SpriteBatch handy.
        public static void DrawString(string text, int x, int y, Color color, float scale) {
            DrawFunctions.DrawString(ObneLin.GameStateManagement.ScreenManager.SpriteBatch, ObneLin.GameStateManagement.ScreenManager.Font, text, new Vector2(x, y), color, scale);
        }

        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position) {
            DrawFunctions.DrawString(spriteBatch, font, text, position, Color.White);
        }

        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color) {
            DrawFunctions.DrawString(spriteBatch, font, text, position, color, 1.0f);
        }

        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, float scale) {
            DrawFunctions.DrawString(spriteBatch, font, text, position, color, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) {
            // A uniform float scale is turned into an equal X and Y scale so that the Vector2
            // overload does the work.
            DrawFunctions.DrawString(spriteBatch, font, text, position, color, rotation, origin, new Vector2(scale, scale), effects, layerDepth);
        }

        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) {
            Vector2 scaledPosition = Scale(position);

            color = Color.FromNonPremultiplied(color.ToVector4());
            // DisplayScale multiplies each component of the scale. At 1.5 with scale (2, 1) the
            // text is drawn at (3, 1.5).
            spriteBatch.DrawString(font, text, scaledPosition, color, 0f, origin, GameConstants.Instance().DisplayScale * scale, SpriteEffects.None, 0);
        }

        public static void DrawUserPrimitives(GraphicsDevice graphicsDevice, PrimitiveType primitiveType, VertexPositionColor[] vertexData, int vertexOffset, int primitiveCount) {
            // This scales a copy of the vertices, so the caller's array can be drawn again.
            VertexPositionColor[] scaledData = (VertexPositionColor[])vertexData.Clone();
            // Every vertex is scaled, including any outside the vertexOffset and primitiveCount
            // range. Only X and Y are scaled; Z is left as given.
            for (int i = 0; i < vertexData.Length; i++) {
                scaledData[i].Position.X = Scale(vertexData[i].Position.X);
                scaledData[i].Position.Y = Scale(vertexData[i].Position.Y);
            }

            // vertexOffset and primitiveCount index the scaled copy exactly as they would have
            // indexed the caller's array.
            graphicsDevice.DrawUserPrimitives<VertexPositionColor>(primitiveType, scaledData, vertexOffset, primitiveCount);
        }
    }
}
