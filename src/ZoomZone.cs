/*
 * Marks a region that sets the camera zoom: on each Update, if any player who is not a ghost
 * overlaps it, the camera's target scale is set to this zone's cameraScale. InitTextures must run
 * before a zone is constructed, or validTextures, and so allowedTextures, is still null.
 */
using System;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Platformer
{
    // Zoom Zone sprite
    public sealed class ZoomZone : Sprite
    {
        public static int[] validTextures;
        public double cameraScale = 0.5;

        public ZoomZone()
        {
        }

        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            validTextures = new int[1];
            list.Add(new XTexture(
                    gameContent.Load<Texture2D>("images/Sprites/ZZ_Trans"),
                    list.Count(), "images/Sprites/ZZ_Trans", new Point(128, 128)
                    ));
            validTextures[0] = list.Count - 1;
        }

        // The Zoom Zone Constructor
        public ZoomZone(Point position, Point size, XTexture texture, double cameraScale)
            : base(position, size, texture, false)
        {
            this.allowedTextures = validTextures;
            this.cameraScale = cameraScale;
        }

        // Scales Layer 
        public sealed override float GetScaledLayer()
        {
            // Layer is divided by ten, so layer 5 becomes 0.5.
            return (layer / 10f);
        }
        
        // Updates the Zoom Zone
        public void Update(GameTime gameTime, List<Player> players, Camera camera)
        {
            // One overlapping player is enough, so the loop stops at the first. With no overlap,
            // the zone leaves targetScale as it was and does not reset the zoom itself.
            for(int i=0;i<players.Count; i++)
                if (players[i].rectangle.Intersects(this.rectangle) && !players[i].ghost)
                {
                    camera.targetScale = cameraScale;
                    break;
                }
            base.Update(gameTime);
        }
    }
}
