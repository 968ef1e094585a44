/*
 * Keeps one Sound record per name, made on first use, each with its own AudioSource on a single
 * host object that persists across scenes. A source's volume is the sound's volume times its group
 * volume times the "all" volume. It is muted when its group or "all" is muted, and applyToAll
 * reapplies this after any group change. Fades and delayed starts are DOTween tweens kept on the
 * record, so a new play, stop or fade can kill them first.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// The sound "music" is in the group "music", every other sound in "sfx"; "all" holds both. A volume of -1 is the default.
public static class SoundController
{
    private const string GROUP_MUSIC = "music";
    private const string GROUP_SFX = "sfx";
    private const string GROUP_ALL = "all";
    private const float DEFAULT_VOLUME = 1f;

    private class Sound
    {
        public string group;
        public AudioClip clip;
        /// <summary>
        /// A separate flag makes the load run once per name, even if it yields no clip.
        /// </summary>
        public bool clipLoaded;
        public AudioSource source;
        /// <summary>
        /// The sound's own volume before group scaling; fades animate this field.
        /// </summary>
        public float volume = DEFAULT_VOLUME;
        public Tween fade;
        public Tween delayedPlay;
    }

    private static Dictionary<string, Sound> _sounds = new Dictionary<string, Sound>();
    private static Dictionary<string, float> _groupVolumes = new Dictionary<string, float>();
    private static List<string> _mutedGroups = new List<string>();
    private static GameObject _host;

    // a_loops: 0 loops until stopped.
    public static void playSound(string a_name, int a_loops = 1, float a_volume = -1f, float a_fadeIn = 0f, float a_delay = 0f, float a_pitch = 1f)
    {
        // The clip loads from "sounds/<name>" on the first play.
        Sound sound = getSound(a_name);
        if (!sound.clipLoaded)
        {
            sound.clip = StreamingAssetLoader.Inst().LoadAudio_Sync("sounds/" + a_name);
            sound.clipLoaded = true;
        }

        // A pending delayed start is dropped, so only the latest call's delay and settings take
        // effect.
        if (sound.delayedPlay != null)
        {
            sound.delayedPlay.Kill();
            sound.delayedPlay = null;
        }

        if (a_delay > 0)
        {
            // The final true makes the delay ignore Time.timeScale, so the sound still starts
            // while the game is paused.
            sound.delayedPlay = DOVirtual.DelayedCall(a_delay, delegate { startSound(sound, a_loops, a_volume, a_fadeIn, a_pitch); }, true);
        }
        else
        {
            startSound(sound, a_loops, a_volume, a_fadeIn, a_pitch);
        }
    }

    public static void stopSound(string a_name, float a_fadeOut = 0f)
    {
        Sound sound;
        if (!_sounds.TryGetValue(a_name, out sound))
        {
            return;
        }

        if (sound.delayedPlay != null)
        {
            sound.delayedPlay.Kill();
            sound.delayedPlay = null;
        }

        if (a_fadeOut > 0)
        {
            // Fades to zero and then stops; the record's volume stays at 0 until the next play
            // sets it.
            fadeTo(sound, 0f, a_fadeOut, delegate { getSource(sound).Stop(); });
        }
        else
        {
            killFade(sound);
            getSource(sound).Stop();
        }
    }

    public static void changeVolume(string a_name, float a_volume, float a_duration = 0f)
    {
        Sound sound = getSound(a_name);
        // A negative volume means the default of 1.
        if (a_volume < 0)
        {
            a_volume = DEFAULT_VOLUME;
        }
        fadeTo(sound, a_volume, a_duration, null);
    }

    public static void UpdateSoundAudioClip(string a_name, AudioClip a_clip)
    {
        Sound sound = getSound(a_name);
        AudioSource source = getSource(sound);
        // The source is stopped before its clip is swapped.
        source.Stop();
        sound.clip = a_clip;
        sound.clipLoaded = true;
        source.clip = a_clip;
    }

    public static bool isSoundPlaying(string a_name)
    {
        Sound sound;
        if (!_sounds.TryGetValue(a_name, out sound))
        {
            return false;
        }
        return getSource(sound).isPlaying;
    }

    public static void SetGroupVolume(string a_group, float a_volume)
    {
        _groupVolumes[a_group] = a_volume;
        applyToAll();
    }

    public static bool isGroupMuted(string a_group)
    {
        return _mutedGroups.Contains(a_group);
    }

    public static void MuteGroup(string a_group)
    {
        if (!_mutedGroups.Contains(a_group))
        {
            _mutedGroups.Add(a_group);
        }
        applyToAll();
    }

    public static void ResetMute()
    {
        _mutedGroups.Clear();
        applyToAll();
    }

    private static void startSound(Sound a_sound, int a_loops, float a_volume, float a_fadeIn, float a_pitch)
    {
        a_sound.delayedPlay = null;
        AudioSource source = getSource(a_sound);
        // For example, a_volume -1 gives 1; with a_fadeIn 2, the source starts at 0 and rises to 1
        // over two seconds.
        float volume = a_volume < 0 ? DEFAULT_VOLUME : a_volume;

        killFade(a_sound);
        source.clip = a_sound.clip;
        // Only looping on or off is set, so any positive count plays once.
        source.loop = a_loops <= 0;
        source.pitch = a_pitch;
        // Stopping before Play makes a sound that is already playing restart from its beginning.
        source.Stop();
        if (a_fadeIn > 0)
        {
            a_sound.volume = 0f;
            apply(a_sound);
            source.Play();
            fadeTo(a_sound, volume, a_fadeIn, null);
        }
        else
        {
            a_sound.volume = volume;
            apply(a_sound);
            source.Play();
        }
    }

    private static void fadeTo(Sound a_sound, float a_volume, float a_duration, TweenCallback a_onComplete)
    {
        killFade(a_sound);
        if (a_duration <= 0)
        {
            a_sound.volume = a_volume;
            apply(a_sound);
            if (a_onComplete != null)
            {
                a_onComplete();
            }
            return;
        }

        // SetUpdate(true) runs the fade on unscaled time, so fades go on while paused; each step
        // reapplies the group volume and mute.
        a_sound.fade = DOTween.To(() => a_sound.volume, (x) => { a_sound.volume = x; apply(a_sound); }, a_volume, a_duration).SetUpdate(true);
        a_sound.fade.OnComplete(delegate
        {
            a_sound.fade = null;
            if (a_onComplete != null)
            {
                a_onComplete();
            }
        });
    }

    private static void killFade(Sound a_sound)
    {
        if (a_sound.fade != null)
        {
            a_sound.fade.Kill();
            a_sound.fade = null;
        }
    }

    private static Sound getSound(string a_name)
    {
        Sound sound;
        if (!_sounds.TryGetValue(a_name, out sound))
        {
            sound = new Sound();
            sound.group = (a_name == GROUP_MUSIC) ? GROUP_MUSIC : GROUP_SFX;
            _sounds[a_name] = sound;
        }
        return sound;
    }

    // The sound's AudioSource, on an object that outlives the scenes.
    private static AudioSource getSource(Sound a_sound)
    {
        // The host is made once and kept across scene loads; every sound's source lives on it.
        if (_host == null)
        {
            _host = new GameObject("SoundController");
            Object.DontDestroyOnLoad(_host);
        }
        if (a_sound.source == null)
        {
            // Each new Sound adds one more AudioSource component to the shared host.
            a_sound.source = _host.AddComponent<AudioSource>();
            a_sound.source.playOnAwake = false;
            a_sound.source.clip = a_sound.clip;
            apply(a_sound);
        }
        return a_sound.source;
    }

    private static float groupVolume(string a_group)
    {
        float volume;
        if (_groupVolumes.TryGetValue(a_group, out volume))
        {
            return volume;
        }
        // A group with no set volume counts as full volume.
        return 1f;
    }

    private static void apply(Sound a_sound)
    {
        AudioSource source = getSource(a_sound);
        // For example, sound volume 0.5 with music group 0.8 and no "all" value gives 0.5 * 0.8 *
        // 1 = 0.4.
        source.volume = a_sound.volume * groupVolume(a_sound.group) * groupVolume(GROUP_ALL);
        // Muting leaves the volume untouched, so ResetMute brings back the previous level.
        source.mute = isGroupMuted(a_sound.group) || isGroupMuted(GROUP_ALL);
    }

    private static void applyToAll()
    {
        foreach (Sound sound in _sounds.Values)
        {
            apply(sound);
        }
    }
}
