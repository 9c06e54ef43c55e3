// Stand-in for the Unity engine's scene renderers and animation: Renderer, MeshRenderer, SpriteRenderer, ShadowCastingMode, ParticleSystem, Animation, AnimationClip (state only).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared, instance;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        public Material sharedMaterial { get => shared; set { shared = value; instance = null; } }
        public Material material
        {
            get
            {
                if (instance == null && shared != null) { instance = new Material(shared); instance.name = shared.name + " (Instance)"; shared = instance; }
                return instance ?? shared;
            }
            set { shared = instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem s) { system = s; }
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }

        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// Play and Stop do nothing here, so emission.enabled is not changed, unlike Unity, where
        /// they start and stop the system.
        /// </summary>
        public void Play(bool withChildren = true) { }
        public void Stop(bool withChildren = true) { }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop is called, because no clip time ever passes, unlike
        /// Unity, where it turns false once a non-looping clip ends.
        /// </summary>
        public bool Play() { isPlaying = clip != null; return isPlaying; }
        public void Stop() { isPlaying = false; }
        public void Rewind() { }
        public void Sample() { }
    }
}
