/*
 * Defines a sprite for scenery decals. A static loader adds decal textures to a shared texture
 * list and records each one's list index. Every decal built afterwards takes that index array as
 * its allowed textures. Each decal draws in a front or back depth band. A moving decal slides
 * sideways each update and marks itself hidden once it passes the window edge. InitTextures must
 * run before any Decal is built, because the constructors copy the static array reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Platformer
{
    public sealed class Decal : Sprite
    {
        public enum DecalType
        {
            Back,
            Front
        }

        /// <summary>
        /// Null until InitTextures runs. Every decal shares this one array by reference, so a later
        /// InitTextures call gives new decals a fresh array while existing decals keep the old one.
        /// </summary>
        public static int[] validTextures;

        /// <summary>
        /// Picks the depth band in GetScaledLayer.
        /// </summary>
        public DecalType currentType = DecalType.Back;

        public bool canMove = false;
        /// <summary>
        /// Multiplied by elapsed milliseconds in Update, so it is measured in pixels per
        /// millisecond.
        /// </summary>
        public double speed = 0;
        /// <summary>
        /// The sign sets the horizontal travel: positive moves right, negative moves left. It also
        /// picks which window edge Update tests before hiding the decal.
        /// </summary>
        public int direction = 1;
        Point startPosition;

        public Decal()
        {
            allowedTextures = validTextures;
        }

        public Decal(Point position, Point size, XTexture texture)
            : base(position, size, texture,false)
        {
            allowedTextures = validTextures;
            this.startPosition = position;
        }

        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            // Holds 17 slots, filled by the numbered assignments below.
            validTextures = new int[17];

            // The second XTexture argument is list.Count before the add, so it equals the index
            // stored on the next line. The name parameter sets the prefix only for the merger and
            // connector images.
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/" + name + "_Merger"), list.Count(), "images/Decal/" + name + "_Merger", new Point(128, 128)));
            validTextures[0] = list.Count - 1;

            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/" + name + "_Connector"), list.Count(), "images/Decal/" + name + "_Connector", new Point(128, 128)));
            validTextures[1] = list.Count - 1;

            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Signs"), list.Count(), new Point(4, 4), 3 * 4, 3 * 4, "images/Decal/Signs", new Point(90, 90)));
            validTextures[3] = list.Count - 1;

            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Exit"), list.Count(), "images/Decal/Exit", new Point(128, 128)));
            validTextures[4] = list.Count - 1;

            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Grass_Decal1"), list.Count(), "images/Decal/Grass_Decal1", new Point(64, 64)));
            validTextures[5] = list.Count - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Grass_Decal2"), list.Count(), "images/Decal/Grass_Decal2", new Point(64, 64)));
            validTextures[6] = list.Count - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Grass_Decal3"), list.Count(), "images/Decal/Grass_Decal3", new Point(64, 64)));
            validTextures[7] = list.Count - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Grass_RockDecal"), list.Count(), "images/Decal/Grass_RockDecal", new Point(64, 64)));
            validTextures[8] = list.Count - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Grass_Bush"), list.Count(), new Point(2, 1), 1, 1, "images/Decal/Grass_Bush", new Point(128, 104)));
            validTextures[9] = list.Count - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Grass_Shrub"), list.Count(), "images/Decal/Grass_Shrub", new Point(128, 56)));
            validTextures[10] = list.Count - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Cloud"), list.Count(), new Point(2, 2), 3, 3, "images/Decal/Cloud", new Point(192, 128)));
            validTextures[11] = list.Count - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Grass_Pebble"), list.Count(), new Point(2, 1), 1, 1, "images/Decal/Grass_Pebble", new Point(96, 64)));
            validTextures[12] = list.Count - 1;

            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Sand_Bush"), list.Count(), "images/Decal/Sand_Bush", new Point(120, 180)));
            validTextures[13] = list.Count - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Sand_Shrub"), list.Count(), "images/Decal/Sand_Shrub", new Point(128, 168)));
            validTextures[14] = list.Count - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Decal/Sand_Mound"), list.Count(), "images/Decal/Sand_Mound", new Point(80, 48)));
            validTextures[15] = list.Count - 1;

            // Built before adding so that fps and free can be set on it first.
            var torch = new XTexture(gameContent.Load<Texture2D>("images/Decal/Cave_Torch"), list.Count(),new Point(2, 2), 3, 3, "images/Decal/Cave_Torch", new Point(40, 56));
            torch.fps = 15;
            torch.free = true;
            list.Add(torch);
            validTextures[16] = list.Count - 1;
        }

        public override float GetScaledLayer()
        {
            // With layer 2, Front returns 0.2 and Back returns 1.0. For the same layer, the 0.8
            // offset puts back decals in a higher depth range than front decals.
            if(currentType == DecalType.Front)
                return layer / 10f;
            else
                return layer / 10f + 0.8f;
        }

        public void Update(GameTime gameTime, Rectangle window)
        {
            if (canMove)
            {
                // The product is cast to int before direction is applied. At 16 ms and speed 0.05
                // the product is 0.8, which becomes 0, so the decal does not move that frame. At
                // speed 0.1 it moves 1 pixel.
                actualSpeed.X = (int)(gameTime.ElapsedGameTime.Milliseconds * speed) * direction;
                rectangle.X += actualSpeed.X;

                // Hiding waits until the decal is a full rectangle width past the edge. Update
                // only ever sets hide to true and never clears it.
                if (direction > 0)
                {
                    if (drawTest.X > window.Width + rectangle.Width)
                    {
                        hide = true;
                    }
                }
                if (direction < 0)
                {
                    if (drawTest.X < -rectangle.Width)
                    {
                        hide = true;
                    }
                }
            }

            // Runs for every decal, whether or not it moved.
            base.Update(gameTime);
        }
    }
}
