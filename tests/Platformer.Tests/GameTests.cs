/*
 * Each test builds a fresh GameRun, which is the real game with virtual pads, and steers it in one
 * of two ways: by holding pad controls over whole frames, or by writing level and player fields
 * directly. It then checks the state the game has reached. Private fields are read through
 * GameRun.Field. Pixel checks read the back buffer after a frame has been drawn.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Platformer.Tests
{
    /// <summary>
    /// One run of the real game per job, driven through virtual pads.
    /// </summary>
    public class GameTests
    {
        [Fact]
        public void StartShowsMenuAndStickMovesHighlight()
        {
            // The GameRun constructor has already run two frames, so the menu is up before any
            // input.
            GameRun run = new GameRun(1);
            Assert.True(run.game.inMenu);
            // Press holds the stick for one frame and then releases it, so each push moves the
            // highlight one step: -1 takes selectedIndex from 0 to 1, and +1 brings it back to 0.
            run.Press(0, "LeftY", 1, -1);
            Assert.Equal(1, GameRun.Field<int>(run.game.mainMenu, "selectedIndex"));
            run.Press(0, "LeftY", 1, 1);
            Assert.Equal(0, GameRun.Field<int>(run.game.mainMenu, "selectedIndex"));
        }

        [Fact]
        public void NewGameBuildsTutorialWithOnePlayerPerPad()
        {
            // Two pads give two players, and the second one is expected to carry PlayerIndex.Two
            // and walkIndex 5.
            GameRun run = new GameRun(2);
            run.NewGame();
            Assert.False(run.game.inMenu);
            Assert.Equal(1, run.level.progress);
            Assert.False(run.level.doneTutorial);
            Assert.Equal(2, run.level.scene.players.Count);
            Assert.Equal(PlayerIndex.Two, run.level.scene.players[1].playerIndex);
            Assert.Equal(5, run.level.scene.players[1].walkIndex);
        }

        [Fact]
        public void NewGameLaysDecalsOnTheGround()
        {
            GameRun run = new GameRun(1);
            run.NewGame();
            // The tutorial's GenerateOverlapDecals and GenerateOnDecals lay these, on ground pieces only.
            int[] laid = { 5, 6, 7, 9, 10, 12 };
            // Decals are matched by texture index, so the test passes if any decal uses one of
            // those six entries of Decal.validTextures.
            Assert.Contains(run.level.scene.decals, d => laid.Any(i => d.texture.textureIndex == Decal.validTextures[i]));
        }

        [Fact]
        public void PlayerWalksRunsJumpsTwiceAndCameraFollows()
        {
            GameRun run = new GameRun(1);
            run.NewGame();
            run.Frames(60);
            Player p = run.level.scene.players[0];
            int x = p.rectangle.X;

            run.pads[0].Set("LeftX", 1);
            run.Frames(20);
            Assert.True(p.rectangle.X > x);
            // After 20 frames of full stick, speed is expected to have reached maxWalkSpeed
            // exactly, compared to 6 decimal places.
            Assert.Equal(p.maxWalkSpeed, p.speed, 6);

            run.pads[0].Set("RightShoulder", 1);
            run.Frames(5);
            // Holding RightShoulder along with the stick is expected to push speed past walking
            // speed.
            Assert.True(p.speed > p.maxWalkSpeed);
            run.pads[0].Set("RightShoulder", 0);
            run.pads[0].Set("LeftX", 0);

            run.Frames(40);
            int y = p.rectangle.Y;
            // Screen Y grows downward, so a smaller Y means the player rose. The first press is a
            // single jump, and the second press, made while still in the air, sets jumpedTwice.
            run.Press(0, "A", 3);
            Assert.True(p.rectangle.Y < y);
            Assert.False(p.jumpedTwice);
            run.Press(0, "A", 3);
            Assert.True(p.jumpedTwice);

            // The camera position is expected to fall inside the player's rectangle.
            Assert.True(p.rectangle.Contains(run.game.camera.position));
        }

        [Fact]
        public void ReachingTheEndBuildsTheNextLevel()
        {
            GameRun run = new GameRun(1);
            run.NewGame();
            run.Frames(10);
            Sprite end = GameRun.Field<Sprite>(run.level, "end");
            // The player is placed with its bottom on the top of the private end sprite: Y is
            // end.Y minus the player's height.
            run.level.scene.players[0].rectangle.Location = new Point(end.rectangle.X, end.rectangle.Y - run.level.scene.players[0].rectangle.Height);
            run.Frames(30);
            Assert.Equal(2, run.level.progress);
            Assert.True(run.level.doneTutorial);
            Assert.Equal(Level.Difficulty.Easy, run.level.levelDifficulty);
        }

        /// <summary>
        /// In ProgressionMovesThroughTiersAndBosses, a Success raises progress by one (1 to 2, 16
        /// to 17). These rows therefore build levels 9, 16 and 21, one boss level for each tier.
        /// </summary>
        [Theory]
        [InlineData(8, Level.Difficulty.Easy)]
        [InlineData(15, Level.Difficulty.Normal)]
        [InlineData(20, Level.Difficulty.Hard)]
        public void BossLevelsGenerateAndRun(int before, Level.Difficulty tier)
        {
            GameRun run = new GameRun(1);
            run.NewGame();
            run.level.progress = before;
            run.game.GenerateLevel(Level.LastMissionType.Success);
            Assert.True(run.level.bossLevel);
            Assert.Equal(tier, run.level.levelDifficulty);
            Assert.NotEmpty(run.level.scene.monsters);
            // Three hundred frames run with no assertion, so the boss level passes as long as
            // nothing throws.
            run.Frames(300);
        }

        [Fact]
        public void GhostIsRevivedWithYAndAllGhostsReset()
        {
            GameRun run = new GameRun(2);
            run.NewGame();
            run.Frames(60);
            Player one = run.level.scene.players[0], two = run.level.scene.players[1];

            one.dead = true;
            run.Frames(1);
            Assert.True(one.ghost);
            // The ghost is moved onto player two, whose pad is index 1. Holding Y there for two
            // frames is expected to revive it.
            one.rectangle.Location = two.rectangle.Location;
            run.pads[1].Set("Y", 1);
            run.Frames(2);
            run.pads[1].Set("Y", 0);
            Assert.False(one.ghost);

            one.dead = true;
            // When both players are dead at once, both are expected to be reset out of ghost
            // state, with a single death counted.
            two.dead = true;
            run.Frames(2);
            Assert.False(one.ghost || two.ghost);
            Assert.Equal(1, run.level.playerDeaths);
        }

        [Fact]
        public void TooManyResetsOrTimeOutFailsTheLevel()
        {
            GameRun run = new GameRun(1);
            run.NewGame();
            run.level.progress = 12;
            run.game.GenerateLevel(Level.LastMissionType.Success);
            run.Frames(2);
            // One death past the limit fails the level. After the first failure progress is
            // expected at 12 with playerDeaths cleared, and after the timeout it is expected at
            // 11, one lower each time.
            run.level.playerDeaths = run.level.maxPlayerDeaths + 1;
            run.Frames(1);
            Assert.Equal(12, run.level.progress);
            Assert.Equal(1, run.level.failCount);
            Assert.Equal(0, run.level.playerDeaths);

            run.level.timer = run.level.maxTimer + 1;
            run.Frames(1);
            Assert.Equal(11, run.level.progress);
            Assert.Equal(2, run.level.failCount);
        }

        static bool HasWhite(GameRun run, Rectangle area)
        {
            // The area must lie inside the back buffer. The test looks for a pixel that is exactly
            // Color.White.
            Color[] pixels = new Color[area.Width * area.Height];
            run.game.GraphicsDevice.GetBackBufferData(area, pixels, 0, pixels.Length);
            return System.Array.IndexOf(pixels, Color.White) >= 0;
        }

        [Fact]
        public void HudAndSpeechAreDrawn()
        {
            GameRun run = new GameRun(1);
            run.NewGame();
            run.Frames(30);
            Player p = run.level.scene.players[0];
            // This 60 by 14 box starts 24 pixels above drawTest, where speech is expected to
            // appear, and it must be blank before Say.
            Rectangle overHead = new Rectangle((int)p.drawTest.X, (int)p.drawTest.Y - 24, 60, 14);
            Assert.False(HasWhite(run, overHead));

            p.Say("Hello there");
            run.Frames(1);
            // The top 30 rows across a width of 1280 are expected to hold the white HUD text.
            Assert.True(HasWhite(run, new Rectangle(0, 0, 1280, 30)));
            Assert.True(HasWhite(run, overHead));
        }
    }
}
