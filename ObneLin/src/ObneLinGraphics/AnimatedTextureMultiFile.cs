using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CalypsoHelper;

namespace ObneLinGraphics
{
    /// <summary>
    /// Texture which combines singular sets of frames from multiple files into a larger 'super' file using AnimatedTextures.  For example, could take
    /// 3 frames from walk_n, 3 frames from walk_ne, 3 frames from walk_nw, and present it as a single file with 9 frames.  This implementation reduces
    /// the amount of manual data input needed, however does not implement per-frame offsetting (which AnimatedTexture supports).
    /// </summary>
    public class AnimatedTextureMultiFile
    {
        private List<AnimatedTexture> textureList = new List<AnimatedTexture>();
        private bool horizontal;
        private int framesPerTexture;
        private int totalFrames;
        private int currentFrame;

        public int Frame
        {
            get
            {
                return currentFrame;
            }
            set
            {
                currentFrame = value;
            }
        }

        public AnimatedTextureMultiFile(bool horizontalOrientation)
        {
            horizontal = horizontalOrientation;
        }

        /// <summary>
        /// Loads the textures and constructs the individual AnimatedTextures.
        /// </summary>
        /// <param name="content">A ContentManager to assist in loading.</param>
        /// <param name="baseName">The common name shared by all the textures (ex: "walk_" for walk_n, walk_nw, etc.</param>
        /// <param name="frameCount">The total number of frames in the combined texture.</param>
        public void Load(ContentManager content, string baseName, int frameCount)
        {
            totalFrames = frameCount;
            // Every content file whose name contains baseName is used, in ContentFiles order. This
            // includes any longer names that merely contain it. The query is re-run on each
            // Count() and ElementAt() call.
            var textureFiles = from filename in FileManager.ContentFiles
                             where filename.Contains(baseName)
                             select filename;
            // Rounds up so all frames fit. For example, 9 frames over 3 files gives 3 each, and 10
            // over 3 gives 4, with the files getting 4, 4 and 2. No matching files makes this a
            // division by zero.
            framesPerTexture = frameCount / textureFiles.Count();
            int remainder = frameCount % textureFiles.Count();
            if (remainder != 0)
            {
                framesPerTexture += 1;
            }

            int framesLeft = frameCount;
            for (int i = 0; i < textureFiles.Count(); i++)
            {
                AnimatedTexture animatedTexture = new AnimatedTexture(horizontal);
                // The last file gets only the frames left over.
                animatedTexture.Load(content, textureFiles.ElementAt(i), Math.Min(framesLeft, framesPerTexture));
                textureList.Add(animatedTexture);
                framesLeft -= framesPerTexture;
            }
        }

        /// <summary>
        /// Sets the current frame to be drawn (assumes udpate function intends to advance frame every tick).
        /// </summary>
        /// <param name="frame">The intended frame to use.</param>
        public void SetFrame(int frame)
        {
            this.currentFrame = frame;
        }

        /// <summary>
        /// Draws a frame, with screenPos rounded to integer values.  Finds the appropriate idividual texture
        /// to calculate the drawn frame.
        /// </summary>
        /// <param name="batch">The SpriteBatch to draw with.</param>
        /// <param name="screenPos">The destination origin.</param>
        /// <param name="color">The coloration.</param>
        public void DrawFrameRounded(SpriteBatch batch, Vector2 screenPos, Color color)
        {
            int selectedTexture = 0;
            int frameToPass = currentFrame;
            // Every file is assumed to hold framesPerTexture frames. For example, with 4 per file,
            // frame 9 draws frame 1 of texture 2. Frames at or past the number of files times
            // framesPerTexture index beyond textureList.
            while (frameToPass >= framesPerTexture)
            {
                selectedTexture++;
                frameToPass -= framesPerTexture;
            }

            textureList[selectedTexture].DrawFrameRounded(batch, frameToPass, screenPos, color);
        }
    }
}
