/*
 * Shows a menu with one entry per ad plus a back option, while a background thread loads each ad's
 * preview image into a list so the menu can appear before all images are ready. Draw shows the
 * image for the highlighted entry once that image has loaded, over a darkened background. Choosing
 * an entry pauses the menu music and pushes a video screen for that ad, and Update resumes the
 * music once this screen is no longer covered. The loader thread and UnloadContent coordinate
 * through two flags under the list lock, so the content manager is unloaded once, either on the
 * game thread or by the loader.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO.IsolatedStorage;
using CalypsoHelper;
using System;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Sub screen for video advertisements accessed from the more menu.
    /// </summary>
    public class AdScreen : MenuScreen
    {
        protected ContentManager localContentManager;

        /// <summary>
        /// List of screen textures.  
        /// </summary>
        protected List<Texture2D> screenTexturesList = new List<Texture2D>();
        /// <summary>
        /// Index of the newest texture in the list, starting at -1 for none. It is volatile so the
        /// game thread sees the loader thread's increments.
        /// </summary>
        protected volatile int LastLoaded = -1;
        /// <summary>
        /// Guarded by the screenTexturesList lock. A texture made on another thread waits for the
        /// game thread, so loads run outside the lock; whichever side ends last unloads.
        /// </summary>
        bool unloaded, loading;

        /// <summary>
        /// Pairs a menu label with the content names of its preview image and its video.
        /// </summary>
        public struct Ad
        {
            public string MenuItem;
            public string ImageName;
            public string VideoName;
            public Ad(string menuItem, string imageName, string videoName)
            {
                MenuItem = menuItem;
                ImageName = imageName;
                VideoName = videoName;
            }
        }

        private List<Ad> adList;
        private int currentAd = 0;         
        private Cue music;                  

        /// <summary>
        /// Entry i maps to adList[i], which OnWatch relies on through selectedEntry. The back
        /// option is added last, so its index equals adList.Count.
        /// </summary>
        public AdScreen(List<Ad> adList, Cue menuMusic) : base("Trailers")
        {
            this.adList = adList;
            music = menuMusic;
            foreach (Ad ad in adList)
            {
                AddMenuEntry(ad.MenuItem, OnWatch);
            }
            AddBackOption(true);
        }

        public override void LoadContent()
        {
            // A content manager owned by this screen, so unloading it frees only these images.
            localContentManager = new ContentManager(ScreenManager.Game.Services);
            localContentManager.RootDirectory = "Content";

            Thread thread = new Thread(new ThreadStart(LoadScreens));
            thread.Start();

            base.LoadContent();
        }

        private void LoadScreens()
        {
            foreach (Ad ad in adList)
            {
                lock (screenTexturesList)
                {
                    if (unloaded)
                        return;
                    loading = true;
                }
                Texture2D texture = localContentManager.Load<Texture2D>(ad.ImageName);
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
                }
                // Raised only after the texture has been added, so any index up to LastLoaded is
                // present in the list.
                LastLoaded++;
            }
        }

        void OnWatch(object sender, PlayerIndexEventArgs e)
        {
            if (music != null)
            {
                music.Pause();
            }
            // selectedEntry indexes adList directly because the ad entries were added first and in
            // list order.
            ScreenManager.AddScreen(new VideoPlayerScreen(adList[selectedEntry].VideoName), null);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // currentAd follows the highlight only when that entry's image has loaded. With 3 ads
            // and 2 images loaded, highlighting entry 2 or the back option keeps the previous
            // image on screen.
            if (selectedEntry < screenTexturesList.Count)
            {
                currentAd = selectedEntry;
            }

            // Resumes music paused by OnWatch once the video screen has gone.
            if (!coveredByOtherScreen && music != null && music.IsPaused)
            {
                music.Resume();
            }
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the selected ad's image over the faded background, then the menu.
        /// </summary>
        /// <param name="gameTime">Time elapsed since the last call to Update.</param>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(96);

            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            // currentAd starts at 0 while LastLoaded is -1, so nothing is drawn until the first
            // image arrives.
            if (currentAd <= LastLoaded)
            {
                DrawFunctions.DrawFullScreen(spriteBatch, screenTexturesList[currentAd]);
            }
            spriteBatch.End();

            base.Draw(gameTime);

            // Fade the screen to black while transitioning
            if (TransitionPosition > 0)
            {
                // The +25 keeps some darkening even at full opacity, and Math.Min caps the value:
                // TransitionAlpha 255 gives 25, and 0 gives 280, capped to 255.
                int alpha = Math.Min(255 - TransitionAlpha + 25, 255);
                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        public override void UnloadContent()
        {
            lock (screenTexturesList)
            {
                unloaded = true;
                // If the loader is mid-load it sees unloaded when it finishes and unloads the
                // content itself.
                if (!loading)
                    localContentManager.Unload();
            }

            base.UnloadContent();
        }
    }
}
