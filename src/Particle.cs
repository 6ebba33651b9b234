/*
 * Animates a short-lived particle that spins, shrinks and drifts away from its spawn point. Each
 * update rebuilds its position from origPosition plus accumulated offsets instead of adding to the
 * current rectangle, so position changes made elsewhere are overwritten. InitTextures loads one
 * particle and three blob textures into the shared list, storing their indexes in validTextures
 * and keeping direct static references to each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Platformer
{
    public sealed class Particle : Sprite
    {
        #region Attributes
        public enum Direction
        {
            Left, Middle, Right
        }
        /// <summary>
        /// Left and Right drift the particle sideways. Middle adds no horizontal movement.
        /// </summary>
        public Direction dir = Direction.Middle;
        public Point origPosition;

        public static int[] validTextures;

        public static XTexture particleTexture;
        public static XTexture blob1Texture;
        public static XTexture blob2Texture;
        public static XTexture blob3Texture;

        /// <summary>
        /// Store the accumulated drift in pixels as floats, so sub-pixel growth is kept between
        /// frames even though the rectangle takes truncated integers.
        /// </summary>
        public float xOff = 0.0f;
        public float yOff = 0.0f;
        /// <summary>
        /// These rates are per millisecond. At 16 ms per frame, yOff grows 1.28 and xOff grows 0.64
        /// per frame.
        /// </summary>
        public float yScale = 0.08f;
        public float xScale = 0.04f;

        //rotation scaling rate
        public float rotRateScale = 0.004f;
        //shrink rate scaling rate
        public float shrinkRateScale = 0.004f;
        /// <summary>
        /// Flips vertical drift upward. The default of false drifts downward, toward increasing Y.
        /// </summary>
        public bool up = false;
        #endregion

        #region Constructors
        public Particle()
        {
        }

        public Particle(Point position, Point size, XTexture texture, Direction dir)
            : base(position, size, texture, false)
        {
            this.allowedTextures = validTextures;

            this.dir = dir;
            this.origPosition = position;

            //for controlling the rotation
            this.origin = new Vector2(size.X / 2, size.Y / 2);

            this.color = new Color(170, 170, 170);
        }

        /// <summary>
        /// The particle and the three blob textures join the shared list in validTextures[0..3].
        /// </summary>
        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            validTextures = new int[4];
            particleTexture = new XTexture(gameContent.Load<Texture2D>("images/Particle/Particle"),
                list.Count(), "images/Particle/Particle", new Point(24, 24));
            list.Add(particleTexture);
            validTextures[0] = list.Count() - 1;

            blob1Texture = new XTexture(gameContent.Load<Texture2D>("images/Particle/Blob"),
                list.Count(), "images/Particle/Blob", new Point(48, 48));
            list.Add(blob1Texture);
            validTextures[1] = list.Count() - 1;

            blob2Texture = new XTexture(gameContent.Load<Texture2D>("images/Particle/Blob2"),
                list.Count(), "images/Particle/Blob2", new Point(48, 48));
            list.Add(blob2Texture);
            validTextures[2] = list.Count() - 1;

            blob3Texture = new XTexture(gameContent.Load<Texture2D>("images/Particle/Blob3"),
                list.Count(), "images/Particle/Blob3", new Point(48, 48));
            list.Add(blob3Texture);
            validTextures[3] = list.Count() - 1;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Uses the bare layer scaled by a tenth, with no band offset.
        /// </summary>
        public sealed override float GetScaledLayer()
        {
            return (this.layer / 10.0f);
        }

        public sealed override void Update(GameTime gameTime)
        {
            // The rotation and shrink grow linearly with elapsed time. For example, a textureScale
            // of 1.0 falls by 0.064 each 16 ms frame and reaches 0 after 250 ms.
            this.rotation += gameTime.ElapsedGameTime.Milliseconds * rotRateScale;
            this.textureScale -= gameTime.ElapsedGameTime.Milliseconds * shrinkRateScale;

            xOff += gameTime.ElapsedGameTime.Milliseconds * xScale;
            yOff += gameTime.ElapsedGameTime.Milliseconds * yScale;

            // After 100 ms, yOff is 8.0 and xOff is 4.0, so a Right, downward particle sits at
            // origPosition + (4, 8). Casting truncates, so an offset of 7.9 moves it by 7.
            this.rectangle.X = this.origPosition.X;
            this.rectangle.Y = this.origPosition.Y;
            #region Direction Set
            switch(this.dir)
            {
                case Direction.Left:
                    this.rectangle.X -= (int)xOff;
                    break;
                case Direction.Right:
                    this.rectangle.X += (int)xOff;
                    break;
            }

            if (this.up)
                this.rectangle.Y -= (int)yOff;
            else
                this.rectangle.Y += (int)yOff;

            // Clamped so the scale never goes negative. It stays at 0 instead.
            if (this.textureScale < 0.0f)
                this.textureScale = 0.0f;
            #endregion

            this.SnapToTexture();
            base.Update(gameTime);
        }
        #endregion
    }
}
