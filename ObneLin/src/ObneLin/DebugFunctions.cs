/*
 * Static helpers for debug tooling: one switches player 1 to keyboard input with a fixed key
 * layout, one turns the recorder state into text shaped for a Text.AddDebugText callback, and one
 * flips the title-safe box. Each reports what it did through Text.DisplayMessage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ObneLin.GameStateManagement;
using CalypsoHelper;
namespace ObneLin
{
    public static class DebugFunctions
    {
        public static void SetKeyboardControl()
        {
            if (PlayerManager.player.Count > 0)
            {
                // Only the first player in the list is changed; the mapping is B to Z, Y to X, X
                // to C, A to V and LB to B.
                PlayerManager.player[0].inputSource.ChangeType(InputSource.InputSourceType.Keyboard);
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.B, Keys.Z);
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.Y, Keys.X);
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.X, Keys.C);
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.A, Keys.V);
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.LB, Keys.B);
                Text.DisplayMessage("Player 1 set to keyboard control.");
            } else
            {
                Text.DisplayMessage("Enter gameplay first.");
            }
        }

        /// <summary>
        /// Matches Text.GetStringCallback, so it can be registered as a debug readout.
        /// </summary>
        public static string RecorderTime()
        {
            if (Recorder.IsStopped)
            {
                return "Stopped";

            }
            else
            {
                return Recorder.GetTime().ToString();
            }
        }

        /// <summary>
        /// Each call inverts the flag and announces the new state.
        /// </summary>
        public static void ToggleTitleSafe()
        {
            if (ScreenManager.DrawTitleSafeBox)
            {
                ScreenManager.DrawTitleSafeBox = false;
                Text.DisplayMessage("Title Safe Box OFF");
            }
            else
            {
                ScreenManager.DrawTitleSafeBox = true;
                Text.DisplayMessage("Title Safe Box ON");
            }
        }
    }
}
