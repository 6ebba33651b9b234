/*
 * Drives a gamepad-controlled level-editing cursor. The left stick moves or resizes the sprite
 * being edited. The right stick moves an on-screen pointer that clicks GUI buttons with X. A
 * either picks an existing level sprite or drops the one being held. Update polls player one's pad
 * once per frame and keeps the previous state, so every button action fires only on the frame it
 * is first pressed. In Pick mode currentSprite is restyled into a small cursor. In Place mode the
 * held clone can be moved, resized, pushed out of solid sprites and tuned through
 * Raise/LowerSpriteFeature by currentSubMode.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Platformer
{
    /// <summary>
    /// Most state sits in public fields, so buttons that receive this instance through Click can
    /// change modes, sub-modes and flags directly.
    /// </summary>
    public class Selection
    {
        /// <summary>
        /// Pointer steered by the right stick; it is marked noScroll and MoveMouse keeps it inside
        /// the GUI bounds.
        /// </summary>
        private Sprite mouseSprite;
        /// <summary>
        /// The sprite being edited. In Pick mode it doubles as the selection cursor; in Place mode
        /// it is a clone of a picked sprite or a fresh instance built by ChangeSpriteType. It is
        /// reassigned often, so references to an earlier instance do not follow later edits.
        /// </summary>
        public Sprite currentSprite;
        /// <summary>
        /// Kept in step with currentSprite's class by Pick, and read by ChangeSpriteType and
        /// ChangeMaxSubMode.
        /// </summary>
        public SpriteType selectedSpriteType;
        /// <summary>
        /// Starts in Pick, so the first frames treat currentSprite as a cursor.
        /// </summary>
        public Mode currentMode = Mode.Pick;
        public NudgeMode currentNudgeMode = NudgeMode.Off;
        /// <summary>
        /// Every press check needs the button down in this state and up in the previous one, so
        /// holding a button acts only once.
        /// </summary>
        private GamePadState currentState;
        private GamePadState previousState;
        private List<XTexture> textures;
        public int posOrNeg = 1;
        /// <summary>
        /// Pixels per millisecond at full stick deflection, divided by the sprite's scale in
        /// Movement.
        /// </summary>
        private float moveSpeed = 0.5f;
        /// <summary>
        /// Pointer speed in pixels per millisecond at full deflection; unlike moveSpeed it is not
        /// divided by any scale.
        /// </summary>
        private float mouseMoveSpeed = 0.6f;
        /// <summary>
        /// Pixels per millisecond of width or height change at full deflection, divided by the
        /// sprite's scale in Resize.
        /// </summary>
        private float scaleSpeed = 0.4f;
        /// <summary>
        /// Set by Placement; while it is true Update does no input handling at all, not even
        /// pointer movement.
        /// </summary>
        public bool placed = false;
        private SpriteFont spriteFont;
        /// <summary>
        /// The level sprite that Pick cloned; the clone is what gets edited, and the original is
        /// only recorded here.
        /// </summary>
        public Sprite spriteToRemove;
        /// <summary>
        /// Index of the property that Raise/LowerSpriteFeature change. maxSubMode is the highest
        /// index the current type handles and is set by ChangeMaxSubMode.
        /// </summary>
        public int currentSubMode = 0;
        public int maxSubMode = 0;
        /// <summary>
        /// True lets the left stick move currentSprite through Movement; false lets it resize the
        /// sprite through Resize.
        /// </summary>
        public bool moveMode = true;
        /// <summary>
        /// Gates Collision; it is off by default, so a held sprite may overlap others.
        /// </summary>
        public bool canCollide = false;
        public int levelIndex = 0;
        public bool reset = false;
        /// <summary>
        /// Request flags that this class raises or exposes but never reads or resets, together with
        /// reset above.
        /// </summary>
        public bool clearLevelFlag = false;
        public bool randomiseLevelFlag = false;
        public bool saveLevelFlag = false;
        public bool loadLevelFlag = false;

        /// <summary>
        /// The edited sprite and the pointer both start as 6 by 6 sprites at the given position,
        /// using the texture at textureIndex, which must be a valid index into textures. The
        /// textures list reference is kept for later lookups through allowedTextures and by
        /// SetCursor.
        /// </summary>
        public Selection(Point position, List<XTexture> textures, int textureIndex, SpriteFont spriteFont)
        {
            currentSprite = new Sprite(position, new Point(6, 6), textures[textureIndex], false);
            currentSprite.color = Color.White;
            mouseSprite = new Sprite(position, new Point(6, 6), textures[textureIndex], false);
            mouseSprite.noScroll = true;
            mouseSprite.layer = 0f;
            mouseSprite.color = Color.White;
            this.textures = textures;
            this.spriteFont = spriteFont;
        }


        /// <summary>
        /// Pushes currentSprite out of each solid sprite. Backgrounds, decals, zoom zones, players
        /// and text are skipped. For each remaining sprite the four isTouching calls give a
        /// push-out distance or -1 for no contact, and only the smallest distance is applied, along
        /// its own axis. Example: floor 3, left wall 7, roof and right wall -1 gives Y -= 3 and no
        /// X change. Equal distances pass each other's tests, so both are applied.
        /// </summary>
        private void Collision(List<Sprite> sprites)
        {
            if (canCollide)
            {
                for (int i = 0; i < sprites.Count; i++)
                {
                    if (!(sprites[i] is Background) && !(sprites[i] is Decal) && !(sprites[i] is ZoomZone) && !(sprites[i] is Player) && !(sprites[i] is Text))
                    {
                        // All four distances are measured before any push for this sprite. Later
                        // sprites in the list are tested against the already adjusted position.
                        double floorCollision = sprites[i].isTouchingFloor(currentSprite.GetCollisionRectangle());
                        double roofCollision = sprites[i].isTouchingRoof(currentSprite.GetCollisionRectangle());
                        double wallLeftCollision = sprites[i].isTouchingWallOnLeft(currentSprite.GetCollisionRectangle());
                        double wallRightCollision = sprites[i].isTouchingWallOnRight(currentSprite.GetCollisionRectangle());
                        // A floor contact moves the sprite up; a roof contact moves it down; a
                        // left wall moves it right; a right wall moves it left.
                        if (floorCollision != -1 && ((floorCollision <= wallLeftCollision) || (wallLeftCollision == -1)) && ((floorCollision <= wallRightCollision) || (wallRightCollision == -1)) && ((floorCollision <= roofCollision) || (roofCollision == -1)))
                        {
                            currentSprite.rectangle.Y -= ((int)floorCollision);
                        }
                        if (roofCollision != -1 && ((roofCollision <= wallLeftCollision) || (wallLeftCollision == -1)) && ((roofCollision <= wallRightCollision) || (wallRightCollision == -1)) && ((roofCollision <= floorCollision) || (floorCollision == -1)))
                        {
                            currentSprite.rectangle.Y += ((int)roofCollision);
                        }
                        if (wallLeftCollision != -1 && ((wallLeftCollision <= roofCollision) || (roofCollision == -1)) && ((wallLeftCollision <= wallRightCollision) || (wallRightCollision == -1)) && ((wallLeftCollision <= floorCollision) || (floorCollision == -1)))
                        {
                            currentSprite.rectangle.X += ((int)wallLeftCollision);
                        }
                        if (wallRightCollision != -1 && ((wallRightCollision <= floorCollision) || (floorCollision == -1)) && ((wallRightCollision <= roofCollision) || (roofCollision == -1)) && ((wallRightCollision <= wallLeftCollision) || (wallLeftCollision == -1)))
                        {
                            currentSprite.rectangle.X -= ((int)wallRightCollision);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns each fresh stick flick into a single step of amount pixels. Speed is set only on
        /// the frame the direction first registers and is zeroed on every other frame, so holding
        /// the stick steps once. X and Y are decided separately, so a diagonal flick can step on
        /// both axes. On each axis left or up is checked before the opposite direction.
        /// </summary>
        private void NudgeMovement(int amount)
        {
            //X Axis
            if (currentState.IsButtonDown(Buttons.LeftThumbstickLeft) && previousState.IsButtonUp(Buttons.LeftThumbstickLeft))
            {
                currentSprite.actualSpeed.X = -(amount);
            }
            else if (currentState.IsButtonDown(Buttons.LeftThumbstickRight) && previousState.IsButtonUp(Buttons.LeftThumbstickRight))
            {
                currentSprite.actualSpeed.X = amount;
            }
            else
            {
                currentSprite.actualSpeed.X = 0;
            }

            //Y Axis
            if (currentState.IsButtonDown(Buttons.LeftThumbstickUp) && previousState.IsButtonUp(Buttons.LeftThumbstickUp))
            {
                currentSprite.actualSpeed.Y = -(amount);
            }
            else if (currentState.IsButtonDown(Buttons.LeftThumbstickDown) && previousState.IsButtonUp(Buttons.LeftThumbstickDown))
            {
                currentSprite.actualSpeed.Y = amount;
            }
            else
            {
                currentSprite.actualSpeed.Y = 0;
            }
        }

        /// <summary>
        /// Runs only in move mode, and the speed chosen here is applied to the rectangle at the
        /// end. Example for the analog path: full right tilt, scale 1 and a 16 ms frame give ceil(1
        /// × 0.5 × 16) = 8 pixels, and scale 0.5 doubles that to 16.
        /// </summary>
        private void Movement(GameTime gameTime)
        {
            if(moveMode)
            {
                switch (currentNudgeMode)
                {
                    case NudgeMode.Off:
                        // Math.Ceiling rounds toward positive infinity, so a tiny positive product
                        // still gives 1 pixel while a tiny negative one gives 0.
                        currentSprite.actualSpeed.X = (int)Math.Ceiling(currentState.ThumbSticks.Left.X * (moveSpeed / currentSprite.scale) * gameTime.ElapsedGameTime.Milliseconds);
                        // Negated because stick up is positive while screen Y grows downward.
                        currentSprite.actualSpeed.Y = -(int)Math.Ceiling(currentState.ThumbSticks.Left.Y * (moveSpeed / currentSprite.scale) * gameTime.ElapsedGameTime.Milliseconds);
                        break;
                    case NudgeMode.One:
                        NudgeMovement(1);
                        break;
                    case NudgeMode.Ten:
                        NudgeMovement(10);
                        break;
                }
               
                currentSprite.rectangle.X += currentSprite.actualSpeed.X;
                currentSprite.rectangle.Y += currentSprite.actualSpeed.Y;
            }   
        }

        /// <summary>
        /// Moves the pointer by right-stick deflection, then clamps it so the whole pointer stays
        /// inside gui.bounds. X ranges from 0 to the bounds width minus the pointer width. Example:
        /// bounds 800 wide and a pointer 6 wide cap X at 794.
        /// </summary>
        private void MoveMouse(GameTime gameTime, GUI gui)
        {
            mouseSprite.actualSpeed.X = (int)Math.Ceiling(currentState.ThumbSticks.Right.X * mouseMoveSpeed * gameTime.ElapsedGameTime.Milliseconds);
            mouseSprite.actualSpeed.Y = -(int)Math.Ceiling(currentState.ThumbSticks.Right.Y * mouseMoveSpeed * gameTime.ElapsedGameTime.Milliseconds);
            mouseSprite.rectangle.X += mouseSprite.actualSpeed.X;
            mouseSprite.rectangle.Y += mouseSprite.actualSpeed.Y;

            if (mouseSprite.rectangle.X >= gui.bounds.Width - mouseSprite.rectangle.Width)
                mouseSprite.rectangle.X = gui.bounds.Width - mouseSprite.rectangle.Width;
            else if (mouseSprite.rectangle.X <= 0)
                mouseSprite.rectangle.X = 0;

            if (mouseSprite.rectangle.Y >= gui.bounds.Height - mouseSprite.rectangle.Height)
                mouseSprite.rectangle.Y = (gui.bounds.Height - mouseSprite.rectangle.Height);
            else if (mouseSprite.rectangle.Y <= 0)
                mouseSprite.rectangle.Y = 0;
        }

        /// <summary>
        /// Sets the highest currentSubMode index for the selected type to match the sub-mode cases
        /// in Raise/LowerSpriteFeature: MovingPlatform 4, Teleport 3, Monster and Projectile 2,
        /// Sproingy and Belt 1, all others 0. A change here needs the matching cases there.
        /// </summary>
        private void ChangeMaxSubMode()
        {
            switch (selectedSpriteType)
            {
                case SpriteType.Sprite:
                    maxSubMode = 0;
                    break;
                case SpriteType.Sproingy:
                    maxSubMode = 1;
                    break;
                case SpriteType.Player:
                    maxSubMode = 0;
                    break;
                case SpriteType.Coin:
                    maxSubMode = 0;
                    break;
                case SpriteType.Hazard:
                    maxSubMode = 0;
                    break;
                case SpriteType.TouchFaller:
                    maxSubMode = 0;
                    break;
                case SpriteType.Thwumper:
                    maxSubMode = 0;
                    break;
                case SpriteType.UpDown:
                    maxSubMode = 0;
                    break;
                case SpriteType.MovingPlatform:
                    maxSubMode = 4;
                    break;
                case SpriteType.Background:
                    maxSubMode = 0;
                    break;
                case SpriteType.Monster:
                    maxSubMode = 2;
                    break;
                case SpriteType.Decal:
                    maxSubMode = 0;
                    break;
                case SpriteType.Belt:
                    maxSubMode = 1;
                    break;
                case SpriteType.ZoomZone:
                    maxSubMode = 0;
                    break;
                case SpriteType.Text:
                    maxSubMode = 0;
                    break;
                case SpriteType.CheckPoint:
                    maxSubMode = 0;
                    break;
                case SpriteType.Projectile:
                    maxSubMode = 2;
                    break;
                case SpriteType.Teleport:
                    maxSubMode = 3;
                    break;
                case SpriteType.Metal:
                    maxSubMode = 0;
                    break;
            }
        }

        //Switch Throught Sprite Types
        public void ChangeSpriteType()
        {
            // Rebuilds currentSprite as a fresh instance of selectedSpriteType, carrying over only
            // position, size and texture. Every type-specific setting restarts at the constructor
            // arguments below, so edits made on the old instance are lost. Player, Monster,
            // CheckPoint and Metal have no constructor call here, so the current instance is kept
            // as it is.
            switch (selectedSpriteType)
            {
                case SpriteType.Sprite:
                    SetNormalSprite();
                    break;
                case SpriteType.Sproingy:
                    currentSprite = new Sproingy(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture, 1.0, Sproingy.SproingyType.Floor);
                    break;
                case SpriteType.Player:
                    break;
                case SpriteType.Coin:
                    currentSprite = new Coin(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture);
                    break;
                case SpriteType.Hazard:
                    currentSprite = new Hazard(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture);
                    break;
                case SpriteType.TouchFaller:
                    currentSprite = new TouchFaller(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture);
                    break;
                case SpriteType.Thwumper:
                    currentSprite = new Thwumper(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture);
                    break;
                case SpriteType.UpDown:
                    currentSprite = new UpDown(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture);
                    break;
                case SpriteType.MovingPlatform:
                    currentSprite = new MovingPlatform(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture, 0.0f, new Point(0, 0));
                    break;
                case SpriteType.Background:
                    currentSprite = new Background(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture);
                    break;
                case SpriteType.Monster:
                    break;
                case SpriteType.Decal:
                    currentSprite = new Decal(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture);
                    break;
                case SpriteType.Belt:
                    currentSprite = new Belt(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture, Belt.BeltType.Right, 3);
                    break;
                case SpriteType.ZoomZone:
                    currentSprite = new ZoomZone(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture, 0.5);
                    break;
                case SpriteType.Text:
                    // Text is the only type here that needs the font, which is why the constructor
                    // keeps spriteFont.
                    currentSprite = new Text(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture, spriteFont, Text.TextMessage.TrainSingleJump);
                    break;
                case SpriteType.CheckPoint:
                    break;
                case SpriteType.Projectile:
                    currentSprite = new Projectile(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture, 1, 0.5, 0.0f);
                    break;
                case SpriteType.Teleport:
                    currentSprite = new Teleport(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture, Teleport.TeleportType.ChangePosition);
                    break;
            }
            // Runs after the switch, so maxSubMode follows selectedSpriteType even when no new
            // instance was made.
            ChangeMaxSubMode();
        }

        /// <summary>
        /// Steps to the next SpriteType by its underlying value, so the enum's declaration order is
        /// the cycle order.
        /// </summary>
        public void ChangeTypeUp()
        {
            selectedSpriteType += 1;
            // Stepping past Metal, the last enum value, wraps back to Sprite, so this bound must
            // move if SpriteType grows.
            if (selectedSpriteType > SpriteType.Metal)
                selectedSpriteType = SpriteType.Sprite;
            // The texture reset comes after the rebuild, so it reads the new instance's
            // allowedTextures.
            ChangeSpriteType();
            SetTextureToDefault();
        }

        public void ChangeTypeDown()
        {
            selectedSpriteType -= 1;
            // Decrementing Sprite, which is 0, gives -1; the integer check catches it and wraps to
            // Metal.
            if ((int)selectedSpriteType < 0)
                selectedSpriteType = SpriteType.Metal;
            ChangeSpriteType();
            SetTextureToDefault();
        }

        /// <summary>
        /// Increases the property chosen by currentSubMode on the held sprite. The runtime type is
        /// tested in the order below and the first matching branch wins. A sub-mode with no case
        /// does nothing. Text, Player, ZoomZone, Decal and FallingPlatform ignore currentSubMode.
        /// </summary>
        public void RaiseSpriteFeature()
        {
            if (currentSprite is Sproingy)
            {
                switch (currentSubMode)
                {
                    // Power rises in 0.1 steps to at most 5; LowerSpriteFeature keeps it at 0.5 or
                    // more.
                    case 0://Power
                        ((Sproingy)currentSprite).power += 0.1;
                        if (((Sproingy)currentSprite).power > 5)
                            ((Sproingy)currentSprite).power = 5;
                        break;
                    // Type wraps back to Floor after Right.
                    case 1://Type
                        ((Sproingy)currentSprite).currentType += 1;
                        if (((Sproingy)currentSprite).currentType > Sproingy.SproingyType.Right)
                            ((Sproingy)currentSprite).currentType = Sproingy.SproingyType.Floor;
                        break;

                }
            }
            else if (currentSprite is Projectile)
            {
                switch (currentSubMode)
                {
                    // Speed is capped at 5; LowerSpriteFeature keeps it at 0.1 or more.
                    case 0://Speed
                        ((Projectile)currentSprite).speed += 0.1;
                        if (((Projectile)currentSprite).speed > 5)
                            ((Projectile)currentSprite).speed = 5;
                        break;
                    // Direction only flips sign, so raising and lowering do the same thing here.
                    case 1://Direction
                        ((Projectile)currentSprite).direction *= -1;
                        break;
                    case 2://Type
                        ((Projectile)currentSprite).currentType += 1;
                        if (((Projectile)currentSprite).currentType > Projectile.Type.Monster)
                            ((Projectile)currentSprite).currentType = Projectile.Type.Horz;
                        break;

                }
            }
            else if (currentSprite is Text)
            {
                ((Text)currentSprite).textenum += 1;
                // Text messages wrap after TrainRunJump. SetWords is called after the wrap so the
                // displayed words match the new value.
                if (((Text)currentSprite).textenum > Text.TextMessage.TrainRunJump)
                    ((Text)currentSprite).textenum = Text.TextMessage.TrainSingleJump;
                ((Text)currentSprite).SetWords();
            }
            else if (currentSprite is Player)
            {
                ((Player)currentSprite).playerIndex += 1;
                // PlayerIndex steps from One to Four and wraps back to One.
                if (((Player)currentSprite).playerIndex > PlayerIndex.Four)
                    ((Player)currentSprite).playerIndex = PlayerIndex.One;
            }
            else if (currentSprite is ZoomZone)
            {
                ((ZoomZone)currentSprite).cameraScale += 0.1;
                // Camera scale climbs by 0.1 and, once past 2, wraps to 0.1 instead of being
                // clamped.
                if (((ZoomZone)currentSprite).cameraScale > 2)
                    ((ZoomZone)currentSprite).cameraScale = 0.1;
            }
            else if (currentSprite is Decal)
            {
                ((Decal)currentSprite).currentType += 1;
                // Stepping past Front leaves it at Front; LowerSpriteFeature wraps values below
                // zero to Back.
                if (((Decal)currentSprite).currentType > Decal.DecalType.Front)
                    ((Decal)currentSprite).currentType = Decal.DecalType.Front;
            }
            else if (currentSprite is Monster)
            {
                switch(currentSubMode)
                {
                    // Type wraps back to Pace after StillJump.
                    case 0://Type
                        ((Monster)currentSprite).currentType += 1;
                        if (((Monster)currentSprite).currentType > Monster.MonsterType.StillJump)
                            ((Monster)currentSprite).currentType = Monster.MonsterType.Pace;
                        break;
                    // speedScale stays between 0.1 and 2 across raise and lower.
                    case 1://SpeedScale
                        ((Monster)currentSprite).speedScale += 0.1;
                        if (((Monster)currentSprite).speedScale > 2)
                            ((Monster)currentSprite).speedScale = 2;
                        break;
                    // maxJumpSpeed stays between 0.1 and 4.0 across raise and lower.
                    case 2://MaxJumpSpeed
                        ((Monster)currentSprite).maxJumpSpeed += 0.1;
                        if (((Monster)currentSprite).maxJumpSpeed > 4.0)
                            ((Monster)currentSprite).maxJumpSpeed = 4.0;
                        break;

                }
            }
            else if (currentSprite is FallingPlatform)
                ((FallingPlatform)currentSprite).inverted = !((FallingPlatform)currentSprite).inverted;
            else if (currentSprite is MovingPlatform)
            {
                // SetSpeed runs again after the switch, so it follows every MovingPlatform change,
                // whatever the sub-mode.
                switch (currentSubMode)
                {
                    // Limits grow by 5 per press up to 1000; for example 998 + 5 = 1003 is capped
                    // to 1000.
                    case 0://X Limit
                        ((MovingPlatform)currentSprite).limits = new Point(((MovingPlatform)currentSprite).limits.X + 5, ((MovingPlatform)currentSprite).limits.Y);
                        if (((MovingPlatform)currentSprite).limits.X > 1000)
                            ((MovingPlatform)currentSprite).limits.X = 1000;
                        break;
                    case 1://Y Limit
                        ((MovingPlatform)currentSprite).limits = new Point(((MovingPlatform)currentSprite).limits.X, ((MovingPlatform)currentSprite).limits.Y + 5);
                        if (((MovingPlatform)currentSprite).limits.Y > 1000)
                            ((MovingPlatform)currentSprite).limits.Y = 1000;
                        break;
                    // compSpeed is rounded to one decimal after each step, so repeated float
                    // additions stay on tenths instead of drifting. It is capped at 1.0 before
                    // SetSpeed runs.
                    case 2://Speed
                        ((MovingPlatform)currentSprite).compSpeed = (float)Math.Round(((MovingPlatform)currentSprite).compSpeed + 0.1f, 1);
                        if (((MovingPlatform)currentSprite).compSpeed > 1.0f)
                            ((MovingPlatform)currentSprite).compSpeed = 1.0f;
                        ((MovingPlatform)currentSprite).SetSpeed();
                        break;
                    // Start position type cycles from Start to End, and SetStartPosition is called
                    // once the new value is in place.
                    case 3://Start
                        ((MovingPlatform)currentSprite).currType += 1;
                        if (((MovingPlatform)currentSprite).currType > MovingPlatform.PosType.End)
                            ((MovingPlatform)currentSprite).currType = MovingPlatform.PosType.Start;
                        ((MovingPlatform)currentSprite).SetStartPosition();
                        break;
                    // A toggle, so raising and lowering behave the same.
                    case 4://Has to be Toucehd
                        ((MovingPlatform)currentSprite).hasToBeTouching = !((MovingPlatform)currentSprite).hasToBeTouching;
                        break;
                }
                ((MovingPlatform)currentSprite).SetSpeed();
            }
            else if (currentSprite is Belt)
            {
                switch (currentSubMode)
                {
                    // Direction wraps back to Left after Right.
                    case 0://Direction
                        ((Belt)currentSprite).currentType += 1;
                        if (((Belt)currentSprite).currentType > Belt.BeltType.Right)
                            ((Belt)currentSprite).currentType = Belt.BeltType.Left;
                        break;
                    // Power cycles through 3 to 10: 10 + 1 = 11 wraps to 3.
                    case 1:
                        ((Belt)currentSprite).power += 1;
                        if (((Belt)currentSprite).power > 10)
                            ((Belt)currentSprite).power = 3;
                        break;
                }
            }
            else if (currentSprite is Teleport)
            {
                // Teleport indexes and levelIndex have no upper limit when raised;
                // LowerSpriteFeature stops them at 0.
                switch (currentSubMode)
                {
                    case 0:
                        ((Teleport)currentSprite).teleportIndex += 1;
                        break;
                    case 1:
                        ((Teleport)currentSprite).teleportExitIndex += 1;
                        break;
                    // Teleport type wraps back to ChangePosition after ChangeLevel.
                    case 2:
                        ((Teleport)currentSprite).currentType += 1;
                        if (((Teleport)currentSprite).currentType > Teleport.TeleportType.ChangeLevel)
                            ((Teleport)currentSprite).currentType = Teleport.TeleportType.ChangePosition;
                        break;
                    case 3:
                        ((Teleport)currentSprite).levelIndex += 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors RaiseSpriteFeature with the same sub-mode indexes, stepping down instead. Enum
        /// values are decremented and tested by their integer value, so going below zero wraps to
        /// the last named member used in each branch.
        /// </summary>
        public void LowerSpriteFeature()
        {
            if (currentSprite is Sproingy)
            {
                switch (currentSubMode)
                {
                    // Power floors at 0.5.
                    case 0://Power
                        ((Sproingy)currentSprite).power -= 0.1;
                        if (((Sproingy)currentSprite).power < 0.5)
                            ((Sproingy)currentSprite).power = 0.5;
                        break;
                    case 1://Type
                        ((Sproingy)currentSprite).currentType -= 1;
                        if ((int)((Sproingy)currentSprite).currentType < 0)
                            ((Sproingy)currentSprite).currentType = Sproingy.SproingyType.Right;
                        break;

                }
            }
            else if (currentSprite is Projectile)
            {
                switch (currentSubMode)
                {
                    // Speed floors at 0.1.
                    case 0://Speed
                        ((Projectile)currentSprite).speed -= 0.1;
                        if (((Projectile)currentSprite).speed < 0.1)
                            ((Projectile)currentSprite).speed = 0.1;
                        break;
                    case 1://Direction
                        ((Projectile)currentSprite).direction *= -1;
                        break;
                    // Type below zero wraps to Monster.
                    case 2://Type
                        ((Projectile)currentSprite).currentType -= 1;
                        if ((int)((Projectile)currentSprite).currentType < 0)
                            ((Projectile)currentSprite).currentType = Projectile.Type.Monster;
                        break;

                }
            }
            else if (currentSprite is Player)
            {
                ((Player)currentSprite).playerIndex -= 1;
                // Below One wraps to Four.
                if ((int)((Player)currentSprite).playerIndex < 0)
                    ((Player)currentSprite).playerIndex = PlayerIndex.Four;
            }
            else if (currentSprite is Text)
            {
                ((Text)currentSprite).textenum -= 1;
                // Below zero wraps to TrainRunJump, and SetWords then refreshes the words shown.
                if ((int)((Text)currentSprite).textenum < 0)
                    ((Text)currentSprite).textenum = Text.TextMessage.TrainRunJump;
                ((Text)currentSprite).SetWords();
            }
            else if (currentSprite is FallingPlatform)
                ((FallingPlatform)currentSprite).inverted = !((FallingPlatform)currentSprite).inverted;
            else if (currentSprite is ZoomZone)
            {
                ((ZoomZone)currentSprite).cameraScale -= 0.1;
                // Below 0.1 wraps up to 2, the reverse of the raise wrap.
                if (((ZoomZone)currentSprite).cameraScale < 0.1)
                    ((ZoomZone)currentSprite).cameraScale = 2;
            }
            else if (currentSprite is Decal)
            {
                ((Decal)currentSprite).currentType -= 1;
                // Below zero wraps to Back.
                if ((int)((Decal)currentSprite).currentType < 0)
                    ((Decal)currentSprite).currentType = Decal.DecalType.Back;
            }
            else if (currentSprite is Monster)
            {
                switch (currentSubMode)
                {
                    // Type below zero wraps to StillJump.
                    case 0://Type
                        ((Monster)currentSprite).currentType -= 1;
                        if ((int)((Monster)currentSprite).currentType < 0)
                            ((Monster)currentSprite).currentType = Monster.MonsterType.StillJump;
                        break;
                    case 1://SpeedScale
                        ((Monster)currentSprite).speedScale -= 0.1;
                        if (((Monster)currentSprite).speedScale <= 0.1)
                            ((Monster)currentSprite).speedScale = 0.1;
                        break;
                    case 2://MaxJumpSpeed
                        ((Monster)currentSprite).maxJumpSpeed -= 0.1;
                        if (((Monster)currentSprite).maxJumpSpeed <= 0.1)
                            ((Monster)currentSprite).maxJumpSpeed = 0.1;
                        break;
                }
            }
            else if (currentSprite is MovingPlatform)
            {
                switch (currentSubMode)
                {
                    // Limits shrink by 5 per press and stop at 0; for example 3 - 5 = -2 becomes
                    // 0.
                    case 0://X Limit
                        ((MovingPlatform)currentSprite).limits = new Point(((MovingPlatform)currentSprite).limits.X - 5, ((MovingPlatform)currentSprite).limits.Y);
                        if (((MovingPlatform)currentSprite).limits.X < 0)
                            ((MovingPlatform)currentSprite).limits.X = 0;
                        break;
                    case 1://Y Limit
                        ((MovingPlatform)currentSprite).limits = new Point(((MovingPlatform)currentSprite).limits.X, ((MovingPlatform)currentSprite).limits.Y - 5);
                        if (((MovingPlatform)currentSprite).limits.Y < 0)
                            ((MovingPlatform)currentSprite).limits.Y = 0;
                        break;
                    // Rounded to one decimal like the raise path, and floored at 0 before SetSpeed
                    // runs.
                    case 2://Speed
                        ((MovingPlatform)currentSprite).compSpeed = (float)Math.Round(((MovingPlatform)currentSprite).compSpeed - 0.1f, 1);
                        if (((MovingPlatform)currentSprite).compSpeed < 0f)
                            ((MovingPlatform)currentSprite).compSpeed = 0f;
                        ((MovingPlatform)currentSprite).SetSpeed();
                        break;
                    // Position type below zero wraps to End, and SetStartPosition is called
                    // afterwards.
                    case 3://Start
                        ((MovingPlatform)currentSprite).currType -= 1;
                        if ((int)((MovingPlatform)currentSprite).currType < 0)
                            ((MovingPlatform)currentSprite).currType = MovingPlatform.PosType.End;
                        ((MovingPlatform)currentSprite).SetStartPosition();
                        break;
                    case 4://Has to be Toucehd
                        ((MovingPlatform)currentSprite).hasToBeTouching = !((MovingPlatform)currentSprite).hasToBeTouching;
                        break;
                }
                ((MovingPlatform)currentSprite).SetSpeed();
            }
            else if (currentSprite is Belt)
            {
                switch (currentSubMode)
                {
                    // Direction below zero wraps to Right.
                    case 0://Direction
                        ((Belt)currentSprite).currentType -= 1;
                        if ((int)((Belt)currentSprite).currentType < 0)
                            ((Belt)currentSprite).currentType = Belt.BeltType.Right;
                        break;
                    // Below 3 wraps to 10, the reverse of the raise cycle: 3 - 1 = 2 becomes 10.
                    case 1:
                        ((Belt)currentSprite).power -= 1;
                        if (((Belt)currentSprite).power < 3)
                            ((Belt)currentSprite).power = 10;
                        break;
                }
            }
            else if (currentSprite is Teleport)
            {
                switch (currentSubMode)
                {
                    // Teleport index, exit index and level index never go below 0 when lowered.
                    case 0:
                        ((Teleport)currentSprite).teleportIndex -= 1;
                        if (((Teleport)currentSprite).teleportIndex < 0)
                            ((Teleport)currentSprite).teleportIndex = 0;
                        break;
                    case 1:
                        ((Teleport)currentSprite).teleportExitIndex -= 1;
                        if (((Teleport)currentSprite).teleportExitIndex < 0)
                            ((Teleport)currentSprite).teleportExitIndex = 0;
                        break;
                    case 2:
                        ((Teleport)currentSprite).currentType -= 1;
                        if ((int)((Teleport)currentSprite).currentType < 0)
                            ((Teleport)currentSprite).currentType = Teleport.TeleportType.ChangeLevel;
                        break;
                    case 3:
                        ((Teleport)currentSprite).levelIndex -= 1;
                        if (((Teleport)currentSprite).levelIndex < 0)
                            ((Teleport)currentSprite).levelIndex = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Changes width or height by amount once per fresh stick flick. Unlike NudgeMovement, the
        /// four directions form one else-if chain, so only one dimension changes per frame, checked
        /// in the order left, right, up, down. Up shrinks the height and down grows it, as in
        /// Resize.
        /// </summary>
        private void NudgeSize(int amount)
        {
            if (currentState.IsButtonDown(Buttons.LeftThumbstickLeft) && previousState.IsButtonUp(Buttons.LeftThumbstickLeft))
            {
                currentSprite.rectangle.Width -= amount;
            }
            else if (currentState.IsButtonDown(Buttons.LeftThumbstickRight) && previousState.IsButtonUp(Buttons.LeftThumbstickRight))
            {
                currentSprite.rectangle.Width += amount;
            }
            else if (currentState.IsButtonDown(Buttons.LeftThumbstickUp) && previousState.IsButtonUp(Buttons.LeftThumbstickUp))
            {
                currentSprite.rectangle.Height -= amount;
            }
            else if (currentState.IsButtonDown(Buttons.LeftThumbstickDown) && previousState.IsButtonUp(Buttons.LeftThumbstickDown))
            {
                currentSprite.rectangle.Height += amount;
            }
        }

        /// <summary>
        /// Runs only when moveMode is false, sharing the left stick with Movement. Right grows the
        /// width. Subtracting the Y term makes up shrink the height and down grow it. Example: full
        /// down tilt, scaleSpeed 0.4, scale 1 and 16 ms give ceil(-6.4) = -6, so Height -= -6 grows
        /// it by 6. The analog path keeps both sides at 4 pixels or more.
        /// </summary>
        private void Resize(GameTime gameTime)
        {
            if (!moveMode)
            {
                switch (currentNudgeMode)
                {
                    case NudgeMode.Off:
                        currentSprite.rectangle.Width += (int)Math.Ceiling(currentState.ThumbSticks.Left.X * (scaleSpeed / currentSprite.scale) * gameTime.ElapsedGameTime.Milliseconds);
                        currentSprite.rectangle.Height -= (int)Math.Ceiling(currentState.ThumbSticks.Left.Y * (scaleSpeed / currentSprite.scale) * gameTime.ElapsedGameTime.Milliseconds);
                        if (currentSprite.rectangle.Width < 4)
                            currentSprite.rectangle.Width = 4;
                        if (currentSprite.rectangle.Height < 4)
                            currentSprite.rectangle.Height = 4;
                        break;
                    case NudgeMode.One:
                        NudgeSize(1);
                        break;
                    case NudgeMode.Ten:
                        NudgeSize(10);
                        break;
                }
            }
        }

        /// <summary>
        /// allowedTextures holds indexes into the constructor's textures list, and entry 0 is the
        /// default, so every type needs at least one allowed texture. SnapToTexture is called after
        /// the texture is swapped.
        /// </summary>
        public void SetTextureToDefault()
        {
            currentSprite.texture = textures[currentSprite.allowedTextures[0]];
            currentSprite.SnapToTexture();
        }

        /// <summary>
        /// Finds the position of the current texture's textureIndex in allowedTextures and returns
        /// the position after it, wrapping to 0 at the end. A texture that is not in the list also
        /// gives 0. Example: allowed {4, 7, 9} with current 7 gives 2, and with current 9 gives 0.
        /// The result is a position in allowedTextures, not an index into textures.
        /// </summary>
        private int FindNextLocalIndexOfTexture()
        {
            int localIndex = 0;
            for (int i = 0; i < currentSprite.allowedTextures.Length; i++)
            {
                if (currentSprite.texture.textureIndex == currentSprite.allowedTextures[i])
                {
                    if (localIndex + 1 < currentSprite.allowedTextures.Length)
                    {
                        return localIndex + 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                localIndex++;
            }
            return 0;
        }

        /// <summary>
        /// Advances to the next allowed texture by translating that position through
        /// allowedTextures into the textures list. It also clears any flip held in spriteEffects
        /// and snaps the sprite to the new texture.
        /// </summary>
        public void ChangeTexture()
        {
            int nextTexture = FindNextLocalIndexOfTexture();
            currentSprite.texture = textures[currentSprite.allowedTextures[nextTexture]];
            currentSprite.spriteEffects = SpriteEffects.None;
            currentSprite.SnapToTexture();
        }

        /// <summary>
        /// On a fresh A press, commits the held sprite by setting placed and zeroing its speed, so
        /// no leftover movement carries over.
        /// </summary>
        private void Placement()
        {
            if (currentState.Buttons.A == ButtonState.Pressed && previousState.Buttons.A == ButtonState.Released)
            {
                placed = true;
                currentSprite.actualSpeed = new Point(0, 0);
            }
        }

        /// <summary>
        /// On a fresh A press, takes the first sprite in list order that overlaps the cursor.
        /// Backgrounds and zoom zones can be picked only when the cursor is of that same class;
        /// SetCursor restyles the cursor without changing its class. Any other overlapping sprite
        /// can always be picked. The chosen sprite is cloned into currentSprite, the mode becomes
        /// Place and the original goes into spriteToRemove.
        /// </summary>
        private void Pick(List<Sprite> sprites)
        {
            if (currentState.Buttons.A == ButtonState.Pressed && previousState.Buttons.A == ButtonState.Released)
            {
                Sprite _sprite = null;
                for (int i = 0; i < sprites.Count; i++)
                {   
                    if (currentSprite.rectangle.Intersects(sprites[i].rectangle))
                    {
                        if (sprites[i] is Background && currentSprite is Background)
                        {
                            _sprite = sprites[i];
                        }
                        else if (sprites[i] is ZoomZone && currentSprite is ZoomZone)
                        {
                            _sprite = sprites[i];
                        }
                        else if (!(sprites[i] is Background) && !(sprites[i] is ZoomZone))
                        {
                            _sprite = sprites[i];
                        }
                        
                        // Stops at the first accepted sprite. An overlap that fails the class
                        // rules leaves _sprite null, so the scan continues.
                        if(_sprite != null)
                        {
                            break;
                        }
                    }
                }

                if (_sprite != null)
                {
                    currentMode = Mode.Place;
                    // The clone is what gets edited; the original stays in sprites and is only
                    // recorded in spriteToRemove.
                    currentSprite = _sprite.Clone();
                    // selectedSpriteType comes from the first test in this chain that matches the
                    // clone. Classes that match none of these tests are recorded as
                    // SpriteType.Sprite.
                    if (currentSprite is Sproingy)
                        selectedSpriteType = SpriteType.Sproingy;
                    else if (currentSprite is Player)
                        selectedSpriteType = SpriteType.Player;
                    else if (currentSprite is Coin)
                        selectedSpriteType = SpriteType.Coin;
                    else if (currentSprite is ZoomZone)
                        selectedSpriteType = SpriteType.ZoomZone;
                    else if (currentSprite is Projectile)
                        selectedSpriteType = SpriteType.Projectile;
                    else if (currentSprite is Hazard)
                        selectedSpriteType = SpriteType.Hazard;
                    else if (currentSprite is TouchFaller)
                        selectedSpriteType = SpriteType.TouchFaller;
                    else if (currentSprite is Thwumper)
                        selectedSpriteType = SpriteType.Thwumper;
                    else if (currentSprite is UpDown)
                        selectedSpriteType = SpriteType.UpDown;
                    else if (currentSprite is MovingPlatform)
                        selectedSpriteType = SpriteType.MovingPlatform;
                    else if (currentSprite is Background)
                        selectedSpriteType = SpriteType.Background;
                    else if (currentSprite is Monster)
                        selectedSpriteType = SpriteType.Monster;
                    else if (currentSprite is Decal)
                        selectedSpriteType = SpriteType.Decal;
                    else if (currentSprite is Belt)
                        selectedSpriteType = SpriteType.Belt;
                    else if (currentSprite is Teleport)
                        selectedSpriteType = SpriteType.Teleport;
                    else if (currentSprite is Text)
                        selectedSpriteType = SpriteType.Text;
                    else if (currentSprite is CheckPoint)
                        selectedSpriteType = SpriteType.CheckPoint;
                    else if (currentSprite != null)
                        selectedSpriteType = SpriteType.Sprite;
                    // maxSubMode is refreshed for the detected type, while currentSubMode keeps
                    // its earlier value.
                    ChangeMaxSubMode();
                    spriteToRemove = _sprite;
                }
            }
        }

        /// <summary>
        /// On a fresh X press, clicks the button under the pointer and passes this Selection so the
        /// button can change it. The break leaves only the inner loop, so at most one button per
        /// panel fires, but overlapping buttons on different panels each fire.
        /// </summary>
        private void Click(GUI gui)
        {
            if (currentState.Buttons.X == ButtonState.Pressed && previousState.Buttons.X == ButtonState.Released)
            {
                for (int i = 0; i < gui.panels.Count; i++)
                {
                    for (int a = 0; a < gui.panels[i].buttons.Count; a++)
                    {
                        if (mouseSprite.rectangle.Intersects(gui.panels[i].buttons[a].rectangle))
                        {
                            //Activate 
                            gui.panels[i].buttons[a].Click(this);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restyles currentSprite as the pick cursor on every Pick-mode frame. Its size is 6
        /// divided by its scale, truncated: scale 0.5 gives 12 by 12 and scale 0.7 gives 8 by 8. It
        /// also takes textures[1], white and layer 0, while its class and position stay unchanged.
        /// </summary>
        private void SetCursor()
        {
            currentSprite.rectangle.Width = (int)(6.0 / currentSprite.scale);
            currentSprite.rectangle.Height = (int)(6.0 / currentSprite.scale);
            currentSprite.texture = textures[1];
            currentSprite.color = Color.White;
            currentSprite.layer = 0f;
        }

        /// <summary>
        /// Replaces currentSprite with a plain Sprite at the same position and size, dropping any
        /// type-specific settings. It then resets maxSubMode and sets the texture to the plain
        /// sprite's default.
        /// </summary>
        public void SetNormalSprite()
        {
            currentSprite = new Sprite(new Point(currentSprite.rectangle.X, currentSprite.rectangle.Y), new Point(currentSprite.rectangle.Width, currentSprite.rectangle.Height), currentSprite.texture, false);
            maxSubMode = 0;
            SetTextureToDefault();
            currentSprite.SnapToTexture();
        }

        /// <summary>
        /// Only raises the request flag; this class never acts on it or resets it.
        /// </summary>
        public void ClearLevel()
        {
            clearLevelFlag = true;
        }

        /// <summary>
        /// Only raises the request flag, like ClearLevel.
        /// </summary>
        public void RandomiseLevel()
        {
            randomiseLevelFlag = true;
        }


        /// <summary>
        /// Must run once per frame, because saving the old state before polling is what makes each
        /// press check fire on one frame only. The first call compares against a default state with
        /// every button up. Movement, pointer and GUI clicks run in both modes. Pick mode restyles
        /// the cursor before testing for a pick. Place mode resizes, resolves collisions and then
        /// checks for placement.
        /// </summary>
        public void Update(GameTime gameTime,GUI gui, List<Sprite> sprites)
        {
            previousState = currentState;
            // Only player one's pad drives the editor.
            currentState = GamePad.GetState(PlayerIndex.One);

            if (!placed)
            {
                Movement(gameTime);
                MoveMouse(gameTime, gui);
                Click(gui);

                if (currentMode == Mode.Pick)
                {
                    SetCursor();
                    Pick(sprites);
                }
                else if (currentMode == Mode.Place)
                {
                    Resize(gameTime);
                    // Runs after Movement and Resize in this call, so it corrects this frame's
                    // final position and size.
                    Collision(sprites);
                    Placement();
                    // UpdateLimits runs on every Place-mode frame for a held moving platform,
                    // after any push-out.
                    if(currentSprite is MovingPlatform)
                        ((MovingPlatform)currentSprite).UpdateLimits();
                }
            }
        }
        /// <summary>
        /// A moving platform being placed draws its limits before the sprite itself. The held
        /// sprite is drawn through the camera, while the pointer is drawn directly with
        /// spriteBatch, which fits its noScroll setting.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Camera camera, Rectangle window)
        {
            if (currentSprite is MovingPlatform && currentMode == Mode.Place)
                ((MovingPlatform)currentSprite).DrawLimits(camera,window);
            camera.Draw(currentSprite, window);
            mouseSprite.Draw(spriteBatch);
        }

        /// <summary>
        /// In Pick, currentSprite acts as a cursor that A uses to grab a sprite. In Place,
        /// currentSprite is the sprite being edited, and A commits it.
        /// </summary>
        public enum Mode
        {
            Pick,
            Place
        }

        /// <summary>
        /// Step size for the left stick: Off is analog, while One and Ten move or resize by that
        /// many pixels per flick.
        /// </summary>
        public enum NudgeMode
        {
            Off,
            One,
            Ten
        }

        /// <summary>
        /// ChangeTypeUp/Down step the underlying value by one, so adding or reordering members
        /// changes the cycle. ChangeMaxSubMode has a case for every member; a member without one
        /// would keep the previous maxSubMode.
        /// </summary>
        public enum SpriteType
        {
            Sprite,
            Sproingy,
            Player,
            Coin,
            Hazard,
            TouchFaller,
            Thwumper,
            UpDown,
            MovingPlatform,
            Background,
            Monster,
            Decal,
            Belt,
            ZoomZone,
            Text,
            CheckPoint,
            Projectile,
            Teleport,
            Metal
        }

        
    }
}
