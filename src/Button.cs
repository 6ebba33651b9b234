/*
 * Implements an on-screen editor button that draws a centred text label over a sprite and, when
 * clicked, changes a shared Selection object. A click can cycle modes, flags and indices, or edit
 * the selected sprite's texture scale, colour, layer, size and frame. Each button gets one Type
 * from its constructor, and ChangeLabel turns that Type plus the Selection's current state into
 * the label text. Display types set the public update flag while building their label, after which
 * Update rebuilds the label every frame from the Selection it is handed. Click and Update both
 * take the Selection from the caller, so the button keeps no reference to it between calls. Save,
 * Load and Reset only raise flags on the Selection for other code to act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Platformer
{
    public sealed class Button : Sprite
    {
        /// <summary>
        /// Lists every action or display a button can have. ChangeLabel and Click each switch on
        /// it, and a value with no case in a switch passes through it unchanged. Blank gets no
        /// label and is skipped by Draw.
        /// </summary>
        public enum Type
        {
            ChangeNudgeMode,
            ChangeMode,
            ChangeFeature,
            RaiseSpriteFeature,
            LowerSpriteFeature,
            MoveOrResize,
            CollideMode,
            ChangeTypeUp,
            ChangeTypeDown,
            ChangeTexture,
            FlipTextureHorz,
            FlipTextureVert,
            ShowValue,
            ShowNudgeMode,
            ShowMode,
            ShowFeature,
            ShowMoveOrResize,
            ShowCollideMode,
            ShowType,
            Blank,
            SaveLevel,
            LoadLevel,
            ChangeLevelIndex,
            ShowLevelIndex,
            Reset,
            ChangeLayer,
            ShowLayer,
            SnapToTexture,
            ShowDimensions,
            ShowPosition,
            ChangeScaleUp,
            ChangeScaleDown,
            ShowScale,
            ShowTextureScale,
            ChangeBrightness,
            ShowBrightness,
            ChangeFrame,
            RepeatX,
            RepeatY,
            ReduceX,
            ReduceY,
            Grow,
            Shrink,
            ResetTextureScale,
            ChangeR,
            ChangeG,
            ChangeB,
            ChangeA,
            PosOrNeg,
            ResetColour,
            NewLevel,
            RandomLevel
        }

        /// <summary>
        /// Text drawn centred on the button. It starts empty and is overwritten by ChangeLabel, so
        /// it stays empty for Blank or any Type without a case there.
        /// </summary>
        string label = "";
        /// <summary>
        /// Font handed to the main constructor; Draw uses it both to measure and to render the
        /// label.
        /// </summary>
        SpriteFont font;

        /// <summary>
        /// The action this button performs. Only the main constructor sets it, so a button from the
        /// parameterless constructor keeps ChangeNudgeMode.
        /// </summary>
        Type currentType = Type.ChangeNudgeMode;

        /// <summary>
        /// Public switch read by Update: when true, the label is rebuilt and the base sprite
        /// updated each frame. ChangeLabel sets it for the Show* types and PosOrNeg, so those
        /// buttons become live as soon as the constructor runs. Nothing in this class clears it.
        /// </summary>
        public bool update = false;

        List<XTexture> textures = new List<XTexture>();

        /// <summary>
        /// Sets no position, font or type and never calls ChangeLabel, so label stays empty.
        /// allowedTextures refers to the same array InitTextures last stored in validTextures, or
        /// is null if InitTextures has not run.
        /// </summary>
        public Button()
        {
            noScroll = true;
            allowedTextures = validTextures;
        }

        /// <summary>
        /// Indices of the Button and Cursor textures in the shared texture list, filled by
        /// InitTextures.
        /// </summary>
        public static int[] validTextures;

        /// <summary>
        /// Loads the two GUI textures, appends them to the shared list and records where they
        /// landed, so it must run before any parameterless Button is built. Each entry's
        /// textureIndex is list.Count() taken before the add, which equals its own position. With
        /// five entries already present, Button goes to index 5 and Cursor to 6, and validTextures
        /// becomes {5, 6}. Calling it again appends two more entries and replaces the array.
        /// </summary>
        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            validTextures = new int[2];

            list.Add(new XTexture(gameContent.Load<Texture2D>("images/GUI/Button"), list.Count(), "images/GUI/Button", new Point(128, 128)));
            validTextures[0] = list.Count - 1;

            list.Add(new XTexture(gameContent.Load<Texture2D>("images/GUI/Cursor"), list.Count(), "images/GUI/Cursor", new Point(128, 128)));
            validTextures[1] = list.Count - 1;
        }

        /// <summary>
        /// Builds the base sprite, then stores font and type before calling ChangeLabel, because
        /// ChangeLabel switches on currentType and reads the Selection for the display types.
        /// allowedTextures here is {0}, while the parameterless constructor uses validTextures.
        /// </summary>
        public Button(Point position, Point size, XTexture texture, SpriteFont font, Type currentType, Selection selection) : base(position, size, texture, false)
        {
            this.font = font;
            this.currentType = currentType;
            // Computes the first label now, so the button has text on its first Draw and display
            // types already have update set.
            ChangeLabel(selection);

            noScroll = true;
            layer = 0.001f;
            allowedTextures = new int[] { 0 };
        }

        /// <summary>
        /// Sets label from currentType. Action types get fixed text, and display types set update
        /// and read live values from the Selection, mostly from currentSprite. Where a nested
        /// switch on currentSubMode has no matching case, label keeps its previous text.
        /// </summary>
        private void ChangeLabel(Selection selection)
        {
            switch (currentType)
            {
                case Type.ChangeNudgeMode:
                    label = "Nudge Mode";
                    break;
                case Type.ChangeMode:
                    label = "Pick Mode";
                    break;
                case Type.ChangeFeature:
                    label = "Feature";
                    break;
                case Type.RaiseSpriteFeature:
                    label = "->";
                    break;
                case Type.LowerSpriteFeature:
                    label = "<-";
                    break;
                case Type.MoveOrResize:
                    label = "Move Mode";
                    break;
                case Type.CollideMode:
                    label = "Collide Mode";
                    break;
                case Type.ChangeTypeUp:
                    label = "Category +";
                    break;
                case Type.ChangeTypeDown:
                    label = "Category -";
                    break;
                case Type.ChangeTexture:
                    label = "Texture";
                    break;
                case Type.FlipTextureHorz:
                    label = "Flip Horz";
                    break;
                case Type.FlipTextureVert:
                    label = "Flip Vert";
                    break;
                // Shows the editable values of the selected sprite as space-separated text. The is
                // checks run in order and the first match wins, so if a listed class derived from
                // one tested earlier, the earlier branch would build the label. An unlisted sprite
                // type, or a null currentSprite, fails every is check and gives an empty label.
                case Type.ShowValue:
                    update = true;
                    if (selection.currentSprite is Sproingy)
                        label = ((Sproingy)selection.currentSprite).power + " " + ((Sproingy)selection.currentSprite).currentType;
                    else if (selection.currentSprite is Player)
                        label = "" + ((Player)selection.currentSprite).playerIndex;
                    else if (selection.currentSprite is ZoomZone)
                        label = "" + ((ZoomZone)selection.currentSprite).cameraScale;
                    else if (selection.currentSprite is Projectile)
                        label = ((Projectile)selection.currentSprite).speed + " " + ((Projectile)selection.currentSprite).direction + " " + ((Projectile)selection.currentSprite).currentType;
                    else if (selection.currentSprite is Monster)
                    {
                        // For a Monster only the value chosen by currentSubMode is shown: 0 the
                        // type, 1 speedScale, 2 maxJumpSpeed. Both numbers are rounded to two
                        // places, so 1.23456 shows as 1.23.
                        switch (selection.currentSubMode)
                        {
                            case 0:
                                label = "" + ((Monster)selection.currentSprite).currentType;
                                break;
                            case 1:
                                label = "" + Math.Round(((Monster)selection.currentSprite).speedScale, 2);
                                break;
                            case 2:
                                label = "" + Math.Round(((Monster)selection.currentSprite).maxJumpSpeed, 2);
                                break;
                        }

                    }
                    else if (selection.currentSprite is MovingPlatform)
                        label = ((MovingPlatform)selection.currentSprite).compSpeed + " " + ((MovingPlatform)selection.currentSprite).limits + " " + ((MovingPlatform)selection.currentSprite).currType + " " + ((MovingPlatform)selection.currentSprite).hasToBeTouching;
                    else if (selection.currentSprite is Belt)
                        label = "" + ((Belt)selection.currentSprite).currentType + " " + ((Belt)selection.currentSprite).power;
                    else if (selection.currentSprite is Teleport)
                        label = "" + ((Teleport)selection.currentSprite).teleportIndex + " " + ((Teleport)selection.currentSprite).teleportExitIndex + " " + ((Teleport)selection.currentSprite).currentType + " " + ((Teleport)selection.currentSprite).levelIndex;
                    else if (selection.currentSprite is Decal)
                        label = "" + ((Decal)selection.currentSprite).currentType;
                    else if (selection.currentSprite is Text)
                        label = "" + ((Text)selection.currentSprite).textenum;
                    else if (selection.currentSprite is FallingPlatform)
                        label = "" + ((FallingPlatform)selection.currentSprite).inverted;
                    else
                        label = "";
                    break;
                case Type.ShowNudgeMode:
                    update = true;
                    label = "" + selection.currentNudgeMode;
                    break;
                case Type.ShowMode:
                    update = true;
                    label = "" + selection.currentMode;
                    break;
                // Names the property that currentSubMode points at for the selected sprite type,
                // so a display can show which value ChangeFeature has stepped to. Types with a
                // single property show one fixed name whatever the sub-mode.
                case Type.ShowFeature:
                    update = true;

                    if (selection.currentSprite is Sproingy)
                    {
                        switch (selection.currentSubMode)
                        {
                            case 0:
                                label = "Power";
                                break;
                            case 1:
                                label = "Type";
                                break;
                        }
                    }
                    else if (selection.currentSprite is Player)
                    {
                        label = "Player Index";
                    }
                    else if (selection.currentSprite is ZoomZone)
                    {
                        label = "Scale";
                    }
                    else if (selection.currentSprite is Decal)
                    {
                        label = "Type";
                    }
                    else if (selection.currentSprite is FallingPlatform)
                    {
                        label = "Inverted";
                    }
                    else if (selection.currentSprite is Monster)
                    {
                        switch (selection.currentSubMode)
                        {
                            case 0:
                                label = "Type";
                                break;
                            case 1:
                                label = "Speed";
                                break;
                            case 2:
                                label = "Jump";
                                break;
                        }
                    }
                    else if (selection.currentSprite is Projectile)
                    {
                        switch (selection.currentSubMode)
                        {
                            case 0:
                                label = "Speed";
                                break;
                            case 1:
                                label = "Direction";
                                break;
                            case 2:
                                label = "Type";
                                break;
                        }
                    }
                    else if (selection.currentSprite is MovingPlatform)
                    {
                        // MovingPlatform has five sub-modes, 0 to 4, the most of any type here.
                        // ChangeFeature wraps currentSubMode against selection.maxSubMode, not
                        // against these counts.
                        switch (selection.currentSubMode)
                        {
                            case 0:
                                label = "Limit X";
                                break;
                            case 1:
                                label = "Limit Y";
                                break;
                            case 2:
                                label = "Speed";
                                break;
                            case 3:
                                label = "Type";
                                break;
                            case 4:
                                label = "Touch";
                                break;
                        }
                    }
                    else if (selection.currentSprite is Belt)
                    {
                        switch (selection.currentSubMode)
                        {
                            case 0:
                                label = "Type";
                                break;
                            case 1:
                                label = "Power";
                                break;
                        }
                    }
                    else if (selection.currentSprite is Text)
                    {
                        label = "Type";
                    }
                    else if (selection.currentSprite is Teleport)
                    {
                        switch (selection.currentSubMode)
                        {
                            case 0:
                                label = "Index";
                                break;
                            case 1:
                                label = "ExitIndex";
                                break;
                            case 2:
                                label = "Type";
                                break;
                            case 3:
                                label = "LevelIndex";
                                break;
                        }
                    }
                    else
                        label = "";
                    break;
                case Type.ShowMoveOrResize:
                    update = true;
                    if (selection.moveMode)
                        label = "Move";
                    else
                        label = "Resize";
                    break;
                case Type.ShowCollideMode:
                    update = true;
                    if (selection.canCollide)
                        label = "Yes";
                    else
                        label = "No";
                    break;
                case Type.ShowType:
                    update = true;
                    // Uses the runtime class name of the selected sprite, such as Monster or Belt.
                    label = selection.currentSprite.GetType().Name;

                    break;
                case Type.SaveLevel:
                    label = "Save";
                    break;
                case Type.LoadLevel:
                    label = "Load";
                    break;
                case Type.ChangeLevelIndex:
                    label = "Level Index";
                    break;
                case Type.NewLevel:
                    label = "New Level";
                    break;
                case Type.ShowLevelIndex:
                    update = true;
                    // ChangeLevelIndex keeps this value between 0 and 10.
                    label = "" + selection.levelIndex;
                    break;
                case Type.Reset:
                    label = "Reset";
                    break;
                case Type.ChangeLayer:
                    label = "Layer";
                    break;
                case Type.ShowLayer:
                    update = true;
                    label = "" + selection.currentSprite.layer;
                    break;
                case Type.SnapToTexture:
                    label = "Snap To Texture";
                    break;
                case Type.ShowDimensions:
                    update = true;
                    // Size of the sprite's rectangle shown as width then height, for example "128
                    // x 64".
                    label = "" + selection.currentSprite.rectangle.Width + " x " + selection.currentSprite.rectangle.Height;
                    break;
                case Type.ShowPosition:
                    update = true;
                    // Top-left corner of the sprite's rectangle, for example "{40, 300}".
                    label = "{" + selection.currentSprite.rectangle.X + ", " + selection.currentSprite.rectangle.Y + "}";
                    break;
                case Type.ChangeScaleUp:
                    label = "Scale Up";
                    break;
                case Type.ChangeScaleDown:
                    label = "Scale Down";
                    break;
                case Type.ShowScale:
                    update = true;
                    label = "" + selection.currentSprite.scale;
                    break;
                case Type.ShowTextureScale:
                    update = true;
                    label = "" + selection.currentSprite.textureScale;
                    break;
                case Type.ResetTextureScale:
                    label = "Reset Scale";
                    break;
                case Type.ChangeBrightness:
                    label = "Brightness";
                    break;
                case Type.ShowBrightness:
                    update = true;
                    // Shows all four channels of the sprite's tint, so a sprite after ResetColour
                    // reads "RGBA: 211 211 211 255", the values of Color.LightGray.
                    label = "RGBA: " + selection.currentSprite.color.R + " " + selection.currentSprite.color.G
                                               + " " + selection.currentSprite.color.B + " " + selection.currentSprite.color.A;
                    break;
                case Type.ChangeFrame:
                    label = "Frame";
                    break;
                case Type.RepeatX:
                    label = "Repeat X";
                    break;
                case Type.RepeatY:
                    label = "Repeat Y";
                    break;
                case Type.ReduceX:
                    label = "Reduce X";
                    break;
                case Type.ReduceY:
                    label = "Reduce Y";
                    break;
                case Type.Grow:
                    label = "Grow";
                    break;
                case Type.Shrink:
                    label = "Shrink";
                    break;
                case Type.ResetColour:
                    label = "_RGB";
                    break;
                case Type.ChangeR:
                    label = "R";
                    break;
                case Type.ChangeG:
                    label = "G";
                    break;
                case Type.ChangeB:
                    label = "B";
                    break;
                case Type.ChangeA:
                    label = "A";
                    break;
                case Type.PosOrNeg:
                    update = true;
                    // Only exactly 1 reads as RGB+. Any other value, including the -1 that the
                    // PosOrNeg click toggles to, reads RGB-.
                    if(selection.posOrNeg == 1)
                        label = "RGB+";
                    else
                        label = "RGB-";
                    break;
                case Type.RandomLevel:
                    label = "Random";
                    break;
            }
        }

        /// <summary>
        /// Applies this button's action to the selection. Save and Load only raise flags for the
        /// owner, Blank does nothing, and any Show* type has no case, so clicking it changes nothing.
        /// </summary>
        public void Click(Selection selection)
        {
            switch (currentType)
            {
                case Type.ChangeNudgeMode:
                    // Cycles through the three enum values. Once past Ten it goes back to Off, so
                    // Off, One, Ten, Off and so on.
                    selection.currentNudgeMode = selection.currentNudgeMode + 1;

                    if (selection.currentNudgeMode > Selection.NudgeMode.Ten)
                        selection.currentNudgeMode = Selection.NudgeMode.Off;

                    break;
                case Type.ChangeMode:

                    // SetNormalSprite runs only when leaving Pick, and before the increment, while
                    // currentMode still reads Pick.
                    if (selection.currentMode == Selection.Mode.Pick)
                        selection.SetNormalSprite();

                    selection.currentMode = selection.currentMode + 1;

                    // Only two modes take part in the cycle: past Place it returns to Pick, which
                    // then also forces move mode on.
                    if (selection.currentMode > Selection.Mode.Place)
                        selection.currentMode = Selection.Mode.Pick;

                    if (selection.currentMode == Selection.Mode.Pick)
                        selection.moveMode = true;

                    break;
                case Type.ChangeFeature:

                    // Steps the sub-mode that ShowFeature and ShowValue read. Past maxSubMode it
                    // wraps to 0, so with maxSubMode 2 the sequence is 0, 1, 2, 0.
                    selection.currentSubMode += 1;

                    if (selection.currentSubMode > selection.maxSubMode)
                        selection.currentSubMode = 0;

                    break;
                case Type.RaiseSpriteFeature:
                    selection.RaiseSpriteFeature();
                    break;
                case Type.LowerSpriteFeature:
                    selection.LowerSpriteFeature();
                    break;
                case Type.MoveOrResize:
                    selection.moveMode = !selection.moveMode;
                    break;
                case Type.CollideMode:
                    selection.canCollide = !selection.canCollide;
                    break;
                case Type.ChangeTypeUp:
                    selection.ChangeTypeUp();
                    break;
                case Type.ChangeTypeDown:
                    selection.ChangeTypeDown();
                    break;
                case Type.ChangeTexture:
                    selection.ChangeTexture();
                    break;
                case Type.FlipTextureHorz:
                    selection.currentSprite.FlipTextureHorz();
                    break;
                case Type.FlipTextureVert:
                    selection.currentSprite.FlipTextureVert();
                    break;
                case Type.SaveLevel:
                    selection.saveLevelFlag = true;
                    break;
                case Type.LoadLevel:
                    selection.loadLevelFlag = true;
                    break;
                case Type.ChangeLevelIndex:
                    // The level index counts 0 to 10 and then wraps, eleven values in all: 9, 10,
                    // 0, 1.
                    selection.levelIndex += 1;

                    if (selection.levelIndex > 10) selection.levelIndex = 0;
                    break;
                case Type.NewLevel:
                    selection.ClearLevel();
                    break;
                case Type.Reset:
                    selection.reset = true;
                    break;
                case Type.ChangeLayer:
                    // Steps the layer down by 0.1 and rounds to two places, so repeated clicks
                    // give 1, 0.9, 0.8 and so on rather than values carrying float error. Going
                    // below 0 wraps to 1: from 0 the next result is -0.1, which becomes 1.
                    selection.currentSprite.layer = (float)Math.Round(selection.currentSprite.layer - 0.1, 2);
                    if (selection.currentSprite.layer < 0)
                        selection.currentSprite.layer = 1;
                    break;
                case Type.SnapToTexture:
                    selection.currentSprite.SnapToTexture();
                    break;
                case Type.ChangeScaleUp:
                    // Texture scale moves in steps of 0.02, and this button caps it at 20, so
                    // 19.99 becomes 20.01 and is cut to 20. Each scale button then calls
                    // SnapToTexture, the same call the SnapToTexture button makes.
                    selection.currentSprite.textureScale += 0.02d;

                    if (selection.currentSprite.textureScale > 20d)
                        selection.currentSprite.textureScale = 20d;

                    selection.currentSprite.SnapToTexture();
                    break;
                case Type.ChangeScaleDown:
                    // The floor is 0.02 rather than 0, so after this button the scale is at least
                    // 0.02. For example, 0.03 drops to 0.01 and is raised to 0.02.
                    selection.currentSprite.textureScale -= 0.02d;

                    if (selection.currentSprite.textureScale < 0.02d)
                        selection.currentSprite.textureScale = 0.02d;

                    selection.currentSprite.SnapToTexture();
                    break;
                case Type.ResetTextureScale:
                    selection.currentSprite.textureScale = 1d;
                    selection.currentSprite.SnapToTexture();
                    break;
                case Type.ResetColour:
                    selection.currentSprite.color = Color.LightGray;
                    break;
                case Type.ChangeBrightness:
                    // Adds 5 × posOrNeg to each of R, G and B and keeps alpha. With posOrNeg -1, a
                    // colour of (100, 100, 100, 255) becomes (95, 95, 95, 255).
                    selection.currentSprite.color = new Color(selection.currentSprite.color.R + 5 * selection.posOrNeg,
                                                              selection.currentSprite.color.G + 5 * selection.posOrNeg,
                                                              selection.currentSprite.color.B + 5 * selection.posOrNeg,
                                                              selection.currentSprite.color.A);
                    break;
                case Type.PosOrNeg:
                    // Flips the sign used by ChangeBrightness and ChangeR to ChangeA, so starting
                    // from 1 it alternates 1, -1, 1.
                    selection.posOrNeg *= -1;
                    break;
                case Type.ChangeR:
                    // ChangeR, ChangeG and ChangeB each step one channel by 5 × posOrNeg and keep
                    // the others. ChangeA is the only one that changes alpha.
                    selection.currentSprite.color = new Color(selection.currentSprite.color.R + 5 * selection.posOrNeg,
                                                              selection.currentSprite.color.G,
                                                              selection.currentSprite.color.B,
                                                              selection.currentSprite.color.A);
                    break;
                case Type.ChangeG:
                    selection.currentSprite.color = new Color(selection.currentSprite.color.R,
                                                              selection.currentSprite.color.G + 5 * selection.posOrNeg,
                                                              selection.currentSprite.color.B,
                                                              selection.currentSprite.color.A);
                    break;
                case Type.ChangeB:
                    selection.currentSprite.color = new Color(selection.currentSprite.color.R,
                                                              selection.currentSprite.color.G,
                                                              selection.currentSprite.color.B + 5 * selection.posOrNeg,
                                                              selection.currentSprite.color.A);
                    break;
                case Type.ChangeA:
                    selection.currentSprite.color = new Color(selection.currentSprite.color.R,
                                                              selection.currentSprite.color.G,
                                                              selection.currentSprite.color.B,
                                                              selection.currentSprite.color.A + 5 * selection.posOrNeg);
                    break;
                case Type.ChangeFrame:
                    selection.currentSprite.ForceNextFrame();
                    break;
                case Type.RepeatX:
                    selection.currentSprite.RepeatX();
                    break;
                case Type.RepeatY:
                    selection.currentSprite.RepeatY();
                    break;
                case Type.ReduceX:
                    selection.currentSprite.ReduceX();
                    break;
                case Type.ReduceY:
                    selection.currentSprite.ReduceY();
                    break;
                case Type.Grow:
                    // Grows by 10 in each dimension and moves the corner back by 5, keeping the
                    // centre fixed: a 100 x 100 box at (50, 50) becomes 110 x 110 at (45, 45).
                    // There is no upper limit.
                    selection.currentSprite.rectangle.Width += 10;
                    selection.currentSprite.rectangle.Height += 10;
                    selection.currentSprite.rectangle.X -= 5;
                    selection.currentSprite.rectangle.Y -= 5;
                    break;
                case Type.Shrink:
                    // Width and height each have a floor of 10, and X and Y move by 5 whatever the
                    // clamp did. A 110 x 110 box at (45, 45) returns to 100 x 100 at (50, 50).
                    selection.currentSprite.rectangle.Width -= 10;
                    if (selection.currentSprite.rectangle.Width < 10)
                        selection.currentSprite.rectangle.Width = 10;

                    selection.currentSprite.rectangle.Height -= 10;
                    if (selection.currentSprite.rectangle.Height < 10)
                        selection.currentSprite.rectangle.Height = 10;
                    selection.currentSprite.rectangle.X += 5;
                    selection.currentSprite.rectangle.Y += 5;
                    break;
                case Type.RandomLevel:
                    selection.RandomiseLevel();
                    break;
            }

        }

        /// <summary>
        /// Rebuilds the label and advances the base sprite only when update is set. Other buttons
        /// keep the label they got at construction and skip base.Update entirely. Given the same
        /// Selection that Click edits, a display button shows a change on the next Update after the
        /// click.
        /// </summary>
        public void Update(GameTime gameTime, Selection selection)
        {
            if (update)
            {
                ChangeLabel(selection);
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Blank buttons draw neither sprite nor text. The label is centred by subtracting half its
        /// measured size from the rectangle's centre: X 100, width 128 and a 40-wide string give
        /// 100 + 64 - 20 = 144. Width / 2 and Height / 2 are integer divisions, so an odd size
        /// loses half a unit.
        /// </summary>
        public override sealed void Draw(SpriteBatch spriteBatch)
        {
            if (currentType != Type.Blank)
            {
                base.Draw(spriteBatch);

                spriteBatch.DrawString(font, label, new Vector2(rectangle.X + rectangle.Width / 2 - font.MeasureString(label).X / 2,
                                                        rectangle.Y + rectangle.Height / 2 - font.MeasureString(label).Y / 2), Color.White,
                                                        0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            }
        }
    }
}
