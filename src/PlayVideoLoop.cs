using System.Collections;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Beside the VideoPlayer: plays its clip from the start and starts it again whenever it ends.
/// </summary>
public class PlayVideoLoop : MonoBehaviour
{
    public void Start()
    {
        VideoPlayer videoPlayer = GetComponent<VideoPlayer>();
        videoPlayer.Stop();
        videoPlayer.Play();
        StartCoroutine(Loop(videoPlayer));
    }

    IEnumerator Loop(VideoPlayer videoPlayer)
    {
        while (true)
        {
            if (!videoPlayer.isPlaying)
            {
                videoPlayer.Play();
            }
            yield return null;
        }
    }
}
