/*
 * Builds the editor's button panels once, in the constructor, then forwards drawing and updating
 * to each panel in list order. All panels share one button texture, one font and the Selection
 * handed in. Panels on the right side are placed from bounds.Width, so their left edge depends on
 * the screen size given at construction. Build only appends to panels and never clears it, so each
 * extra call adds another seven panels on top of the existing ones.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Platformer
{
    public class GUI
    {
        XTexture texture;
        SpriteFont buttonsFont;
        Selection selection;

        public List<Panel> panels;
        public Rectangle bounds;

        public GUI(SpriteFont buttonsFont, List<XTexture> textures, Selection selection, Rectangle bounds)
        {
            this.buttonsFont = buttonsFont;
            // A throwaway Button is created only to read its first allowed texture index. That
            // index selects the panel texture from the shared list, so Button's textures must
            // already be registered.
            this.texture = textures[new Button().allowedTextures[0]];
            this.selection = selection;
            this.bounds = bounds;
            panels = new List<Panel>();
            Build();
        }

        public void Build()
        {
            Button.Type[] buttons;
            Point p;

            // Blank entries take a slot in the array like any other type, so they count toward
            // buttons.Length and shift the positions of the entries after them.
            buttons = new Button.Type[]
            {
                Button.Type.Reset,
                Button.Type.Blank,
                Button.Type.SaveLevel,
                Button.Type.LoadLevel,
                Button.Type.ChangeLevelIndex,
                Button.Type.ShowLevelIndex,
                Button.Type.NewLevel,
                Button.Type.RandomLevel,
            };

            p = new Point(170, 18);
            panels.Add(new Panel(new Point(5, 5), 2, p, buttons, texture, buttonsFont, selection));

            buttons = new Button.Type[]
            {
                Button.Type.ChangeMode,
                Button.Type.ShowMode,
                Button.Type.MoveOrResize,
                Button.Type.ShowMoveOrResize,
            };

            p = new Point(170, 18);
            // The same arguments go to GetPanelSize as to the Panel, so X is bounds.Width minus
            // the panel's own width and its right edge sits flush with the screen. For example, a
            // width of 1280 and a panel width of 340 give X = 940.
            panels.Add(new Panel(new Point(bounds.Width - Panel.GetPanelSize(2, buttons.Length, p).X, 5), 2, p, buttons, texture, buttonsFont, selection));

            buttons = new Button.Type[]
            {
                Button.Type.CollideMode,
                Button.Type.ShowCollideMode,
                Button.Type.ChangeNudgeMode,
                Button.Type.ShowNudgeMode
            };

            p = new Point(170, 18);
            panels.Add(new Panel(new Point(bounds.Width - Panel.GetPanelSize(2, buttons.Length, p).X, 60), 2, p, buttons, texture, buttonsFont, selection));

            buttons = new Button.Type[]
            {
                Button.Type.ChangeTypeDown,
                Button.Type.ChangeTypeUp,
                Button.Type.Blank,
                Button.Type.ShowType
            };

            p = new Point(170, 18);
            // The Y offsets 5, 60, 120, 180 and 470 are fixed and ignore panel heights. Adding
            // entries to a list can therefore make its panel reach into the next one.
            panels.Add(new Panel(new Point(bounds.Width - Panel.GetPanelSize(2, buttons.Length, p).X, 120), 2, p, buttons, texture, buttonsFont, selection));

            buttons = new Button.Type[]
            {
                Button.Type.ChangeTexture,
                Button.Type.Blank,
                Button.Type.ChangeBrightness,
                Button.Type.ShowBrightness,
                Button.Type.ResetColour,
                Button.Type.PosOrNeg,
                Button.Type.ChangeR,
                Button.Type.ChangeG,
                Button.Type.ChangeB,
                Button.Type.ChangeA,
                Button.Type.FlipTextureHorz,
                Button.Type.FlipTextureVert,
                Button.Type.ChangeLayer,
                Button.Type.ShowLayer,
                Button.Type.RepeatX,
                Button.Type.RepeatY,
                Button.Type.ReduceX,
                Button.Type.ReduceY,
                Button.Type.SnapToTexture,
                Button.Type.ChangeFrame,
                Button.Type.ChangeScaleUp,
                Button.Type.ChangeScaleDown,
                Button.Type.Blank,
                Button.Type.ResetTextureScale
            };

            p = new Point(170, 18);
            // This 24-entry list is the longest, which is why the panel after it starts much
            // lower, at 470.
            panels.Add(new Panel(new Point(bounds.Width - Panel.GetPanelSize(2, buttons.Length, p).X, 180), 2, p, buttons, texture, buttonsFont, selection));

            buttons = new Button.Type[]
            {
                Button.Type.ChangeFeature,
                Button.Type.ShowFeature,
                Button.Type.Blank,
                Button.Type.ShowValue,
                Button.Type.LowerSpriteFeature,
                Button.Type.RaiseSpriteFeature,
                Button.Type.Grow,
                Button.Type.Shrink
            };

            p = new Point(170, 18);
            panels.Add(new Panel(new Point(bounds.Width - Panel.GetPanelSize(2, buttons.Length, p).X, 470), 2, p, buttons, texture, buttonsFont, selection));

            buttons = new Button.Type[]
            {
                Button.Type.ShowPosition,
                Button.Type.ShowDimensions,
                Button.Type.ShowTextureScale
            };

            p = new Point(170,18);
            // Anchored bottom-left: Y is bounds.Height minus the panel height.
            panels.Add(new Panel(new Point(5, bounds.Height - Panel.GetPanelSize(3, buttons.Length, p).Y), 3, p, buttons, texture, buttonsFont, selection));
            
        }

        /// <summary>
        /// Panels are drawn in the order they were added, so a later panel draws over an earlier
        /// one where they overlap.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            for (int j = 0; j < panels.Count; j++)
                panels[j].Draw(spriteBatch);
        }

        public void Update(GameTime gameTime)
        {
            // Each panel receives the shared selection on every update.
            for (int j = 0; j < panels.Count; j++)
                panels[j].Update(gameTime, selection);
        }
    }
}
