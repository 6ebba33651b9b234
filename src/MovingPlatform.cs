/*
 * Moves a platform back and forth along a straight line centred on initPosition, reaching up to
 * limits pixels either way on each axis, and keeps two marker sprites at the ends of that path for
 * drawing. The constructor works out per-millisecond X and Y speeds from compSpeed and the
 * direction of limits, then builds and places the markers. Each Update reverses direction once the
 * rectangle passes a limit, then steps by speed times elapsed milliseconds. With hasToBeTouching
 * set, the platform stays still until a player stands on it and parks again once it comes back
 * past the left limit.
 */
using System;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Platformer
{
    // Moving Platform sprites
    public sealed class MovingPlatform : Sprite
    {
        public enum PosType { Start, Middle, End};
        /// <summary>
        /// Multiplier on the step each frame: 1 or -1 while moving, 0 while parked in the
        /// touch-triggered mode.
        /// </summary>
        public int direction = 1;
        public Vector2 speed;
        public float compSpeed;
        /// <summary>
        /// Largest offset from initPosition on each axis, used both as the turnaround bound and as
        /// the marker offset.
        /// </summary>
        public Point limits;
        public Point initPosition;
        public Point startPosition;
        public PosType currType = PosType.Middle;
        public List<Sprite> limitsDisplay;
        public bool hasToBeTouching = false;
        public bool stopAtLimit = false;
        /// <summary>
        /// Once set, this stops all movement in Update, and nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool stopped = false;
        public bool hasTouched = false;
        
        /// <summary>
        /// Holds the texture index recorded by InitTextures; it is null until InitTextures runs, so
        /// platforms built before then get a null allowedTextures.
        /// </summary>
        public static int[] validTextures;

        public MovingPlatform()
        {
            allowedTextures = validTextures;
        }

        // Constructor 
        public MovingPlatform(Point position, Point size, XTexture texture, float speed, Point limits)
            : base(position, size, texture, false)
        {
            this.compSpeed = speed;
            this.limits = limits;
            this.initPosition = position;
            // AddLimitSprites must come before UpdateLimits, which indexes limitsDisplay[0] and
            // limitsDisplay[1].
            SetSpeed();
            AddLimitSprites();
            SetStartPosition();
            UpdateLimits();
            this.allowedTextures = validTextures;
            
        }

        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            validTextures = new int[1];
            list.Add(new XTexture(
                    gameContent.Load<Texture2D>("images/MovingPlatform/Grass_MP"),
                    list.Count(), "images/MovingPlatform/Grass_MP", new Point(128, 128)
                    ));
            // The texture was just appended, so its index is the last one; with 5 textures already
            // in the list it gets index 5.
            validTextures[0] = list.Count - 1;
        }

        // Sets the start position depending on end limits
        public void SetStartPosition()
        {
            // Example: initPosition (500,300) with limits (100,0) gives (400,300) for Start,
            // (500,300) for Middle and (600,300) for End.
            switch (currType)
            {
                case PosType.Start:
                    startPosition = new Point(initPosition.X - limits.X, initPosition.Y - limits.Y);
                    break;
                case PosType.Middle:
                    startPosition = new Point(initPosition.X, initPosition.Y);
                    break;
                case PosType.End:
                    startPosition = new Point(initPosition.X + limits.X, initPosition.Y + limits.Y);
                    break;
            }
        }

        // Adds all limits
        public void AddLimitSprites()
        {
            limitsDisplay = new List<Sprite>();
                    limitsDisplay.Add(new Sprite(new Point(rectangle.X, rectangle.Y),
                        new Point(rectangle.Width, rectangle.Height), texture, false));
                    limitsDisplay.Add(new Sprite(new Point(rectangle.X, rectangle.Y),
                        new Point(rectangle.Width, rectangle.Height), texture, false));
        }
        // Clones sprite
        public sealed override Sprite Clone()
        {
            MovingPlatform ret = (MovingPlatform)this.MemberwiseClone();
            // Without this step the copy would share the original's marker list. The new markers
            // start on the platform's rectangle until UpdateLimits runs.
            ret.AddLimitSprites();
            return ret;
        }
        // Updates limitsDisplay
        public void UpdateLimits()
        {
            limitsDisplay[0].rectangle.Width = rectangle.Width;
            limitsDisplay[0].rectangle.Height = rectangle.Height;
            // Marker 0 sits at the low end of the path and marker 1 at the high end.
            limitsDisplay[0].rectangle.X = this.rectangle.X -limits.X;
            limitsDisplay[0].rectangle.Y = this.rectangle.Y -limits.Y;

            limitsDisplay[1].rectangle.Width = rectangle.Width;
            limitsDisplay[1].rectangle.Height = rectangle.Height;
            limitsDisplay[1].rectangle.X = this.rectangle.X + limits.X;
            limitsDisplay[1].rectangle.Y = this.rectangle.Y + limits.Y;

            limitsDisplay[0].texture = texture;
            limitsDisplay[1].texture = texture;
        }
        
        // Calculates the actual Speed for y and x
        public void SetSpeed()
        {
            // Example: limits (100,0) gives an angle of pi/2, so speed is (compSpeed, about
            // 6e-17); the check below snaps the tiny Y to 0.
            double angle = Math.Atan2(limits.X, limits.Y);
            speed.X = (float)(compSpeed * Math.Sin(angle));
            speed.Y = (float)(compSpeed * Math.Cos(angle));
            if(speed.X < 0.00001f)
            {
                speed.X = 0f;
            }
            if (speed.Y < 0.00001f)
            {
                speed.Y = 0f;
            }
        }

        // Calculates the new co-ordinates
        public void Update(GameTime gameTime, List<Player> players)
        {
            //Linearly movement
            if (hasToBeTouching)
            {
                bool exceptional = false;
                for (int i = 0; i < players.Count; i++)
                {
                    // Only the first touch counts. Marking it exceptional keeps the out-of-range
                    // check below from parking the platform in that same frame.
                    if (players[i].floors.Contains(this) && !hasTouched)
                    {
                        hasTouched = true;
                        direction = 1;
                        exceptional = true;
                        break;
                    }
                }
                if (hasTouched)
                {
                    if ((rectangle.X > initPosition.X + limits.X || rectangle.X < initPosition.X - limits.X) ||
                        (rectangle.Y > initPosition.Y + limits.Y || rectangle.Y < initPosition.Y - limits.Y))
                    {
                        // Passing the left limit on the way back parks the platform exactly on
                        // that limit and re-arms the touch trigger; any other overrun just
                        // reverses direction.
                        if (!exceptional && rectangle.X < initPosition.X - limits.X)
                        {
                            hasTouched = false;
                            direction = 0;
                            rectangle.X = initPosition.X - limits.X;
                        }
                        else
                            direction *= -1;
                    }
                }
                // Until a player touches it, the platform stays parked.
                else
                    direction = 0;
            }
            else
            {
                // Range is measured from initPosition, not startPosition, and direction flips only
                // after the rectangle has moved past a limit.
                if ((rectangle.X > initPosition.X + limits.X || rectangle.X < initPosition.X - limits.X) ||
               (rectangle.Y > initPosition.Y + limits.Y || rectangle.Y < initPosition.Y - limits.Y)
               )
                {
                    direction *= -1;
                    // The platform stops for good only when it overruns the upper bound, where Y
                    // is smaller than initPosition.Y - limits.Y.
                    if (rectangle.Y < initPosition.Y - limits.Y)
                    {
                        if (stopAtLimit)
                        {
                            stopped = true;
                        }
                    }
                }
            }
            
            if (!stopped)
            {
                // The step is rounded up to a whole pixel: at speed 0.2 with 16 elapsed
                // milliseconds, 3.2 becomes 4 pixels in the current direction.
                actualSpeed.X = (int)Math.Ceiling(speed.X * gameTime.ElapsedGameTime.Milliseconds) * direction;
                actualSpeed.Y = (int)Math.Ceiling(speed.Y * gameTime.ElapsedGameTime.Milliseconds) * direction;

                rectangle.X += this.actualSpeed.X;
                rectangle.Y += this.actualSpeed.Y;
            }

            base.Update(gameTime);
        }

        // Draw the limits
        public void DrawLimits(Camera camera, Rectangle window)
        {
            for (int i = 0; i < limitsDisplay.Count; i++)
            {
                camera.Draw(limitsDisplay[i], window);
            }
        }
    }
}
