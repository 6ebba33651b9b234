/*
 * Replays jobs that once failed, through a real game with one pad: beating the boss floor by
 * floor, placed pieces staying solid in play, grow and shrink, feature cycling, flavour and
 * monster chances, falling and touch platforms, worm speed, texture snapping and particle texture
 * slots. Some tests drive whole frames through the run. Others call one object's Update directly
 * with a hand-built scene and a fixed 16 ms frame. Ground gives a real loaded texture for pieces
 * built by hand.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// A fixed 16 ms frame makes direct Update calls step the same amount every time.
        /// </summary>
        GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

        XTexture Ground()
        {
            return run.level.scene.sprites[0].texture;
        }

        [Fact]
        public void NormalBossCanBeFinishedFloorByFloor()
        {
            run.NewGame();
            // Generating as a Success from progress 15 builds level 16. After the boss is beaten,
            // the test expects play to move on to 17.
            run.level.progress = 15;
            run.game.GenerateLevel(Level.LastMissionType.Success);
            run.Frames(5);
            Player p = run.level.scene.players[0];

            for (int floor = 0; floor < 3; floor++)
            {
                Monster boss = run.level.scene.monsters.Find(m => m.currentType == Monster.MonsterType.CockroachBoss);
                Rectangle top = boss.GetCollisionRectangle();
                // The player is put 40 pixels above the middle of the boss's collision box, so
                // forty frames of falling should land on it.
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
            // The first A picks up the block and the second places it 2000 pixels higher, so the
            // player's later landing can only be on the placed piece.
            run.game.selection.currentSprite.rectangle.Y -= 2000;
            run.Press(0, "A");
            run.Press(0, "Back");

            Player p = run.level.scene.players[0];
            Sprite placed = run.level.scene.sprites[run.level.scene.sprites.Count - 1];
            p.rectangle.Location = new Point(placed.rectangle.X + 20, placed.rectangle.Y - p.rectangle.Height - 20);
            run.Frames(60);
            // Sixty frames of falling from 20 pixels above the piece end with it as the player's
            // floor.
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
            // Grow adds 5 pixels on every side and keeps the same held piece, and one Shrink
            // exactly undoes it.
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
            // This repeats until the type comes round; it would never end if the type could not be
            // reached with ChangeTypeUp.
            while (run.game.selection.selectedSpriteType != type)
                run.Click(Button.Type.ChangeTypeUp);
            // A Belt's last feature index is 1 and a Teleport's is 3; one more ChangeFeature click
            // wraps back to 0.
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
            // Flavour is chosen at random, so up to 400 tries from progress 3 are allowed for an
            // Ascension level to come up.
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
            // Some levels have no piece wide and free enough for a monster, so one that has is built.
            do
            {
                run.level.progress = 11;
                run.game.GenerateLevel(Level.LastMissionType.Success);
            }
            while (!run.level.scene.sprites.Exists(s => !s.restrictedMonster && !s.hasHazard && s.rectangle.Width >= 3 * 128));
            MethodInfo generate = typeof(Level).GetMethod("GenerateGlobalMonsters", BindingFlags.NonPublic | BindingFlags.Instance);

            run.level.scene.monsters.Clear();
            // A second argument of 100 gives only unkillable monsters with Danger textures, and -1
            // gives none, which matches a percentage chance for the unkillable kind.
            generate.Invoke(run.level, new object[] { 100, 100 });
            Assert.NotEmpty(run.level.scene.monsters);
            Assert.All(run.level.scene.monsters, m => Assert.True(m.unkillable && m.texture.name.Contains("Danger")));

            run.level.scene.monsters.Clear();
            generate.Invoke(run.level, new object[] { 100, -1 });
            Assert.All(run.level.scene.monsters, m => Assert.False(m.unkillable));
        }

        [Fact]
        public void FallenPlatformsRiseHomeAndWaitForTheNextTrigger()
        {
            run.NewGame();
            Level.allSprites scene = new Level.allSprites(true);
            scene.sprites.Add(new Sprite(new Point(-500, 1000), new Point(2000, 128), Ground(), false));
            FallingHazard hazard = new FallingHazard(new Point(0, 0), new Point(128, 128), Ground());
            Player p = run.level.scene.players[0];
            scene.players.Add(p);

            for (int pass = 0; pass < 2; pass++)
            {
                p.rectangle.Location = new Point(10, 500);
                // The player is placed below the hazard, which has to start falling within twenty
                // updates. The second pass shows it falls again after coming home.
                for (int i = 0; i < 20 && !hazard.goingDown; i++)
                    hazard.Update(frame, ref scene, run.game.soundBank);
                Assert.True(hazard.goingDown, "fall " + pass);

                p.rectangle.X = 5000;
                // With the player far away, 400 updates are enough for the hazard to rise back to
                // its start at y 0.
                for (int i = 0; i < 400; i++)
                    hazard.Update(frame, ref scene, run.game.soundBank);
                Assert.Equal(0, hazard.rectangle.Y);
            }

            // A touch faller that has come home stays there until it is stood on again.
            TouchFaller faller = new TouchFaller(new Point(0, 0), new Point(128, 128), Ground());
            p.rectangle.Location = new Point(10, 0);
            // This lifts the player until their collision box's bottom is at y 2, sinking 2 pixels
            // into the faller's top so that it counts as standing on it.
            p.rectangle.Y -= p.GetCollisionRectangle().Bottom - 2;
            for (int i = 0; i < 40 && !faller.goingDown; i++)
                faller.Update(frame, ref scene, run.game.soundBank);
            Assert.True(faller.goingDown);
            p.rectangle.X = 5000;
            for (int i = 0; i < 400; i++)
                faller.Update(frame, ref scene, run.game.soundBank);
            Assert.Equal(0, faller.rectangle.Y);
            // Once home, goingDown is false again, so the faller waits to be stood on before it
            // falls a second time.
            Assert.False(faller.goingDown);
        }

        [Fact]
        public void WormKeepsCrawling()
        {
            run.NewGame();
            Level.allSprites scene = new Level.allSprites(true);
            scene.sprites.Add(new Sprite(new Point(-2000, 200), new Point(4000, 128), Ground(), false));
            Monster worm = new Monster(new Point(0, 100), new Point(100, 100), Ground(), Monster.MonsterType.Worm, new Random(1));
            scene.AddMonster(worm);
            for (int i = 0; i < 30; i++)
                worm.Update(frame, ref scene, run.game.window, run.game.soundBank);
            // Its first frames crawl at a quarter of the default speedScale, 0.3.
            Assert.Equal(worm.maxWalkSpeed * 0.3 / 4, Math.Abs(worm.speed), 6);
        }

        [Fact]
        public void TouchPlatformsWaitForATouchAndTurnAtEveryLimit()
        {
            run.NewGame();
            List<Player> players = new List<Player> { new Player() };

            // Made in the editor: the flag is set on a platform that is already moving.
            MovingPlatform waiting = new MovingPlatform(new Point(0, 0), new Point(128, 32), Ground(), 0.5f, new Point(200, 0));
            // The flag is set after the platform was made as a normal moving one, and thirty
            // updates with no touch must still leave it where it started.
            waiting.hasToBeTouching = true;
            for (int i = 0; i < 30; i++)
                waiting.Update(frame, players);
            Assert.Equal(new Point(0, 0), waiting.rectangle.Location);

            MovingPlatform lift = new MovingPlatform(new Point(0, 0), new Point(128, 32), Ground(), 0.5f, new Point(0, 200));
            lift.hasToBeTouching = true;
            lift.direction = 0;
            // The lift is in the player's floors for one update only, which is the single touch
            // that starts it.
            players[0].floors.Add(lift);
            lift.Update(frame, players);
            players[0].floors.Clear();
            // Touched, it goes up and down between its limits, one 8-pixel step past each at most.
            for (int i = 0; i < 300; i++)
            {
                lift.Update(frame, players);
                // Limits of 200 up and down with one 8-pixel overshoot allowed give a Y range of
                // -208 to 208.
                Assert.InRange(lift.rectangle.Y, -200 - 8, 200 + 8);
            }
        }

        [Fact]
        public void TexturesSnapToRectanglesOfAnySize()
        {
            run.NewGame();
            Sprite piece = new Sprite(Point.Zero, Point.Zero, Ground(), false);
            Rectangle bounds = Ground().getTexture().Bounds;
            piece.rectangle.Size = new Point(bounds.Width * 3 / 2, bounds.Height / 2);
            // Snapping fits the texture scale to one side of the rectangle: a width 1.5 times the
            // texture's gives 1.5, and a height half the texture's gives 0.5.
            piece.SnapTextureToRectangleX();
            Assert.Equal(1.5, piece.textureScale, 6);
            piece.SnapTextureToRectangleY();
            Assert.Equal(0.5, piece.textureScale, 6);
        }

        [Fact]
        public void ParticleSlotsHoldTheBlobTextures()
        {
            // Read by field name from the game, so this checks the grass list exactly as
            // LoadContent filled it.
            List<XTexture> textures = GameRun.Field<List<XTexture>>(run.game, "texturesGrass");
            // Slots 1 to 3 of Particle.validTextures must point at the three blob images in that
            // order.
            Assert.Equal("images/Particle/Blob", textures[Particle.validTextures[1]].name);
            Assert.Equal("images/Particle/Blob2", textures[Particle.validTextures[2]].name);
            Assert.Equal("images/Particle/Blob3", textures[Particle.validTextures[3]].name);
        }
    }
}
