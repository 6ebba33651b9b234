/*
 * Drives the editor inside a running game through one virtual pad: toggling with Back, moving the
 * pointer, picking up, moving, resizing, nudging and placing pieces, the buttons that edit the
 * held piece, and the reset, clear and random-level buttons. Every test starts from a fresh run
 * and opens the editor on a generated level. The test reads the game's Selection and scene lists
 * directly and checks them after presses and frames.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Platformer.Tests
{
    /// <summary>
    /// The editor's jobs, run in the real game through pad one.
    /// </summary>
    public class EditorTests
    {
        GameRun run = new GameRun(1);

        /// <summary>
        /// Read fresh on each use, so it always gives the game's current Selection.
        /// </summary>
        Selection selection { get { return run.game.selection; } }

        /// <summary>
        /// Puts the pick cursor on the piece, then presses A.
        /// </summary>
        void Pick(Sprite piece)
        {
            // The offset of 2 pixels keeps the cursor inside the piece and away from its edge.
            selection.currentSprite.rectangle.Location = piece.rectangle.Location + new Point(2, 2);
            run.Press(0, "A");
        }

        [Fact]
        public void BackTogglesEditorAndRightStickMovesClampedPointer()
        {
            run.OpenEditor();
            Assert.True(run.game.editorMode);
            // The editor's GUI builds seven panels, and its drawing reaches the back buffer, as
            // the colour of the pixel at (20, 10) shows.
            Assert.Equal(7, run.game.gui.panels.Count);
            Color[] pixel = new Color[1];
            run.game.GraphicsDevice.GetBackBufferData(new Rectangle(20, 10, 1, 1), pixel, 0, 1);
            Assert.Equal(new Color(40, 40, 90), pixel[0]);

            Sprite pointer = GameRun.Field<Sprite>(selection, "mouseSprite");
            int x = pointer.rectangle.X;
            run.Press(0, "RightX", 3);
            Assert.True(pointer.rectangle.X > x);
            run.Press(0, "RightX", 200);
            run.Press(0, "RightY", 200, -1);
            // The pointer stops six pixels in from the window's right and bottom edges, at (1274,
            // 714). In this control's values, -1 on a Y axis means down.
            Assert.Equal(new Point(1280 - 6, 720 - 6), pointer.rectangle.Location);

            Player p = run.level.scene.players[0];
            Point still = p.rectangle.Location;
            run.Frames(10);
            // While editing, play is paused, so the player does not fall or move over ten frames.
            Assert.Equal(still, p.rectangle.Location);

            run.Press(0, "Back");
            Assert.False(run.game.editorMode);
        }

        [Fact]
        public void PickedPieceFollowsStickAndIsPlacedBack()
        {
            run.OpenEditor();
            Sprite block = run.level.scene.sprites[1];
            int count = run.level.scene.sprites.Count;
            Pick(block);
            Assert.Equal(Selection.Mode.Place, selection.currentMode);
            // Picking a piece switches to Place mode and takes the piece out of the scene until it
            // is placed again.
            Assert.DoesNotContain(block, run.level.scene.sprites);

            run.Press(0, "LeftX", 10);
            Assert.True(selection.currentSprite.rectangle.X > block.rectangle.X);
            Point moved = selection.currentSprite.rectangle.Location;
            run.Press(0, "A");
            Assert.Equal(count, run.level.scene.sprites.Count);
            // Placing puts the piece back at the end of the sprites list, so the list keeps its
            // old count but the piece's index changes.
            Assert.Equal(moved, run.level.scene.sprites[count - 1].rectangle.Location);

            // Resize mode widens with the same stick.
            int width = selection.currentSprite.rectangle.Width;
            run.Click(Button.Type.MoveOrResize);
            run.Press(0, "LeftX", 10);
            Assert.True(selection.currentSprite.rectangle.Width > width);
            Assert.Equal(moved, selection.currentSprite.rectangle.Location);
            run.Click(Button.Type.MoveOrResize);

            // Nudge mode steps one unit per push.
            run.Click(Button.Type.ChangeNudgeMode);
            run.Press(0, "LeftX", 10);
            Assert.Equal(moved.X + 1, selection.currentSprite.rectangle.X);

            // Collide mode pushes the piece out of a solid block it is laid over.
            run.Click(Button.Type.ChangeNudgeMode, 2);
            run.Click(Button.Type.CollideMode);
            Sprite ground = run.level.scene.sprites[0];
            // The piece is laid 4 pixels into the top of the ground, and one frame of collide mode
            // lifts it until its bottom meets the ground's top.
            selection.currentSprite.rectangle.Location = new Point(ground.rectangle.X, ground.rectangle.Y - selection.currentSprite.rectangle.Height + 4);
            run.Frames(1);
            Assert.Equal(ground.rectangle.Y, selection.currentSprite.rectangle.Bottom);
        }

        [Fact]
        public void ButtonsActOnTheSelectedPiece()
        {
            run.OpenEditor();
            run.Click(Button.Type.ChangeMode);
            Assert.Equal(Selection.Mode.Place, selection.currentMode);

            run.Click(Button.Type.ChangeTypeUp);
            Assert.IsType<Sproingy>(selection.currentSprite);
            Assert.Equal("Sproingy", GameRun.Field<string>(run.FindButton(Button.Type.ShowType), "label"));
            Assert.Equal("Power", GameRun.Field<string>(run.FindButton(Button.Type.ShowFeature), "label"));
            int sproingys = run.level.scene.sproingys.Count;
            run.Press(0, "A");
            Assert.Equal(sproingys + 1, run.level.scene.sproingys.Count);
            run.Click(Button.Type.RaiseSpriteFeature);
            // The raise applies to the held copy, not the one just placed, taking its power from 1
            // to 1.1.
            Assert.Equal(1.1, ((Sproingy)selection.currentSprite).power, 6);
            run.Click(Button.Type.ChangeFeature);
            Assert.Equal("Type", GameRun.Field<string>(run.FindButton(Button.Type.ShowFeature), "label"));

            run.Click(Button.Type.ChangeTypeDown);
            Sprite piece = selection.currentSprite;
            XTexture texture = piece.texture;
            run.Click(Button.Type.ChangeTexture);
            Assert.NotSame(texture, piece.texture);

            run.Click(Button.Type.PosOrNeg);
            run.Click(Button.Type.ChangeBrightness);
            run.Click(Button.Type.ChangeA);
            // Colour edits act on the held piece: PosOrNeg sets their direction, then brightness
            // and alpha each take one step.
            Assert.Equal(new Color(250, 250, 250, 250), piece.color);
            run.Click(Button.Type.ResetColour);
            Assert.Equal(Color.LightGray, piece.color);

            run.Click(Button.Type.FlipTextureVert);
            Assert.Equal(SpriteEffects.FlipVertically, piece.spriteEffects);
            run.Click(Button.Type.ChangeLayer);
            Assert.Equal(0.4f, piece.layer);

            // The second Sprite texture is the 128 x 112 platform.
            run.Click(Button.Type.RepeatX);
            run.Click(Button.Type.RepeatY, 2);
            run.Click(Button.Type.ReduceY);
            // One RepeatX click gives two tiles across, 256 wide. Two RepeatY clicks followed by
            // one ReduceY leave two tiles down, 224 high.
            Assert.Equal(new Point(256, 224), piece.rectangle.Size);
            run.Click(Button.Type.ChangeScaleUp);
            Assert.Equal(1.02, piece.textureScale, 6);
            // A scale change resizes the piece to one texture at the new scale: 128 x 1.02 =
            // 130.56 and 112 x 1.02 = 114.24, both cut to 130 x 114.
            Assert.Equal(new Point(130, 114), piece.rectangle.Size);
            run.Click(Button.Type.ResetTextureScale);
            run.Click(Button.Type.Shrink);
            // With the scale reset to one texture, Shrink takes 5 pixels off each side: 128 - 10 =
            // 118 and 112 - 10 = 102.
            Assert.Equal(new Point(118, 102), piece.rectangle.Size);
            run.Frames(1);
            // The size label changes only when a frame runs, which is why one frame passes before
            // it is read.
            Assert.Equal("118 x 102", GameRun.Field<string>(run.FindButton(Button.Type.ShowDimensions), "label"));
        }

        [Fact]
        public void NewLevelRandomAndResetButtons()
        {
            run.OpenEditor();
            MovingPlatform platform = new MovingPlatform(new Point(0, -800), new Point(128, 32), run.level.scene.sprites[0].texture, 0.5f, new Point(200, 0));
            run.level.scene.movingPlatforms.Add(platform);
            // The platform is moved away from where it was made; Reset moves it back to x 0.
            platform.rectangle.X = 150;
            run.Click(Button.Type.Reset);
            Assert.Equal(0, platform.rectangle.X);

            run.Click(Button.Type.NewLevel);
            Assert.Empty(run.level.scene.sprites);
            Assert.Empty(run.level.scene.players);

            run.Click(Button.Type.RandomLevel);
            // After NewLevel empties the scene, RandomLevel builds a new one, and the level count
            // reads 2.
            Assert.Equal(2, run.level.progress);
            Assert.NotEmpty(run.level.scene.sprites);
            Assert.NotEmpty(run.level.scene.players);
        }
    }
}
