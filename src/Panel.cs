/*
 * Lays out buttons in a grid, filling each row left to right before the next row, and passes Draw
 * and Update to every button. GetPanelSize computes the outer size of the same grid, so callers
 * can size a panel before building it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Platformer
{
    public class Panel
    {
        public List<Button> buttons;
        public Point position;
        public int columns;
        /// <summary>
        /// Static, so every panel shares one gap between buttons.
        /// </summary>
        static public Point padding = new Point(5, 5);

        public Panel(Point position, int columns, Point buttonSize, Button.Type[] buttonTypes,
            XTexture texture, SpriteFont font, Selection selection)
        {
            this.position = position;
            this.columns = columns;

            buttons = new List<Button>();

            for (int i = 0; i < buttonTypes.Length; i++)
            {
                // Index to grid cell: with 3 columns, i = 4 gives column 1, row 1, so the button
                // sits one button size plus one padding right and down from position.
                int x = i % columns;
                int y = i / columns;
                Point location = new Point(position.X + x *
                    buttonSize.X + x * padding.X, position.Y + y *
                    buttonSize.Y + y * padding.Y);

                buttons.Add(new Button(location, buttonSize, texture, font, 
                    buttonTypes[i], selection));
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Draw(spriteBatch);
        }
        public void Update(GameTime gameTime, Selection selection)
        {
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Update(gameTime, selection);
        }
        /// <summary>
        /// A partial last row counts as a row; 7 buttons in 3 columns give height for 3 rows.
        /// Columns must be non-zero.
        /// </summary>
        public static Point GetPanelSize(int columns, int numButtons, Point buttonSize)
        {
            int rows = (numButtons + columns - 1) / columns;
            // Each column and row adds its padding, including the last, which matches the spacing
            // the constructor uses.
            return new Point(columns * buttonSize.X + columns * padding.X, 
                rows * buttonSize.Y + rows * padding.Y);
        }
    }
}
