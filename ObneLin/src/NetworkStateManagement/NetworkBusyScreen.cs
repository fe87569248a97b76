using System;
using Microsoft.Xna.Framework;
using ObneLin.GameStateManagement;


namespace NetworkStateManagement
{
    /// <summary>
    /// Popup shown while an asynchronous network operation is pending; it calls OnLoadComplete once
    /// the operation finishes.
    /// </summary>
    public class NetworkBusyScreen : LoadingPopUpBase
    {
        public NetworkBusyScreen(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
            message = Resources.NetworkBusy;
        }

        #region Update
        IAsyncResult asyncResult;


        /// <summary>
        /// Updates the screen and reports completion once the pending
        /// network operation has finished.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Base update runs first, every frame, whether or not the operation has finished.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Report completion once the pending operation has finished.
            if ((asyncResult != null) && asyncResult.IsCompleted)
            {
                OnLoadComplete(asyncResult);
                // Cleared so OnLoadComplete is called only once even though Update keeps running;
                // a null result passed in never completes.
                asyncResult = null;
            }
        }
        #endregion
    }
}
