/*
 * Runs a gamepad menu as a highlight sprite that moves among three fixed screen positions. Update
 * first checks A on the current entry, then moves the selection with the left stick's vertical
 * axis. Only entry 0 acts: pressing A there sets flag to NewGame, and the menu itself never sets
 * it back to NULL.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Platformer.Library;

namespace Platformer
{
    public class MainMenu
    {
        public enum FlagType
        {
            NULL, NewGame,
        };

        #region Attributes

        private Point[] points;
        private int selectedIndex = 0;
        /// <summary>
        /// Equals the last index of points, so clamping to it keeps points[selectedIndex] in range.
        /// </summary>
        private int maxSelectedIndex = 2;
        private Sprite sel;
        private Rectangle window;
        private SpriteFont font;
        public FlagType flag;

        /// <summary>
        /// Holds the time the stick has been held in one direction. A move happens only when this
        /// is 0.
        /// </summary>
        private int switchTimer = 0;
        private int maxSwitchTimer = 500;

        #endregion

        #region Constructors

        public MainMenu(Rectangle window, XTexture selection, SpriteFont font)
        {
            this.flag = FlagType.NULL;
            this.window = window;
            this.font = font;

            Point size = new Point(333, 90);

            // Order matters: index 0 is the top entry, and a downward stick push increases the
            // index.
            this.points = new Point[] {
                new Point(474, 200),
                new Point(474, 327),
                new Point(474, 455)};

            this.sel = new Sprite(points[0], size,
                selection, false);
            this.sel.layer = 0.0f;
            this.sel.noScroll = true;
        }
        #endregion

        #region Methods

        public void Update(GameTime gameTime, GamePadState currentState)
        {
            // Click runs before selection, so A acts on the entry chosen by the previous update,
            // not one moved to in this frame.
            UpdateClick(currentState);
            UpdateSelection(gameTime, currentState);
        }

        /// <summary>
        /// Updates screen clicks
        /// </summary>
        /// <param name="currentState">The current gamepad state</param>
        private void UpdateClick(GamePadState currentState)
        {
            // Entries 1 and 2 have no action yet, so pressing A on them does nothing.
            switch (this.selectedIndex)
            {
                case 0:
                    if (currentState.Buttons.A == ButtonState.Pressed)
                        this.flag = FlagType.NewGame;
                    break;
                case 1:
                    break;
                case 2:
                    break;
            }
        }

        /// <summary>
        /// Updates the changing the index 
        /// </summary>
        /// <param name="currentState">Current Gamepad State</param>
        private void UpdateSelection(GameTime gameTime, GamePadState currentState)
        {
            // A downward push moves once right away, then again after the timer passes 500 ms and
            // wraps to 0. With 16 ms frames, the timer reaches 512 and resets, and the next frame
            // moves, giving roughly one step per 528 ms. The index stops at 2.
            if (currentState.ThumbSticks.Left.Y < 0.0f)
            {
                if (switchTimer == 0)
                {
                    this.selectedIndex++;
                    if (this.selectedIndex > maxSelectedIndex)
                        this.selectedIndex = maxSelectedIndex;
                }

                this.switchTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (this.switchTimer > this.maxSwitchTimer)
                    this.switchTimer = 0;
            }
            else if (currentState.ThumbSticks.Left.Y > 0.0f)
            {
                if (switchTimer == 0)
                {
                    this.selectedIndex--;
                    if (this.selectedIndex < 0)
                        this.selectedIndex = 0;
                }

                this.switchTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (this.switchTimer > this.maxSwitchTimer)
                    this.switchTimer = 0;
            }
            else
                this.switchTimer = 0;

            // The highlight is re-placed every update, so it always matches selectedIndex.
            this.sel.rectangle.X = points[selectedIndex].X;
            this.sel.rectangle.Y = points[selectedIndex].Y;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            sel.Draw(spriteBatch);
        }
        #endregion
    }
}
