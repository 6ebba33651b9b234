/*
 * A falling platform variant that arms when a player comes within range and stands below it, or
 * above its bottom when inverted, then starts descending after a delay. Trigger runs only while
 * the platform is idle: it arms the drop, counts down the delay, and sets goingUp when a floor is
 * touched. Falling adds a one-time shake flag and an impact sound on floor contact, then hands
 * over to the base movement. The waiting, goingUp, goingDown and inverted state comes from the
 * base class.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace Platformer
{
    public sealed class Thwumper : FallingPlatform
    {
        /// <summary>
        /// Hides the base class's static array, so Thwumpers use their own texture indices.
        /// </summary>
        public new static int[] validTextures;

        public bool causeShake = false;
        public bool shake = false;

        public float timer = 0;

        /// <summary>
        /// Stays set across frames until the delay has run out, even if the player moves away after
        /// arming it.
        /// </summary>
        public bool hasActivated = false;

        public Thwumper()
        { /* Use only for serialisation */ }

        public Thwumper(Point position, Point size, XTexture texture)
            : base(position, size, texture)
        {
            allowedTextures = validTextures;
        }

        public static new void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            validTextures = new int[1];
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/FallingPlatforms/" + name + "_Thwumper"), list.Count(), "images/FallingPlatforms/" + name + "_Thwumper", new Point(128, 128)));
            validTextures[0] = list.Count() - 1;
        }

        protected sealed override void Trigger(GameTime gameTime, ref Level.allSprites scene, SoundBank soundBank)
        {
            // Without inversion the delay is 0, so the drop starts on the same frame it arms. When
            // inverted, 16 ms frames reach 112 ≥ 100 on the seventh frame.
            float delay = 0;
            if (inverted)
                delay = 100;
            if (!waiting && !goingUp && !goingDown)
            {
                for (int i = 0; i < scene.players.Count; i++)
                {
                    // The horizontal test uses strict inequalities, so a player whose side only
                    // touches this platform's edge does not arm it.
                    if (GetDistance(scene.players[i], this) <= 1280)
                        if (((!inverted && scene.players[i].rectangle.Y >= rectangle.Y + rectangle.Height) 
                            || inverted && scene.players[i].rectangle.Y + scene.players[i].rectangle.Height <= rectangle.Y+rectangle.Height)
                            && scene.players[i].rectangle.X + scene.players[i].rectangle.Width > rectangle.X 
                            && scene.players[i].rectangle.X < rectangle.X+ rectangle.Width)
                            hasActivated = true;
                }
                if (hasActivated)
                {
                    // Milliseconds is only the milliseconds part of the elapsed TimeSpan, added as
                    // an integer.
                    timer +=gameTime.ElapsedGameTime.Milliseconds;
                    if (timer >= delay)
                    {
                        goingDown = true;
                        timer = 0;
                        hasActivated = false;
                    }
                }
                List<Sprite> floors = scene.getFloorSprites();
                for (int i = 0; i < floors.Count; i++)
                    if ((!inverted && floors[i].isTouchingFloor(this) >= 0) 
                        || inverted && isTouchingFloor(floors[i]) >= 0)
                        goingUp = true;
            }
        }

        protected sealed override void Falling(GameTime gameTime, ref Level.allSprites scene, SoundBank soundBank)
        {
            if (goingDown)
            {
                List<Sprite> floors = scene.getFloorSprites();
                for (int i = 0; i < floors.Count; i++)
                    if ((!inverted && floors[i].isTouchingFloor(this) >= 0) 
                        || inverted && isTouchingFloor(floors[i]) >=0)
                    {
                        // The shake flag is only ever set here and never cleared, so it stays on
                        // after the first impact.
                        if(causeShake && !shake)
                            shake = true;
                        // The cue plays once for each touching floor on every call while goingDown
                        // is set.
                        soundBank.PlayCue(Library.Sprite.SoundEffects.bwv_impact_crash_metal_02);
                    }
            }
            // The effects run before the base call, so contact is judged at the position from
            // before this frame's base movement.
            base.Falling(gameTime, ref scene, soundBank);
        }
    }
}
