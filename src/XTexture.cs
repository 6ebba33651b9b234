/*
 * Wraps a Texture2D together with the data other code needs to place and animate it: its index in
 * a shared texture list, a name, the texture's bounds, a size, and settings for a frame grid and
 * playback. The three longer constructors copy Bounds from the texture when they run. The two
 * short ones leave Bounds, textureIndex and name at their defaults. Every field but the texture is
 * public, so settings such as fps or loop are assigned directly after construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Platformer
{
    public class XTexture
    {
        Texture2D texture;

        public Texture2D getTexture()
        {
            return this.texture;
        }

        /// <summary>
        /// Replaces only the texture; Bounds keeps the value copied at construction.
        /// </summary>
        public void setTexture(Texture2D texture)
        {
            this.texture = texture;
        }

        public int textureIndex;
        public string name;
        public Rectangle Bounds;
        public Point size;

        /// <summary>
        /// Frame grid of the texture, defaulting to (1, 1), with maxFrames defaulting to 0. Only
        /// the two frame constructors change them.
        /// </summary>
        public Point grid = new Point(1, 1);
        public int maxFrames = 0;

        public int fps = 40;
        public int fastFPS = 160;
        public int changeFrame = 0;
        public int holdFrame = 0;
        public bool loop = true;
        public bool useChangeFrame = false;
        public bool free = false;
        public bool drawifplayertouch = false;

        public int loopStartFrame = 0;
        public int loopEndFrame = 0;
        public bool middleLoop = false;

        public XTexture() { }
        public XTexture(Texture2D texture)
        {
            this.texture = texture;
        }

        public XTexture(Texture2D texture, int textureIndex, string name, Point size)
        {
            this.texture = texture;
            this.Bounds = texture.Bounds;
            this.textureIndex = textureIndex;
            this.name = name;
            this.size = size;
        }

        public XTexture(Texture2D texture, int textureIndex, Point grid, int maxFrames, int changeFrame, string name, Point size)
        {
            this.texture = texture;
            this.Bounds = texture.Bounds;
            this.textureIndex = textureIndex;
            this.grid = grid;
            this.maxFrames = maxFrames;
            this.changeFrame = changeFrame;
            this.name = name;
            this.size = size;
        }

        /// <summary>
        /// Same as the constructor above, plus the loop setting, which otherwise stays true.
        /// </summary>
        public XTexture(Texture2D texture, int textureIndex, Point grid, int maxFrames, int changeFrame, bool loop, string name, Point size)
        {
            this.texture = texture;
            this.Bounds = texture.Bounds;
            this.textureIndex = textureIndex;
            this.grid = grid;
            this.maxFrames = maxFrames;
            this.changeFrame = changeFrame;
            this.loop = loop;
            this.name = name;
            this.size = size;
        }
    }
}
