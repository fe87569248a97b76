/*
 * Loads one video through its own content manager and plays it full-screen, pausing the menu music
 * when playback starts. Playback starts in LoadContent when fastLoad is set, and otherwise on the
 * first Update. Each Update then resumes a video this screen paused once no other screen has
 * focus. When exitOnComplete is set and the player reports Stopped, Update calls onComplete with
 * its stored parameter and exits. With allowCancel, a cancel or pause input stops the video and
 * exits. Without it, pause pauses the video and opens the pause menu, and PauseCheck resumes
 * playback after that menu hands focus back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CalypsoHelper;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Screen used to play a video.
    /// </summary>
    public class VideoPlayerScreen : GameScreen
    {
        /// <summary>
        /// Delegate function called by this screen when video ends.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public delegate void Method(string parameter);

        /// <summary>
        /// Owned by this screen and disposed in UnloadContent.
        /// </summary>
        protected VideoPlayer videoPlayer = new VideoPlayer();
        /// <summary>
        /// Subclasses can clear this to keep the screen open after the video stops.
        /// </summary>
        protected bool exitOnComplete = true;

        protected Method onComplete;
        private string onCompleteParameter;
        
        protected string videoName;
        private Video video;
        
        /// <summary>
        /// Set once playback has been attempted, so FirstStartCheck tries Play at most once.
        /// </summary>
        protected bool started;

        /// <summary>
        /// If true, the video begins playing as soon as it is loaded in LoadContent().  If false, playback
        /// starts on the first update.
        /// </summary>
        private bool fastLoad;          

        /// <summary>
        /// If true, activating the cancel button will exit this screen and stop the video.
        /// </summary>
        private bool allowCancel;

        /// <summary>
        /// If true, a pause request has been made and we are waiting for our video to pause.
        /// </summary>
        private bool paused;

        protected ContentManager localContentManager;

        /// <summary>
        /// No callback, no fast start, and cancelling allowed.
        /// </summary>
        public VideoPlayerScreen(string videoName)
            : this(videoName, null, null, false, true)
        {
        }

        /// <summary>
        /// Same as the full constructor but with cancelling disabled, so pause opens the pause menu
        /// instead.
        /// </summary>
        public VideoPlayerScreen(string videoName, Method onComplete, string onCompleteParameter, bool fastLoad)
            : this(videoName, onComplete, onCompleteParameter, fastLoad, false)
        {
        }

        public VideoPlayerScreen(string videoName, Method onComplete, string onCompleteParameter, bool fastLoad, bool allowCancel)
        {
            this.videoName = videoName;
            this.onComplete = onComplete;
            this.onCompleteParameter = onCompleteParameter;
            this.fastLoad = fastLoad;
            this.allowCancel = allowCancel;
        }

        public override void LoadContent()
        {
            localContentManager = new ContentManager(ScreenManager.Game.Services);
            localContentManager.RootDirectory = "Content";
            // Loaded synchronously, so the video is ready before either start path calls Play.
            video = localContentManager.Load<Video>(videoName);
            if (fastLoad)
            {
                MainMenuScreen.PauseMusic();
                videoPlayer.Play(video);
                started = true;
            }
            
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Frees the video content, then the player.
            localContentManager.Unload();
            videoPlayer.Dispose();

            base.UnloadContent();
        }

        protected void FirstStartCheck()
        {
            if (!started)
            {
                // An exception from Play is swallowed and started is still set, so a failed start
                // is not retried every frame.
                try
                {
                    MainMenuScreen.PauseMusic();
                    videoPlayer.Play(video);  
                }
                catch (Exception)
                {
                    started = true;
                }   
                started = true;
            }
        }

        protected void PauseCheck(bool otherScreenHasFocus)
        {
            // All three must hold: this screen requested the pause, the player is actually paused,
            // and the pause menu has returned focus.
            if (!otherScreenHasFocus && videoPlayer.State == MediaState.Paused && paused)
            {
                paused = false;
                videoPlayer.Resume();
            }          
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            FirstStartCheck();

            PauseCheck(otherScreenHasFocus);

            // This runs right after FirstStartCheck in the same Update, so a video that is Stopped
            // at that point triggers the callback and the exit.
            if (exitOnComplete && videoPlayer.State == MediaState.Stopped)
            {
                if (onComplete != null)
                {
                    onComplete(onCompleteParameter);
                }
                ExitScreen();
            }

            base.UpdateHalf(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Virtual so subclasses can push a different screen when the video is paused.
        /// </summary>
        protected virtual void AddPauseMenu()
        {
            ScreenManager.AddScreen(ScreenManager.PauseMenuType, ControllingPlayer);
        }

        public override void HandleInput(InputState input)
        {
            if (allowCancel)
            {
                PlayerIndex index;
                if (input.IsMenuCancel(ControllingPlayer, out index) || input.IsPauseGame(ControllingPlayer))
                {
                    videoPlayer.Stop();
                    ExitScreen();
                }
            }
            else
            {
                // Acts only while Playing, so pressing pause again while paused does not stack
                // more pause menus.
                if (input.IsPauseGame(ControllingPlayer) && videoPlayer.State == MediaState.Playing)
                {
                    videoPlayer.Pause();
                    paused = true;
                    AddPauseMenu();
                }
            }

            base.HandleInput(input);
        }

        protected void DrawVideo()
        {
            // With fastLoad, the current player texture is drawn in any state, including while
            // paused. Otherwise it is drawn only while Playing.
            if (videoPlayer.State == MediaState.Playing || fastLoad)
            {
                ScreenManager.GraphicsDevice.Clear(Color.Black);
                SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
                spriteBatch.Begin();
                DrawFunctions.DrawFullScreen(spriteBatch, videoPlayer.GetTexture());
                spriteBatch.End();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            DrawVideo();
            base.Draw(gameTime);
        }
    }
}
