using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Base class for screens that slowly load screens asynchronously. Primarily for main menu, where user can play the game
    /// before we're completely ready.
    /// </summary>
    public abstract class AsyncLoadGameScreen : GameScreen
    {
        #region Fields
        protected ContentManager localContentManager;
        protected List<Texture2D> screenTexturesList = new List<Texture2D>();
        /// <summary>
        /// Index of the last texture loaded, or -1 before any. It is volatile because the loader
        /// thread writes it while the game thread reads it.
        /// </summary>
        protected volatile int loadCounter = -1;
        /// <summary>
        /// Guarded by the screenTexturesList lock. A texture made on another thread waits for the
        /// game thread, so loads run outside the lock; whichever side ends last unloads.
        /// </summary>
        bool unloaded, loading;
        #endregion
        #region Load and Unload
        protected abstract void LoadScreens();
        public override void LoadContent()
        {
            localContentManager = new ContentManager(ScreenManager.Game.Services);
            localContentManager.RootDirectory = "Content";
            // slow load screens in another thread
            Thread loadScreensThread = new Thread(LoadScreens);
            // Returns immediately, while LoadScreens runs on the new thread.
            loadScreensThread.Start();
        }
        protected void LoadScreen(string screen)
        {
            lock (screenTexturesList)
            {
                if (unloaded)
                    return;
                loading = true;
            }
            Texture2D texture = localContentManager.Load<Texture2D>(screen);
            lock (screenTexturesList)
            {
                loading = false;
                // The screen was unloaded during this load: nothing more is loaded or kept.
                if (unloaded)
                {
                    localContentManager.Unload();
                    return;
                }
                screenTexturesList.Add(texture);
                // The counter goes up only after Add, so any index up to loadCounter is already in
                // the list.
                loadCounter++;
            }
        }
        public override void UnloadContent()
        {
            lock (screenTexturesList)
            {
                unloaded = true;
                if (!loading)
                    localContentManager.Unload();
            }
            base.UnloadContent();
        }
        #endregion
    }
}
