/*
 * Defines a sprite that draws a string with a SpriteFont instead of its texture. The string comes
 * either from a TextMessage through SetWords or directly from a constructor argument. Each Update
 * sets the rectangle to the string's measured size at unit scale before the base update. Draw
 * writes the string in white at drawTest using the sprite's scale and a layer band starting at
 * 0.8. InitTextures registers six tutorial screen images as the allowed textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Platformer.Library;

namespace Platformer
{
    public sealed class Text : Sprite
    {
        public enum TextMessage
        {
            TrainSingleJump,
            TrainDoubleJump,
            TrainWallJump,
            TrainRunJump
        }
        #region Attributes
        public static int[] validTextures;

        public TextMessage textenum = TextMessage.TrainSingleJump;
        public string words = "";

        /// <summary>
        /// The parameterless constructor leaves this null. Update calls MeasureString on it, so
        /// SetSpriteFont must be called before the first Update.
        /// </summary>
        private SpriteFont spriteFont = null;
        #endregion

        #region Constructors
        public Text() : base()
        {
        }

        public void SetSpriteFont(SpriteFont spriteFont)
        {
            this.spriteFont = spriteFont;
        }

        public Text(Point position, Point size, XTexture texture, SpriteFont spriteFont, TextMessage textenum) :
            base (position, size, texture, false)
        {
            this.spriteFont = spriteFont;
            this.textenum = textenum;
            this.SetWords();
            this.allowedTextures = validTextures;
        }

        /// <summary>
        /// This overload skips SetWords, so textenum keeps its default and has no effect on the
        /// shown text.
        /// </summary>
        public Text(Point position, Point size, XTexture texture, SpriteFont spriteFont, string message) :
            base(position, size, texture, false)
        {
            this.spriteFont = spriteFont;
            this.words = message;
            this.allowedTextures = validTextures;
        }
        #endregion
        public static void InitTextures(List<XTexture> list, Microsoft.Xna.Framework.Content.ContentManager gameContent, string name)
        {
            // Sized for six images, stored at indexes 0 to 5 in the order they are added.
            validTextures = new int[6];

            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Screen/tut_walk"),
                list.Count(), "images/Screen/tut_walk", new Point(558, 236)));
            validTextures[0] = list.Count() - 1;

            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Screen/tut_jump"),
                list.Count(), "images/Screen/tut_jump", new Point(498, 55)));
            validTextures[1] = list.Count() - 1;

            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Screen/tut_doublejump"),
                list.Count(), "images/Screen/tut_doublejump", new Point(531, 188)));
            validTextures[2] = list.Count() - 1;

            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Screen/tut_walljump"),
                list.Count(), "images/Screen/tut_walljump", new Point(535, 200)));
            validTextures[3] = list.Count() - 1;

            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Screen/tut_monster"),
                list.Count(), "images/Screen/tut_monster", new Point(542, 158)));
            validTextures[4] = list.Count() - 1;

            list.Add(
                new XTexture(gameContent.Load<Texture2D>("images/Screen/tut_fruit"),
                list.Count(), "images/Screen/tut_fruit", new Point(515, 155)));
            validTextures[5] = list.Count() - 1;
        }
        #region Methods
        /// <summary>
        /// Overwrites words from textenum. The \n splits the text into two lines, and MeasureString
        /// counts both lines when Update sizes the rectangle.
        /// </summary>
        public void SetWords()
        {
            switch(this.textenum)
            {
                case TextMessage.TrainSingleJump:
                    this.words = "Tap        to jump.";
                    break;
                case TextMessage.TrainDoubleJump:
                    this.words = "Tap A while in the\nair to \'double jump.\'";
                    break;
                case TextMessage.TrainWallJump:
                    this.words = "Jump & tap A while pushing\n against the wall to \'wall jump.\'";
                    break;
                case TextMessage.TrainRunJump:
                    this.words = "Hold down RB to run.";
                    break;
            }
        }

        public sealed override float GetScaledLayer()
        {
            // Layer 0 gives 0.8, and layer 1 gives 0.9.
            return ((this.layer / 10.0f) + 0.8f);
        }
        public sealed override void Update(GameTime gameTime)
        {
            //determining the size of the text due to the fact that I cant do it otherwise
            Vector2 rectSize = this.spriteFont.MeasureString(this.words);
            // Casting truncates the measured size, so a width of 213.6 becomes 213. The size
            // ignores scale, even though Draw applies it.
            this.rectangle.Width = (int)rectSize.X;
            this.rectangle.Height = (int)rectSize.Y;
            base.Update(gameTime);
        }

        /// <summary>
        /// Nothing is drawn while hidden. A zero origin makes drawTest the text's top-left corner,
        /// and no rotation is applied.
        /// </summary>
        public sealed override void Draw(SpriteBatch spriteBatch)
        {
            //draw the text
            if (!this.hide)
                spriteBatch.DrawString(spriteFont, words, this.drawTest,
                    Color.White, 0.0f, new Vector2(0.0f, 0.0f), (float)this.scale, SpriteEffects.None, GetScaledLayer());
        }
        #endregion
    }
}
