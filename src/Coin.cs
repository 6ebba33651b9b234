/*
 * A collectible sprite that puts three textures into a shared texture list and reports a hit when
 * a living, non-ghost player overlaps it. Once inactive, it neither collides nor draws.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace Platformer
{
    public sealed class Coin : Sprite
    {
        /// <summary>
        /// Holds the indices into the shared texture list, not the textures themselves.
        /// InitTextures must fill it before any Coin is built, or the constructor copies null.
        /// </summary>
        public static int[] validTextures;
        public int score = 1;
        public bool inactive = false;

        public Coin()
        { /* Serialisation Use Only */ }

        public Coin(Point position, Point size, XTexture texture)
            : base(position, size, texture , false)
        {
            // Every coin shares this one array reference.
            allowedTextures = validTextures;
            layer = 0.7f;
        }

        public static new void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            validTextures = new int[3];
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Coin/InfectedAppleR"), list.Count(), "images/Coin/InfectedAppleR", new Point(80, 72)));
            // After Add, Count - 1 is the new entry's index, and it matches the list.Count()
            // passed to the constructor. For example, with 10 entries the texture lands at 10 and
            // validTextures[0] becomes 10.
            validTextures[0] = list.Count() - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Coin/InfectedAppleG"), list.Count(), "images/Coin/InfectedAppleG", new Point(80, 72)));
            validTextures[1] = list.Count() - 1;
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Coin/InfectedAppleY"), list.Count(), "images/Coin/InfectedAppleY", new Point(80, 72)));
            validTextures[2] = list.Count() - 1;
        }

        public bool Collision(List<Player> players)
        {
            if (!inactive)
            {
                // Returns as soon as any qualifying player overlaps, so the order of the players
                // list does not change the result.
                for (int i = 0; i < players.Count; i++)
                    if (!players[i].dead && !players[i].ghost && rectangle.Intersects(players[i].rectangle))
                        return true;
                return false;
            }
            return false;
        }

        public sealed override void Draw(SpriteBatch spriteBatch)
        {
            if (!inactive)
                base.Draw(spriteBatch);
        }
    }
}
