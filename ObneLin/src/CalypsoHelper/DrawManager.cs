using Microsoft.Xna.Framework;

namespace CalypsoHelper
{
    public static class DrawManager
    {
        /// <summary>
        /// Sets the back buffer to the screen that GameConstants describes, full screen or in a
        /// window, and whether presenting waits for the vertical retrace.
        /// </summary>
        public static void InitGraphics(GraphicsDeviceManager graphics, bool synchronizeWithVerticalRetrace)
        {
            GameConstants constants = GameConstants.Instance();

            graphics.PreferredBackBufferWidth = constants.ActualScreenWidth;
            graphics.PreferredBackBufferHeight = constants.ActualScreenHeight;
            graphics.IsFullScreen = constants.FullScreen;
            graphics.SynchronizeWithVerticalRetrace = synchronizeWithVerticalRetrace;
        }
    }
}
