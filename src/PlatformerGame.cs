/*
 * Runs a 1280 x 720 platformer with three states chosen by the inMenu and editorMode flags: the
 * main menu, play, and an editor driven by pad one. LoadContent fills one texture list for each of
 * four themes, loads the font and XACT audio, and then builds the camera, level, selection cursor,
 * editor GUI and menu, so it has to finish before the first Update. In the editor, Selection only
 * raises flags such as save, load, clear or randomise. The game consumes each flag by clearing it
 * first and then acting on the Level. Draw puts everything through a single back-to-front sprite
 * batch, so layer depths decide what covers what.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Platformer
{
    /// <summary>
    /// Loads every texture list, the font and the sound bank, then runs the main menu, the level
    /// loop and the editor.
    /// </summary>
    public class PlatformerGame : Game
    {
        #region Attributes
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;
        /// <summary>
        /// Sets the back buffer size in the constructor. The same rectangle is handed to the level,
        /// camera, selection, GUI and menu for centring and clamping.
        /// </summary>
        public Rectangle window = new Rectangle(0, 0, 1280, 720);

        /// <summary>
        /// Each theme has its own list, filled by the same sequence of InitTextures calls, so an
        /// index taken from any class's validTextures picks the matching texture in every theme.
        /// </summary>
        List<XTexture> texturesGrass = new List<XTexture>();
        List<XTexture> texturesSand = new List<XTexture>();
        List<XTexture> texturesCave = new List<XTexture>();
        List<XTexture> texturesMountain = new List<XTexture>();

        AudioEngine audioEngine;
        WaveBank waveBank;
        public SoundBank soundBank;

        public Camera camera;
        public Level level;
        public Selection selection;
        public GUI gui;
        public MainMenu mainMenu;
        /// <summary>
        /// This single Random is shared with the Level, so all of the level's random choices come
        /// from one sequence.
        /// </summary>
        Random r = new Random();

        public bool inMenu = true;
        public bool editorMode = false;
        /// <summary>
        /// Pad one's state for this frame and the last one; comparing the two turns a held Back
        /// button into a single toggle.
        /// </summary>
        GamePadState currentState;
        GamePadState previousState;
        #endregion

        public PlatformerGame()
        {
            // The device manager has to exist before the game starts, and the preferred sizes set
            // here take effect when the device is created.
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = window.Width;
            graphics.PreferredBackBufferHeight = window.Height;
            Content.RootDirectory = "Content";
        }

        #region Methods
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Fonts/Font");

            LoadTextures(texturesGrass, "Grass");
            LoadTextures(texturesSand, "Sand");
            LoadTextures(texturesCave, "Cave");
            LoadTextures(texturesMountain, "Mountain");

            // The sound bank's cues play waves from the wave bank, so all three are loaded against
            // the same engine.
            audioEngine = new AudioEngine("Content/Audio/Sounds.xgs");
            waveBank = new WaveBank(audioEngine, "Content/Audio/Waves.xwb");
            soundBank = new SoundBank(audioEngine, "Content/Audio/Sounds.xsb");

            camera = new Camera(spriteBatch);
            // The Level gets all four theme lists and the shared Random, so generated levels can
            // draw from any theme.
            level = new Level(texturesGrass, texturesSand, texturesCave, texturesMountain, r);
            // The editor cursor starts in the middle of the window, at (640, 360) for the default
            // window.
            selection = new Selection(new Point(window.Width / 2, window.Height / 2), texturesGrass, Button.validTextures[1], font);
            gui = new GUI(font, texturesGrass, selection, window);
            // The menu takes one fixed texture, the button texture at validTextures[0] in the
            // grass list.
            mainMenu = new MainMenu(window, texturesGrass[Button.validTextures[0]], font);
        }

        // Every list is filled in the same order, so the shared validTextures indices fit all four.
        // Sprite goes first: the Level's decals go only on the ground texture, index 0.
        void LoadTextures(List<XTexture> list, string name)
        {
            Sprite.InitTextures(list, Content, name);
            Button.InitTextures(list, Content, name);
            Background.InitTextures(list, Content, name);
            Belt.InitTextures(list, Content, name);
            CheckPoint.InitTextures(list, Content, name);
            Coin.InitTextures(list, Content, name);
            Decal.InitTextures(list, Content, name);
            Hazard.InitTextures(list, Content, name);
            Monster.InitTextures(list, Content, name);
            MovingPlatform.InitTextures(list, Content, name);
            Particle.InitTextures(list, Content, name);
            Player.InitTextures(list, Content, name);
            Projectile.InitTextures(list, Content, name);
            Sproingy.InitTextures(list, Content, name);
            Text.InitTextures(list, Content, name);
            Thwumper.InitTextures(list, Content, name);
            TouchFaller.InitTextures(list, Content, name);
            UpDown.InitTextures(list, Content, name);
            ZoomZone.InitTextures(list, Content, name);
        }

        public void GenerateLevel(Level.LastMissionType lastMission)
        {
            // Arrays are always four long, one slot for each possible pad; a pad that is not
            // connected keeps its slot but is flagged inactive.
            bool[] activeControllers = new bool[4];
            int[] chosenPlayer = new int[4];
            int[] chosenPlayerTextureIndices = new int[4];

            // Pad i plays character i, whose first texture is 5 * i in Player.playerTextures.
            for (int i = 0; i < 4; i++)
            {
                activeControllers[i] = GamePad.GetState((PlayerIndex)i).IsConnected;
                chosenPlayer[i] = i;
                chosenPlayerTextureIndices[i] = 5 * i;
            }

            // Focus is set back to 0 before every generated level, whatever it was in the last
            // one.
            level.focus = 0;
            level.GenerateLevel(camera, window, lastMission, activeControllers, chosenPlayerTextureIndices, chosenPlayer, font);
        }

        protected override void Update(GameTime gameTime)
        {
            // The old state has to be saved before the new one is read, or the press test on Back
            // would compare a frame with itself.
            previousState = currentState;
            currentState = GamePad.GetState(PlayerIndex.One);
            // XACT's engine needs an update every frame to keep its cues playing, so this runs in
            // all states.
            audioEngine.Update();

            if (inMenu)
            {
                mainMenu.Update(gameTime, currentState);
                // Play starts only on the frame the menu reports NewGame; the level is built at
                // that moment, not in LoadContent.
                if (mainMenu.flag == MainMenu.FlagType.NewGame)
                {
                    inMenu = false;
                    GenerateLevel(Level.LastMissionType.New);
                }
            }
            else
            {
                // Back toggles the editor; play resumes only with a player to follow.
                if (currentState.Buttons.Back == ButtonState.Pressed && previousState.Buttons.Back == ButtonState.Released
                    && (!editorMode || level.scene.players.Count > 0))
                    editorMode = !editorMode;

                if (editorMode)
                    UpdateEditor(gameTime);
                else
                {
                    // The index is read before level.Update so that a change made during the
                    // update can be spotted straight after it.
                    int levelIndex = selection.levelIndex;
                    level.Update(gameTime, soundBank, camera, selection, window);

                    // A ChangeLevel teleport asks for another slot by changing the index.
                    if (selection.levelIndex != levelIndex)
                        LoadLevel();

                    // The comparisons are strict: with maxPlayerDeaths at 3, a third death still
                    // plays on and the fourth regenerates the level as a failure.
                    if (level.playerDeaths > level.maxPlayerDeaths || level.timer > level.maxTimer)
                        GenerateLevel(Level.LastMissionType.Failed);
                }

                // This is checked outside the editor branch, so a randomise request acts in play
                // as well as in editing. Clearing the flag first makes it fire once.
                if (selection.randomiseLevelFlag)
                {
                    selection.randomiseLevelFlag = false;
                    GenerateLevel(Level.LastMissionType.Success);
                }
            }

            base.Update(gameTime);
        }

        void UpdateEditor(GameTime gameTime)
        {
            // The piece list is rebuilt every frame, so pieces placed or removed on the last frame
            // can be picked or hit at once.
            selection.Update(gameTime, gui, ScenePieces());
            gui.Update(gameTime);
            // The level takes in a placed or removed piece before the camera moves, so the camera
            // follows the cursor as it stands after this frame's edits. false means the camera is
            // not held inside the level's limits.
            level.HandleSelection(selection);
            camera.UpdateCamera(selection.currentSprite.rectangle, false);

            // The flags are handled in a fixed order: clear, reset, save, load. If save and load
            // are both set on one frame, the file is written first and then read back.
            if (selection.clearLevelFlag)
            {
                selection.clearLevelFlag = false;
                level.Clear();
            }

            if (selection.reset)
            {
                selection.reset = false;
                level.HandleReset();
            }

            if (selection.saveLevelFlag)
            {
                selection.saveLevelFlag = false;
                level.SaveLevel(LevelPath());
            }

            if (selection.loadLevelFlag)
            {
                selection.loadLevelFlag = false;
                LoadLevel();
            }
        }

        public string LevelPath()
        {
            // The file is picked by the selection's level index; index 3 gives Level3.xml inside a
            // Levels folder, joined with the platform's separator.
            return Path.Combine("Levels", "Level" + selection.levelIndex + ".xml");
        }

        // Play needs a player to follow, so a file without one opens in the editor.
        void LoadLevel()
        {
            // Besides the editor's load button, a ChangeLevel teleport in play also comes here
            // through the index check in Update.
            level.LoadLevel(LevelPath(), font, camera, window);
            if (level.scene.players.Count == 0)
                editorMode = true;
        }

        // Every piece the editor can pick or bump into, in the order the scene draws them.
        List<Sprite> ScenePieces()
        {
            Level.allSprites scene = level.scene;
            // A copy is made, so adding the other lists never changes the scene's own sprites
            // list.
            List<Sprite> pieces = new List<Sprite>(scene.sprites);
            pieces.AddRange(scene.backgroundSprites);
            pieces.AddRange(scene.texts);
            pieces.AddRange(scene.decals);
            pieces.AddRange(scene.belts);
            pieces.AddRange(scene.teleports);
            pieces.AddRange(scene.zoomZones);
            pieces.AddRange(scene.cps);
            pieces.AddRange(scene.coins);
            pieces.AddRange(scene.sproingys);
            pieces.AddRange(scene.hazards);
            pieces.AddRange(scene.projectiles);
            pieces.AddRange(scene.thwumpers);
            pieces.AddRange(scene.touchfallers);
            pieces.AddRange(scene.updowns);
            pieces.AddRange(scene.movingPlatforms);
            pieces.AddRange(scene.players);
            pieces.AddRange(scene.monsters);
            return pieces;
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // With BackToFront, each draw's layer depth sets its order, so the menu, scene, GUI
            // and HUD can be drawn in any call order inside this one batch.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            if (inMenu)
                mainMenu.Draw(spriteBatch);
            else
            {
                // The scene is drawn in both play and editing; only the overlay on top changes.
                level.DrawScene(camera, window, editorMode);

                if (editorMode)
                {
                    gui.Draw(spriteBatch);
                    selection.Draw(spriteBatch, camera, window);
                }
                else
                    DrawHUD();
            }

            spriteBatch.End();
            base.Draw(gameTime);
        }

        void DrawHUD()
        {
            // The timer figure is the remaining time divided by 1000, kept from going below zero
            // and cut to a whole number: a maxTimer of 60000 with a timer of 15500 shows 44.
            string hud = "Level " + level.progress
                + "   Time " + (int)Math.Max(0, (level.maxTimer - level.timer) / 1000)
                + "   Resets " + level.playerDeaths + "/" + level.maxPlayerDeaths
                + "   Infection " + (int)level.infection + "/" + (int)level.maxInfection
                + "   Apples " + level.GetFoundCoins()
                + "   Bugs " + level.GetSquishedBugs();
            // A layer depth of 0 is the front under BackToFront sorting, so the HUD covers the
            // scene.
            spriteBatch.DrawString(font, hud, new Vector2(10, 10), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            // A speaking player's line sits above their head.
            for (int i = 0; i < level.scene.players.Count; i++)
            {
                // In the editor, Draw skips this whole method, so speech only shows during play.
                Player p = level.scene.players[i];
                if (p.speaking)
                    spriteBatch.DrawString(font, p.message, p.drawTest - new Vector2(0, 24), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
        }
        #endregion
    }
}
