using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Platformer.Stubs;

namespace Platformer.Tests
{
    /// <summary>
    /// The real game stepped one frame at a time, with virtual pads attached after it is built.
    /// It is never disposed, nor left to the finalizer: that shuts OpenAL down for the whole
    /// process, and the next game's sound then fails to start.
    /// </summary>
    public sealed class GameRun
    {
        static List<PlatformerGame> games = new List<PlatformerGame>();
        public PlatformerGame game = new PlatformerGame();
        public VirtualPad[] pads;

        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_NumJoysticks();
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickDetachVirtual(int deviceIndex);

        /// <summary>
        /// SDL is shared by the whole process, so the pads of an earlier game are taken off first.
        /// </summary>
        public GameRun(int padCount)
        {
            games.Add(game);
            for (int i = SDL_NumJoysticks() - 1; i >= 0; i--)
                SDL_JoystickDetachVirtual(i);
            pads = new VirtualPad[padCount];
            for (int i = 0; i < padCount; i++)
                pads[i] = new VirtualPad();
            Frames(2);
        }

        public Level level { get { return game.level; } }

        /// <summary>
        /// RunOneFrame skips SDL's event loop, which is where MonoGame sees pads come and go, so
        /// each frame runs it first as Game.Run would.
        /// </summary>
        public void Frames(int count)
        {
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            MethodInfo sdlRunLoop = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < count; i++)
            {
                sdlRunLoop.Invoke(platform, null);
                game.RunOneFrame();
            }
        }

        /// <summary>
        /// Holds a control for some frames, then lets it go and runs one more frame.
        /// </summary>
        public void Press(int pad, string control, int frames = 1, float value = 1)
        {
            pads[pad].Set(control, value);
            Frames(frames);
            pads[pad].Set(control, 0);
            Frames(1);
        }

        /// <summary>
        /// From the main menu, A on the first slot starts a new game.
        /// </summary>
        public void NewGame()
        {
            Press(0, "A");
        }

        public void OpenEditor()
        {
            NewGame();
            Frames(30);
            Press(0, "Back");
        }

        public Button FindButton(Button.Type type)
        {
            return game.gui.panels.SelectMany(p => p.buttons).First(b => Field<Button.Type>(b, "currentType") == type);
        }

        /// <summary>
        /// Puts the pointer on the button, then presses X.
        /// </summary>
        public void Click(Button.Type type, int times = 1)
        {
            Field<Sprite>(game.selection, "mouseSprite").rectangle.Location = FindButton(type).rectangle.Location + new Point(2, 2);
            for (int i = 0; i < times; i++)
                Press(0, "X");
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }
    }
}
