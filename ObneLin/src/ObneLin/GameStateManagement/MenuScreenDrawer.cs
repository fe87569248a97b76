/*
 * Lays out and draws a menu screen's title, a scrolling window of its entries, up and down arrows
 * and a scroll bar. The owner sets Scale and spacing and calls LoadContent for the two textures.
 * It may call CenterMe and MoveStartY to place the column, then calls Draw each frame. Draw keeps
 * firstVisible and lastDrawn from one frame to the next so the window can follow the selected
 * entry. It caches the arrow and scroll bar positions the first time they are needed, so later
 * width changes don't move them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
using Microsoft.Xna.Framework.Content;

namespace ObneLin.GameStateManagement
{
    /// <summary>
    /// Helper class that draws the entries, title, scroll arrows
    /// and scroll bar of a MenuScreen.
    /// </summary>
    public class MenuScreenDrawer
    {
        /// <summary>
        /// Left edge of the entries, set by CenterMe; 0 makes Draw use a default 40% of the actual
        /// width left of centre.
        /// </summary>
        int StartX;
        /// <summary>
        /// 0 means StartY is computed from the screen height and Scale on every read.
        /// </summary>
        int startY;
        int arrowPosX;
        float scrollBarOffset;
        public int spacing;
        public Vector2 Scale;
        int firstVisible;
        /// <summary>
        /// Index of the last entry drawn by the previous Draw, read on the next frame to spot a
        /// selection below the window; 0 also means there is nothing to compare yet.
        /// </summary>
        int lastDrawn;
        Texture2D downArrowTexture;
        Texture2D scrollBarTexture;

        public int StartY
        {
            get
            {
                // With no stored value the top sits 39% of the actual height above centre, pushed
                // down 70 scaled pixels to leave room for the title drawn that far above it.
                if (startY == 0)
                {
                    int startYposition = Functions.CenterY - Functions.PercentOfActualHeight(0.39);
                    //dystopian hack to make it work on variable frame rate :)
                    return startYposition + (int)(70 * Scale.Y);
                }
                return startY;
            }
            set
            {
                startY = value;
            }
        }

        private float YOffset
        {
            get
            {
                return MenuEntry.GetHeight(Scale.Y) + spacing;
            }
        }

        public MenuScreenDrawer(int startY)
        {
            StartY = startY;
        }
        public void LoadContent(ContentManager content)
        {
            downArrowTexture = content.Load<Texture2D>("Textures/downArrow");
            scrollBarTexture = content.Load<Texture2D>("blank");
        }
        /// <summary>
        /// Centres the column on the widest scaled entry text, then clamps it: the left edge is
        /// kept at or left of 30% of the width, and the title-safe bound is applied last so it
        /// wins. E.g. CenterX 640 and a widest entry of 400 give 440; if 30% of the width is 384,
        /// StartX becomes 384.
        /// </summary>
        public void CenterMe(IList<MenuEntry> menuEntries)
        {
            SpriteFont font = ScreenManager.Font;
            float maxWidth = 0;
            float width;

            foreach (MenuEntry entry in menuEntries)
            {
                width = font.MeasureString(entry.Text).X * Scale.X;

                if (width > maxWidth)
                {
                    maxWidth = width;
                }
            }

            StartX = (int)(Functions.CenterX - maxWidth / 2.0f);

            //hack for languages with longer words!
            if (StartX > Functions.PercentOfWidth(0.30))
            {
                StartX = Functions.PercentOfWidth(0.30);
            }
            if (StartX < Functions.TitleSafeX)
            {
                StartX = Functions.TitleSafeX;
            }
        }
        public void MoveStartY(int numLines)
        {
            //draws the menu options higher up!
            StartY += (int)(YOffset * numLines);
        }
        /// <summary>
        /// Unscaled mean text width, used as the arrows' x offset from the column's left edge.
        /// </summary>
        private float CalculateAverageWidth(IList<MenuEntry> menuEntries)
        {
            float totalWidth = 0;

            foreach (MenuEntry curEntry in menuEntries)
            {
                totalWidth += ScreenManager.Font.MeasureString(curEntry.Text).X;
            }

            return totalWidth / menuEntries.Count;
        }
        private int CalculateArrowOffset(IList<MenuEntry> menuEntries)
        {
            return (int)CalculateAverageWidth(menuEntries);
        }
        /// <summary>
        /// Returns the scroll bar's x offset from the left edge, which is at least 30% of the
        /// width. Until the first entry with SecondaryText it widens to clear the longest plain
        /// entry text. After that only entries with SecondaryText count, using SecondaryTextOffset
        /// plus the secondary text width. The trailing space and 1.1 factor add margin.
        /// </summary>
        private float CalculateScrollBarX(IList<MenuEntry> menuEntries)
        {
            float max = Functions.PercentOfWidth(0.3);
            bool settingsStarted = false;
            float width;
            foreach (MenuEntry entry in menuEntries)
            {
                if (!settingsStarted)
                {
                    if (entry.SecondaryText != null)
                    {
                        settingsStarted = true;
                    }
                }

                if (!settingsStarted)
                {
                    width = ScreenManager.Font.MeasureString(entry.Text + " ").X * this.Scale.X * 1.1f;
                    if (width > max)
                    {
                        max = width;
                    }
                }
                else
                {
                    if (entry.SecondaryText != null)
                    {
                        width = entry.SecondaryTextOffset +
                            ScreenManager.Font.MeasureString(entry.SecondaryText + " ").X * this.Scale.X * 1.1f;
                        if (width > max)
                        {
                            max = width;
                        }
                    }
                }
            }

            return max;
        }
        /// <summary>
        /// The track runs from half a step above the first entry to half a step above y. The thumb
        /// spans firstVisible to lastDrawn as fractions of the last index, inset 4 pixels on each
        /// side. E.g. with 11 entries, firstVisible 2, lastDrawn 6 and a 200-pixel track, the thumb
        /// starts 44 pixels down and is 72 tall.
        /// </summary>
        private void DrawScrollBar(int numMenuEntries, float x, float y, byte transitionAlpha)
        {
            float firstPercent = (float)firstVisible / (numMenuEntries - 1);
            float lastPercent = (float)lastDrawn / (numMenuEntries - 1);
            int scrollBarY = (int)(StartY - 0.5f * YOffset);
            int scrollBarWidth = 20;
            int scrollBarHeight = (int)(y - 0.5f * YOffset - scrollBarY);

            Rectangle scrollBarBox = new Rectangle((int)x, scrollBarY, scrollBarWidth, scrollBarHeight);

            Rectangle scrollBox = new Rectangle((int)(x + 0.2f * scrollBarWidth), (int)(scrollBarY + firstPercent * scrollBarHeight + 0.2f * scrollBarWidth), 
                (int)(scrollBarWidth * 0.6f), (int)((lastPercent - firstPercent) * scrollBarHeight - 0.4f * scrollBarWidth));

            DrawFunctions.Draw(ScreenManager.SpriteBatch, scrollBarTexture, scrollBarBox,
                    Functions.Color(Color.Gray, (byte)(0.75f * transitionAlpha)));
            DrawFunctions.Draw(ScreenManager.SpriteBatch, scrollBarTexture, scrollBox,
                    Functions.Color(Color.LightGray, (byte)(0.75f * transitionAlpha)));
        }
        public void Draw(MenuScreen thisScreen, string menuTitle, IList<MenuEntry> menuEntries, int selectedEntry, int numVisible, GameTime gameTime)
        {
            // make sure our entries are in the right place before we draw them
            SpriteBatchWrapper spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            //Look in MenuScreenBuilder OnAddMenuEntry for more details!
            int currentStartY = this.StartY;

            int currentStartX;
            int defaultStartX = Functions.CenterX - Functions.PercentOfActualWidth(0.40);
            if (StartX == 0)
            {
                currentStartX = defaultStartX;
            }
            else
            {
                currentStartX = StartX;
            }

            Vector2 menuDrivingPosition = new Vector2(currentStartX, currentStartY);

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(thisScreen.TransitionPosition, 2);

            if (thisScreen.ScreenState == ScreenState.TransitionOn)
            {
                menuDrivingPosition.X -= transitionOffset * 256;
            }
            else
            {
                menuDrivingPosition.X += transitionOffset * 512;
            }

            #region Draw Virtual Window

            // Scrolling up puts the selected entry at the top at once.
            if (selectedEntry < firstVisible)
            {
                firstVisible = selectedEntry;
            }
            else if (lastDrawn != 0 && selectedEntry > lastDrawn)
            {
                // Scrolling down uses the previous frame's lastDrawn and advances at least one
                // entry per frame. E.g. with numVisible 5, firstVisible 0 and lastDrawn 4,
                // selecting entry 5 gives max(0, 1) = 1.
                int firstDrawn = selectedEntry - numVisible;
                firstVisible = Math.Max(firstDrawn, firstVisible + 1);
            }

            #endregion

            Color color = Functions.Color(Color.White, thisScreen.TransitionAlpha);

            // Draw each menu entry in turn.
            spriteBatch.Begin();

            // The up arrow is the down-arrow texture rotated by pi about its top-left corner, so
            // its position is shifted by the texture's width and height to land the flipped image
            // above the first row.
            if (firstVisible > 0)
            {
                // Computed once from the current left edge and cached, so later changes to StartX
                // or the entries don't move the arrows.
                if (arrowPosX == 0)
                {
                    //startX and ArrowPosX is different from that of menu options!
                    arrowPosX = currentStartX + CalculateArrowOffset(menuEntries);
                }

                DrawFunctions.Draw(ScreenManager.SpriteBatch, downArrowTexture, new Vector2(arrowPosX + downArrowTexture.Width, menuDrivingPosition.Y -
                    MenuEntry.GetHeight(Scale.Y) + downArrowTexture.Height), null, color, (float)Math.PI, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            int numVisibleActual = 0;
            // Reset so it holds the last index drawn in this frame.
            lastDrawn = 0;

            for (int i = firstVisible; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = thisScreen.IsActive && (i == selectedEntry);

                // A spacer adds a blank row above its entry and uses up one of the numVisible
                // slots, so the count can pass numVisible on the last row.
                if (menuEntry.Spacer)
                {
                    menuDrivingPosition.Y += MenuEntry.GetHeight(Scale.Y);
                    numVisibleActual++;
                }

                
                menuEntry.Draw(thisScreen, menuDrivingPosition, this.Scale, isSelected, gameTime);

                menuDrivingPosition.Y += YOffset;
                numVisibleActual++;
                lastDrawn = i;

                if (numVisibleActual >= numVisible)
                {
                    break;
                }
            }

            // The down arrow sits just below the last drawn row when entries remain after it.
            if (lastDrawn < menuEntries.Count - 1)
            {
                if (arrowPosX == 0)
                {
                    //startX and ArrowPosX is different from that of menu options!
                    arrowPosX = currentStartX + CalculateArrowOffset(menuEntries);
                }
                DrawFunctions.Draw(ScreenManager.SpriteBatch, downArrowTexture, new Vector2(arrowPosX, menuDrivingPosition.Y -
                    0.5f * downArrowTexture.Height), color);
            }

            // The scroll bar's bottom follows the position after the last drawn row, and its x
            // offset is cached on first use.
            if (firstVisible > 0 || lastDrawn < menuEntries.Count - 1)
            {
                if (scrollBarOffset == 0)
                {
                    scrollBarOffset = CalculateScrollBarX(menuEntries);
                }

                DrawScrollBar(menuEntries.Count, currentStartX + scrollBarOffset, menuDrivingPosition.Y, thisScreen.TransitionAlpha);
            }

            // The title is centred on its measured text 326 pixels right of the default left edge
            // and 70 scaled pixels above the first entry. It is shifted right when its 1.25-scaled
            // left half would cross the default edge.
            Vector2 titlePosition = new Vector2(defaultStartX + 326, currentStartY - (int)(70 * Scale.Y));
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            if (titlePosition.X - titleOrigin.X * 1.25 < defaultStartX)
            {
                titlePosition.X += (titleOrigin.X - defaultStartX);
            }
            Color titleColor = new Color(192, 192, 192, (int)thisScreen.TransitionAlpha);
            const float titleScale = 1.25f;

            // The title slides up by up to 100 pixels during transitions instead of sideways.
            titlePosition.Y -= transitionOffset * 100;

            DrawFunctions.DrawString(spriteBatch, font, menuTitle, titlePosition, titleColor, 0,
                titleOrigin, titleScale * Scale, SpriteEffects.None, 0);

            spriteBatch.End();
        }

    }
}
