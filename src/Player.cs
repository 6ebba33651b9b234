/*
 * Controls one Creature from an Xbox 360 pad. Each frame, Update keeps the last pad state so
 * button presses can be detected, then moves the player: through Creature's physics, or by free
 * flight when it is a ghost. It keeps the player on screen, picks and advances an animation, and
 * times out any spoken line. InitTextures fills two static arrays with five animations per
 * character, and the constructor reads them, so InitTextures must run before any Player is built.
 * GhostOn makes the player a faded ghost, which a living player revives by overlapping it and
 * pressing Y. Other methods build dust and blob particle lists and pick random dialogue lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Platformer
{
    /// <summary>
    /// A Player is a Creature that can be controlled with an Xbox360 controller.
    /// </summary>
    public sealed class Player: Creature
    {
        /// <summary>
        /// Xbox360 controller identity of the Player
        /// </summary>
        public PlayerIndex playerIndex;

        /// <summary>
        /// The current state of input from the Xbox360 controller for the Player
        /// </summary>
        public GamePadState currentState;

        /// <summary>
        /// The last state of input from the Xbox360 controller for the Player
        /// </summary>
        public GamePadState previousState;

        //All XTextures available for the Player to use
        public XTexture[] textures;

        //An animation that a Player can animate through
        public enum PlayerAnimations
        {
            /// <summary>
            /// These values don't follow the per-character texture order (Run, Jump, Skip, Ambient,
            /// Ghost). Animations reach their textures through the index fields below, and Die has
            /// no slot in that five-texture layout.
            /// </summary>
            Walk,           //Regular walk / run animation
            Jump,           //Jump animation
            Skip,           //Wall skip animation
            Die,            //Death animation
            Ambient,        //Idle animation when standing still
            Ghost,           //Animation used when player is a ghost
        }

        //Text that is displayed when a flavour / dialogue cue is used
        public bool justTeleported = false;
        /// <summary>
        /// Set by Say and still set after speaking turns off. Its length decides how long Update
        /// keeps speaking on.
        /// </summary>
        public string message = "";
        /// <summary>
        /// Milliseconds the current message has been shown. It is reset only when the message
        /// expires, so calling Say while already speaking doesn't restart the count.
        /// </summary>
        public int messageTimer = 0;
        /// <summary>
        /// Turned on by Say and off by Update once messageTimer passes 400 ms plus 100 ms per
        /// character.
        /// </summary>
        public bool speaking = false;

        //The animation the the Player is currently in
        public PlayerAnimations currentAnimation = PlayerAnimations.Ambient;

        //Whether the infection should be removed when the Player is a ghost (i.e. death penalty)
        public bool removeInfection = false;

        //Ambient animation countdown timer and on / off value
        public int ambientTimer = 0;
        /// <summary>
        /// Milliseconds of standing still before ambient turns on. Update tests strictly greater
        /// than, so with 16 ms frames it turns on in the 19th frame (304 ms).
        /// </summary>
        public int maxAmbientTimer = 300;
        /// <summary>
        /// Recomputed every Update. When true it overrides the jump, walk and skip choices in
        /// HandleAnimations.
        /// </summary>
        public bool ambient = false;

        //The angle change at which wall sliding decides it is a wall
        //Adjust this angle to make wall sliding more / less forgiving
        private float blockDelta = MathHelper.ToRadians(30);

        //Object used to generate random numbers
        private System.Random r;

        //Creation list of allowed textures when the Player is alive, and
        //array of textures 
        public static int[] validTextures;
        /// <summary>
        /// Same objects as the ones added to the shared list, in blocks of five per character. The
        /// constructor's base call reads this array, so it must be filled first.
        /// </summary>
        public static XTexture[] playerTextures;

        //Animation indeces
        public int walkIndex = 0;
        /// <summary>
        /// These defaults are the first character's block. The constructor replaces all five with 5
        /// * chosenPlayer plus the offset.
        /// </summary>
        public int jumpIndex = 1;
        public int skipIndex = 2;
        public int ambientIndex = 3;
        public int ghostIndex = 4;

        //Custom players
        public enum ChosenPlayer
        {
            /// <summary>
            /// Order matches the integer 0 to 3 that the constructor maps to a character.
            /// </summary>
            Zenlebex, Mibetra, Melsatix, Pelrozo
        }
        /// <summary>
        /// Kept as the default when the constructor gets a number outside 0 to 3.
        /// </summary>
        private ChosenPlayer chosenPlayer = ChosenPlayer.Zenlebex;

        //Indicator of whether the player is running at the moment
        public bool running = false;     //Boolean

        //Jump helper fields
        private bool lastFrameJumpedTwice = false;
        /// <summary>
        /// Copied from jumpedOnce at the end of HandleAnimations, next to lastFrameJumpedTwice. The
        /// twice copy lets the jump check catch the single frame in which jumpedTwice turns true.
        /// </summary>
        private bool lastFrameJumpedOnce = false;

        /// <summary>
        /// The dust particle that appears when a Player is landing from a high drop
        /// </summary>
        public List<Particle> particles = new List<Particle>(5);
        /// <summary>
        /// Replaced with a new list of eight particles on each Blob call.
        /// </summary>
        public List<Particle> blobs = new List<Particle>();
        /// <summary>
        /// Floor contact from the last Particles call. Landing is detected as a change from false
        /// to true.
        /// </summary>
        private bool wasTouchingFloor = true;
        
        /// <summary>
        /// Leaves textures, r and the static-derived fields unset. Methods that index textures or
        /// use r need the full constructor.
        /// </summary>
        public Player()
        { }

        /// <summary>
        /// Picks a random line for a level flavour. Pelrozo always gets the same line, and a
        /// flavour with no case here returns an empty string from the fallback array.
        /// </summary>
        public string FlavourDialogue(Level.Flavour flavour)
        {
            // A fresh generator each call, separate from the r field passed to the constructor.
            System.Random r = new System.Random();
            // One empty entry, so r.Next(random.Length) is r.Next(1), which gives 0 when no case
            // replaces the array.
            string[] random = { "" };

            switch (chosenPlayer)
            {
                case ChosenPlayer.Pelrozo: random = new string[] { "[???]" }; break;
                default:
                    switch (flavour)
                    {
                        case Level.Flavour.Ascension: random = new string[] { "The path ahead leads upwards.", "We have a climb ahead of us." }; break;
                        case Level.Flavour.Boing: random = new string[] { "Boing!", "Boing boing boing." }; break;
                        case Level.Flavour.Egypt: random = new string[] { "Are those pyramids?" }; break;
                        case Level.Flavour.Factory: random = new string[] { "A factory?" }; break;
                        case Level.Flavour.Flip: random = new string[] { "This is confusing.", "Gravity did a thing.", "Uh oh." }; break;
                        case Level.Flavour.Hazardous: random = new string[] { "Yikes, spikes!", "Careful, careful ..." }; break;
                        case Level.Flavour.Mobbed: random = new string[] { "I can hear loud buzzing up ahead!", "Swarm!" }; break;
                        case Level.Flavour.OnRails: random = new string[] { "There are a lot of moving platforms up ahead." }; break;
                        case Level.Flavour.Slippy: random = new string[] { "The ground is slippy here.", "Woah! Slippy." }; break;
                        case Level.Flavour.UnevenFooting: random = new string[] { "The ground is unstable here." }; break;
                    }
                    break;
            }

            // Next(n) returns 0 to n-1, so every entry of the chosen array can be picked, for
            // example 0 or 1 for the two Boing lines.
            return random[r.Next(random.Length)];
        }

        public enum DialogueType
        {
            Kill, Flee
        }
        /// <summary>
        /// Returns a random kill or flee line for the chosen character. If defTalk is false, it
        /// talks only when r.Next(3) gives 0, about one call in three. Otherwise it returns the
        /// empty string from the fallback array.
        /// </summary>
        public string Dialogue(DialogueType type, bool defTalk)
        {
            System.Random r = new System.Random();
            string[] random = {""};
            // Without defTalk, the two other results of Next(3) skip the switch and leave the
            // single empty entry.
            if (defTalk || r.Next(3) == 0)
            {
                switch (type)
                {
                    case DialogueType.Kill:
                        switch (chosenPlayer)
                        {
                            case ChosenPlayer.Zenlebex: random = new string[] { "Take that!", "Squish!", "Haha!", "Oh yeah!", "Get some!", "Mbleh ...", "Gads!" }; break;
                            case ChosenPlayer.Mibetra: random = new string[] { "Gross!", "Quit buggin' me!", "Insect-o-blast!", "Eugh ...", "Gotta squish 'em all!" }; break;
                            case ChosenPlayer.Melsatix: random = new string[] { "Boom!", "BEHOLD, GRAVITY!", "In your face!", "Raargh!", "WOOHOO!" }; break;
                            case ChosenPlayer.Pelrozo: random = new string[] { "MEOW!", "Hsssssss!!", "Mehhh.", "Mew.", "MRREEOWL!" }; break;
                        }
                        break;
                    case DialogueType.Flee:
                        switch (chosenPlayer)
                        {
                            case ChosenPlayer.Zenlebex: random = new string[] { "RUN!", "RUUUNNN!" }; break;
                            case ChosenPlayer.Mibetra: random = new string[] { "QUICKY!", "RUN AWAY!" }; break;
                            case ChosenPlayer.Melsatix: random = new string[] { "GO! GO! GO!", "MOVE! MOVE! MOVE" }; break;
                            case ChosenPlayer.Pelrozo: random = new string[] { "Hissss!", "MEOW! MEOW! MEOW!" }; break;
                        }
                        break;
                }
            }
            // Picks an index from 0 up to the array length minus 1. For Zenlebex's seven kill
            // lines that is 0 to 6.
            return random[r.Next(random.Length)];
        }

        /// <summary>
        /// Shows a line over the player. Update counts messageTimer while speaking, so a longer
        /// message stays up longer.
        /// </summary>
        public void Say(string message)
        {
            this.message = message;
            speaking = true;
        }

        //Constructor
        public Player(Point position, Point size, PlayerIndex playerIndex, int playerTextureIndex, int chosenPlayer, Random r) : base(position, size, playerTextures[playerTextureIndex])
        {
            //Set the random number generator
            this.r = r;

            //Set the Xbox360 controller identity of the Player
            this.playerIndex = playerIndex;
            
            //Set allowed and available textures while the Player is living
            allowedTextures = validTextures;
            textures = playerTextures;
            // Draw layer for every Player. The value is only meaningful against the layers used by
            // other sprites.
            layer = 0.15f;

            //Set animation indeces
            walkIndex = 5 * chosenPlayer;
            // Each character owns five consecutive slots. For chosenPlayer 2: walk 10, jump 11,
            // skip 12, ambient 13, ghost 14. A value above 3 gives indices past 19, which the
            // 20-entry arrays don't have.
            jumpIndex = 5 * chosenPlayer + 1;
            skipIndex = 5 * chosenPlayer + 2;
            ambientIndex = 5 * chosenPlayer + 3;
            ghostIndex = 5 * chosenPlayer + 4;

            //Set custom player varibles
            if (chosenPlayer == 0)
            {
                this.chosenPlayer = ChosenPlayer.Zenlebex;
                // Offsets shrink the collision box inside the sprite rectangle. The later
                // characters use a narrower box and a slightly higher jump.
                collisionOffsets = new Rectangle(10, 10, -20, -20);
            }
            else if (chosenPlayer == 1)
            {
                this.chosenPlayer = ChosenPlayer.Mibetra;
                collisionOffsets = new Rectangle(15, 10, -30, -20);
                // Both the underscore field and maxJumpSpeed get the same increase, so the two
                // start equal above the Creature default.
                _maxJumpSpeed += 0.06f;
                maxJumpSpeed += 0.06f;
            }
            else if (chosenPlayer == 2)
            {
                this.chosenPlayer = ChosenPlayer.Melsatix;
                collisionOffsets = new Rectangle(15, 10, -30, -20);
                _maxJumpSpeed += 0.06f;
                maxJumpSpeed += 0.06f;
            }
            else if (chosenPlayer == 3)
            {
                this.chosenPlayer = ChosenPlayer.Pelrozo;
                collisionOffsets = new Rectangle(15, 10, -30, -25);
                _maxJumpSpeed += 0.07f;
                maxJumpSpeed += 0.07f;
            }
        }

        //Initialises array of textures and set indeces
        public static void InitTextures(List<XTexture> list, ContentManager gameContent, string name)
        {
            //Create arrays of size 20 to hold the indeces of allowed textures
            //while alive, and default textures
            validTextures = new int[20];
            // Twenty slots: four characters times five animations (run, jump, slide, ambient,
            // ghost), in the order the constructor's index formula expects.
            playerTextures = new XTexture[20];

            //P1 Run
            XTexture temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player1Run"), list.Count(), new Point(10, 3), 39, 20, "images/Player/Player1Run", new Point(100, 230));
            // fastFPS is double fps. HandleAnimations uses fastFPS while RB is held and fastFPS /
            // 2 otherwise, so walking plays at the fps set here.
            temp.fps = 80;
            temp.fastFPS = 160;
            temp.useChangeFrame = true;
            // list.Count() before Add is the index the texture gets once added. Both static arrays
            // therefore point at the entry just appended, and validTextures records its position
            // in the shared list.
            list.Add(temp); playerTextures[0] = list[list.Count - 1]; validTextures[0] = list.Count - 1;

            //P1 Jump
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player1Jump"), list.Count(), new Point(10, 3), 29, 29, false, "images/Player/Player1Jump", new Point(100, 230));
            temp.fps = 80;
            list.Add(temp); playerTextures[1] = list[list.Count - 1]; validTextures[1] = list.Count - 1;

            //P1 Skip
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player1Slide"), list.Count(), new Point(10, 2), 19, 19, false, "images/Player/Player1Slide", new Point(100, 230));
            temp.fps = 80;
            // Only the slide textures set holdFrame.
            temp.holdFrame = 10;
            list.Add(temp); playerTextures[2] = list[list.Count - 1]; validTextures[2] = list.Count - 1;

            //P1 Ambient
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player1Ambient"), list.Count(), new Point(10,3), 29,29, false, "images/Player/Player1Ambient", new Point(100,230));
            temp.fps = 40;
            // Only the ambient textures set loop bounds and middleLoop. The fourth character's run
            // is shorter, so its loop ends at 14 instead of 24.
            temp.loopStartFrame = 4;
            temp.loopEndFrame = 24;
            temp.middleLoop = true;
            list.Add(temp); playerTextures[3] = list[list.Count - 1]; validTextures[3] = list.Count - 1;

            //P1 Ghost
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player1Ghost"), list.Count(), new Point(10, 3), 29, 29, true, "images/Player/Player1Ghost", new Point(178, 225));
            temp.fps = 40;
            
            list.Add(temp); playerTextures[4] = list[list.Count - 1]; validTextures[4] = list.Count - 1;

            //P2 Run
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player2Run"), list.Count(), new Point(10, 3), 29, 14, "images/Player/Player2Run", new Point(115, 210));
            temp.fps = 60;
            temp.fastFPS = 120;
            temp.useChangeFrame = true;
            list.Add(temp); playerTextures[5] = list[list.Count - 1]; validTextures[5] = list.Count - 1;

            //P2 Jump
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player2Jump"), list.Count(), new Point(10, 3), 29, 29, false, "images/Player/Player2Jump", new Point(115, 210));
            temp.fps = 80;
            list.Add(temp); playerTextures[6] = list[list.Count - 1]; validTextures[6] = list.Count - 1;

            //P2 Skip
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player2Slide"), list.Count(), new Point(10, 2), 19, 19, false, "images/Player/Player2Slide", new Point(115, 210));
            temp.fps = 80;
            temp.holdFrame = 10;
            list.Add(temp); playerTextures[7] = list[list.Count - 1]; validTextures[7] = list.Count - 1;

            //P2 Ambient
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player2Ambient"), list.Count(), new Point(10, 3), 29, 29, false, "images/Player/Player2Ambient", new Point(115, 210));
            temp.fps = 40;
            temp.loopStartFrame = 4;
            temp.loopEndFrame = 24;
            temp.middleLoop = true;
            list.Add(temp); playerTextures[8] = list[list.Count - 1]; validTextures[8] = list.Count - 1;

            //P2 Ghost
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player2Ghost"), list.Count(), new Point(10, 3), 29, 29, true, "images/Player/Player2Ghost", new Point(140, 210));
            temp.fps = 40;

            list.Add(temp); playerTextures[9] = list[list.Count - 1]; validTextures[9] = list.Count - 1;

            //P3 Run
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player3Run"), list.Count(), new Point(10, 3), 29, 14, "images/Player/Player2Run", new Point(115, 210));
            // Same timing as the second character's run: 60 when walking, 120 when RB is held.
            temp.fps = 60;
            temp.fastFPS = 120;
            temp.useChangeFrame = true;
            list.Add(temp); playerTextures[10] = list[list.Count - 1]; validTextures[10] = list.Count - 1;

            //P3 Jump
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player3Jump"), list.Count(), new Point(10, 3), 29, 29, false, "images/Player/Player3Jump", new Point(115, 210));
            temp.fps = 80;
            list.Add(temp); playerTextures[11] = list[list.Count - 1]; validTextures[11] = list.Count - 1;

            //P3 Skip
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player3Slide"), list.Count(), new Point(10, 2), 19, 19, false, "images/Player/Player3Slide", new Point(115, 210));
            temp.fps = 80;
            temp.holdFrame = 10;
            list.Add(temp); playerTextures[12] = list[list.Count - 1]; validTextures[12] = list.Count - 1;

            //P3 Ambient
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player3Ambient"), list.Count(), new Point(10, 3), 29, 29, false, "images/Player/Player3Ambient", new Point(115, 210));
            temp.fps = 40;
            temp.loopStartFrame = 4;
            temp.loopEndFrame = 24;
            temp.middleLoop = true;
            list.Add(temp); playerTextures[13] = list[list.Count - 1]; validTextures[13] = list.Count - 1;

            //P3 Ghost
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player3Ghost"), list.Count(), new Point(10, 3), 29, 29, true, "images/Player/Player3Ghost", new Point(140, 210));
            temp.fps = 40;

            list.Add(temp); playerTextures[14] = list[list.Count - 1]; validTextures[14] = list.Count - 1;

            //P4 Run
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player4Run"), list.Count(), new Point(10, 2), 19, 9, "images/Player/Player4Run", new Point(95, 160));
            temp.fps = 60;
            temp.fastFPS = 120;
            temp.useChangeFrame = true;
            list.Add(temp); playerTextures[15] = list[list.Count - 1]; validTextures[15] = list.Count - 1;

            //P4 Jump
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player4Jump"), list.Count(), new Point(10, 2), 19, 19, false, "images/Player/Player4Jump", new Point(95, 160));
            temp.fps = 60;
            list.Add(temp); playerTextures[16] = list[list.Count - 1]; validTextures[16] = list.Count - 1;

            //P4 Skip
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player4Slide"), list.Count(), new Point(10, 2), 19, 19, false, "images/Player/Player4Slide", new Point(95, 160));
            temp.fps = 60;
            temp.holdFrame = 10;
            list.Add(temp); playerTextures[17] = list[list.Count - 1]; validTextures[17] = list.Count - 1;

            //P4 Ambient
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player4Ambient"), list.Count(), new Point(10, 2), 19, 19, false, "images/Player/Player4Ambient", new Point(95, 160));
            temp.fps = 30;
            temp.loopStartFrame = 4;
            temp.loopEndFrame = 14;
            temp.middleLoop = true;
            list.Add(temp); playerTextures[18] = list[list.Count - 1]; validTextures[18] = list.Count - 1;

            //P4 Ghost
            temp = new XTexture(gameContent.Load<Texture2D>("images/Player/Player4Ghost"), list.Count(), new Point(10, 2), 19, 19, true, "images/Player/Player4Ghost", new Point(95, 160));
            temp.fps = 30;

            list.Add(temp); playerTextures[19] = list[list.Count - 1]; validTextures[19] = list.Count - 1;
        }

        //Turns on the "ghost" state
        public void GhostOn(List<Player> players, bool punish, bool fallen)
        {
            ghost = true;
            // Alpha is byte integer division, so 255 becomes 63 here and GhostOff's multiply by
            // four gives 252.
            color.A /= 4;
            if (punish) removeInfection = true;
            // Looks for the first living player. The caller has just become a ghost, so it is
            // skipped if it is in the list.
            for (int i = 0; i < players.Count; i++)
            {
                if (!players[i].ghost)
                {
                    // For a fall, the ghost is moved 256 pixels above that living player so it
                    // reappears near the action.
                    if (fallen) rectangle.Y = players[i].rectangle.Y - 256;
                    fallSpeed = 0.0d;
                    jumpSpeed = 0.0d;
                    speed = 0.0d;
                    skipSpeed = 0.0d;
                    // Speeds are zeroed only when a living player exists. If every player is
                    // already a ghost, the loop ends with speeds and position unchanged.
                    return;
                }
            }
        }
        /// <summary>
        /// Undoes GhostOn's flags and alpha. Respawn also calls it on players that may not be
        /// ghosts, multiplying alpha by four again.
        /// </summary>
        public void GhostOff()
        {
            ghost = false;
            dead = false;
            color.A *= 4;
        }

        /// <summary>
        /// Free flight for a ghost. Each stick axis pushes its speed by ghostRate up to plus or
        /// minus maxGhostSpeed, and releasing the axis decays the speed by ghostFricRate toward
        /// zero. The ghost then checks whether it overlaps a living player to offer revival.
        /// </summary>
        public void GhostMovement(GameTime gameTime, ref Level.allSprites scene, SoundBank soundBank)
        {
            //Set movement as per left joystick horizontal input
            float input = currentState.ThumbSticks.Left.X;

            // Any non-zero deflection counts; the stick's size doesn't change the rate.
            if (input < 0.0f)
            {
                speed -= ghostRate;
                if (speed < -maxGhostSpeed) speed = -maxGhostSpeed;
            }
            else if (input > 0.0f)
            {
                speed += ghostRate;
                if (speed > maxGhostSpeed) speed = maxGhostSpeed;
            }
            else
            {
                // Friction stops at zero instead of crossing it, so a released stick never
                // reverses the ghost.
                if (speed > 0.0d)
                {
                    speed -= ghostFricRate;
                    if (speed < 0.0d) speed = 0.0d;
                }
                else if (speed < 0.0d)
                {
                    speed += ghostFricRate;
                    if (speed > 0.0d) speed = 0.0d;
                }
            }
            //Vertical
            input = currentState.ThumbSticks.Left.Y;
            // Stick up raises jumpSpeed, the same field that carries upward speed for a living
            // player.
            if (input < 0.0f)
            {
                jumpSpeed -= ghostRate;
                if (jumpSpeed < -maxGhostSpeed) jumpSpeed = -maxGhostSpeed;
            }
            else if (input > 0.0f)
            {
                jumpSpeed += ghostRate;
                if (jumpSpeed > maxGhostSpeed) jumpSpeed = maxGhostSpeed;
            }
            else
            {
                if (jumpSpeed > 0.0d)
                {
                    jumpSpeed -= ghostFricRate;
                    if (jumpSpeed < 0.0d) jumpSpeed = 0.0d;
                }
                else if (jumpSpeed < 0.0d)
                {
                    jumpSpeed += ghostFricRate;
                    if (jumpSpeed > 0.0d) jumpSpeed = 0.0d;
                }
            }

            // The ghost itself is skipped by the ghost check. The first living player it overlaps
            // decides the outcome and ends the method.
            foreach(Player p in scene.players)
            {
                if (!p.ghost && rectangle.Intersects(p.rectangle))
                {
                    // The Y press is read from the living player's pad, so the helper, not the
                    // ghost, revives it.
                    if (p.currentState.IsButtonDown(Buttons.Y))
                    {
                        GhostOff();
                        soundBank.PlayCue(Library.Sprite.SoundEffects.Good_Action_2);
                        // Places the revived player level with the helper's feet by aligning
                        // bottom edges.
                        rectangle.X = p.rectangle.X;
                        rectangle.Y = p.rectangle.Y + p.rectangle.Height - rectangle.Height;
                    }
                    else p.Say("[PRESS Y]");
                    // Players after the first overlapping one are not reached, so their old prompt
                    // is not cleared this frame.
                    return;
                }
                // Only the prompt is cleared. Say("") still sets speaking, so an empty message
                // counts as shown for 400 ms.
                if (p.message == "[PRESS Y]")
                    p.Say("");
            }
        }

        //Called when the screen has scrolled past the player, i.e. ghost
        public void KeepOnScreenX(Rectangle window, Rectangle focus, Camera camera)
        {
            // Clamps X to the camera view centred on focus. The half-width in world units is
            // window.Width / (2 * scale). For example, focus X 1000 and width 40 give a centre of
            // 1020, and window 1280 at scale 2 gives a half-width of 320, so the bounds are 700 to
            // 1340.
            if (rectangle.X + rectangle.Width > (focus.X + focus.Width/2 + window.Width/(2.0d * camera.scale)))
            {
                speed = 0.0d;
                // The right edge is placed on the bound. In the example above, a player 40 wide
                // ends at X 1300.
                rectangle.X = (int)(focus.X + focus.Width/2 + window.Width/(2.0d * camera.scale)) - (rectangle.Width);
            }
            else if (rectangle.X < (focus.X + focus.Width/2 - window.Width/(2.0d * camera.scale)))
            {
                speed = 0.0d;
                rectangle.X = (int)(focus.X + focus.Width/2 - window.Width/(2.0d * camera.scale));
            }
        }

        /// <summary>
        /// Same clamp on the vertical axis, zeroing jumpSpeed. Update applies it only to ghosts, so
        /// a living player can still fall out of view.
        /// </summary>
        public void KeepOnScreenY(Rectangle window, Rectangle focus, Camera camera)
        {
            if (rectangle.Y + rectangle.Height > (focus.Y + focus.Height / 2 + window.Height / (2.0d * camera.scale)))
            {
                jumpSpeed = 0.0d;
                rectangle.Y = (int)(focus.Y + focus.Height/2 + window.Height/(2.0d * camera.scale)) - (rectangle.Height);
            }
            else if (rectangle.Y < (focus.Y + focus.Height/2 - window.Height/(2.0d * camera.scale)))
            {
                jumpSpeed = 0.0d;
                rectangle.Y = (int)(focus.Y + focus.Height/2 - window.Height/(2.0d * camera.scale));
            }
        }

        /// <summary>
        /// When the player's top edge is more than 256 pixels below the bottom of the view, it
        /// becomes a ghost. There is no infection penalty, and it is lifted 256 pixels above a
        /// living player.
        /// </summary>
        public void KillOffScreenY(Rectangle window, Rectangle focus, List<Player> players, Camera camera)
        {
            if (rectangle.Y > (focus.Y + focus.Height / 2 + window.Height / (2.0d * camera.scale) + 256.0d))
            {
                GhostOn(players, false, true);
            }
        }

        /// <summary>
        /// Run or walk is decided only while on the floor, so the RB choice made at take-off lasts
        /// through the air. Any skip speed forces walking pace.
        /// </summary>
        public sealed override void Walk(ref Level.allSprites scene, GameTime gameTime, SoundBank soundbank)
        {
            //Check if wanting to run or walk
            if (_isTouchingFloor)
            {
                if (currentState.Buttons.RightShoulder == ButtonState.Pressed) running = true;
                else running = false;
            }
            if (skipSpeed != 0.0d) running = false;

            //Walk helper method with input
            if (running) Walk(currentState.ThumbSticks.Left.X, maxRunSpeed);
            else Walk(currentState.ThumbSticks.Left.X, maxWalkSpeed);

        }

        private void HandleAnimations(SoundBank soundBank)
        {
            if (!dead && !ghost)
            {
                //Sync rectangle size to current texture being used
                rectangle.Width = textures[walkIndex].size.X;
                // Every living animation uses the walk texture's size, so switching animation
                // doesn't change the hitbox.
                rectangle.Height = textures[walkIndex].size.Y;

                //Go from ghost animation to walk animation
                if (currentAnimation == PlayerAnimations.Ghost)
                {
                    currentAnimation = PlayerAnimations.Walk;
                    // Leaving ghost form uses ChangeAnim with 0 on the walk texture, while the
                    // transitions below use QueueAnim.
                    ChangeAnim(0, textures[walkIndex]);
                }

                //Clear the forced jump animation once in the jump animation
                if (currentAnimation == PlayerAnimations.Jump && forceJumpAnimation) forceJumpAnimation = false;

                //Go into ambient animation
                if (ambient)
                {
                    // Ambient outranks jump, walk and skip. Update clears ambient whenever the
                    // player moves, leaves the floor or freshly presses A.
                    if (currentAnimation != PlayerAnimations.Ambient)
                    {
                        currentAnimation = PlayerAnimations.Ambient;
                        QueueAnim(textures[ambientIndex]);
                    }
                }
                else
                {
                    //Go into jump animation
                    if (
                        //Or didn't jump twice in the previous jump animation frame
                        (currentAnimation == PlayerAnimations.Jump && !lastFrameJumpedTwice && jumpedTwice ||
                        //Or wants to jump while in the jump animation
                        (
                        ((currentAnimation != PlayerAnimations.Jump) && (currentState.Buttons.A == ButtonState.Pressed && previousState.Buttons.A == ButtonState.Released)) ||
                        //Or wants to start jump while in skip animation
                        ((currentAnimation == PlayerAnimations.Skip) && (currentState.Buttons.A == ButtonState.Pressed && previousState.Buttons.A == ButtonState.Released))
                        || ((currentAnimation != PlayerAnimations.Jump) && forceJumpAnimation)))
                        )
                    {
                        // Entered when A goes from released to pressed outside the jump animation,
                        // when a forced jump is waiting, or on the frame jumpedTwice turns true.
                        // The last case restarts the jump animation for a second jump.
                        forceJumpAnimation = false;
                        currentAnimation = PlayerAnimations.Jump;
                        QueueAnim(textures[jumpIndex]);
                    }
                    //Go into walk animation
                    else if (currentAnimation != PlayerAnimations.Walk && _isTouchingFloor ||
                        //Or needs to transition from skip animation
                    (currentAnimation == PlayerAnimations.Skip &&
                    (!_isTouchingWallOnRightSlide && !_isTouchingWallOnLeftSlide)))
                    {
                        // && binds before ||. Walk is picked on landing from any other animation,
                        // or when a skip animation has lost both slide walls.
                        currentAnimation = PlayerAnimations.Walk;
                        QueueAnim(textures[walkIndex]);
                    }
                    //Go into skip animation
                    else if ((currentAnimation != PlayerAnimations.Skip) &&
                            (!_isTouchingFloor) &&
                             (_isTouchingWallOnLeftSlide || _isTouchingWallOnRightSlide))
                    {
                        // Only while airborne and touching a wall that allows sliding.
                        currentAnimation = PlayerAnimations.Skip;
                        QueueAnim(textures[skipIndex]);
                    }
                }

                //Run animation speeds up while running
                if (texture.textureIndex == textures[walkIndex].textureIndex)
                {
                    // The fps is set on the current texture only while it is the walk texture, so
                    // other animations keep their own rates.
                    if (currentState.Buttons.RightShoulder == ButtonState.Pressed) texture.fps = texture.fastFPS;
                    // Walking plays at half the run rate: 80 for the first character, 60 for
                    // the others.
                    else texture.fps = texture.fastFPS / 2;
                }
                // Jump frames always advance. Other animations advance only while walking on open
                // floor with stick input, while wall sliding, or while ambient, so a standing or
                // wall-blocked walk holds its frame.
                if (currentAnimation == PlayerAnimations.Jump)
                {
                    NextFrame();
                }
                else if ((!_isTouchingWallOnLeft && !_isTouchingWallOnRight && _isTouchingFloor && currentState.ThumbSticks.Left.X != 0.0f && (currentAnimation == PlayerAnimations.Walk)) ||
                    ((!_isTouchingFloor && (_isTouchingWallOnLeftSlide || _isTouchingWallOnRightSlide)) ||
                    (ambient)))
                {
                    NextFrame();
                }
                //Set direction of animation
                if (_isTouchingWallOnLeftSlide) TurnLeft();
                else if (_isTouchingWallOnRightSlide) TurnRight();
                else if (currentState.ThumbSticks.Left.X < 0.0f) TurnLeft();
                else if (currentState.ThumbSticks.Left.X > 0.0f) TurnRight();
                // An extra NextFrame on frames where quickToNextAnim is set.
                if (quickToNextAnim) NextFrame();
            }
            else
            {
                // Dead and ghost players share the ghost animation, and the hitbox is resized once
                // on entry.
                if (currentAnimation != PlayerAnimations.Ghost)
                {
                    currentAnimation = PlayerAnimations.Ghost;
                    ChangeAnim(0, textures[ghostIndex]);
                    rectangle.Width = textures[ghostIndex].size.X;
                    rectangle.Height = textures[ghostIndex].size.Y;
                }
                if (currentState.ThumbSticks.Left.X < 0.0f) TurnLeft();
                else if (currentState.ThumbSticks.Left.X > 0.0f) TurnRight();
                NextFrame();
            }

            // Saved after all checks so the next call can compare against this frame's jump flags.
            lastFrameJumpedOnce = jumpedOnce;
            lastFrameJumpedTwice = jumpedTwice;
        }

        /// <summary>
        /// Passes a jump request only on the frame A goes from released to pressed. Holding A
        /// doesn't repeat the jump.
        /// </summary>
        protected sealed override void Jumping(List<Player> players, GameTime gameTime, SoundBank soundbank)
        {
            bool canWantToJump = false;
            if (currentState.Buttons.A == ButtonState.Pressed && previousState.Buttons.A == ButtonState.Released) canWantToJump = true;
            Jumping(canWantToJump, gameTime, soundbank);
        }

        //Respawns dead creature
        public void Respawn()
        {
            // Resized before GhostOff so a ghost-sized hitbox doesn't carry over. Horizontal speed
            // is not reset here, unlike the other three speeds.
            rectangle.Width = textures[walkIndex].size.X;
            rectangle.Height = textures[walkIndex].size.Y;

            GhostOff();     //Back to "land"
            dead = false;
            currentAnimation = PlayerAnimations.Walk;
            ChangeAnim(0, textures[walkIndex]);
            jumpSpeed = 0.0d;
            fallSpeed = 0.0d;
            skipSpeed = 0.0d;
            rectangle.X = respawnPosition.X;
            rectangle.Y = respawnPosition.Y;
        }

        //Helps generate "particles" for dust effects when landing on the ground
        private void Particles()
        {
            // Fires on the first frame of floor contact, from any height.
            if (_isTouchingFloor && !wasTouchingFloor)
            {
                // Dust appears only when the player lies wholly within the floor's width and the
                // floor isn't a Monster.
                if (rectangle.X > floor.rectangle.X && rectangle.X + rectangle.Width < floor.rectangle.X + floor.rectangle.Width && !(floor is Monster))
                {

                    // Each landing replaces the previous puffs instead of adding to them.
                    particles.Clear();

                    // Five puffs 24 pixels apart, centred 6 pixels right of the player's middle,
                    // 12 pixels above its feet, with scales 1.3, 1.8, 2.0, 1.8, 1.3. For X 100 and
                    // width 40 the puffs sit at X 78, 102, 126, 150 and 174.
                    particles.Add(new Particle(new Point(rectangle.X + rectangle.Width/2 - 48 + 6, rectangle.Y + rectangle.Height - 12), new Point(24,24), Particle.particleTexture, Particle.Direction.Left));
                    particles[particles.Count - 1].textureScale = 1.3f * 1.0d;
                    particles[particles.Count - 1].SnapToTexture();
                    particles.Add(new Particle(new Point(rectangle.X + rectangle.Width/2 - 24 + 6, rectangle.Y + rectangle.Height - 12), new Point(24,24), Particle.particleTexture, Particle.Direction.Left));
                    particles[particles.Count - 1].textureScale = 1.8f * 1.0d;
                    particles[particles.Count - 1].SnapToTexture();
                    particles.Add(new Particle(new Point(rectangle.X + rectangle.Width / 2 + 6, rectangle.Y + rectangle.Height - 12), new Point(24, 24), Particle.particleTexture, Particle.Direction.Middle));
                    particles[particles.Count - 1].textureScale = 2.0d * 1.0d;
                    particles[particles.Count - 1].SnapToTexture();
                    particles.Add(new Particle(new Point(rectangle.X + rectangle.Width/2 + 24 + 6, rectangle.Y + rectangle.Height - 12), new Point(24,24), Particle.particleTexture, Particle.Direction.Right));
                    particles[particles.Count - 1].textureScale = 1.8f * 1.0d;
                    particles[particles.Count - 1].SnapToTexture();
                    particles.Add(new Particle(new Point(rectangle.X + rectangle.Width/2 + 48 + 6, rectangle.Y + rectangle.Height - 12), new Point(24,24), Particle.particleTexture, Particle.Direction.Right));
                    particles[particles.Count - 1].textureScale = 1.3f * 1.0d;
                    particles[particles.Count - 1].SnapToTexture();
                }
            }
            // Updated on every call, so the landing test compares against the previous frame only.
            wasTouchingFloor = _isTouchingFloor;
        }

        //Helps with blob particles (when death is an Monster)
        private Particle NewBlob(Point originPos, XTexture tex, double textureScale, float shrinkRateScale, Vector2 scale, bool up, Particle.Direction dir)
        {
            // Builds one 48-pixel particle at the origin, sizes it to its texture, then sets
            // direction, up flag, per-axis scale and shrink rate.
            Particle blob = new Particle(originPos, new Point(48,48), tex, dir);
            blob.textureScale = textureScale;
            blob.SnapToTexture();
            blob.up = up;
            blob.xScale = scale.X;
            blob.yScale = scale.Y;
            blob.shrinkRateScale = shrinkRateScale;
            return blob;
        }
        /// <summary>
        /// Default size factor of 1.0.
        /// </summary>
        public void Blob(Sprite monster)
        {
            Blob(monster, 1.0d);
        }
        /// <summary>
        /// Replaces blobs with eight particles burst from the monster's centre, all using one of
        /// three blob textures chosen with the shared r.
        /// </summary>
        public void Blob(Sprite monster, double scale)
        {
            blobs = new List<Particle>();
            XTexture tempBlob = null;
            switch (r.Next(3))
            {
                case 0: tempBlob = Particle.blob1Texture; break;
                case 1: tempBlob = Particle.blob2Texture; break;
                case 2: tempBlob = Particle.blob3Texture; break;
            }
            // Average of width and height, in integer pixels.
            int monsterRecSize = (monster.rectangle.Width + monster.rectangle.Height)/2;
            // monsterRecSize / 48 is integer division before the 0.5. A 64x32 monster (average 48)
            // gives 0.5, 96 gives 1.0, and any average under 48 gives 0.
            double blobTextureScale = monsterRecSize/48*(0.5) * scale;
            Point blobOrigin = new Point(monster.rectangle.X + monster.rectangle.Width/2, monster.rectangle.Y + monster.rectangle.Height/2);
            float shrinkScale = 0.0008f;
            //Top
            blobs.Add(NewBlob(blobOrigin, tempBlob, blobTextureScale, shrinkScale, new Vector2(0.08f, 0.08f), true, Particle.Direction.Left));
            blobs.Add(NewBlob(blobOrigin, tempBlob, blobTextureScale, shrinkScale, new Vector2(0.1f, 0.1f), true, Particle.Direction.Middle));
            blobs.Add(NewBlob(blobOrigin, tempBlob, blobTextureScale, shrinkScale, new Vector2(0.08f, 0.08f), true, Particle.Direction.Right));
            //Bottom
            blobs.Add(NewBlob(blobOrigin, tempBlob, blobTextureScale, shrinkScale, new Vector2(0.08f, 0.08f), false, Particle.Direction.Left));
            blobs.Add(NewBlob(blobOrigin, tempBlob, blobTextureScale, shrinkScale, new Vector2(0.1f, 0.1f), false, Particle.Direction.Middle));
            blobs.Add(NewBlob(blobOrigin, tempBlob, blobTextureScale, shrinkScale, new Vector2(0.08f, 0.08f), false, Particle.Direction.Right));
            //Left
            blobs.Add(NewBlob(blobOrigin, tempBlob, blobTextureScale, shrinkScale, new Vector2(0.1f, 0.0f), false, Particle.Direction.Left));
            blobs.Add(NewBlob(blobOrigin, tempBlob, blobTextureScale, shrinkScale, new Vector2(0.1f, 0.0f), false, Particle.Direction.Right));
        }
        /// <summary>
        /// Runs one frame. The pad is read first so every later step sees the same input. Screen
        /// clamping comes before Creature's physics, then landing dust, the ambient timer,
        /// animation choice and the message timer.
        /// </summary>
        public void Update(GameTime gameTime, ref Level.allSprites scene, SoundBank soundBank, Rectangle window, bool isFocus, Rectangle focusRec, Camera camera)
        {
            //Save control states for previous frame
            previousState = currentState;

            //Get current state from playerindex
            currentState = GamePad.GetState(playerIndex);

            //Since the animations change, start off with a false value again
            justTeleported = false;
            
            //If ghost, move freely with the left joystick
            if (ghost) GhostMovement(gameTime, ref scene, soundBank);
            // Only a player that isn't the camera focus is clamped. Horizontally it applies to all
            // such players, vertically only to ghosts.
            if (!isFocus)
            {
                KeepOnScreenX(window, focusRec, camera);
                if (ghost) KeepOnScreenY(window, focusRec, camera);
            }
            //Call to Creature.Update()
            base.Update(gameTime, ref scene, window, soundBank);

            //Particles that appear when landing on the ground
            Particles();

            //Conditional whether to go into ambient animation
            if (speed == 0.0d && _isTouchingFloor && (currentState.Buttons.A != ButtonState.Pressed || previousState.Buttons.A != ButtonState.Released))
            {
                // Counts standing-still milliseconds. A fresh A press, any speed or leaving the
                // floor resets the count.
                ambientTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (ambientTimer > maxAmbientTimer) ambient = true;
            }
            else
            {
                ambient = false;
                ambientTimer = 0;
            }

            //Handle animation
            HandleAnimations(soundBank);

            //Calc message lifetime
            int maxMessageTime = 400 + message.Length * 100;
            // For "[PRESS Y]", nine characters, the prompt lasts 400 + 900 = 1300 ms.
            if (speaking)
            {
                messageTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (messageTimer > maxMessageTime)
                {
                    speaking = false;
                    messageTimer = 0;
                }
            }
        }
    }
}
