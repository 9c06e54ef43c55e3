// The scenes the engine would load: the host builds the game's objects with their real components.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public static void Register(List<KeyValuePair<string, string>> flags)
        {
            EngineLoop.RegisterScene("Boot", () => { });
            EngineLoop.RegisterScene("Main", () => { });
        }
    }
}
