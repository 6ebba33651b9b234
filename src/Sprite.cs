/*
 * Base class for scene objects. It holds a world rectangle with collision offsets and provides
 * edge tests that return how deep another rectangle sits in one side, or -1 when it does not. It
 * also runs grid-based frame animation driven by a millisecond timer, a flashing safe period, and
 * the world-to-screen transform used when drawing. Transform must run before Draw for scrolling
 * sprites, because Draw reads the screen position that Transform stores. InitTextures appends
 * textures to a shared list and keeps their indices, and the constructor copies that index array
 * into allowedTextures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Platformer
{
    public class Sprite
    {
        /* Settings */
        public string name = "default";
        /// <summary>
        /// Indices into the shared texture list that this sprite may use; the constructor copies
        /// the static validTextures array reference.
        /// </summary>
        public int[] allowedTextures;
        public Rectangle rectangle;
        /// <summary>
        /// Size of one animation frame in texture pixels, set by Transform as the rectangle size
        /// divided by textureScale.
        /// </summary>
        public Point scaledRectangle;
        public Point actualSpeed = new Point(0, 0);
        /// <summary>
        /// Added field by field to rectangle in GetCollisionRectangle, so its Width and Height grow
        /// or shrink the hitbox rather than setting its size.
        /// </summary>
        public Rectangle collisionOffsets;

        /* Timers */
        public bool safePeriod = false;
        /// <summary>
        /// Safe period lasts more than maxSafeTime (2000) ms, and flash toggles each time more than
        /// maxSafeFlashTime (100) ms passes.
        /// </summary>
        public double safeTime = 0;
        public double maxSafeTime = 2000;

        public bool flash = false;
        public double safeFlashTime = 0;
        public double maxSafeFlashTime = 100;

        /* Draw Settings */
        public SpriteEffects spriteEffects = SpriteEffects.None;
        public bool noScroll = false;
        /// <summary>
        /// Draw depth; GetScaledLayer halves it for scrolling sprites.
        /// </summary>
        public float layer = 0.5f;
        public double scale = 1;
        /// <summary>
        /// World units per texture pixel. scale is the camera zoom, and scrollScale multiplies the
        /// camera offset as well, so values below 1 make a sprite scroll more slowly.
        /// </summary>
        public double textureScale = 1;
        public double scrollScale = 1;
        public Vector2 drawTest;
        public Color color = Color.White;

        public XTexture texture;
        public int frame = 0;

        /// <summary>
        /// Milliseconds since the last frame step; Update always adds to it, and NextFrame and
        /// ChangeAnim reset it.
        /// </summary>
        public int frameTimer = 0;

        public float rotation = 0;
        public Vector2 origin = new Vector2(0, 0);

        /* Attributes */
        private XTexture nextTexture;
        public bool restricted = false;
        public bool adjust = false;
        public bool quickToNextAnim = false;
        public bool incHazardChance = false;
        public bool incCoinChance = false;

        public bool hasHazard = false;

        public bool restrictedCoin = false;
        public bool restrictedThwumper = false;
        public bool restrictedMonster = false;

        public bool slippy = false;
        public bool sticky = false;

        /// <summary>
        /// Reused buffer that GetCollisionRectangle fills; GetDistance reads it right after filling
        /// it.
        /// </summary>
        public Rectangle colRec = Rectangle.Empty;

        /*Extra Graphics*/
        public float alphaValue = 1;

        public bool overrideFree = false;

        /* Globals */
        private const int delta = 2;
        public bool hide = false;

        public static int[] validTextures = null;

        public Sprite()
        {

        }

        public Sprite(Point position, Point size, XTexture texture, bool slippy)
        {
            rectangle = new Rectangle(position.X, position.Y, size.X, size.Y);
            collisionOffsets = new Rectangle(0, 0, 0, 0);
            this.texture = texture;
            allowedTextures = validTextures;
            this.slippy = slippy;
        }

        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {

            // Slot i holds the list index of the texture added for that role. The count passed in
            // matches the index the texture receives, because it is read before the add.
            validTextures = new int[9];

            list.Add(new XTexture(
               gameContent.Load<Texture2D>("images/Sprites/" + name),
               list.Count(),
               "images/Sprites/" + name,
               new Point(128, 128)
               ));

            validTextures[0] = list.Count() - 1;

            list.Add(new XTexture(
               gameContent.Load<Texture2D>("images/MovingPlatform/Grass_MPH"),
               list.Count(),
               "images/MovingPlatform/Grass_MPH",
               new Point(128, 112)
               ));

            validTextures[1] = list.Count() - 1;

            list.Add(new XTexture(
               gameContent.Load<Texture2D>("images/MovingPlatform/Grass_MPH"),
               list.Count(),
               "images/MovingPlatform/Grass_MPH",
               new Point(128, 112)
               ));

            validTextures[2] = list.Count() - 1;

            list.Add(new XTexture(
               gameContent.Load<Texture2D>("images/Checkpoint/" + name + "_CP"),
               list.Count(),
               "images/Checkpoint/" + name + "_CP",
               new Point(128, 128)
               ));

            validTextures[3] = list.Count() - 1;

            list.Add(new XTexture(
               gameContent.Load<Texture2D>("images/Sprites/" + name + "_Rock"),
               list.Count(),
               "images/Sprites/" + name + "_Rock",
               new Point(128, 128)
               ));

            validTextures[4] = list.Count() - 1;


            list.Add(new XTexture(
               gameContent.Load<Texture2D>("images/Sprites/" + name + "_Goo"),
               list.Count(),
               "images/Sprites/" + name + "_Goo",
               new Point(128, 128)
               ));

            validTextures[6] = list.Count() - 1;

            list.Add(new XTexture(
               gameContent.Load<Texture2D>("images/Sprites/" + name + "_Web"),
               list.Count(),
               "images/Sprites/" + name + "_Web",
               new Point(128, 128)
               ));

            validTextures[7] = list.Count() - 1;

            list.Add(new XTexture(
               gameContent.Load<Texture2D>("images/Sprites/" + name + "_Sproingy" + name),
               list.Count(),
               "images/Sprites/" + name + "_Sproingy" + name,
               new Point(128, 128)
               ));

            validTextures[8] = list.Count() - 1;

        }

        /// <summary>
        /// Unlike ChangeAnim, this keeps the current frame and frameTimer.
        /// </summary>
        public void ChangeTexture(List<XTexture> textures, int textureIndex)
        {
            texture = textures[textureIndex];
        }

        public virtual Sprite Clone()
        {
            // MemberwiseClone is shallow: reference fields such as texture and allowedTextures
            // stay shared with the original, while struct fields like rectangle are copied.
            return (Sprite)this.MemberwiseClone();
        }

        public bool IsBetweenLeftAndRight(Sprite player)
        {
            return IsBetweenLeftAndRight(player.GetCollisionRectangle());
        }

        public bool IsBetweenLeftAndRight(Rectangle _rectangle)
        {
            //               player right bound > col left bound            player left bound < col right bound
            if ((_rectangle.X + _rectangle.Width > GetCollisionRectangle().X && _rectangle.X < GetCollisionRectangle().X + GetCollisionRectangle().Width)) return true;
            // The test is strict, so rectangles that only share an edge do not count. With a
            // collision X of 100 and width 50, a rectangle at X 150 fails because 150 < 150 is
            // false.
            return false;
        }

        public bool IsBetweenTopAndBottom(Sprite player)
        {
            return IsBetweenTopAndBottom(player.GetCollisionRectangle());
        }

        public bool IsBetweenTopAndBottom(Rectangle _rectangle)
        {
            if ((_rectangle.Y + _rectangle.Height > GetCollisionRectangle().Y && _rectangle.Y < GetCollisionRectangle().Y + GetCollisionRectangle().Height)) return true;
            return false;
        }

        public bool IsBetweenTopAndBottomWithMargin(Rectangle _rectangle)
        {
            // A sprite no more than 1.5 times as tall as the given rectangle never counts as
            // overlapping it vertically.
            if (GetCollisionRectangle().Height <= _rectangle.Height * 1.5) return false;

            return IsBetweenTopAndBottom(_rectangle);
        }

        /*COLLISION STUFF*/
        public double isTouchingFloor(Sprite player)
        {
            return isTouchingFloor(player.GetCollisionRectangle());
        }

        public double isTouchingFloor(Rectangle _rectangle)
        {

            if (IsBetweenLeftAndRight(_rectangle))
            {
                // y is this sprite's top minus the other rectangle's bottom. Example: top 200 and
                // height 40. A bottom at 210 gives y = -10 and returns 10. A bottom at exactly 200
                // gives 0, which still counts. A bottom at 240 gives -40, which fails.
                double y = GetCollisionRectangle().Y - _rectangle.Y - _rectangle.Height;

                if (y > -GetCollisionRectangle().Height && y <= 0)
                    return Math.Abs(y);
            }

            return -1;

        }

        public double isTouchingRoof(Sprite player)
        {
            if (this.Equals(player)) return -1;

            return isTouchingRoof(player.GetCollisionRectangle());
        }

        public double isTouchingRoof(Rectangle _rectangle)
        {
            if (IsBetweenLeftAndRight(_rectangle))
            {
                // y is the other rectangle's top minus this sprite's bottom. It touches when that
                // top lies inside this sprite, above or on its bottom edge, and the result is the
                // overlap depth.
                double y = _rectangle.Y - GetCollisionRectangle().Y - GetCollisionRectangle().Height;
                if (y > -GetCollisionRectangle().Height && y <= 0)
                    return Math.Abs(y);
            }

            return -1;
        }

        public double isTouchingWallOnLeft(Sprite player)
        {
            if (this.Equals(player)) return -1;

            return isTouchingWallOnLeft(player.GetCollisionRectangle());
        }

        public double isTouchingWallOnLeft(Rectangle _rectangle)
        {
            if (IsBetweenTopAndBottom(_rectangle))
            {
                // Touches when the other rectangle's left edge lies inside this sprite, past its
                // left edge and up to its right edge; the result is how far it reaches in.
                double x = _rectangle.X - GetCollisionRectangle().X - GetCollisionRectangle().Width;
                if (x > -GetCollisionRectangle().Width && x <= 0)
                    return Math.Abs(x);
            }

            return -1;
        }

        public double isTouchingWallOnRight(Sprite player)
        {
            if (this.Equals(player)) return -1;

            return isTouchingWallOnRight(player.GetCollisionRectangle());
        }

        public double isTouchingWallOnRight(Rectangle _rectangle)
        {
            if (IsBetweenTopAndBottom(_rectangle))
            {
                // Touches when the other rectangle's right edge lies from this sprite's left edge
                // up to just before its right edge. The result is how far that edge has gone past
                // the left side.
                double x = _rectangle.X + _rectangle.Width - GetCollisionRectangle().X;
                if (x >= 0 && x < GetCollisionRectangle().Width)
                    return Math.Abs(x);
            }

            return -1;
        }
        public bool isLedgeOnRight(Sprite player)
        {
            // True when the player stands on this sprite and the player's horizontal centre is at
            // or past this sprite's right edge. Example: a sprite spanning 0 to 100 and a player
            // 20 wide at X 90 has its centre at 100, so this returns true.
            if (isTouchingFloor(player.GetCollisionRectangle()) >= 0)
                if (!(player.GetCollisionRectangle().X + (player.GetCollisionRectangle().Width / 2) < GetCollisionRectangle().X + GetCollisionRectangle().Width))
                    return true;

            return false;
        }

        public bool isLedgeOnLeft(Sprite player)
        {
            // The mirror case: the player stands on this sprite and the player's centre is at or
            // left of its left edge.
            if (isTouchingFloor(player) >= 0)
                if (!(player.GetCollisionRectangle().X + (player.GetCollisionRectangle().Width / 2) > GetCollisionRectangle().X))
                    return true;

            return false;
        }

        public virtual bool isTouching(Sprite player)
        {
            // True if any one of the four edge tests finds contact.
            if (isTouchingFloor(player) >= 0 || isTouchingRoof(player) >= 0 || isTouchingWallOnLeft(player) >= 0 || isTouchingWallOnRight(player) >= 0)
                return true;
            else
                return false;
        }

        public virtual bool isTouching(Rectangle _rectangle)
        {
            if (isTouchingFloor(_rectangle) >= 0 || isTouchingRoof(_rectangle) >= 0 || isTouchingWallOnLeft(_rectangle) >= 0 || isTouchingWallOnRight(_rectangle) >= 0)
                return true;
            else
                return false;
        }

        public Rectangle GetCollisionRectangle()
        {
            // A hidden Projectile returns an empty rectangle at the origin instead of its real
            // bounds.
            if (hide && this is Projectile) return Rectangle.Empty;

            colRec.X = rectangle.X + collisionOffsets.X;
            colRec.Y = rectangle.Y + collisionOffsets.Y;
            colRec.Width = rectangle.Width + collisionOffsets.Width;
            colRec.Height = rectangle.Height + collisionOffsets.Height;

            return colRec;
        }

        public void RemoveSpriteEffects()
        {
            spriteEffects = SpriteEffects.None;
        }

        public void FlipTextureHorz()
        {
            if (spriteEffects == SpriteEffects.FlipHorizontally)
                spriteEffects = SpriteEffects.None;
            else
                spriteEffects = SpriteEffects.FlipHorizontally;
        }

        public void TurnLeft()
        {
            spriteEffects = SpriteEffects.FlipHorizontally;
        }

        public void TurnRight()
        {
            spriteEffects = SpriteEffects.None;
        }

        protected double GetDistance(Sprite a, Sprite b)
        {
            // These calls only refresh colRec on each sprite; the distance is measured between the
            // centres of those collision rectangles, using integer halves of the widths and
            // heights.
            a.GetCollisionRectangle();
            b.GetCollisionRectangle();
            return Math.Sqrt(Math.Pow((a.colRec.X + a.colRec.Width / 2) - (b.colRec.X + b.colRec.Width / 2), 2) + Math.Pow((a.colRec.Y + a.colRec.Height / 2) - (b.colRec.Y + b.colRec.Height / 2), 2));
        }

        protected double GetDistance(Point a, Point b)
        {
            return Math.Sqrt(Math.Pow((a.X) - (b.X), 2) + Math.Pow((a.Y) - (b.Y), 2));
        }

        public void FlipTextureVert()
        {
            if (spriteEffects == SpriteEffects.FlipVertically)
                spriteEffects = SpriteEffects.None;
            else
                spriteEffects = SpriteEffects.FlipVertically;
        }

        public void SafePeriod(GameTime gameTime)
        {
            if (safePeriod)
            {
                // Each time more than 100 ms builds up, the flash state flips and the count
                // restarts, so the sprite blinks about five times a second. After more than 2000
                // ms everything resets and the period ends with flash off.
                safeFlashTime += gameTime.ElapsedGameTime.Milliseconds;
                if (safeFlashTime > maxSafeFlashTime)
                {
                    safeFlashTime = 0;
                    flash = !flash;
                }

                safeTime += gameTime.ElapsedGameTime.Milliseconds;
                if (safeTime > maxSafeTime)
                {
                    safeTime = 0;
                    safeFlashTime = 0;
                    safePeriod = false;
                    flash = false;
                }
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            frameTimer += gameTime.ElapsedGameTime.Milliseconds;
            // Time always builds up, but frames only step on their own for free textures or when
            // overrideFree is set.
            if (texture.free || overrideFree) NextFrame();

            SafePeriod(gameTime);
        }

        private double[] pos;

        private void SetScreenPosition(Point cameraPosition, Rectangle window)
        {
            pos = new double[2];

            // The camera offset is scaled and then centred in the window. Example: X 500, camera
            // 400, scale 1, scrollScale 0.5 and window width 800 give 100 * 0.5 + 400 = 450.
            pos[0] = (int)((rectangle.X - cameraPosition.X) * scale * scrollScale + (window.Width / 2));
            pos[1] = (int)((rectangle.Y - cameraPosition.Y) * scale * scrollScale + (window.Height / 2));

            drawTest = new Vector2((float)pos[0], (float)pos[1]);
        }

        public void Transform(Point position, double scale, Rectangle window)
        {

            this.scale = scale;
            // An empty window skips the screen position, which Draw relies on for noScroll
            // sprites.
            if (!window.IsEmpty)
                SetScreenPosition(position, window);

            scaledRectangle = new Point((int)(rectangle.Width / textureScale), (int)(rectangle.Height / textureScale));
        }

        private Rectangle GetSourceRectangle()
        {
            // Frames are counted across the grid row by row. Example: with 14 columns, frame 15 is
            // column 1 of row 1.
            Point framePosition = new Point(frame % texture.grid.X, frame / texture.grid.X);

            return new Rectangle(
                (scaledRectangle.X) * (framePosition.X),
                (scaledRectangle.Y) * (framePosition.Y),
                scaledRectangle.X,
                scaledRectangle.Y);
        }

        public virtual float GetScaledLayer()
        {
            if (noScroll)
                return layer;
            else
                return layer / 2;
        }

        public void SnapToTexture()
        {
            // Sizes the rectangle to one grid cell of the texture times textureScale.
            rectangle.Width = (int)(texture.getTexture().Bounds.Width * textureScale / texture.grid.X);
            rectangle.Height = (int)(texture.getTexture().Bounds.Height * textureScale / texture.grid.Y);
        }

        public void SnapTextureToRectangleX()
        {
            // Uses the whole texture width, not one grid cell, to work out the scale.
            textureScale = (double)rectangle.Width / texture.getTexture().Bounds.Width;
        }

        public void SnapTextureToRectangleY()
        {
            textureScale = (double)rectangle.Height / texture.getTexture().Bounds.Height;
        }

        public void RepeatX()
        {
            RepeatX(1);
        }

        public void RepeatX(int mult)
        {
            // Widens the rectangle by mult frame widths at the current textureScale.
            rectangle.Width = rectangle.Width + (int)(texture.getTexture().Bounds.Width * textureScale / texture.grid.X * mult);
        }

        public void RepeatY()
        {
            RepeatY(1);
        }

        public void RepeatY(int mult)
        {
            rectangle.Height = rectangle.Height + (int)(texture.getTexture().Bounds.Height * textureScale / texture.grid.Y * mult);
        }

        public void ReduceX()
        {
            // Takes one frame width off, but never leaves less than one frame width.
            rectangle.Width = (rectangle.Width - (int)(texture.getTexture().Bounds.Width * textureScale / texture.grid.X));
            if (rectangle.Width < (int)(texture.getTexture().Bounds.Width * textureScale / texture.grid.X))
                rectangle.Width = (int)(texture.getTexture().Bounds.Width * textureScale / texture.grid.X);
        }

        public void ReduceY()
        {
            rectangle.Height = (rectangle.Height - (int)(texture.getTexture().Bounds.Height * textureScale / texture.grid.Y));
            if (rectangle.Height < (int)(texture.getTexture().Bounds.Height * textureScale / texture.grid.Y))
                rectangle.Height = (int)(texture.getTexture().Bounds.Height * textureScale / texture.grid.Y);
        }

        public void NextToEndFrame()
        {
            // Runs at twice the texture's fps and moves the frame delta steps toward changeFrame,
            // then switches to nextTexture. Example: changeFrame 10 and frame 3 go to 5, 7 and 9;
            // 9 is within 2 of 10, so the next step swaps animations.
            if (frameTimer > 1000 / (texture.fps * 2))
            {
                frameTimer = 0;


                if (frame > texture.changeFrame + delta)
                    frame -= delta;
                else if (frame < texture.changeFrame - delta)
                    frame += delta;
                else
                {
                    if (nextTexture.useChangeFrame)
                        ChangeAnim(nextTexture.changeFrame, nextTexture);
                    else
                        ChangeAnim(0, nextTexture);
                }

            }
        }

        public void ChangeAnim(int frame, XTexture texture)
        {
            this.frame = frame;
            this.texture = texture;
            // Restarting the timer gives the new animation a full first frame, and clearing the
            // flag returns NextFrame to normal stepping.
            frameTimer = 0;
            quickToNextAnim = false;
        }

        public void QueueAnim(XTexture texture)
        {
            nextTexture = texture;
            quickToNextAnim = true;
        }

        public void ForceNextFrame()
        {
            // Steps without timers, loops or holds; maxFrames is the last valid frame, so the
            // frame wraps to 0 only after passing it.
            frame++;
            if (frame > texture.maxFrames)
                frame = 0;
        }

        public void NextFrame()
        {

            // While an animation is queued, NextToEndFrame replaces normal stepping.
            if (quickToNextAnim) { NextToEndFrame(); return; }


            if (texture.fps > 0 && frameTimer > 1000 / texture.fps)
            {
                frameTimer = 0;

                frame++;

                // The middle loop is checked first. Otherwise, a holdFrame other than 0 freezes
                // the animation there: with holdFrame 5, every later step sets the frame back to
                // 5. Without a hold, looping textures restart at 0 and the others stay on
                // maxFrames.
                if (texture.middleLoop && frame > texture.loopEndFrame)
                    frame = texture.loopStartFrame;
                else if (frame > texture.maxFrames ||
                    (texture.holdFrame != 0 && frame >= texture.holdFrame))
                {

                    if (frame >= texture.holdFrame && texture.holdFrame != 0)
                        frame = texture.holdFrame;
                    else if (texture.loop)
                        frame = 0;
                    else
                        frame = texture.maxFrames;
                }

            }

        }

        public void DoGradient(Point dimensions, Color c1, Color c2)
        {
            // Setting the tint to white stops the draw colour from altering the generated
            // gradient.
            this.color = Color.White;
            Texture2D texture = new Texture2D(this.texture.getTexture().GraphicsDevice, dimensions.X, dimensions.Y);

            Color[] colorArray = new Color[dimensions.X * dimensions.Y];

            int colorIndex = 0;
            int step = 18;

            double diffR = c2.R - c1.R;
            double diffG = c2.G - c1.G;
            double diffB = c2.B - c1.B;

            // The colour changes once every 18 rows, so each step is the full difference divided
            // by the whole number of bands. Example: 180 rows give 10 bands, each moving a tenth
            // of the way from c1 to c2.
            double stepR = diffR / (dimensions.Y / step);
            double stepG = diffG / (dimensions.Y / step);
            double stepB = diffB / (dimensions.Y / step);

            double curR = c1.R;
            double curG = c1.G;
            double curB = c1.B;

            for (int x = 0; x < colorArray.Length; x++)
            {
                colorArray[x] = new Color((int)curR, (int)curG, (int)curB);

                // Pixels are laid out row by row, so x / dimensions.X is the row. The colour
                // advances on the first pixel of each row that is a multiple of 18.
                if (x / dimensions.X > colorIndex && x / dimensions.X % step == 0)
                {
                    curR += stepR;
                    curG += stepG;
                    curB += stepB;

                    colorIndex = x / dimensions.X;
                }

            }

            texture.SetData(colorArray);
            // Replaces the image inside the current XTexture rather than swapping in a new
            // XTexture.
            this.texture.setTexture(texture);
        }

        public void DoGradient(Point dimensions)
        {

            Texture2D texture = new Texture2D(this.texture.getTexture().GraphicsDevice, dimensions.X, dimensions.Y);

            Color[] colorArray = new Color[dimensions.X * dimensions.Y];

            int index = 0;

            int r = 0, g = 0, b = 0;
            for (int z = 0; z < colorArray.Length; z++)
            {
                index = z / dimensions.X;

                // Shading runs from 50% of the current colour at the top toward 100% at the
                // bottom. The middle row gets 0.75.
                double percentage = (double)index / dimensions.Y;

                percentage = (percentage * .5) + .5;

                r = (int)(this.color.R * percentage);
                g = (int)(this.color.G * percentage);
                b = (int)(this.color.B * percentage);

                colorArray[z] = new Color(r, g, b);
            }

            texture.SetData(colorArray);
            this.texture.setTexture(texture);
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (!hide)
            {

                // Scrolling sprites draw at drawTest, so they show wherever the last Transform
                // placed them.
                if (!noScroll)
                    spriteBatch.Draw(texture.getTexture(), drawTest, GetSourceRectangle(), color * alphaValue, rotation, origin, (float)(scale * textureScale), spriteEffects, GetScaledLayer());
                else
                {
                    // Resets scale to 1 and refreshes scaledRectangle without touching drawTest,
                    // then draws at the rectangle's raw coordinates as screen pixels.
                    Transform(new Point(0, 0), 1, Rectangle.Empty);
                    spriteBatch.Draw(texture.getTexture(), new Vector2(rectangle.X, rectangle.Y), GetSourceRectangle(), color * alphaValue, rotation, origin, (float)(scale * textureScale), spriteEffects, GetScaledLayer());
                }

            }
        }
    }
}
