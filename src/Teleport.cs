/*
 * Defines a pad that acts when a player stands on it and presses B on this frame (B pressed now
 * and released on the previous state). A ChangePosition pad moves the player onto the pad whose
 * teleportIndex equals this pad's teleportExitIndex. A ChangeLevel pad writes its levelIndex into
 * the shared selection. Both actions skip players with justTeleported set, and this class sets
 * that flag but never clears it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Platformer.Library;

namespace Platformer
{
    public sealed class Teleport : Sprite
    {
        #region Attributes
        public enum TeleportType
        {
            ChangePosition, ChangeLevel
        }
        public TeleportType currentType = TeleportType.ChangePosition;
        public int teleportIndex = 0;
        public int teleportExitIndex = 0;
        public int levelIndex = 0;
        public bool playerTouching = false;
        #endregion

        #region Constructors
        public Teleport()
        {
        }

        public Teleport(Point position, Point size, XTexture texture, TeleportType type)
            : base (position, size, texture, false)
        {
            this.currentType = type;
            // Both indexes default to 1, so a pad left at these values exits to the first pad
            // numbered 1, possibly itself.
            this.teleportIndex = 1;
            this.teleportExitIndex = 1;
            this.levelIndex = 0;
            this.allowedTextures = validTextures;
            this.collisionOffsets = new Rectangle(0, 15 , 0, -15);
        }
        #endregion

        #region Methods
        public void Update(GameTime gameTime, List<Player> players, List<Teleport> teleports, Selection selection,
            SoundBank soundBank)
        {
            // Recomputed on each update. It is true if any player stands on the pad, pressing or
            // not.
            playerTouching = false;
            for (int i = 0; i < players.Count; i++)
            {
                if (isTouchingFloor(players[i]) >= 0)
                    playerTouching = true;

                switch (currentType)
                {
                    case TeleportType.ChangePosition:
                        // Requiring Released on the previous state makes one press teleport once,
                        // instead of on every held frame.
                        if(isTouchingFloor(players[i]) >= 0 && !players[i].justTeleported &&
                            players[i].currentState.Buttons.B == ButtonState.Pressed && players[i].previousState.Buttons.B == ButtonState.Released)
                        {
                            Teleport t = GetTeleportWithIndex(teleports, teleportExitIndex);
                            //setting the position of the player
                            players[i].rectangle.X = t.rectangle.X + (t.rectangle.Width / 2 - players[i].rectangle.Width / 2);
                            players[i].rectangle.Y = t.rectangle.Y - players[i].rectangle.Height;
                            players[i].justTeleported = true;
                        }
                        break;
                    case TeleportType.ChangeLevel:
                        if(isTouchingFloor(players[i]) >= 0 && !players[i].justTeleported &&
                            players[i].currentState.Buttons.B == ButtonState.Pressed && players[i].previousState.Buttons.B == ButtonState.Released)
                        {
                            // Only the index is set here, and justTeleported is untouched. A level
                            // change is left to whatever reads selection.levelIndex.
                            selection.levelIndex = this.levelIndex;
                        }
                        break;
                }
            }

            base.Update(gameTime);
        }

        #region Private
        /// <summary>
        /// Returns the first match in list order. If no pad carries the index, it returns this pad,
        /// so the player is placed on top of the pad they used.
        /// </summary>
        private Teleport GetTeleportWithIndex(List<Teleport> teleports, int teleportExitIndex)
        {
            for (int i = 0; i < teleports.Count; i++)
                if (teleports[i].teleportIndex == teleportExitIndex)
                    return teleports[i];
            return this;
        }
        #endregion
        #endregion
    }
}
