/*
 * Static on-screen text service that keeps two things: a list of named debug readouts whose values
 * are pulled from callbacks each frame, and a timed queue of messages that fade out. Update must
 * run each frame. It drops expired messages from the front of the queue and stores the frame's
 * GameTime, which the one-argument DisplayMessage stamps onto new messages. Draw opens and closes
 * its own SpriteBatch pass. It draws the debug list when GameConstants.displayDebugText is set,
 * then the unexpired messages, newest first. Queue access in Update, DisplayMessage and Draw
 * shares one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

namespace CalypsoHelper
{
    public class Text
    {
        /// <summary>
        /// A stored value of zero means "use GameConstants.MessageX", so an explicit position of 0
        /// cannot be kept and acts like the default; Y works the same way.
        /// </summary>
        private static int X
        {
            get
            {
                if (x == 0)
                {
                    return GameConstants.Instance().MessageX;
                }
                return x;
            }
        }

        private static int Y
        {
            get
            {
                if (y == 0)
                {
                    return GameConstants.Instance().MessageY;
                }
                return y;
            }
        }

        private static int x = 0;
        private static int y = 0;
        public static void SetPosition(int x, int y)
        {
            Text.x = x;
            Text.y = y;
        }
        /// <summary>
        /// The casts truncate toward zero, so a position of (10.7, 20.2) becomes (10, 20).
        /// </summary>
        public static void SetPosition(Vector2 newPosition)
        {
            Text.x = (int)newPosition.X;
            Text.y = (int)newPosition.Y;
        }
        /// <summary>
        /// Zero is the sentinel that makes X and Y read from GameConstants again.
        /// </summary>
        public static void UseDefaultPosition()
        {
            x = 0; y = 0;
        }

        public static SpriteFont Arial;

        //debug string list
        public delegate string GetStringCallback();
        /// <summary>
        /// desc doubles as the key: AddDebugText refuses a second entry with the same desc.
        /// </summary>
        private struct DebugText
        {
            public string desc;
            public GetStringCallback method;
        }

        public static float Scale = 1.3f;
        private static Object queueLock = new Object();
        private static List<DebugText> debugTextList = new List<DebugText>();
        private static Queue<Message> messageQueue = new Queue<Message>();
        private static GameTime gameTimeCopy = new GameTime(); // DisplayMessage(string) uses the last known gametime. This ensures the messages won't disappear too early :P

        public static void AddDebugText(string desc, GetStringCallback method)
        {
            // FirstOrDefault on a list of structs yields a default DebugText whose desc is null
            // when nothing matches, so a null desc here means the key is new.
            if (debugTextList.FirstOrDefault(n => n.desc == desc).desc == null)
            {
                DebugText text = new DebugText();
                text.desc = desc;
                text.method = method;
                debugTextList.Add(text);
            }
            else { Text.DisplayMessage("Redundant debug text not added."); }
        }

        public static void RemoveDebugText(string descr)
        {
            // When nothing matches, result is a default struct, and List.Remove compares structs
            // by value.
            DebugText result = debugTextList.FirstOrDefault(n => n.desc == descr);
            debugTextList.Remove(result);
        } 

        private static void DrawDebugText(SpriteBatch spriteBatch, SpriteFont font)
        {
            int count = 0;
            GameConstants consts = GameConstants.Instance();

            foreach (DebugText debugText in debugTextList)
            {
                // The callback runs on every draw, so the shown value is always the current one.
                string text = debugText.desc + " " + debugText.method();
                Vector2 position = new Vector2();
                position.X = consts.DebugTextX;
                // Rows stack downward; the third entry (count 2) sits at DebugTextYPosition + 2 *
                // DebugTextYSpacing.
                position.Y = consts.DebugTextYPosition + (count * consts.DebugTextYSpacing);

                DrawFunctions.DrawString(spriteBatch, font, text, position,
                    consts.DebugTextColor, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
                count++;
            }
        }

        /// <summary>
        /// Arial must be set before the two-argument Draw, which passes it as the font.
        /// </summary>
        public static void Initialize(ContentManager Content)
        {
            Arial = FontManager.GetFont(FontManager.FontName.Arial);
        }

        struct Message
        {
            public string messageText;
            /// <summary>
            /// TotalGameTime in milliseconds at the moment the message was queued.
            /// </summary>
            public double time;
        }

        /// <summary>
        /// With MessageDisplayTime 3000, a message stamped at 10000 ms expires once game time
        /// reaches 13000 ms.
        /// </summary>
        private static bool IsPastExpiry(double time, GameTime gameTime)
        {
            double timeSince = gameTime.TotalGameTime.TotalMilliseconds - time;
            if (timeSince < GameConstants.Instance().MessageDisplayTime)
            {
                return false;
            }
            return true;
        }

        public static void Update(GameTime gameTime)
        {
            if (messageQueue.Count > 0)
            {
                Message message = messageQueue.Peek();
                lock (queueLock)
                {
                    // Pruning stops at the first unexpired message, so an expired message behind
                    // it stays queued; Draw skips such entries with its own time check.
                    while (messageQueue.Count > 0 && IsPastExpiry(message.time, gameTime))
                    {
                        messageQueue.Dequeue();
                        if (messageQueue.Count > 0)
                        {
                            message = messageQueue.Peek();
                        }
                    }
                }
            }
            // Saved after pruning so later DisplayMessage(string) calls stamp messages with this
            // frame's time.
            gameTimeCopy = gameTime;
        }

        public static void DisplayMessage(string messageText, GameTime gameTime)
        {
            Message message;
            message.messageText = messageText;
            message.time = gameTime.TotalGameTime.TotalMilliseconds;
            lock (queueLock)
            {
                messageQueue.Enqueue(message);
                // Overflow drops the oldest entries: with a buffer size of 5, queuing a sixth
                // message removes the first.
                while (messageQueue.Count > GameConstants.Instance().MessageBufferSize)
                {
                    messageQueue.Dequeue();
                }
            }
        }

        public static void DisplayMessage(string message)
        {
            DisplayMessage(message, gameTimeCopy);
        }

        public static void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Draw(spriteBatch, Arial, gameTime);
        }

        // Draw debug message on top left and other messages below if size constraint is not violated
        public static void Draw(SpriteBatch spritebatch, SpriteFont font, GameTime gameTime)
        {
            // Write all the text:
            spritebatch.Begin();
            // displayDebugText is read as a static field, not through Instance().
            if (GameConstants.displayDebugText)
            {
                DrawDebugText(spritebatch, font);
            }

            GameConstants consts = GameConstants.Instance();

            lock (queueLock)
            {
                // Walks from the newest (last) entry to the oldest, and row Count - 1 - i puts the
                // newest at Y with older ones below it.
                for (int i = messageQueue.Count - 1; i >= 0; i--)
                {
                    double time = gameTime.TotalGameTime.TotalMilliseconds - messageQueue.ElementAt(i).time;
                    if (time < consts.MessageDisplayTime)
                    {
                        double timeLeft = consts.MessageDisplayTime - time;
                        // Capping at 1000 keeps a message fully opaque until its last second, then
                        // fades it linearly: 500 ms left gives alpha (byte)(0.5 * 255) = 127.
                        if (timeLeft > 1000)
                        {
                            timeLeft = 1000;
                        }
                        Color color = Functions.Color(Color.White, (byte)((timeLeft / 1000.0) * 255.0));
                        // Rows step by font.LineSpacing, which is not multiplied by Scale.
                        Vector2 position = new Vector2(X, Y + (messageQueue.Count - 1 - i) * font.LineSpacing);
                        DrawFunctions.DrawString(spritebatch, font,
                            messageQueue.ElementAt(i).messageText, position, color, 0, Vector2.Zero,
                            Scale, SpriteEffects.None, 0);
                    }
                }
            }

            spritebatch.End();
        }
    }
}
