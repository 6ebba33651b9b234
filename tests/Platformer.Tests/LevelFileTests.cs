/*
 * Save, Load, slot changes and the level-change teleport are driven through editor buttons, which
 * Click presses by moving the selection pointer onto them. ToSlot steps the level index one click
 * at a time and deletes any file already stored at that slot, so every test starts from an empty
 * slot. Results are checked by comparing scene objects held before and after each action.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Platformer.Tests
{
    /// <summary>
    /// Save, Load, Level Index and the ChangeLevel teleport, in the real game.
    /// </summary>
    public class LevelFileTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own game.
        /// </summary>
        GameRun run = new GameRun(1);

        void ToSlot(int slot)
        {
            // LevelIndexWrapsAndEmptySlotLeavesTheLevel shows that the index wraps from 10 to 0,
            // so clicking reaches any slot from 0 to 10.
            while (run.game.selection.levelIndex != slot)
                run.Click(Button.Type.ChangeLevelIndex);
            if (File.Exists(run.game.LevelPath()))
                File.Delete(run.game.LevelPath());
        }

        [Fact]
        public void SavedLevelLoadsBackAndPlays()
        {
            // OpenEditor starts a new game, waits 30 frames and presses Back.
            run.OpenEditor();
            // Some levels have no monster, and the file is to carry one.
            do
            {
                // Progress is set again on every pass because GenerateLevel changes it.
                run.level.progress = 11;
                run.game.GenerateLevel(Level.LastMissionType.Success);
            }
            while (run.level.scene.monsters.Count == 0);
            ToSlot(3);
            run.Click(Button.Type.SaveLevel);
            Assert.True(File.Exists(run.game.LevelPath()));

            // NewLevel and LoadLevel replace run.level.scene, so the saved scene is kept here for
            // comparison.
            Level.allSprites saved = run.level.scene;
            run.Click(Button.Type.NewLevel);
            run.Click(Button.Type.LoadLevel);
            Level.allSprites loaded = run.level.scene;
            Assert.Equal(saved.sprites.Count, loaded.sprites.Count);
            Assert.Equal(saved.monsters.Count, loaded.monsters.Count);
            Assert.Equal(saved.sprites[5].rectangle, loaded.sprites[5].rectangle);
            // Assert.Same expects the loaded sprite to share the very texture object, not an equal
            // copy.
            Assert.Same(saved.sprites[5].texture, loaded.sprites[5].texture);
            Assert.Equal(saved.monsters[0].currentType, loaded.monsters[0].currentType);
            Assert.Same(saved.players[0].texture.getTexture(), loaded.players[0].texture.getTexture());
            // The loaded monster is expected to have its Random field r set.
            Assert.NotNull(GameRun.Field<System.Random>(loaded.monsters[0], "r"));
            for (int i = 0; i < loaded.movingPlatforms.Count; i++)
                Assert.Equal(2, loaded.movingPlatforms[i].limitsDisplay.Count);

            // Back in play the loaded players walk, jump and die.
            run.Press(0, "Back");
            run.Frames(60);
            Player p = loaded.players[0];
            int x = p.rectangle.X;
            run.Press(0, "LeftX", 20);
            Assert.True(p.rectangle.X > x);
            run.Press(0, "A", 3);
            Assert.True(p.jumpedOnce);
            // Dropping the player far below the level should count exactly one death within two
            // frames.
            p.rectangle.Y += 100000;
            run.Frames(2);
            Assert.Equal(1, run.level.playerDeaths);
        }

        [Fact]
        public void LevelIndexWrapsAndEmptySlotLeavesTheLevel()
        {
            run.OpenEditor();
            // Slot 10 followed by one more click gives 0, so the index wraps.
            ToSlot(10);
            run.Click(Button.Type.ChangeLevelIndex);
            Assert.Equal(0, run.game.selection.levelIndex);

            ToSlot(9);
            Level.allSprites scene = run.level.scene;
            run.Click(Button.Type.LoadLevel);
            // The slot is empty, so LoadLevel is expected to leave the same sprites in place.
            Assert.Equal(scene.sprites, run.level.scene.sprites);
        }

        [Fact]
        public void ChangeLevelTeleportLoadsItsSlot()
        {
            run.OpenEditor();
            ToSlot(4);
            // Removing one sprite gives the saved level a sprite count that marks it, and count
            // holds that mark.
            run.level.scene.sprites.RemoveAt(1);
            run.Click(Button.Type.SaveLevel);
            int count = run.level.scene.sprites.Count;
            ToSlot(0);
            run.Press(0, "Back");
            // Regenerating until the count differs makes the later switch to slot 4 visible.
            do
                run.game.GenerateLevel(Level.LastMissionType.Success);
            while (run.level.scene.sprites.Count == count);

            Player p = run.level.scene.players[0];
            // The door's top sits 15 above the player's bottom, matching the 15-pixel depth at
            // which teleports judge the player.
            Teleport door = new Teleport(new Point(p.rectangle.X - 10, p.rectangle.Bottom - 15), new Point(128, 128), p.texture, Teleport.TeleportType.ChangeLevel);
            door.levelIndex = 4;
            run.level.scene.teleports.Add(door);
            run.Frames(2);
            Assert.NotEqual(count, run.level.scene.sprites.Count);
            // The door has not fired by itself. Pressing B uses it, and the saved level's count
            // comes back.
            run.Press(0, "B");
            Assert.Equal(count, run.level.scene.sprites.Count);
        }
    }
}
