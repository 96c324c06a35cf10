/*
 * Lazily builds one audio object that survives scene loads and holds two AudioSources: the first
 * loops music and the second plays one-shot sounds. Each play method checks IsOn before starting
 * playback. Looping sounds add further sources to that same object. Switching off stops every
 * source on it, but not the sources that PlayOnTarget puts on other objects.
 */
using Game;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Music and sounds: clips are read from Resources/Audio by name; the on/off switch is kept in
    /// PlayerPrefs.
    /// </summary>
    public static class TallenorAudio
    {
        private const string OnKey = "TallenorAudioOn";
        private static GameObject s_AudioObject;

        public static bool IsOn
        {
            // The default of 1 means sound counts as on until the switch is first saved.
            get { return PlayerPrefs.GetInt(OnKey, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(OnKey, value ? 1 : 0);
                // Switching back on restarts nothing; only switching off acts on playing sources.
                if (!value)
                {
                    // This includes the extra looping sources added by PlaySound; they are stopped
                    // but stay on the object.
                    foreach (var source in AudioObject.GetComponents<AudioSource>())
                    {
                        source.Stop();
                    }
                }
            }
        }

        private static GameObject AudioObject
        {
            get
            {
                if (s_AudioObject == null)
                {
                    // The object persists across scene loads, so a new one is made only on first
                    // use or after it was destroyed.
                    s_AudioObject = new GameObject("TallenorAudio");
                    Object.DontDestroyOnLoad(s_AudioObject);
                    // The order matters: GetComponent returns this looping music source, and
                    // GetComponents()[1] returns the next one.
                    s_AudioObject.AddComponent<AudioSource>().loop = true;
                    s_AudioObject.AddComponent<AudioSource>();
                }
                return s_AudioObject;
            }
        }

        private static AudioClip Clip(string name)
        {
            // For example, the name "Click" loads "Audio/Click".
            return Resources.Load<AudioClip>("Audio/" + name);
        }

        /// <summary>
        /// The music source is the first AudioSource of the audio object and loops; the second plays
        /// the sounds.
        /// </summary>
        public static void PlayBgMusic(TallenorAudioID id)
        {
            var music = AudioObject.GetComponent<AudioSource>();
            // The clip is found by the enum member's name.
            music.clip = Clip(id.ToString());
            if (IsOn)
            {
                music.Play();
            }
        }

        public static void PlaySound(TallenorAudioID id, bool loop = false)
        {
            if (id != TallenorAudioID.None)
            {
                PlaySound(id.ToString(), loop);
            }
        }

        public static void PlaySound(string audio, bool loop = false)
        {
            if (!IsOn || string.IsNullOrEmpty(audio))
            {
                return;
            }
            if (!loop)
            {
                // PlayOneShot lets short sounds overlap on the one shared source.
                AudioObject.GetComponents<AudioSource>()[1].PlayOneShot(Clip(audio));
                return;
            }
            // Each looping call gets its own new source, so several loops can run at once; IsOn =
            // false stops them.
            var source = AudioObject.AddComponent<AudioSource>();
            source.clip = Clip(audio);
            source.loop = true;
            source.Play();
        }

        public static void PlayOnTarget(GameObject target, TallenorAudioID id, bool loop = false)
        {
            // A target that already has an AudioSource reuses its first one, replacing its clip.
            var source = target.GetOrAddComponent<AudioSource>();
            source.clip = Clip(id.ToString());
            source.loop = loop;
            if (IsOn)
            {
                source.Play();
            }
        }

        public static void StopOnTarget(GameObject target)
        {
            // Only the target's first AudioSource is stopped.
            var source = target.GetComponent<AudioSource>();
            if (source != null)
            {
                source.Stop();
            }
        }
    }
}
