/*
 * Serializable catalogue of Sounds. Each Sound is a set of alternative clips plus volume, pitch,
 * looping and mixer settings, looked up by event type or by case-insensitive key. SoundController
 * asks it for a Sound and then for a clip, which is picked at random from that Sound's clips each
 * time. It also holds the shared on-fire pitch multiplier and the tuning SoundController uses to
 * raise and decay it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

// The clips behind every sound event, set up on the SoundController in the scene.
[Serializable]
public class SoundLibrary {
    [Serializable]
    public class Sound {
        public SoundEventType eventType;
        public string key;
        /// <summary>
        /// One clip is chosen at random for each playback; a null or empty array makes the sound
        /// silent.
        /// </summary>
        public AudioClip[] clips;
        public float volume = 1f;
        public float pitch = 1f;
        /// <summary>
        /// Half-width of the random pitch offset added to each playback.
        /// </summary>
        public float pitchVariation = 0f;
        public bool loops = false;
        public bool raisesOnFirePitch = false;
        public AudioMixerGroup mixerGroup;
    }

    // Pitch multiplier of the "on fire" sounds: 1 is calm; rises as they play in quick succession.
    public static float pitchAdd = 1f;
    /// <summary>
    /// With the defaults, 30 on-fire sounds in quick succession take the multiplier from 1 to its
    /// 1.3 cap.
    /// </summary>
    public float onFirePitchStep = 0.01f;
    public float onFirePitchMax = 1.3f;
    public float onFirePitchDecayPerSecond = 0.05f;

    public AudioMixerGroup charGroup;
    public AudioMixerGroup sfxGroup;
    public List<Sound> sounds = new List<Sound>();
    public List<Sound> terrainLoops = new List<Sound>();
    public List<Sound> compoundEvents = new List<Sound>();
    public List<Sound> enemyShootSounds = new List<Sound>();
    public Sound fitoutLoop;
    public Sound mysteryBoxTock;
    public Sound mysteryBoxSecondTock;

    /// <summary>
    /// The first match wins; returns null when no entry has the type.
    /// </summary>
    public Sound soundFor (SoundEventType eventType) {
        for (int i = 0; i < sounds.Count; i++) {
            if (sounds[i] != null && sounds[i].eventType == eventType) {
                return sounds[i];
            }
        }
        return null;
    }

    public static Sound soundFor (List<Sound> list, string key) {
        for (int i = 0; i < list.Count; i++) {
            if (list[i] != null && string.Equals(list[i].key, key, StringComparison.OrdinalIgnoreCase)) {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns every entry with the key, one per layer, in list order; the list is empty when none
    /// match.
    /// </summary>
    public List<Sound> compoundLayers (string key) {
        List<Sound> layers = new List<Sound>();
        for (int i = 0; i < compoundEvents.Count; i++) {
            if (compoundEvents[i] != null && string.Equals(compoundEvents[i].key, key, StringComparison.OrdinalIgnoreCase)) {
                layers.Add(compoundEvents[i]);
            }
        }
        return layers;
    }

    public static AudioClip clipFor (Sound sound) {
        if (sound == null || sound.clips == null || sound.clips.Length == 0) {
            return null;
        }
        // The int overload of Random.Range excludes its upper bound, so every index from 0 to
        // Length - 1 is possible.
        return sound.clips[UnityEngine.Random.Range(0, sound.clips.Length)];
    }
}
