// The scenes the engine would load: the host builds the game's objects with their real components.
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public static void Register()
        {
            EngineLoop.RegisterScene("Boot", SceneBoot.Build);
            EngineLoop.RegisterScene("Main", SceneMain.Build);
        }
    }
}
