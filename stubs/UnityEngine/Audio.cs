// Stand-in for the Unity engine (UnityEngine): audio sources and clips, which record what is played. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
        // Host side: clips are made by name with their length in seconds.
        public AudioClip(string name, float length = 1) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool loop, mute;
        // Host side: every clip started by Play or PlayOneShot, in order.
        public List<AudioClip> Played = new List<AudioClip>();
        bool playing;
        double startedAt;

        // A clip that is not looping stops by itself once its length has passed (in real time).
        public bool isPlaying => playing && clip != null && (loop
            || Time.unscaledNow - startedAt < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledNow;
            if (clip != null) Played.Add(clip);
        }
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) { if (clip != null) Played.Add(clip); }
    }
}
