/*
 * Loads an AnimatedTexture whose frames lie side by side in one texture and fits a quad of fixed
 * height to one frame's aspect ratio. Each Draw shows only the current frame's horizontal slice
 * and swaps its left and right edges when the texture is flipped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ObneLinGraphics
{
    /// <summary>
    /// An AnimatedTexture drawn on an upright quad in 3D (Z is up), standing on position.
    /// </summary>
    public class Sprite3D
    {
        protected AnimatedTexture texture = new AnimatedTexture(true);
        protected Quad quad;
        protected float height = 1;
        protected Vector3 position;
        protected Color color = Color.White;

        public void LoadContent(ContentManager content, string textureName, int frameCount, GraphicsDevice graphicsDevice)
        {
            texture.Load(content, textureName, frameCount);
            // Example: height 1 and a frame 32 wide by 64 high give scale 1/64 and a quad 0.5
            // wide.
            float scale = height / texture.FrameHeight;
            quad = new Quad(Vector3.Zero, Vector3.Left, Vector3.Backward, texture.FrameWidth * scale, height, texture.Texture);
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Raising the centre by half the height puts the quad's bottom edge on position.
            quad.Position = new Vector3(position.X, position.Y, position.Z + height / 2);
            // With 4 frames, frame 1 spans u from 0.25 to 0.5.
            float start = (float)texture.Frame / texture.FrameCount;
            float end = (float)(texture.Frame + 1) / texture.FrameCount;
            if (texture.IsFlipped)
            {
                quad.FillVertices(0, end, start, 1);
            }
            else
            {
                quad.FillVertices(0, start, end, 1);
            }
            quad.Draw(color);
        }
    }
}
