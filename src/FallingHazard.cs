/*
 * Defines a falling platform that drops onto players instead of carrying them. While it is at
 * rest, it arms when a player within 1280 is below it horizontally overlapping (or, when inverted,
 * with feet no lower than its bottom). After a delay it starts descending, and while descending it
 * hurts any living, non-ghost player it touches. It doubles the inherited fall rate and tints
 * itself green-grey. The waiting, goingDown and goingUp flags it reads are inherited motion state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Platformer.Library;

namespace Platformer
{
    public sealed class FallingHazard : FallingPlatform
    {
        #region Attributes
        public float timer = 0.0f;
        public float delay = 100.0f;
        public bool activated = false;
        #endregion

        #region Constructors
        public FallingHazard()
            : base()
        {
        }

        public FallingHazard(Point position, Point size, XTexture texture)
            : base(position, size, texture)
        {
            this.color = new Color(91, 106, 64);
            this.fallRate *= 2.0f;
        }
        #endregion

        #region Methods
        #region Protected
        /// <summary>
        /// Replaces the base trigger. Damage and detection are separate passes, so a descending
        /// hazard never re-arms, and one at rest never deals damage.
        /// </summary>
        protected sealed override void Trigger(GameTime gameTime, ref Level.allSprites scene, SoundBank soundBank)
        {
            // Damage applies only on the way down, and it is checked for every player, each frame,
            // while the hazard descends.
            if (goingDown)
            {
                for (int i = 0; i < scene.players.Count; i++)
                    if (!scene.players[i].dead && !scene.players[i].ghost)
                        if (isTouching(scene.players[i]))
                            scene.players[i].Hurt(this, soundBank);
            }

            // Detection runs only when the hazard is neither waiting nor moving, so activated
            // cannot be set mid-fall.
            if (!waiting && !goingDown && !goingUp)
            {
                for (int i = 0; i < scene.players.Count; i++)
                {
                    // Any one qualifying player arms it. Later players in the list cannot unset
                    // activated.
                    if (GetDistance(scene.players[i], this) <= 1280.0)
                    {
                        //the case where its directed down
                        if (!this.inverted && scene.players[i].rectangle.Y >= this.rectangle.Y + this.rectangle.Height)
                        {
                            // The overlap is strict. A hazard at X 100 with width 64 spans 100 to
                            // 164, so a player at X 150 with width 40 arms it, but one at X 164
                            // does not.
                            if (scene.players[i].rectangle.X + scene.players[i].rectangle.Width > this.rectangle.X && scene.players[i].rectangle.X < this.rectangle.X + this.rectangle.Width)
                                this.activated = true;
                        }
                        else if (this.inverted && scene.players[i].rectangle.Y + scene.players[i].rectangle.Height <= this.rectangle.Y + this.rectangle.Height)
                        {
                            if (scene.players[i].rectangle.X + scene.players[i].rectangle.Width > this.rectangle.X && scene.players[i].rectangle.X < this.rectangle.X + this.rectangle.Width)
                                this.activated = true;
                        }
                    }
                }
                // Once activated, the 100 ms delay counts up and the fall starts on the frame it
                // is reached; the fall clears both, so the hazard can fall again once home.
                if (this.activated && this.timer < this.delay)
                {
                    this.timer += gameTime.ElapsedGameTime.Milliseconds;
                    if (this.timer >= this.delay)
                    {
                        soundBank.PlayCue(Library.Sprite.SoundEffects.Bad_Action_3);
                        this.goingDown = true;
                        this.timer = 0;
                        this.activated = false;
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
