/*
 * Defines a background sprite that sets its scrollScale to 0.5 and maps its layer into a band
 * starting at 0.9. InitTextures must run before the textured constructor, because that constructor
 * copies the static validTextures array into allowedTextures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Platformer
{
    public sealed class Background : Sprite
    {
        #region Attributes
        public double power;

        public static int[] validTextures;
        #endregion

        #region Constructors
        public Background() : base()
        {
            this.scrollScale = 0.5;
        }

        public Background(Point position, Point size, XTexture texture) :
            base(position, size, texture, false)
        {
            this.scrollScale = 0.5;
            this.allowedTextures = validTextures;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Appends two textures to the shared list and records each one's list index as Count - 1
        /// right after the add. That index matches the Count passed into XTexture just before the
        /// add. For example, with 10 entries already in the list, Grass gets index 10 and the cave
        /// background gets 11.
        /// </summary>
        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            validTextures = new int[2];
            //now apply all of the names of the variants
            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Sprites/Grass"),
                list.Count(), "images/Sprites/Grass", new Point(128, 128)));
            validTextures[0] = list.Count() - 1;


            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Background/Cave_Background"), 
                list.Count(), "images/Background/Cave_Background", new Point(256, 256)));
            validTextures[1] = list.Count() - 1;
        }

        public sealed override float GetScaledLayer()
        {
            // Layer 0 gives 0.9, layer 0.5 gives 0.95, and layer 1 gives 1.0.
            return (this.layer / 10.0f + 0.9f);
        }
        #endregion
    }
}
