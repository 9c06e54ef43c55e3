// Scene 0: the splash. LoadSceneFromBoot copies the build flags in, picks the leaderboard back-end, then loads scene 1.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class SceneBoot
    {
        /// <summary>
        /// Builds scene 0: a camera, a Boot root holding the config and prefabulator, a canvas with
        /// the logo, and the loader. Kit.Finish runs last so that the unset fields of every object
        /// made here get their defaults.
        /// </summary>
        public static void Build()
        {
            var cam = Kit.Make<Camera>("Main Camera");
            // The tag lets Camera.main find this camera.
            cam.gameObject.tag = "MainCamera";

            var root = Kit.Go("Boot");
            var config = Kit.Make<BuildTimeConfig>("BuildTimeConfig", root.transform);
            var prefabulator = Kit.Make<BuildTimePrefabulator>("BuildTimePrefabulator", root.transform);
            // The prefabulator points at the config made in this same scene.
            prefabulator.buildTimeConfigPrefab = config;

            var canvas = Kit.Ui("BootCanvas", null);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            var logoMover = Kit.MakeUi<LogoMover>("LogoMover", canvas.transform);
            logoMover.logo = Kit.MakeUi<Image>("Logo", logoMover.transform).transform;
            logoMover.backdrop = Kit.MakeUi<Image>("LogoBackdrop", logoMover.transform);

            var loader = root.AddComponent<LoadSceneFromBoot>();
            loader.logoMover = logoMover;
            loader.prefabulator = prefabulator;
            Kit.Finish();
        }
    }
}
