// Stand-in for the Unity video player (UnityEngine.Video): keeps whether a clip is playing, shows nothing. Not the real engine.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
        // Host side: clips are made by name with their length in seconds.
        public VideoClip(string name, double length) { this.name = name; this.length = length; }
    }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        bool playing;
        double startedAt;

        // Plays in real time and ends by itself once the clip's length has passed.
        public bool isPlaying => playing && clip != null && Time.unscaledNow - startedAt < clip.length;

        public void Play()
        {
            if (clip == null || isPlaying) return;
            playing = true;
            startedAt = Time.unscaledNow;
        }

        public void Stop() => playing = false;
    }
}
