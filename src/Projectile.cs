/*
 * Runs a hazard shot that stays hidden until maxStartTimer ms have elapsed, then moves from
 * initPosition at speed pixels per millisecond. A horizontal shot expires on hitting a wall in its
 * direction or on leaving the window. It then waits hidden for maxExpireTimer ms and relaunches
 * from initPosition. A vertical shot snaps back to initPosition on reaching a floor or roof, and
 * it is never hidden. A laser cue plays on each launch only when some player's collision centre is
 * within 1280 of initPosition. Every frame, the base Hazard update then receives the players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Platformer
{
    public sealed class Projectile : Hazard
    {
        #region Attributes
        public enum Type
        {
            Horz, Vert, Monster
        }

        /// <summary>
        /// Serves both as the reset point for each relaunch and as the reference point for the
        /// earshot distance check.
        /// </summary>
        public Point initPosition;
        public float initRotation;

        public double speed = 0.5;
        /// <summary>
        /// +1 moves right or down (increasing coordinates), and -1 moves left or up.
        /// </summary>
        public int direction = -1;
        public int expireTimer = 0;
        /// <summary>
        /// Sets how long, in milliseconds, a horizontal shot stays hidden after expiring before it
        /// relaunches.
        /// </summary>
        public int maxExpireTimer = 2000;
        public bool expired = false;
        public Type currentType = Type.Monster;
        /// <summary>
        /// At 0, the shot does not spin.
        /// </summary>
        public float rotRateScale = 0.0f;

        public static int[] validTextures;

        /// <summary>
        /// Keeps counting after launch. Only its first crossing of maxStartTimer matters, and a
        /// maxStartTimer of 0 starts the shot on the first update.
        /// </summary>
        public int startTimer = 0;
        public int maxStartTimer = 0;
        private bool notStarted = true;
        #endregion

        #region Constructors

        public Projectile()
        {
        }

        public Projectile(Point position, Point size, XTexture texture, int direction, double speed, float initRotation)
            : base(position, size, texture)
        {
            this.allowedTextures = validTextures;

            this.direction = direction;
            this.speed = speed;
            this.initPosition = position;
            this.initRotation = initRotation;
            this.rotation = initRotation;
            // Stays hidden until the start delay ends.
            this.hide = true;
        }

        #endregion

        #region Methods
        /// <summary>
        /// The projectile image goes to validTextures[0] and the launcher image to [1], each taken
        /// as the list index right after its add.
        /// </summary>
        public static void InitTextures(List<XTexture> list, Microsoft.Xna.Framework.Content.ContentManager gameContent, string name)
        {
            validTextures = new int[2];
            //now apply all of the names of the variants
            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Projectile/Projectile"),
                list.Count(), "images/Projectile/Projectile", new Point(36, 36)));
            validTextures[0] = list.Count() - 1;


            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Projectile/Launcher"),
                list.Count(), "images/Projectile/Launcher", new Point(112, 112)));
            validTextures[1] = list.Count() - 1;
        }

        #region Projectile
        /// <summary>
        /// Tests every scene sprite for a wall on the side of travel. A hit puts X back at the
        /// start, hides the shot and marks it expired, so it stops moving until the expire timer
        /// relaunches it. This check runs even while expired.
        /// </summary>
        private void UpdateHorzPer(List<Sprite> sprites, SoundBank soundbank, bool earShot)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                if (direction == 1)
                {
                    if (sprites[i].isTouchingWallOnRight(this) >= 0)
                    {
                        this.rectangle.X = this.initPosition.X;
                        this.expired = true;
                        this.hide = true;
                    }
                }
                else if (direction == -1)
                {
                    if (sprites[i].isTouchingWallOnLeft(this) >= 0)
                    {
                        this.rectangle.X = this.initPosition.X;
                        this.expired = true;
                        this.hide = true;
                    }
                }
            }
        }
        /// <summary>
        /// A floor check applies when moving with +1, and a roof check applies with -1. Players are
        /// ignored, so only scenery resets the shot. Only Y is reset, and nothing is hidden, so a
        /// vertical shot cycles continuously.
        /// </summary>
        private void UpdateVertPer(List<Sprite> sprites)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                if (direction == 1)
                {
                    if (sprites[i].isTouchingFloor(this) >= 0 && !(sprites[i] is Player))
                    {
                        this.rectangle.Y = this.initPosition.Y;
                    }
                }
                else if (direction == -1)
                {
                    if (sprites[i].isTouchingRoof(this) >= 0 && !(sprites[i] is Player))
                    {
                        this.rectangle.Y = this.initPosition.Y;
                    }
                }
            }
        }
        public void Update(GameTime gameTime, ref Level.allSprites scene, Rectangle window, SoundBank soundbank)
        {
            bool fired = false;
            // The loop stops at the first player in range, so fired means at least one player can
            // hear the launch.
            for (int i = 0; i < scene.players.Count; i++)
            {
                //controlling the hit box for the player
                scene.players[i].GetCollisionRectangle();

                // GetCollisionRectangle is called first so that colRec is current before its
                // centre is measured.
                double distance = GetDistance(new Point(scene.players[i].colRec.X + (scene.players[i].colRec.Width / 2), scene.players[i].colRec.Y + (scene.players[i].colRec.Height / 2)), this.initPosition);

                if(distance < 1280.0f)
                {
                    fired = true;
                    break;
                }
            }

            this.startTimer += gameTime.ElapsedGameTime.Milliseconds;
            // notStarted flips only once, so this block runs on a single frame: it reveals the
            // shot and plays its first cue.
            if (notStarted && this.startTimer >= maxStartTimer)
            {
                this.notStarted = false;
                this.hide = false;

                if (fired)
                    soundbank.PlayCue(Library.Sprite.SoundEffects.laser_gun_short_blast_09a);
            }

            if(!this.notStarted)
            {
                this.rotation += gameTime.ElapsedGameTime.Milliseconds * this.rotRateScale;

                // An expired shot waits over 2000 ms, then becomes visible again with its starting
                // rotation. Its X was already reset when it expired.
                if (this.expired)
                {
                    this.expireTimer += gameTime.ElapsedGameTime.Milliseconds;
                    if (this.expireTimer > maxExpireTimer)
                    {
                        this.expired = false;
                        this.expireTimer = 0;
                        this.hide = false;
                        this.rotation = this.initRotation;

                        if (fired)
                            soundbank.PlayCue(Library.Sprite.SoundEffects.laser_gun_short_blast_09a);
                    }
                }

                if (this.currentType == Type.Horz)
                {
                    if (!this.expired)
                    {
                        // Ceiling is applied before the sign. At speed 0.5, both a 16 ms frame and
                        // a 15 ms frame move 8 pixels, and direction -1 gives -8.
                        this.actualSpeed.X = (int)Math.Ceiling(this.speed * gameTime.ElapsedGameTime.Milliseconds) * direction;
                        this.rectangle.X += this.actualSpeed.X;
                    }
                    UpdateHorzPer(scene.sprites, soundbank, fired);

                    // Compares the screen draw position with the window. A rightward shot expires
                    // once drawTest.X passes the window width plus its own width, and a leftward
                    // one expires below minus its width.
                    if (direction > 0 && this.drawTest.X > window.Width + this.rectangle.Width)
                    {
                        if (!this.expired)
                        {
                            this.rectangle.X = this.initPosition.X;
                            this.expired = true;
                            this.hide = true;
                        }
                    }
                    if (direction < 0 && this.drawTest.X < -this.rectangle.Width)
                    {
                        if (!this.expired)
                        {
                            this.rectangle.X = this.initPosition.X;
                            this.expired = true;
                            this.hide = true;
                        }
                    } 
                }
                else if (this.currentType == Type.Vert)
                {
                    //how much we are actually going to move
                    this.actualSpeed.Y = (int)Math.Ceiling(this.speed * gameTime.ElapsedGameTime.Milliseconds) * direction;
                    this.rectangle.Y += this.actualSpeed.Y;

                    UpdateVertPer(scene.sprites);
                }
            }
            

            // Runs every frame, even before launch and while hidden or expired.
            base.Update(gameTime, scene.players, soundbank);
        }
        #endregion

        #endregion
    }
}
