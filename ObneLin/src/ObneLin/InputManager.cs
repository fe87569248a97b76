/*
 * Base class for per-frame input handling. Update reads every player's input first, then calls
 * ExecutePlayerInput for players whose InputState.IsActive slot is set, then ExecuteGlobalInput
 * with the raw keyboard state. Last, it flips each input source and keeps the keyboard state for
 * the next frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ObneLin
{
    public abstract class InputManager
    {
        /// <summary>
        /// Static, so all InputManager instances share one previous keyboard state.
        /// </summary>
        protected static KeyboardState oldKBstate;
        protected abstract void ExecutePlayerInput(Input input, PlayerManager.Player player, GameTime gameTime);
        protected static bool KeyPressed(KeyboardState newState, KeyboardState oldState, Keys key)
        {
            // True only on the frame a key goes down; a held key returns false from the second
            // frame on.
            return newState.IsKeyDown(key) && (oldState.IsKeyUp(key));
        }

        protected virtual void ExecuteGlobalInput(KeyboardState newKBstate, GameTime gameTime) { }
        
        public void Update(GameTime gameTime)
        {
            KeyboardState kbd = Keyboard.GetState();
            Input[] input = new Input[PlayerManager.player.Count];
            for (int i = 0; i < PlayerManager.player.Count; i++)
            {
                input[i] = PlayerManager.player[i].inputSource.GetInput();
            }

            for (int i = 0; i < PlayerManager.player.Count; i++)
            {
                if (GameStateManagement.InputState.IsActive[i] == true)
                {
                    ExecutePlayerInput(input[i], PlayerManager.player[i], gameTime);
                }
            }

            ExecuteGlobalInput(kbd, gameTime);

            for (int i = 0; i < PlayerManager.player.Count; i++)
            {
                // Flip runs only after both handlers have seen this frame's input.
                PlayerManager.player[i].inputSource.Flip();
            }

            oldKBstate = kbd;
        }
    }
}
