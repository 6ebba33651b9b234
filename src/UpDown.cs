using System;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
namespace Platformer
{
    // Updown sprites
    public sealed class UpDown : FallingPlatform
    {
        public static int[] validTextures;
        public int endY = -1;
        public UpDown()
        {
        }
        // constructor for Updown Sprite
        public UpDown(Point position, Point size, XTexture texture) : 
            base(position, size, texture)
        {
            this.allowedTextures = validTextures;
        }

        // Defines which textures are valid to be used in character Customization
        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            // The asset path depends on name, so a texture must exist for every name passed in.
            validTextures = new int[1];
            list.Add(new XTexture(
                    gameContent.Load<Texture2D>("images/FallingPlatforms/" + name + "_Thwumper"),
                    list.Count(), "images/FallingPlatforms/" + name + "_Thwumper", new Point(128, 128)
                    ));
            validTextures[0] = list.Count - 1;
        }

        // Triggers off a UpDown sprite
        protected sealed override void Trigger(GameTime gameTime,ref Level.allSprites scene, SoundBank soundBank)
        {
            // While waiting, none of the flags change.
            if (!waiting)
            {
                // If it is not going up, it goes down
                if (!goingUp)
                    goingDown = true;

                // If it is touching ground, it starts going up
                List<Sprite> floors = scene.getFloorSprites();
                // A negative result from isTouchingFloor means no contact; any other value from
                // any floor sprite starts the climb.
                for (int i = 0; i < floors.Count; i++)
                    if (floors[i].isTouchingFloor(this) >= 0)
                        goingUp = true;
            }
         }
    }
}
