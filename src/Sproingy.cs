/*
 * Acts as a springboard. Each Update, every creature whose floors list holds this sprite gets a
 * forced jump of power times its base jump speed, its mid-air jump back, and sproingyPower set so
 * Creature.Jumping can later cut the boost. The animation rate scales with power. InitTextures
 * must run before the second constructor, because that constructor copies the static
 * validTextures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Platformer
{
    public sealed class Sproingy : Sprite
    {
        public enum SproingyType { Floor = 0, Left = 1, Right = 2 };

        public SproingyType currentType = SproingyType.Floor;
        public double power;
        public bool doubleBounceMe = false;
        public static int[] validTextures;

        public Sproingy() : base()
        {

        }

        public Sproingy(Point position, Point size, XTexture texture, double power, SproingyType type) : base(position, size, texture, false)
        {
            currentType = type;
            this.power = power;
            allowedTextures = validTextures;
            color = new Color(15, 132, 202);
            layer = 0.4f;
        }
        public static void InitTextures(List<XTexture> list, ContentManager gameContent, String name)
        {
            validTextures = new int[1];

            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Sproingy/" + name + "_Sproingy"), 
                list.Count(), "images/Sproingy/" + name + "_Sproingy", new Point(128, 128)));

            validTextures[0] = list.Count() - 1;
        }

        public void Update(GameTime gameTime, List<Creature> creatures, SoundBank soundbank)
        {
            // Animation speed follows power: 1.5 gives ceil(60.0) = 60.
            texture.fps = (int)Math.Ceiling(40.0 * power);
            for (int c = 0; c < creatures.Count; c++)
            {
                // floors comes from the creature's latest collision pass, so any creature standing
                // on this springboard in that pass is launched.
                if (creatures[c].floors.Contains(this))
                {
                    // Only non-monsters trigger the bounce sound.
                    if (!(creatures[c] is Monster))
                        soundbank.PlayCue(Library.Sprite.SoundEffects.classic_video_game_character_jump_06);

                    creatures[c].jumpedTwice = false;
                    creatures[c].forceJump = true;
                    // Uses the base _maxJumpSpeed, so infection doesn't change the launch: power 2
                    // gives 2 × 1.4 = 2.8.
                    creatures[c].forceJumpSpeed = power * creatures[c]._maxJumpSpeed;
                    creatures[c].sproingyPower = power;
                }
            }

            base.Update(gameTime);
        }
    }
}
