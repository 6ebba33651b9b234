using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace Platformer.Tests
{
    /// <summary>
    /// Faults once seen on the jobs' paths.
    /// </summary>
    public class FaultTests
    {
        GameRun run = new GameRun(1);

        [Fact]
        public void NormalBossCanBeFinishedFloorByFloor()
        {
            run.NewGame();
            run.level.progress = 15;
            run.game.GenerateLevel(Level.LastMissionType.Success);
            run.Frames(5);
            Player p = run.level.scene.players[0];

            for (int floor = 0; floor < 3; floor++)
            {
                Monster boss = run.level.scene.monsters.Find(m => m.currentType == Monster.MonsterType.CockroachBoss);
                Rectangle top = boss.GetCollisionRectangle();
                p.rectangle.Location = new Point(top.Center.X - p.rectangle.Width / 2, top.Y - p.rectangle.Height - 40);
                run.Frames(40);
                Assert.True(boss.dead, "boss of floor " + floor);
            }

            run.Frames(120);
            Assert.Equal(17, run.level.progress);
        }

        [Fact]
        public void PiecesPlacedInTheEditorAreSolidInPlay()
        {
            run.OpenEditor();
            Sprite block = run.level.scene.sprites[1];
            run.game.selection.currentSprite.rectangle.Location = block.rectangle.Location + new Point(2, 2);
            run.Press(0, "A");
            run.game.selection.currentSprite.rectangle.Y -= 2000;
            run.Press(0, "A");
            run.Press(0, "Back");

            Player p = run.level.scene.players[0];
            Sprite placed = run.level.scene.sprites[run.level.scene.sprites.Count - 1];
            p.rectangle.Location = new Point(placed.rectangle.X + 20, placed.rectangle.Y - p.rectangle.Height - 20);
            run.Frames(60);
            Assert.Same(placed, p.floor);
        }

        [Fact]
        public void GrowOnlyGrowsAndShrinkMirrorsIt()
        {
            run.OpenEditor();
            run.Click(Button.Type.ChangeMode);
            run.Click(Button.Type.ChangeTypeUp);
            Sprite piece = run.game.selection.currentSprite;
            Rectangle before = piece.rectangle;
            run.Click(Button.Type.Grow);
            Assert.Same(piece, run.game.selection.currentSprite);
            Assert.Equal(new Rectangle(before.X - 5, before.Y - 5, before.Width + 10, before.Height + 10), piece.rectangle);
            run.Click(Button.Type.Shrink);
            Assert.Equal(before, piece.rectangle);
        }

        [Theory]
        [InlineData(Selection.SpriteType.Belt, 1)]
        [InlineData(Selection.SpriteType.Teleport, 3)]
        public void FeatureCyclesOnlyThroughFeaturesTheTypeHas(Selection.SpriteType type, int last)
        {
            run.OpenEditor();
            run.Click(Button.Type.ChangeMode);
            while (run.game.selection.selectedSpriteType != type)
                run.Click(Button.Type.ChangeTypeUp);
            run.Click(Button.Type.ChangeFeature, last);
            Assert.Equal(last, run.game.selection.currentSubMode);
            run.Click(Button.Type.ChangeFeature);
            Assert.Equal(0, run.game.selection.currentSubMode);
        }

        [Fact]
        public void EveryFlavourCanCome()
        {
            run.NewGame();
            bool ascension = false;
            for (int i = 0; i < 400 && !ascension; i++)
            {
                run.level.progress = 3;
                run.game.GenerateLevel(Level.LastMissionType.Success);
                ascension = run.level.flavour == Level.Flavour.Ascension;
            }
            Assert.True(ascension);
        }

        [Fact]
        public void UnkillableMonstersComeAtTheirChance()
        {
            run.NewGame();
            run.level.progress = 11;
            run.game.GenerateLevel(Level.LastMissionType.Success);
            MethodInfo generate = typeof(Level).GetMethod("GenerateGlobalMonsters", BindingFlags.NonPublic | BindingFlags.Instance);

            run.level.scene.monsters.Clear();
            generate.Invoke(run.level, new object[] { 100, 100 });
            Assert.NotEmpty(run.level.scene.monsters);
            Assert.All(run.level.scene.monsters, m => Assert.True(m.unkillable && m.texture.name.Contains("Danger")));

            run.level.scene.monsters.Clear();
            generate.Invoke(run.level, new object[] { 100, -1 });
            Assert.All(run.level.scene.monsters, m => Assert.False(m.unkillable));
        }
    }
}
