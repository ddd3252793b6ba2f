// The host's part, as ScriptHookVDotNet does it in the game: sets up the world, creates the scripts,
// hands them the keys read from standard input and raises their Tick each frame.
using System;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Example
{
    public class Host
    {
        /// <summary>
        /// Game milliseconds added per frame, so a "wait 150" line advances GameTime by 3000.
        /// </summary>
        public const int FrameTime = 20;
        private readonly Script[] Scripts;
        /// <summary>
        /// Game time of each script's last Tick, at the same index as Scripts. It starts at 0, so a
        /// script whose Interval is 20 or less ticks on the very first frame.
        /// </summary>
        private readonly int[] LastTick;

        public Host()
        {
            // The world and the game time are static, so each new Host wipes what an earlier one
            // left and starts from a player at the origin with six peds within 300 units of it at
            // ground height.
            World.Entities.Clear();
            Game.GameTime = 0;
            Game.Player.Character = World.CreatePed(new Model("player_zero"), Vector3.Zero);
            for (int i = 0; i < 6; i++)
            {
                World.CreatePed(new Model("a_m_y_hipster_01"), Vector3.Zero.Around(300f));
            }
            // Keys reach the scripts in this order, and Frame ticks them in this order too.
            Scripts = new Script[] { new ZenneTra.ValsaTix(), new GaldeVo.UFOInvasion() };
            LastTick = new int[Scripts.Length];
        }

        // Plays one line: a key ("Ctrl+" before it for the Control modifier), "wait N" or "shoot"; false when unknown.
        public bool Run(string line)
        {
            Keys key;
            int frames;
            bool ctrl = line.StartsWith("Ctrl+");
            // Clearing first leaves only this line's output for Report. In a wait loop it is
            // cleared every frame, so "wait 5" reports only the fifth frame.
            Clear();
            if (line.StartsWith("wait ") && int.TryParse(line.Substring(5), out frames))
            {
                for (int i = 0; i < frames; i++)
                {
                    Clear();
                    Frame();
                }
                return true;
            }
            if (line == "shoot")
            {
                // Picks the vehicle closest to the player and sets its Health to 0, which the stub
                // counts as dead. The frame below still runs, so the scripts can react in the same
                // line.
                var ufo = World.GetNearbyVehicles(Game.Player.Character, float.MaxValue).OrderBy(v => v.Position.DistanceTo(Game.Player.Character.Position)).FirstOrDefault();
                if (ufo != null)
                {
                    ufo.Health = 0;
                }
            }
            else if (Enum.TryParse(ctrl ? line.Substring(5) : line, out key))
            {
                foreach (var script in Scripts)
                {
                    script.RaiseKeyDown(new KeyEventArgs(ctrl ? key | Keys.Control : key));
                }
            }
            else
            {
                return false;
            }
            Frame();
            return true;
        }

        private void Frame()
        {
            Game.GameTime += FrameTime;
            for (int i = 0; i < Scripts.Length; i++)
            {
                // A script ticks once at least Interval ms have passed since its last Tick. With
                // Interval 50 and 20 ms frames, it ticks at 60, 120, 180 and so on.
                if (Game.GameTime - LastTick[i] >= Scripts[i].Interval)
                {
                    LastTick[i] = Game.GameTime;
                    Scripts[i].RaiseTick();
                }
            }
        }

        private static void Clear()
        {
            UI.Drawn.Clear();
            UI.Subtitle = null;
            Function.Calls.Clear();
        }

        // What the key and the last frame did: texts and boxes drawn, natives called, the subtitle shown.
        public static string Report()
        {
            // A sound prints as its second argument, the sound name. Every other native prints as
            // its hash followed by all of its arguments.
            var calls = Function.Calls.Select(c => c.Key == Hash.PLAY_SOUND_FRONTEND ? "sound " + c.Value[1] : c.Key + "(" + string.Join(", ", c.Value) + ")");
            var subtitle = UI.Subtitle == null ? new string[0] : new[] { "subtitle \"" + UI.Subtitle + "\"" };
            return string.Concat(UI.Drawn.Concat(calls).Concat(subtitle).Select(l => "  " + l + "\n"));
        }

        public static void Main()
        {
            var host = new Host();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(host.Run(line.Trim()) ? Report() : "  usage: a key (Ctrl+X, NumPad0 to NumPad8), wait N, or shoot\n");
            }
        }
    }
}
