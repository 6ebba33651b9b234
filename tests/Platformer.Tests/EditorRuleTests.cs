/*
 * Checks editor rules against plain objects with no graphics device. Raising and lowering a
 * piece's numbered feature stops at fixed ends, while enum features and some ranges wrap round.
 * Placing a piece puts it in its type's scene list, and removing it takes it back out. Panels lay
 * buttons out in rows of fixed cells. All tests share one Selection built with two blank textures
 * and a null font.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace Platformer.Tests
{
    /// <summary>
    /// Editor rules that need no graphics device: feature limits, the scene lists pieces go to,
    /// and panel layout.
    /// </summary>
    public class EditorRuleTests
    {
        /// <summary>
        /// Two blank textures are enough to give the selection a texture list. A null font works
        /// because nothing here draws text.
        /// </summary>
        Selection selection = new Selection(Point.Zero, new List<XTexture> { new XTexture(), new XTexture() }, 0, null);

        /// <summary>
        /// Picks which piece and which feature, by sub-mode index, the raise and lower buttons act
        /// on, then presses one of them a number of times.
        /// </summary>
        void Step(Sprite piece, int subMode, bool raise, int times)
        {
            selection.currentSprite = piece;
            selection.currentSubMode = subMode;
            for (int i = 0; i < times; i++)
                if (raise)
                    selection.RaiseSpriteFeature();
                else
                    selection.LowerSpriteFeature();
        }

        [Fact]
        public void NumericFeaturesClampAtTheirEnds()
        {
            Sproingy sproingy = new Sproingy { power = 1 };
            // Sixty steps of 0.1 from 1 would reach 7, so the results show the ends: power stays
            // within 0.5 to 5, projectile speed within 0.1 to 5.
            Step(sproingy, 0, true, 60);
            Assert.Equal(5, sproingy.power);
            Step(sproingy, 0, false, 60);
            Assert.Equal(0.5, sproingy.power);

            Projectile projectile = new Projectile { speed = 1 };
            Step(projectile, 0, true, 60);
            Assert.Equal(5, projectile.speed);
            Step(projectile, 0, false, 60);
            Assert.Equal(0.1, projectile.speed);

            Monster monster = new Monster { speedScale = 1, maxJumpSpeed = 1 };
            // For a Monster, sub-mode 1 is speedScale, which stops at 2 and 0.1, and sub-mode 2 is
            // maxJumpSpeed, which stops at 4.
            Step(monster, 1, true, 30);
            Step(monster, 2, true, 40);
            Assert.Equal(2, monster.speedScale);
            Assert.Equal(4, monster.maxJumpSpeed);
            Step(monster, 1, false, 30);
            Assert.Equal(0.1, monster.speedScale);

            MovingPlatform platform = new MovingPlatform(Point.Zero, new Point(10, 10), null, 0, Point.Zero);
            // Sub-mode 0 is the platform's horizontal travel limit, which stops at 1000. Sub-mode
            // 1 is the vertical limit, which cannot go below 0. Sub-mode 2 is compSpeed, which
            // stays within 0 to 1.
            Step(platform, 0, true, 300);
            Step(platform, 2, true, 20);
            Assert.Equal(1000, platform.limits.X);
            Assert.Equal(1f, platform.compSpeed);
            Step(platform, 1, false, 3);
            Assert.Equal(0, platform.limits.Y);
            Step(platform, 2, false, 20);
            Assert.Equal(0f, platform.compSpeed);

            Teleport teleport = new Teleport();
            // Lowering keeps the teleport index at 0 or above, and three raises of sub-mode 3 land
            // the destination level index on 3.
            Step(teleport, 0, false, 3);
            Step(teleport, 3, true, 3);
            Assert.Equal(0, teleport.teleportIndex);
            Assert.Equal(3, teleport.levelIndex);
        }

        [Fact]
        public void EnumFeaturesAndRangesWrapRound()
        {
            Sproingy sproingy = new Sproingy();
            // Enum features wrap: lowering from the default Sproingy type lands on Right, and
            // raising goes back to Floor.
            Step(sproingy, 1, false, 1);
            Assert.Equal(Sproingy.SproingyType.Right, sproingy.currentType);
            Step(sproingy, 1, true, 1);
            Assert.Equal(Sproingy.SproingyType.Floor, sproingy.currentType);

            Belt belt = new Belt { power = 10 };
            // Belt power wraps inside 3 to 10: one step up from 10 gives 3, and one step down from
            // 3 gives 10.
            Step(belt, 1, true, 1);
            Assert.Equal(3, belt.power);
            Step(belt, 1, false, 1);
            Assert.Equal(10, belt.power);

            ZoomZone zone = new ZoomZone { cameraScale = 2 };
            // Camera scale wraps inside 0.1 to 2 in the same way.
            Step(zone, 0, true, 1);
            Assert.Equal(0.1, zone.cameraScale);
            Step(zone, 0, false, 1);
            Assert.Equal(2, zone.cameraScale);

            Player player = new Player { playerIndex = PlayerIndex.Four };
            Step(player, 0, true, 1);
            Assert.Equal(PlayerIndex.One, player.playerIndex);
            Step(player, 0, false, 1);
            Assert.Equal(PlayerIndex.Four, player.playerIndex);

            Text text = new Text();
            Step(text, 0, false, 1);
            // Changing a Text's message enum also changes the words it shows.
            Assert.Equal(Text.TextMessage.TrainRunJump, text.textenum);
            Assert.Equal("Hold down RB to run.", text.words);

            Teleport teleport = new Teleport();
            Step(teleport, 2, false, 1);
            Assert.Equal(Teleport.TeleportType.ChangeLevel, teleport.currentType);

            TouchFaller faller = new TouchFaller();
            Step(faller, 0, true, 1);
            // A TouchFaller's only feature is a flag, and raising it sets it to true.
            Assert.True(faller.inverted);
        }

        /// <summary>
        /// Each row pairs a piece with the name of the Level.allSprites field it should be stored
        /// in; the test fetches that field by name through reflection.
        /// </summary>
        public static IEnumerable<object[]> Pieces()
        {
            yield return new object[] { new Sproingy(), "sproingys" };
            yield return new object[] { new Belt(), "belts" };
            yield return new object[] { new ZoomZone(), "zoomZones" };
            yield return new object[] { new Text(), "texts" };
            yield return new object[] { new Teleport(), "teleports" };
            yield return new object[] { new CheckPoint(), "cps" };
            yield return new object[] { new Player(), "players" };
            yield return new object[] { new Monster(), "monsters" };
            yield return new object[] { new Coin(), "coins" };
            yield return new object[] { new Projectile(), "projectiles" };
            yield return new object[] { new Hazard(), "hazards" };
            yield return new object[] { new TouchFaller(), "touchfallers" };
            yield return new object[] { new Thwumper(), "thwumpers" };
            yield return new object[] { new UpDown(), "updowns" };
            yield return new object[] { new MovingPlatform(Point.Zero, new Point(10, 10), null, 0, Point.Zero), "movingPlatforms" };
            yield return new object[] { new Background(), "backgroundSprites" };
            yield return new object[] { new Decal(), "decals" };
            yield return new object[] { new Sprite(), "sprites" };
        }

        [Theory]
        [MemberData(nameof(Pieces))]
        public void PlacedPiecesGoToTheirOwnListAndPickedOnesLeaveIt(Sprite piece, string list)
        {
            // Null texture lists and a null Random are enough, because only HandleSelection is
            // used.
            Level level = new Level(null, null, null, null, null);
            selection.currentSprite = piece;
            selection.placed = true;
            // HandleSelection turns the placed flag into an add to the matching list and clears
            // the flag, so the same piece is not added again on the next call.
            level.HandleSelection(selection);

            IList pieces = (IList)typeof(Level.allSprites).GetField(list).GetValue(level.scene);
            Assert.Single(pieces);
            Assert.False(selection.placed);

            // Removal goes through spriteToRemove, which HandleSelection takes out of the list and
            // then sets back to null.
            selection.spriteToRemove = (Sprite)pieces[0];
            level.HandleSelection(selection);
            Assert.Empty(pieces);
            Assert.Null(selection.spriteToRemove);
        }

        [Fact]
        public void PanelsLayButtonsOutRowByRow()
        {
            // Each cell is the button size plus 5 in each direction, 175 x 23. Seven buttons in
            // two columns need four rows, so 2 x 175 = 350 wide and 4 x 23 = 92 high. Three
            // buttons in three columns fit in one row, 525 x 23.
            Assert.Equal(new Point(350, 92), Panel.GetPanelSize(2, 7, new Point(170, 18)));
            Assert.Equal(new Point(525, 23), Panel.GetPanelSize(3, 3, new Point(170, 18)));

            Button.Type[] types = { Button.Type.Blank, Button.Type.Blank, Button.Type.Blank };
            Panel panel = new Panel(new Point(5, 5), 2, new Point(170, 18), types, null, null, selection);
            // The first button sits at the panel's origin, the next one 175 to the right, and the
            // third wraps to the second row, 23 lower.
            Assert.Equal(new Point(5, 5), panel.buttons[0].rectangle.Location);
            Assert.Equal(new Point(180, 5), panel.buttons[1].rectangle.Location);
            Assert.Equal(new Point(5, 28), panel.buttons[2].rectangle.Location);
        }
    }
}
