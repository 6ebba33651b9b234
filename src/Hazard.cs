/*
 * Defines damaging sprites that call Hurt on any player touching them who is neither dead nor a
 * ghost. InitTextures appends the three hazard textures to the shared texture list and records
 * their list indices in validTextures, which the constructor hands to allowedTextures. A
 * retractable hazard does damage only during the middle stretch of its animation. When its
 * animation comes back round to frame 0, it pauses there for waitTime milliseconds before it plays
 * again.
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
    public class Hazard : Sprite
    {
        /* Attributes */
        public bool retractable = false;
        /// <summary>
        /// Number of frames at each end of the retractable animation that do no damage.
        /// </summary>
        private int retractableBuffer = 3;
        public int waitTime = 0;
        public int waitTimer = 0;

        /* Globals */
        new public static int[] validTextures = null;

        public Hazard()
        {
        }

        public Hazard(Point position, Point size, XTexture texture)
            : base(position, size, texture, false)
        {
            allowedTextures = validTextures;
            layer = 0.3f;
        }

        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {

            // Each slot stores the index the texture just received, which is the list count after
            // adding, minus one; the count passed to the XTexture is that same index.
            validTextures = new int[3];

            list.Add(new XTexture(
                gameContent.Load<Texture2D>("images/Hazard/Grass_Hazard"),
                list.Count(),
                "images/Hazard/Grass_Hazard",
                new Point(40, 80)
                ));

            validTextures[0] = list.Count() - 1;

            XTexture retractableHazard = new XTexture(
                gameContent.Load<Texture2D>("images/Hazard/Grass_RetractableHazard"),
                list.Count(),
                new Point(14, 1),
                13,
                13,
                "images/Hazard/Grass_RetractableHazard",
                new Point(40, 80)
                );

            // A free texture lets Sprite.Update advance its frames on the timer without outside
            // calls.
            retractableHazard.free = true;

            list.Add(retractableHazard);

            validTextures[1] = list.Count() - 1;

            list.Add(new XTexture(
                gameContent.Load<Texture2D>("images/Hazard/Grass_Hazard2"),
                list.Count(),
                "images/Hazard/Grass_Hazard2",
                new Point(80, 40)
                ));

            validTextures[2] = list.Count() - 1;


        }

        public virtual void Update(GameTime gameTime, List<Player> players, SoundBank soundbank)
        {
            // For example, with a buffer of 3 and maxFrames of 13, only frames 4 to 9 hurt. A
            // hazard that is not retractable hurts on every update a player touches it.
            if ((retractable && frame > retractableBuffer && frame < texture.maxFrames - retractableBuffer) || !retractable)
                for (int z = 0; z < players.Count; z++)
                    if (!players[z].dead && !players[z].ghost)
                        if (isTouching(players[z]))
                            players[z].Hurt(this, soundbank);

            if (retractable && frame == 0)
            {
                // An fps of 0 stops NextFrame from stepping, which holds frame 0 while waitTimer
                // counts up.
                texture.fps = 0;
                waitTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (waitTimer > waitTime)
                {
                    waitTimer = 0;
                    texture.fps = 40;
                    // Presetting frameTimer to one frame interval (1000 / 40 = 25 ms) means
                    // base.Update, which adds the elapsed time, steps off frame 0 in this same
                    // update.
                    frameTimer = 1000 / texture.fps;
                }
            }

            base.Update(gameTime);
        }
    }
}
