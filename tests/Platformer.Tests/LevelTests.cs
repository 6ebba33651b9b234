/*
 * These tests check the level rules: progress, tiers and bosses, failure step-back, apples,
 * checkpoints and teleports. They do this by calling GenerateLevel directly or by calling one
 * object's Update with hand-set players and pad states. Each test gets its own GameRun, so
 * failCount and other counters start from the game's own defaults.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Platformer.Tests
{
    /// <summary>
    /// Rules of the level loop, on a game whose content is loaded.
    /// </summary>
    public class LevelTests
    {
        GameRun run = new GameRun(1);

        /// <summary>
        /// ProgressionMovesThroughTiersAndBosses keeps the returned Level across later calls, which
        /// relies on GenerateLevel refilling the same Level object.
        /// </summary>
        Level Generate(int progress, Level.LastMissionType lastMission)
        {
            run.level.progress = progress;
            run.game.GenerateLevel(lastMission);
            return run.level;
        }

        [Fact]
        public void ProgressionMovesThroughTiersAndBosses()
        {
            // A New mission from progress 5 resets to the tutorial: progress 1, Easy, tutorial not
            // done.
            Level level = Generate(5, Level.LastMissionType.New);
            Assert.Equal(1, level.progress);
            Assert.Equal(Level.Difficulty.Easy, level.levelDifficulty);
            Assert.False(level.doneTutorial);

            Generate(1, Level.LastMissionType.Success);
            Assert.Equal(2, level.progress);
            Assert.True(level.doneTutorial);
            // Once the tutorial is done, a normal level allows 3 deaths, while a boss level allows
            // only 1.
            Assert.Equal(3, level.maxPlayerDeaths);

            Generate(8, Level.LastMissionType.Success);
            Assert.True(level.bossLevel);
            Assert.Equal(1, level.maxPlayerDeaths);
            Assert.Equal(Level.Difficulty.Easy, level.levelDifficulty);

            // Level 10 is expected to be an ordinary Normal level, and level 17 is expected to be
            // Hard.
            Generate(9, Level.LastMissionType.Success);
            Assert.False(level.bossLevel);
            Assert.Equal(Level.Difficulty.Normal, level.levelDifficulty);

            Generate(16, Level.LastMissionType.Success);
            Assert.Equal(17, level.progress);
            Assert.Equal(Level.Difficulty.Hard, level.levelDifficulty);
        }

        /// <summary>
        /// Each row gives the level failed from, the level expected after the failure, and the
        /// tier. A failure steps back one (5 to 4) but not below a tier start (1, 10, 17).
        /// </summary>
        [Theory]
        [InlineData(1, 1, Level.Difficulty.Easy)]
        [InlineData(5, 4, Level.Difficulty.Easy)]
        [InlineData(10, 10, Level.Difficulty.Normal)]
        [InlineData(17, 17, Level.Difficulty.Hard)]
        public void FailureStepsBackNoFurtherThanTheTierStart(int from, int to, Level.Difficulty tier)
        {
            // A Success from one below lands on from, so the failure starts from that level. The
            // infection value of 7 checks that failing clears it.
            Generate(from - 1, Level.LastMissionType.Success);
            run.level.infection = 7;
            Level level = Generate(from, Level.LastMissionType.Failed);
            Assert.Equal(to, level.progress);
            Assert.Equal(tier, level.levelDifficulty);
            Assert.Equal(0, level.infection);
            Assert.Equal(1, level.failCount);
        }

        [Fact]
        public void EatingAnAppleRaisesInfectionOnce()
        {
            run.NewGame();
            Level level = run.level;
            Coin coin = level.scene.coins[0];
            Player p = level.scene.players[0];
            // On the first frame the apple is eaten: infection 1, the coin is inactive, and one
            // coin is found. The second frame must not count it again.
            p.rectangle.Location = coin.rectangle.Location;
            run.Frames(1);
            Assert.Equal(1, level.infection);
            Assert.True(coin.inactive);
            Assert.Equal(1, level.GetFoundCoins());
            run.Frames(1);
            Assert.Equal(1, level.infection);
        }

        [Fact]
        public void CheckpointMovesRespawnAndGivesBackFifteenSeconds()
        {
            run.NewGame();
            Player p = run.level.scene.players[0];
            XTexture texture = run.level.scene.sprites[0].texture;
            SpriteFont font = run.game.Content.Load<SpriteFont>("Fonts/Font");
            // The checkpoint spans x from 1000 to 1128 and y from -128 to 0.
            CheckPoint cp = new CheckPoint(new Point(1000, -128), new Point(128, 128), texture, font, "Checkpoint!");
            List<Player> players = new List<Player> { p };
            float timer = 20000;

            // With the player elsewhere, nothing is touched and the timer stays the same.
            cp.Update(new GameTime(), players, run.game.soundBank, ref timer);
            Assert.Equal(20000, timer);

            p.rectangle.Location = new Point(1000, -200);
            cp.Update(new GameTime(), players, run.game.soundBank, ref timer);
            // Touching the checkpoint takes 15000 off the timer (20000 to 5000), and an overrun
            // timer fails the level. The respawn point is centred on the checkpoint, at 1000 + 64
            // - width/2, with the player's feet at y 0, its bottom edge.
            Assert.Equal(5000, timer);
            Assert.Equal(new Point(1000 + 64 - p.rectangle.Width / 2, -p.rectangle.Height), p.respawnPosition);

            // Only the first touch counts, and the clock never goes below zero.
            cp.Update(new GameTime(), players, run.game.soundBank, ref timer);
            Assert.Equal(5000, timer);
            timer = 10000;
            CheckPoint second = new CheckPoint(new Point(1000, -128), new Point(128, 128), texture, font, "");
            second.Update(new GameTime(), players, run.game.soundBank, ref timer);
            // A new checkpoint with the timer at 10000 would give -5000, so the timer is expected
            // to clamp to 0.
            Assert.Equal(0, timer);
        }

        [Fact]
        public void TeleportMovesToExitIndexOrAsksForALevel()
        {
            run.NewGame();
            Player p = run.level.scene.players[0];
            XTexture texture = run.level.scene.sprites[0].texture;
            Teleport from = new Teleport(new Point(0, 0), new Point(128, 128), texture, Teleport.TeleportType.ChangePosition);
            Teleport to = new Teleport(new Point(3000, 500), new Point(128, 128), texture, Teleport.TeleportType.ChangePosition);
            // The exit is chosen by matching from.teleportExitIndex to another teleport's
            // teleportIndex, here 2.
            from.teleportExitIndex = 2;
            to.teleportIndex = 2;
            List<Teleport> teleports = new List<Teleport> { from, to };
            List<Player> players = new List<Player> { p };
            // The pads are judged at their lower part, 15 down; the player's box is 10 in.
            p.rectangle.Location = new Point(10, 15 - p.rectangle.Height + 10);
            // An empty previous state together with B held now makes a fresh press of B.
            p.previousState = new GamePadState();
            p.currentState = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.B);

            from.Update(new GameTime(), players, teleports, run.game.selection, run.game.soundBank);
            // The player lands centred on the exit teleport, with its feet on that teleport's top
            // at y 500.
            Assert.Equal(new Point(3000 + 64 - p.rectangle.Width / 2, 500 - p.rectangle.Height), p.rectangle.Location);

            Teleport door = new Teleport(new Point(0, 0), new Point(128, 128), texture, Teleport.TeleportType.ChangeLevel);
            door.levelIndex = 4;
            p.rectangle.Location = new Point(10, 15 - p.rectangle.Height + 10);
            // justTeleported is cleared so that the second door will act on the player. The
            // ChangeLevel door is expected to set the selection's level index to 4.
            p.justTeleported = false;
            door.Update(new GameTime(), players, teleports, run.game.selection, run.game.soundBank);
            Assert.Equal(4, run.game.selection.levelIndex);
        }
    }
}
