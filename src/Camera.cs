/*
 * Tracks a centre point that follows a target rectangle, adding a horizontal jitter while a shake
 * runs. It can clamp that point to a play area built from the scene's sprite bounds. It also eases
 * a zoom scale linearly toward a target. The offset that ShakeCamera sets is added to position on
 * the next UpdateCamera call. Draw passes position and the signed scale to each sprite's Transform
 * before drawing it with the shared SpriteBatch. FindPlayArea fills limits; until it runs, limits
 * is an all-zero rectangle, so clamping pins the camera to the origin.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Platformer
{
    public class Camera
    {
        private SpriteBatch spriteBatch;
        public Point position;
        /// <summary>
        /// Both scale and targetScale start at 0.5. UpdateScale moves scale toward targetScale by
        /// scaleSpeed per elapsed millisecond and snaps to the target once within delta.
        /// </summary>
        public double scale = 0.5;
        public double targetScale = 0.5;
        public double scaleSpeed = 0.0005;
        public double delta = 0.01;
        public Rectangle limits;

        /// <summary>
        /// Counts milliseconds since the current shake began. A shake lasts until this exceeds
        /// maxShakeTimer.
        /// </summary>
        public int shakeTimer = 0;
        public int maxShakeTimer = 1000;
        public Point shakeOffset = new Point(0, 0);
        public int shakeDir = 1;

        /// <summary>
        /// Multiplies the scale handed to Transform, so a value of -1 passes a negative scale.
        /// </summary>
        public int flip = 1;

        public Camera(SpriteBatch spriteBatch)
        {
            this.spriteBatch = spriteBatch;
            this.position = new Point(0, 0);
        }

        #region Methods
        /// <summary>
        /// Returns true while the shake runs. The offset is cleared on each call so it holds only
        /// this frame's jitter: 5 to 9 pixels, with the sign alternating, e.g. +7 then -6. Once
        /// more than 1000 ms have accumulated, the timer resets and the method returns false with a
        /// zero offset, so the next call begins a fresh shake.
        /// </summary>
        public bool ShakeCamera(GameTime gameTime, Random r)
        {
            this.shakeOffset = new Point(0, 0);
            this.shakeTimer += gameTime.ElapsedGameTime.Milliseconds;
            if (this.shakeTimer > this.maxShakeTimer)
            {
                this.shakeTimer = 0;
                return false;
            }
            else
            {
                this.shakeOffset.X += r.Next(5, 10) * this.shakeDir;
                this.shakeDir *= -1;
                return true;
            }

        }

        public Rectangle GetPlayArea(ref Level.allSprites scene, Rectangle window)
        {
            // These extreme starting values let the first qualifying sprite set all four bounds.
            // If no sprite qualifies, the resulting width is the window width minus 200000, which
            // is negative.
            Point topLeftLimit = new Point(100000, 100000);
            Point bottomRightLimit = new Point(-100000, -100000);

            List<Sprite> sprites = scene.getAllSprites();

            for (int i = 0; i < sprites.Count; i++)
            {
                // Players, zoom zones and backgrounds are excluded, so they never widen the play
                // area.
                if(!(sprites[i] is Player) && !(sprites[i] is ZoomZone) && !(sprites[i] is Background))
                {
                    if (sprites[i].rectangle.X < topLeftLimit.X)
                    {
                        topLeftLimit.X = sprites[i].rectangle.X;
                        // A moving platform stretches its bound by its travel limits, but only
                        // when that platform is the current extreme. For example, at X 500 with
                        // width 100 and limits.X 200, the left bound becomes 300 and the right
                        // bound becomes 600 + 400 = 1000.
                        if(sprites[i] is MovingPlatform)
                        {
                            topLeftLimit.X -= ((MovingPlatform)sprites[i]).limits.X;
                        }
                    }
                    if (sprites[i].rectangle.Y < topLeftLimit.Y)
                    {
                        topLeftLimit.Y = sprites[i].rectangle.Y;
                        if (sprites[i] is MovingPlatform)
                        {
                            topLeftLimit.Y -= ((MovingPlatform)sprites[i]).limits.Y;
                        }
                    }

                    if (sprites[i].rectangle.X + sprites[i].rectangle.Width > bottomRightLimit.X)
                    {
                        bottomRightLimit.X = sprites[i].rectangle.X + sprites[i].rectangle.Width;
                        if (sprites[i] is MovingPlatform)
                        {
                            bottomRightLimit.X += ((MovingPlatform)sprites[i]).limits.X * 2;
                        }
                    }
                    if (sprites[i].rectangle.Y + sprites[i].rectangle.Height > bottomRightLimit.Y)
                    {
                        bottomRightLimit.Y = sprites[i].rectangle.Y + sprites[i].rectangle.Height;
                        if (sprites[i] is MovingPlatform)
                        {
                            bottomRightLimit.Y += ((MovingPlatform)sprites[i]).limits.Y * 2;
                        }
                    }
                }
            }

            // The bounds limit the camera's centre, so padding each side by half the window lets
            // the view reach the outermost edges. With a 1280-wide window, each horizontal side
            // grows by 640.
            topLeftLimit.X -= window.Width / 2;
            bottomRightLimit.X += window.Width / 2;
            topLeftLimit.Y -= window.Height / 2;
            bottomRightLimit.Y += window.Height / 2;

            return new Rectangle(topLeftLimit.X, topLeftLimit.Y, bottomRightLimit.X - topLeftLimit.X, bottomRightLimit.Y - topLeftLimit.Y);
        }

        public void FindPlayArea(ref Level.allSprites scene, Rectangle window)
        {
            limits = this.GetPlayArea(ref scene, window);
        }

        /// <summary>
        /// Steps scale linearly. For example, from 0.5 toward 1.0 with 16 ms frames, it gains 0.008
        /// per frame. A step smaller than twice delta cannot jump over the ±0.01 band, so it ends
        /// exactly on targetScale.
        /// </summary>
        public void UpdateScale(GameTime gameTime)
        {
            if (scale > targetScale + delta)
                scale -= gameTime.ElapsedGameTime.Milliseconds * scaleSpeed;
            else if (scale < targetScale - delta)
                scale += gameTime.ElapsedGameTime.Milliseconds * scaleSpeed;
            else
                scale = targetScale;
        }

        public void UpdateCamera(Rectangle rectangle, bool limitingCamera)
        {
            // Uses integer halves of the rectangle's size, so an odd width of 33 centres at X +
            // 16.
            this.position = new Point(rectangle.X + rectangle.Width / 2 + this.shakeOffset.X,
                           rectangle.Y + rectangle.Height / 2 + this.shakeOffset.Y);

            // Each axis is clamped on its own, so the centre stays inside limits even when the
            // target leaves it.
            if (limitingCamera)
            {
                if (this.position.X < this.limits.X)
                    this.position.X = this.limits.X;
                if (this.position.Y < this.limits.Y)
                    this.position.Y = this.limits.Y;
                if (this.position.X > this.limits.X + this.limits.Width)
                    this.position.X = this.limits.X + this.limits.Width;
                if (this.position.Y > this.limits.Y + this.limits.Height)
                    this.position.Y = this.limits.Y + this.limits.Height;
            }
        }

        public void Draw(Sprite sprite, Rectangle window)
        {
            // Transform must run first so the sprite's draw data reflects this camera's centre and
            // scale before it is drawn.
            sprite.Transform(this.position, this.flip * this.scale, window);
            sprite.Draw(this.spriteBatch);

        }
        #endregion
    }
}
