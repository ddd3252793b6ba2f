// Stand-in for ScriptHookVDotNet (GTA V's .NET script host): native calls are recorded, not run.
using System.Collections.Generic;
using System.Linq;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        ADD_EXPLOSION,
        DRAW_MARKER,
        PLAY_SOUND_FRONTEND,
        SET_ALL_RANDOM_PEDS_FLEE_THIS_FRAME
    }

    public class InputArgument
    {
        internal readonly object Value;

        private InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Player value) => new InputArgument(value);
    }

    public static class Function
    {
        // Every call made, with its arguments, for the host's part to read and clear.
        public static readonly List<KeyValuePair<Hash, object[]>> Calls = new List<KeyValuePair<Hash, object[]>>();

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Calls.Add(new KeyValuePair<Hash, object[]>(hash, arguments.Select(a => a.Value).ToArray()));
        }
    }
}
