#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ObneLin.GameStateManagement;
using CalypsoHelper;
#endregion

namespace ObneLinGraphics
{
    /// <summary>
    /// Animated images that can be stored and drawn from a texture consisting
    /// of a linear arrangement of equal-sized frames either horizontally or vertically
    /// </summary>
    public class AnimatedTexture
    {
        /// <summary>
        /// Frame dimensions are found by integer division of the texture by framecount, so any
        /// leftover pixels are ignored.
        /// </summary>
        private int framecount;
        private Texture2D myTexture;

        public int FrameCount { get { return framecount; } }
        public Texture2D Texture { get { return myTexture; } }

        /// <summary>
        /// Sets the frame to the given frame number
        /// </summary>
        public int Frame
        {
            get { return frame; }
            // Setting Frame resets the frame timer to now. It needs ScreenManager.GameTime to be
            // available at that point.
            set { frame = value; TimeSinceLastFrameChange = TimeSpan.Zero; }
        }

        private TimeSpan lastFrameChangeTime = TimeSpan.Zero;

        /// <summary>
        /// Time since the last frame change is measured in total game time from ScreenManager, not
        /// wall-clock time.
        /// </summary>
        public TimeSpan TimeSinceLastFrameChange
        {
            get { return ScreenManager.GameTime.TotalGameTime - lastFrameChangeTime; }
            // The change time is stored backwards from now, so assigning a value of X makes the
            // getter report X on the same frame.
            protected set { lastFrameChangeTime = ScreenManager.GameTime.TotalGameTime - value; }
        }

        public bool IsFlipped
        {
            get
            {
                return (this.spriteEffects != SpriteEffects.None);
            }
        }

        #region animation fields

        private int frame;
        public float Rotation;
        public float Scale;
        public float Depth;
        public Vector2 Origin;
        private SpriteEffects spriteEffects;

        bool horizontal = true;
        #endregion

        /// <summary>
        /// Determines the height of each frame
        /// </summary>
        public int FrameHeight
        {
            get
            {
                if (horizontal)
                {
                    return myTexture.Height;
                }
                else
                {
                    // For a vertical strip, each frame is a horizontal band; for example, a height
                    // of 256 with 4 frames gives 64.
                    return (myTexture.Height / framecount);
                }
            }
        }

        /// <summary>
        /// Determines the width of each frame
        /// </summary>
        public int FrameWidth
        {
            get
            {
                if (horizontal)
                {
                    // For example, a 512-wide strip with 8 frames gives 64-pixel frames. A
                    // framecount of 0 divides by zero.
                    return (myTexture.Width / framecount);
                }
                else
                {
                    return (myTexture.Width);
                }
            }
        }

        public AnimatedTexture(bool horizontalOrientation)
        {
            Origin = new Vector2(0, 0);
            // This constructor leaves Rotation and Depth at 0.
            Scale = 1f;
            this.horizontal = horizontalOrientation;
        }

        public AnimatedTexture(Vector2 origin, float rotation, float scale, float depth, bool horizontalOrientation)
        {
            Origin = origin;
            Rotation = rotation;
            Scale = scale;
            Depth = depth;
            this.horizontal = horizontalOrientation;
        }

        /// <summary>
        /// Load the texture asset with the specified frame count
        /// </summary>
        /// <param name="content"></param>
        /// <param name="asset"></param>
        /// <param name="frameCount"></param>
        public void Load(ContentManager content, string asset, int frameCount)
        {
            // The one-frame-per-second default is passed on, but Load ignores framesPerSec.
            Load(content, asset, frameCount, 1);
        }

        /// <summary>
        /// Load the texture asset with the specified frame count
        /// </summary>
        /// <param name="content"></param>
        /// <param name="asset"></param>
        /// <param name="frameCount"></param>
        public void Load(ContentManager content, string asset, int frameCount, int framesPerSec)
        {
            framecount = frameCount;
            myTexture = content.Load<Texture2D>(asset);
            // The frame is reset only after the texture is set, which also restarts the frame
            // timer.
            Frame = 0;
        }

        /// <summary>
        /// Sets the frame on the animation
        /// </summary>
        /// <param name="frame"></param>
        public void SetFrame(int frame)
        {
            this.Frame = frame;
        }
        
        /// <summary>
        /// Flips the animation horizontally or not
        /// </summary>
        public void SetFlip(bool flip)
        {
            if (flip)
            {
                // Only horizontal flipping is supported; IsFlipped reports true for any effect
                // other than None.
                spriteEffects = SpriteEffects.FlipHorizontally;
            }
            else
            {
                spriteEffects = SpriteEffects.None;
            }
        }

        /// <summary>
        /// Draw the current frame, taking into account the animation if it's turned on
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="screenPos"></param>
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos)
        {
            DrawFrame(batch, Frame, screenPos);
        }

        /// <summary>
        /// Draw the current frame, taking into account the animation if it's turned on
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="screenPos"></param>
        /// <param name="color"></param>
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, Color color)
        {
            DrawFrame(batch, Frame, screenPos, color);
        }

        /// <summary>
        /// Draw the specified frame at the target screen position.
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="frame"></param>
        /// <param name="screenPos"></param>
        public void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos)
        {
            DrawFrame(batch, frame, screenPos, Microsoft.Xna.Framework.Color.White);
        }

        /// <summary>
        /// Draw the specified frame at the target screen position.
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="frame"></param>
        /// <param name="screenPos"></param>
        public void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos, Microsoft.Xna.Framework.Color color)
        {
            Rectangle sourceRect;
            if (horizontal)
            {
                int FrameWidth = myTexture.Width / framecount;
                // Frame indices are not range-checked; an index at or past framecount points
                // outside the texture.
                sourceRect = new Rectangle(FrameWidth * frame, 0, FrameWidth, myTexture.Height);
            }
            else
            {
                int FrameHeight = myTexture.Height / framecount;
                sourceRect = new Rectangle(0, FrameHeight * frame, myTexture.Width, FrameHeight);
            }
            DrawFunctions.Draw(batch, myTexture, screenPos, sourceRect,
                    color, Rotation, Origin, Scale, spriteEffects, Depth);
        }

        /// <summary>
        /// Draw the current frame (integer reduced), taking into account the animation if it's turned on
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="screenPos"></param>
        /// <param name="color"></param>
        public void DrawFrameRounded(SpriteBatch batch, Vector2 screenPos, Color color)
        {
            DrawFrameRounded(batch, Frame, screenPos, color);
        }

        /// <summary>
        /// Draw the specified frame (integer reduced) at the target screen position.
        /// </summary>
        /// <param name="batch"></param>
        /// <param name="frame"></param>
        /// <param name="screenPos"></param>
        /// <param name="color"></param>
        public void DrawFrameRounded(SpriteBatch batch, int frame, Vector2 screenPos, Color color)
        {
            Rectangle sourceRect;
            if (horizontal)
            {
                int FrameWidth = myTexture.Width / framecount;
                sourceRect = new Rectangle(FrameWidth * frame, 0, FrameWidth, myTexture.Height);
            }
            else
            {
                int FrameHeight = myTexture.Height / framecount;
                sourceRect = new Rectangle(0, FrameHeight * frame, myTexture.Width, FrameHeight);
            }
            // Same source rectangle as DrawFrame; only the final draw call differs.
            DrawFunctions.DrawRounded(batch, myTexture, screenPos, sourceRect,
                    color, Rotation, Origin, Scale, spriteEffects, Depth);
        }
    }
}
