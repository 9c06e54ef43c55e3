/*
 * Mixes one-shot, looping and layered sounds from a SoundLibrary onto a fixed pool of child
 * AudioSources that Awake builds. Play requests that arrive as notifications are counted per event
 * during the frame. LateUpdate then plays each one once, louder the more requests were stacked.
 * Every playback goes through play, which picks a source, records its base volume and start frame,
 * and scales the volume by gain(). The on/off setting and the ad mute only change gain(), and
 * applyVolumes reapplies it to every source. Compound events reserve their sources in
 * compoundSources so freeSource never takes them.
 */
using System.Collections.Generic;
using UnityEngine;

// Plays sound events from its library on a pool of AudioSources. Sound on/off is saved in
// PlayerPrefs "SoundEnabled"; ads silence everything until they end.
public class SoundController : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only if it still points here; the static play methods
    /// return null or false while it is null.
    /// </summary>
    public static SoundController instance = null;

    public SoundLibrary library = new SoundLibrary();
    /// <summary>
    /// Read only in Awake, so changing it afterwards does not resize the pool.
    /// </summary>
    public int sourceCount = 16;

    bool soundIsOn = true;
    bool volumeIsDownForAd = false;
    readonly List<AudioSourceController> sources = new List<AudioSourceController>();
    /// <summary>
    /// Volume each source was last asked to play at, before gain(). applyVolumes multiplies it
    /// again, so muting and unmuting keep the original levels.
    /// </summary>
    readonly Dictionary<AudioSourceController, float> baseVolumes = new Dictionary<AudioSourceController, float>();
    /// <summary>
    /// Time.frameCount when each source last started through play; freeSource uses it to pick the
    /// oldest source to take over.
    /// </summary>
    readonly Dictionary<AudioSourceController, int> startFrames = new Dictionary<AudioSourceController, int>();
    /// <summary>
    /// Sources playing the layers of each compound key. A source in these lists is skipped by
    /// freeSource, even after it stops playing, until stopCompoundEvent or disableAllLoopingSources
    /// releases it.
    /// </summary>
    readonly Dictionary<string, List<AudioSourceController>> compoundSources = new Dictionary<string, List<AudioSourceController>>();
    /// <summary>
    /// Per-frame count of notification requests for each event type; LateUpdate plays and clears
    /// it.
    /// </summary>
    readonly Dictionary<SoundEventType, int> stackedEvents = new Dictionary<SoundEventType, int>();

    void Awake () {
        instance = this;
        if (library == null) {
            library = new SoundLibrary();
        }
        // A missing key reads as 1, so sound starts on.
        soundIsOn = PlayerPrefs.GetInt("SoundEnabled", 1) == 1;
        for (int i = 0; i < sourceCount; i++) {
            GameObject holder = new GameObject("SoundSource" + i);
            holder.transform.SetParent(transform);
            holder.AddComponent<AudioSource>();
            AudioSourceController controller = holder.AddComponent<AudioSourceController>();
            controller.soundIsOn = soundIsOn;
            sources.Add(controller);
        }
        // Requests are only counted here, so several requests for one event in the same frame
        // become a single, louder sound; a note of any other type is ignored.
        NotificationServer.instance.addObserver(gameObject, "PlaySoundEffectNotification", (object note) => {
            if (note is SoundEventType) {
                SoundEventType eventType = (SoundEventType)note;
                int count;
                stackedEvents.TryGetValue(eventType, out count);
                stackedEvents[eventType] = count + 1;
            }
        });
        NotificationServer.instance.addObserver(gameObject, "SoundOptionButtonsShouldShow", showSoundOptionButtons);
    }

    void OnDestroy () {
        if (instance == this) {
            instance = null;
        }
    }

    void Update () {
        // Decays the on-fire pitch back toward 1. With the default 0.05 per second, a multiplier
        // at its 1.3 cap returns to 1 after 6 seconds.
        if (SoundLibrary.pitchAdd > 1f) {
            SoundLibrary.pitchAdd = Mathf.Max(1f, SoundLibrary.pitchAdd - library.onFirePitchDecayPerSecond * Time.deltaTime);
        }
    }

    void LateUpdate () {
        if (stackedEvents.Count == 0) {
            return;
        }
        List<SoundEventType> stacked = new List<SoundEventType>(stackedEvents.Keys);
        for (int i = 0; i < stacked.Count; i++) {
            int count = stackedEvents[stacked[i]];
            // The volume scale grows with the stack: 1 request gives 0.6, 2 give 0.8, and 3 or
            // more give 1.
            play(library.soundFor(stacked[i]), Mathf.Min(1f, 0.4f + 0.2f * count), 1f);
        }
        stackedEvents.Clear();
    }

    float gain () {
        // Gain is 0 while sound is off or an ad runs; sources keep playing at zero volume and are
        // not stopped here.
        return soundIsOn && !volumeIsDownForAd ? 1f : 0f;
    }

    /// <summary>
    /// Returns the first idle source that is not reserved. Otherwise it takes the non-looping
    /// source that started earliest. Looping, reserved and null sources are never chosen, so null
    /// means every usable source is looping or reserved.
    /// </summary>
    AudioSourceController freeSource () {
        AudioSourceController oldest = null;
        for (int i = 0; i < sources.Count; i++) {
            AudioSourceController source = sources[i];
            if (source == null || isReserved(source)) {
                continue;
            }
            if (!source.isPlaying()) {
                return source;
            }
            if (!source.isLooping() && (oldest == null || startFrames[source] < startFrames[oldest])) {
                oldest = source;
            }
        }
        return oldest;
    }

    bool isReserved (AudioSourceController source) {
        foreach (List<AudioSourceController> layers in compoundSources.Values) {
            if (layers.Contains(source)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns null without playing when the sound has no clips or no source is free. Otherwise it
    /// returns the started source, which callers can keep to stop a loop.
    /// </summary>
    AudioSourceController play (SoundLibrary.Sound sound, float volumeScale, float pitchScale) {
        AudioClip clip = SoundLibrary.clipFor(sound);
        if (clip == null) {
            return null;
        }
        AudioSourceController source = freeSource();
        if (source == null) {
            MDebug.LogWarning("[SOUND] no free source for " + clip.name);
            return null;
        }
        // Example: pitch 1 with pitchScale 1.5 and variation 0.1 gives a value in [1.4, 1.6]; that
        // value is then multiplied by pitchAdd if the sound raises the on-fire pitch.
        float pitch = sound.pitch * pitchScale;
        if (sound.pitchVariation > 0f) {
            pitch += Random.Range(-sound.pitchVariation, sound.pitchVariation);
        }
        // Each on-fire sound uses the current multiplier and then raises it by onFirePitchStep, up
        // to onFirePitchMax. With the defaults the sequence is 1.00, 1.01, 1.02 and so on, capped
        // at 1.3.
        if (sound.raisesOnFirePitch) {
            pitch *= SoundLibrary.pitchAdd;
            SoundLibrary.pitchAdd = Mathf.Min(library.onFirePitchMax, SoundLibrary.pitchAdd + library.onFirePitchStep);
        }
        float volume = sound.volume * volumeScale;
        // The volume is stored before gain so that later gain changes can be applied without
        // losing the level.
        baseVolumes[source] = volume;
        startFrames[source] = Time.frameCount;
        // Loops keep running silently while sound is off, so they are heard again when it comes back on.
        source.soundIsOn = soundIsOn || sound.loops;
        // Sounds without their own mixer group play through the library's sfxGroup.
        source.playClip(clip, volume * gain(), pitch, sound.loops, sound.mixerGroup != null ? sound.mixerGroup : library.sfxGroup);
        return source;
    }

    /// <summary>
    /// Only sources started through play have a base volume; any other source is left untouched.
    /// </summary>
    void applyVolumes () {
        for (int i = 0; i < sources.Count; i++) {
            AudioSourceController source = sources[i];
            float volume;
            if (source != null && source.mySource != null && baseVolumes.TryGetValue(source, out volume)) {
                source.mySource.volume = volume * gain();
            }
        }
    }

    public static AudioSourceController playSoundEvent (SoundEventType eventType) {
        if (instance == null || eventType == SoundEventType.none) {
            return null;
        }
        return instance.play(instance.library.soundFor(eventType), 1f, 1f);
    }

    /// <summary>
    /// Plays every compoundEvents entry that shares the key at once, after stopping any earlier run
    /// of the same key. It returns true once layers exist, even if no source was free for some of
    /// them; the key then reserves only the sources that did start.
    /// </summary>
    public static bool playCompoundEvent (string key) {
        if (instance == null || string.IsNullOrEmpty(key)) {
            return false;
        }
        List<SoundLibrary.Sound> layers = instance.library.compoundLayers(key);
        if (layers.Count == 0) {
            return false;
        }
        stopCompoundEvent(key);
        List<AudioSourceController> playing = new List<AudioSourceController>();
        instance.compoundSources[key] = playing;
        for (int i = 0; i < layers.Count; i++) {
            AudioSourceController source = instance.play(layers[i], 1f, 1f);
            if (source != null) {
                playing.Add(source);
            }
        }
        return true;
    }

    /// <summary>
    /// Stops and releases the key's sources; an unknown key does nothing.
    /// </summary>
    public static void stopCompoundEvent (string key) {
        if (instance == null || key == null) {
            return;
        }
        List<AudioSourceController> playing;
        if (instance.compoundSources.TryGetValue(key, out playing)) {
            for (int i = 0; i < playing.Count; i++) {
                playing[i].stopSource();
            }
            instance.compoundSources.Remove(key);
        }
    }

    /// <summary>
    /// Stops every playing loop and drops all compound reservations. Non-looping layers keep
    /// playing but can now be taken by freeSource.
    /// </summary>
    public void disableAllLoopingSources () {
        for (int i = 0; i < sources.Count; i++) {
            if (sources[i] != null && sources[i].isPlaying() && sources[i].isLooping()) {
                sources[i].stopSource();
            }
        }
        compoundSources.Clear();
    }

    public AudioSourceController playFitoutLoop () {
        return play(library.fitoutLoop, 1f, 1f);
    }

    public AudioSourceController playTerrainLoopEvent (string tableKey) {
        return play(SoundLibrary.soundFor(library.terrainLoops, tableKey), 1f, 1f);
    }

    public void playEnemyShootEvent (string enemyID) {
        SoundLibrary.Sound sound = SoundLibrary.soundFor(library.enemyShootSounds, enemyID);
        // Falls back to the generic enemy shoot sound when enemyID has no entry; the key lookup
        // ignores case.
        play(sound != null ? sound : library.soundFor(SoundEventType.enemyCustomShootSound), 1f, 1f);
    }

    public void playMysteryBoxTock (float progress) {
        // Pitch rises from 1 to 2 as progress goes from 0 to 1; for example, progress 0.25 gives
        // 1.25.
        play(library.mysteryBoxTock, 1f, 1f + Mathf.Clamp(progress, 0f, 1f));
    }

    public void playMysteryBoxSecondTock (float progress) {
        // Volume and pitch both follow progress: 0.5 plays at half volume and pitch 1.5, and at 0
        // or below nothing plays.
        float amount = Mathf.Clamp(progress, 0f, 1f);
        if (amount > 0f) {
            play(library.mysteryBoxSecondTock, amount, 1f + amount);
        }
    }

    public void turnSoundOn () {
        setSoundOn(true);
    }

    public void turnSoundOff () {
        setSoundOn(false);
    }

    /// <summary>
    /// Saves the choice and, when turning off, stops non-looping sounds. Loops keep running with
    /// their soundIsOn flag true and are silenced only through gain(), so they are heard again when
    /// sound returns.
    /// </summary>
    void setSoundOn (bool isOn) {
        soundIsOn = isOn;
        PlayerPrefs.SetInt("SoundEnabled", isOn ? 1 : 0);
        PlayerPrefs.Save();
        for (int i = 0; i < sources.Count; i++) {
            if (sources[i] == null) {
                continue;
            }
            if (!isOn && sources[i].isPlaying() && !sources[i].isLooping()) {
                sources[i].stopSource();
            }
            sources[i].soundIsOn = isOn || sources[i].isLooping();
        }
        // Runs after soundIsOn has changed, because gain() reads the new value.
        applyVolumes();
        showSoundOptionButtons();
    }

    /// <summary>
    /// The ad mute is separate from the saved setting, so ending the ad restores whatever on/off
    /// state the player chose.
    /// </summary>
    public void turnDownVolumeForAd () {
        volumeIsDownForAd = true;
        applyVolumes();
    }

    public void turnUpVolumeAfterAd () {
        volumeIsDownForAd = false;
        applyVolumes();
    }

    /// <summary>
    /// Shows the on or off button and label to match soundIsOn; does nothing while GameController
    /// or its menu is missing.
    /// </summary>
    void showSoundOptionButtons () {
        MenuController menu = GameController.instance != null ? GameController.instance.menuController : null;
        if (menu == null) {
            return;
        }
        setActive(menu.soundIsOnButton, soundIsOn);
        setActive(menu.soundIsOnLabel, soundIsOn);
        setActive(menu.soundIsOffButton, !soundIsOn);
        setActive(menu.soundIsOffLabel, !soundIsOn);
    }

    static void setActive (GameObject target, bool active) {
        if (target != null) {
            target.SetActive(active);
        }
    }
}
