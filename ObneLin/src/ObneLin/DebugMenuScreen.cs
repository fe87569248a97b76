/*
 * Extends the shared debug menu with two game-specific entries: a keyboard-control toggle placed
 * near the top and an expression viewer added at the end, each wired to its own handler.
 */
#region Using Statements
using ObneLin.GameStateManagement;
using ObneLinGraphics;
#endregion

namespace ObneLin
{
    public class DebugMenuScreen : ObneLin.GameStateManagement.DebugMenuScreen
    {
        public DebugMenuScreen() : base()
        {
            MenuEntry keyboardControlEntry = new MenuEntry("Turn on keyboard control");
            keyboardControlEntry.Selected += SetKeyboardControl;
            // The base constructor has already filled the list, so index 1 puts this entry right
            // after "Debug Text:" and before the storage-device entries.
            MenuEntries.Insert(1, keyboardControlEntry);

            this.AddMenuEntry("Avatar Expression Viewer", OnAvatarExpressionViewer);

        }

        protected void SetKeyboardControl(object sender, PlayerIndexEventArgs e)
        {
            DebugFunctions.SetKeyboardControl();
        }

        protected void OnAvatarExpressionViewer(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new AvatarExpressionViewerScreen(), ControllingPlayer);
        }
    }
}
