/*
 * Builds, runs, saves and draws one platformer level. GenerateLevel first moves the campaign on
 * through HandleLastMission and picks a texture set. It then walks a cursor, currentPoint,
 * rightwards, calling one generator per unit; each generator appends blocks, hazards and monsters
 * to the shared scene struct and leaves the cursor where the next unit starts. Global passes then
 * spread hazards, thwumpers, monsters, coins and decals over the finished blocks. Update advances
 * every list each frame and handles coins, infection, deaths, boss floors and the level's end,
 * while DrawScene renders the same lists. SaveLevel and LoadLevel round-trip the scene through
 * XML, and HandleReset returns moving parts to their start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Platformer.Library;

namespace Platformer
{
	//The level creator for the game. Represents a 'level'/'world'/'arena' that the players play in.
	public class Level
	{
        public enum ChanceOfUnit
        {
            Low,        //CAUSE LESS
            Medium, // BALANCED
            High //CAUSE MORE
        }

        /// <summary>
        /// A flavour swaps the difficulty unit pool for a themed one in GetFlavourOdds. Flip and
        /// Slippy have no pool of their own and fall through to the difficulty pool; Flip instead
        /// mirrors the camera and Slippy sets the slippy flag passed to every generated block.
        /// </summary>
        public enum Flavour
        {
            None,
            Hazardous,      //Instant Death
            UnevenFooting,  //Touchfallers
            Mobbed,         //Loads of monsters
            Ascension,      //Upward climbing
            Boing,          //Sproingies
            Egypt,          //Pyramids
            OnRails,        //Moving platforms
            Factory,        //Belts + etc.
            Slippy,         //Slippery blocks
            Flip           //Flip the camera horizontally
        }

        /// <summary>
        /// Derived from progress by HandleLastMission: Easy up to the first boss, Normal up to the
        /// second, Hard after that. It selects the texture set, the level timer, the unit pool and
        /// most of the random ranges in the generators.
        /// </summary>
        public enum Difficulty
        {
            Easy,
            Normal,
            Hard
        }

        /// <summary>
        /// Tells HandleLastMission how to move progress: New restarts at 1 with the tutorial
        /// pending, Failed steps back one level but not below the first level of the current band,
        /// and Success steps forward one.
        /// </summary>
        public enum LastMissionType
        {
            // All the lastmissiontypes for the level to deal with.
            Success,
            Failed,
            New
        }

        /// <summary>
        /// The order matters: LoadLevel builds its texture lists in grass, sand, cave, mountain
        /// order and casts the index of the matching list straight to this enum.
        /// </summary>
        enum TextureType
        {
            Grass,
            Sand,
            Cave,
            Mountain
        }

        /// <summary>
        /// Every object of a level, split into one list per kind so Update and DrawScene can call
        /// each kind's own Update and Draw. It is also the unit SaveLevel writes. Being a struct
        /// held in the scene field, it is passed by ref wherever a callee must change the level's
        /// own copy rather than a copy of it.
        /// </summary>
        public struct allSprites
        {
            /// <summary>
            /// Static blocks and walls. Generators reach the block they just placed through
            /// sprites[sprites.Count - 1], so the order of additions matters.
            /// </summary>
            public List<Sprite> sprites;
            public List<Background> backgroundSprites;
            public List<Player> players;
            public List<Coin> coins;
            public List<MovingPlatform> movingPlatforms;
            public List<Sproingy> sproingys;
            public List<Thwumper> thwumpers;
            public List<UpDown> updowns;
            public List<TouchFaller> touchfallers;
            public List<FallingHazard> fallingHazards;
            public List<Hazard> hazards;
            public List<Projectile> projectiles;
            public List<Monster> monsters;
            public List<Decal> decals;
            public List<Belt> belts;
            public List<ZoomZone> zoomZones;
            public List<Teleport> teleports;
            public List<Text> texts;
            public List<CheckPoint> cps;

            /// <summary>
            /// These lists are built on the first getter call and kept until Refresh drops them,
            /// so anything added to the public lists afterwards is missing from them until then.
            /// AddMonster and HandleSelection refresh them, and Clear replaces the whole struct.
            /// </summary>
            List<Sprite> _allSprites;
            List<Sprite> _floorSprites;
            List<Sprite> _monsterFloorSprites;
            List<Sprite> _coinableSprites;
            List<FallingPlatform> _fallingSprites;
            List<Creature> _creatureSprites;

            /// <summary>
            /// A default allSprites leaves every list null, so scenes are always built through this
            /// constructor. backgroundSprites starts with room for one entry and monsters for 32,
            /// just above the 30 that AddMonster accepts.
            /// </summary>
            public allSprites(bool init)
            {
                sprites = new List<Sprite>();
                backgroundSprites = new List<Background>(1);
                players = new List<Player>();
                coins = new List<Coin>();
                movingPlatforms = new List<MovingPlatform>();
                sproingys = new List<Sproingy>();
                thwumpers = new List<Thwumper>();
                updowns = new List<UpDown>();
                touchfallers = new List<TouchFaller>();
                fallingHazards = new List<FallingHazard>();
                hazards = new List<Hazard>();
                projectiles = new List<Projectile>();
                monsters = new List<Monster>(32);
                decals = new List<Decal>();
                belts = new List<Belt>();
                zoomZones = new List<ZoomZone>();
                teleports = new List<Teleport>();
                texts = new List<Text>();
                cps = new List<CheckPoint>();

                // Null marks each combined list as not yet built, so the first getter call after
                // construction assembles it.
                _allSprites = null;
                _floorSprites = null;
                _monsterFloorSprites = null;
                _coinableSprites = null;
                _creatureSprites = null;
                _fallingSprites = null;
            }

            /// <summary>
            /// Draw and update code relies on this combined list. It is kept from its first call
            /// until Refresh, so call it only after generation is done.
            /// </summary>
            public List<Sprite> getAllSprites()
            {
                // Only the kinds that take part in general collision go in; coins, hazards,
                // projectiles, decals, texts, zoom zones, falling hazards, backgrounds and
                // checkpoints are left out. LoadLevel adds those itself when it rebinds textures.
                if (_allSprites == null)
                {
                    _allSprites = new List<Sprite>();

                    for (int i = 0; i < sprites.Count; i++)
                        _allSprites.Add(sprites[i]);
                    
                    for (int i = 0; i < movingPlatforms.Count; i++) 
                        _allSprites.Add(movingPlatforms[i]);

                    for (int i = 0; i < thwumpers.Count; i++)
                        _allSprites.Add(thwumpers[i]);

                    for (int i = 0; i < updowns.Count; i++)
                        _allSprites.Add(updowns[i]);

                    for (int i = 0; i < touchfallers.Count; i++)
                        _allSprites.Add(touchfallers[i]);

                    for (int i = 0; i < sproingys.Count; i++)
                        _allSprites.Add(sproingys[i]);

                    for (int i = 0; i < players.Count; i++)
                        _allSprites.Add(players[i]);

                    for (int i = 0; i < monsters.Count; i++)
                        _allSprites.Add(monsters[i]);

                    for (int i = 0; i < belts.Count; i++)
                        _allSprites.Add(belts[i]);

                    for (int i = 0; i < teleports.Count; i++)
                        _allSprites.Add(teleports[i]);
                }

                return _allSprites;
            }

            /// <summary>
            /// Blocks and belts only: the surfaces GenerateGlobalThwumpers may hang thwumpers over.
            /// Like every getter here, a call during generation freezes the list as it stood at
            /// that moment until Refresh runs.
            /// </summary>
            public List<Sprite> getFloorSprites()
            {
                if (_floorSprites == null)
                {
                    _floorSprites = new List<Sprite>();

                    for (int i = 0; i < sprites.Count; i++)
                        _floorSprites.Add(sprites[i]);

                    for (int i = 0; i < belts.Count; i++)
                        _floorSprites.Add(belts[i]);
                }

                return _floorSprites;
            }

            /// <summary>
            /// Surfaces kept for monsters: blocks, belts, sproingies and players, in that order.
            /// </summary>
            public List<Sprite> getMonsterFloorSprites()
            {
                if (_monsterFloorSprites == null)
                {
                    _monsterFloorSprites = new List<Sprite>();

                    for (int i = 0; i < sprites.Count; i++)
                        _monsterFloorSprites.Add(sprites[i]);

                    for (int i = 0; i < belts.Count; i++)
                        _monsterFloorSprites.Add(belts[i]);

                    for (int i = 0; i < sproingys.Count; i++)
                        _monsterFloorSprites.Add(sproingys[i]);

                    for (int i = 0; i < players.Count; i++)
                        _monsterFloorSprites.Add(players[i]);
                }

                return _monsterFloorSprites;
            }

            /// <summary>
            /// Surfaces GenerateGlobalCoins may place coins over: blocks, thwumpers, updowns,
            /// touchfallers and belts.
            /// </summary>
            public List<Sprite> getCoinableSprites()
            {
                if (_coinableSprites == null)
                {
                    _coinableSprites = new List<Sprite>();

                    for (int i = 0; i < sprites.Count; i++)
                        _coinableSprites.Add(sprites[i]);

                    for (int i = 0; i < thwumpers.Count; i++)
                        _coinableSprites.Add(thwumpers[i]);

                    for (int i = 0; i < updowns.Count; i++)
                        _coinableSprites.Add(updowns[i]);

                    for (int i = 0; i < touchfallers.Count; i++)
                        _coinableSprites.Add(touchfallers[i]);

                    for (int i = 0; i < belts.Count; i++)
                        _coinableSprites.Add(belts[i]);
                }

                return _coinableSprites;
            }


            /// <summary>
            /// Every FallingPlatform kind: thwumpers, updowns, touchfallers and falling hazards.
            /// HandleReset walks this list to put each one back at its start height.
            /// </summary>
            public List<FallingPlatform> getFallingSprites()
            {
                if (_fallingSprites == null)
                {
                    _fallingSprites = new List<FallingPlatform>();

                    for (int i = 0; i < thwumpers.Count; i++)
                        _fallingSprites.Add(thwumpers[i]);

                    for (int i = 0; i < updowns.Count; i++)
                        _fallingSprites.Add(updowns[i]);

                    for (int i = 0; i < touchfallers.Count; i++)
                        _fallingSprites.Add(touchfallers[i]);

                    for (int i = 0; i < fallingHazards.Count; i++)
                        _fallingSprites.Add(fallingHazards[i]);
                }

                return _fallingSprites;
            }

            /// <summary>
            /// Players first, then monsters. Sproingies and belts act on this list in Update, so
            /// both players and monsters can be bounced or carried.
            /// </summary>
            public List<Creature> getCreatureSprites()
            {
                if (_creatureSprites == null)
                {
                    _creatureSprites = new List<Creature>();

                    for (int i = 0; i < players.Count; i++)
                        _creatureSprites.Add(players[i]);

                    for (int i = 0; i < monsters.Count; i++)
                        _creatureSprites.Add(monsters[i]);
                }

                return _creatureSprites;
            }

            /// <summary>
            /// The cap counts dead monsters as long as they stay in the list, so a long level can
            /// fill it. A 31st monster is dropped without notice, while the caches are cleared
            /// either way.
            /// </summary>
            public void AddMonster(Monster monster)
            {
                if (monsters.Count < 30)
                    monsters.Add(monster);
                // Boss floors add monsters during play, and players collide only with the
                // combined lists.
                Refresh();
            }

            /// <summary>
            /// Drops every cached combined list; the next getter call rebuilds it from the current
            /// public lists.
            /// </summary>
            public void Refresh()
            {
                _allSprites = null;
                _floorSprites = null;
                _monsterFloorSprites = null;
                _coinableSprites = null;
                _fallingSprites = null;
                _creatureSprites = null;
            }
        }

        /// <summary>
        /// The level being played or edited. Clear and LoadLevel replace it whole, so any reference
        /// kept to one of its lists points at the old level afterwards.
        /// </summary>
        public Level.allSprites scene;
        /// <summary>
        /// The active texture set, one of the four lists below. Every generator indexes it through
        /// a type's validTextures table, so it must be assigned before generation or loading.
        /// </summary>
        protected List<XTexture> textures;

        /// <summary>
        /// One texture set per terrain, given to the constructor; GenerateLevel and LoadLevel point
        /// textures at one of them.
        /// </summary>
        List<XTexture> texturesGrass;
        List<XTexture> texturesSand;
        List<XTexture> texturesCave;
        List<XTexture> texturesMountain;

        /// <summary>
        /// One Random shared by generation, cloud spawning, camera shake and the players and
        /// monsters it is handed to.
        /// </summary>
        Random r;
        
        // Rectangle of playable area.
        Rectangle limits;

        /// <summary>
        /// Replaces the active set without touching currentTextureType, so cloud spawning and
        /// background choices still follow the last generated or loaded terrain.
        /// </summary>
        public void SetTextures(List<XTexture> textures)
        {
            this.textures = textures;
        }

        /// <summary>
        /// Counts collected coins: Update marks a coin inactive when a player touches it instead of
        /// removing it, so inactive coins stay in the list and are counted here.
        /// </summary>
        public int GetFoundCoins()
        {
            int foundCoins = 0;

            for (int i = 0; i < scene.coins.Count; i++)
                if (scene.coins[i].inactive)
                    foundCoins++;

            return foundCoins;
        }
        /// <summary>
        /// Counts dead monsters still in the list. Cockroaches that Update removes, and monsters
        /// discarded when a boss floor changes, are not counted.
        /// </summary>
        public int GetSquishedBugs()
        {
            int squishedBugs = 0;

            for (int i = 0; i < scene.monsters.Count; i++)
                if (scene.monsters[i].dead)
                    squishedBugs++;

            return squishedBugs;
        }

        /// <summary>
        /// Index into scene.players of the focused player. Update moves it to the first non-ghost
        /// player when the focused one becomes a ghost, and LoadLevel resets it to 0; Update needs
        /// it to be a valid index.
        /// </summary>
        public int focus = 0;

        public int playerDeaths = 0;        // The amount of times the players have reset.
        public int maxPlayerDeaths = 3;     // The maximum amount of times the players can reset.

        public float timer = 0.0f;              // How long the players have been playing for, in milliseconds.
        /// <summary>
        /// Time allowed in milliseconds. GenerateLevel sets 120000, 180000 or 240000 for Easy,
        /// Normal and Hard unit levels; tutorial and boss levels keep whatever was last set.
        /// </summary>
        public float maxTimer = 90000.0f;       

        /// <summary>
        /// One reused cloud decal, created hidden at the end of GenerateLevel and moved back into
        /// place by SpawnCloud. Update dereferences it every frame, so GenerateLevel must have run
        /// first.
        /// </summary>
        Decal cloud = null;
        /// <summary>
        /// Milliseconds the cloud has spent hidden, compared against cloudSpawnMaxTimer, which
        /// starts at 1000 and is rolled again to 1000 or 2000 on each spawn.
        /// </summary>
        int cloudSpawnTimer = 0;
        int cloudSpawnMaxTimer = 1*1000;

        /// <summary>
        /// Set when a boss level is won; Update then counts endLevelTimer up to endLevelMaxTimer,
        /// 1000 ms, before asking the selection for a new level.
        /// </summary>
        bool endTimerOn = false;
        float endLevelTimer = 0f;
        float endLevelMaxTimer = 1000f;

        /// <summary>
        /// Counts down from maxCockroachBossLayers as each layer of a boss floor is built, and sets
        /// how far from a layer's right end its cockroach spawn point sits.
        /// </summary>
        double cockroachBossLayers;
        /// <summary>
        /// One X threshold per boss floor; in Update a cockroach whose rectangle X drops below the
        /// active floor's value is removed.
        /// </summary>
        double[] cockroachDeathHeights;

        /// <summary>
        /// The large cockroach of the active boss floor; Update moves play to the next floor once
        /// it is dead.
        /// </summary>
        Monster bossRoach = null;

        /// <summary>
        /// Raised by one per collected coin, lowered by a quarter of maxInfection when a ghosted
        /// player has removeInfection set, clamped to 0..maxInfection each frame and reset to 0 on
        /// a failed mission. Its ratio to maxInfection adjusts players and adds monsters in
        /// generation.
        /// </summary>
        public double infection = 0;
        public double maxInfection = 20;

        #region Level/Level Generation Variables

        /// <summary>
        /// Exclusive upper bound for a random block width, so RandomSprite(Color) asks for 0 to 9
        /// repeats.
        /// </summary>
        int maxSpriteMult = 10;
        /// <summary>
        /// The generation cursor. Each generator starts from it and leaves it where the next unit
        /// should begin, usually at the right end of the last block at floor height; Y grows
        /// downward, so subtracting raises the cursor.
        /// </summary>
        Point currentPoint = new Point(0, 0);
        /// <summary>
        /// X is the horizontal gap and Y the height change, in pixels. Random.Next treats the upper
        /// value as exclusive, so a single jump gap is 160 to 383 pixels wide with a 64 to 127
        /// pixel height change.
        /// </summary>
        Point singleJumpMin = new Point(160, 64);
        Point singleJumpMax = new Point(384, 128);
        /// <summary>
        /// Double jump gaps are 448 to 639 pixels wide with a height change of 192 to 383.
        /// </summary>
        Point doubleJumpMin = new Point(448, 192);
        Point doubleJumpMax = new Point(640, 384);
        /// <summary>
        /// Start and end blocks of the current level; Update starts a new level as soon as any
        /// player touches end.
        /// </summary>
        Sprite start = null;
        Sprite end = null;

        /// <summary>
        /// Colour applied to generated blocks and objects; GenerateColor runs before most
        /// placements.
        /// </summary>
        Color color = Color.White;
        /// <summary>
        /// Picked at random from baseColours for each generated level; Egypt levels switch it to
        /// the last entry while their units are drawn.
        /// </summary>
        Color baseColour = new Color(255, 255, 255);
        Color[] baseColours = new Color[]
            {
                new Color(187, 102, 187), // Purple
                new Color(114, 117, 233), // Blue
                new Color(114, 233, 129), // Green
                new Color(236, 74, 74),   // Red
                new Color(251, 140, 87)   // Orange
            };

        public Difficulty levelDifficulty = Difficulty.Easy;
        public Flavour flavour = Flavour.None;

        /// <summary>
        /// Campaign position: 1 is the first level, and firstBoss, secondBoss and thirdBoss are the
        /// boss levels. HandleLastMission moves it and derives difficulty and bossLevel from it.
        /// </summary>
        public int progress = 1;

        /// <summary>
        /// Progress values of the three boss levels; the bands between them set the difficulty, and
        /// a failure cannot drop progress below the level after the previous boss.
        /// </summary>
        public int firstBoss = 9;
        public int secondBoss = 16;
        public int thirdBoss = 21;

        /// <summary>
        /// Derived by HandleLastMission. It selects GenerateBossLevel, allows one player death,
        /// turns off the players' safe period in HandleReset and enables the boss logic in Update.
        /// </summary>
        public bool bossLevel = false;

        /// <summary>
        /// Consecutive failures: Failed raises it and Success clears it.
        /// </summary>
        public int failCount = 0;
        public int maxFailCount = 2;

        public bool loadGame = false;
        /// <summary>
        /// Set by HandleLastMission on finishing the tutorial and on entering the Normal or Hard
        /// band; this class only sets it.
        /// </summary>
        public bool saveGame = false;

        public int test = 0;

        /// <summary>
        /// Terrain of the current level; it chooses the decal passes, the background kind and
        /// whether clouds spawn, which they do everywhere but caves.
        /// </summary>
        TextureType currentTextureType = TextureType.Grass;

        #endregion

        /// <summary>
        /// False after a New mission until progress reaches 2; while it is false, progress 1 builds
        /// the tutorial level.
        /// </summary>
        public bool doneTutorial = true;

        #region Boss Level variables

        /// <summary>
        /// Layers per boss floor above its first layer, and the start value of cockroachBossLayers
        /// on each floor.
        /// </summary>
        double maxCockroachBossLayers = 3;
        /// <summary>
        /// Floor currently being built; _GenerateCockroachBossLayer appends spawn points under this
        /// index.
        /// </summary>
        int cockroachLayer = 0;
        /// <summary>
        /// Floor currently in play, -1 before the first ChangeActiveCockroachLayer call; a value
        /// above 2 means all three floors are done.
        /// </summary>
        public int activeCockroachLayer = -1;
        /// <summary>
        /// Per-floor cockroach wave interval in ms and speed; the speed is stored negated in each
        /// cockroach's speedScale.
        /// </summary>
        int[] maxCockroachSpawnTimers = new int[] { 1600, 1400, 1200 };
        double[] cockroachSpeeds = new double[] { 0.7, 0.8, 0.9 };
        /// <summary>
        /// Per floor, the spawn points of the small cockroaches, filled during generation and read
        /// for every wave.
        /// </summary>
        List<List<Point>> validCockroachRespawnPositions = new List<List<Point>>();
        /// <summary>
        /// One spawn point per floor for the large cockroach, in floor order.
        /// </summary>
        List<Point> validCockroachBossRespawnPositions = new List<Point>();
        /// <summary>
        /// Milliseconds since the last cockroach wave; reset on each wave and on each floor change.
        /// </summary>
        int cockroachSpawnTimer = 0;

        #endregion

        /// <summary>
        /// The units GenerateLevel can place. The odds lists hold these values and a uniform draw
        /// from a list selects the generator, so listing a name twice in one list would double its
        /// chance.
        /// </summary>
        public enum UnitNames
        {
            Track,
            SingleJump,
            DoubleJump,
            LongJump,
            HighJump,
            WallJump,
            TouchFaller,
            InvertedTouchFaller,
            Hazard,
            Pyramid,
            Stairs,
            Thwumper,
            InvertedThwumper,
            SproingyHeight,
            SproingyHazard,
            MovingPlatform,
            PaceMonster,
            StillJumpMonster,
            Belt,
            SingleJumpUp,
            DoubleJumpUp,
            HighJumpUp,
            BeltRow,
            FallingHazard,
            CannonLeap,
            SquishWallJump,
            MovingFloorHazard,
            SproingyWallJump,
            RetractableRun,
            WallSlide,
            HorizontalStacked,
            SproingyMovingPlatform,
            SproingyHighJump,
            HugeThwumper,
            LargeUpdown
        };

        // Default Constructor.
        public Level()
        {

        }

        // Overloaded Constructor.
        public Level(List<XTexture> texturesGrass, List<XTexture> texturesSand, List<XTexture> texturesCave, List<XTexture> texturesMountain, Random r)
        {
            // A fresh scene with empty lists; textures stays unset until GenerateLevel, LoadLevel
            // or SetTextures assigns it.
            scene = new allSprites(true);

            this.texturesGrass = texturesGrass;
            this.texturesSand = texturesSand;
            this.texturesCave = texturesCave;
            this.texturesMountain = texturesMountain;
            this.r = r;
        }

        // Handles what to do with the selection sprite.
        public void HandleSelection(Selection selection)
        {
            // A placed sprite is cloned into the list for its type, so the selection keeps its own
            // instance for the next placement. The type tests run in order and stop at the first
            // match, so a subclass has to be tested before its base class; anything unmatched
            // lands in the generic block list.
            if (selection.placed)
            {
                // A falling platform's rest height is taken from where it was dropped, so
                // HandleReset returns it there.
                if (selection.currentSprite is FallingPlatform)
                    ((FallingPlatform)selection.currentSprite).initY = selection.currentSprite.rectangle.Y;

                if (selection.currentSprite is Sproingy)
                    scene.sproingys.Add((Sproingy)selection.currentSprite.Clone());

                else if (selection.currentSprite is Belt)
                    scene.belts.Add((Belt)selection.currentSprite.Clone());

                else if (selection.currentSprite is ZoomZone)
                    scene.zoomZones.Add((ZoomZone)selection.currentSprite.Clone());

                else if (selection.currentSprite is Text)
                    scene.texts.Add((Text)selection.currentSprite.Clone());

                else if (selection.currentSprite is Teleport)
                    scene.teleports.Add((Teleport)selection.currentSprite.Clone());

                else if (selection.currentSprite is CheckPoint)
                    scene.cps.Add((CheckPoint)selection.currentSprite.Clone());

                else if (selection.currentSprite is Player)
                {
                    (((Player)selection.currentSprite)).respawnPosition = new Point(selection.currentSprite.rectangle.X, selection.currentSprite.rectangle.Y);
                    // respawnPosition is set on the selection's own sprite before cloning, so the
                    // clone carries the placement point.
                    scene.players.Add((Player)selection.currentSprite.Clone());
                }

                else if (selection.currentSprite is Monster)
                {
                    (((Monster)selection.currentSprite)).respawnPosition = new Point(selection.currentSprite.rectangle.X, selection.currentSprite.rectangle.Y);
                    // Goes through AddMonster, so the 30-monster cap applies and placements beyond
                    // it are lost.
                    scene.AddMonster((Monster)selection.currentSprite.Clone());
                }

                else if (selection.currentSprite is Coin)
                    scene.coins.Add((Coin)selection.currentSprite.Clone());

                else if (selection.currentSprite is Projectile)
                {
                    ((Projectile)selection.currentSprite).initPosition = new Point(selection.currentSprite.rectangle.X, selection.currentSprite.rectangle.Y);
                    scene.projectiles.Add((Projectile)selection.currentSprite.Clone());
                }

                else if (selection.currentSprite is Hazard)
                    scene.hazards.Add((Hazard)selection.currentSprite.Clone());

                else if (selection.currentSprite is TouchFaller)
                    scene.touchfallers.Add((TouchFaller)selection.currentSprite.Clone());

                else if (selection.currentSprite is Thwumper)
                    scene.thwumpers.Add((Thwumper)selection.currentSprite.Clone());

                else if (selection.currentSprite is UpDown)
                    scene.updowns.Add((UpDown)selection.currentSprite.Clone());

                else if (selection.currentSprite is MovingPlatform)
                {
                    ((MovingPlatform)selection.currentSprite).initPosition = new Point(selection.currentSprite.rectangle.X, selection.currentSprite.rectangle.Y);
                    scene.movingPlatforms.Add((MovingPlatform)selection.currentSprite.Clone());
                }

                else if (selection.currentSprite is Background)
                    scene.backgroundSprites.Add((Background)selection.currentSprite.Clone());

                else if (selection.currentSprite is Decal)
                    scene.decals.Add((Decal)selection.currentSprite.Clone());

                else if (selection.currentSprite != null)
                    scene.sprites.Add(selection.currentSprite.Clone());

                // Clearing the flag makes each placement add exactly one object.
                selection.placed = false;
            }

            // Removal looks the object up by reference in the list for its type; an object that is
            // not in that list leaves the level unchanged.
            if (selection.spriteToRemove != null)
            {
                if (selection.spriteToRemove is Sproingy)
                    scene.sproingys.Remove((Sproingy)selection.spriteToRemove);

                else if (selection.spriteToRemove is Player)
                    scene.players.Remove((Player)selection.spriteToRemove);

                else if (selection.spriteToRemove is Monster)
                    scene.monsters.Remove((Monster)selection.spriteToRemove);

                else if (selection.spriteToRemove is Coin)
                    scene.coins.Remove((Coin)selection.spriteToRemove);

                else if (selection.spriteToRemove is Projectile)
                    scene.projectiles.Remove((Projectile)selection.spriteToRemove);

                else if (selection.spriteToRemove is Hazard)
                    scene.hazards.Remove((Hazard)selection.spriteToRemove);

                else if (selection.spriteToRemove is Text)
                    scene.texts.Remove((Text)selection.spriteToRemove);

                else if (selection.spriteToRemove is UpDown)
                    scene.updowns.Remove((UpDown)selection.spriteToRemove);

                else if (selection.spriteToRemove is TouchFaller)
                    scene.touchfallers.Remove((TouchFaller)selection.spriteToRemove);

                else if (selection.spriteToRemove is Thwumper)
                    scene.thwumpers.Remove((Thwumper)selection.spriteToRemove);

                else if (selection.spriteToRemove is MovingPlatform)
                    scene.movingPlatforms.Remove((MovingPlatform)selection.spriteToRemove);

                else if (selection.spriteToRemove is Background)
                    scene.backgroundSprites.Remove((Background)selection.spriteToRemove);

                else if (selection.spriteToRemove is Decal)
                    scene.decals.Remove((Decal)selection.spriteToRemove);

                else if (selection.spriteToRemove is Belt)
                    scene.belts.Remove((Belt)selection.spriteToRemove);

                else if (selection.spriteToRemove is ZoomZone)
                    scene.zoomZones.Remove((ZoomZone)selection.spriteToRemove);

                else if (selection.spriteToRemove is Teleport)
                    scene.teleports.Remove((Teleport)selection.spriteToRemove);

                else if (selection.spriteToRemove is CheckPoint)
                    scene.cps.Remove((CheckPoint)selection.spriteToRemove);

                else if (selection.spriteToRemove != null)
                    scene.sprites.Remove(selection.spriteToRemove);

                selection.spriteToRemove = null;
            }

            // Play collides against the combined lists, so they take in what was placed.
            scene.Refresh();
        }

        /// <summary>
        /// Bounding box of every player that is neither ghost nor dead. With none, the start values
        /// stay, giving X and Y of 10000000 and a negative width and height. Two players at X 0 and
        /// 500, each 64 wide, give X 0 and width 564.
        /// </summary>
        public Rectangle GetFocus()
        {
            Point topLeft = new Point(10000000, 10000000);
            Point bottomRight = new Point(-10000000, -10000000);
            for (int i = 0; i < scene.players.Count; i++)
            {
                if (!scene.players[i].ghost && !scene.players[i].dead)
                {
                    if (scene.players[i].rectangle.X < topLeft.X)
                        topLeft.X = scene.players[i].rectangle.X;

                    if (scene.players[i].rectangle.Y < topLeft.Y)
                        topLeft.Y = scene.players[i].rectangle.Y;

                    if (scene.players[i].rectangle.X + scene.players[i].rectangle.Width > bottomRight.X)
                        bottomRight.X = scene.players[i].rectangle.X + scene.players[i].rectangle.Width;

                    if (scene.players[i].rectangle.Y + scene.players[i].rectangle.Height > bottomRight.Y)
                        bottomRight.Y = scene.players[i].rectangle.Y + scene.players[i].rectangle.Height;
                }
            }

            return new Rectangle(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
        }

        //Spawn Cloud
        void SpawnCloud(GameTime gameTime, Rectangle focusX, Rectangle window, Camera camera)
        {
            // Elapsed time only builds up while the cloud is hidden, because a visible cloud
            // zeroes the timer every frame.
            cloudSpawnTimer += gameTime.ElapsedGameTime.Milliseconds;

            // Makes sure the cloud's not visible so it won't override the spawn timer.
            if (!cloud.hide)
                cloudSpawnTimer = 0;

            int leftMostCloud;
            int rightMostCloud;
            int topMostCloud;
            int bottomMostCloud;

            // Cloud Spawning.
            if (cloudSpawnTimer > cloudSpawnMaxTimer)
            {
                // r.Next(1, 3) gives 1 or 2, so the next spawn comes one or two seconds after the
                // cloud is hidden again.
                cloudSpawnTimer = 0;
                cloudSpawnMaxTimer = r.Next(1, 3) * 1000;

                cloud.hide = false;
                // A random frame out of four and random flips on each spawn vary the single reused
                // cloud.
                cloud.texture = textures[Decal.validTextures[11]];
                cloud.frame = r.Next(4);

                if (r.Next(2) == 0)
                    cloud.FlipTextureHorz();

                if (r.Next(2) == 0)
                    cloud.FlipTextureVert();

                // The band is half the visible window around the focus centre, divided by the
                // camera scale and the cloud's 0.9 scroll scale. With window width 1280 and scale
                // 0.5, the half-width is 1280 / 0.9, about 1422, so the cloud starts its own width
                // plus 1422 pixels right of the centre.
                leftMostCloud = focusX.X + focusX.Width / 2 - cloud.rectangle.Width - (int)(window.Width / (2 * camera.scale * cloud.scrollScale));
                rightMostCloud = focusX.X + focusX.Width / 2 + cloud.rectangle.Width + (int)(window.Width / (2 * camera.scale * cloud.scrollScale));
                topMostCloud = focusX.Y + focusX.Height / 2 - (int)(window.Height / (2 * camera.scale * cloud.scrollScale));
                bottomMostCloud = focusX.Y + focusX.Height / 2 - cloud.rectangle.Height + (int)(window.Height / (2 * camera.scale * cloud.scrollScale));

                // Acts as if the platform was in the middle.
                bottomMostCloud = bottomMostCloud - ((bottomMostCloud - topMostCloud) * 3 / 4);

                // Only the top quarter of the vertical band is used: with top 0 and bottom 800,
                // bottom becomes 800 - 600 = 200 and Y is drawn from 0 to 199. r.Next throws if
                // the adjusted bottom ends up below the top.
                cloud.rectangle.X = rightMostCloud;
                cloud.rectangle.Y = r.Next(topMostCloud, bottomMostCloud);
            }
        }


		//Method to call every time the time in the level updates.
		public void Update(GameTime gameTime, SoundBank soundBank, Camera camera, Selection selection, Rectangle window)
		{
            // The order of the steps matters: scenery, then hazards and coins, then players, then
            // ghosting, focus and respawn, then boss floors and monsters, then moving parts, then
            // timers and the end-of-level check. It needs at least one player and the cloud from
            // GenerateLevel.
            Rectangle focusX = GetFocus();

            // Caves get no clouds; elsewhere the cloud respawns relative to this frame's focus
            // box.
            if (currentTextureType != TextureType.Cave)
                SpawnCloud(gameTime, focusX, window, camera);

            // Without players the camera stays where it is and keeps its scale.
            if (scene.players.Count > 0)
            {
                camera.UpdateCamera(focusX, true);
                camera.UpdateScale(gameTime);
            }

            cloud.Update(gameTime, window);

            for (int i = 0; i < scene.sprites.Count; i++)
                scene.sprites[i].Update(gameTime);

            for (int i = 0; i < scene.decals.Count; i++)
                scene.decals[i].Update(gameTime, limits);

            for (int i = 0; i < scene.belts.Count; i++)
                scene.belts[i].Update(gameTime);

            for (int i = 0; i < scene.texts.Count; i++)
                scene.texts[i].Update(gameTime);

            for (int i = 0; i < scene.backgroundSprites.Count; i++)
                scene.backgroundSprites[i].Update(gameTime);

            // Sproingies and belts act on players and monsters together through the cached
            // creature list.
            for (int i = 0; i < scene.sproingys.Count; i++)
                scene.sproingys[i].Update(gameTime, scene.getCreatureSprites(), soundBank);

            for (int i = 0; i < scene.belts.Count; i++)
                scene.belts[i].Update(gameTime, scene.getCreatureSprites());

            for (int i = 0; i < scene.hazards.Count; i++)
                scene.hazards[i].Update(gameTime, scene.players, soundBank);

            // Projectiles, players, monsters and several platforms take the scene by ref because
            // allSprites is a struct: a plain argument would be a copy, and anything the callee
            // assigns to its fields would be lost.
            for (int i = 0; i < scene.projectiles.Count; i++)
                scene.projectiles[i].Update(gameTime, ref scene, window, soundBank);

            for (int i = 0; i < scene.coins.Count; i++)
            {
                scene.coins[i].Update(gameTime);

                // inactive doubles as collected: the coin stays in the list for GetFoundCoins, and
                // the check keeps each coin from adding infection more than once.
                if (!scene.coins[i].inactive && scene.coins[i].Collision(scene.players))
                {
                    infection++;
                    scene.coins[i].inactive = true;
                    soundBank.PlayCue(Library.Sprite.SoundEffects.chomp05);
                }
            }

            for (int i = 0; i < scene.teleports.Count; i++)
                scene.teleports[i].Update(gameTime, scene.players, scene.teleports, selection, soundBank);

            for (int i = 0; i < scene.cps.Count; i++)
            {
                // The level timer is passed by ref, so a checkpoint's Update can change the
                // elapsed time.
                scene.cps[i].Update(gameTime, scene.players, soundBank, ref timer);
                scene.cps[i].text.Update(gameTime);
            }

            // Tracks whether any player was still not a ghost this frame; the death handling below
            // uses it to decide between ghosting one player and respawning everyone.
            bool hasAPlayerNotGhosted = false;
            for (int i = 0; i < scene.players.Count; i++)
            {
                // Infection is passed as a ratio from 0 to 1; infection 5 of 20 gives 0.25.
                scene.players[i].AdjustForInfection(infection / maxInfection);
                // The focus flag is true only for the player at index focus.
                scene.players[i].Update(gameTime, ref scene, soundBank, window, scene.players[focus] == scene.players[i], focusX, camera);

                if (!scene.players[i].ghost)
                    hasAPlayerNotGhosted = true;

                // Touching the end block asks the selection for a new level; the check runs for
                // every player in the loop.
                if (end != null && scene.players[i].isTouching(end))
                    selection.RandomiseLevel();

                for (int k = 0; k < scene.players[i].particles.Count; k++)
                    scene.players[i].particles[k].Update(gameTime);

                for (int k = 0; k < scene.players[i].blobs.Count; k++)
                    scene.players[i].blobs[k].Update(gameTime);
            }

			for (int i = 0; i < scene.players.Count; i++)
			{
                // A player who fell or died becomes a ghost only while another player was still
                // not a ghost; GhostOn is told whether it was a fall. With removeInfection set,
                // ghosting lowers infection by a quarter of maxInfection, 5 of 20.
                bool fallen = hasPlayerFallen(scene.players[i], camera);
				if (!scene.players[i].ghost && (fallen || scene.players[i].dead))
					if (hasAPlayerNotGhosted)
					{
                        soundBank.PlayCue(Library.Sprite.SoundEffects.gameover07);

                        scene.players[i].GhostOn(scene.players, true, fallen);

                        if (scene.players[i].removeInfection)
                            infection -= maxInfection / 4;
					}
			}

			// When the focused player is a ghost, focus moves to the first non-ghost; if every
			// player is a ghost it stays, and the respawn below follows.
			if (scene.players[focus].ghost == true)
			{
				for (int i = 0; i < scene.players.Count; i++)
					if (scene.players[i].ghost == false)
					{
						focus = i;
						break;
					}
			}

			// Every player is a ghost: all respawn, the death count rises, and HandleReset returns
			// moving parts, monsters and projectiles to their starts.
			if (!hasAPlayerNotGhosted)
			{
				for (int i = 0; i < scene.players.Count; i++)
					scene.players[i].Respawn();

                playerDeaths++;
				HandleReset();
			}

            // Only the Normal boss level has cockroach floors. A dead large cockroach moves play
            // up one floor, and while the level is not ending, waves of small cockroaches spawn at
            // that floor's interval: 1600, 1400, then 1200 ms.
            if (bossLevel && levelDifficulty == Difficulty.Normal)
            {
                if (bossRoach.dead)
                    ChangeActiveCockroachLayer();

                if (!endTimerOn)
                {
                    cockroachSpawnTimer += gameTime.ElapsedGameTime.Milliseconds;

                    if (cockroachSpawnTimer > maxCockroachSpawnTimers[activeCockroachLayer])
                    {
                        cockroachSpawnTimer = 0;
                        SpawnCockroaches();
                    }
                }
            }

            // Removing a cockroach steps i back so the monster that moved into index i is not
            // skipped.
            for (int i = 0; i < scene.monsters.Count; i++)
            {
                // Past the third floor endTimerOn is set and there is no death line to index.
                if (bossLevel && levelDifficulty == Difficulty.Normal && !endTimerOn)
                {
                    if (scene.monsters[i].currentType == Monster.MonsterType.Cockroach)
                        if (scene.monsters[i].rectangle.X < cockroachDeathHeights[activeCockroachLayer] || scene.monsters[i].dead)
                        {
                            scene.monsters.Remove(scene.monsters[i]);
                            i--;
                            continue;
                        }
                }

                scene.monsters[i].Update(gameTime, ref scene, window, soundBank);

                // ShakeCamera's result is stored back, so the camera keeps shaking for as long as
                // it returns true.
                if (scene.monsters[i].shakeCamera)
                    scene.monsters[i].shakeCamera = camera.ShakeCamera(gameTime, r);
            }

			for (int i = 0; i < scene.movingPlatforms.Count; i++)
				scene.movingPlatforms[i].Update(gameTime, scene.players);

			for (int i = 0; i < scene.thwumpers.Count; i++)
			{
				scene.thwumpers[i].Update(gameTime, ref scene, soundBank);

				if (scene.thwumpers[i].shake)
					scene.thwumpers[i].shake = camera.ShakeCamera(gameTime, r);
			}

            for (int i = 0; i < scene.fallingHazards.Count; i++)
                scene.fallingHazards[i].Update(gameTime, ref scene, soundBank);

			for (int i = 0; i < scene.updowns.Count; i++)
				scene.updowns[i].Update(gameTime, ref scene, soundBank);

			for (int i = 0; i < scene.touchfallers.Count; i++)
			{
                // On the Easy boss level, touchfallers wait on the rhino, taken as the last
                // monster in the list. One stun before a faller's waitFor count it changes
                // texture, and on reaching it the faller is released as if touched. With waitFor
                // 2, the texture changes after the first stun and the fall starts after the
                // second.
                if (bossLevel && scene.touchfallers[i].waitForFlag)
                {
                    Monster m = scene.monsters[scene.monsters.Count - 1];

                    if (scene.touchfallers[i].waitFor == m.rhinoStuns + 1)
                        scene.touchfallers[i].ChangeTexture(textures, TouchFaller.validTextures[0]);

                    if (scene.touchfallers[i].waitFor == m.rhinoStuns)
                    {
                        scene.touchfallers[i].waitForFlag = false;
                        scene.touchfallers[i].hasTouched = true;
                    }
                }

				scene.touchfallers[i].Update(gameTime, ref scene, soundBank);
			}

            // The zoom target is reset to 0.5 every frame, so it only differs while a zoom zone
            // sets it.
            camera.targetScale = 0.5;
			for (int i = 0; i < scene.zoomZones.Count; i++)
				scene.zoomZones[i].Update(gameTime, scene.players, camera);

            // ElapsedGameTime.Milliseconds is the whole-millisecond part of the frame time; it is
            // what the level timer accumulates.
            timer += gameTime.ElapsedGameTime.Milliseconds;

            // Clamping after every change this frame keeps infection between 0 and maxInfection.
            if (infection < 0) infection = 0;
            if (infection > maxInfection) infection = maxInfection;

            // A boss level is won once every monster is dead. While any lives the method returns
            // here, which only skips the end timer because that is the last step.
            if (bossLevel && !endTimerOn)
            {
                for (int i = 0; i < scene.monsters.Count; i++)
                    if (!scene.monsters[i].dead)
                        return;

                endTimerOn = true;
            }

            // The win waits endLevelMaxTimer, 1000 ms, before a new level is requested, then the
            // timer state is cleared.
            if (endTimerOn)
            {
                endLevelTimer += gameTime.ElapsedGameTime.Milliseconds;

                if (endLevelTimer > endLevelMaxTimer)
                {
                    endTimerOn = false;
                    endLevelTimer = 0f;

                    selection.RandomiseLevel();
                }
            }
		}

        /// <summary>
        /// Fallen means more than 512 pixels below the bottom of the camera limits, or more than
        /// 1280 pixels below any player. A lone player is only compared with itself, so for one
        /// player only the limits test counts.
        /// </summary>
        private bool hasPlayerFallen(Player player, Camera camera)
        {
            for (int i = 0; i < scene.players.Count; i++)
            {
                if (player.rectangle.Y > camera.limits.Y + camera.limits.Height + 32*16)
                    return true;

                if (player.rectangle.Y > scene.players[i].rectangle.Y + 80*16)
                    return true;
            }

            return false;
        }

		//Finds where the teleported texture is moved to - works if both textures have the same name.
		int FindMovedTexture(XTexture findTexture)
		{
			// Returns the index of the first texture in the active set with the same name, or 0
			// when none matches, so an unknown texture becomes the set's first one.
			for (int i = 0; i < textures.Count; i++)
				if (textures[i].name.Equals(findTexture.name))
					return i;
			return 0;
		}

		//Removes all existing sprites except for the background.
		public void Clear()
		{
            // A fresh scene drops every object; cloud, start, end and the boss state are kept.
            scene = new allSprites(true);
            playerDeaths = 0;
		}

        #region Level Files

        // Pad states, dust and contacts are rebuilt every frame, and limit markers on load, so a
        // level file leaves them out.
        static XmlSerializer LevelSerializer()
        {
            // XmlSerializer writes public fields, so the private caches of allSprites never reach
            // the file and start null after loading, letting the getters rebuild them. The
            // overrides skip the listed members of Player, Creature and MovingPlatform, and
            // FallingHazard is given as an extra known type.
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            XmlAttributes ignore = new XmlAttributes { XmlIgnore = true };
            foreach (string field in new string[] { "currentState", "previousState", "particles", "blobs" })
                overrides.Add(typeof(Player), field, ignore);
            foreach (string field in new string[] { "floor", "roof", "leftWall", "rightWall", "floors" })
                overrides.Add(typeof(Creature), field, ignore);
            overrides.Add(typeof(MovingPlatform), "limitsDisplay", ignore);
            return new XmlSerializer(typeof(allSprites), overrides, new Type[] { typeof(FallingHazard) }, null, null);
        }

        public void SaveLevel(string path)
        {
            // The folder is created first; File.Create then replaces any file already at path.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
                LevelSerializer().Serialize(stream, scene);
        }

        // Players and monsters get their Random only through their constructors, so each is built
        // anew and then takes the file's public fields.
        static T Rebuild<T>(T loaded, T built)
        {
            // Copies every public instance field of T, including public fields inherited from base
            // classes, from the loaded object onto the freshly built one. Non-public state set by
            // the constructor stays as the constructor left it.
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                field.SetValue(built, field.GetValue(loaded));
            return built;
        }

        // A slot with no file leaves the level as it is.
        public void LoadLevel(string path, SpriteFont spriteFont, Camera camera, Rectangle window)
        {
            // A path without a file returns before anything changes.
            if (!File.Exists(path))
                return;

            // The whole scene is replaced, so every object of the previous level is dropped.
            using (FileStream stream = File.OpenRead(path))
                scene = (allSprites)LevelSerializer().Deserialize(stream);

            // The first texture list that holds the file's terrain becomes the level's.
            List<XTexture>[] lists = { texturesGrass, texturesSand, texturesCave, texturesMountain };
            // The test uses the first block's texture name, so a file with no blocks keeps the
            // current texture set and terrain. If a name appears in several sets, the earliest
            // list in grass, sand, cave, mountain order wins.
            for (int i = 0; i < lists.Length; i++)
                if (scene.sprites.Count > 0 && lists[i].Exists(t => t.name.Equals(scene.sprites[0].texture.name)))
                {
                    currentTextureType = (TextureType)i;
                    textures = lists[i];
                    break;
                }

            for (int i = 0; i < scene.players.Count; i++)
            {
                Player p = scene.players[i];
                // Constructor arguments come from the loaded player: walkIndex goes in as the
                // texture index and walkIndex / 5 as the next argument; Rebuild then overwrites
                // the public fields with the file's values.
                scene.players[i] = Rebuild(p, new Player(p.rectangle.Location, p.rectangle.Size, p.playerIndex, p.walkIndex, p.walkIndex / 5, r));
                // Textures come from the shared player texture table rather than from the file.
                scene.players[i].textures = Player.playerTextures;
            }

            for (int i = 0; i < scene.monsters.Count; i++)
            {
                Monster m = scene.monsters[i];
                // Each monster is rebuilt with the active set's texture of the same name as the
                // one it was saved with.
                scene.monsters[i] = Rebuild(m, new Monster(m.rectangle.Location, m.rectangle.Size, textures[FindMovedTexture(m.texture)], m.currentType, r));
            }

            // A working copy is made so the cached combined list is not extended. Checkpoint
            // labels are added too, since they are separate sprites whose textures also need
            // rebinding by name.
            List<Sprite> all = new List<Sprite>(scene.getAllSprites());
            all.AddRange(scene.backgroundSprites);
            all.AddRange(scene.coins);
            all.AddRange(scene.fallingHazards);
            all.AddRange(scene.hazards);
            all.AddRange(scene.projectiles);
            all.AddRange(scene.decals);
            all.AddRange(scene.zoomZones);
            all.AddRange(scene.texts);
            all.AddRange(scene.cps);
            all.AddRange(scene.cps.Select(cp => cp.text));
            for (int i = 0; i < all.Count; i++)
                all[i].texture = textures[FindMovedTexture(all[i].texture)];

            // Fonts are applied after loading, from the caller's SpriteFont, to free texts and to
            // each checkpoint's label.
            for (int i = 0; i < scene.texts.Count; i++)
                scene.texts[i].SetSpriteFont(spriteFont);
            for (int i = 0; i < scene.cps.Count; i++)
                scene.cps[i].text.SetSpriteFont(spriteFont);
            // Moving platforms recreate their limit markers, which the serializer leaves out.
            for (int i = 0; i < scene.movingPlatforms.Count; i++)
                scene.movingPlatforms[i].AddLimitSprites();

            // The sky is a gradient made with the level, which no file holds, so it is made anew.
            if (scene.decals.RemoveAll(d => d.noScroll) > 0)
                GenerateBackground(camera, window);
            // The play area is computed here as well because GenerateBackground, which also
            // computes it, only runs when a sky decal was found.
            limits = camera.GetPlayArea(ref scene, window);

            // Loaded levels start fresh: focus on the first player, timer and deaths at zero,
            // moving parts at their start positions, then the camera's play area.
            focus = 0;
            timer = 0;
            playerDeaths = 0;
            HandleReset();
            camera.FindPlayArea(ref scene, window);
        }

        #endregion

        #region Level Generation

        private void GenerateColor(Color baseColour)
        {
            int red = (int)(baseColour.R * (r.NextDouble() * (0.7 - 0.4) + 0.4));
            int green = (int)(baseColour.G * (r.NextDouble() * (0.7 - 0.4) + 0.4));
            int blue = (int)(baseColour.B * (r.NextDouble() * (0.7 - 0.4) + 0.4));
            color = Color.White;
        }

        /// <summary>
        /// Returns the pool one flavoured unit is drawn from. Hazardous, UnevenFooting, Mobbed,
        /// Ascension, Boing and OnRails ignore difficulty; Egypt and Factory have one pool per
        /// difficulty; every other flavour uses GetDifficultyOdds. The difficulty passed in is the
        /// weighted one for that unit.
        /// </summary>
        private List<UnitNames> GetFlavourOdds(Flavour flavour, Difficulty difficulty)
        {
            List<UnitNames> odds = null;

            switch (flavour)
            {
                case Flavour.Hazardous:
                    odds = new List<UnitNames>() 
                    {
                        UnitNames.Track, 
                        UnitNames.SingleJump,
                        UnitNames.DoubleJump,
                        UnitNames.Hazard,
                        UnitNames.FallingHazard,
                        UnitNames.MovingFloorHazard,
                        UnitNames.RetractableRun,
                        UnitNames.WallSlide,
                        UnitNames.HugeThwumper,
                        UnitNames.LargeUpdown
                    };
                    break;

                case Flavour.UnevenFooting:
                    odds = new List<UnitNames>() 
                    {
                        UnitNames.TouchFaller,
                        UnitNames.FallingHazard,
                        UnitNames.MovingFloorHazard
                    };
                    break;

                case Flavour.Mobbed:
                    odds = new List<UnitNames>()
                    {
                        UnitNames.Track,
                        UnitNames.SingleJump, 
                        UnitNames.DoubleJump, 
                        UnitNames.HighJump, 
                        UnitNames.LongJump,
                        UnitNames.PaceMonster,
                        UnitNames.StillJumpMonster
                    };
                    break;

                case Flavour.Ascension:
                    odds = new List<UnitNames>() 
                    {
                        UnitNames.SingleJumpUp, 
                        UnitNames.DoubleJumpUp, 
                        UnitNames.HighJumpUp, 
                        UnitNames.WallJump, 
                        UnitNames.SproingyHeight, 
                        UnitNames.Stairs,
                        UnitNames.SquishWallJump,
                        UnitNames.SproingyWallJump,
                        UnitNames.SproingyMovingPlatform,
                        UnitNames.SproingyHighJump
                    };
                    break;

                case Flavour.Boing:
                    odds = new List<UnitNames>()
                    {
                        UnitNames.SproingyHazard,
                        UnitNames.SproingyHeight,
                        UnitNames.SproingyWallJump,
                        UnitNames.SproingyMovingPlatform,
                        UnitNames.SproingyHighJump
                    };
                    break;

                case Flavour.Egypt:
                    switch (difficulty)
                    {
                        case Difficulty.Easy:
                            odds = new List<UnitNames>()
                            {
                                UnitNames.Pyramid
                            };
                            break;

                        case Difficulty.Normal:
                            odds = new List<UnitNames>()
                            {
                                UnitNames.Pyramid, UnitNames.TouchFaller,
                                UnitNames.RetractableRun
                            };
                            break;

                        case Difficulty.Hard:
                            odds = new List<UnitNames>()
                            {
                                UnitNames.Pyramid, UnitNames.InvertedTouchFaller,
                                UnitNames.InvertedThwumper, UnitNames.FallingHazard,
                                UnitNames.SquishWallJump
                            };
                            break;
                    }

                    // This runs on every Egypt draw, so the colours of the rest of the level come
                    // from this base.
                    baseColour = baseColours[4];
                    break;

                case Flavour.OnRails:
                    odds = new List<UnitNames>()
                    {
                        UnitNames.MovingPlatform,
                        UnitNames.HorizontalStacked,
                        UnitNames.SproingyMovingPlatform,
                    };
                    break;

                case Flavour.Factory:
                    switch (difficulty)
                    {
                        case Difficulty.Easy:
                            odds = new List<UnitNames>()
                            {
                                UnitNames.BeltRow,
                                UnitNames.SingleJump,
                            };
                            break;

                        case Difficulty.Normal:
                            odds = new List<UnitNames>()
                            {
                                UnitNames.Belt,
                                UnitNames.BeltRow, UnitNames.Hazard,
                                UnitNames.HugeThwumper, UnitNames.LargeUpdown
                            };
                            break;

                        case Difficulty.Hard:
                            odds = new List<UnitNames>()
                            {
                                UnitNames.Belt, UnitNames.CannonLeap
                            };
                            break;
                    }
                    break;

                default:
                    odds = GetDifficultyOdds(difficulty);
                    break;
            }

            return odds;
        }

        /// <summary>
        /// Pools for unflavoured units. The three sets share no unit, so the per-unit difficulty
        /// weighting in GenerateLevel mixes unit types as well as difficulty.
        /// </summary>
        private List<UnitNames> GetDifficultyOdds(Difficulty difficulty)
        {
            List<UnitNames> odds = null;
            switch (difficulty)
            {              
                case Difficulty.Easy: //EASY
                    odds = new List<UnitNames>() 
                    {
                        UnitNames.Track, 
                        UnitNames.SingleJump,
                        UnitNames.DoubleJump,
                        UnitNames.PaceMonster,
                        UnitNames.HighJump,
                        UnitNames.LongJump,
                        UnitNames.Stairs,
                        UnitNames.WallJump,
                        UnitNames.SproingyHighJump
                    };
                    break;

                case Difficulty.Normal: //NORMAL
                    odds = new List<UnitNames>()
                    {
                        UnitNames.Hazard,
                        UnitNames.Pyramid,
                        UnitNames.Belt,
                        UnitNames.TouchFaller,
                        UnitNames.InvertedTouchFaller,
                        UnitNames.InvertedThwumper,
                        UnitNames.SquishWallJump,
                        UnitNames.SproingyWallJump,
                        UnitNames.RetractableRun,
                        UnitNames.HorizontalStacked,
                        UnitNames.SproingyMovingPlatform,
                        UnitNames.HugeThwumper,
                        UnitNames.LargeUpdown
                    };
                    break;

                case Difficulty.Hard: //HARD
                    odds = new List<UnitNames>()
                    {
                        UnitNames.MovingPlatform,
                        UnitNames.SproingyHazard,
                        UnitNames.StillJumpMonster,
                        UnitNames.SproingyHeight,
                        UnitNames.Thwumper,
                        UnitNames.FallingHazard,
                        UnitNames.WallSlide,
                        UnitNames.CannonLeap,
                        UnitNames.MovingFloorHazard
                    };
                    break;
            }

            return odds;
        }

        /// <summary>
        /// Moves progress by the mission result, then derives difficulty, bossLevel and saveGame
        /// from it. Bands: 1 to 8 Easy, 9 Easy boss, 10 to 15 Normal, 16 Normal boss, 17 to 20
        /// Hard, 21 Hard boss. Above 21 no band matches, so the difficulty stays as it was and
        /// bossLevel is false.
        /// </summary>
        private void HandleLastMission(LastMissionType lastMission)
        {

            switch (lastMission)
            {
                case LastMissionType.New:
                    doneTutorial = false;
                    progress = 1;
                    levelDifficulty = Difficulty.Easy;
                    break;

                // A failure costs one level but never drops below the first level of the current
                // band. Failing at Normal progress 10 gives 9, raised back to 10; failing at Easy
                // progress 9, the first boss, gives 8.
                case LastMissionType.Failed:
                    infection = 0;
                    progress--;
                    failCount++;

                    switch (levelDifficulty)
                    {
                        case Difficulty.Easy:
                            if (progress < 1) progress = 1;
                            break;

                        case Difficulty.Normal:
                            if (progress < firstBoss+1) progress = firstBoss + 1;
                            break;

                        case Difficulty.Hard:
                            if (progress < secondBoss+1) progress = secondBoss + 1;
                            break;
                    }
                    break;

                case LastMissionType.Success:
                    progress++;
                    failCount = 0;
                    break;
            }
            bossLevel = false;

            // bossLevel was cleared above, so only the three exact boss values set it again.
            if (progress >= 0 && progress < firstBoss)
            {
                // The tutorial counts as done once progress reaches 2, which also requests a save.
                if (levelDifficulty == Difficulty.Easy && !doneTutorial)
                {
                    if (progress == 2)
                    {
                        saveGame = true;
                        doneTutorial = true;
                    }
                }
                levelDifficulty = Difficulty.Easy;
            }

            if (progress == firstBoss)
            {
                levelDifficulty = Difficulty.Easy;
                bossLevel = true;
            }

            // Arriving in the Normal band from Easy requests a save; the Hard band below does the
            // same when arriving from Normal.
            if (progress > firstBoss && progress < secondBoss)
            {
                if (levelDifficulty == Difficulty.Easy)
                    saveGame = true;
                levelDifficulty = Difficulty.Normal;
            }

            if (progress == secondBoss)
            {
                
                levelDifficulty = Difficulty.Normal;
                bossLevel = true;
            }

            if (progress > secondBoss && progress < thirdBoss)
            {

                if (levelDifficulty == Difficulty.Normal)
                    saveGame = true;
                levelDifficulty = Difficulty.Hard;
            }

            if (progress == thirdBoss)
            {
               
                levelDifficulty = Difficulty.Hard;
                bossLevel = true;
            }
        }

        private void GenerateTutorialLevel()
        {
            // Each sign decal is centred 256 pixels right of the cursor, or on the cursor for wall
            // jump and the fifth sign, and raised its own height plus 384 pixels; then the
            // challenge it introduces follows. The signs use Text.validTextures 0 to 5 in order.
            scene.decals.Add(new Decal(new Point(currentPoint.X + 256 - textures[Text.validTextures[0]].size.X / 2, currentPoint.Y - textures[Text.validTextures[0]].size.Y - (32 * 12)), textures[Text.validTextures[0]].size, textures[Text.validTextures[0]]));
            RandomSprite(8);

            scene.decals.Add(new Decal(new Point(currentPoint.X + 256 - textures[Text.validTextures[1]].size.X / 2, currentPoint.Y - textures[Text.validTextures[1]].size.Y - (32 * 12)), textures[Text.validTextures[1]].size, textures[Text.validTextures[1]]));
            GenerateSingleJumpChallenge(true);

            scene.decals.Add(new Decal(new Point(currentPoint.X + 256 - textures[Text.validTextures[2]].size.X / 2, currentPoint.Y - textures[Text.validTextures[2]].size.Y - (32 * 12)), textures[Text.validTextures[2]].size, textures[Text.validTextures[2]]));
            GenerateDoubleJumpChallenge(true);

            scene.decals.Add(new Decal(new Point(currentPoint.X - textures[Text.validTextures[3]].size.X / 2, currentPoint.Y - textures[Text.validTextures[3]].size.Y - (32 * 12)), textures[Text.validTextures[3]].size, textures[Text.validTextures[3]]));
            GenerateWallJumpChallenge();

            scene.decals.Add(new Decal(new Point(currentPoint.X + 256 - textures[Text.validTextures[4]].size.X / 2, currentPoint.Y - textures[Text.validTextures[4]].size.Y - (32 * 12)), textures[Text.validTextures[4]].size, textures[Text.validTextures[4]]));
            GeneratePaceMonsterChallenge();

            scene.decals.Add(new Decal(new Point(currentPoint.X - textures[Text.validTextures[5]].size.X / 2, currentPoint.Y - textures[Text.validTextures[5]].size.Y - (32 * 12)), textures[Text.validTextures[5]].size, textures[Text.validTextures[5]]));
            currentPoint.X += 128;
            RandomSprite(4);

            // The coin sits 384 pixels back from the cursor and roughly 256 pixels above floor
            // level, over the last blocks.
            Coin c = new Coin(new Point(currentPoint.X - 6 * 64, currentPoint.Y - (4 * 64) - textures[Coin.validTextures[0]].size.X / 2), textures[Coin.validTextures[0]].size, textures[Coin.validTextures[0]]);
            scene.coins.Add(c);

            currentPoint.X += 128;
            RandomSprite(1);

            // end is what Update checks for touches, so the tutorial finishes when a player
            // reaches this block.
            end = new Sprite(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], false);
            end.restricted = true;
            end.restrictedCoin = true;
            end.restrictedThwumper = true;
            end.restrictedMonster = true;
            scene.sprites.Add(end);

            Decal tutEnd = new Decal(new Point(currentPoint.X, currentPoint.Y - 128 + 32 + 16), textures[Decal.validTextures[4]].size, textures[Decal.validTextures[4]]);
            tutEnd.currentType = Decal.DecalType.Front;
            scene.decals.Add(tutEnd);

            GenerateOverlapDecals(15, 30);

            GenerateOnDecals(30, 5, 9, 24, false);
            GenerateOnDecals(30, 5, 12, 16, false);
            GenerateOnDecals(50, 20, 10, 32, false);
        }

        /// <summary>
        /// Regenerates the whole level for the next mission: campaign state, terrain, players,
        /// start block, units, end block, global spawns and decals, background, reset and camera
        /// area, and last the hidden cloud. activeControllers, chosenPlayerTextureIndices and
        /// chosenPlayer are read at indices 0 to 3.
        /// </summary>
        public void GenerateLevel(Camera camera, Rectangle window, LastMissionType lastMission, bool[] activeControllers, int[] chosenPlayerTextureIndices, int[] chosenPlayer, SpriteFont spriteFont)
		{
            timer = 0;

            // A win timer left running from a boss level must not carry into the new level.
            endTimerOn = false;
            endLevelTimer = 0f;

            //Discover what type of ending we need
            HandleLastMission(lastMission);

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    currentTextureType = TextureType.Grass;
                    textures = texturesGrass;
                    break;

                case Difficulty.Normal:
                    currentTextureType = TextureType.Cave;
                    textures = texturesCave;
                    break;

                case Difficulty.Hard:
                    currentTextureType = TextureType.Sand;
                    textures = texturesSand;
                    break;
            }

            // Boss levels allow one player death, others three.
            if (bossLevel)
                maxPlayerDeaths = 1;
            else
                maxPlayerDeaths = 3;

            flavour = Flavour.None;

            //Flavour code - only for non-boss levels after the first
            if (!bossLevel && progress > 1) if (r.Next(100) <= 50)
            {
                // r.Next(100) <= 50 holds for 51 of 100 values, so about half the eligible levels
                // get one of these ten flavours, drawn uniformly.
                Flavour[] flavourArray = new Flavour[] { Flavour.Ascension, Flavour.Boing, Flavour.Egypt, Flavour.Factory, Flavour.Flip, Flavour.Hazardous, Flavour.Mobbed, Flavour.OnRails, Flavour.Slippy, Flavour.UnevenFooting };
                flavour = flavourArray[r.Next(flavourArray.Length)];
            }

            // Flip mirrors the camera horizontally through camera.flip; every other flavour resets
            // it to 1.
            if (flavour == Flavour.Flip)
                camera.flip = -1;
            else
                camera.flip = 1;

            baseColour = baseColours[r.Next(baseColours.Length)]; 

			// Clear must come before any placement since it replaces the scene; the cursor then
			// returns to the origin.
			Clear();
			currentPoint = new Point(0,0);

            //Create player
			for (int i = 0; i < 4; i++)
			{
				if (activeControllers[i])
				{
					// Active controller slot i becomes PlayerIndex One to Four, and each player
					// spawns 230 pixels above the origin.
					PlayerIndex index = PlayerIndex.Two;
					if (i == 0) index = PlayerIndex.One;
					else if (i == 1) index = PlayerIndex.Two;
					else if (i == 2) index = PlayerIndex.Three;
					else if (i == 3) index = PlayerIndex.Four;

					Player player = new Player(new Point(currentPoint.X, currentPoint.Y - 230), Player.playerTextures[chosenPlayerTextureIndices[i]].size, index, chosenPlayerTextureIndices[i], chosenPlayer[i], r);
					scene.players.Add(player);
				}
            }

            // One random player announces the flavour; this needs at least one active controller.
            if (flavour != Flavour.None)
            {
                int i = r.Next(0, scene.players.Count);
                scene.players[i].Say(scene.players[i].FlavourDialogue(flavour));
            }

			// The start block is restricted from every global spawn pass, so no hazard, coin,
			// thwumper or monster lands at the spawn.
			start = new Sprite(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], false);
            start.restricted = true;
            start.restrictedCoin = true;
            start.restrictedThwumper = true;
            start.restrictedMonster = true;
			scene.sprites.Add(start);
            currentPoint.X += 128;

			// Only the first level of a new game is the tutorial. Boss levels skip the unit loop
			// and so get no checkpoints, global spawns or decal passes.
			if (progress == 1 && !doneTutorial)
			{
                GenerateTutorialLevel();
			}
            else if (bossLevel)
            {
                GenerateBossLevel();
            }
			else
			{
                // Ten units by default; OnRails levels use five.
                int unitAmount = 10;

                // Checkpoint spacing in units: every 4th on Easy, 3rd on Normal, 2nd on Hard.
                int generateFlavourHelpers = 1;

                
                switch (levelDifficulty)
                {
                    case Difficulty.Easy:
                        maxTimer = 120000;
                        generateFlavourHelpers = 4;
                        break;

                    case Difficulty.Normal:
                        maxTimer = 180000;
                        generateFlavourHelpers = 3;
                        break;

                    case Difficulty.Hard:
                        maxTimer = 240000;
                        generateFlavourHelpers = 2;
                        break;
                }

                switch (flavour)
                {
                    case Flavour.Ascension:
                        break;

                    case Flavour.OnRails:
                        unitAmount = 5;
                        break;
                }

				for (int unit = 0; unit < unitAmount; unit++)
				{
                    //Skip first two blocks, and generate checkpoints before reaching boss
                    if (unit > 1 && unit < unitAmount-1)
                    {
                        // Checkpoints only go between unit 2 and unitAmount - 2, before the unit
                        // is drawn. With ten units they come before units 4 and 8 on Easy, 3 and 6
                        // on Normal, and 2, 4, 6 and 8 on Hard; a five-unit OnRails Easy level
                        // gets none.
                        if (unit % generateFlavourHelpers == 0)
                            GenerateCheckPoint(spriteFont);
                    }

                    //Determine what unit to pick
                    List<UnitNames> odds = null;
                    // Starts at Hard so the share not covered below is Hard. Easy levels give 70%
                    // Easy, 25% Normal and 5% Hard units; Normal 30%, 50% and 20%; Hard 10%, 30%
                    // and 60%.
                    Difficulty levelDifficultyWeighted = Difficulty.Hard;
                    
                    int diffOdds = r.Next(100);

                    switch (levelDifficulty)
                    {
                        case Difficulty.Easy: //EASY
                            if (diffOdds < 70) //70
                            levelDifficultyWeighted = Difficulty.Easy;
                            else if (diffOdds >= 70 && diffOdds < 95) //25
                                levelDifficultyWeighted = Difficulty.Normal;
                            break;

                        case Difficulty.Normal: //NORMAL
                            if (diffOdds < 30) //30
                                levelDifficultyWeighted = Difficulty.Easy;
                            else if (diffOdds >= 30 && diffOdds < 80) //50
                                levelDifficultyWeighted = Difficulty.Normal;
                            break;
                            
                        case Difficulty.Hard: //HARD
                            if (diffOdds < 10) //10
                                levelDifficultyWeighted = Difficulty.Easy;
                            else if (diffOdds >= 10 && diffOdds < 40) //30
                                levelDifficultyWeighted = Difficulty.Normal;
                            break;
                    }


                    // Flavoured levels draw from the flavour pool with the same weighted
                    // difficulty, which only changes the pool for Egypt and Factory.
                    if (flavour == Flavour.None)
                        odds = GetDifficultyOdds(levelDifficultyWeighted);
                    else
                        odds = GetFlavourOdds(flavour, levelDifficultyWeighted);
                        
                    //Evaluate
                    int index = r.Next(odds.Count);

                    // A uniform pick among the pool's entries; each UnitNames value has a case,
                    // and every generator leaves currentPoint where the next unit begins.
                    switch (odds[index])
				    {
						case UnitNames.Track:
							GenerateTrack(5);
							break;
						case UnitNames.SingleJump:
							GenerateSingleJumpChallenge(false);
							break;
						case UnitNames.DoubleJump:
							GenerateDoubleJumpChallenge(false);
							break;
                        case UnitNames.SingleJumpUp:
                            GenerateSingleJumpChallenge(true);
                            break;
                        case UnitNames.DoubleJumpUp:
                            GenerateDoubleJumpChallenge(true);
                            break;
						case UnitNames.Pyramid:
							GenerateSpritePyramid();
							break;
						case UnitNames.Stairs:
							GenerateSpriteStairs();
							break;
						case UnitNames.TouchFaller:
							GenerateTouchFallerChallenge(false);
							break;
						case UnitNames.Hazard:
							GenerateHazardChallenge();
							break;
						case UnitNames.LongJump:
							GenerateLongJumpChallenge();
							break;
						case UnitNames.HighJump:
							GenerateHighJumpChallenge(false);
							break;
                        case UnitNames.HighJumpUp:
                            GenerateHighJumpChallenge(true);
                            break;
						case UnitNames.WallJump:
							GenerateWallJumpChallenge();
							break;
						case UnitNames.PaceMonster:
							GeneratePaceMonsterChallenge();
							break;
						case UnitNames.InvertedTouchFaller:
							GenerateTouchFallerChallenge(true);
							break;
						case UnitNames.Belt:
							GenerateBeltChallenge(false);
							break;
						case UnitNames.BeltRow:
							GenerateBeltChallenge(true);
							break;
						case UnitNames.Thwumper:
							GenerateThwumperChallenge();
							break;
						case UnitNames.SproingyHeight:
							GenerateSproingyHeightChallenge();
							break;
						case UnitNames.InvertedThwumper:
							GenerateInvertedThwumperChallenge();
							break;
						case UnitNames.SproingyHazard:
							GenerateSproingyHazardChallenge();
							break;
						case UnitNames.MovingPlatform:
							GenerateMovingPlatformChallenge();
							break;
                        case UnitNames.StillJumpMonster:
                            GenerateStillJumpMonsterChallenge();
                            break;
                        case UnitNames.FallingHazard:
                            GenerateFallingHazards();
                            break;
                        case UnitNames.CannonLeap:
                            GenerateCannonChallenge();
                            break;
                        case UnitNames.SquishWallJump:
                            GenerateSquishWallJumpChallenge();
                            break;
                        case UnitNames.MovingFloorHazard:
                            GenerateMovingFloorHazardChallenge();
                            break;
                        case UnitNames.SproingyWallJump:
                            GenerateSproingyWallJumpChallenge();
                            break;
                        case UnitNames.RetractableRun:
                            GenerateRetractableHazardRunChallenge();
                            break;
                        case UnitNames.WallSlide:
                            GenerateWallSlideChallenge();
                            break;
                        case UnitNames.HorizontalStacked:
                            GenerateHorizontalStackedChallenge();
                            break;
                        case UnitNames.SproingyMovingPlatform:
                            GenerateSproingyMovingPlatformChallenge();
                            break;
                        case UnitNames.SproingyHighJump:
                            GenerateSproingyHighJumpChallenge();
                            break;
                        case UnitNames.HugeThwumper:
                            GenerateHugeThwumperChallenge();
                            break;
                        case UnitNames.LargeUpdown:
                            GenerateLargeUpdownChallenge();
                            break;
					}
				}

				// The end block sits at the cursor after the last unit; Update starts a new level
				// when a player touches it.
				end = new Sprite(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], false);
                end.restricted = true;
                end.restrictedCoin = true;
                end.restrictedThwumper = true;
                end.restrictedMonster = true;
				scene.sprites.Add(end);

                Decal exitDecal = new Decal(new Point(currentPoint.X, currentPoint.Y - 128 + 32 + 16), textures[Decal.validTextures[4]].size, textures[Decal.validTextures[4]]);
                exitDecal.currentType = Decal.DecalType.Front;
                scene.decals.Add(exitDecal);

                //Spawn hazards, thwumpers, monsters and coins
                int hazardsPercent = 0;
                int thwumpersPercent = 0;
                int monstersPercent = 0;
                int infectedExtraMonsters = 0;
                int coinsLevel = 2;

                // Spawn chances per eligible surface. Hazardous and Mobbed use fixed numbers,
                // Egypt adds only hazards, and everything else scales with difficulty.
                switch (flavour)
                {
                    case Flavour.Hazardous:
                        hazardsPercent = 80;
                        thwumpersPercent = 50;
                        monstersPercent = 0;
                        break;

                    case Flavour.Mobbed:
                        hazardsPercent = 5;
                        thwumpersPercent = 5;
                        monstersPercent = 80;
                        break;

                    case Flavour.Egypt:
                        hazardsPercent = 30;
                        break;

                    default:
                        switch (levelDifficulty)
                        {
                            case Difficulty.Easy:
                                hazardsPercent = 10;
                                thwumpersPercent = 10;
                                monstersPercent = 20;
                                break;
                            case Difficulty.Normal:
                                hazardsPercent = 20;
                                thwumpersPercent = 20;
                                monstersPercent = 40;
                                break;
                            case Difficulty.Hard:
                                hazardsPercent = 30;
                                thwumpersPercent = 30;
                                monstersPercent = 60;
                                break;
                        }
                        break;
                }

                // Infection adds up to the same number of points again: infection 10 of 20 on a
                // Normal level turns 40 into 60.
                infectedExtraMonsters = (int)((infection / maxInfection) * monstersPercent);
                monstersPercent += infectedExtraMonsters;

				// Order matters: hazards go first and mark blocks hasHazard, and thwumpers also
				// set hasHazard, so later passes skip those blocks. Monsters also change some
				// block textures before coins are placed.
				GenerateGlobalHazards(hazardsPercent);
				GenerateGlobalThwumpers(thwumpersPercent);
                GenerateGlobalMonsters(monstersPercent, 5);
                // coinsLevel 2 means a coin on 3% of tile slots, or on 12% of slots over surfaces
                // marked incCoinChance.
                GenerateGlobalCoins(coinsLevel);

                // Decal passes run last, over the final blocks; they skip hidden blocks, and the
                // on-top pass also skips blocks carrying hazards.
                switch (currentTextureType)
                {
                    case TextureType.Grass:
                        GenerateOverlapDecals(15, 30);

                        GenerateOnDecals(30, 5, 9, 24, false);
                        GenerateOnDecals(30, 5, 12, 16, false);
                        GenerateOnDecals(50, 20, 10, 32, false);
                        break;

                    case TextureType.Cave:
                        GenerateOnDecals(10, 10, 16, (-32 * 14), false);
                        break;

                    case TextureType.Sand:
                        GenerateOnDecals(40, 5, 13, 16, false);
                        GenerateOnDecals(30, 5, 12, 16, false);
                        GenerateOnDecals(50, 20, 15, 24, true);
                        break;
                }
			}

            // GenerateBackground also computes limits, which Update later passes to every decal.
            GenerateBackground(camera, window);

            // HandleReset puts moving parts at their start positions before play begins and builds
            // the cached falling-platform list.
            HandleReset();
            camera.FindPlayArea(ref scene, window);

            // The cloud starts hidden, so SpawnCloud's timer brings it in; it drifts at speed 0.2
            // in direction -1 with scroll scale 0.9.
            cloud = new Decal(new Point(0, 0), textures[Decal.validTextures[11]].size, textures[Decal.validTextures[11]]);
            cloud.canMove = true;
            cloud.speed = 0.2;
            cloud.direction = -1;
            cloud.scrollScale = 0.9;
            cloud.hide = true;
        }
        
        //Generate -ON- Decals
        private void GenerateOnDecals(int percentageBlock, int percentageDensity, int decalTextureIndex, int moveDown, bool inFront)
        {
            //to generate Decals in locations that aren't at the edges
            XTexture tempTexture = textures[Decal.validTextures[decalTextureIndex]];
            // Scatters decals along the tops of visible, hazard-free blocks whose texture index is
            // 0 and whose X is at least one decal width. percentageBlock chooses blocks and
            // percentageDensity chooses slots, each as r.Next(100) <= value, so 30 means 31%. A
            // 640-wide block with a 128-wide decal gives slots at 0, 128, 256, 384 and 512;
            // moveDown shifts each decal down from the block's top.
            Point tempTextureSize = textures[Decal.validTextures[decalTextureIndex]].size;
            for (int i = 0; i < scene.sprites.Count; i++)
            {
                if (!scene.sprites[i].hide && !scene.sprites[i].hasHazard)
                    if (scene.sprites[i].texture.textureIndex == 0)
                    {
                        if (scene.sprites[i].rectangle.X >= tempTextureSize.X)
                            if (!(r.Next(100) > percentageBlock))
                            {
                                for (int decalCounter = 0; decalCounter <= scene.sprites[i].rectangle.Width - tempTextureSize.X; decalCounter += tempTextureSize.X)
                                {
                                    if (!(r.Next(100) > percentageDensity))
                                    {
                                        Point temp = new Point(scene.sprites[i].rectangle.X + decalCounter, scene.sprites[i].rectangle.Y - tempTextureSize.Y + moveDown);
                                        Decal tempDecal = new Decal(temp, tempTextureSize, tempTexture);
                                        if (inFront)
                                            tempDecal.currentType = Decal.DecalType.Front;
                                        else
                                            tempDecal.currentType = Decal.DecalType.Back;
                                        // Some decal textures get a random frame of two and a
                                        // fixed layer; others keep the decal's defaults.
                                        switch (decalTextureIndex)
                                        {
                                            case 9:
                                                tempDecal.frame = r.Next(0, 2); //to generate one of the 2 grass frames
                                                tempDecal.layer = .7f;
                                                break;
                                            case 10:
                                                tempDecal.layer = .6f;
                                                break;

                                            case 12:
                                                tempDecal.frame = r.Next(0, 2); //to generate one of the 2 Bush frames
                                                tempDecal.layer = .5f;
                                                break;
                                        }
                                        if (r.Next(2) == 0)
                                            tempDecal.FlipTextureHorz();
                                        scene.decals.Add(tempDecal);
                                    }
                                }
                            }
                    }
            }
        }

        //Generate -OVERLAP- Decals
        private void GenerateOverlapDecals(int percentageBlock, int percentageDensity)
        {
            //to generate Decals in locations that aren't at the edges
            for (int i = 0; i < scene.sprites.Count; i++)
            {
                // Covers chosen visible blocks with a grid of 64 by 64 cells, each decal shrunk to
                // 80% (51 pixels) and centred in its cell with one of three textures. A 256 by 128
                // block gives 4 by 2 cells, each filled at the density chance.
                if (!scene.sprites[i].hide)
                    if (scene.sprites[i].texture.textureIndex == 0)
                    {
                            if (!(r.Next(100) > percentageBlock))
                            {
                                XTexture tempTexture = null;
                                Point tempTextureSize = new Point(2*32, 2*32);
                                for (int decalCounterX = 0; decalCounterX <= scene.sprites[i].rectangle.Width - tempTextureSize.X; decalCounterX += tempTextureSize.X)
                                {
                                    for (int decalCounterY = 0; decalCounterY <= scene.sprites[i].rectangle.Height - tempTextureSize.Y; decalCounterY += tempTextureSize.Y)
                                    {
                                        if (!(r.Next(100) > percentageDensity))
                                        {
                                            switch (r.Next(3))
                                            {
                                                case 0: // texture 0
                                                    tempTexture = textures[Decal.validTextures[5]];
                                                    break;
                                                case 1: // texture 1
                                                    tempTexture = textures[Decal.validTextures[6]];
                                                    break;
                                                case 2: // texture 2
                                                    tempTexture = textures[Decal.validTextures[7]];
                                                    break;
                                            }
                                            Point temp = new Point(scene.sprites[i].rectangle.X + decalCounterX, scene.sprites[i].rectangle.Y + decalCounterY);
                                            Decal tempDecal = new Decal(temp, tempTextureSize, tempTexture);
                                            
                                            //scale sprite if ground
                                            if (scene.sprites[i].texture.textureIndex == 0)
                                            {
                                                tempDecal.rectangle.Width = (int)(tempDecal.rectangle.Width * .8f);
                                                tempDecal.rectangle.Height = (int)(tempDecal.rectangle.Height * .8f);
                                                tempDecal.rectangle.X += (tempTextureSize.X - tempDecal.rectangle.Width) / 2;
                                                tempDecal.rectangle.Y += (tempTextureSize.Y - tempDecal.rectangle.Height) / 2;

                                                tempDecal.textureScale = .8d;
                                            }
                                            
                                            tempDecal.currentType = Decal.DecalType.Front;
                                            scene.decals.Add(tempDecal);
                                        }
                                    }
                                }
                            }
                    }
            }
        }

        /// <summary>
        /// Computes the play area and adds the sky for the terrain: outside caves, a window-sized
        /// gradient decal that does not scroll; in caves, a Background twice the play area's size
        /// scrolling at 0.7. For limits (0, 0, 1000, 500), the cave background spans from (-1000,
        /// -500) to (1000, 500).
        /// </summary>
        private void GenerateBackground(Camera camera, Rectangle window)
        {
            //Calculate play area.
            limits = camera.GetPlayArea(ref scene, window);
            
            if (currentTextureType != TextureType.Cave)
            {
                Decal background = new Decal(new Point(0, 0), new Point(window.Width, window.Height), textures[Background.validTextures[0]]);
                background.currentType = Decal.DecalType.Back;
                background.noScroll = true;
                background.layer = 1;

                Color topColor, bottomColor;

                switch (currentTextureType)
                {
                    case TextureType.Grass: topColor = new Color(139, 165, 203); bottomColor = new Color(89, 111, 144); break;
                    case TextureType.Sand: topColor = new Color(110, 134, 253); bottomColor = new Color(159, 37, 0); break;
                    case TextureType.Cave: topColor = new Color(40, 62, 106); bottomColor = new Color(12, 11, 23); break;
                    case TextureType.Mountain: topColor = new Color(105, 129, 219); bottomColor = new Color(150, 150, 150); break;
                    default: topColor = Color.White; bottomColor = Color.White; break;
                }

                    background.DoGradient(new Point(window.Width, window.Height), topColor, bottomColor);

                scene.decals.Add(background);
            }
            else
            {
                Background background = new Background(new Point(limits.X - limits.Width, limits.Y - limits.Height), new Point(limits.Width * 2, limits.Height * 2), textures[Background.validTextures[1]]);
                background.scrollScale = 0.7;
                scene.backgroundSprites.Add(background);
            }
        }

        /// <summary>
        /// Lays numberOfUnits blocks of random width, each 128 pixels lower or higher than the
        /// last, with a step decal at each change after the first. Five units can end anywhere from
        /// 640 pixels above to 640 below the start.
        /// </summary>
        private void GenerateTrack(int numberOfUnits)
        {
            for (int i = 0; i < numberOfUnits; i++)
            {
                switch (r.Next(2))
                {
                    case 0:
                        currentPoint.Y += 128;
                        //add right platforms
                        if (i > 0)
                        {
                            Decal starDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Decal.validTextures[1]].size, textures[Decal.validTextures[1]]);
                            starDecal.rectangle.X -= 128;
                            starDecal.currentType = Decal.DecalType.Front;
                            scene.decals.Add(starDecal);
                        }
                        break;
                    case 1:
                        //add right platforms
                        if (i > 0)
                        {
                            Decal starDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Decal.validTextures[1]].size, textures[Decal.validTextures[1]]);
                            starDecal.currentType = Decal.DecalType.Front;
                            starDecal.FlipTextureHorz();
                            scene.decals.Add(starDecal);
                        }
                        currentPoint.Y -= 128;
                        break;
                }
                GenerateColor(baseColour);
                RandomSprite();
            }
        }

        /// <summary>
        /// A base block of 4, 6, 8 or 10 repeats, then layers each two repeats shorter, 128 pixels
        /// further right and 392 higher, until the count reaches zero; a base of 4 gives a layer of
        /// 3 tiles and then one of 1. About 20, 50 or 80 percent of the time by difficulty, the
        /// cursor ends atop the highest layer; otherwise it stays at the base's right end.
        /// </summary>
        private void GenerateSpritePyramid()
        {
            int spriteHazardChance = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    spriteHazardChance = 20;
                    break;
                case Difficulty.Normal:
                    spriteHazardChance = 50;
                    break;
                case Difficulty.Hard:
                    spriteHazardChance = 80;
                    break;
            }

            GenerateColor(baseColour);
            int spriteMult = RandomSprite(color, r.Next(2, 6) * 2);
            // The base invites hazards through incHazardChance but keeps thwumpers away.
            scene.sprites[scene.sprites.Count - 1].incHazardChance = true;
            scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;

            Point pointOnTop = new Point(scene.sprites[scene.sprites.Count - 1].rectangle.X, scene.sprites[scene.sprites.Count - 1].rectangle.Y);

            // One roll decides for the whole pyramid, so every layer either moves the cursor or
            // none does.
            int chance = r.Next(100);
            while (spriteMult > 0)
            {
                spriteMult -= 2;

                pointOnTop.X += 128;
                pointOnTop.Y -= 128 * 3 + 8;

                NextPyramidLayer(pointOnTop, spriteMult, color);

                if (chance <= spriteHazardChance)
                {
                    currentPoint.X = pointOnTop.X + 128 * 2;
                    currentPoint.Y = pointOnTop.Y;
                }
            }
        }

        //Generates Pyramid
        private void NextPyramidLayer(Point position, int spriteMult, Color color)
        {
            // Places spriteMult + 1 tiles of 128 pixels from position, each at even odds a solid
            // block or a touchfaller that keeps falling; both kinds raise the coin chance.
            GenerateColor(baseColour);

            for (int i = 0; i <= spriteMult; i++)
            {
                switch (r.Next(2))
                {
                    case 0:
                        //sprites
                        Sprite pyramidSprite = new Sprite(new Point(position.X, position.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
                        pyramidSprite.color = color;
                        pyramidSprite.incCoinChance = true;
                        pyramidSprite.restricted = true;
                        pyramidSprite.restrictedThwumper = true;
                        scene.sprites.Add(pyramidSprite);
                        break;
                    case 1:
                        TouchFaller tFaller = new TouchFaller(new Point(position.X, position.Y), textures[TouchFaller.validTextures[0]].size, textures[TouchFaller.validTextures[0]]);
                        tFaller.color = color;
                        tFaller.incCoinChance = true;
                        tFaller.keepFalling = true;
                        scene.touchfallers.Add(tFaller);
                        break;
                }
                position.X += 128;
            }
        }

        //generate stairs
        private void GenerateSpriteStairs()
        {
            GenerateSpriteStairs(0, 0);
        }

        //generate stairs Others
        private void GenerateSpriteStairs(int high, int numStairs)
        {

            // Steps are high tiles tall: 1 or 2 on Easy, 1 to 3 on Normal, always 3 on Hard.
            // Landings are placed before and after the flight.
            if (high == 0)
            {
                switch (levelDifficulty)
                {
                    case Difficulty.Easy:
                        high = r.Next(1, 3);
                        break;
                    case Difficulty.Normal:
                        high = r.Next(1, 4);
                        break;
                    case Difficulty.Hard:
                        high = r.Next(3, 4);
                        break;
                }
                
            }
            
            GenerateColor(baseColour);
            RandomSprite(color, 2);
            scene.sprites[scene.sprites.Count - 1].restricted = true;
            Decal startDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]]);
            startDecal.currentType = Decal.DecalType.Front;
            scene.decals.Add(startDecal);

            Decal stairDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[4]].size, textures[Sprite.validTextures[4]]);
            stairDecal.layer = .6f;
            stairDecal.currentType = Decal.DecalType.Front;
            scene.decals.Add(stairDecal);

            // Cave terrain trims 128 pixels off the stair decal's height.
            if (currentTextureType == TextureType.Cave)
            {
                stairDecal.rectangle.Height -= 128;
            }

            // With numStairs 0 the flight has 3 to 7 steps. Each step is 128 wide and 128 * high
            // tall and sits one step higher than the last: high 2 with 4 steps ends the cursor 512
            // right and 1024 higher.
            if (numStairs == 0)
                numStairs = r.Next(3, 8);
            for (int i = 0; i < numStairs; i++)
            {
                GenerateColor(baseColour);
                Sprite tempSprite = new Sprite(new Point(currentPoint.X, currentPoint.Y - 128 * high), new Point(128, 128 * high), textures[Sprite.validTextures[4]], flavour == Flavour.Slippy);
                tempSprite.color = color;
                tempSprite.restricted = true;
                tempSprite.restrictedThwumper = true;
                scene.sprites.Add(tempSprite);
                currentPoint.X += 128;
                currentPoint.Y -= 128 * high;
            }
            Decal endDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Decal.validTextures[0]].size, textures[Decal.validTextures[0]]);
            endDecal.rectangle.X -= 128;
            endDecal.currentType = Decal.DecalType.Front;
            scene.decals.Add(endDecal);

            GenerateColor(baseColour);
            RandomSprite(color, 2);
            scene.sprites[scene.sprites.Count - 1].restricted = true;
        }

        /// <summary>
        /// A block, a gap of 160 to 383 pixels, then a block that is level, higher or lower by 64
        /// to 127; up forces higher. With a chance of 31, 51 or 91 percent by difficulty, a
        /// vertical projectile crosses the middle of the gap between two hidden blocks.
        /// </summary>
        private void GenerateSingleJumpChallenge(bool up)
        {
            int projectileChanceForEachLevel = 0;
            double projectileSpeed = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    projectileChanceForEachLevel = 30;
                    projectileSpeed = r.NextDouble() * 1.0 + 0.5;
                    break;
                case Difficulty.Normal:
                    projectileChanceForEachLevel = 50;
                    projectileSpeed = r.NextDouble() * 1.0 + 1.5;
                    break;
                case Difficulty.Hard:
                    projectileChanceForEachLevel = 90;
                    projectileSpeed = r.NextDouble() * 1.0 + 2.5;
                    break;
            }

            GenerateColor(baseColour);

            RandomSprite(color);
            int jump = RandomJumpX(singleJumpMin, singleJumpMax);
            // top is 1536 pixels. Measured from floor level, the projectile starts 768 below (dir
            // -1) or 1408 above (dir 1), and the hidden blocks sit 1472 above and 832 below, just
            // beyond both start points.
            int top = 3 * 8 * 64;
            int dir = -1;
            //starting position of projectile
            int startY = currentPoint.Y + 2 * 32 + top / 2 - 2 * 32;
            if (r.Next(2) == 0)
            {
                dir = 1;
                //starting position of projectile
                startY = currentPoint.Y + 2 * 32 - top + 2 * 32;
            }

            // !(r.Next(100) > chance) is r.Next(100) <= chance, so a chance of 30 holds for 31
            // values out of 100.
            if (!(r.Next(100) > projectileChanceForEachLevel))
            {
                //add projectile
                Projectile projectile = new Projectile(new Point(currentPoint.X + (jump / 2 - 45), startY),
                                                        textures[Monster.validTextures[11]].size,
                                                        textures[Monster.validTextures[11]],
                                                        dir,
                                                        projectileSpeed,
                                                        0);

                projectile.currentType = Projectile.Type.Vert;
                if (dir == 1)
                    projectile.FlipTextureVert();
                scene.projectiles.Add(projectile);

                //add sprites
                Sprite tempSprite = new Sprite(new Point(currentPoint.X + (jump / 2 - 2 * 32), currentPoint.Y + 2 * 32 - top), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
                tempSprite.restricted = true;
                tempSprite.restrictedThwumper = true;
                tempSprite.restrictedMonster = true;
                tempSprite.restrictedCoin = true;
                tempSprite.hide = true;
                scene.sprites.Add(tempSprite);

                tempSprite = new Sprite(new Point(currentPoint.X + (jump / 2 - 2 * 32), currentPoint.Y + 2 * 32 + top / 2), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
                tempSprite.restricted = true;
                tempSprite.restrictedThwumper = true;
                tempSprite.restrictedMonster = true;
                tempSprite.restrictedCoin = true;
                tempSprite.hide = true;
                scene.sprites.Add(tempSprite);
            }
            currentPoint.X += jump;
            // tempDir is -1, 0 or 1; up forces -1, which raises the next block since Y grows
            // downward.
            int tempDir = r.Next(3) - 1;
            if (up)
                tempDir = -1;
            currentPoint.Y += tempDir * RandomJumpY(singleJumpMin, singleJumpMax);
            GenerateColor(baseColour);
            RandomSprite(color);
        }

        /// <summary>
        /// Two blocks separated by a double-jump gap: 448 to 639 pixels wide, 192 to 383 up or
        /// down, or level. The landing is kept from global hazards and thwumpers on Easy, from
        /// hazards only on Normal, and left open on Hard.
        /// </summary>
        private void GenerateDoubleJumpChallenge(bool up)
        {

            GenerateColor(baseColour);
            RandomSprite(color);
            scene.sprites[scene.sprites.Count - 1].restricted = true;
            int dir = r.Next(3) - 1;
            if (up)
                dir = -1;
            int jumpX = RandomJumpX(doubleJumpMin, doubleJumpMax);
            int jumpY = RandomJumpY(doubleJumpMin, doubleJumpMax);
            currentPoint.X += jumpX;
            currentPoint.Y += dir * jumpY;

            GenerateColor(baseColour);
            RandomSprite(color);
            switch (levelDifficulty)
            {

                case Difficulty.Easy:
                    scene.sprites[scene.sprites.Count - 1].restricted = true;
                    scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
                    break;
                case Difficulty.Normal:
                    scene.sprites[scene.sprites.Count - 1].restricted = true;
                    break;
                case Difficulty.Hard:
                    break;

            }
        }

        /// <summary>
        /// A level gap of 896 to 1023 pixels between two blocks. Monsters are kept off the take-off
        /// block, and the landing is protected by difficulty as in the double jump.
        /// </summary>
        private void GenerateLongJumpChallenge()
        {
            GenerateColor(baseColour);

            RandomSprite(color);
            scene.sprites[scene.sprites.Count - 1].restricted = true;
            scene.sprites[scene.sprites.Count - 1].restrictedMonster = true;
            int jump = RandomJump(4 * 224, 4 * 256);
            currentPoint.X += jump;

            GenerateColor(baseColour);
            RandomSprite(color);
            switch (levelDifficulty)
            {

                case Difficulty.Easy:
                    scene.sprites[scene.sprites.Count - 1].restricted = true;
                    scene.sprites[scene.sprites.Count - 1].restrictedMonster = true;
                    scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
                    break;
                case Difficulty.Normal:
                    scene.sprites[scene.sprites.Count - 1].restricted = true;
                    scene.sprites[scene.sprites.Count - 1].restrictedMonster = true;
                    break;
                case Difficulty.Hard:
                    break;

            }
        }

        /// <summary>
        /// A block, a 128 wide, 512 tall wall rising 384 above floor level, then a block beyond.
        /// Either the cursor climbs 384 so the next block is level with the wall's top, or, only
        /// when up is false and at even odds, it stays low and the wall is marked adjust, which
        /// lowers its top by 128 if GenerateGlobalHazards gives it hazards.
        /// </summary>
        private void GenerateHighJumpChallenge(bool up)
        {

            GenerateColor(baseColour);
            RandomSprite(color);

            GenerateColor(baseColour);

            Sprite highTemp = new Sprite(new Point(currentPoint.X, currentPoint.Y - 3 * 4 * 32), new Point(128, 512), textures[Sprite.validTextures[4]], flavour == Flavour.Slippy);
            highTemp.color = color;

            // Caves make the wall 128 pixels shorter.
            if (currentTextureType == TextureType.Cave)
            {
                highTemp.rectangle.Height -= 128;
            }

            Decal startDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]]);
            startDecal.currentType = Decal.DecalType.Front;
            scene.decals.Add(startDecal);

            // Only the low branch leaves the wall unrestricted, so only that wall can receive
            // global hazards.
            if (!up)
            {
                switch (r.Next(2))
                {
                    case 0:
                        currentPoint.Y += -3 * 4 * 32;
                        highTemp.restricted = true;
                        Decal tempDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Decal.validTextures[0]].size, textures[Decal.validTextures[0]]);
                        tempDecal.currentType = Decal.DecalType.Front;
                        scene.decals.Add(tempDecal);
                        break;
                    case 1:
                        highTemp.adjust = true;

                        highTemp.texture = textures[Sprite.validTextures[4]];
                        break;
                }
            }
            else
            {
                currentPoint.Y += -3 * 4 * 32;
                highTemp.restricted = true;
                Decal tempDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Decal.validTextures[0]].size, textures[Decal.validTextures[0]]);
                tempDecal.currentType = Decal.DecalType.Front;
                scene.decals.Add(tempDecal);
            }

            scene.sprites.Add(highTemp);
            currentPoint.X += 32 * 4;

            GenerateColor(baseColour);
            RandomSprite(color);
        }

        /// <summary>
        /// Keeps every global spawn pass off the sprite: hazards, coins, monsters and thwumpers.
        /// </summary>
        private void RestrictAll(Sprite sprite)
        {
            sprite.restricted = true;
            sprite.restrictedCoin = true;
            sprite.restrictedMonster = true;
            sprite.restrictedThwumper = true;
        }

        /// <summary>
        /// A wide take-off block, a right wall of rightWallHeight tiles, a flipped left wall
        /// levelDistance to its left, and a landing block. RandomTallSprite moves the cursor onto
        /// the right wall's top, so the landing block sits up there.
        /// </summary>
        private void GenerateWallJumpChallenge()
        {
            int levelDistance = 0;
            int rightWallHeight = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    levelDistance = r.Next(16 * 32, 20 * 32);
                    rightWallHeight = r.Next(4, 10);
                    break;
                case Difficulty.Normal:
                    levelDistance = r.Next(16 * 32, 22 * 32);
                    rightWallHeight = r.Next(10, 20);
                    break;
                case Difficulty.Hard:
                    levelDistance = r.Next(20 * 32, 22 * 32);
                    levelDistance = 704;
                    rightWallHeight = r.Next(20, 30);
                    break;
            }

            //Generate block to the left.
            GenerateColor(baseColour);
            RandomSprite(color, r.Next(5, maxSpriteMult));
            scene.sprites[scene.sprites.Count - 1].restricted = true;
            scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
            scene.sprites[scene.sprites.Count - 1].restrictedMonster = true;

            //Generate a decal on the block just before the jump.
            Decal startDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]]);
            startDecal.currentType = Decal.DecalType.Front;
            scene.decals.Add(startDecal);

            //Generate wall for wall jumping - right.
            GenerateColor(baseColour);
            RandomTallSprite(color, rightWallHeight);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            if (currentTextureType == TextureType.Cave)
            {
                scene.sprites[scene.sprites.Count - 1].rectangle.Height -= 128;
            }

            //Generate decal on top of right wall help the player identify it's a wall jump.
            Decal rightDecal = new Decal(new Point(currentPoint.X - 128, currentPoint.Y), textures[Decal.validTextures[0]].size, textures[Decal.validTextures[0]]);
            rightDecal.currentType = Decal.DecalType.Front;
            scene.decals.Add(rightDecal);

            //Generate wall for wall jumping - left.
            GenerateColor(baseColour);
            // The cursor is already on the right wall's top, so adding rightWallHeight * 128
            // returns to the take-off floor and subtracting 512 puts the left wall's base 512
            // above it, making its top 512 higher than the right wall's.
            RandomTallSprite(new Point(currentPoint.X - levelDistance,
                currentPoint.Y + rightWallHeight * 4 * 32 - 16 * 32),
                color, rightWallHeight);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);
            scene.sprites[scene.sprites.Count - 1].FlipTextureHorz();

            //Generate landing block for the right side.
            GenerateColor(baseColour);
            RandomSprite(color);
            scene.sprites[scene.sprites.Count - 1].restricted = true;
            scene.sprites[scene.sprites.Count - 1].restrictedMonster = true;
        }

        /// <summary>
        /// A block, an even run of touchfallers (4 or 6 on Easy, 8 or 10 on Normal, 12 or 14 on
        /// Hard) sharing one random gap, and a closing block. Inverted runs also get a ceiling over
        /// the fallers with hazards hanging from it.
        /// </summary>
        private void GenerateTouchFallerChallenge(bool inverted)
        {
            int x;
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    x = r.Next(2, 4) * 2;
                    break;

                case Difficulty.Normal:
                    x = r.Next(4, 6) * 2;
                    break;

                case Difficulty.Hard:
                    x = r.Next(6, 8) * 2;
                    break;
                default:
                    x = 0;
                    break;
            }

            GenerateColor(baseColour);
            RandomSprite(color);
            int start = currentPoint.X;
            GenerateColor(baseColour);
            RandomTouchFaller(x, color, inverted);
            int end = currentPoint.X;


            if (inverted)
            {
                // midPoint is the whole width the fallers and gaps took. The ceiling keeps only
                // whole 128-pixel tiles and is centred: a span of 1000 gives a ceiling 896 wide
                // starting 52 pixels in, 1152 pixels above the floor.
                int midPoint = Math.Abs(end - start);
                GenerateColor(baseColour);

                int beginning = (currentPoint.X - midPoint) + midPoint % (32 * 4) / 2;

                Sprite inv = new Sprite(new Point(beginning, currentPoint.Y - 36 * 32), new Point(midPoint / (32 * 4) * (32 * 4), 32 * 4), textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
                inv.incHazardChance = true;
                inv.restrictedCoin = true;
                inv.restrictedThwumper = true;
                inv.color = color;
                scene.sprites.Add(inv);

                // Hazards hang 1024 above the floor every 256 pixels, from 172 pixels into the
                // ceiling up to 128 before its end.
                for (int hazardX = inv.rectangle.X + 2 * 32 - 20 + 4 * 32; hazardX <= inv.rectangle.X + inv.rectangle.Width - 4 * 32; hazardX += 4 * 32 * 2)
                {
                    GenerateColor(baseColour);
                    Hazard hazard = new Hazard(new Point(hazardX, currentPoint.Y - 32 * 32), new Point(40, 80), textures[Hazard.validTextures[0]]);
                    hazard.FlipTextureVert();
                    hazard.restrictedCoin = true;
                    scene.hazards.Add(hazard);
                }
            }

            GenerateColor(baseColour);
            RandomSprite(color);
        }

        /// <summary>
        /// x blocks of 2 to 6 repeats, each given hazards, where x is 1 to 3, 2 to 5 or 4 to 7 by
        /// difficulty.
        /// </summary>
        private void GenerateHazardChallenge()
        {
            int x;
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    x = r.Next(1, 4);
                    break;

                case Difficulty.Normal:
                    x = r.Next(2, 6);
                    break;

                case Difficulty.Hard:
                    x = r.Next(4, 8);
                    break;
                default:
                    x = 0;
                    break;
            }

            for (int p = 0; p < x; p++)
            {
                GenerateColor(baseColour);
                int spriteMult = RandomSprite(color, r.Next(2, 7));
                scene.sprites[scene.sprites.Count - 1].restricted = true;
                AddHazardsToSprite(scene.sprites[scene.sprites.Count - 1]);
                // Between blocks a gap under 384 pixels is drawn; below 160 it is dropped, and
                // then neither X nor the height changes, so the blocks touch.
                int Up = r.Next(3) - 1;
                int X = RandomJump(0, singleJumpMax.X);
                if (X < singleJumpMin.X)
                    X = 0;
                else
                {
                    currentPoint.X += X;
                    currentPoint.Y += Up * RandomJumpY(singleJumpMin, singleJumpMax);
                }
            }
        }

        /// <summary>
        /// A row of thwumperChance tiles (4 to 9, 8 to 13 or 12 to 17) between two hazard-free
        /// blocks, with one drawn object 768 to 895 pixels above each tile.
        /// </summary>
        private void GenerateThwumperChallenge()
        {
            int thwumperChance = 0;
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    thwumperChance = r.Next(4, 10);
                    break;

                case Difficulty.Normal:
                    thwumperChance = r.Next(8, 14);
                    break;

                case Difficulty.Hard:
                    thwumperChance = r.Next(12, 18);
                    break;
            }

            int thwumperOffset;

            GenerateColor(baseColour);
            RandomSprite(1);
            scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
            scene.sprites[scene.sprites.Count - 1].restricted = true;

            int height = r.Next(12 * 64, 14 * 64);

            GenerateColor(baseColour);

            // Every even tile is restricted, leaving odd tiles open to global hazards; all tiles
            // keep thwumpers off since this unit places its own.
            for (int i = 0; i < thwumperChance * 32 * 4; i += 32 * 4)
            {
                Sprite tempSprite = new Sprite(new Point(currentPoint.X + i, currentPoint.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
                tempSprite.incCoinChance = true;
                if (((i / 128) % 2) == 0)
                    tempSprite.restricted = true;
                tempSprite.restrictedThwumper = true;
                tempSprite.color = color;
                scene.sprites.Add(tempSprite);
            }

            // Five equal outcomes per tile: a thwumper, an updown, an updown starting 128 above
            // the tile that rises towards the top height, a ceiling block inviting hazards, or
            // nothing.
            for (int i = 0; i < thwumperChance * 32 * 4; i += 32 * 4)
            {
                GenerateColor(baseColour);

                thwumperOffset = r.Next(5);

                switch (thwumperOffset)
                {
                    case 0:
                    {
                        Thwumper thwumper = new Thwumper(new Point(currentPoint.X + i, currentPoint.Y - height), textures[Thwumper.validTextures[0]].size, textures[Thwumper.validTextures[0]]);
                        thwumper.color = color;
                        scene.thwumpers.Add(thwumper);
                        break;
                    }
                    case 1:
                    {
                        UpDown updown = new UpDown(new Point(currentPoint.X + i, currentPoint.Y - height), textures[UpDown.validTextures[0]].size, textures[UpDown.validTextures[0]]);
                        updown.color = color;
                        scene.updowns.Add(updown);
                        break;
                    }
                    case 2:
                    {
                        UpDown updown = new UpDown(new Point(currentPoint.X + i, currentPoint.Y - 128), textures[UpDown.validTextures[0]].size, textures[UpDown.validTextures[0]]);
                        updown.color = color;
                        updown.initY = currentPoint.Y - height;
                        updown.goingUp = true;
                        updown.endY = currentPoint.Y - 128;
                        scene.updowns.Add(updown);
                        break;
                    }
                    case 3:
                    {
                        Sprite tempSprite = new Sprite(new Point(currentPoint.X + i, currentPoint.Y - height), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
                        tempSprite.incHazardChance = true;
                        tempSprite.restrictedCoin = true;
                        tempSprite.restrictedThwumper = true;
                        tempSprite.color = color;
                        scene.sprites.Add(tempSprite);
                        break;
                    }
                    case 4:
                    {
                        break;
                    }
                }
            }

            currentPoint.X += 32 * 4 * thwumperChance;


            GenerateColor(baseColour);
            RandomSprite(1);
            scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
            scene.sprites[scene.sprites.Count - 1].restricted = true;
        }

        /// <summary>
        /// Only single-player levels get sproingies: with more players the count stays 0 and only
        /// the two end blocks are made. Each pad is drawn from 1 to 3, 1 to 4 or 1 to 5 by
        /// difficulty, sits on a restricted block, and then the cursor moves 384 to 896 pixels
        /// right.
        /// </summary>
        private void GenerateSproingyHeightChallenge()
        {
            int sproingyStrength = 0;
            int sproingyChance = 0;

            if (scene.players.Count == 1)
            {
                switch (levelDifficulty)
                {
                    case Difficulty.Easy:
                        sproingyChance = r.Next(1, 4);
                        sproingyStrength = r.Next(1, 3);
                        break;

                    case Difficulty.Normal:
                        sproingyChance = r.Next(1, 5);
                        sproingyStrength = r.Next(2, 4);
                        break;

                    case Difficulty.Hard:
                        sproingyChance = r.Next(1, 6);
                        sproingyStrength = r.Next(1, 4);
                        break;
                }
            }

            int startX = currentPoint.X;
            int startY = currentPoint.Y;

            Point left = new Point(10000000, 10000000);

            GenerateColor(baseColour);
            RandomSprite(1);

            if (scene.sprites[scene.sprites.Count - 1].rectangle.X < left.X)
                left.X = scene.sprites[scene.sprites.Count - 1].rectangle.X;

            if (scene.sprites[scene.sprites.Count - 1].rectangle.Y < left.Y)
                left.Y = scene.sprites[scene.sprites.Count - 1].rectangle.Y;

            for (int i = 0; i < sproingyChance; i++)
            {
                GenerateColor(baseColour);
                Sproingy sproingy = new Sproingy(new Point(currentPoint.X, currentPoint.Y - (32 * 4) + 24), textures[Sproingy.validTextures[0]].size, textures[Sproingy.validTextures[0]], sproingyStrength, Sproingy.SproingyType.Floor);
                sproingy.color = color;

                if (sproingy.rectangle.X < left.X)
                    left.X = sproingy.rectangle.X;

                if (sproingy.rectangle.Y < left.Y)
                    left.Y = sproingy.rectangle.Y;

                scene.sproingys.Add(sproingy);

                int texIndex = 8;
                if (i == 0)
                    texIndex = 0;

                Sprite tempSprite = new Sprite(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[texIndex]].size, textures[Sprite.validTextures[texIndex]], false);
                tempSprite.restricted = true;
                tempSprite.restrictedCoin = true;
                tempSprite.restrictedThwumper = true;
                tempSprite.restrictedMonster = true;
                scene.sprites.Add(tempSprite);

                // The cursor rises by strength * 512 - 384: 128 for strength 1, 640 for 2 and 1152
                // for 3.
                currentPoint.Y -= (sproingyStrength * (32 * 4 * 4) - (32 * 4 * 3));
                currentPoint.X += r.Next(3, 8) * 32 * 4;
            }

            GenerateColor(baseColour);
            RandomSprite(1);

            if (scene.sprites[scene.sprites.Count - 1].rectangle.X < left.X)
                left.X = scene.sprites[scene.sprites.Count - 1].rectangle.X;

            if (scene.sprites[scene.sprites.Count - 1].rectangle.Y < left.Y)
                left.Y = scene.sprites[scene.sprites.Count - 1].rectangle.Y;

            scene.sprites[scene.sprites.Count - 1].restricted = true;

            int endX = currentPoint.X;
            int endY = currentPoint.Y;

            int sX = Math.Abs(endX - startX);
            int sY = Math.Abs(endY - startY);
        }

        /// <summary>
        /// A sproingy strip of sproingyTake tiles with strength 1.5 over a floor, a ceiling 1024
        /// above, and downward hazards 896 above every 256 pixels from 172. sproingyTake is even: 4
        /// to 8, 8 to 12 or 12 to 16.
        /// </summary>
        private void GenerateSproingyHazardChallenge()
        {
            int sproingyTake;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    sproingyTake = r.Next(2, 5) * 2;
                    break;

                case Difficulty.Normal:
                    sproingyTake = r.Next(4, 7) * 2;
                    break;

                case Difficulty.Hard:
                    sproingyTake = r.Next(6, 9) * 2;
                    break;
                default:
                    sproingyTake = 0;
                    break;
            }

            GenerateColor(baseColour);
            RandomSprite(1);
            GenerateColor(baseColour);
            Sproingy sproingy = new Sproingy(new Point(currentPoint.X, (currentPoint.Y - 32 * 4 + 24)), textures[Sproingy.validTextures[0]].size, textures[Sproingy.validTextures[0]], 1.5, Sproingy.SproingyType.Floor);
            sproingy.RepeatX(sproingyTake);
            sproingy.color = color;
            sproingy.restrictedThwumper = true;
            scene.sproingys.Add(sproingy);


            GenerateColor(baseColour);
            Sprite tempSprite = new Sprite(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
            tempSprite.RepeatX(sproingyTake);
            tempSprite.color = color;
            tempSprite.restricted = true;
            tempSprite.restrictedCoin = true;
            tempSprite.restrictedThwumper = true;
            scene.sprites.Add(tempSprite);
            Sprite tempSprite2 = new Sprite(new Point(currentPoint.X, currentPoint.Y - (8 * 4 * 32) + 24), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
            tempSprite2.RepeatX(sproingyTake);
            tempSprite2.color = color;
            tempSprite2.restrictedCoin = true;
            tempSprite2.incHazardChance = true;
            tempSprite2.restrictedThwumper = true;
            scene.sprites.Add(tempSprite2);
            for (int i = 32 * 4 + 2 * 32 - 20; i < sproingyTake * 4 * 32; i += 32 * 4 * 2)
            {
                Hazard hazard = new Hazard(new Point(currentPoint.X + i, currentPoint.Y - (4 * 32 * 7) + 24), textures[Hazard.validTextures[0]].size, textures[Hazard.validTextures[0]]);
                hazard.FlipTextureVert();
                hazard.restrictedCoin = true;
                scene.hazards.Add(hazard);
            }
            currentPoint.X += (sproingyTake + 1) * (4 * 32);

            GenerateColor(baseColour);
            RandomSprite(1);
        }

        /// <summary>
        /// A sproingy strip of width tiles with strength 2.2, narrower on harder levels, and a grid
        /// of coins above it, each cell filled at the given percentage.
        /// </summary>
        private void GenerateSproingyCoinChallenge(int percentage)
        {
            int width = 0;
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    width = r.Next(4, 8) * 2;
                    break;

                case Difficulty.Normal:
                    width = r.Next(3, 6) * 2;
                    break;

                case Difficulty.Hard:
                    width = r.Next(2, 4) * 2;
                    break;
            }
            GenerateColor(baseColour);
            RandomSprite(1);

            GenerateColor(baseColour);
            Sproingy sproingy = new Sproingy(new Point(currentPoint.X, currentPoint.Y), textures[Sproingy.validTextures[0]].size, textures[Sproingy.validTextures[0]], 2.2, Sproingy.SproingyType.Floor);
            sproingy.RepeatX(width);
            sproingy.color = color;
            scene.sproingys.Add(sproingy);

            Point cSize = textures[Coin.validTextures[0]].size;
            for (int x = 0; x < width * 128; x += cSize.X * 2)
            {
                for (int y = 0; y < 8 * 8 * 16; y += cSize.Y * 2)
                {
                    if (!(r.Next(100) > percentage))
                    {
                        int tex = r.Next(3);
                        Coin coin = new Coin(
                            new Point(currentPoint.X + x,
                                currentPoint.Y - y - 128),
                            cSize,
                            textures[Coin.validTextures[tex]]);
                        scene.coins.Add(coin);
                    }
                }
            }

            // The zoom zone covers the strip plus one tile and 1152 pixels upward, setting a 0.4
            // target while players are inside.
            ZoomZone zone = new ZoomZone(new Point(currentPoint.X, currentPoint.Y - 8 * 8 * 18),
                new Point(128 * (width + 1), 8 * 8 * 18),
                textures[ZoomZone.validTextures[0]],
                0.4);

            scene.zoomZones.Add(zone);

            currentPoint.X += 128 * (width + 1);

            GenerateColor(baseColour);
            RandomSprite(1);
        }

        /// <summary>
        /// slamWidth inverted thwumpers side by side on the floor line (1 or 2, 3, or 4 or 5 by
        /// difficulty), a ceiling of the same width 1152 above, and a closing block.
        /// </summary>
        private void GenerateInvertedThwumperChallenge()
        {
            int slamWidth = 0;
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    slamWidth = r.Next(1, 3);
                    break;

                case Difficulty.Normal:
                    slamWidth = r.Next(3, 4);
                    break;

                case Difficulty.Hard:
                    slamWidth = r.Next(4, 6);
                    break;
            }

            GenerateColor(baseColour);
            RandomSprite(color);
            for (int i = 0; i < slamWidth; i++)
            {
                GenerateColor(baseColour);
                Thwumper thwumper = new Thwumper(new Point(currentPoint.X + i * 4 * 32, currentPoint.Y), textures[Thwumper.validTextures[0]].size, textures[Thwumper.validTextures[0]]);
                thwumper.color = color;
                thwumper.inverted = true;
                thwumper.FlipTextureVert();
                scene.thwumpers.Add(thwumper);
            }
            GenerateColor(baseColour);
            Sprite inv = new Sprite(new Point(currentPoint.X, currentPoint.Y - 36 * 32), new Point(slamWidth * 4 * 32, 32 * 4), textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
            inv.incHazardChance = true;
            inv.restrictedCoin = true;
            inv.restrictedThwumper = true;
            inv.color = color;
            scene.sprites.Add(inv);

            // Hazards hang 1024 above the floor every 128 pixels from 44 pixels into the ceiling,
            // up to its right edge.
            for (int hazardX = inv.rectangle.X + 2 * 32 - 20; hazardX <= inv.rectangle.X + inv.rectangle.Width; hazardX += 4 * 32)
            {
                Hazard hazard = new Hazard(new Point(hazardX, currentPoint.Y - 32 * 32), textures[Hazard.validTextures[0]].size, textures[Hazard.validTextures[0]]);
                hazard.FlipTextureVert();
                hazard.restrictedCoin = true;
                scene.hazards.Add(hazard);
            }

            currentPoint.X += 4 * 32 * slamWidth;
            GenerateColor(baseColour);
            RandomSprite(color);
        }

        /// <summary>
        /// numUnits (1 to 9) platforms with alternating Start and End types, each horizontal or
        /// vertical at even odds. Speed and travel rise with difficulty: Easy 0.1 or 0.2 over 384
        /// to 640 pixels, Normal 0.3 to 0.5 over 640 to 896, Hard 0.6 or 0.7 over 896 to 1152.
        /// </summary>
        private void GenerateMovingPlatformChallenge()
        {
            float speed = 0f;
            int dist = 0;
            int numUnits = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    speed = r.Next(1, 3) / 10.0f;
                    dist = r.Next(3, 6) * 128;
                    numUnits = r.Next(1, 10);
                    break;

                case Difficulty.Normal:
                    speed = r.Next(3, 6) / 10.0f;
                    dist = r.Next(5, 8) * 128;
                    numUnits = r.Next(1, 10);
                    break;

                case Difficulty.Hard:
                    speed = r.Next(6, 8) / 10.0f;
                    dist = r.Next(7, 10) * 128;
                    numUnits = r.Next(1, 10);
                    break;
            }

            for (int i = 0; i < numUnits; i++)
            {
                MovingPlatform.PosType type = MovingPlatform.PosType.Start;
                if (i % 2 == 1)
                    type = MovingPlatform.PosType.End;

                switch (r.Next(2))
                {
                    case 0:
                        // A horizontal first unit opens with an entry block and a lip tile set 16
                        // lower; a horizontal last unit mirrors this at the exit. Vertical units
                        // do the same inside RandomYMovingPlatform.
                        if (i == 0)
                        {
                            GenerateColor(baseColour);
                            RandomSprite(0);
                            RandomSprite(0, 1);
                            scene.sprites[scene.sprites.Count - 1].rectangle.Y += 16;
                            scene.sprites[scene.sprites.Count - 1].restricted = true;
                            scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
                            currentPoint.X += 128;
                        }

                        RandomXMovingPlatform(dist, type, speed);
                        if (i == numUnits - 1)
                        {
                            currentPoint.X += 128;
                            
                            GenerateColor(baseColour);
                            RandomSprite(0, 1);
                            scene.sprites[scene.sprites.Count - 1].rectangle.Y += 16;
                            scene.sprites[scene.sprites.Count - 1].restricted = true;
                            scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
                            scene.sprites[scene.sprites.Count - 1].FlipTextureHorz();
                            RandomSprite(0);
                        }
                        break;
                    case 1:
                        RandomYMovingPlatform(dist, type, speed, i, numUnits);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds a platform dist to the right of the cursor with travel (dist, 0), then moves the
        /// cursor on by 2 * dist + 128. A quarter of the time it carries a pillar of 1 or 2 tiles,
        /// and a tenth of the time a flying monster hovers 384 above.
        /// </summary>
        private void RandomXMovingPlatform(int dist, MovingPlatform.PosType type, float speed)
        {
            GenerateColor(baseColour);
            Point platformStart = new Point(dist, 0);
            MovingPlatform p = new MovingPlatform(new Point(currentPoint.X + platformStart.X, currentPoint.Y), textures[MovingPlatform.validTextures[0]].size, textures[MovingPlatform.validTextures[0]], speed, platformStart);
            p.currType = type;
            p.SetStartPosition();
            p.color = color;
            scene.movingPlatforms.Add(p);

            switch (r.Next(2))
            {
                case 0:
                    if (r.Next(2) == 0)
                    {
                        int height = (r.Next(2)+1) * 32 * 4;

                        Sprite pyramidSprite = new Sprite(new Point(currentPoint.X + platformStart.X, currentPoint.Y - height), new Point(32 * 4, height), textures[Sprite.validTextures[4]], flavour == Flavour.Slippy);
                        pyramidSprite.color = color;
                        scene.sprites.Add(pyramidSprite);
                    }
                    break;

                case 1:
                    if (r.Next(5) == 0)
                    {
                        Monster monster = new Monster(new Point(currentPoint.X + platformStart.X, currentPoint.Y - 12 * 32), textures[Monster.validTextures[6]].size, textures[Monster.validTextures[6]], Monster.MonsterType.Flying, r);
                        scene.AddMonster(monster);
                    }
                    break;
            }

            currentPoint.X = currentPoint.X + platformStart.X * 2 + 128;
        }

        /// <summary>
        /// The vertical variant: the platform starts dist below or above the cursor and the cursor
        /// moves 2 * dist the same way, so the next unit continues from the far end. When it goes
        /// up, Start and End are swapped.
        /// </summary>
        private void RandomYMovingPlatform(int dist, MovingPlatform.PosType type, float speed, int i, int numUnits)
        {
            if (i == 0)
            {
                GenerateColor(baseColour);
                RandomSprite(0);
                RandomSprite(0, 2);
                scene.sprites[scene.sprites.Count - 1].rectangle.Y += 16;
                scene.sprites[scene.sprites.Count - 1].restricted = true;
                scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
                currentPoint.X += 128;
            }

            GenerateColor(baseColour);
            Point platformStart = new Point(0, dist);
            int r1 = r.Next(2);
            MovingPlatform p = null;
            switch (r1)
            {
                case 0:
                    p = new MovingPlatform(new Point(currentPoint.X, currentPoint.Y + platformStart.Y), textures[MovingPlatform.validTextures[0]].size, textures[MovingPlatform.validTextures[0]], speed, platformStart);
                    currentPoint.Y += platformStart.Y * 2;
                    break;
                case 1:
                    p = new MovingPlatform(new Point(currentPoint.X, currentPoint.Y - platformStart.Y), textures[MovingPlatform.validTextures[0]].size, textures[MovingPlatform.validTextures[0]], speed, platformStart);
                    currentPoint.Y -= platformStart.Y * 2;
                    if (type == MovingPlatform.PosType.Start)
                        type = MovingPlatform.PosType.End;
                    else if (type == MovingPlatform.PosType.End)
                        type = MovingPlatform.PosType.Start;
                    break;
            }

            p.currType = type;
            p.SetStartPosition();
            p.color = color;
            scene.movingPlatforms.Add(p);

            currentPoint.X += 128;

            if (i == numUnits - 1)
            {
                currentPoint.X += 128;

                GenerateColor(baseColour);
                RandomSprite(0, 2);
                scene.sprites[scene.sprites.Count - 1].rectangle.Y += 16;
                scene.sprites[scene.sprites.Count - 1].restricted = true;
                scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
                scene.sprites[scene.sprites.Count - 1].FlipTextureHorz();
                RandomSprite(0);
            }
        }

        /// <summary>
        /// Lays one floor strip length pixels long from the cursor and records a spawn point near
        /// its right end, for the large cockroach when boss is set. It then places blockAmount
        /// blocks to the left, each after gap tiles of space, and returns the cursor to its
        /// starting X.
        /// </summary>
        private void _GenerateCockroachBossLayer(int length, int blockAmount, int gap, bool boss)
        {
            int initX = currentPoint.X;

            Point blockSize = textures[Sprite.validTextures[0]].size;

            Sprite layer = new Sprite(currentPoint, new Point(length, blockSize.Y), textures[Sprite.validTextures[0]], false);
            layer.color = color;
            scene.sprites.Add(layer);
            currentPoint.X = layer.rectangle.X + layer.rectangle.Width;

            if (!boss)
            {
                Point roachSize = textures[Monster.validTextures[14]].size;
                // Small spawn points sit (cockroachBossLayers + 1) roach widths from the strip's
                // right end. The counter drops by one per call, so a floor's four roach layers get
                // 4, 3, 2 and 1 widths.
                validCockroachRespawnPositions[cockroachLayer].Add(new Point(currentPoint.X - (roachSize.X * Convert.ToInt32(cockroachBossLayers + 1)), currentPoint.Y - roachSize.Y));
            }
            else
            {
                Point roachSize = textures[Monster.validTextures[15]].size;
                validCockroachBossRespawnPositions.Add(new Point(currentPoint.X - (roachSize.X * 2), currentPoint.Y - roachSize.Y));
            }

            // With 128-wide blocks and gap 2, blocks start 384, 768, 1152 pixels left of the
            // strip, leaving two empty tiles between neighbours.
            currentPoint.X -= length;
            for (int i = 0; i < blockAmount; i++)
            {
                currentPoint.X -= 128 * (gap + 1);
                RandomSprite(0);
                currentPoint.X -= 128;
            }

            currentPoint.X = initX;
            cockroachBossLayers--;
        }

        /// <summary>
        /// Moves play to the next boss floor. Past the third it starts the win timer. Otherwise it
        /// starts the lift of the floor below, relying on lifts being the only moving platforms
        /// here and added in floor order, replaces the monster list with a fresh wave and adds the
        /// large cockroach, kept as bossRoach.
        /// </summary>
        void ChangeActiveCockroachLayer()
        {
            activeCockroachLayer++;
            cockroachSpawnTimer = 0;

            if (activeCockroachLayer > 2)
                endTimerOn = true;
            else
            {
                if (activeCockroachLayer > 0)
                {
                    scene.movingPlatforms[(activeCockroachLayer-1)].compSpeed = 1.0f;
                    scene.movingPlatforms[(activeCockroachLayer - 1)].SetSpeed();
                }

                // A new list discards the floor below's monsters, living or dead; AddMonster then
                // refreshes the cached lists.
                scene.monsters = new List<Monster>();

                for (int i = 0; i < validCockroachRespawnPositions[activeCockroachLayer].Count; i++)
                {
                    Point roachSize = textures[Monster.validTextures[14]].size;
                    Monster roach = new Monster(validCockroachRespawnPositions[activeCockroachLayer][i], roachSize, textures[Monster.validTextures[14]], Monster.MonsterType.Cockroach, r);
                    roach.speedScale = -cockroachSpeeds[activeCockroachLayer];
                    scene.AddMonster(roach);
                }

                Point bigRoachSize = textures[Monster.validTextures[15]].size;
                Monster bigRoach = new Monster(validCockroachBossRespawnPositions[activeCockroachLayer], bigRoachSize, textures[Monster.validTextures[15]], Monster.MonsterType.CockroachBoss, r);
                scene.AddMonster(bigRoach);
                bossRoach = bigRoach;
            }
        }

        /// <summary>
        /// One small cockroach per spawn point of the active floor, at that floor's speed negated;
        /// each one passes the 30-monster cap.
        /// </summary>
        void SpawnCockroaches()
        {
            for (int i = 0; i < validCockroachRespawnPositions[activeCockroachLayer].Count; i++)
            {
                Monster roach = new Monster(validCockroachRespawnPositions[activeCockroachLayer][i], textures[Monster.validTextures[14]].size, textures[Monster.validTextures[14]], Monster.MonsterType.Cockroach, r);
                roach.speedScale = -cockroachSpeeds[activeCockroachLayer];
                scene.AddMonster(roach);
            }
        }

        /// <summary>
        /// Easy is a rhino chase with stun-released touchfallers, Normal three stacked cockroach
        /// floors joined by lifts, Hard a butterfly among tall pillars. Several steps move the
        /// cursor left of the start, so parts of the level lie at negative X.
        /// </summary>
        private void GenerateBossLevel()
        {
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    // The cursor goes 1536 left, a wall and a 10-repeat floor are laid, and the
                    // rhino stands on that floor 1408 left of its end. A random player speaks a
                    // flee line, which needs at least one player.
                    currentPoint.X -= 1536;

                    RandomTallSprite(new Point(currentPoint.X - 128, currentPoint.Y), color, 3);
                    RandomSprite(10);

                    Point rhinoSize = textures[Monster.validTextures[12]].size;
                    scene.AddMonster(new Monster(new Point(currentPoint.X - 1408, currentPoint.Y - rhinoSize.Y), rhinoSize, textures[Monster.validTextures[12]], Monster.MonsterType.Rhino, r));

                    int playerIndex = r.Next(0, scene.players.Count);
                    scene.players[playerIndex].Say(scene.players[playerIndex].Dialogue(Player.DialogueType.Flee, true));

                    currentPoint.X -= 1536;
                    currentPoint.Y -= 5 * 128;
                    RandomSprite(45, 4);

                    currentPoint.X -= 33 * 128;
                    currentPoint.Y += 5 * 128;
                    RandomSprite(2);

                    currentPoint.Y += 6 * 128;
                    RandomTallSprite(new Point(currentPoint.X - 128, currentPoint.Y), color, 5);
                    bool generatedBlock = false;
                    // 29 slots: even slots are blocks. An odd slot is a block at even odds unless
                    // the previous odd slot already was one; otherwise it is a touchfaller that
                    // drops after 1 to 3 rhino stuns, as handled in Update.
                    for (int i = 0; i < 29; i++)
                    {
                        if (i % 2 == 0)
                            RandomSprite(0);
                        else
                        {
                            if (!generatedBlock && r.Next(2) == 0)
                            {
                                RandomSprite(0);
                                generatedBlock = true;
                            }
                            else
                            {
                                TouchFaller touchFaller = new TouchFaller(currentPoint, textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]]);
                                touchFaller.waitForFlag = true;
                                touchFaller.color = color;
                                touchFaller.waitFor = r.Next(1, 4);
                                scene.touchfallers.Add(touchFaller);

                                currentPoint.X += 128;
                                generatedBlock = false;
                            }
                        }
                    }
                    RandomTallSprite(new Point(currentPoint.X, currentPoint.Y), color, 10);

                    break;

                // These fields keep their values from any earlier Normal boss level on this
                // instance, so they are reset first.
                case Difficulty.Normal:
                    activeCockroachLayer = -1;
                    cockroachSpawnTimer = 0;
                    cockroachLayer = 0;

                    GenerateSpriteStairs(1, 7);

                    validCockroachRespawnPositions = new List<List<Point>>();

                    // Three floors, each built from rows 384 pixels apart: a 2048-long roach
                    // layer, three layers each 192 longer and shifted 192 left, stairs, then the
                    // large cockroach's layer. The first two floors end with a lift whose speed is
                    // 0 until ChangeActiveCockroachLayer starts it.
                    for (int p = 0; p < 3.0; p++)
                    {
                        validCockroachRespawnPositions.Add(new List<Point>());

                        cockroachBossLayers = maxCockroachBossLayers;

                        RandomTallSprite(currentPoint, color, 2);

                        currentPoint.Y -= 6 * 64;

                        RandomTallSprite(new Point(currentPoint.X + 64 * 32, currentPoint.Y), color, 14);
                        _GenerateCockroachBossLayer(32 * 64, 5, 2, false);

                        currentPoint.Y -= 6 * 64;

                        for (int i = 0; i < maxCockroachBossLayers; i ++)
                        {
                            currentPoint.X -= 192;
                            _GenerateCockroachBossLayer(32*64 + 192 * (i+1), 5, 2, false);

                            currentPoint.Y -= 6 * 64;
                        }
                        
                        GenerateSpriteStairs(1, 3);

                        _GenerateCockroachBossLayer(25 * 64, 0, 0, true);

                        currentPoint.X += 24 * 64;

                        if (p < 2.0)
                        {
                            MovingPlatform lift = new MovingPlatform(new Point(currentPoint.X - 4 * 64, currentPoint.Y - 12 * 64 - 2 * 32), new Point(4 * 32, 10 * 64), textures[Sprite.validTextures[4]], 0f, new Point(0, 5 * 64));
                            lift.currType = MovingPlatform.PosType.End;
                            lift.SetStartPosition();
                            lift.stopAtLimit = true;
                            lift.layer = .6f;
                            scene.movingPlatforms.Add(lift);

                            GenerateSpriteStairs(1, 7);
                        }

                        cockroachLayer++;
                    }

                    // Each floor's threshold lies 3584 pixels left of its first spawn point;
                    // Update removes cockroaches that pass it.
                    cockroachDeathHeights = new double[3] 
                    { 
                        validCockroachRespawnPositions[0][0].X - (56 * 64),
                        validCockroachRespawnPositions[1][0].X - (56 * 64),
                        validCockroachRespawnPositions[2][0].X - (56 * 64)
                    };

                    // Takes activeCockroachLayer from -1 to 0 and spawns the first wave and large
                    // cockroach.
                    ChangeActiveCockroachLayer();

                    break;

                // A random player speaks a flee line, a wall rises, and the butterfly is placed
                // 1024 pixels right with a 500 ms stun timer. The single loop pass lays platforms
                // and pillars going right, drops down, returns left and then climbs, using fixed
                // heights and gaps.
                case Difficulty.Hard:
                    int speaker = r.Next(0, scene.players.Count);
                    scene.players[speaker].Say(scene.players[speaker].Dialogue(Player.DialogueType.Flee, true));

                    int height = 20;
                    int pillarSpace = 16;
                    int startPlatformLength = 12;

                    RandomSprite(3);

                    RandomTallSprite(new Point(currentPoint.X - 64 * 6, currentPoint.Y - 32 * 16), color, (height + pillarSpace));

                    Monster butterfly = new Monster(new Point(currentPoint.X + 32 * 32, currentPoint.Y), textures[Monster.validTextures[16]].size, textures[Monster.validTextures[16]], Monster.MonsterType.Butterfly, r);
                    butterfly.rhinoStunMaxTimer = 500;
                    scene.AddMonster(butterfly);

                    RandomTallSprite(color, height);

                    for (int i = 0; i < 1; i++)
                    {
                        RandomSprite(3);
                        currentPoint.X += 128 * startPlatformLength;

                        RandomSprite(6);

                        RandomTallSprite(new Point(currentPoint.X - 435, currentPoint.Y - 32 * 16), color, height);
                        RandomTallSprite(color, (height + pillarSpace));

                        currentPoint.Y += (pillarSpace-4) * 128;
                        currentPoint.X -= 32 * 32;

                        RandomSprite(3);
                        currentPoint.X -= 128 * (10 + 1 + startPlatformLength);

                        RandomSprite(6);

                        currentPoint.X -= 32 * 32;

                        RandomTallSprite(currentPoint, color, (height + pillarSpace));
                        RandomTallSprite(new Point(currentPoint.X + 486, currentPoint.Y - 32 * 16), color, height);

                        currentPoint.X += 614;
                        currentPoint.Y -= 128 * (height + 4);

                        height += 5;
                    }
                    

                    RandomSprite(2);
                    currentPoint.X += 128 * startPlatformLength;

                    RandomSprite(6);
                    RandomTallSprite(color, 16);

                    break;
            }
        }

        /// <summary>
        /// A block, a raised platform one tile high and 4 to 9 tiles wide with one pacing monster
        /// centred on it, and a block as wide as the first. Speed runs 0.4 to 0.9, 0.8 to 1.3 or
        /// 1.2 to 1.9 by difficulty; the second monster type moves at a quarter of it.
        /// </summary>
        private void GeneratePaceMonsterChallenge()
        {
            double speedScale = 0.0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    speedScale = r.Next(4, 10) / 10.0;
                    break;

                case Difficulty.Normal:
                    speedScale = r.Next(8, 14) / 10.0;
                    break;

                case Difficulty.Hard:
                    speedScale = r.Next(12, 20) / 10.0;
                    break;
            }

            int big = r.Next(2, 6);
            GenerateColor(baseColour);
            RandomSprite(big);

            Decal decal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Decal.validTextures[1]].size, textures[Decal.validTextures[1]]);
            decal.FlipTextureHorz();
            scene.decals.Add(decal);

            int width = r.Next(4, 2 * 5);
            GenerateColor(baseColour);
            Sprite tempSprite = new Sprite(new Point(currentPoint.X, currentPoint.Y - 128 * 1), new Point(128 * width, 128), textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
            tempSprite.restricted = true;
            tempSprite.restrictedThwumper = true;
            tempSprite.restrictedMonster = true;
            tempSprite.color = color;
            scene.sprites.Add(tempSprite);

            GenerateColor(baseColour);
            Monster p = null;
            switch (r.Next(2))
            {
                case 0:
                    p = new Monster(new Point(currentPoint.X + tempSprite.rectangle.Width / 2 - 8 * 9, currentPoint.Y - 128 - 105), textures[Monster.validTextures[1]].size, textures[Monster.validTextures[1]], Monster.MonsterType.Pace, r); //worm Sprite
                    p.isSpider = true;
                    p.speedScale = speedScale;
                    break;
                case 1:
                    p = new Monster(new Point(currentPoint.X + tempSprite.rectangle.Width / 2 - (32 * 17 / 4) / 2, currentPoint.Y - 128 - 8 * 12), textures[Monster.validTextures[4]].size, textures[Monster.validTextures[4]], Monster.MonsterType.Pace, r); //hazard Sprite
                    p.speedScale = speedScale / 4;
                    break;
            }
            scene.AddMonster(p);

            currentPoint.X += tempSprite.rectangle.Width;

            Decal decal2 = new Decal(new Point(currentPoint.X - (2 * 64), currentPoint.Y), textures[Decal.validTextures[1]].size, textures[Decal.validTextures[1]]);
            scene.decals.Add(decal2);

            GenerateColor(baseColour);
            RandomSprite(big);
        }

        /// <summary>
        /// Two pillars height + 1 tiles tall with a low platform of baseDistance tiles between
        /// them, height tiles lower, carrying still-jump monsters. baseDistance is odd: 1 or 3 on
        /// Easy, up to 5 on Normal, up to 7 on Hard.
        /// </summary>
        private void GenerateStillJumpMonsterChallenge()
        {
            //The monster forces the player to time the crossing of the low platform between two pillars.

            int baseDistance = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    baseDistance = r.Next(2) * 2 + 1;
                    break;

                case Difficulty.Normal:
                    baseDistance = r.Next(3) * 2 + 1;
                    break;

                case Difficulty.Hard:
                    baseDistance = r.Next(4) * 2 + 1;
                    break;
            }

            //Base platform before challenge
            int baseHeight = r.Next(2, 6);
            GenerateColor(baseColour);
            RandomSprite(baseHeight);

            //First Platform
            int height = r.Next(1, 5);
            GenerateColor(baseColour);
            Sprite First = new Sprite(new Point(currentPoint.X, currentPoint.Y), new Point(128, 128 * (height + 1)), textures[Sprite.validTextures[4]], flavour == Flavour.Slippy);
            First.restricted = true;
            First.restrictedThwumper = true;
            First.color = color;
            First.restrictedMonster = true;
            scene.sprites.Add(First);

            //Left to Right Arrow on First Platform 
            Decal startDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Decal.validTextures[0]].size, textures[Decal.validTextures[0]]);
            startDecal.FlipTextureHorz();
            startDecal.currentType = Decal.DecalType.Front;
            scene.decals.Add(startDecal);

            //Second Platform
            currentPoint.X += (1) * 128;

            GenerateColor(baseColour);
            Sprite Second = new Sprite(new Point(currentPoint.X, currentPoint.Y + 128 * height), new Point(128 * baseDistance, 128), textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
            Second.restricted = true;
            Second.restrictedThwumper = true;
            Second.restrictedCoin = true;
            Second.color = color;
            Second.restrictedMonster = true;
            scene.sprites.Add(Second);

            //Still Jump Monsters and stuff
            double baseMin = 0.5 + (height) * .5;                           //Lowest is Base Speed
            double baseMax = 1 + (height) * .5;                             //Highest is Base Speed

            if (baseDistance == 7)
                baseMax = (baseMin + baseMax) / 2;

            double maxJumpSpeed = r.NextDouble() * (baseMax - baseMin) + baseMin;

            // Monsters go every 256 pixels from 128 into the platform while more than 128 short of
            // its end: 3 tiles give one, 5 tiles two, 7 tiles three. A one-tile platform gets a
            // single monster at its start.
            if (baseDistance > 1)
                for (int i = currentPoint.X + 128; i < currentPoint.X + Second.rectangle.Width - (128); i += 128 * 2)
                {
                    GenerateColor(baseColour);
                    Monster stillJump = new Monster(new Point(i, currentPoint.Y - 178 + (128 * height)), textures[Monster.validTextures[0]].size, textures[Monster.validTextures[0]], Monster.MonsterType.StillJump, r);
                    stillJump.maxJumpSpeed = maxJumpSpeed;
                    stillJump.FlipTextureHorz();
                    scene.AddMonster(stillJump);
                }
            else
            {
                GenerateColor(baseColour);
                Monster stillJump = new Monster(new Point(currentPoint.X, currentPoint.Y - 178 + (128 * height)), textures[Monster.validTextures[0]].size, textures[Monster.validTextures[0]], Monster.MonsterType.StillJump, r);
                stillJump.maxJumpSpeed = maxJumpSpeed;
                stillJump.FlipTextureHorz();
                scene.AddMonster(stillJump);
            }

            //Third Platform
            currentPoint.X += Second.rectangle.Width;

            GenerateColor(baseColour);
            Sprite Third = new Sprite(new Point(currentPoint.X, currentPoint.Y), new Point(128, 128 * (height + 1)), textures[Sprite.validTextures[4]], flavour == Flavour.Slippy);
            Third.restricted = true;
            Third.restrictedThwumper = true;
            Third.restrictedMonster = true;
            Third.color = color;
            scene.sprites.Add(Third);

            //Right to Left Arrow on Third Platform 
            Decal endDecal = new Decal(new Point(currentPoint.X, currentPoint.Y), textures[Decal.validTextures[0]].size, textures[Decal.validTextures[0]]);
            endDecal.currentType = Decal.DecalType.Front;
            scene.decals.Add(endDecal);

            //Last Block after Challlenge
            currentPoint.X += (1) * 128;

            GenerateColor(baseColour);
            RandomSprite(baseHeight);

        }

        /// <summary>
        /// A block, a floor of width tiles (4 to 8, 8 to 12 or 12 to 16, even) with a ceiling 896
        /// above, falling hazards 768 above every 256 pixels from 172, and a closing block past the
        /// floor plus one tile.
        /// </summary>
        private void GenerateFallingHazards()
        {
            int width;
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    width = r.Next(2, 5) * 2;
                    break;

                case Difficulty.Normal:
                    width = r.Next(4, 7) * 2;
                    break;

                case Difficulty.Hard:
                    width = r.Next(6, 9) * 2;
                    break;
                default:
                    width = 0;
                    break;
            }
            GenerateColor(baseColour);
            RandomSprite(1);
            GenerateColor(baseColour);
            Sprite tempSprite = new Sprite(new Point(currentPoint.X, currentPoint.Y), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
            tempSprite.RepeatX(width);
            tempSprite.color = color;
            tempSprite.restrictedThwumper = true;
            tempSprite.restricted = true;
            scene.sprites.Add(tempSprite);

            GenerateColor(baseColour);
            Sprite tempSprite2 = new Sprite(new Point(currentPoint.X, currentPoint.Y - 7 * 128), textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]], flavour == Flavour.Slippy);
            tempSprite2.RepeatX(width);
            tempSprite2.color = color;
            tempSprite2.restrictedCoin = true;
            tempSprite2.incHazardChance = true;
            tempSprite2.restrictedThwumper = true;
            scene.sprites.Add(tempSprite2);

            for (int i = 32 * 4 + 2 * 32 - 20; i < width * 4 * 32; i += 32 * 4 * 2)
            {
                FallingHazard hazard = new FallingHazard(new Point(currentPoint.X + i, currentPoint.Y - (32 * 24)), textures[Hazard.validTextures[0]].size, textures[Hazard.validTextures[0]]);
                hazard.FlipTextureVert();
                hazard.restrictedCoin = true;
                hazard.color = color;
                scene.fallingHazards.Add(hazard);
            }

            currentPoint.X += (width + 1) * (32 * 4);

            GenerateColor(baseColour);
            RandomSprite(1);
        }

        /// <summary>
        /// Two shapes. Without row, at even odds, blocks frame a chain of belts, each followed by a
        /// double-jump gap at a random height. Otherwise a row of belts all running the same way
        /// sits at one level between two hazard blocks set 128 lower.
        /// </summary>
        private void GenerateBeltChallenge(bool row)
        {
            int width = 0;
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    width = r.Next(2, 5);
                    break;

                case Difficulty.Normal:
                    width = r.Next(3, 7);
                    break;

                case Difficulty.Hard:
                    width = r.Next(5, 8);
                    break;
            }

            int spriteMult = r.Next(2, 4);
            int tempDir, jumpX, jumpY;

            Belt.BeltType type;
            
            if (!row && r.Next(2) == 0)
            {
                GenerateColor(baseColour);
                RandomSprite(spriteMult);
                tempDir = r.Next(3) - 1;
                jumpX = RandomJumpX(doubleJumpMin, doubleJumpMax);
                jumpY = RandomJumpY(doubleJumpMin, doubleJumpMax);
                currentPoint.X += jumpX;
                currentPoint.Y += tempDir * jumpY;

                for (int i = 0; i < r.Next(3, 10); i++)
                {
                    type = Belt.BeltType.Left;

                    if (r.Next(2) == 0)
                        type = Belt.BeltType.Right;

                    GenerateColor(baseColour);
                    Belt belt = new Belt(new Point(currentPoint.X, currentPoint.Y), textures[Belt.validTextures[0]].size, textures[Belt.validTextures[0]], type, width);
                    belt.color = color;
                    belt.incCoinChance = true;
                    belt.restrictedThwumper = true;
                    scene.belts.Add(belt);

                    currentPoint.X += 128;

                    tempDir = r.Next(3) - 1;
                    jumpX = RandomJumpX(doubleJumpMin, doubleJumpMax);
                    jumpY = RandomJumpY(doubleJumpMin, doubleJumpMax);
                    currentPoint.X += jumpX;
                    currentPoint.Y += tempDir * jumpY;
                }

                GenerateColor(baseColour);
                RandomSprite(spriteMult);
            }
            else
            {
                // Row belts are made twice as wide.
                width = width * 2;
                GenerateColor(baseColour);
                RandomSprite(spriteMult);
                int height = r.Next(4, 16);
                type = Belt.BeltType.Left;

                if (r.Next(2) == 0)
                    type = Belt.BeltType.Right;

                currentPoint.X += 128;
                currentPoint.Y += 128;
                RandomSprite(1);
                AddHazardsToSprite(scene.sprites[scene.sprites.Count - 1]);
                currentPoint.Y -= 128;

                for (int i = 0; i < height; i++)
                {
                    GenerateColor(baseColour);
                    Belt belt = new Belt(new Point(currentPoint.X, currentPoint.Y), textures[Belt.validTextures[0]].size, textures[Belt.validTextures[0]], type, width);
                    belt.color = color;
                    scene.belts.Add(belt);
                    currentPoint.X += 128;
                }

                currentPoint.Y += 128;
                RandomSprite(1);
                AddHazardsToSprite(scene.sprites[scene.sprites.Count - 1]);
                currentPoint.Y -= 128;

                currentPoint.X += 128;
                GenerateColor(baseColour);
                RandomSprite(spriteMult);
            }
        }

        /// <summary>
        /// One entry, or with a one-in-four chance 2 to 4. Each is a block, a wall of 0 to 2 tiles
        /// under a cannon sprite, and a horizontal projectile fired left or right at 0.3 to 0.6,
        /// 0.6 to 0.9 or 0.9 to 1.2.
        /// </summary>
        private void GenerateCannonChallenge()
        {
            int totalEntryAmount = 1;

            if (r.Next(4) == 0)
                totalEntryAmount = r.Next(2, 5);

            for (int j = 0; j < totalEntryAmount; j++)
            {
                // Randomise the speed of the projectile.
                double projectileSpeed = 0;

                switch (levelDifficulty)
                {
                    case Difficulty.Easy:
                        projectileSpeed = r.NextDouble() * (0.6 - 0.3) + 0.3;
                        break;
                    case Difficulty.Normal:
                        projectileSpeed = r.NextDouble() * (0.9 - 0.6) + 0.6;
                        break;
                    case Difficulty.Hard:
                        projectileSpeed = r.NextDouble() * (1.2 - 0.9) + 0.9;
                        break;
                }

                RandomSprite(totalEntryAmount == 1? 1 : r.Next(1, 5));

                int channelHeight = r.Next(3);
                RandomTallSprite(color, channelHeight);
                RestrictAll(scene.sprites[scene.sprites.Count - 1]);

                // The texture of the projectile.
                XTexture oneTile = textures[Projectile.validTextures[0]];

                // The texture of the channel.
                XTexture bigTile = textures[Projectile.validTextures[1]];

                Point start = Point.Zero;
                int choice = r.Next(2);
                int dir = 0;
                switch (choice)
                {
                    case 0:
                        start = new Point(currentPoint.X - 128, currentPoint.Y - 128 + oneTile.size.Y / 2 + 24);
                        dir = -1;
                        break;
                    case 1:
                        start = new Point(currentPoint.X - oneTile.size.X, currentPoint.Y - 128 + oneTile.size.Y / 2 + 24);
                        dir = 1;
                        break;
                }

                Sprite cannon = new Sprite(new Point(currentPoint.X - 128 - (bigTile.size.X - 128) / 2, currentPoint.Y - bigTile.size.Y), bigTile.size, bigTile, false);
                if (dir == -1)
                    cannon.FlipTextureHorz();
                RestrictAll(cannon);
                scene.sprites.Add(cannon);

                for (int i = 0; i < 1; i ++)
                {
                    float angle = (float)(i * MathHelper.ToRadians(90));
                    Projectile projectile = new Projectile(start, oneTile.size, oneTile, dir, projectileSpeed, angle);
                    projectile.currentType = Projectile.Type.Horz;
                    projectile.layer = .6f;
                    scene.projectiles.Add(projectile);
                }

                // RandomTallSprite raised the cursor by 128 * channelHeight; adding it back keeps
                // every entry at the same floor height.
                currentPoint.Y += 128 * channelHeight;

                RandomSprite(totalEntryAmount == 1 ? 1 : r.Next(1, 5));
            }
        }

        /// <summary>
        /// Builds layers of paired moving walls to climb between. It restricts the previous unit's
        /// last block first, so a block must already exist. side 0 makes horizontal walls
        /// (doubleness 1.8), side 1 vertical ones (doubleness 1); the cursor steps back 1062 or
        /// 1216 pixels and is moved forward by the same amount at the end.
        /// </summary>
        private void GenerateSquishWallJumpChallenge()
        {
            int side = r.Next(2);
            float moveSpeed = 0;
            int channelWidth = 0;
            float doubleness = 0;

            if (side == 0)
                doubleness = 1.8f;
            else
                doubleness = 1;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    channelWidth = r.Next(3, 6);
                    // Wall speed is 0.02 to 0.03 on Easy, 0.04 to 0.06 on Normal and 0.06 to 0.08
                    // on Hard.
                    moveSpeed = (float)(r.NextDouble() * 0.10f/10f) + (2f / 100f);
                    break;
                case Difficulty.Normal:
                    channelWidth = r.Next(4, 7);
                    moveSpeed = (float)(r.NextDouble() * 0.10f/5f) + (4f / 100f);
                    break;
                case Difficulty.Hard:
                    channelWidth = r.Next(5, 8);
                    moveSpeed = (float)(r.NextDouble() * 0.10f/5f) + (6f / 100f);
                    break;
            }

            RestrictAll(scene.sprites[scene.sprites.Count - 1]);
            currentPoint.Y -= 128;

            XTexture wall = textures[Sprite.validTextures[4]];

            int chanceOfOnlyOneLine = 30; //out of 100

            int layers = r.Next(2, 5);

            // r.Next(100) <= 30 gives a single layer 31% of the time; otherwise there are 2 to 4
            // layers.
            if (r.Next(100) <= chanceOfOnlyOneLine)
                layers = 1;

            RandomSprite(9 - (int)(doubleness * 2));
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);
            currentPoint.X -= (int)(128 * (11 - (1.5 * doubleness)));

            for (int l = 0; l < layers; l++)
            {
                MovingPlatform m1 = null;
                MovingPlatform m2 = null;

                switch (side)
                {
                    case 0:
                        // Horizontal walls travel 128 * (2 - 0.9), 140 pixels; vertical ones
                        // travel 384. The second wall of a pair sits 128 * (5 - doubleness)
                        // further right, 409 or 512 pixels, and starts at the opposite end. Each
                        // layer raises the cursor by 128 * (channelWidth + 3).
                        m1 = new MovingPlatform(new Point(currentPoint.X + 12 * 32, currentPoint.Y - 128 * (channelWidth + 3)), new Point(wall.size.X, wall.size.Y * channelWidth), wall, moveSpeed, new Point((int)(128.0 * (2 - doubleness * .5)), 0));
                        m1.currType = MovingPlatform.PosType.Start;
                        currentPoint.X += (int)(128f * (5f - doubleness));
                        m2 = new MovingPlatform(new Point(currentPoint.X + 12 * 32, currentPoint.Y - 128 * (channelWidth + 3)), new Point(wall.size.X, wall.size.Y * channelWidth), wall, moveSpeed, new Point((int)(128.0 * (2 - doubleness * .5)), 0));
                        m2.currType = MovingPlatform.PosType.End;
                        break;

                    case 1:
                        m1 = new MovingPlatform(new Point(currentPoint.X + 12 * 32, currentPoint.Y - 128 * (channelWidth + 3)), new Point(wall.size.X, wall.size.Y * channelWidth), wall, moveSpeed, new Point(0, 12 * 32));
                        m1.currType = MovingPlatform.PosType.Start;
                        currentPoint.X += (int)(128f * (5f - doubleness));
                        m2 = new MovingPlatform(new Point(currentPoint.X + 12 * 32, currentPoint.Y - 128 * (channelWidth + 3)), new Point(wall.size.X, wall.size.Y * channelWidth), wall, moveSpeed, new Point(0, 12 * 32));
                        m2.currType = MovingPlatform.PosType.End;
                        break;
                }

                m1.SetStartPosition();
                m2.SetStartPosition();

                scene.movingPlatforms.Add(m1);
                scene.movingPlatforms.Add(m2);
                currentPoint.Y -= 128 * (channelWidth + 3);
                currentPoint.X -= (int)(128f * (4f - doubleness));
            }

            currentPoint.X += (int)(128 * (11 - (1.5 * doubleness)));

            RandomSprite(r.Next(4));
        }

        /// <summary>
        /// A ceiling strip 934 pixels up with falling hazards below it and a touch-started moving
        /// platform under them; spriteAmount is 2 * width + spawnedHazards. On Normal with width
        /// 1280 and spawnedHazards 256, that is 2816 pixels, or 22 slots.
        /// </summary>
        private void GenerateMovingFloorHazardChallenge()
        {
            RandomSprite(2);

            float speed = 0.2f;
            int up = 934;
            int width = 0;
            int spawnedHazards = 0;
            int generationChance = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    width = 32 * 4 * r.Next(4, 8);
                    spawnedHazards = 32 * 4 * r.Next(4, 6);
                    generationChance = 40;
                    break;

                case Difficulty.Normal:
                    width = 32 * 4 * r.Next(8, 12);
                    spawnedHazards = 32 * 4 * r.Next(2, 4);
                    generationChance = 50;
                    break;

                case Difficulty.Hard:
                    width = 32 * 4 * r.Next(12, 16);
                    spawnedHazards = 32 * 4 * r.Next(1, 2);
                    generationChance = 60;
                    break;
            }

            int spriteAmount = width * 2 + spawnedHazards;

            scene.sprites.Add(new Sprite(new Point(currentPoint.X, currentPoint.Y - up), new Point(spriteAmount, 32 * 4), textures[Sprite.validTextures[0]], false));

            // Runs of hits are capped: a run places hazards on its first four hits, skips the next
            // three, then starts over, and any miss ends the run. Seven hits in a row give four
            // hazards and three empty slots.
            int amountOfSkipped = 0;
            for (int i = 0; i < spriteAmount; i += 32 * 4)
            {
                if (!(r.Next(100) > generationChance))
                {
                    if (amountOfSkipped < 4)
                    {
                        //Falling hazard that touches falling platform
                        FallingHazard hazard = new FallingHazard(new Point(currentPoint.X + i + 2 * 32 - textures[Hazard.validTextures[0]].size.X / 2, currentPoint.Y - up + 32 * 4), textures[Hazard.validTextures[0]].size, textures[Hazard.validTextures[0]]);
                        hazard.color = color;
                        hazard.FlipTextureVert();
                        scene.fallingHazards.Add(hazard);
                        amountOfSkipped++;
                    }
                    else
                    {
                        amountOfSkipped++;
                    }

                    if (amountOfSkipped > 6)
                        amountOfSkipped = 0;
                }
                else
                    amountOfSkipped = 0;
            }

            // The platform is spawnedHazards wide, placed width to the right, travels width
            // horizontally, and waits with direction 0 until touched.
            MovingPlatform m = new MovingPlatform(new Point(currentPoint.X + width, currentPoint.Y), new Point(spawnedHazards, 32 * 4), textures[Sprite.validTextures[0]], speed, new Point(width, 0));
            m.currType = MovingPlatform.PosType.Start;
            m.SetStartPosition();
            m.hasToBeTouching = true;
            m.direction = 0;
            m.color = new Color(240, 240, 240);
            scene.movingPlatforms.Add(m);

            currentPoint.X += spriteAmount;
            RandomSprite(2);
        }

        /// <summary>
        /// A block, a restricted 8-repeat block 384 further on and 128 lower with a strength-2
        /// sproingy on its last tile, then, after another 384, a wall of jumpCount tiles (9 to 11,
        /// 12 to 14 or 15 to 17).
        /// </summary>
        private void GenerateSproingyWallJumpChallenge()
        {
            RandomSprite(2);

            int jumpCount = 0;
            int sproingyWidth = 2;
            int sproingyDistance = 3;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    jumpCount = r.Next(9, 12);
                    break;
                case Difficulty.Normal:
                    jumpCount = r.Next(12, 15);
                    break;
                case Difficulty.Hard:
                    jumpCount = r.Next(15, 18);
                    break;
            }

            currentPoint.X += 32 * 4 * sproingyDistance;
            currentPoint.Y += 32 * 4;
            RandomSprite(0, 8);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            Sproingy sproingy = new Sproingy(new Point(currentPoint.X - 1 * 32 * 4, currentPoint.Y - 1 * 32 * 4 + 24), textures[Sproingy.validTextures[0]].size, textures[Sproingy.validTextures[0]], sproingyWidth, Sproingy.SproingyType.Floor);
            sproingy.color = color;
            scene.sproingys.Add(sproingy);
            currentPoint.X += 32 * 4 * sproingyDistance;

            RandomTallSprite(color, jumpCount);

            // A second wall 640 pixels back whose base is 1024 above the lower floor and which is
            // three tiles shorter.
            RandomTallSprite(new Point(currentPoint.X - 5 * 128, currentPoint.Y + jumpCount * 4 * 32 - 8 * 4 * 32), color, jumpCount - 3);

            RandomSprite(2);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);
        }

        /// <summary>
        /// A restricted block, then a corridor 128 * seconds long (1 to 9 tiles) with a floor, a
        /// ceiling 384 above, walls at both ends and a retractable hazard on every floor tile.
        /// </summary>
        private void GenerateRetractableHazardRunChallenge()
        {
            RandomSprite(1);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            int hazardsPart = 0;

            int seconds = r.Next(1, 10);

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    hazardsPart = 4;
                    break;
                case Difficulty.Normal:
                    hazardsPart = 6;
                    break;
                case Difficulty.Hard:
                    hazardsPart = 8;
                    break;
            }

            // The seconds are split over hazardsPart: 6 seconds on Normal gives 6000 / 6 = 1000
            // ms.
            int hazardWaitTime = (1000 * seconds) / hazardsPart;

            int length = 32 * 4 * seconds;

            scene.sprites.Add(new Sprite(currentPoint, new Point(length, 32*4), textures[Sprite.validTextures[0]], false));
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            scene.sprites.Add(new Sprite(new Point(currentPoint.X, currentPoint.Y - (12*32)), new Point(length, 32 * 4), textures[Sprite.validTextures[0]], false));
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            Sprite leftWall = new Sprite(new Point(currentPoint.X, currentPoint.Y - (12 * 32) - 32 * 4 - (2 * 32)), new Point(32 * 4, 16 * 4 * 4), textures[Sprite.validTextures[4]], false);
            leftWall.layer = .6f;
            RestrictAll(leftWall);
            scene.sprites.Add(leftWall);

            Sprite rightWall = new Sprite(new Point(currentPoint.X + (length - 128), currentPoint.Y - (12 * 32) - 32 * 4 - (2 * 32)), new Point(32 * 4, 16 * 4 * 4), textures[Sprite.validTextures[4]], false);
            rightWall.layer = .6f;
            RestrictAll(rightWall);
            scene.sprites.Add(rightWall);

            for (int i = 0; i < length; i += 32 * 4)
            {
                Hazard hazard = new Hazard(new Point(currentPoint.X + i + 2 * 32 - textures[Hazard.validTextures[1]].size.X / 2, currentPoint.Y - (textures[Hazard.validTextures[1]].size.Y) + 8), textures[Hazard.validTextures[1]].size, textures[Hazard.validTextures[1]]);
                hazard.retractable = true;
                hazard.waitTime = hazardWaitTime;
                hazard.layer = .6f;
                scene.hazards.Add(hazard);
            }

            currentPoint.X += length;

            RandomSprite(1);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);
        }

        /// <summary>
        /// Builds a deep shaft: the cursor drops height tiles, a wall of that height rises at the
        /// drop, the far wall starts 3.5 to 5 tiles right and platformHeight tiles up, hazards line
        /// the walls in bursts and the floor every 80 pixels, and the exit block continues from the
        /// shaft bottom.
        /// </summary>
        private void GenerateWallSlideChallenge()
        {
            int amountLeft = 0;
            int amountRight = 0;
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    amountLeft = r.Next(2,4);
                    amountRight = r.Next(6,8);
                    break;

                case Difficulty.Normal:
                    amountLeft = r.Next(4, 6);
                    amountRight = r.Next(5, 8);
                    break;

                case Difficulty.Hard:
                    amountLeft = r.Next(6, 8);
                    amountRight = r.Next(5, 7);
                    break;
            }

            int platformHeight = r.Next(6, 8);
            int height = r.Next(platformHeight + 12, platformHeight + 36);

            double length = r.NextDouble() * 1.5 + 3.5;

            RandomSprite(2);

            currentPoint.Y += (128*height);

            RandomTallSprite(currentPoint, color, height);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            int pattern = 0;

            int pattern2 = r.Next(2);
            /*
                pattern 2
                0 - left is spawn
                1 - right is spawn
            */

            for (int h = 40; h < (height - platformHeight) * 128 - 40; h += 80)
            {
                // Slots run every 80 pixels down the shaft: the first amountLeft slots get a
                // hazard on the current side, the next amountRight stay empty, and the slot after
                // that switches sides and restarts the count. With amountLeft 3 and amountRight 6,
                // slots 1 to 3 get hazards, 4 to 9 stay empty and slot 10 switches.
                if (pattern < amountLeft)
                {
                    //Spawn Hazards pointing towards the right or left depending on side at intervals
                    if (pattern2 == 0)
                    {
                        // On the left side, slots within 120 pixels of the loop's end get no
                        // hazard.
                        if (h < (height - platformHeight) * 128 - 64 - 56)
                            scene.hazards.Add(new Hazard(new Point(currentPoint.X + 128, currentPoint.Y - (height * 128) + h), textures[Hazard.validTextures[2]].size, textures[Hazard.validTextures[2]]));
                    }
                    else
                    {
                        Hazard hazard = new Hazard(new Point(currentPoint.X + (int)(length * 128) - 80, currentPoint.Y - (height * 128) + h), textures[Hazard.validTextures[2]].size, textures[Hazard.validTextures[2]]);
                        hazard.FlipTextureHorz();
                        scene.hazards.Add(hazard);
                    }
                    pattern++;
                }
                else if(pattern < (amountLeft+amountRight))
                {
                    pattern++;
                }
                else
                {
                    pattern = 0;
                    if (pattern2 == 0)
                        pattern2 = 1;
                    else if (pattern2 == 1)
                        pattern2 = 0;
                }
            }

            // The far wall is laid from a point length tiles right and platformHeight tiles up,
            // then the cursor is put back at the shaft bottom for the floor hazards.
            currentPoint.X += (int)(128 * length);
            currentPoint.Y -= (128*platformHeight);

            RandomTallSprite(currentPoint, color, height - platformHeight + 5);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            currentPoint.Y += (128 * platformHeight);
            currentPoint.X -= (int)(128 * length);

            //Start Decal OVER Platform
            Decal startDecal = new Decal(currentPoint, textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]]);
            startDecal.currentType = Decal.DecalType.Front;
            scene.decals.Add(startDecal);

            //Hazards along the floor
            for (int h = 40; h < (128 * (length - 1)) - 40; h += 80)
            {
                scene.hazards.Add(new Hazard(new Point(currentPoint.X + h + 128, currentPoint.Y - 80 + 8), textures[Hazard.validTextures[0]].size, textures[Hazard.validTextures[0]]));
            }

            //Move to end and right platform
            currentPoint.X += 128;

            RandomSprite((int)(length+2));
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);
        }

        /// <summary>
        /// movingsPlats platforms of length tiles, stacked 384 pixels apart all upward or all
        /// downward, alternating Start and End types; counts and speeds grow with difficulty.
        /// </summary>
        private void GenerateHorizontalStackedChallenge()
        {
            RandomSprite(r.Next(3));
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            int movingsPlats = 0;
            double speed = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    movingsPlats = r.Next(3, 6);
                    speed = r.NextDouble() * (0.6 - 0.2) + 0.2;
                    break;

                case Difficulty.Normal:
                    movingsPlats = r.Next(3, 9);
                    speed = r.NextDouble() * (0.8 - 0.2) + 0.2;
                    break;

                case Difficulty.Hard:
                    movingsPlats = r.Next(6, 9);
                    speed = r.NextDouble() * (0.8 - 0.6) + 0.6;
                    break;
            }

            int length = r.Next(2, 6);
            // Travel dist is length + 2 to 2 * length + 3 tiles; the cursor first moves dist right
            // so the stack starts there, and leaves past dist plus one platform width.
            Point dist = new Point(32 * 4 * r.Next(length + 2, (length + 2)*2), 0);

            int currentState = 0;
            MovingPlatform m = null;

            int layerDistance = 3;

            currentPoint.X += dist.X;

            int sideDir = r.Next(2);

            for (int i = 0; i < movingsPlats; i ++)
            {
                switch (currentState)
                {
                    case 0:
                        m = new MovingPlatform(currentPoint, new Point(length * 32 * 4, 32 * 4), textures[Sprite.validTextures[0]], (float)speed, dist);
                        m.currType = MovingPlatform.PosType.Start;
                        break;
                    case 1:
                        m = new MovingPlatform(currentPoint, new Point(length * 32 * 4, 32 * 4), textures[Sprite.validTextures[0]], (float)speed, dist);
                        m.currType = MovingPlatform.PosType.End;
                        break;
                }

                m.SetStartPosition();
                scene.movingPlatforms.Add(m);
                switch (sideDir)
                {
                    case 0:
                        currentPoint.Y -= layerDistance*128;
                        break;
                    case 1:
                        currentPoint.Y += layerDistance*128;
                        break;
                }
               
                currentState++;
                if (currentState > 1)
                    currentState = 0;
            }
            currentPoint.X += (dist.X + length * 32 * 4);

            RandomSprite(r.Next(3));
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);
        }

        /// <summary>
        /// Moves 256 right, places a strength 1.8 sproingy with a restricted block under it, then a
        /// moving platform 512 higher and dist plus 256 further right, travelling dist (768 to
        /// 1408) horizontally; the cursor leaves past the platform's far end.
        /// </summary>
        private void GenerateSproingyMovingPlatformChallenge()
        {
            currentPoint.X += 4 * 32 * 2;

            Sproingy s = new Sproingy(currentPoint, textures[Sproingy.validTextures[0]].size, textures[Sproingy.validTextures[0]], 1.8, Sproingy.SproingyType.Floor);
            s.color = Color.White;
            scene.sproingys.Add(s);

            currentPoint.Y += (textures[Sproingy.validTextures[0]].size.Y - 24);

            scene.sprites.Add(new Sprite(currentPoint, textures[Sprite.validTextures[8]].size, textures[Sprite.validTextures[8]], false));
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            int length = 0;
            double speed = 0;

            Point dist = new Point(32 * 4 * r.Next(6, 12), 0);

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    speed = r.NextDouble() * (0.6 - 0.2) + 0.2;
                    length = r.Next(5, 7);
                    break;

                case Difficulty.Normal:
                    speed = r.NextDouble() * (0.8 - 0.2) + 0.2;
                    length = r.Next(2, 5);
                    break;

                case Difficulty.Hard:
                    speed = r.NextDouble() * (0.8 - 0.6) + 0.6;
                    length = r.Next(1, 3);
                    break;
            }

            currentPoint.X += (dist.X + 4 * 32 * 2);
            currentPoint.Y -= 4 * 128;

            MovingPlatform m = new MovingPlatform(currentPoint, new Point(length * 32 * 4, 32 * 4), textures[Sprite.validTextures[0]], (float)speed, dist);
            m.currType = MovingPlatform.PosType.Start;
            m.SetStartPosition();
            scene.movingPlatforms.Add(m);
            currentPoint.X += (dist.X + length * 32 * 4);
        }

        /// <summary>
        /// Two long blocks, one nine tiles above the other, with vertical projectiles between them
        /// at a random speed in the difficulty range. Projectiles with dir 1 start below the upper
        /// block and those with dir -1 on the lower floor.
        /// </summary>
        private void GenerateVerticalProjectileChallenge()
        {
            int distanceApart = 0;
            int platforms = 9;
            int numOfProjectiles = 0;

            double maxSpeed = 0;
            double minSpeed = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    distanceApart = 4 * 32 * 4 - 2 * 32;
                    numOfProjectiles = r.Next(6, 12);
                    maxSpeed = 0.5;
                    minSpeed = 0.1;
                    break;

                case Difficulty.Normal:
                    distanceApart = 4 * 32 * 4 - 4 * 32;
                    numOfProjectiles = r.Next(8, 16);
                    maxSpeed = 1;
                    minSpeed = 0.5;
                    break;

                case Difficulty.Hard:
                    distanceApart = 4 * 32 * 4 - 6 * 32;
                    numOfProjectiles = r.Next(12, 18);
                    maxSpeed = 1.5;
                    minSpeed = 1;
                    break;
            }

            RandomSprite(numOfProjectiles);
            currentPoint.Y -= (platforms) * 128;
            currentPoint.X -= (numOfProjectiles + 1) * 128;

            RandomSprite(numOfProjectiles);
            currentPoint.X -= (numOfProjectiles + 1) * 128;
            currentPoint.Y += (platforms) * 128;

            int dir = 0;

            double tempSpeed = 0;

            // One projectile every distanceApart pixels, from 64 in to 64 before the end; harder
            // levels space them 384, 320 or 256 apart.
            for (int i = 2 * 32; i < (numOfProjectiles + 1) * 128 - 2 * 32; i += distanceApart)
            {
                tempSpeed = r.NextDouble() * (maxSpeed - minSpeed) + (minSpeed);

                switch (r.Next(2))
                {
                    case 0:
                        dir = -1;
                        break;
                    case 1:
                        dir = +1;
                        break;
                }

                for (int k = 0; k < 1; k++)
                {
                    Point start = Point.Zero;
                    if (dir == 1)
                        start = new Point(currentPoint.X + i, currentPoint.Y - (platforms - 1) * 32 * 4 - textures[Projectile.validTextures[0]].size.Y);
                    else
                        start = new Point(currentPoint.X + i, currentPoint.Y);

                    float angle = (float)(k * MathHelper.ToRadians(90));

                    Projectile projectile = new Projectile(start, textures[Projectile.validTextures[0]].size, textures[Projectile.validTextures[0]], dir, tempSpeed, angle);
                    projectile.currentType = Projectile.Type.Vert;
                    projectile.layer = .4f;
                    scene.projectiles.Add(projectile);
                }
            }
            currentPoint.X += (numOfProjectiles + 1) * 128;
        }

        /// <summary>
        /// An 8-repeat block with a strength-2 sproingy on its last tile, an arrow decal, and a
        /// 7-tile wall the sproingy is meant to clear; a closing block follows on top.
        /// </summary>
        private void GenerateSproingyHighJumpChallenge()
        {
            bool prox = false;

            double projectileSpeed = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    projectileSpeed = r.NextDouble() * (0.4 - 0.1) + 0.1;
                    break;
                case Difficulty.Normal:
                    projectileSpeed = r.NextDouble() * (0.8 - 0.4) + 0.4;
                    prox = true;
                    break;
                case Difficulty.Hard:
                    projectileSpeed = r.NextDouble() * (1.4 - 0.8) + 0.8;
                    prox = true;
                    break;
            }

            int sproingyStrength = 2;
            int height = 7;

            RandomSprite(8);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            currentPoint.X -= 128;
            currentPoint.Y -= (textures[Sproingy.validTextures[0]].size.Y - 32);

            Sproingy s = new Sproingy(currentPoint, textures[Sproingy.validTextures[0]].size, textures[Sproingy.validTextures[0]], sproingyStrength, Sproingy.SproingyType.Floor);
            s.color = color;
            scene.sproingys.Add(s);

            currentPoint.X += 128;
            currentPoint.Y += (textures[Sproingy.validTextures[0]].size.Y - 32);

            Decal arrow = new Decal(currentPoint, textures[Sprite.validTextures[0]].size, textures[Sprite.validTextures[0]]);
            arrow.currentType = Decal.DecalType.Front;
            scene.decals.Add(arrow);

            RandomTallSprite(color, height);

            // On Normal and Hard a block, a cannon sprite and a horizontal projectile with
            // maxExpireTimer 0 are added behind the wall.
            if (prox)
            {
                scene.sprites.Add(new Sprite(new Point(currentPoint.X - 1024, currentPoint.Y + 384), textures[Sprite.validTextures[4]].size, textures[Sprite.validTextures[4]], false));
                RestrictAll(scene.sprites[scene.sprites.Count - 1]);

                scene.sprites.Add(new Sprite(new Point(currentPoint.X - 1024 + 24, currentPoint.Y + 384 - (textures[Projectile.validTextures[1]].size.Y)), textures[Projectile.validTextures[1]].size, textures[Projectile.validTextures[1]], false));
                RestrictAll(scene.sprites[scene.sprites.Count - 1]);

                Projectile p = new Projectile(new Point(currentPoint.X - 896, currentPoint.Y + 256 + 32), textures[Projectile.validTextures[0]].size, textures[Projectile.validTextures[0]], 1, projectileSpeed, 0);
                p.currentType = Projectile.Type.Horz;
                p.maxExpireTimer = 0;
                scene.projectiles.Add(p);
            }

            RandomSprite(0);
        }

        /// <summary>
        /// A 3-repeat block with a 256-pixel thwumper 384 left of the cursor and 832 above the
        /// floor, 6.5 tiles; causeShake is set so Update shakes the camera for it.
        /// </summary>
        private void GenerateHugeThwumperChallenge()
        {
            double bigThwumperBigHeight = 6.5;

            RandomSprite(3);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            Thwumper big = new Thwumper(new Point(currentPoint.X - 384, currentPoint.Y - (int)(128 * bigThwumperBigHeight)), new Point(256, 256), textures[Thwumper.validTextures[0]]);
            big.SnapTextureToRectangleX();
            big.causeShake = true;
            big.color = color;
            scene.thwumpers.Add(big);
        }

        /// <summary>
        /// A 30-repeat floor, then the cursor goes back 32 tiles to place 512 by 512 updowns 1280
        /// above it, at 512, 1024 and so on while below 3456, giving six that alternately start
        /// high and start low rising.
        /// </summary>
        private void GenerateLargeUpdownChallenge()
        {
            double speed = 0;

            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    speed = r.NextDouble() * (0.6 - 0.3) + 0.3;
                    break;

                case Difficulty.Normal:
                    speed = r.NextDouble() * (0.9 - 0.6) + 0.6;
                    break;

                case Difficulty.Hard:
                    speed = r.NextDouble() * (1.2 - 0.9) + 0.9;
                    break;
            }

            double bigThwumperBigHeight = 10;
            int largestPossiblePillar = 30;

            RandomSprite(largestPossiblePillar);
            RestrictAll(scene.sprites[scene.sprites.Count - 1]);

            currentPoint.X -= (largestPossiblePillar + 2) * 128;

            int dir = 1;

            // Each updown falls and rises at the difficulty speed with no time spent down; the
            // direction flag alternates so neighbours begin on opposite sides.
            for (int i = 512; i < (largestPossiblePillar + 1) * 128 - 512; i += 512)
            {
                UpDown p = null;
                
                switch (dir)
                {
                    case 1:
                        p = new UpDown(new Point(currentPoint.X + i, currentPoint.Y - (int)(128 * bigThwumperBigHeight)), new Point(512, 512), textures[Thwumper.validTextures[0]]);
                        break;
                    case -1:
                        p = new UpDown(new Point(currentPoint.X + i, currentPoint.Y - (int)(128 * bigThwumperBigHeight)), new Point(512, 512), textures[Thwumper.validTextures[0]]);
                        p.endY = currentPoint.Y - 512;
                        p.goingUp = true;
                        p.initY = currentPoint.Y - (int)(128 * bigThwumperBigHeight);
                        break;
                }

                p.SnapTextureToRectangleX();

                p.color = color;
                p.maxDownTime = 0;
                p.maxRiseSpeed = (float)speed;
                p.maxFallSpeed = (float)speed;
                p.fallRate = 0.04f;
                p.riseRate = 0.04f;
                scene.updowns.Add(p);

                dir *= -1;
            }

            currentPoint.X += (largestPossiblePillar + 2) * 128;
        }

        //Generates a checkpoint block the players can respawn from once the preceding challenges are passed
        private void GenerateCheckPoint(SpriteFont spriteFont)
        {
            // A restricted three-tile block with a checkpoint area 1024 pixels tall standing on
            // it; the cursor moves to the block's right end.
            GenerateColor(baseColour);

            Sprite check = new Sprite(currentPoint, new Point(3 * 32 * 4, 32 * 4), textures[Sprite.validTextures[3]], flavour == Flavour.Slippy);
            check.color = color;
            check.restricted = true;
            check.restrictedCoin = true;
            check.restrictedThwumper = true;
            check.restrictedMonster = true;
            scene.sprites.Add(check);

            currentPoint.X = check.rectangle.X + check.rectangle.Width;

            CheckPoint cp = new CheckPoint(new Point(check.rectangle.X, check.rectangle.Y - 8 * 32 * 4), new Point(3 * 32 * 4, 8 * 32 * 4), textures[CheckPoint.validTextures[0]], spriteFont, "CHECKPOINT");
            scene.cps.Add(cp);
        }

        /// <summary>
        /// Climbs back to the top of the play area: two blocks, then a wall up tiles tall, where up
        /// is how many 128-pixel tiles the cursor is below limits.Y. A descent aid of sproingy,
        /// moving platform or second wall is drawn by difficulty.
        /// </summary>
        private void GenerateConnectingPiece(Rectangle limits)
        {
            int depth = 0;
            switch (levelDifficulty)
            {
                case Difficulty.Easy:
                    depth = r.Next(2);
                    break;

                case Difficulty.Normal:
                    depth = r.Next(3);
                    break;

                case Difficulty.Hard:
                    depth = r.Next(3);
                    break;
            }

            GenerateColor(baseColour);
            RandomSprite(color, 2);
            scene.sprites[scene.sprites.Count - 1].restricted = true;
            scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
            scene.sprites[scene.sprites.Count - 1].restrictedMonster = true;
            GenerateColor(baseColour);
            RandomSprite(color, 0);
            scene.sprites[scene.sprites.Count - 1].restricted = true;
            scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
            scene.sprites[scene.sprites.Count - 1].restrictedMonster = true;
            GenerateColor(baseColour);
            // With the cursor 1280 below limits.Y, up is 10 and the wall is ten tiles tall; the
            // cursor ends 384 left and 1280 higher.
            int up = (currentPoint.Y - limits.Y) / 128;
            RandomTallSprite(new Point(currentPoint.X, currentPoint.Y), color, up);
            scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
            scene.sprites[scene.sprites.Count - 1].restrictedMonster = true;
            scene.sprites[scene.sprites.Count - 1].restricted = true;
            GenerateColor(baseColour);

            // The sproingy's strength is up * 128 / 512; the platform's travel is half of (up - 3)
            // tiles; the second wall is five tiles shorter.
            switch (depth)
            {
                case 0:
                    //sproingy down
                    int width = up * 128 / 512;
                    Sproingy s = new Sproingy(new Point(currentPoint.X - (3 * 4 * 32) / 2, currentPoint.Y - 32 * 4 + 16), textures[Sproingy.validTextures[0]].size, textures[Sproingy.validTextures[0]], width, Sproingy.SproingyType.Floor);
                    s.color = color;
                    s.doubleBounceMe = false;
                    scene.sproingys.Add(s);

                    break;

                case 1:
                    //platform down
                    scene.sprites[scene.sprites.Count - 2].texture = textures[Sprite.validTextures[2]];
                    scene.sprites[scene.sprites.Count - 2].FlipTextureVert();
                    MovingPlatform p = new MovingPlatform(new Point(currentPoint.X - 1 * 32 * 4, currentPoint.Y - (up - 3) * 4 * 32 / 2 - 8 * 32), textures[MovingPlatform.validTextures[0]].size, textures[MovingPlatform.validTextures[0]], 0.6f, new Point(0, (up - 3) * 4 * 32 / 2));
                    p.currType = MovingPlatform.PosType.End;
                    p.SetStartPosition();
                    p.color = color;
                    p.hasToBeTouching = true;
                    p.direction = 0;
                    scene.movingPlatforms.Add(p);
                    break;

                case 2:
                    //turn around jump
                    RandomTallSprite(new Point((currentPoint.X - 12 * 32), currentPoint.Y - 20 * 32), color, up - 5);
                    scene.sprites[scene.sprites.Count - 1].restrictedThwumper = true;
                    scene.sprites[scene.sprites.Count - 1].restrictedMonster = true;
                    scene.sprites[scene.sprites.Count - 1].restricted = true;

                    break;
            }

            currentPoint.X -= 12 * 32;
            currentPoint.Y -= 128 * up;
        }

        /// <summary>
        /// For floor blocks and belts that are not restricted for thwumpers and carry no hazard,
        /// r.Next(100) &lt;= percent places a thwumper or updown centred over the block 768 pixels
        /// up and marks the block hasHazard, so later passes skip it.
        /// </summary>
        private void GenerateGlobalThwumpers(int percent)
        {
            List<Sprite> sprites = scene.getFloorSprites();

            for (int i = 0; i < sprites.Count; i++)
            {
                if (!sprites[i].restrictedThwumper && !sprites[i].hasHazard)
                {
                    int numb = r.Next(100);
                    if (!(numb > percent))
                    {
                        GenerateColor(baseColour);
                        sprites[i].hasHazard = true;
                        switch (r.Next(2))
                        {
                            case 0:
                                Thwumper thwumper = new Thwumper(new Point(sprites[i].rectangle.X + sprites[i].rectangle.Width / 2 - 4 * 32 / 2, sprites[i].rectangle.Y - 8 * 3 * 4 * 8), textures[Thwumper.validTextures[0]].size, textures[Thwumper.validTextures[0]]);
                                thwumper.color = color;
                                scene.thwumpers.Add(thwumper);
                                break;
                            case 1:
                                UpDown updown = new UpDown(new Point(sprites[i].rectangle.X + sprites[i].rectangle.Width / 2 - 4 * 32 / 2, sprites[i].rectangle.Y - 8 * 3 * 4 * 8), textures[UpDown.validTextures[0]].size, textures[UpDown.validTextures[0]]);
                                updown.color = color;
                                scene.updowns.Add(updown);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each unrestricted block without hazards, r.Next(100) &lt;= percent, or r.Next(100) /
        /// 4 &lt;= percent for incHazardChance blocks (44% at 10), restricts it and adds hazards.
        /// The cursor is moved to the block's end during this and restored afterwards.
        /// </summary>
        private void GenerateGlobalHazards(int percent)
        {
            Point tempPoint = currentPoint;
            for (int i = 0; i < scene.sprites.Count; i++)
            {
                if (!scene.sprites[i].restricted && !scene.sprites[i].hasHazard)
                {
                    int numb = r.Next(100);
                    if (scene.sprites[i].incHazardChance)
                        numb = numb / 4;
                    if (!(numb > percent))
                    {
                        if (scene.sprites[i].adjust)
                        {
                            scene.sprites[i].rectangle.Height -= 32 * 4;
                            scene.sprites[i].rectangle.Y += 32 * 4;
                        }

                        currentPoint.X = scene.sprites[i].rectangle.X + scene.sprites[i].rectangle.Width;
                        currentPoint.Y = scene.sprites[i].rectangle.Y;
                        scene.sprites[i].restricted = true;
                        AddHazardsToSprite(scene.sprites[i]);
                    }
                }
            }
            currentPoint = tempPoint;
        }

        //percent should be between 0 and 3
        private void GenerateGlobalCoins(int percent)
        {
            // For each 128-pixel slot of a coinable surface without hazards or restrictedCoin, a
            // coin goes 192 pixels above with r.Next(100) <= percent, or r.Next(100) / 4 <=
            // percent on incCoinChance surfaces: at 2 that is 3% or 12%. Surfaces that are Hazards
            // get coins 320 up.
            List<Sprite> sprites = scene.getCoinableSprites();

            for (int k = 0; k < sprites.Count; k++)
            {
                if (!sprites[k].hasHazard && !sprites[k].restrictedCoin)
                {
                    for (int i = 0; i < sprites[k].rectangle.Width; i += 32 * 4)
                    {
                        int numb = r.Next(100);
                        if (sprites[k].incCoinChance)
                            numb = numb / 4;

                        int distance = 6 * 32;
                        if (sprites[k] is Hazard)
                            distance = 10 * 32;

                        if (!(numb > percent))
                        {
                            int tex = r.Next(3);
                            Point cSize = textures[Coin.validTextures[tex]].size;
                            Coin coin = new Coin(new Point(sprites[k].rectangle.X + i + 2 * 32 - cSize.X / 2, sprites[k].rectangle.Y - distance), cSize, textures[Coin.validTextures[tex]]); 
                            scene.coins.Add(coin);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places one monster over some unrestricted, hazard-free blocks at least three tiles wide,
        /// chosen as r.Next(100) &lt;= percent. A roll at unkillableChance makes it unkillable; a
        /// second roll, 6%, 16% or 31% by difficulty, makes it a flyer; otherwise it is one of two
        /// pacing kinds or a leaper, at even odds.
        /// </summary>
        private void GenerateGlobalMonsters(int percent, int unkillableChance)
        {
            for (int i = 0; i < scene.sprites.Count; i++)
            {
                if (!scene.sprites[i].restrictedMonster && !scene.sprites[i].hasHazard)
                {
                    int numb = r.Next(100);
                    if (!(numb > percent))
                    {
                        GenerateColor(baseColour);
                        if (scene.sprites[i].rectangle.Width / (32 * 4) >= 3)
                        {
                            // Unkillable only swaps the texture index and, for flyers, lowers
                            // ghost speed and friction below.
                            bool unkillable = r.Next(100) <= unkillableChance;

                            Monster m = null;

                            // Randomise the speed of the monsters.
                            double jumpSpeed = 0;
                            double speedScale = 0;
                            int skewUnkillable = 0;

                            switch (levelDifficulty)
                            {
                                case Difficulty.Easy:
                                    jumpSpeed = r.NextDouble() * (1.6 - 1.4) + 1.4;
                                    speedScale = r.Next(4, 10) / 10.0;
                                    skewUnkillable = 5;
                                    break;
                                case Difficulty.Normal:
                                    jumpSpeed = r.NextDouble() * (2 - 1.8) + 1.6;
                                    speedScale = r.Next(8, 14) / 10.0;
                                    skewUnkillable = 15;
                                    break;
                                case Difficulty.Hard:
                                    jumpSpeed = r.NextDouble() * (2.2 - 1.8) + 1.8;
                                    speedScale = r.Next(12, 20) / 10.0;
                                    skewUnkillable = 30;
                                    break;
                            }

                            if (r.Next(100) <= skewUnkillable)
                            {
                                int temp = 6;
                                if (unkillable)
                                    temp = 10;
                                m = new Monster(new Point(scene.sprites[i].rectangle.X + scene.sprites[i].rectangle.Width / 2 - 56, scene.sprites[i].rectangle.Y - 32 * 12), textures[Monster.validTextures[temp]].size, textures[Monster.validTextures[temp]], Monster.MonsterType.Flying, r);
                            }
                            else
                            {
                                
                                switch (r.Next(2))
                                {
                                    case 0:
                                        switch (r.Next(2))
                                        {
                                            case 0: int temp; if (unkillable)
                                                    temp = 7;
                                                else
                                                    temp = 1;
                                                m = new Monster(new Point(scene.sprites[i].rectangle.X + scene.sprites[i].rectangle.Width / 2 - 72, scene.sprites[i].rectangle.Y - 105), textures[Monster.validTextures[temp]].size, textures[Monster.validTextures[temp]], Monster.MonsterType.Pace, r); //worm Sprite
                                                m.isSpider = true;
                                                // A pacing spider turns its block sticky and the
                                                // other pacing kind turns its block slippy, both
                                                // with new textures, before coins are placed on
                                                // them.
                                                scene.sprites[i].ChangeTexture(textures, Sprite.validTextures[7]);
                                                scene.sprites[i].sticky = true;
                                                break;
                                            case 1: int temp2;
                                                if (unkillable)
                                                    temp2 = 9;
                                                else
                                                    temp2 = 4;
                                                m = new Monster(new Point(scene.sprites[i].rectangle.X + scene.sprites[i].rectangle.Width / 2 - 68, scene.sprites[i].rectangle.Y - 8 * 12), textures[Monster.validTextures[temp2]].size, textures[Monster.validTextures[temp2]], Monster.MonsterType.Pace, r); //hazard Sprite
                                                
                                                scene.sprites[i].ChangeTexture(textures, Sprite.validTextures[6]);
                                                scene.sprites[i].slippy = true;
                                                break;
                                        }

                                        m.speedScale = speedScale;

                                        break;

                                    case 1:
                                        int temp3;
                                        if (unkillable)
                                            temp3 = 8;
                                        else
                                            temp3 = 3;

                                        m = new Monster(
                                            new Point(scene.sprites[i].rectangle.X + scene.sprites[i].rectangle.Width/2 - 56,
                                                scene.sprites[i].rectangle.Y - 120), textures[Monster.validTextures[temp3]].size,
                                            textures[Monster.validTextures[temp3]], Monster.MonsterType.Leap, r); //hazard Sprite
                                        m.speedScale = speedScale;
                                        m.maxJumpSpeed = jumpSpeed;
                                        break;
                                }
                            }

                            // SetType runs again after unkillable is set so the monster's type
                            // settings take it into account.
                            if (unkillable)
                            {
                                m.unkillable = true;
                                m.SetType();
                                if (m.currentType == Monster.MonsterType.Flying)
                                {
                                    m.maxGhostSpeed *= .8;
                                    m.ghostFricRate *= .5;
                                }
                            }

                            scene.AddMonster(m);
                        }
                    }
                }
            }
        }

        private void AddHazardsToSprite(Sprite sprite)
        {
            AddHazardsToSprite(sprite, false);
        }

         //Add Hazards to a certain sprite parsed
        private void AddHazardsToSprite(Sprite sprite, bool noRetractables)
        {
            // One hazard slot per tile beyond the first. A 768 block has 5 slots and gets 4
            // hazards, starting 172 pixels in; a 256 block has 1 slot, shifts back a tile and gets
            // 2; a 128 block gets 1.
            int hazardCount = sprite.rectangle.Width / (32 * 4) - 1;

            // One sprite in four gets retractable hazards sharing a start delay of 100 to 900 ms,
            // unless noRetractables is set.
            int hazardRoll = r.Next(4); //0,1,2 normal hazards //3 retractable hazards

            if (noRetractables)
                hazardRoll = 0;

            int type = 0; // normal hazard = 0 retractable hazard small = 1
            if (hazardRoll == 3)
                type = 1;
            int retractableTimerStart = r.Next(1, 10) * 100; // miliseconds start 

            Point hazardPosition = new Point(sprite.rectangle.X + 128 + 2 * 32 - 20, sprite.rectangle.Y - 79);

            // Long blocks get a difficulty-sized count, centred: 11 slots with 3 chosen on Easy
            // shift the start by 4 tiles, 512 pixels, and place 2 hazards.
            if (hazardCount > 7)
            {
                int tempHazardCount = hazardCount;

                switch (levelDifficulty)
                {
                    case Difficulty.Easy:
                        hazardCount = r.Next(2, 5);
                        break;
                    case Difficulty.Normal:
                        hazardCount = r.Next(3, 6);
                        break;
                    case Difficulty.Hard:
                        hazardCount = r.Next(4, 7);
                        break;
                }
                hazardPosition.X += ((tempHazardCount - hazardCount) / 2) * 32 * 4;
            }

            // Short blocks place hazardCount + 1 hazards from one tile further left; longer ones
            // place hazardCount - 1. Every hazard marks the sprite hasHazard.
            if (hazardCount <= 1)
            {
                hazardPosition.X -= 32 * 4;
                for (int i = 0; i < hazardCount + 1; i++)
                {
                    Hazard hazard = new Hazard(hazardPosition, textures[Hazard.validTextures[type]].size, textures[Hazard.validTextures[type]]);
                    if (hazardRoll == 3)
                    {
                        hazard.retractable = true;
                        hazard.waitTime = retractableTimerStart;
                    }
                    if (sprite.incHazardChance)
                        hazard.restrictedCoin = true;
                    sprite.hasHazard = true;
                    scene.hazards.Add(hazard);
                    hazardPosition.X += 32 * 4;
                }
            }
            else
            {
                for (int i = 0; i < hazardCount - 1; i++)
                {
                    Hazard hazard = new Hazard(hazardPosition, textures[Hazard.validTextures[type]].size, textures[Hazard.validTextures[type]]);
                    if (hazardRoll == 3)
                    {
                        hazard.retractable = true;
                        hazard.waitTime = retractableTimerStart;
                    }
                    if (sprite.incHazardChance)
                        hazard.restrictedCoin = true;
                    sprite.hasHazard = true;
                    scene.hazards.Add(hazard);
                    hazardPosition.X += 32 * 4;
                }
            }
        }

        //Generate a Sprite Block
        private int RandomSprite()
        {
            return RandomSprite(color);
        }

        private int RandomSprite(Color color)
        {
            // A random width: r.Next(maxSpriteMult) asks for 0 to 9 repeats.
            return RandomSprite(color, r.Next(maxSpriteMult), 0);
        }

        private int RandomSprite(int spriteMult)
        {
            return RandomSprite(color, spriteMult, 0);
        }

        private int RandomSprite(Color color, int spriteMult)
        {
            return RandomSprite(color, spriteMult, 0);
        }

        private int RandomSprite(int spriteMult, int textureIndex)
        {
            return RandomSprite(color, spriteMult, textureIndex);
        }

        //Generate a random sprite (parse random direction and sprite amount
        private int RandomSprite(Color color, int spriteMult, int textureIndex) 
        {
            //Normal Block
            Sprite sprite = new Sprite(currentPoint, textures[Sprite.validTextures[textureIndex]].size, textures[Sprite.validTextures[textureIndex]], flavour == Flavour.Slippy);
            // Every block starts at the cursor and leaves it at its right edge, so consecutive
            // calls butt blocks together; the repeat count is returned for callers that size later
            // pieces by it.
            sprite.color = color;
            sprite.RepeatX(spriteMult);
            scene.sprites.Add(sprite);
            currentPoint.X = sprite.rectangle.X + sprite.rectangle.Width;

            return spriteMult;
        }

        //Generate a Sprite Wall
        private int RandomTallSprite(Color color, int spriteMult)
        {
            // Places a wall at the cursor, then moves the cursor onto its top: 128 right and 128 *
            // spriteMult up.
            int best = RandomTallSprite(currentPoint, color, spriteMult);
            currentPoint.X += 128;
            currentPoint.Y -= 128 * spriteMult;
            return best;
        }

        //Generate a Sprite Wall (Override, that parses a position value)
        private int RandomTallSprite(Point position, Color color, int spriteMult)
        {
            // The wall's top is 128 * spriteMult above position, and walls are kept from global
            // hazards and coins.
            Sprite sprite = new Sprite(new Point(position.X, position.Y - 128 * spriteMult), textures[Sprite.validTextures[4]].size, textures[Sprite.validTextures[4]], flavour == Flavour.Slippy);
            sprite.color = color;
            sprite.RepeatY(spriteMult);
            sprite.restricted = true;
            sprite.restrictedCoin = true;
            scene.sprites.Add(sprite);

            return spriteMult;
        }

        //Generate a random touch faller. (Parse how many touchfallers to generate.
        private void RandomTouchFaller(int numberOfSprites, Color color, bool inverted)
        {
            // One gap is drawn for the whole run, 0 to 639 and set to 0 below 160; it comes before
            // every faller and once more after the last. With more than one player each faller's
            // delay doubles.
            int JumpX = RandomJump(0, doubleJumpMax.X);
            if (JumpX < singleJumpMin.X)
                JumpX = 0;
            for (int i = 0; i < numberOfSprites; i++)
            {
                currentPoint.X += JumpX;
                TouchFaller tFaller = new TouchFaller(currentPoint, textures[TouchFaller.validTextures[0]].size, textures[TouchFaller.validTextures[0]]);
                tFaller.color = color;
                tFaller.incCoinChance = true;
                tFaller.inverted = inverted;

                if (scene.players.Count > 1)
                    tFaller.delay *= 2;

                scene.touchfallers.Add(tFaller);

                currentPoint.X = tFaller.rectangle.X + tFaller.rectangle.Width;
            }
            currentPoint.X += JumpX;
        }

        //Generate a random jump
        private int RandomJump(int min, int max)
        {
            // Random.Next's upper bound is exclusive, so max itself is never returned.
            return r.Next(min, max);
        }

        //Generate a random jump (Edited for jump pad areas)
        private int RandomJumpX(Point jumpMinScale, Point jumpMaxScale)
        {
            return r.Next(jumpMinScale.X, jumpMaxScale.X);
        }

        //Generate a random jump (Edited for jump pad areas)
        private int RandomJumpY(Point jumpMinScale, Point jumpMaxScale)
        {
            return r.Next(jumpMinScale.Y, jumpMaxScale.Y);
        }

        #endregion

        //Draw the level.
        public void DrawScene(Camera camera, Rectangle bounds, bool editorMode)
        {
            // Draws in list order through the camera. Zoom zones, checkpoint areas and platform
            // limits show only in editor mode; checkpoint labels always show.
            if (cloud != null)
                camera.Draw(cloud, bounds);

            for (int i = 0; i < scene.sprites.Count; i++)
                camera.Draw(scene.sprites[i], bounds);

            for (int i = 0; i < scene.backgroundSprites.Count; i++)
                camera.Draw(scene.backgroundSprites[i], bounds);

            for (int i = 0; i < scene.texts.Count; i++)
                camera.Draw(scene.texts[i], bounds);

            for (int i = 0; i < scene.decals.Count; i++)
                camera.Draw(scene.decals[i], bounds);

            for (int i = 0; i < scene.belts.Count; i++)
                camera.Draw(scene.belts[i], bounds);

            for (int i = 0; i < scene.teleports.Count; i++)
                camera.Draw(scene.teleports[i], bounds);

            if (editorMode)
            {
                for (int i = 0; i < scene.zoomZones.Count; i++)
                    camera.Draw(scene.zoomZones[i], bounds);

                for (int i = 0; i < scene.cps.Count; i++)
                    camera.Draw(scene.cps[i], bounds);
            }

            for (int i = 0; i < scene.cps.Count; i++)
                camera.Draw(scene.cps[i].text, bounds);

            for (int i = 0; i < scene.coins.Count; i++)
                camera.Draw(scene.coins[i], bounds);

            for (int i = 0; i < scene.sproingys.Count; i++)
                camera.Draw(scene.sproingys[i], bounds);

            for (int i = 0; i < scene.hazards.Count; i++)
                camera.Draw(scene.hazards[i], bounds);

            for (int i = 0; i < scene.projectiles.Count; i++)
                camera.Draw(scene.projectiles[i], bounds);

            for (int i = 0; i < scene.thwumpers.Count; i++)
                camera.Draw(scene.thwumpers[i], bounds);

            for (int i = 0; i < scene.fallingHazards.Count; i++)
                camera.Draw(scene.fallingHazards[i], bounds);

            for (int i = 0; i < scene.touchfallers.Count; i++)
                camera.Draw(scene.touchfallers[i], bounds);

            for (int i = 0; i < scene.updowns.Count; i++)
                camera.Draw(scene.updowns[i], bounds);

            for (int i = 0; i < scene.movingPlatforms.Count; i++)
            {
                camera.Draw(scene.movingPlatforms[i], bounds);
                if (editorMode)
                    scene.movingPlatforms[i].DrawLimits(camera, bounds);
            }

            for (int i = 0; i < scene.players.Count; i++)
            {
                camera.Draw(scene.players[i], bounds);

                for (int b = 0; b < scene.players[i].particles.Count; b++)
                    camera.Draw(scene.players[i].particles[b], bounds);

                for (int b = 0; b < scene.players[i].blobs.Count; b++)
                    camera.Draw(scene.players[i].blobs[b], bounds);
            }

            for (int i = 0; i < scene.monsters.Count; i++)
                camera.Draw(scene.monsters[i], bounds);
        }

        //Reset's moving platform locations.
        public void HandleReset()
        {
            // Moving platforms return to their start position with positive speeds and direction
            // 1; touch-started ones get direction 0 and wait to be touched again.
            for (int i = 0; i < scene.movingPlatforms.Count; i++)
            {
				scene.movingPlatforms[i].SetStartPosition();
                scene.movingPlatforms[i].rectangle.X = scene.movingPlatforms[i].startPosition.X;
                scene.movingPlatforms[i].rectangle.Y = scene.movingPlatforms[i].startPosition.Y;
                scene.movingPlatforms[i].speed.X = Math.Abs(scene.movingPlatforms[i].speed.X);
                scene.movingPlatforms[i].speed.Y = Math.Abs(scene.movingPlatforms[i].speed.Y);
                scene.movingPlatforms[i].direction = 1;

                if (scene.movingPlatforms[i].hasToBeTouching)
                {
                    scene.movingPlatforms[i].direction = 0;
                    scene.movingPlatforms[i].hasTouched = false;
                }
            }

            // Falling platforms go back to initY, or to endY for updowns that have one (endY not
            // -1), with all motion state cleared; touchfallers and falling hazards also re-arm.
            List<FallingPlatform> fallingPlatforms = scene.getFallingSprites();
            for (int i = 0; i < fallingPlatforms.Count; i++)
            {
                fallingPlatforms[i].rectangle.Y = fallingPlatforms[i].initY;

                if (fallingPlatforms[i] is UpDown && ((UpDown)fallingPlatforms[i]).endY != -1)
                    fallingPlatforms[i].rectangle.Y = ((UpDown)fallingPlatforms[i]).endY;

                fallingPlatforms[i].goingDown = false;
                fallingPlatforms[i].goingUp = false;
                fallingPlatforms[i].waiting = false;
                fallingPlatforms[i].fallSpeed = 0;
                fallingPlatforms[i].riseSpeed = 0;
                fallingPlatforms[i].downTime = 0;
                fallingPlatforms[i].actualSpeed.Y = 0;

                if (fallingPlatforms[i] is TouchFaller)
                {
                    ((TouchFaller)fallingPlatforms[i]).hasTouched = false;
                    ((TouchFaller)fallingPlatforms[i]).timer = 0;
                }

                if (fallingPlatforms[i] is FallingHazard)
                {
                    ((FallingHazard)fallingPlatforms[i]).activated = false;
                    ((FallingHazard)fallingPlatforms[i]).timer = 0;
                }
            }

            // Players get a safe period after a reset except on boss levels.
            for (int i = 0; i < scene.players.Count; i++)
            {
                if (!bossLevel)
                    scene.players[i].safePeriod = true;
                else
                    scene.players[i].safePeriod = false;
            }

            // Monsters return to respawnPosition facing direction 1 and reapply their type
            // settings; pacing and leaping ones first call RemoveSpriteEffects.
            for (int i = 0; i < scene.monsters.Count; i++)
            {
                scene.monsters[i].rectangle.X = scene.monsters[i].respawnPosition.X;
                scene.monsters[i].rectangle.Y = scene.monsters[i].respawnPosition.Y;
                scene.monsters[i].direction = 1;

                if (scene.monsters[i].currentType == Monster.MonsterType.Pace || scene.monsters[i].currentType == Monster.MonsterType.Leap)
                    scene.monsters[i].RemoveSpriteEffects();

                scene.monsters[i].SetType();
            }

            // Projectiles return to initPosition, which HandleSelection sets for placed ones.
            for (int i = 0; i < scene.projectiles.Count; i++)
            {
                scene.projectiles[i].rectangle.X = scene.projectiles[i].initPosition.X;
                scene.projectiles[i].rectangle.Y = scene.projectiles[i].initPosition.Y;
            }
		}
	}
}
