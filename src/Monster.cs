/*
 * Drives every enemy through one class whose MonsterType picks its hitbox, movement, jumping, hurt
 * rule and animation speed. InitTextures must run before construction, since the constructor reads
 * validTextures and the rhino code queues the two static boss sheets. The constructor applies
 * per-type sizes and speeds and then SetType. Each frame, Update handles death and animation rate
 * and steers flying types, then calls the base Creature update. The Walk and Jumping overrides
 * turn type-specific decisions into a signed walk scale and a jump flag for the base helpers. The
 * rhino boss carries the most state: a timed opening charge, charging at players ahead of it,
 * cooling down and decelerating, and a stun after hitting a wall. The butterfly reuses rhinoLives,
 * rhinoInvincible and rhinoStunTimer for its own speed and invincibility.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Platformer
{
    public sealed class Monster : Creature
    {
        public enum MonsterType
        {
            Pace,
            Leap,
            StillJump,
            Worm,
            Flying,
            Rhino,
            CockroachBoss,
            Cockroach,
            Butterfly
        }

        public enum HurtOn { Touch, Sides, None };
        /// <summary>
        /// Names slots 0 to 7 of validTextures; InitTextures fills slots 8 to 16 by literal index.
        /// </summary>
        public enum TextureIndex
        {
            Mantis,
            Spider,
            Worm,
            Flea,
            Slug,
            Millipede,
            Wasp,
            SpiderDanger
        }

        /// <summary>
        /// Selects the branch taken in the constructor, SetType, Walk, Jumping and Update, so
        /// changing it later also needs SetType to be called again.
        /// </summary>
        public MonsterType currentType;
        private Random r;
        /// <summary>
        /// Indices into the shared texture list, sized 17 by InitTextures; each constructed monster
        /// takes this array as its allowed textures.
        /// </summary>
        public static int[] validTextures;
        /// <summary>
        /// Kept as static references so RhinoWalk can queue the run and stun animations directly
        /// with QueueAnim.
        /// </summary>
        private static XTexture rhinoBossRun;
        private static XTexture rhinoBossStun;

        /// <summary>
        /// Set by SetType, and switched by RhinoWalk to None while the rhino is stunned and back to
        /// Sides when it recovers.
        /// </summary>
        public HurtOn hurtOn;
        /// <summary>
        /// Multiplied into the value passed to the base Walk. A value of 0 stops the monster and a
        /// negative value reverses it, so the cockroach's -1 with direction 1 walks left.
        /// </summary>
        public double speedScale = 0.3f;
        /// <summary>
        /// Sign of travel: 1 right, -1 left, 0 stand still. Walk multiplies it with speedScale.
        /// </summary>
        public int direction = 1;
        /// <summary>
        /// Read only in SetType, where it forces HurtOn.Touch whatever the type.
        /// </summary>
        public bool unkillable = false;
        /// <summary>
        /// Symmetric bound used by isWithinAggro: a player counts as close only when GetDistance
        /// lies strictly between -1100 and 1100.
        /// </summary>
        private float aggroDistance = 1100f;

        /// <summary>
        /// Milliseconds a leaper has spent on the floor. It wraps to 0 once it passes maxJumpTime,
        /// and Jumping only allows a jump while it is 0. At 16 ms per frame it reaches 512 after 32
        /// frames and then resets.
        /// </summary>
        private int jumpTimer = 0;
        private int maxJumpTime = 500;

        public bool climber = false;
        /// <summary>
        /// Consumed once by Update, which turns it into dead and clears it.
        /// </summary>
        public bool myJobHereIsDone = false;
        public bool isSpider = false;

        //leaper
        private bool hasPickedJumpDirection = false;

        //rhino
        private int rhinoAggroDist = 1024 + 512;
        /// <summary>
        /// The rhino counts as walking only while maxWalkSpeed equals this value exactly, so every
        /// path back to walking assigns it rather than computing it.
        /// </summary>
        private float rhinoWalkSpeed = 0.2f;
        /// <summary>
        /// Recomputed from rhinoLives on each non-stunned RhinoWalk call, so this starting value is
        /// overwritten.
        /// </summary>
        private float rhinoRunSpeed = 1.2f;

        /// <summary>
        /// Milliseconds counted during the opening charge; after 3000 the long opening aggro range
        /// is shortened.
        /// </summary>
        private int rhinoInitialChargeTimer = 0;
        private int rhinoInitialChargeMaxTime = 3000;
        public bool rhinoInitialCharge = true;

        /// <summary>
        /// Time spent at run speed with no player ahead; past 400 ms it starts deceleration.
        /// </summary>
        private float rhinoCoolTimer = 0;
        private float rhinoCoolMaxTimer = 400;
        /// <summary>
        /// Shared timer: RhinoWalk uses it to count the 2000 ms stun, and ButterflyLogic uses it to
        /// count the 2000 ms invincibility.
        /// </summary>
        public float rhinoStunTimer = 0;
        public float rhinoStunMaxTimer = 2000;
        public bool stunned = false;

        public bool rhinoInvincible = false;
        /// <summary>
        /// Also read by ButterflyLogic to pick the butterfly's top speed.
        /// </summary>
        public int rhinoLives = 3;

        /// <summary>
        /// Set when the rhino crashes into a wall; nothing in this class clears it.
        /// </summary>
        public bool shakeCamera = false;

        /// <summary>
        /// Incremented once per wall crash.
        /// </summary>
        public int rhinoStuns = 0;
        /// <summary>
        /// While true, RhinoWalk bleeds run speed down to walk speed.
        /// </summary>
        public bool rhinoDecel = false;

        public Monster() : base()
        {
        }

        public Monster(Point position, Point size, XTexture texture, MonsterType type, Random r) : base(position, size, texture)
        {
            this.r = r;
            this.currentType = type;
            this.allowedTextures = validTextures;
            // Default hitbox offsets; the Leap, Rhino, CockroachBoss and Butterfly branches below
            // replace them.
            this.collisionOffsets = new Rectangle(15, 15, -30, -30);

            if (type == MonsterType.Leap)
            {
                this.collisionOffsets = new Rectangle(20, 20, -40, -40);
            }
            else if (type == MonsterType.Rhino)
            {
                this.collisionOffsets = new Rectangle(50, 50, -80, -80);
                this.textureScale = 1.8f;
                // SnapToTexture is called after textureScale changes, so it runs with the enlarged
                // scale.
                this.SnapToTexture();

                // The rhino starts at walk speed with full speedScale, so it begins in the pacing
                // branch of RhinoWalk.
                this._maxWalkSpeed = rhinoWalkSpeed;
                this.maxWalkSpeed = rhinoWalkSpeed;
                this.speedScale = 1;
            }
            else if (type == MonsterType.CockroachBoss)
            {
                this.collisionOffsets = new Rectangle(50, 120, -100, -190);
                // The cockroach boss never walks: both its speed scale and its speed limits are
                // zero.
                this.speedScale = 0;
                this.maxWalkSpeed = 0;
                this._maxWalkSpeed = 0;
                this.textureScale = 1.8f;
                this.SnapToTexture();
                FlipTextureHorz();
            }
            else if (type == MonsterType.Cockroach)
            {
                // With the default direction of 1 this walks the cockroach left, and the flip
                // makes it face that way. JumpOnLedgeCockroach therefore only looks for ledges on
                // the left.
                this.speedScale = -1;
                this.FlipTextureHorz();
                this._maxJumpSpeed = 1;
                this.maxJumpSpeed = 1;
                this._maxWalkSpeed = 0.7f;
                this.maxWalkSpeed = 0.7f;
            }
            else if (type == MonsterType.Butterfly)
            {
                this.collisionOffsets = new Rectangle(50, 500, -100, -500);
                this.textureScale = 3;
                this.SnapToTexture();
            }

            this.layer = 0.4f;
            // Must come after currentType is assigned, because SetType switches on it.
            SetType();
        }

        /// <summary>
        /// Each block loads one sheet, appends it to the shared list and stores its new index
        /// (Count - 1 right after Add) in validTextures. The index passed into XTexture is the
        /// Count before the Add, so the two agree. Calling this again replaces validTextures and
        /// the static rhino sheets.
        /// </summary>
        public static void InitTextures(List<XTexture> list, ContentManager gameContent, String name)
        {
            Monster.validTextures = new int[17];

            XTexture mantis = new XTexture(gameContent.Load<Texture2D>("images/Monster/Mantis"), list.Count(), new Point(6, 5),
                29, 29, "images/Monster/Mantis", new Point(140,178));
            mantis.loop = false;
            mantis.fps = 60;
            list.Add(mantis);
            Monster.validTextures[(int)TextureIndex.Mantis] = list.Count - 1;

            XTexture spider = new XTexture(gameContent.Load<Texture2D>("images/Monster/Spider"), list.Count(), new Point(10, 3), 29,
                29, "images/Monster/Spider", new Point(155, 115));
            spider.free = true;
            list.Add(spider);
            Monster.validTextures[(int)TextureIndex.Spider] = list.Count - 1;

            XTexture flea = new XTexture(gameContent.Load<Texture2D>("images/Monster/Flea"), list.Count(), new Point(6, 5), 29, 29,
                "images/Monster/Flea", new Point(120,130));
            flea.loop = false;
            flea.fps = 80;
            list.Add(flea);
            Monster.validTextures[(int)TextureIndex.Flea] = list.Count - 1;

            XTexture slug = new XTexture(gameContent.Load<Texture2D>("images/Monster/Slug"), list.Count(), new Point(2, 1), 1, 1,
                "images/Monster/Slug", new Point(136,96));
            slug.free = true;
            slug.fps = 4;
            list.Add(slug);
            Monster.validTextures[(int)TextureIndex.Slug] = list.Count - 1;

            XTexture wasp = new XTexture(gameContent.Load<Texture2D>("images/Monster/Wasp"), list.Count(), new Point(5, 3), 14, 14,
                "images/Monster/Wasp", new Point(125,135));
            wasp.free = true;
            list.Add(wasp);
            Monster.validTextures[(int)TextureIndex.Wasp] = list.Count - 1;

            XTexture spidDanger = new XTexture(gameContent.Load<Texture2D>("images/Monster/SpiderDanger"), list.Count(), new Point(10, 3), 29,
                29, "images/Monster/SpiderDanger", new Point(155, 115));
            spidDanger.free = true;
            list.Add(spidDanger);
            Monster.validTextures[(int)TextureIndex.SpiderDanger] = list.Count - 1;

            XTexture fleaDanger = new XTexture(gameContent.Load<Texture2D>("images/Monster/FleaDanger"), list.Count(), new Point(6, 5), 29, 29,
                "images/Monster/FleaDanger", new Point(120, 130));
            fleaDanger.loop = false;
            fleaDanger.fps = 80;
            list.Add(fleaDanger);
            Monster.validTextures[8] = list.Count - 1;

            XTexture slugDanger = new XTexture(gameContent.Load<Texture2D>("images/Monster/SlugDanger"), list.Count(), new Point(2, 1), 1, 1,
                "images/Monster/SlugDanger", new Point(136, 96));
            slugDanger.free = true;
            slugDanger.fps = 4;
            list.Add(slugDanger);
            Monster.validTextures[9] = list.Count - 1;

            XTexture waspDanger = new XTexture(gameContent.Load<Texture2D>("images/Monster/WaspDanger"), list.Count(), new Point(5, 3), 14, 14,
                "images/Monster/WaspDanger", new Point(125, 135));
            waspDanger.free = true;
            list.Add(waspDanger);
            Monster.validTextures[10] = list.Count - 1;

            XTexture mosquito = new XTexture(gameContent.Load<Texture2D>("images/Monster/Mosquito"), list.Count, new Point(10, 2), 19, 19,
                "images/Monster/Mosquito", new Point(90,160));
            mosquito.free = true;
            list.Add(mosquito);
            Monster.validTextures[11] = list.Count - 1;

            rhinoBossRun = new XTexture(gameContent.Load<Texture2D>("images/Monster/BossBeetle_Run"), list.Count, new Point(6, 5), 29, 29, 
                "images/Monster/BossBeetle_Run", new Point(430,305));
            rhinoBossRun.free = true;
            list.Add(rhinoBossRun);
            Monster.validTextures[12] = list.Count - 1;

            rhinoBossStun = new XTexture(gameContent.Load<Texture2D>("images/Monster/BossBeetle_Stun"), list.Count, new Point(5, 4), 19, 19, 
                "images/Monster/BossBeetle_Stun", new Point(430,305));
            rhinoBossStun.free = true;
            rhinoBossStun.holdFrame = 9;
            list.Add(rhinoBossStun);
            Monster.validTextures[13] = list.Count - 1;

            XTexture cockroach = new XTexture(gameContent.Load<Texture2D>("images/Monster/Cockroach"), list.Count, new Point(5, 4), 19, 19,
                "images/Monster/Cockroach", new Point(195,134));
            cockroach.free = true;
            list.Add(cockroach);
            Monster.validTextures[14] = list.Count - 1;

            XTexture cockroachBoss = new XTexture(gameContent.Load<Texture2D>("images/Monster/BossCockroach"), list.Count, new Point(5, 4), 19, 19,
                "images/Monster/BossCockroach", new Point(460,360));
            cockroachBoss.free = true;
            list.Add(cockroachBoss);
            Monster.validTextures[15] = list.Count - 1;

            XTexture butterfly = new XTexture(gameContent.Load<Texture2D>("images/Monster/Butterfly"), list.Count, new Point(5, 4), 19, 19,
                "images/Monster/Butterfly", new Point(240, 270));
            butterfly.free = true;
            list.Add(butterfly);
            Monster.validTextures[16] = list.Count - 1;
        }

        public void SetType()
        {
            // Unkillable monsters hurt on any touch and skip the flying setup below.
            if (unkillable)
            {
                this.hurtOn = HurtOn.Touch;
                return;
            }

            switch (currentType)
            {
                case MonsterType.Pace:
                    this.hurtOn = HurtOn.Sides;
                    break;
                case MonsterType.Cockroach:
                    this.hurtOn = HurtOn.Sides;
                    break;
                case MonsterType.CockroachBoss:
                    this.hurtOn = HurtOn.Sides;
                    break;
                case MonsterType.Rhino:
                    this.hurtOn = HurtOn.Sides;
                    break;
                case MonsterType.Worm:
                    this.hurtOn = HurtOn.Sides;
                    break;
                case MonsterType.Leap:
                    this.hurtOn = HurtOn.Sides;
                    break;
                case MonsterType.StillJump:
                    this.hurtOn = HurtOn.Touch;
                    break;
                // Flying monsters move in ghost mode, gaining 0.04 per update up to 0.85 and
                // losing 0.01 per update when they have no target.
                case MonsterType.Flying:
                    this.hurtOn = HurtOn.Sides;
                    this.ghost = true;
                    this.ghostRate = 0.04f;
                    this.maxGhostSpeed = 0.85f;
                    this.ghostFricRate = 0.01f;
                    break;
                // The butterfly accelerates slowly; its 0.1 cap is replaced every frame by
                // ButterflyLogic.
                case MonsterType.Butterfly:
                    this.hurtOn = HurtOn.Sides;
                    this.ghost = true;
                    this.ghostRate = 0.01f;
                    this.maxGhostSpeed = 0.1f;
                    this.ghostFricRate = 0.01f;
                    break;
            }
        }

        private void ClimbOnWall()
        {
            // Only solid walls count; another creature beside the monster neither starts nor holds
            // a climb.
            if ((_isTouchingWallOnRight && !(this.rightWall is Creature)) || (_isTouchingWallOnLeft && !(this.leftWall is Creature)))
            {
                // Cancels falling and ramps climbSpeed up by climbRate per call, capped at
                // maxClimbSpeed. Leaving the wall drops climbSpeed straight to 0.
                this.fallSpeed = 0;
                this.climbSpeed += this.climbRate;

                if (this.climbSpeed > this.maxClimbSpeed)
                {
                    this.climbSpeed = this.maxClimbSpeed;
                }
            }
            else
            {
                this.climbSpeed = 0;
            }
        }

        private void JumpOnLedgeCockroach(List<Sprite> sprites, SoundBank soundbank)
        {
            // Any sprite reporting a ledge on the left triggers a jump, because the cockroach
            // walks left.
            bool jump = false;
            for (int i = 0; i < sprites.Count; ++i)
            {
                if (sprites[i].isLedgeOnLeft(this))
                {
                    jump = true;
                    break;
                }
            }

            // Only jumps while standing on exactly one floor, so it does not jump while still
            // straddling two floor pieces.
            if (jump && this.floors.Count == 1)
            {
                Jump(null, this.maxJumpSpeed);
            }
        }

        private void TurnOnLedge(List<Sprite> sprites)
        {
            bool ledgeOnLeft = false;
            bool ledgeOnRight = false;
            // Counts floors that are not creatures, so standing on another monster is not treated
            // as ground.
            int falseF = 0;
            for(int i = 0; i < this.floors.Count; ++i)
            {
                if (!(floors[i] is Creature))
                {
                    falseF += 1;
                }
            }

            // Creatures are ignored as ledge sources. When different sprites report ledges on both
            // sides, the right-hand ledge wins below.
            for (int i = 0; i < sprites.Count; ++i)
            {
                if (!(sprites[i] is Creature))
                {
                    if (sprites[i].isLedgeOnRight(this))
                    {
                        ledgeOnRight = true;
                    }
                    else if (sprites[i].isLedgeOnLeft(this))
                    {
                        ledgeOnLeft = true;
                    }
                }
            }

            // Turning happens only when exactly one solid floor is underfoot, so the monster does
            // not turn where two floor pieces meet.
            if (falseF == 1)
            {
                if (ledgeOnRight)
                {
                    // A worm can only turn while its frame is 8 or lower. Otherwise it stops by
                    // zeroing speedScale.
                    if ((currentType == MonsterType.Worm && frame <= 8) || currentType != MonsterType.Worm)
                    {
                        this.direction = -1;
                        this.TurnLeft();
                    }
                    else
                    {
                        this.speedScale = 0;
                    }
                }
                else if (ledgeOnLeft)
                {
                    if ((currentType == MonsterType.Worm && frame <= 8) || currentType != MonsterType.Worm)
                    {
                        this.direction = 1;
                        this.TurnRight();
                    }
                    else
                    {
                        this.speedScale = 0;
                    }
                }
            }
        }

        private bool JumpOnPlayerAbove(List<Player> players)
        {
            for (int i = 0; i < players.Count; ++i)
            {
                // True when a player's bottom edge is more than one monster height above the
                // monster's top and IsBetweenLeftAndRight holds. Example: with the monster at Y
                // 500 and height 100, the player's bottom must be above 400.
                if (players[i].GetCollisionRectangle().Y + players[i].GetCollisionRectangle().Height <
                    this.GetCollisionRectangle().Y - this.GetCollisionRectangle().Height && IsBetweenLeftAndRight(players[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private void TurnOnWall()
        {
            // The right wall is checked first, and walls that are creatures are ignored.
            if (this._isTouchingWallOnRight && !(this.rightWall is Creature))
            {
                this.direction = -1;
                this.TurnLeft();
            }
            else if (this._isTouchingWallOnLeft && !(this.leftWall is Creature))
            {
                this.direction = 1;
                this.TurnRight();
            }
        }

        private bool isWithinAggro(Player sprite)
        {
            // Players in ghost mode never draw aggro.
            if (sprite.ghost)
            {
                return false;
            }

            // Both bounds are checked because GetDistance may be negative; with aggroDistance
            // 1100, values from -1099.x to 1099.x pass.
            double distance = GetDistance(sprite, this);

            if (distance > -this.aggroDistance && distance < this.aggroDistance)
            {
                return true;
            }

            return false;
        }

        private bool isWithinAggro(List<Player> sprites)
        {
            for (int i = 0; i < sprites.Count; ++i)
            {
                if (isWithinAggro(sprites[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first in-range player clearly to the right or left sets the direction and marks the
        /// leap as aimed. A player that overlaps horizontally changes nothing. An out-of-range
        /// player sets direction to 0, which a later in-range player can still override.
        /// </summary>
        private void Follow(List<Player> sprites)
        {
            for (int i = 0; i < sprites.Count; ++i)
            {
                if (isWithinAggro(sprites[i]))
                {
                    if (sprites[i].GetCollisionRectangle().X > this.GetCollisionRectangle().X + this.GetCollisionRectangle().Width)
                    {
                        this.TurnRight();
                        this.direction = 1;
                        this.hasPickedJumpDirection = true;
                        return;
                    }
                    else if (sprites[i].GetCollisionRectangle().X + sprites[i].GetCollisionRectangle().Width < this.GetCollisionRectangle().X)
                    {
                        this.TurnLeft();
                        this.direction = -1;
                        this.hasPickedJumpDirection = true;
                        return;
                    }
                }
                else
                {
                    this.direction = 0;
                }
            }
        }

        private void ButterflyLogic(List<Player> players, GameTime gameTime)
        {
            // The top speed depends on player count and remaining lives: 0.36, 0.33 and 0.30 for
            // one player, and 0.05 less each with more players. Any other lives value keeps the
            // previous cap.
            if (players.Count == 1)
            {
                switch (rhinoLives)
                {
                    case 3:
                        maxGhostSpeed = 0.36f;
                        break;

                    case 2:
                        maxGhostSpeed = 0.33f;
                        break;

                    case 1:
                        maxGhostSpeed = 0.30f;
                        break;
                }
            }
            else
            {
                switch (rhinoLives)
                {
                    case 3:
                        maxGhostSpeed = 0.31f;
                        break;

                    case 2:
                        maxGhostSpeed = 0.28f;
                        break;

                    case 1:
                        maxGhostSpeed = 0.25f;
                        break;
                }
            }

 
            // jumpSpeed only ever grows here, by ghostRate per update. The cap is doubled while
            // invincible, so with one player and 3 lives it can reach 0.72 instead of 0.36.
            if (rhinoInvincible)
            {
                this.jumpSpeed += ghostRate;
                if (this.jumpSpeed > this.maxGhostSpeed * 2)
                {
                    this.jumpSpeed = this.maxGhostSpeed * 2;
                }
            }
            else
            {
                this.jumpSpeed += ghostRate;
                if (this.jumpSpeed > this.maxGhostSpeed)
                {
                    this.jumpSpeed = this.maxGhostSpeed;
                }
            }

            // Invincibility lasts until rhinoStunTimer passes rhinoStunMaxTimer (2000 ms), after
            // which the timer and flag reset.
            if (rhinoInvincible)
            {
                this.rhinoStunTimer += gameTime.ElapsedGameTime.Milliseconds;
                if(rhinoStunTimer > rhinoStunMaxTimer)
                {
                    rhinoStunTimer = 0;
                    rhinoInvincible = false;
                }
            }
        }

        private void Flying(List<Player> players)
        {
            float ghostDirectionX = 0;
            float ghostDirectionY = 0;

            // Each in-range player overwrites the chosen direction, so the last one in the list
            // wins. Centres that line up on an axis leave that axis at 0.
            for (int i = 0; i < players.Count; ++i)
            {
                if (isWithinAggro(players[i]))
                {
                    if (players[i].GetCollisionRectangle().X + players[i].GetCollisionRectangle().Width / 2 >
                        this.GetCollisionRectangle().X + this.GetCollisionRectangle().Width / 2)
                    {
                        this.TurnRight();
                        ghostDirectionX = 1;
                    }
                    else if (players[i].GetCollisionRectangle().X + players[i].GetCollisionRectangle().Width / 2 <
                        this.GetCollisionRectangle().X + this.GetCollisionRectangle().Width / 2)
                    {
                        this.TurnLeft();
                        ghostDirectionX = -1;
                    }

                    // A player lower on screen gives -1 and a higher player gives +1, so a
                    // positive jumpSpeed means rising.
                    if (players[i].GetCollisionRectangle().Y + players[i].GetCollisionRectangle().Height / 2 >
                        this.GetCollisionRectangle().Y + this.GetCollisionRectangle().Height / 2)
                    {
                        ghostDirectionY = -1;
                    }
                    else if (players[i].GetCollisionRectangle().Y + players[i].GetCollisionRectangle().Height / 2 <
                        this.GetCollisionRectangle().Y + this.GetCollisionRectangle().Height / 2)
                    {
                        ghostDirectionY = 1;
                    }
                }
            }

            // Speed moves by ghostRate toward the chosen side up to maxGhostSpeed. With no target,
            // friction pulls it toward zero and clamps rather than overshooting: 0.005 minus 0.01
            // becomes 0.
            if (ghostDirectionX < 0)
            {
                this.speed -= this.ghostRate;
                if (this.speed < -this.maxGhostSpeed)
                {
                    this.speed = -this.maxGhostSpeed;
                }
            }
            else if (ghostDirectionX > 0)
            {
                this.speed += this.ghostRate;
                if (this.speed > this.maxGhostSpeed)
                {
                    this.speed = this.maxGhostSpeed;
                }
            }
            else
            {
                if (this.speed > 0)
                {
                    this.speed -= this.ghostFricRate;
                    if (this.speed < 0)
                    {
                        this.speed = 0;
                    }
                }
                else if (this.speed < 0)
                {
                    this.speed += this.ghostFricRate;
                    if (this.speed > 0)
                    {
                        this.speed = 0;
                    }
                }
            }

            if (ghostDirectionY < 0)
            {
                this.jumpSpeed -= this.ghostRate;
                if (this.jumpSpeed < -this.maxGhostSpeed)
                {
                    this.jumpSpeed = -this.maxGhostSpeed;
                }
            }
            else if (ghostDirectionY > 0)
            {
                this.jumpSpeed += this.ghostRate;
                if (this.jumpSpeed > this.maxGhostSpeed)
                {
                    this.jumpSpeed = this.maxGhostSpeed;
                }
            }
            else
            {
                if (this.jumpSpeed > 0)
                {
                    this.jumpSpeed -= this.ghostFricRate;
                    if (this.jumpSpeed < 0)
                    {
                        this.jumpSpeed = 0;
                    }
                }
                else if (this.jumpSpeed < 0)
                {
                    this.jumpSpeed += this.ghostFricRate;
                    if (this.jumpSpeed > 0)
                    {
                        this.jumpSpeed = 0;
                    }
                }
            }
        }

        private void RhinoWalk(List<Sprite> sprites, List<Player> players, 
            GameTime gameTime, SoundBank soundBank)
        {
            // The opening charge uses a 1536 range. After 3000 ms it switches to 768, so the rhino
            // must get much closer later.
            if (rhinoInitialCharge)
            {
                this.rhinoInitialChargeTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (rhinoInitialChargeTimer > rhinoInitialChargeMaxTime)
                {
                    rhinoInitialCharge = false;
                    rhinoAggroDist = 512 + 256;
                }
            }

            if(!stunned)
            {
                // Fewer lives mean a faster charge: 1.2, 1.5, then 1.8.
                switch(this.rhinoLives)
                {
                    case 3:
                        this.rhinoRunSpeed = 1.2f;
                        break;
                    case 2:
                        this.rhinoRunSpeed = 1.5f;
                        break;
                    case 1:
                        this.rhinoRunSpeed = 1.8f;
                        break;
                }
            }

            if (stunned)
            {
                this.rhinoStunTimer += gameTime.ElapsedGameTime.Milliseconds;
                // On recovery the rhino returns to walk speed, resets its timers, runs again with
                // harmful sides, and reverses its direction and artwork so it walks away from the
                // wall.
                if (this.rhinoStunTimer > this.rhinoStunMaxTimer)
                {
                    this.stunned = false;
                    this.maxWalkSpeed = this.rhinoWalkSpeed;
                    this._maxWalkSpeed = this.rhinoWalkSpeed;
                    this.rhinoStunTimer = 0;
                    this.rhinoCoolTimer = 0;
                    this.rhinoInvincible = false;

                    QueueAnim(rhinoBossRun);
                    speedScale = 1;
                    hurtOn = HurtOn.Sides;

                    direction *= -1;

                    this.FlipTextureHorz();
                }
            }
            else if (!stunned)
            {
                Player player = null;
                for (int i = 0; i < players.Count; ++i)
                {
                    // Compares the rhino's leading edge with the player's near edge. Facing right
                    // with its right edge at 1000, a player whose left edge is at 1500 gives 500,
                    // which is within 768, so the rhino charges. A gap of 0 also counts.
                    int playerX = 0;
                    int rhinoX = 0;
                    if(this.IsFacingRight())
                    {
                        playerX = players[i].rectangle.X;
                        rhinoX = rectangle.X + rectangle.Width;
                    }
                    else if(this.IsFacingLeft())
                    {
                        playerX = players[i].rectangle.X + players[i].rectangle.Width;
                        rhinoX = rectangle.X;
                    }

                    if(this.IsFacingRight() && playerX - rhinoX <= rhinoAggroDist && playerX - rhinoX >= 0)
                    {
                        player = players[i];
                        this._maxWalkSpeed = rhinoRunSpeed;
                        this.maxWalkSpeed = rhinoRunSpeed;
                        break;
                    }
                    else if(this.IsFacingLeft() && playerX - rhinoX >= -rhinoAggroDist && playerX - rhinoX <= 0)
                    {
                        player = players[i];
                        this._maxWalkSpeed = rhinoRunSpeed;
                        this.maxWalkSpeed = rhinoRunSpeed;
                        break;
                    }
                }

                if(player == null)
                {
                    // The cooldown only runs while at full run speed with no player ahead. Once it
                    // passes 400 ms it starts deceleration and restarts.
                    if(this.maxWalkSpeed == rhinoRunSpeed)
                    {
                        rhinoCoolTimer += gameTime.ElapsedGameTime.Milliseconds;
                        if (rhinoCoolTimer > rhinoCoolMaxTimer)
                        {
                            this.rhinoCoolTimer = 0;
                            this.rhinoDecel = true;
                        }
                    }
                }
            }

            if(this.rhinoDecel)
            {
                if (this.maxWalkSpeed > rhinoWalkSpeed)
                {
                    // Loses 0.002 per millisecond, or 0.032 over a 16 ms frame. Going from 1.2 to
                    // 0.2 takes about 32 such frames.
                    this._maxWalkSpeed -= gameTime.ElapsedGameTime.Milliseconds * 0.002;
                    this.maxWalkSpeed = this._maxWalkSpeed;

                    if (this.maxWalkSpeed < rhinoWalkSpeed)
                    {
                        // Clamps to rhinoWalkSpeed exactly, because the walking test below uses
                        // exact equality.
                        this._maxWalkSpeed = rhinoWalkSpeed;
                        this.maxWalkSpeed = rhinoWalkSpeed;
                        this.rhinoDecel = false;
                    }
                }
            }

            // At walk speed the rhino paces like other walkers. At any higher speed, including
            // while decelerating, a wall crash is checked instead.
            if (this.maxWalkSpeed == rhinoWalkSpeed)
            {
                TurnOnLedge(sprites);
                TurnOnWall();
            }
            else if(!stunned)
            {
                // A right-wall crash only counts once the opening charge is over and the rhino is
                // on the floor. A left-wall crash needs only left facing and a wall that is not a
                // creature.
                if((!rhinoInitialCharge && _isTouchingFloor && _isTouchingWallOnRight && IsFacingRight() && !(this.rightWall is Creature))
                    || (_isTouchingWallOnLeft && IsFacingLeft() && !(this.leftWall is Creature)))
                {
                    soundBank.PlayCue(Library.Sprite.SoundEffects.bwv_impact_crash_metal_02);
                    // The crash stuns the rhino, makes it harmless, stops it, flags a camera shake
                    // and knocks it back opposite its facing at run speed. The upward push is a
                    // quarter of maxSkipUpSpeed, which Update ties to maxJumpSpeed.
                    this.stunned = true;
                    QueueAnim(rhinoBossStun);
                    this.hurtOn = Monster.HurtOn.None;
                    this.speedScale = 0;
                    this.shakeCamera = true;

                    this.speed = 0;

                    if (this.IsFacingRight())
                    {
                        Skip(-rhinoRunSpeed, this.maxSkipUpSpeed / 4);
                    }
                    else
                    {
                        Skip(rhinoRunSpeed, this.maxSkipUpSpeed / 4);
                    }

                    this.rhinoStuns++;
                }
            }
        }

        private void SetRhinoFPS()
        {
            if (!stunned)
            {
                // Animation rate follows speed: walk 0.2 gives 40 fps, and a 1.8 charge gives 360.
                // A stunned rhino uses a fixed 80.
                texture.fps = (int)(maxWalkSpeed * 200);
            }
            else
            {
                texture.fps = 80;
            }
        }

        public bool IsFacingRight()
        {
            // Facing comes only from the horizontal flip; an unflipped sprite counts as facing
            // right.
            if (this.spriteEffects == SpriteEffects.FlipHorizontally)
            {
                return false;
            }

            return true;
        }

        public bool IsFacingLeft()
        {
            if (this.spriteEffects == SpriteEffects.FlipHorizontally)
            {
                return true;
            }

            return false;
        }
        
        public override void Walk(ref Level.allSprites scene, GameTime gameTime, SoundBank soundbank)
        {
            // Only the worm branch changes scale; every other type walks at speedScale times
            // direction.
            double scale = 1;
            switch (currentType)
            {
                case MonsterType.Pace:
                    if (!climber)
                    {
                        TurnOnLedge(scene.sprites);
                    }

                    if (climber)
                        ClimbOnWall();
                    else
                        TurnOnWall();

                    break;
                case MonsterType.Cockroach:
                    JumpOnLedgeCockroach(scene.sprites, soundbank);
                    break;

                case MonsterType.Rhino:
                    RhinoWalk(scene.sprites, scene.players, gameTime, soundbank);
                    break;

                case MonsterType.Worm:
                    TurnOnLedge(scene.sprites);
                    TurnOnWall();
                    if (frame > 8) { }
                    else
                    {
                        // While frame is 8 or lower the worm crawls at a quarter of its speed.
                        scale /= 4;
                    }
                    break;

                case MonsterType.Leap:
                    // A leaper picks its heading from players only while airborne. On the ground
                    // before aiming it stands still, and landing clears the aim for the next jump.
                    if (!hasPickedJumpDirection)
                    {
                        if (!_isTouchingFloor)
                            Follow(scene.players);
                        else
                            this.direction = 0;
                    }
                    else if (_isTouchingFloor)
                    {
                        hasPickedJumpDirection = false;
                    }

                    // While grounded, the leap timer advances and the animation is held on its
                    // first frame.
                    if (_isTouchingFloor)
                        UpdateJumpTimer(gameTime);

                    break;
                case MonsterType.StillJump:
                    this.direction = 0;
                    break;
                case MonsterType.Flying:
                    break;

                case MonsterType.Butterfly:
                    
                    break;
            }

            Walk(speedScale * scale * direction, this.maxWalkSpeed);
        }

        private void UpdateJumpTimer(GameTime gameTime)
        {
            // Freezes the animation at frame 0. Jumping sets free back to true when it decides to
            // jump.
            this.texture.free = false;
            frame = 0;
            this.jumpTimer += gameTime.ElapsedGameTime.Milliseconds;
            if (this.jumpTimer > maxJumpTime)
            {
                this.jumpTimer = 0;
            }
        }

        protected override void Jumping(List<Player> players, GameTime gametime, SoundBank soundbank)
        {
            bool jump = false;
            switch (this.currentType)
            {
                case MonsterType.Pace:
                    break;

                case MonsterType.Rhino: 
                    break;

                case MonsterType.Worm:
                    break;

                case MonsterType.Leap:
                    // A leaper wants to jump every time, and is then vetoed below while jumpTimer
                    // is non-zero or no player is within aggro range.
                    if (!jump)
                    {
                        jump = true;
                    }

                    if (this.jumpTimer > 0 || !isWithinAggro(players))
                    {
                        jump = false;
                    }

                    if (jump)
                        this.texture.free = true;
                    break;
                case MonsterType.StillJump:
                    // A still jumper only jumps at a player well above it. Only the Leap branch of
                    // Walk advances jumpTimer, so for this type the timer check leaves the jump
                    // allowed.
                    if (!jump)
                    {
                        jump = JumpOnPlayerAbove(players);
                    }

                    if (this.jumpTimer > 0)
                    {
                        jump = false;
                    }

                    // Restarts the animation from frame 0 and lets it play as the jump begins.
                    if (jump)
                    {
                        this.frame = 0;
                        this.texture.free = true;
                    }
                    break;
                case MonsterType.Flying:
                    break;

                case MonsterType.Butterfly:
                    
                    break;
            }

            // Types without a branch, and those vetoed above, pass false here.
            Jumping(jump, gametime, soundbank);
        }

        public override void Update(GameTime gameTime, ref Level.allSprites scene, 
            Rectangle window, SoundBank soundbank)
        {
            // Knockback limits follow the jump strength, so the rhino's Skip on a crash scales
            // with maxJumpSpeed.
            this.maxSkipUpSpeed = maxJumpSpeed;
            this.maxSkipSideSpeed = maxJumpSpeed;
            if (myJobHereIsDone)
            {
                this.dead = true;
                myJobHereIsDone = false;
            }

            // A dead monster holds its first frame and has its applied speed zeroed before the
            // base update runs.
            if (this.dead)
            {
                this.frame = 0;
                this.actualSpeed = new Point(0, 0);
            }
            if (currentType == MonsterType.Pace && this.texture.name.Equals("images/Monster/Spider")) 
            {
                // The pacing spider animates in step with its speedScale: the default 0.3 gives 30
                // fps.
                this.texture.fps = (int)(this.speedScale * 100);
            }
            else if(this.currentType == MonsterType.Rhino)
            {
                SetRhinoFPS();
            }

            // Flying types steer before the base update. A dead one drops ghost mode.
            if (currentType == MonsterType.Flying)
            {
                if (!dead)
                    Flying(scene.players);
                else
                    this.ghost = false;
            }
            else if(currentType == MonsterType.Butterfly)
            {
                if (!dead)
                    ButterflyLogic(scene.players, gameTime);
                else
                    this.ghost = false;
            }

            base.Update(gameTime, ref scene, window, soundbank);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // A dead monster is still drawn during its safe period and hidden afterwards.
            if (!dead || this.safePeriod)
            {
                base.Draw(spriteBatch);
            }
        }
    }
}
