/*
 * A falling platform that reacts to a player standing on it. Its Trigger acts only while
 * waitForFlag is false and the platform is idle, which means not waiting, falling or rising. After
 * the first touch a timer runs. A plain platform starts falling once delay ms have passed. A fader
 * instead hides itself after faderTouchTime ms and shows again faderTime ms later. InitTextures
 * registers its single texture in the shared list and records the index.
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
    public sealed class TouchFaller : FallingPlatform
    {
        /* Attributes */
        public float timer = 0;
        /// <summary>
        /// The timer starts in the update that first sees the touch. At 16 ms frames, 300 ms is
        /// reached on the 19th update (19 * 16 = 304), and the fall begins then.
        /// </summary>
        public float delay = 300;
        public bool hasTouched = false;
        public bool waitForFlag = false;
        public int waitFor = 0;
        public bool fader = false;
        public bool faded = false;

        /// <summary>
        /// A fader waits 1000 ms after the touch before hiding, then stays hidden for 2000 ms.
        /// </summary>
        public int faderTouchTime = 1000;
        public int faderTime = 2000;

        /* Globals */
        public static new int[] validTextures = null;

        public TouchFaller()
        {
        }

        public TouchFaller(Point position, Point size, XTexture texture)
            : base(position, size, texture)
        {
            allowedTextures = validTextures;
            color = new Color(91, 106, 64);
        }

        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {

            validTextures = new int[1];

            list.Add(new XTexture(
                gameContent.Load<Texture2D>("images/FallingPlatforms/" + name + "_TouchFaller"),
                list.Count(),
                "images/FallingPlatforms/" + name + "_TouchFaller",
                new Point(128, 128)
                ));
            
            validTextures[0] = list.Count() - 1;

        }

        /// <summary>
        /// The base Update calls this first, so goingDown set here moves the platform in the same
        /// tick.
        /// </summary>
        protected sealed override void Trigger(GameTime gameTime, ref Level.allSprites scene, SoundBank soundBank)
        {

            if (!waitForFlag)
            {
                // Touches are ignored while the platform is mid-cycle, so a player landing on it
                // as it falls or rises does not queue another fall.
                if (!waiting && !goingDown && !goingUp)
                {

                    if (!hasTouched)
                    {
                        // This platform's floor test is non-negative when a player's bottom edge
                        // lies in its top band, which means standing on it or sunk into it; one
                        // player is enough.
                        for (int v = 0; v < scene.players.Count; v++)
                            if (isTouchingFloor(scene.players[v]) >= 0)
                                hasTouched = true;
                    }


                    // timer keeps running across updates once touched; a fall clears the touch and
                    // the timer, so once home the platform waits for the next player.
                    if (hasTouched)
                    {
                        timer += gameTime.ElapsedGameTime.Milliseconds;
                        if (!fader)
                        {
                            if (timer >= delay && !goingDown)
                            {
                                goingDown = true;
                                hasTouched = false;
                                timer = 0;
                            }
                        }
                        else
                        {
                            if (!faded)
                            {
                                if (timer >= faderTouchTime)
                                {
                                    faded = true;
                                    // The timer restarts so the hidden time is counted from this
                                    // moment.
                                    timer = 0;
                                }
                            }
                            else
                            {
                                if (timer >= faderTime)
                                {
                                    faded = false;
                                    timer = 0;
                                    // Clearing the touch means the platform has to be stood on
                                    // again before it fades again.
                                    hasTouched = false;
                                }
                            }
                        }
                    }


                }
            }


            // This runs on every update, even when the checks above are skipped, so hide always
            // matches faded.
            if (faded)
                hide = true;
            else
                hide = false;
        }
    }
}
