/*
 * A conveyor sprite that pushes creatures standing on it sideways and animates faster the stronger
 * it is. InitTextures must run before any Belt is built, because it loads the single belt sheet
 * into the shared texture list and records its index in validTextures. Each Belt copies that array
 * as its allowed textures. Each Update then sets platformSpeedX on every creature whose floors
 * contain this belt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Platformer
{
    public sealed class Belt : Sprite
    {
        public enum BeltType
        {
            Left,
            Right
        }

        public BeltType currentType = BeltType.Right;
        public int power = 3;

        public static int[] validTextures;

        public Belt()
            : base()
        {
        }
        public Belt(Point position, Point size, XTexture texture, BeltType type, int power)
            : base(position, size, texture, false)
        {
            this.currentType = type;
            this.power = power;
            this.allowedTextures = Belt.validTextures;

            // Left belts are mirrored so the artwork runs the same way as the push.
            if (currentType == BeltType.Left)
                this.FlipTextureHorz();
        }

        public static void InitTextures(List<XTexture> list, ContentManager gameContent, String name)
        {
            Belt.validTextures = new int[1];

            XTexture belt = new XTexture(gameContent.Load<Texture2D>("images/Belt/" + name + "_Belt"), list.Count(), new Point(9, 1), 8, 8, 
                "images/Belt/" + name + "_Belt", new Point(128, 128));
            belt.free = true;
            list.Add(belt);
            // The index is the slot just appended, which matches the list.Count() passed to
            // XTexture before the Add.
            Belt.validTextures[0] = list.Count - 1;
        }

        public void Update(GameTime gameTime, List<Creature> creatures)
        {
            for (int i = 0; i < creatures.Count; ++i)
            {
                if (creatures[i].floors.Contains(this))
                {
                    switch (this.currentType)
                    {
                        case BeltType.Left:
                            // The push is power tenths of a unit, so the default power 3 gives
                            // -0.3 here and 0.3 for a right belt.
                            creatures[i].platformSpeedX = -(power / 10f);
                            break;

                        case BeltType.Right:
                            creatures[i].platformSpeedX = (power / 10f);
                            break;
                    }
                }
            }

            // Animation speed follows strength: power 3 gives 12 frames per second.
            this.texture.fps = this.power * 3;
            base.Update(gameTime);
        }
    }
}
