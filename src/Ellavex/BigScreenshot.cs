/*
 * When the Equals key is released, saves a desktop screenshot at rezMultiplier times screen
 * resolution, optionally hiding a UI canvas first. Anti-aliasing is changed for the capture.
 * resetAA restores it, along with the canvas alpha, half a second later through Invoke.
 */
using System;
using System.IO;
using UnityEngine;

namespace Ellavex {


    public class BigScreenshot : MonoBehaviour {
        public int rezMultiplier = 1;
        public bool hideUI;
        public CanvasGroup uiCanvas;

        private int oldAA;
        private int aa = 2;
        public string screenshotName = "CCScreenshot";


        void Update() {

            if (Input.GetKeyUp(KeyCode.Equals)) {
                oldAA = QualitySettings.antiAliasing;

                // The anti-aliasing level comes from rezMultiplier via MapInt with ranges 1..16
                // and 2..8.
                aa = (int)MathfExtensions.MapInt(rezMultiplier, 1, 16, 2, 8);

                MDebug.LogPurple("aa = :" + aa);
                
                QualitySettings.antiAliasing = aa;

                if (hideUI) {
                    uiCanvas.alpha = 0f;
                }

                string filePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // The timestamp in the file name keeps repeated captures from overwriting each
                // other.
                string fileName = screenshotName + "_" + rezMultiplier + "x_" + DateTime.Now.ToString("MM-dd-HH-mm-ss") + ".png";
                ScreenCapture.CaptureScreenshot(Path.Combine(filePath, fileName), rezMultiplier);

                Invoke("resetAA", 0.5f);
            }
        }

        void resetAA() {
            // Alpha is set back to 1 even when hideUI is off, so uiCanvas must be assigned.
            QualitySettings.antiAliasing = oldAA;
            uiCanvas.alpha = 1f;
        }
    }

}
