/*
 * Runs an unattended demo loop. One unscaled timer sends the game back to the menu after
 * inactivity outside scene 1. In scene 1, the same timer shows an idle video canvas after a
 * shorter wait. Mouse movement resets the timer each frame, and while the video is up, any key
 * press hides it and unmutes the music. Nothing runs unless isDemoBool is set.
 */
using UnityEngine;

public class ConventionBuildManager : MonoBehaviour
{
    public bool isDemoBool;

    /// <summary>
    /// Seconds of unscaled time, so pausing or slowing time does not stop either countdown.
    /// </summary>
    public float delayBeforeGoingIdle = 300f;
    public float delayForPlayingVid = 30f;

    private GameObject canvasForIdleVideo;
    private bool videoPlaying;

    private float time;

    private void Awake()
    {
        // The first child must be the video canvas; with no children, GetChild throws here.
        canvasForIdleVideo = transform.GetChild(0).gameObject;
    }

    public void Init()
    {
        time = 0;
    }

    void Start()
    {
        Init();
    }

    void Update()
    {
        if(isDemoBool)
        {
            CheckForIdle();
            CheckInput();
            // Only one of CheckForIdle and CheckToPlayVideo advances time in a frame, since they
            // test opposite scene indices.
            CheckToPlayVideo();
            if (videoPlaying)
                CheckForAnyButton();
        }
        
    }

    private void CheckToPlayVideo()
    {
        if(GameManager.instance.currentSceneIndex == 1)
        {
            time += Time.unscaledDeltaTime;
            if (time >= delayForPlayingVid)
            {
                canvasForIdleVideo.SetActive(true);
                AudioManager.instance.musicSource.mute = true;
                videoPlaying = true;
                time = 0;
            }
        }
    }

    private void CheckForAnyButton()
    {
        if(Input.anyKeyDown)
        {
            AudioManager.instance.musicSource.mute = false;
            canvasForIdleVideo.SetActive(false);
            videoPlaying = false;
        }
    }

    private void CheckForIdle()
    {
        if(GameManager.instance.currentSceneIndex != 1)
        {
            time += Time.unscaledDeltaTime;
            if (time >= delayBeforeGoingIdle)
            {
                GameManager.instance.LoadMenu();

                Init();
            }
        }
        
    }

    private void CheckInput()
    {
        // Any nonzero mouse movement on either axis counts as activity; key presses do not reset
        // the timer.
        if (Input.GetAxis("Mouse X") < 0)
        {
            time = 0;
        }

        if (Input.GetAxis("Mouse X") > 0)
        {
            time = 0;
        }

        if (Input.GetAxis("Mouse Y") < 0)
        {
            time = 0;
        }

        if (Input.GetAxis("Mouse Y") > 0)
        {
            time = 0;
        }
    }
}
