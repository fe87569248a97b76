/*
 * Declares a component contract that is drawn and updated each frame and also exposes a method for
 * showing an onscreen notification built from a message and optional parameters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace NetworkStateManagement
{
    interface IMessageDisplay : IDrawable, IUpdateable
    {
        /// <summary>
        /// Displays an onscreen notification to the user.
        /// </summary>
        void ShowMessage(string message, params object[] parameters);
    }
}
