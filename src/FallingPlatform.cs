/*
 * Moves a platform up and down through a cycle of falling, waiting and rising back to the height
 * where it started. Each Update runs one tick of that cycle: Trigger may start a fall, Wait counts
 * the pause, and Falling and Rising change the speed, detect the stop and set actualSpeed.Y. Only
 * after those steps is the speed added to the rectangle, and then the base sprite animation runs.
 * The goingDown, waiting and goingUp flags hold the state between ticks. The inverted flag swaps
 * up and down everywhere, so an inverted platform falls upwards against the underside of floor
 * sprites.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Platformer
{
    public class FallingPlatform : Sprite
    {
        /* Attributes */
        public int initY;

        /* Down Attributes */
        public bool goingDown = false;

        /// <summary>
        /// fallRate is added once per update and the speed is then multiplied by elapsed
        /// milliseconds, so at 16 ms frames a fall starts at ceil(0.08 * 16) = 2 pixels per update
        /// and tops out at 5 * 16 = 80.
        /// </summary>
        public float maxFallSpeed = 5;
        public float fallSpeed = 0;
        public float fallRate = 0.08f;

        /* Up Attributes */
        public bool goingUp = false;
        /// <summary>
        /// Rising works the same way: at 16 ms frames it starts at ceil(0.01 * 16) = 1 pixel and is
        /// capped at 0.5 * 16 = 8 pixels per update.
        /// </summary>
        public float maxRiseSpeed = 0.5f;
        public float riseSpeed = 0;
        public float riseRate = 0.01f;

        /* Wait Attributes */
        public bool waiting = false;
        /// <summary>
        /// Milliseconds the platform rests after landing or after arriving home; downTime is the
        /// running count.
        /// </summary>
        public float maxDownTime = 500;
        public float downTime = 0;

        /* Orientation */
        public bool inverted = false;
        /// <summary>
        /// When set, landings are ignored and the fall stops only once Y passes 4000.
        /// </summary>
        public bool keepFalling = false;

        public FallingPlatform()
        {
        }

        public FallingPlatform(Point position, Point size, XTexture texture)
            : base(position, size, texture,false)
        {
            initY = position.Y;
            color = new Color(150, 206, 90);
            layer = 0.6f;
        }
        
        protected virtual void Falling(GameTime gameTime, ref Level.allSprites scene, SoundBank soundBank)
        {
            if (goingDown)
            {
                fallSpeed += fallRate;

                if (fallSpeed > maxFallSpeed)
                    fallSpeed = maxFallSpeed;

                List<Sprite> floorSprites = scene.getFloorSprites();
                for (int c = 0; c < floorSprites.Count; c++)
                {
                    // A platform that is not inverted lands when its bottom edge is inside a floor
                    // sprite's top band. An inverted one lands when its top edge is inside a floor
                    // sprite's bottom band.
                    if (!keepFalling && (floorSprites[c].isTouchingFloor(this) >= 0 && !inverted || (floorSprites[c].isTouchingRoof(this) >= 0 && inverted)))
                    {
                        goingDown = false;
                        waiting = true;
                        fallSpeed = 0;

                        // Snapping flush to the surface removes whatever overlap the last step
                        // caused.
                        if (!inverted)
                            rectangle.Y = floorSprites[c].rectangle.Y - rectangle.Height;
                        else
                            rectangle.Y = floorSprites[c].rectangle.Y + floorSprites[c].rectangle.Height;

                    }
                    else if (keepFalling && rectangle.Y > 4000)
                    {
                        // No snap happens here; the platform just stops wherever it is and starts
                        // waiting.
                        goingDown = false;
                        waiting = true;
                        fallSpeed = 0;
                    }    
                }

                // On a landing tick fallSpeed was zeroed above, so this writes 0 and Update moves
                // the rectangle no further.
                if (!inverted)
                    actualSpeed.Y = (int)(Math.Ceiling(fallSpeed * gameTime.ElapsedGameTime.Milliseconds));
                else
                    actualSpeed.Y = -(int)(Math.Ceiling(fallSpeed * gameTime.ElapsedGameTime.Milliseconds));

            }
        }

        protected void Rising(GameTime gameTime)
        {
            if (goingUp)
            {
                riseSpeed += riseRate;

                if (riseSpeed > maxRiseSpeed)
                    riseSpeed = maxRiseSpeed;

                // The rise ends when home is reached or overshot in either orientation. Y snaps to
                // initY and the speed is zeroed, so the lines below write an actualSpeed.Y of 0.
                if ((rectangle.Y <= initY && !inverted)||(rectangle.Y >= initY && inverted))
                {
                    goingUp = false;
                    waiting = true;
                    riseSpeed = 0;
                    rectangle.Y = initY;
                }

                if (!inverted)
                    actualSpeed.Y = -(int)(Math.Ceiling(riseSpeed * gameTime.ElapsedGameTime.Milliseconds));
                else
                    actualSpeed.Y = (int)(Math.Ceiling(riseSpeed * gameTime.ElapsedGameTime.Milliseconds));
            }
        }

        private void Wait(GameTime gameTime)
        {

            if (waiting)
            {
                downTime += gameTime.ElapsedGameTime.Milliseconds;

                // If the platform is already at initY, such as after a rise, the wait ends with no
                // further move.
                if (downTime > maxDownTime)
                {
                    downTime = 0;
                    waiting = false;
                    // The wait after landing ends in the rise back home.
                    if (rectangle.Y != initY)
                        goingUp = true;
                }
            }
        }

        /// <summary>
        /// Empty hook that Update calls first; subclasses override it to decide when goingDown
        /// becomes true.
        /// </summary>
        protected virtual void Trigger(GameTime gameTime, ref Level.allSprites scene, SoundBank soundBank)
        {
        }

        public virtual void Update(GameTime gameTime, ref Level.allSprites scene, SoundBank soundBank)
        {
            // Trigger runs first, so a fall it starts moves in this same tick. Wait runs before
            // Rising, so a rise it starts also moves at once.
            Trigger(gameTime, ref scene, soundBank);
            Wait(gameTime);
            Falling(gameTime, ref scene, soundBank);
            Rising(gameTime);

            rectangle.Y += actualSpeed.Y;

            base.Update(gameTime);
        }
    }
}
