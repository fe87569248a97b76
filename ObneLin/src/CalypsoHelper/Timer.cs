using System;
using Microsoft.Xna.Framework;

namespace CalypsoHelper
{
    /// <summary>
    /// A stopwatch that can be paused, read from one clock shared by every timer, which
    /// Timer.Update moves on once a frame.
    /// </summary>
    public class Timer
    {
        static TimeSpan clock;

        TimeSpan start;
        TimeSpan pausedAt;
        bool paused;

        public Timer()
        {
            Reset();
        }

        public static void Update(GameTime gameTime)
        {
            clock = gameTime.TotalGameTime;
        }

        public bool Paused
        {
            get { return paused; }
        }

        public void Reset()
        {
            start = clock;
            pausedAt = clock;
        }

        public void Pause()
        {
            if (!paused)
            {
                paused = true;
                pausedAt = clock;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                start += clock - pausedAt;
            }
        }
    }
}
