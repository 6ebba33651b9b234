/*
 * Sets a respawn point for all players at once. The first time any non-ghost player overlaps the
 * checkpoint, every player's respawnPosition is moved onto it, a sound cue plays, the caller's
 * timer drops by 15000 (never below 0), and the message Text is shown for about a second before it
 * hides again. InitTextures must run before the second constructor, because that constructor
 * copies the static validTextures into allowedTextures.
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
    public sealed class CheckPoint : Sprite
    {
        public Text text;
        public bool reached = false;
        public static int[] validTextures;
        private int textTimer = 0;
        /// <summary>
        /// Time in milliseconds, because textTimer grows by ElapsedGameTime.Milliseconds, so the
        /// message stays visible for roughly one second.
        /// </summary>
        private int maxTextTimer = 1000;

        public CheckPoint() : base()
        {
        }
        public CheckPoint(Point position, Point size, XTexture texture, SpriteFont spriteFont, String message) : base(position, size, texture, false)
        {
            allowedTextures = validTextures;

            // Centres the message over the checkpoint and places it 384 pixels above the
            // checkpoint's bottom edge: X 1000, width 128 and a 200-pixel-wide message give 1000 +
            // 64 - 100 = 964.
            text = new Text(new Point(position.X + size.X
                / 2 - (int)spriteFont.MeasureString(message).X / 2, 
                position.Y + size.Y - 384), Point.Zero, texture,
                spriteFont, message);

            text.hide = true;
        }
        public static void InitTextures(List<XTexture> list, ContentManager gameContent, String name)
        {
            validTextures = new int[1];
            list.Add(new XTexture(gameContent.Load<Texture2D>("images/Sprites/CP_Trans"), 
                list.Count(), "images/Sprites/CP_Trans",
                new Point(128, 128)));
            validTextures[0] = list.Count() - 1;
        }
        public override float GetScaledLayer()
        {
            return layer / 10.0f;
        }
        public void Update(GameTime gameTime, List<Player> players, SoundBank soundbank, ref float timer)
        {
            bool touched = false;
            for (int c = 0; c < players.Count; c++)
            {
                // Ghost players never trigger the checkpoint, and once reached is set the
                // checkpoint can't fire again.
                if (players[c].rectangle.Intersects(this.rectangle) && !players[c].ghost && !reached)
                    touched = true;
            }
            if (touched && !reached)
            {
                for (int c = 0; c < players.Count; c++)
                {
                    // Places each player bottom-centred on the checkpoint, so the player's feet
                    // line up with its bottom edge. Every player gets the checkpoint's position,
                    // not just the one who touched it.
                    players[c].respawnPosition.X = this.rectangle.X + rectangle.Width / 2 -
                        players[c].rectangle.Width / 2;
                    players[c].respawnPosition.Y = this.rectangle.Y + rectangle.Height -
                        players[c].rectangle.Height;
                }
                reached = true;
                text.hide = false;
                soundbank.PlayCue(Library.Sprite.SoundEffects.Good_Action_2);
                // The timer is passed by ref, so the caller's value itself is reduced and then
                // clamped so it can't go negative.
                timer -= 15000;
                if (timer < 0)
                    timer = 0;
            }
            if (reached && textTimer < maxTextTimer)
            {
                textTimer += gameTime.ElapsedGameTime.Milliseconds;
                // Hides the text once 1000 ms have built up; after that the outer check stops
                // textTimer from growing.
                if (!(textTimer < maxTextTimer))
                    text.hide = true;
            }

            base.Update(gameTime);
        }
    }
}
