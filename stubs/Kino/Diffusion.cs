// Stand-in for the Kino Diffusion share-sheet plug-in: the game starts it with nothing set (its Android share goes through the chooser), so it only readies the sheet.
using System;
using UnityEngine;

namespace Kino
{
    public enum DiffusionPlatform { Unknown }

    public class Diffusion : MonoBehaviour
    {
        public event Action<DiffusionPlatform> onCompleted;
        public event Action onCancelled;

        public void StartDiffusion()
        {
            Debug.Log("[Diffusion stand-in] ready, nothing to share");
        }

        public void Close()
        {
            Debug.Log("[Diffusion stand-in] closed");
        }
    }
}
