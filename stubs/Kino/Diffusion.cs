// Stand-in for the Kino Diffusion share-sheet plug-in: StartDiffusion writes the set picture and text into persistentDataPath/shared and reports completion on the next frame.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Kino
{
    public enum DiffusionPlatform { Unknown, Other }

    public class Diffusion : MonoBehaviour
    {
        // The game sets both when its Android share finds no activity (ShareController.diffusionShare); with both empty StartDiffusion only readies the sheet.
        public Texture2D image;
        public string text;

        public event Action<DiffusionPlatform> onCompleted;
        public event Action onCancelled;

        Coroutine pending;

        public void StartDiffusion()
        {
            if (image == null && string.IsNullOrEmpty(text))
            {
                Debug.Log("[Diffusion stand-in] ready, nothing to share");
                return;
            }
            string folder = Path.Combine(Application.persistentDataPath, "shared");
            Directory.CreateDirectory(folder);
            if (image != null) File.WriteAllBytes(Path.Combine(folder, "shared.jpg"), image.EncodeToJPG(100));
            File.WriteAllText(Path.Combine(folder, "shared.txt"), text ?? "");
            Debug.Log("[Diffusion stand-in] shared into " + folder);
            pending = StartCoroutine(Complete());
        }

        IEnumerator Complete()
        {
            yield return null;
            pending = null;
            if (onCompleted != null) onCompleted(DiffusionPlatform.Other);
        }

        public void Close()
        {
            if (pending != null) StopCoroutine(pending);
            pending = null;
            Debug.Log("[Diffusion stand-in] closed");
        }
    }
}
