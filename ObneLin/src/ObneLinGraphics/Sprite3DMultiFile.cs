using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CalypsoHelper;

namespace ObneLinGraphics
{
    /// <summary>
    /// Sprite which uses a second AnimatedTexture drawn on a quad placed orthogonally at the same location.  Frames past the end of the
    /// first texture are taken from the second one.  Is useful in situations where an object's sprite may cross the center of its box.
    /// </summary>
    public class Sprite3DMultiFile : Sprite3D
    {
        private AnimatedTexture texture2 = new AnimatedTexture(true);
        private Quad quad2;

        /// <summary>
        /// Loads the specified sprite textures and other data.
        /// </summary>
        /// <param name="content">A ContentManager to assist in loading.</param>
        /// <param name="texture1Name">The name of the first texture.</param>
        /// <param name="texture1Frames">The number of frames in the first texture.</param>
        /// <param name="texture2Name">The name of the second texture.</param>
        /// <param name="texture2Frames">The number of frames in the second texture.</param>
        /// <param name="graphicsDevice">The active GraphicsDevice.</param>
        public void LoadContent(ContentManager content, string texture1Name, int texture1Frames, string texture2Name, int texture2Frames, GraphicsDevice graphicsDevice)
        {
            this.LoadContent(content, texture1Name, texture1Frames, graphicsDevice);
            texture2.Load(content, texture2Name, texture2Frames);
            // Scales the second quad to the sprite's height while keeping the frame's aspect
            // ratio. For example, height 64 and a 32-pixel frame give a scale of 2, so a
            // 16-pixel-wide frame becomes 32 wide.
            float scale = height / texture2.FrameHeight;
            quad2 = new Quad(Vector3.Zero, Vector3.Down, Vector3.Backward, texture2.FrameWidth * scale, height, texture2.Texture);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Frame numbers continue past the first texture into the second. For example, with 8
            // frames in the first texture, frame 10 draws frame 2 of texture2.
            if (texture.Frame < texture.FrameCount)
            {
                base.Draw(spriteBatch);
            }
            else
            {
                texture2.Frame = texture.Frame - texture.FrameCount;
                quad2.Position = new Vector3(position.X, position.Y, position.Z + height / 2);
                // When flipped, the start and end frame coordinates are swapped so the second
                // texture mirrors the same way as the first.
                if (texture.IsFlipped)
                {
                    quad2.FillVertices(0, (float)(texture2.Frame + 1) / texture2.FrameCount, (float)texture2.Frame / texture2.FrameCount, 1);
                }
                else
                {
                    quad2.FillVertices(0, (float)texture2.Frame / texture2.FrameCount, (float)(texture2.Frame + 1) / texture2.FrameCount, 1);
                }
                quad2.Draw(color);
            }
        }
    }
}
