/*
 * Gives players and monsters their movement physics. Each Update first resolves collisions against
 * the scene, pushing the rectangle out of overlaps and recording floor, roof and wall contacts. It
 * then applies contact damage through Hurt, calls the virtual Walk, takes on moving-platform
 * motion, adds gravity in Falling and handles jumps. Finally it turns the summed velocities, in
 * pixels per millisecond, into whole-pixel moves. Horizontal velocity is speed + skipSpeed +
 * platformSpeedX; vertical is fallSpeed - jumpSpeed - climbSpeed, with positive meaning down. The
 * _max* fields keep base limits that AdjustForInfection scales into the working max* limits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Platformer
{
    public class Creature : Sprite
    {
        /// <summary>
        /// Snapshot of the collision rectangle taken once at the start of SetCollisionStatus. Every
        /// test in that pass uses this snapshot, so a push made for one sprite doesn't change the
        /// depths measured for the next.
        /// </summary>
        private Rectangle _col;
        private List<Sprite> _list;
        public double speed = 0.0;
        protected double walkRate = 0.02;
        protected double minWalkSpeed = 0.08;
        protected double minSlideSpeed = 0.01;
        private double slipRate = 0.008;
        private double stickRate = 0.02;
        protected double climbSpeed = 0.0;
        protected double climbRate = 0.02;
        protected double maxClimbSpeed = 0.45;
        public bool ghost = false, dead = false;
        protected double ghostRate = 0.03;
        public double maxGhostSpeed = 1.8;
        public double ghostFricRate = 0.02;
        protected double runRate = 0.07;
        public double skipSpeed = 0.0;
        protected double fallSpeed = 0.0;
        protected double jumpSpeed = 0.0;
        protected double fallRate = 0.06;
        protected double maxFallSpeed = 5.0;
        protected double jumpRate = 0.02;
        protected double skipRate = 0.04;
        protected double slideRate = 0.01;
        protected double maxSlideSpeed = 0.4;
        protected Boolean thumbLeft = false, thumbRight = false;
        public Boolean jumpedTwice = false;
        public Boolean jumpedOnce = false;
        public bool noFall = false;
        /// <summary>
        /// Velocities are multiplied by the elapsed milliseconds in Update, whereas rates such as
        /// walkRate and fallRate are added once per call no matter how long the frame was.
        /// </summary>
        public double _maxWalkSpeed = 0.45; // in pixels per milliseconds
        public double _maxRunSpeed = 1.1;
        public double _maxJumpSpeed = 1.4;
        public double _maxSkipSideSpeed = 1.2;
        public double _maxSkipUpSpeed = 1.4;
        /// <summary>
        /// Working limits that gameplay reads; AdjustForInfection rebuilds them from the _max* base
        /// values.
        /// </summary>
        public double maxWalkSpeed = 0.45; // in pixels per milliseconds
        public double maxRunSpeed = 1.1;
        public double maxJumpSpeed = 1.4;
        public double maxSkipSideSpeed = 1.2;
        public double maxSkipUpSpeed = 1.4;
        protected bool _isTouchingFloor = false;
        public Sprite floor = null;
        protected bool _isTouchingRoof = false;
        public Sprite roof = null;
        protected bool _isTouchingWallOnLeft = false;
        public Sprite leftWall = null;
        protected bool _isTouchingWallOnRight = false;
        public Sprite rightWall = null;
        protected bool _isTouchingWallOnLeftSlide = false;
        Sprite leftWallSlide = null;
        protected bool _isTouchingWallOnRightSlide = false;
        Sprite rightWallSlide = null;
        bool _wasTouchingFloor = false;
        public Point respawnPosition;
        /// <summary>
        /// At most three floors are accepted per collision pass, which matches this starting
        /// capacity; Sproingy and Platforming look up this list.
        /// </summary>
        public List<Sprite> floors = new List<Sprite>(3);
        public bool forceJump = false;
        public bool forceJumpAnimation = false;
        public double forceJumpSpeed = 0.0;
        /// <summary>
        /// Grace period after walking off a ledge: while fallenOffLedge is set and this timer is at
        /// most 200 ms, a jump still counts as a ground jump.
        /// </summary>
        public int fallOffLedgeTimer = 0;
        public int maxFallOffLedgeTime = 200;
        public bool fallenOffLedge = false;
        /// <summary>
        /// Y at which the current first jump began. A mid-air jump needs rectangle.Y at or above
        /// this height (smaller Y), and the springboard cutoff measures height from it.
        /// </summary>
        int singleJumpY = 0;
        public double sproingyPower = 0.0;
        /// <summary>
        /// Horizontal velocity taken from a moving platform or belt; it is added to speed and
        /// skipSpeed when the X move is computed.
        /// </summary>
        public float platformSpeedX = 0.0f;

        public Creature()
            : base()
        {

        }
        public Creature(Point position, Point size, XTexture texture)
            : base(position, size, texture, false)
        {
            respawnPosition = position;
        }
        /// <summary>
        /// The ratio is halved, then each working limit becomes its base plus _maxWalkSpeed times
        /// that half. A ratio of 1.0 gives maxWalkSpeed 0.45 + 0.225 = 0.675 and maxRunSpeed 1.1 +
        /// 0.225 = 1.325. The base values are never changed, so repeated calls don't compound.
        /// </summary>
        public void AdjustForInfection(double infectionRatio)
        {
            infectionRatio /= 2.0;
            maxWalkSpeed = _maxWalkSpeed + _maxWalkSpeed * infectionRatio;
            maxRunSpeed = _maxRunSpeed + _maxWalkSpeed * infectionRatio;
            maxJumpSpeed = _maxJumpSpeed + _maxWalkSpeed * infectionRatio;
            maxSkipSideSpeed = _maxSkipSideSpeed + _maxWalkSpeed * infectionRatio;
            maxSkipUpSpeed = _maxSkipUpSpeed + _maxWalkSpeed * infectionRatio;
        }
        /// <summary>
        /// Returns true for dead creatures and for monster-monster or player-player pairs. Such
        /// sprites are skipped during collision, and in Falling they don't count as solid floor.
        /// </summary>
        private bool NoCollisionResponse(Sprite sprite)
        {
            if ((sprite is Creature && ((Creature)sprite).dead) || (this is Monster && sprite is Monster) || (this is Player && sprite is Player))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Clears every contact flag and reference, then measures four penetration depths against
        /// each candidate sprite, where -1 means no contact. Only the shallowest axis is resolved:
        /// floor 3 and left wall 10 mean the floor wins, the rectangle rises 3 pixels and the wall
        /// test fails because 10 &gt; 3. Equal depths pass both tests.
        /// </summary>
        private void SetCollisionStatus(ref Level.allSprites scene)
        {
            _isTouchingFloor = false;
            _isTouchingRoof = false;
            _isTouchingWallOnLeft = false;
            _isTouchingWallOnRight = false;
            _isTouchingWallOnLeftSlide = false;
            _isTouchingWallOnRightSlide = false;
            roof = null;
            leftWall = null;
            rightWall = null;
            floor = null;
            leftWallSlide = null;
            rightWallSlide = null;
            floors.Clear();

            _col = GetCollisionRectangle();

            // all in game if player, else only floors
            if (this is Player)
                _list = scene.getAllSprites();
            else
                _list = scene.getMonsterFloorSprites();

            double touchingFloorY = 0;
            double touchingRoofY = 0;
            double touchingWallOnLeftX = 0;
            double touchingWallOnRightX = 0;
                
            for (int c = 0; c < _list.Count; c++)
            {
                if (_list[c] != this)
                {
                    if(!NoCollisionResponse(_list[c]))
                    {
                        touchingFloorY = _list[c].isTouchingFloor(_col);
                        touchingRoofY = _list[c].isTouchingRoof(_col);
                        touchingWallOnLeftX = _list[c].isTouchingWallOnLeft(_col);
                        touchingWallOnRightX = _list[c].isTouchingWallOnRight(_col);

                        // Up to three floors are taken. Each accepted floor raises the rectangle
                        // by its own depth, zeroes fall, jump and skip speeds, and clears platform
                        // carry unless the floor is a Belt.
                        if ((floors.Count < 3) && (touchingFloorY != -1) && 
                            ((touchingFloorY <= touchingWallOnLeftX) || (touchingWallOnLeftX == -1)) && 
                            ((touchingFloorY <= touchingWallOnRightX) || (touchingWallOnRightX == -1)) && 
                            ((touchingFloorY <= touchingRoofY) || (touchingRoofY == -1)))
                        {
                            _isTouchingFloor = true;
                            rectangle.Y -= (int)touchingFloorY;
                            skipSpeed = 0;
                            jumpSpeed = 0;
                            floor = _list[c];
                            fallSpeed = 0.0;
                            floors.Add(floor);
                            if (!(floor is Belt))
                                platformSpeedX = 0;
                        }
                        // Dead creatures still land on floors but ignore roofs and walls.
                        if (!dead)
                        {
                            // Only the first qualifying roof and the first wall on each side are
                            // kept, because of the null checks; later sprites can still add
                            // floors.
                            if ((roof == null) && (touchingRoofY != -1) && 
                                ((touchingRoofY <= touchingWallOnLeftX) || (touchingWallOnLeftX == -1)) && 
                                ((touchingRoofY <= touchingWallOnRightX) || (touchingWallOnRightX == -1)) && 
                                ((touchingRoofY <= touchingFloorY) || (touchingFloorY == -1)))
                            {
                                _isTouchingRoof = true;
                                rectangle.Y += (int)touchingRoofY;
                                jumpSpeed = 0;
                                skipSpeed = 0;
                                roof = _list[c];
                                platformSpeedX = 0;
                            }
                            if ((leftWall == null) && (touchingWallOnLeftX != -1) && 
                                ((touchingWallOnLeftX <= touchingRoofY) || (touchingRoofY == -1)) && 
                                ((touchingWallOnLeftX <= touchingWallOnRightX) || (touchingWallOnRightX == -1)) && 
                                ((touchingWallOnLeftX <= touchingFloorY) || (touchingFloorY == -1)))
                            {
                                _isTouchingWallOnLeft = true;
                                rectangle.X += (int)touchingWallOnLeftX;
                                skipSpeed = 0;

                                // Wall slide needs the creature within the wall's vertical span
                                // (with margin) and the stick held toward that wall. It cancels
                                // upward jump speed so Falling can apply the slower slide gravity.
                                if (_list[c].IsBetweenTopAndBottomWithMargin(_col) && thumbLeft)
                                {
                                    _isTouchingWallOnLeftSlide = true;
                                    jumpSpeed = 0;
                                    leftWallSlide = _list[c];
                                }

                                leftWall = _list[c];
                                platformSpeedX = 0;
                            }
                            if ((rightWall == null) && (touchingWallOnRightX != -1) && 
                                ((touchingWallOnRightX <= touchingWallOnLeftX) || (touchingWallOnLeftX == -1)) && 
                                ((touchingWallOnRightX <= touchingFloorY) || (touchingFloorY == -1)) && 
                                ((touchingWallOnRightX <= touchingRoofY) || (touchingRoofY == -1)))
                            {
                                _isTouchingWallOnRight = true;
                                rectangle.X -= (int)touchingWallOnRightX;
                                skipSpeed = 0;

                                if (_list[c].IsBetweenTopAndBottomWithMargin(_col) && thumbRight)
                                {
                                    _isTouchingWallOnRightSlide = true;
                                    jumpSpeed = 0;
                                    rightWallSlide = _list[c];
                                }

                                rightWall = _list[c];
                                platformSpeedX = 0;
                            }
                        }
                    }
                }
            }

            // Leaving the floor this frame without a jump starts the ledge grace period; standing
            // on any floor clears it.
            if (_wasTouchingFloor && !_isTouchingFloor && jumpSpeed == 0)
                fallenOffLedge = true;
            else if (_isTouchingFloor)
            {
                fallenOffLedge = false;
                fallOffLedgeTimer = 0;
            }

            // Remembered so the next pass can tell when the creature has just stepped off an edge.
            _wasTouchingFloor = _isTouchingFloor;

            // With no floor the carry is cleared here, but Platforming can set it again later in
            // Update from a moving platform touched as a wall.
            if (floors.Count == 0)
                platformSpeedX = 0;

        }
        /// <summary>
        /// Hook for subclasses to read their own input or AI; Update calls it every frame for
        /// living, non-ghost creatures.
        /// </summary>
        public virtual void Walk(ref Level.allSprites scene, GameTime gameTime, SoundBank soundbank)
        {
        }
        /// <summary>
        /// Input is ignored while sideways skip speed is at least 70% of maxSkipSideSpeed, so a
        /// wall jump or knockback isn't overridden at once; 1.2 gives a band of ±0.84. The sign of
        /// leftThumbScale picks the direction, and its size scales the top speed.
        /// </summary>
        public void Walk(double leftThumbScale, double maxSpeed)
        {
            if (skipSpeed > -maxSkipSideSpeed * 0.7 && skipSpeed < maxSkipSideSpeed * 0.7)
            {
                if (leftThumbScale < 0)
                    thumbLeft = true;
                else
                    thumbLeft = false;

                if (leftThumbScale > 0)
                    thumbRight = true;
                else
                    thumbRight = false;

                if (thumbLeft && !_isTouchingWallOnLeft)
                {
                    // Speeds up by walkRate, starts at least at minWalkSpeed, and is capped at
                    // maxSpeed times the input. With input -0.1 and maxSpeed 0.45 the cap is
                    // -0.045, which overrides the -0.08 minimum.
                    speed -= walkRate;

                    if (speed > -minWalkSpeed)
                        speed = -minWalkSpeed;

                    if (speed < maxSpeed * leftThumbScale)
                        speed = maxSpeed * leftThumbScale;

                    // Sticky floors pull speed back toward zero by stickRate without reversing it;
                    // spiders and rhinos are exempt. With the default rates a held direction
                    // settles at 0.08 - 0.02 = 0.06 per millisecond each frame.
                    if (floor != null && floor.sticky &&
                        (!(this is Monster) || !((Monster)this).isSpider) &&
                        !(this is Monster && ((Monster)this).currentType == Monster.MonsterType.Rhino))
                    {
                        speed += stickRate;
                        if (speed >= 0)
                            speed = 0;
                    }
                }
                else if (thumbRight && !_isTouchingWallOnRight)
                {
                    speed += walkRate;

                    if (speed < minWalkSpeed)
                        speed = minWalkSpeed;

                    if (speed > maxSpeed * leftThumbScale)
                        speed = maxSpeed * leftThumbScale;

                    if (floor != null && floor.sticky &&
                        (!(this is Monster) || !((Monster)this).isSpider) &&
                        !(this is Monster && ((Monster)this).currentType == Monster.MonsterType.Rhino))
                    {
                        speed -= stickRate;
                        if (speed <= 0)
                            speed = 0;
                    }
                }
                else if (floor != null && floor.slippy)
                    Slip();
                else
                    speed = 0;
            }
        }
        /// <summary>
        /// Moves speed toward zero by slipRate per call, so 0.45 takes 57 calls to stop. Touching
        /// any wall stops the creature immediately.
        /// </summary>
        private void Slip()
        {
            if (!_isTouchingWallOnLeft && !_isTouchingWallOnRight)
            {
                if (speed > 0)
                {
                    speed -= slipRate;
                    if (speed <= 0)
                        speed = 0;
                }
                else if (speed < 0)
                {
                    speed += slipRate;
                    if (speed >= 0)
                        speed = 0;
                }
                else
                    speed = 0;
            }
            else
                speed = 0;
        }
        /// <summary>
        /// Sets sideways and upward velocity directly and clears fall speed; Jumping then slows
        /// both by skipRate and jumpRate each call.
        /// </summary>
        public void Skip(double skipSpeed, double jumpSpeed)
        {
            this.fallSpeed = 0.0;
            this.skipSpeed = skipSpeed;
            this.jumpSpeed = jumpSpeed;
        }
        /// <summary>
        /// Makes the jump relative to the floor's motion: a moving platform's vertical velocity
        /// (positive downward) is subtracted, and a falling platform's rise and fall speeds are
        /// added.
        /// </summary>
        public void Jump(Sprite sprite, double jumpingSpeed)
        {
            this.fallSpeed = 0.0;
            if (sprite != null)
            {
                if (sprite is MovingPlatform)
                    jumpingSpeed -= ((MovingPlatform)sprite).speed.Y * ((MovingPlatform)sprite).direction;
                else if (sprite is FallingPlatform)
                    jumpingSpeed += ((FallingPlatform)sprite).riseSpeed + ((FallingPlatform)sprite).fallSpeed;
            }
            this.jumpSpeed = jumpingSpeed;
        }
        /// <summary>
        /// In the air, fallSpeed grows by fallRate up to maxFallSpeed, or by the smaller slideRate
        /// up to maxSlideSpeed while a non-monster is wall-sliding. On a moving platform fallSpeed
        /// matches the platform's vertical velocity, so the creature rides it. On a falling
        /// platform the creature follows its rise through jumpSpeed and its fall through fallSpeed,
        /// with the two swapped when the platform is inverted.
        /// </summary>
        protected virtual void Falling()
        {
            if (!noFall)
            {
                if (!_isTouchingFloor || NoCollisionResponse(floor))
                {
                    if ((_isTouchingWallOnRightSlide || _isTouchingWallOnLeftSlide) && !(this is Monster))
                    {
                        fallSpeed += slideRate;
                        if (fallSpeed > maxSlideSpeed)
                            fallSpeed = maxSlideSpeed;
                    }
                    else
                    {
                        fallSpeed += fallRate;
                        if (fallSpeed > maxFallSpeed)
                            fallSpeed = maxFallSpeed;
                    }
                }
                else
                {
                    if (floor is MovingPlatform)
                        fallSpeed = ((MovingPlatform)floor).speed.Y * ((MovingPlatform)floor).direction;
                    else if (floor is FallingPlatform)
                    {
                        if (((FallingPlatform)floor).inverted)
                        {
                            if (((FallingPlatform)floor).fallSpeed > 0)
                                jumpSpeed = ((FallingPlatform)floor).fallSpeed;
                            else if (((FallingPlatform)floor).riseSpeed > 0)
                                fallSpeed = ((FallingPlatform)floor).riseSpeed;
                        }
                        else
                        {
                            if (((FallingPlatform)floor).riseSpeed > 0)
                                jumpSpeed = ((FallingPlatform)floor).riseSpeed;
                            else if (((FallingPlatform)floor).fallSpeed > 0)
                                fallSpeed = ((FallingPlatform)floor).fallSpeed;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hook for subclasses; Update calls this overload, which is expected to pass a jump
        /// command to the bool overload.
        /// </summary>
        protected virtual void Jumping(List<Player> players, GameTime gameTime, SoundBank soundbank)
        {
        }
        protected virtual void Magnet(GameTime gameTime)
        {
        }
        /// <summary>
        /// Works in a fixed order: a pending forced jump first, then the ledge grace timer, then
        /// the jump command, then decay of jumpSpeed and skipSpeed, then the springboard cutoff.
        /// </summary>
        protected void Jumping(bool jumpCommand, GameTime gameTime, SoundBank soundbank)
        {
            if (forceJump)
            {
                // A forced jump from a stomp or a springboard counts as the first jump: it doesn't
                // use the floor's motion, it allows one more mid-air jump, and it records the
                // starting height.
                Jump(null, forceJumpSpeed);
                forceJumpSpeed = 0;
                forceJump = false;
                jumpedOnce = true;
                jumpedTwice = false;
                singleJumpY = rectangle.Y;
                forceJumpAnimation = true;
            }
            if (fallenOffLedge == true)
            {
                fallOffLedgeTimer += gameTime.ElapsedGameTime.Milliseconds;

                // After maxFallOffLedgeTime (200 ms) off the ledge, the grace period ends and only
                // mid-air jump rules apply.
                if (fallOffLedgeTimer > maxFallOffLedgeTime)
                {
                    fallenOffLedge = false;
                    fallOffLedgeTimer = 0;
                }
            }
            if (jumpCommand)
            {
                // A jump from the ground or within the ledge grace period goes through Jump with
                // the current floor, so platform motion is included.
                if (_isTouchingFloor || fallenOffLedge == true)
                {
                    fallenOffLedge = false;
                    fallOffLedgeTimer = 0;
                    jumpedOnce = true;
                    jumpedTwice = false;
                    singleJumpY = rectangle.Y;

                    if(!(this is Monster))
                        soundbank.PlayCue(Library.Sprite.SoundEffects.classic_video_game_character_jump_01);

                    Jump(floor, maxJumpSpeed);
                }
                else
                {
                    // Only non-monsters can jump in mid-air. Sliding on a right wall pushes left
                    // (negative skip) and the reverse for a left wall. Otherwise one extra jump is
                    // allowed, and only while the creature is no lower than where the first jump
                    // started.
                    if (!_isTouchingFloor && !(this is Monster))
                    {
                        if (_isTouchingWallOnRightSlide)
                        {
                            jumpedTwice = true;
                            Skip(-maxSkipSideSpeed, maxSkipUpSpeed);
                            soundbank.PlayCue(Library.Sprite.SoundEffects.classic_video_game_character_jump_03);
                        }
                        else if (_isTouchingWallOnLeftSlide)
                        {
                            jumpedTwice = true;
                            Skip(maxSkipSideSpeed, maxSkipUpSpeed);
                            soundbank.PlayCue(Library.Sprite.SoundEffects.classic_video_game_character_jump_03);
                        }
                        else if (!jumpedTwice && singleJumpY >= rectangle.Y)
                        {
                            jumpedTwice = true;
                            Jump(null, maxJumpSpeed);
                            soundbank.PlayCue(Library.Sprite.SoundEffects.classic_video_game_character_jump_01);
                        }
                    }
                }
            }
            // jumpSpeed falls by jumpRate per call and stops at zero, so a 1.4 jump loses its
            // upward push after 70 calls.
            if (jumpSpeed > 0)
                jumpSpeed -= jumpRate;
            if (jumpSpeed < 0)
                jumpSpeed = 0;
            // skipSpeed moves toward zero from either side by skipRate and never overshoots.
            if (skipSpeed > 0)
            {
                skipSpeed -= skipRate;
                if (skipSpeed < 0)
                    skipSpeed = 0;
            }
            if (skipSpeed < 0)
            {
                skipSpeed += skipRate;
                if (skipSpeed > 0)
                    skipSpeed = 0;
            }
            // Springboard cutoff: while jumpSpeed is above the normal maximum, once the creature
            // has risen sproingyPower × 512 pixels above singleJumpY, jumpSpeed is divided by
            // sproingyPower × 0.4 and the boost ends. Power 3 fires at 1536 pixels and divides by
            // 1.2.
            if (sproingyPower > 0 && jumpSpeed > maxJumpSpeed)
            {
                int diff = -rectangle.Y + singleJumpY;
                if (diff >= sproingyPower * 512)
                {
                    jumpSpeed /= (sproingyPower * 0.4);
                    sproingyPower = 0;
                }
            }
        }
        /// <summary>
        /// Standing on a moving platform copies its horizontal velocity and restores both jumps;
        /// touching one as a wall also carries the creature. If several match, the last one in the
        /// list sets the speed.
        /// </summary>
        private void Platforming(List<MovingPlatform> sprites)
        {
            for (int c = 0; c < sprites.Count; c++)
            {
                if (floors.Contains(sprites[c]))
                {
                    platformSpeedX = sprites[c].speed.X * sprites[c].direction;
                    jumpedTwice = false;
                    jumpedOnce = false;
                }
                else if (leftWall == sprites[c] || rightWall == sprites[c])
                    platformSpeedX = sprites[c].speed.X * sprites[c].direction;

            }
        }
        /// <summary>
        /// Shortcut for a hit from a single sprite with no floor involved.
        /// </summary>
        public void Hurt(Sprite roof, SoundBank soundBank)
        {
            Hurt(null, roof, soundBank);
        }
        /// <summary>
        /// Does nothing during safePeriod. A player isn't hurt when pinned by a falling platform
        /// that is standing still. A charging rhino knocks the player back at four times the
        /// sideways skip instead of killing them. Any other hit kills the player, and the game-over
        /// cue plays in both cases.
        /// </summary>
        public void Hurt(Sprite floor, Sprite roof, SoundBank soundBank)
        {
            if (!safePeriod)
            {
                if (this is Player)
                {
                    // if hurt by creeping crusher
                    if (floor != null && roof is FallingPlatform && ((FallingPlatform)roof).fallSpeed == 0)
                        return;

                    if (roof is Monster && ((Monster)roof).currentType == Monster.MonsterType.Rhino
                        && ((Monster)roof).rhinoInitialCharge == true)
                        Skip(((Monster)roof).direction * maxSkipSideSpeed * 4,
                            maxSkipUpSpeed / 2.0);
                    else
                        dead = true;

                    soundBank.PlayCue(Library.Sprite.SoundEffects.gameover07);
                }
                else if (this is Monster && roof is Player && !((Player)roof).ghost)
                {
                    // A monster stomped by a non-ghost player bounces that player with a forced
                    // jump whose speed depends on the monster type, and kill decides whether the
                    // monster dies.
                    bool kill = false;
                    ((Player)roof).forceJump = true;
                    if (((Monster)this).currentType == Monster.MonsterType.Rhino)
                    {
                        // Rhino: while invincible, or while not stunned, it only bounces the
                        // player at 1.5× jump speed. A stunned rhino loses a life and turns
                        // invincible, and losing its last life kills it.
                        if (((Monster)this).rhinoInvincible == false)
                        {
                            if (((Monster)this).rhinoLives == 1 && ((Monster)this).stunned)
                            {
                                ((Player)roof).forceJumpSpeed = ((Player)roof).maxJumpSpeed;
                                ((Monster)this).rhinoLives -= 1;
                                ((Monster)this).rhinoInvincible = true;
                                kill = true;
                            }
                            else if (!((Monster)this).stunned)
                                ((Player)roof).forceJumpSpeed = ((Player)roof).maxJumpSpeed * 1.5;
                            else
                            {
                                ((Player)roof).forceJumpSpeed = ((Player)roof).maxJumpSpeed;
                                ((Monster)this).rhinoLives -= 1;
                                ((Monster)this).rhinoInvincible = true;
                                ((Player)roof).Blob(this, 0.5);
                            }
                        }
                        else
                            ((Player)roof).forceJumpSpeed = ((Player)roof).maxJumpSpeed * 1.5;
                    }
                    else if (((Monster)this).currentType == Monster.MonsterType.Butterfly)
                    {
                        ((Player)roof).forceJump = false;

                        // Butterfly: replaces the forced jump with a skip away from the way the
                        // player faces, at 1.6× side and 2× up speed. It loses a life on each hit
                        // while not invincible, with no stun needed.
                        if (((Player)roof).spriteEffects == SpriteEffects.FlipHorizontally)
                            ((Player)roof).Skip(-maxSkipSideSpeed * 1.6, maxSkipUpSpeed * 2.0);
                        else
                            ((Player)roof).Skip(maxSkipSideSpeed * 1.6, maxSkipUpSpeed * 2.0);

                        if (((Monster)this).rhinoInvincible == false)
                        {
                            if (((Monster)this).rhinoLives == 1)
                            {
                                ((Monster)this).rhinoLives -= 1;
                                ((Monster)this).rhinoInvincible = true;
                                kill = true;
                            }
                            else
                            {
                                ((Monster)this).rhinoLives -= 1;
                                ((Monster)this).rhinoInvincible = true;
                                ((Player)roof).Blob(this, 0.5);
                            }
                        }
                    }
                    else
                    {
                        ((Player)roof).forceJumpSpeed = ((Player)roof).maxJumpSpeed / 2;
                        // Every other monster type dies from a single stomp, and the player
                        // bounces at half jump speed.
                        kill = true;
                    }
                    // A killed monster stops moving and is marked dead, and the player reacts with
                    // Blob and a kill line of dialogue.
                    if (kill)
                    {
                        soundBank.PlayCue(Library.Sprite.SoundEffects.squish01);
                        this.dead = true;
                        this.jumpSpeed = 0;
                        actualSpeed.X = 0;
                        this.speed = 0;
                        ((Player)roof).Blob(this);
                        ((Player)roof).Say(((Player)roof).Dialogue(Player.DialogueType.Kill, false));
                    }
                }
            }
        }
        /// <summary>
        /// Collision runs first so that contacts are current for damage, walking, gravity and
        /// jumping. Ghosts skip collision and have every contact cleared instead, which lets them
        /// pass through the scene.
        /// </summary>
        public virtual void Update(GameTime gameTime, ref Level.allSprites scene, Rectangle window, SoundBank soundBank)
        {
            if (!ghost)
                SetCollisionStatus(ref scene);
            else
            {
                _isTouchingFloor = false;
                _isTouchingRoof = false;
                _isTouchingWallOnLeft = false;
                _isTouchingWallOnRight = false;
                _isTouchingWallOnLeftSlide = false;
                _isTouchingWallOnRightSlide = false;
                roof = null;
                leftWall = null;
                rightWall = null;
                floor = null;
                leftWallSlide = null;
                rightWallSlide = null;
                floors.Clear();
                platformSpeedX = 0;
            }

            if (!dead && !ghost)
            {
                // A player standing on a Sides or None monster damages it, while a Touch monster
                // hurts the player. A monster flagged unkillable gets myJobHereIsDone after it
                // hurts the player. Only one of roof, left wall and right wall is checked each
                // frame.
                if (this is Player)
                {
                    for (int c = 0; c < floors.Count; c++)
                    {
                        if (floors[c] is Monster)
                        {
                            if (((Monster)floors[c]).hurtOn == Monster.HurtOn.Sides ||
                                ((Monster)floors[c]).hurtOn == Monster.HurtOn.None)
                                ((Monster)floors[c]).Hurt(this, soundBank);
                            else if (((Monster)floors[c]).hurtOn == Monster.HurtOn.Touch)
                            {
                                Hurt(null, soundBank);
                                if (((Monster)floors[c]).unkillable)
                                    ((Monster)floors[c]).myJobHereIsDone = true;
                            }
                        }
                    }
                    if (roof is Monster && ((Monster)roof).hurtOn == Monster.HurtOn.Touch)
                    {
                        Hurt(null, soundBank);
                        if (((Monster)roof).unkillable)
                            ((Monster)roof).myJobHereIsDone = true;
                    }
                    else if (leftWall is Monster && ((Monster)leftWall).hurtOn != Monster.HurtOn.None)
                    {
                        Hurt(leftWall, soundBank);
                        if (((Monster)leftWall).unkillable)
                            ((Monster)leftWall).myJobHereIsDone = true;
                    }
                    else if (rightWall is Monster && ((Monster)rightWall).hurtOn != Monster.HurtOn.None)
                    {
                        Hurt(rightWall, soundBank);
                        if (((Monster)rightWall).unkillable)
                            ((Monster)rightWall).myJobHereIsDone = true;
                    }
                }
                else if (this is Monster)
                {
                    // A monster touching a player from the side hurts that player unless its
                    // hurtOn is None; a Touch monster also hurts a player standing on it.
                    if (leftWall is Player && ((Monster)this).hurtOn != Monster.HurtOn.None)
                    {
                        ((Player)leftWall).Hurt(this, soundBank);
                        if (((Monster)this).unkillable)
                            ((Monster)this).myJobHereIsDone = true;
                    }
                    else if (rightWall is Player && ((Monster)this).hurtOn != Monster.HurtOn.None)
                    {
                        ((Player)rightWall).Hurt(this, soundBank);
                        if (((Monster)this).unkillable)
                            ((Monster)this).myJobHereIsDone = true;
                    }

                    if (((Monster)this).hurtOn == Monster.HurtOn.Touch)
                        if (roof is Player)
                        {
                            ((Player)roof).Hurt(null, soundBank);
                            if (((Monster)this).unkillable)
                                ((Monster)this).myJobHereIsDone = true;
                        }
                }

                // Being squeezed between floor and roof, or between two walls, counts as a crush.
                // A monster with a player on top is left out, so a stomp isn't also treated as a
                // crush.
                if (_isTouchingRoof && _isTouchingFloor && (!(this is Monster) || !(roof is Player)))
                    Hurt(floor, roof, soundBank);
                if (_isTouchingWallOnLeft && _isTouchingWallOnRight)
                    Hurt(leftWall, rightWall, soundBank);

                if (!(this is Monster && this.dead) || !(this is Monster))
                    Walk(ref scene, gameTime, soundBank);

                Platforming(scene.movingPlatforms);
            }

            // Gravity is skipped for ghosts and for a monster that a player is standing on.
            if (!ghost && (!(this is Monster && ((Monster)this).roof is Player) || !(this is Monster)))
                Falling();

            if (!dead)
                if (!ghost)
                    Jumping(scene.players, gameTime, soundBank);

            // preparing actualSpeed vector with the inherited speed
            if (speed + skipSpeed + platformSpeedX > 0.0)
                actualSpeed.X = (Int32)Math.Ceiling(((speed + skipSpeed + platformSpeedX) * gameTime.ElapsedGameTime.Milliseconds));
            else
                actualSpeed.X = (Int32)Math.Floor(((speed + skipSpeed + platformSpeedX) * gameTime.ElapsedGameTime.Milliseconds));

            // preparing actualSpeed vector with the gravity motion
            rectangle.X += actualSpeed.X;
            // Both axes round away from zero so any nonzero velocity moves at least one pixel:
            // 0.05 × 16 ms = 0.8 becomes 1, and -0.8 becomes -1. Positive Y moves down.
            if ((fallSpeed - jumpSpeed - climbSpeed) > 0.0)
                actualSpeed.Y = (Int32)Math.Ceiling((fallSpeed - jumpSpeed - climbSpeed) * gameTime.ElapsedGameTime.Milliseconds);
            else
                actualSpeed.Y = (Int32)Math.Floor((fallSpeed - jumpSpeed - climbSpeed) * gameTime.ElapsedGameTime.Milliseconds);

            // ACTUAL MOVMENT !!!
            rectangle.Y += actualSpeed.Y;

            // The base update runs after this frame's movement has been applied to rectangle.
            base.Update(gameTime);
        }
        /// <summary>
        /// Drawing is skipped on any frame where flash is set.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!flash)
                base.Draw(spriteBatch);
        }
    }
}
