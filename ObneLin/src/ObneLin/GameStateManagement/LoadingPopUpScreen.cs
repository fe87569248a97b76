using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CalypsoHelper;
using System.Threading;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Runs loadOperation on its own thread and closes itself once it returns. OnLoadComplete is
    /// raised only when the operation returns true.
    /// </summary>
    public class LoadingPopUpScreen : LoadingPopUpBase
    {
        public delegate bool LoadOperation(object parameters);

        LoadOperation loadOperation;
        object parameters;
        /// <summary>
        /// Volatile so Update sees the worker's write. The worker writes success before this flag,
        /// so once the flag reads true, success is current.
        /// </summary>
        volatile bool loadCompleted;
        bool success;

        public LoadingPopUpScreen(LoadOperation loadOperation, object parameters)
        {
            this.loadOperation = loadOperation;
            this.parameters = parameters;

            // Run the loading operation on a background thread.
            Thread loadingThread = new Thread(OperationThread);
            // A new Thread is a foreground thread by default, so the process stays alive until
            // loadOperation returns.
            loadingThread.Start();
        }

        void OperationThread()
        {
            // Call the big loading operation.
            success = loadOperation(parameters);

            // Flag that we're done!
            loadCompleted = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Simulate taking a long time.
            Thread.Sleep(8);

            // The game is ready to run as soon as the big load operation
            // has finished.
            if (loadCompleted)
            {
                // On false the popup still exits, but without OnLoadComplete.
                if (success)
                {
                    OnLoadComplete(null);
                }
                ExitScreen();
            }
        }
    }
}
