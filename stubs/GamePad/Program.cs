// Stand-in for the Xbox 360 controller: runs the real game with N virtual pads and replays a
// plain script of timed presses and tilts, one per line: "<frame> <pad> <control> <value>".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;

namespace Platformer.Stubs
{
    class ScriptedGame : PlatformerGame
    {
        List<VirtualPad> pads = new List<VirtualPad>();
        List<string[]> script = new List<string[]>();
        int frame = 0;

        public ScriptedGame(int padCount, string scriptPath)
        {
            for (int i = 0; i < padCount; i++)
                pads.Add(new VirtualPad());

            if (scriptPath != null)
                foreach (string line in File.ReadAllLines(scriptPath))
                    if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                        script.Add(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        protected override void Update(GameTime gameTime)
        {
            foreach (string[] step in script)
                if (int.Parse(step[0]) == frame)
                    pads[int.Parse(step[1])].Set(step[2], float.Parse(step[3], CultureInfo.InvariantCulture));
            frame++;
            base.Update(gameTime);
        }
    }

    static class Program
    {
        // Usage: GamePad <pads> [script]
        static void Main(string[] args)
        {
            using (ScriptedGame game = new ScriptedGame(int.Parse(args[0]), args.Length > 1 ? args[1] : null))
                game.Run();
        }
    }
}
